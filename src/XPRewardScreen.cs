/*
 * Runs a gift-box reward screen: it reveals a box, lets the player open it to see an item, and
 * ends by granting that item with or without equipping it. Config picks the item, either the one
 * passed in or one calculated by XPManager, and plays the reveal animation. OnUnlockItemPressed
 * opens the box and lays out the buttons. A reroll swaps the item once after a rewarded ad, and
 * Close or Equip grant it, record analytics and play the exit animation, whose callback runs the
 * caller's close action. Every button handler is gated by the shared m_isUnlockAnimPlaying flag,
 * which animation and ad callbacks clear. SetBoxColour must be called before Config, because the
 * colour indexes every animation-name array.
 */
using System;
using Core.Ads;
using Core.Analytics;
using Core.Audio;
using Core.Localisation;
using Core.Notifications;
using Core.Utils;
using Core.XP;
using Evrario;
using Evrario.Market;
using EvrarioObjects;
using UI;
using UnityEngine;
using Application = UnityEngine.Application;
using UnityEngine.UI;


public class XPRewardScreen : UI.Screen
{
	/// <summary>
	/// The numeric value indexes the animation arrays below, so YELLOW uses the first name and PINK
	/// the second; a new colour needs an entry in each array.
	/// </summary>
	public enum BoxColours
	{
		YELLOW,
		PINK
	}
	
	/// <summary>
	/// Passed as the second argument of the local notification sent when an item is granted on
	/// close.
	/// </summary>
	public const string INVENTORY = "inventory";

    private const string REWARD_REROLL						= "RewardReroll";
    private const string REWARD_SCREEN_EQUIP_REWARD_AD      = "customise_screen_equip_reward_ad";
	
    private const string ANIM_DEFAULT						= "Default";
    private const string AUDIO_REROLL_PRESSED				= "AUDIO_XP_REROLL";
    private const string AUDIO_EQUIP_PRESSED				= "AUDIO_XP_CUSTOMIZE_ITEM_EQUIPPED";
    private const string AUDIO_BACK                         = "AUDIO_XP_AUDIO_BACK";
    private const string AUDIO_SELECT                       = "AUDIO_SFX_CONFIRM";
    private const string AUDIO_NO_THANKS                    = "AUDIO_NO_THANKS";

    private const string GIFT_BOX_FALLS                    	= "GIFT_BOX_FALLS";
    private const string GIFT_BOX_SQUEEZE                  	= "GIFT_BOX_SQUEEZE";
    private const string GIFT_BOX_OPEN           			= "GIFT_BOX_OPEN";

    /// <summary>
    /// Parallel arrays indexed by (int)m_boxColour.
    /// </summary>
    private string[] ANIM_XPREWARDSEQUENCEREVEAL 			= {"XPRewardSequenceReveal", "PinkXPRewardSequenceReveal"};
    private string[] ANIM_XPBOXATTRACTLOOP 					= {"XPBoxAttractLoop", "PinkXPBoxAttractLoop"};
    private string[] ANIM_REWARDOPEN 						= {"RewardOpen", "PinkRewardOpen"};
    private string[] ANIM_XPREWARDSEQUENCEEXIT 				= {"XPRewardSequenceExit", "PinkXPRewardSequenceExit"};

    private const float DELAY_AFTER_REROLL_BUTTON_PRESSED   = 0.5f;
	
    [SerializeField]	
	private	Text		m_cupName;
	[SerializeField]	
	private	Image		m_cupImage;
	[SerializeField]	
	private	Text		m_chanceText;
	[SerializeField] 	
	private	GameObject	m_rerollButton;
	[SerializeField] 	
	private	GameObject	m_laterButton;
	[SerializeField] 	
	protected	GameObject	m_noThanksButton;
	[SerializeField] 	
	private 	GameObject	m_equipButton;
	[SerializeField] 	
	private 	GameObject	m_equipButtonVideoIcon;
	[SerializeField] 	
	private 	GameObject m_buttonsGroup;

	/// <summary>
	/// Invoked from CloseCallback after the exit animation; it may be null.
	/// </summary>
	protected Action						m_closeCallback;
	/// <summary>
	/// Null when nothing is left to unlock; Close and Equip then skip granting the item.
	/// </summary>
	private   InventoryItem					m_item;
	private   InventoryItemAccessor			m_itemInfo;
    private   string						m_oldClientIDOfReward = string.Empty;
	/// <summary>
	/// Limits the player to one reroll per screen. It is reset only when the reroll ad does not
	/// finish, and while set CloseCallback sends reroll analytics.
	/// </summary>
	private   bool							m_rerolled;
    private   bool                          m_didEquip;
    /// <summary>
    /// Shared busy flag, not only for animations: it is set whenever an animation or ad is pending
    /// and blocks the handlers. IntroAnimFinished, RewardOpenLoop, OnAdFinished and a skipped equip
    /// ad clear it.
    /// </summary>
    private   bool                          m_isUnlockAnimPlaying;
    /// <summary>
    /// Blocks a second open; a reroll clears it so the replacement box can be opened again.
    /// </summary>
    private   bool                          m_hasOpened;
    /// <summary>
    /// Records whether the later button was shown; it is a precondition for the equip ad and is
    /// also reported in analytics.
    /// </summary>
    private   bool                          m_wasEquipLaterShown;
    private   bool                          m_watchVideoToEquip;
    /// <summary>
    /// Set to true after a finished reroll, which hides the video icon and skips the equip ad.
    /// </summary>
    private   bool                          m_shouldEquipBeFree;
    private   bool                          m_shouldShowRerollButton;

    protected BoxColours                    m_boxColour;

    protected override void Start ()
	{
		base.Start();
	}

	/// <summary>
	/// The video icon is updated here before an item exists and again in ConfigPopUp once it does.
	/// </summary>
	public virtual void Config (Action closeScreenCallBack, InventoryItem itemToGivePlayer = null, bool shouldEquipBeFree = false, bool showRerollButton = true)
    {
        // get game settings
        GameSettings gameSettings = GameSettingsManager.Instance.GetGameSettings();
        GameSettings.XPSystemSettings xpSystemSettings = gameSettings.xpSystemSettings;
        
        m_watchVideoToEquip = xpSystemSettings.watchVideoToEquip;
        m_shouldEquipBeFree = shouldEquipBeFree;
        TryShowVideoEquipIcon();

        m_closeCallback = closeScreenCallBack;
        m_shouldShowRerollButton = showRerollButton;
        AudioManager.Instance.PlayOneShot(GIFT_BOX_FALLS, 2, 1f);
        UIEvents.SendXPRewardOpened();
        // The same manager call is used for rerolls, with the current item's id and true as
        // arguments.
        if (itemToGivePlayer == null)
        {
            m_item = XPManager.Instance.CalculateItemToUnlock(string.Empty, false);
        }
        else
        {
            m_item = itemToGivePlayer;
        }
		
        if (m_item != null)
        {
            m_itemInfo = InventoryItemThemeManager.Instance.GetItemInformation(m_item);
            ConfigPopUp(shouldEquipBeFree);
        }

        // The lock set just below stays on until IntroAnimFinished, so the box cannot be tapped
        // during the reveal.
        m_uiAnimator.PlayAnimation(ANIM_XPREWARDSEQUENCEREVEAL[(int)m_boxColour], IntroAnimFinished);
     
        m_isUnlockAnimPlaying = true;
	}

    public virtual void SetBoxColour(BoxColours boxColour)
    {
        m_boxColour = boxColour;
    }

    private void TryShowLaterButton()
    {
        // get game settings
        GameSettings gameSettings = GameSettingsManager.Instance.GetGameSettings();
        GameSettings.XPSystemSettings xpSystemSettings = gameSettings.xpSystemSettings;

        long prizeUnlockCount = SaveDataManager.GetLong("number_of_prize_unlocks", 0L);

        // With the setting at 3, the saved counts 0, 1 and 2 hide the later button and the video
        // icon, and from 3 on they are shown. The counter is raised by IncNumberOfPrizeUnlocks
        // each time a prize is granted.
        if (prizeUnlockCount >= xpSystemSettings.delayLaterButtonForXLevels)
        {
            SetLaterButtonActive(true);
            m_wasEquipLaterShown = true;
        }
        else
        {
            SetLaterButtonActive(false);
            m_wasEquipLaterShown = false;
            if (m_equipButtonVideoIcon != null)
                m_equipButtonVideoIcon.SetActive(false);
        }
    }

    private void SetLaterButtonActive(bool active)
    {
        if (m_laterButton != null)
            m_laterButton.SetActive(active);
    }

    private void TryShowVideoEquipIcon()
    {
        if (m_equipButtonVideoIcon != null)
        {
            // if allowed to watch a video
            if (m_watchVideoToEquip && !m_shouldEquipBeFree)
            {
                bool hasPurchasedNoAds = ProductManager.Instance.HasPurchasedNoAds();
                if (hasPurchasedNoAds)
                {
                    m_equipButtonVideoIcon.SetActive(false);
                }
                else
                {
                    m_equipButtonVideoIcon.SetActive(true);
                }
            }
            else
                m_equipButtonVideoIcon.SetActive(false);
        }
    }

    private void ConfigPopUp(bool shouldEquipBeFree)
    {
        m_shouldEquipBeFree = shouldEquipBeFree;
        m_cupImage.sprite = m_itemInfo.displayImage;
        m_cupName.text = TextManager.Get(m_itemInfo.localisationKey);

        // X% Chance shizzle
        ItemRarity rarity = InventoryItemManager.Instance.GetInventoryItemRarietyWithClientID(m_itemInfo.clientID);

        // The localised format receives the rarity name and the item category as its two
        // arguments.
        m_chanceText.text = string.Format(TextManager.Get("XPRewardScreen.RarityItem"), TextManager.Get(rarity.name), TextManager.Get(m_itemInfo.categoryLocalisationKey));

        TryShowVideoEquipIcon();
    }
    public void OnRerollPressed()
    {
        bool hasInternet = Application.internetReachability != NetworkReachability.NotReachable;

        // Offline taps show the popup even when a reroll would otherwise be refused.
        if (!hasInternet)
        {
            PopupBase.ShowPopup<PopupNoConnection>("Prefabs/PopUps/PopUpNoConnection");
            return;
        }

        if ( !m_rerolled && !m_isUnlockAnimPlaying )
        {
            AudioManager.Instance.PlayOneShot(AUDIO_REROLL_PRESSED, 2, 1f);
            // Set before the delayed ad so repeated taps, and equip or close, during the delay are
            // ignored; OnAdFinished lifts the lock.
            m_rerolled = true;
            m_isUnlockAnimPlaying = true;
            m_hasOpened = false;
            // Invoke looks the method up by its string name, so renaming ShowRerollAd breaks the
            // call without a compile error.
            Invoke("ShowRerollAd", DELAY_AFTER_REROLL_BUTTON_PRESSED);
        }
    }

    private void ShowRerollAd()
    {
        AdsManager.Instance.ShowUserRequestedAd(OnAdFinished, REWARD_REROLL);
    }

    private void OnAdFinished(AdsManager.VideoResult result)
    {
        if (result != AdsManager.VideoResult.Finished)
        {
            // Clearing m_rerolled keeps the old prize and also stops the reroll analytics in
            // CloseCallback, while hiding the button stops another attempt.
            m_rerolled = false;
            // The prize kept is already open, so the box is not opened a second time.
            m_hasOpened = true;
            m_isUnlockAnimPlaying = false;
            m_rerollButton.SetActive(false);
            return;
        }

		m_oldClientIDOfReward = m_item.clientID;

        string clientID = m_item.clientID;
        
        // The current id is passed in so the new item can differ from it.
        m_item = XPManager.Instance.CalculateItemToUnlock (clientID, true);
        m_itemInfo = InventoryItemThemeManager.Instance.GetItemInformation (m_item);

        // Passing true makes equipping the rerolled item free, with no video.
        ConfigPopUp (true);

        m_isUnlockAnimPlaying = false;

        // play the appear again as content got changed
        m_uiAnimator.PlayAnimation(ANIM_XPREWARDSEQUENCEREVEAL[(int)m_boxColour], null);

        m_rerollButton.SetActive(false);
    }

    private bool TryShowReRoll()
    {

        // only show if the reroll button was allowed in the config
        if (!m_shouldShowRerollButton)
        {
            m_rerollButton.SetActive(false);
            return false;
        }

        // to ensure the player doesn't reroll into the same thing!
        int numberOfItemsLeft = XPManager.Instance.NumberOfItemsLeftToUnlock();
        // The button also stays hidden after a reroll or when offline.
        if (numberOfItemsLeft > 1 && !m_rerolled && Application.internetReachability != NetworkReachability.NotReachable)
        {
            bool showReRollButton = AdsManager.Instance.CanShowUserRequestedAd(REWARD_REROLL);

            m_rerollButton.SetActive(showReRollButton);

            // The return value tells InitButtons whether the two-screen flow can start.
            return showReRollButton;
        }
        else
        {
            m_rerollButton.SetActive(false);
            return false;
        }
    }

    private void InitButtons()
    {
        // get game settings
        GameSettings gameSettings = GameSettingsManager.Instance.GetGameSettings();
        GameSettings.XPSystemSettings xpSystemSettings = gameSettings.xpSystemSettings;

        // if the AB test is on, show the first prerolled screen
        if (xpSystemSettings.twoStageUnlockReroll)
        {
            // try show reroll button first, which will switch to second unlock screen if not possible.
            if (TryShowReRoll())
            {
                SetButtonsToTwoScreenFlow();
            }
            else
            {
                SetButtonsToOneScreenFlow();
            }
        }
        // else show the prolled screen as default.
        else
        {
            SetButtonsToOneScreenFlow();
        }
    }

    private void SetButtonsToOneScreenFlow()
    {
        if (m_noThanksButton != null)
        {
            m_noThanksButton.SetActive(false);
        }

        TryShowLaterButton();

        if (m_equipButton != null)
        {
            m_equipButton.SetActive(true);
        }
        TryShowReRoll();

        if (m_buttonsGroup != null)
        {
            m_buttonsGroup.SetActive(true);
        }
        
    }

    private void SetButtonsToTwoScreenFlow()
    {
        // The reroll button was already shown by TryShowReRoll; OnNoThanksPressed later switches
        // to the equip and later buttons.
        m_noThanksButton.SetActive(true);
 

        m_equipButton.SetActive(false);
        m_laterButton.SetActive(false);

    }

    public void OnUnlockItemPressed()
    {
        // Runs at most once per item; InitButtons is called right after the open animation starts,
        // while the lock is still held.
        if (!m_isUnlockAnimPlaying && !m_hasOpened)
        {
            AudioManager.Instance.PlayOneShot(GIFT_BOX_SQUEEZE, 2, 1f);
            m_hasOpened = true;
            m_isUnlockAnimPlaying = true;
            m_uiAnimator.PlayAnimation(ANIM_REWARDOPEN[(int)m_boxColour], RewardOpenLoop);
            InitButtons();
        }
    }

    private void SendRewardAnalytics(string clientID, bool equip, bool wasLaterShown)
    {
        // get game settings
        GameSettings gameSettings = GameSettingsManager.Instance.GetGameSettings();
        GameSettings.XPSystemSettings xpSystemSettings = gameSettings.xpSystemSettings;

        // Both Close and Equip send this event, and unlock_offered reports which flow the settings
        // selected.
        Dispatcher.Param[] parms = new Dispatcher.Param[5];
        parms[0] = new Dispatcher.Param() { name = "xp_level", value = XPManager.Instance.GetLevel()};
        parms[1] = new Dispatcher.Param() { name = "product_id", value = clientID};
        parms[2] = new Dispatcher.Param() { name = "equip", value = equip ? 1 : 0};
        parms[3] = new Dispatcher.Param() { name = "later_shown", value = wasLaterShown ? 1 : 0};
        string unlockOfferedOptions= "default";
        if(xpSystemSettings.twoStageUnlockReroll)
        {
            unlockOfferedOptions = "two_step";
        }
        parms[4] = new Dispatcher.Param() { name = "unlock_offered", value = unlockOfferedOptions};
        
        Dispatcher.SendEvent("prize_awarded", parms);
	}

    private void SendRerollAnalyticEvents(string clientIDOld, string clientIDNew, bool equip)
    {
        // get game settings
        GameSettings gameSettings = GameSettingsManager.Instance.GetGameSettings();
        GameSettings.XPSystemSettings xpSystemSettings = gameSettings.xpSystemSettings;

        Dispatcher.Param[] parms = new Dispatcher.Param[4];
        parms[0] = new Dispatcher.Param() { name = "product_id_new", value = clientIDNew};
        parms[1] = new Dispatcher.Param() { name = "product_id_old", value = clientIDOld};
        parms[2] = new Dispatcher.Param() { name = "equip", value = equip ? 1 : 0};
        string unlockOfferedOptions= "default";
        if(xpSystemSettings.twoStageUnlockReroll)
        {
            unlockOfferedOptions = "two_step";
        }
        parms[3] = new Dispatcher.Param() { name = "unlock_offered", value = unlockOfferedOptions};
        
        Dispatcher.SendEvent("prize_reroll", parms);
    }

    public void OnNoThanksPressed()
    {
        if (!m_isUnlockAnimPlaying)
        {
            AudioManager.Instance.PlayOneShot(AUDIO_NO_THANKS, 2, 1f);
            // Replaces the two-screen buttons with the one-screen set; reroll and no-thanks stay
            // hidden afterwards.
            m_rerollButton.SetActive(false);
            m_noThanksButton.SetActive(false);
            TryShowLaterButton();

                m_equipButton.SetActive(true);

                m_buttonsGroup.SetActive(true);
        }
    }

    public void OnClosePressed ()
	{
        if (!m_isUnlockAnimPlaying) 
        {
            // The lock is never cleared again, so the exit cannot be started twice.
            m_isUnlockAnimPlaying = true;
            AudioManager.Instance.PlayOneShot (AUDIO_BACK, 2, 1f);
            m_didEquip = false;
            // With nothing left to unlock there is no item to grant, and the screen just closes.
            if (m_item != null)
            {
                // Closing grants the item without equipping it: equip is reported as 0, one unit
                // is added to the inventory and the prize counter rises.
                SendRewardAnalytics (m_itemInfo.clientID, m_didEquip, m_wasEquipLaterShown);
                MutationHistoryManager.Instance.DoInventoryTransaction (m_item.code, 1);
                IncNumberOfPrizeUnlocks ();
                NotificationRefresher.Instance.SendLocalNotification (m_item.clientID, INVENTORY);
            }
            m_uiAnimator.PlayAnimation(ANIM_XPREWARDSEQUENCEEXIT[(int)m_boxColour], CloseCallback);
        }
	}

    private void IncNumberOfPrizeUnlocks()
    {
        // Read, increment and write back, so a saved count of 2 becomes 3; TryShowLaterButton
        // compares this same key with the settings value.
        long numberOfPrizeUnlocks = SaveDataManager.GetLong("number_of_prize_unlocks", 0L);
        numberOfPrizeUnlocks++;
        SaveDataManager.SetLong("number_of_prize_unlocks", numberOfPrizeUnlocks);
    }

    private void CloseCallback()
    {
        UIEvents.SendXPRewardClosed();
        if (m_rerolled)
        {
            // m_item is the rerolled item here, so the event pairs the old id with the new one.
            SendRerollAnalyticEvents (m_oldClientIDOfReward, m_item.clientID, m_didEquip);
        }
        if (m_closeCallback != null)
        {
            m_closeCallback();
        }
    }

    public void OnEquipPressed()
    {
        // With nothing left to unlock there is no item to equip; close still works.
        if ( m_isUnlockAnimPlaying == false && m_item != null)
        {
            m_isUnlockAnimPlaying = true;
            AudioManager.Instance.PlayOneShot(AUDIO_EQUIP_PRESSED, 2, 1f);

            // check NO ADS
            bool hasPurchasedNoAds = false;
            hasPurchasedNoAds = ProductManager.Instance.HasPurchasedNoAds();

            // the internet?
            bool hasInternet = Application.internetReachability != NetworkReachability.NotReachable;

            // Analytics
            SendRewardAnalytics(m_itemInfo.clientID, m_didEquip, m_wasEquipLaterShown);

            // if can try video
            if (m_watchVideoToEquip && m_wasEquipLaterShown && !hasPurchasedNoAds && hasInternet)
            {
                if (AdsManager.Instance.CanShowUserRequestedAd(REWARD_SCREEN_EQUIP_REWARD_AD) && !m_shouldEquipBeFree)
                {
                    AdsManager.Instance.ShowUserRequestedAd(OnVideoToEquipAdFinished, REWARD_SCREEN_EQUIP_REWARD_AD);
                }
                else
                {
                    EquipItem();
                }
            }
            else
            {
                EquipItem();
            }
        }
    }

    // ad callback
    void OnVideoToEquipAdFinished(AdsManager.VideoResult result)
    {
        // Every result other than Skipped, including failures, equips the item.
        switch (result)
        {
            case AdsManager.VideoResult.Finished:
                EquipItem();
                break;
            // A skipped ad neither equips nor grants the prize; the buttons respond again.
            case AdsManager.VideoResult.Skipped:
                m_isUnlockAnimPlaying = false;
                break;
            default:
                EquipItem();
                break;
        }

    }

    void EquipItem()
    {
        m_didEquip = true;

        SendRewardAnalytics(m_itemInfo.clientID, m_didEquip, m_wasEquipLaterShown);
        // Grants one unit of the item before equipping it; the exit animation then ends in
        // CloseCallback.
        MutationHistoryManager.Instance.DoInventoryTransaction(m_item.code, 1);
        IncNumberOfPrizeUnlocks();
        InventoryItemThemeManager.Instance.EquipItem(m_item);
        m_uiAnimator.PlayAnimation(ANIM_XPREWARDSEQUENCEEXIT[(int)m_boxColour], CloseCallback);
        UIEvents.SendXPRewardEquip(m_itemInfo.category);

        Dispatcher.SendEvent("costmetics_changed", "location", "game");
    }

    public void RewardOpenLoop()
    {
        // Callback of the open animation; releasing the lock here is what lets the button handlers
        // respond.
        m_isUnlockAnimPlaying = false;
    }

    public void IntroAnimFinished()
    {
        // Starts the looping idle animation of the closed box and then allows it to be opened.
        m_uiAnimator.PlayAnimation(ANIM_XPBOXATTRACTLOOP[(int)m_boxColour], null);
        m_isUnlockAnimPlaying = false;
    }
}
