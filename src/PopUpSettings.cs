/*
 * Drives the settings popup: on Awake it hides the restore-purchases button, sets the layout
 * spacing, plays the intro animation, syncs the sound toggle with AudioManager and PlayerPrefs,
 * and spawns an optional cross-promotion item. Button handlers play a click sound and then open
 * the social links or a mailto feedback message, restore purchases, or run Facebook login and
 * invites. The link and email handlers also report an event through Dispatcher. Closing plays an
 * outro animation whose completion callback deactivates the animator object and closes the popup.
 * Sound state is shared between the Toggle component, AudioManager and the "audio" PlayerPrefs
 * key, and the toggle methods keep them in step.
 */
using Core.Facebook;
using Core.Analytics;
using Core.Ads;
using Core.Audio;
using Core.Utils;
using Core.Localisation;
using Evrario.Market;
using EvrarioObjects;
using UI;
using UnityEngine;
using Application = UnityEngine.Application;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Purchasing;

public class PopUpSettings : PopupBase 
{
    public const string PREFAB_NAME = "Prefabs/PopUps/PopUpSettings";   

    private const string ONE_LINK = "http://onelink.to/EXAMPLE_ID";
    private const string ELLAVIO_FACEBOOK = "https://www.facebook.com/ExampleGamePage/";
    private const string ELLAVIO_TWITTER = "https://twitter.com/ExampleGamePage";

    private const string ANIM_SETTINGSIN = "SettingsIn";
    private const string ANIM_SETTINGSOUT = "SettingsOut";

    private const string AUDIO_KEY = "audio";
    public const string SFX_TOGGLEOFF = "AudioOn2Off";
    public const string SFX_TOGGLEON = "AudioOff2On";

    [SerializeField] private GameObject m_restorePurchasesButtonObject;
    [SerializeField] private VerticalLayoutGroup layoutGroup;
    [SerializeField] private GameObject m_crossPromotionContainer;
    [SerializeField] private GameObject m_crossPromotionModel;
    [SerializeField] private GameObject m_settingsButtonInviteFriends;
    [SerializeField] private GameObject m_settingsButtonConnectFb;
    [SerializeField] private UIAnimator m_animator;
    [SerializeField] private Animator m_audioToggle;
    
    private const float LAYOUT_SPACING = 250f;
    private static System.Action cachedAction;
    
    protected override void Awake()
    {
        base.Awake();

        // The restore button starts hidden; PurchasesRestored hides it again once a no-ads
        // purchase is restored.
        m_restorePurchasesButtonObject.SetActive(false);

        layoutGroup.spacing = LAYOUT_SPACING;

        // Called from Awake, so the intro animation, the toggle sync and the Facebook button
        // visibility are applied as soon as the popup is instantiated.
        OnSettingsOpened();

        GenerateCrossPromotion();
    }

    public void OnSettingsOpened()
    {
        AudioManager.Instance.PlayOneShot(AudioClips.ButtonPositive);
        bool isAudioOn = AudioManager.Instance.SFXEnabled;
        SetSFXToggleInitState(isAudioOn);

        m_animator.PlayAnimation(ANIM_SETTINGSIN);

        TensServerObjects.TensGameSettings settings = TensGameSettingsManager.Instance.GetGameSettings();
        // Connect shows only when logged out, and Invite only when logged in and the server
        // settings enable app invites, so at most one of the two is visible.
        m_settingsButtonConnectFb.SetActive(!FacebookHelper.IsLoggedIn());
        m_settingsButtonInviteFriends.SetActive(FacebookHelper.IsLoggedIn() && settings.fbAppInviteActive);

        Dispatcher.SendEvent("settings_opened");
    }

    public void OnSettingsClosed()
    {
        AudioManager.Instance.PlayOneShot(AudioClips.ButtonNegative);
        // FinishedClosingSettings is the animation's completion callback, so the popup closes only
        // after the outro finishes.
        m_animator.PlayAnimation(ANIM_SETTINGSOUT, FinishedClosingSettings);
    }

    void FinishedClosingSettings()
    {
        m_animator.gameObject.SetActive(false);
        Close();
    }

    public void OnRestorePurcahsesPressed()
    {
        AudioManager.Instance.PlayOneShot(AudioClips.ButtonPositive);
        // With no network the restore request is not sent, and a no-connection popup is shown
        // instead.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            ShowPopup<PopupNoConnection>("Prefabs/PopUps/PopUpNoConnection");
        }
        else
        {
            ProductManager.Instance.RestorePurchases(PurchasesRestored);
        }
    }

    void PurchasesRestored(Product product, ProductManager.PurchaseResult result)
    {
        // Needs both a SUCCESS result and ownership of the no-ads product; any other result leaves
        // the UI unchanged.
        if(result == ProductManager.PurchaseResult.SUCCESS && ProductManager.Instance.HasPurchasedNoAds())
        {
            m_restorePurchasesButtonObject.SetActive(false);
            AdsManager.Instance.OnPurchasedNoAds();
            layoutGroup.spacing = LAYOUT_SPACING;
        }
    }

    private void ToggleSFXSound(bool isOn)
    {
        Toggle toggle = m_audioToggle.gameObject.GetComponent<Toggle>();
        // The argument is replaced by the Toggle's current state, so the Toggle decides the
        // outcome here.
        isOn = toggle.isOn;
        // SFX is enabled before the click plays so the negative click is still heard when turning
        // sound off; the final call then applies the Toggle's state.
        AudioManager.Instance.SetSFXEnable(true);
        if (isOn)
        {
            AudioManager.Instance.PlayOneShot(AudioClips.ButtonPositive);
        }
        else
        {
            AudioManager.Instance.PlayOneShot(AudioClips.ButtonNegative);
        }
        AudioManager.Instance.SetSFXEnable(isOn);
    }

    public void ToggleSFX()
    {
        Toggle toggle = m_audioToggle.gameObject.GetComponent<Toggle>();
        bool isOn = toggle.isOn;
        bool hasToggleTriggered = false;
        // True only when the Toggle disagrees with AudioManager, so the key is saved and the event
        // is sent only on an actual change.
        if (AudioManager.Instance.SFXEnabled != isOn) { hasToggleTriggered = true; }
        if (isOn) { m_audioToggle.Play(SFX_TOGGLEON); }
        else { m_audioToggle.Play(SFX_TOGGLEOFF); }
        if(hasToggleTriggered) {
            if (isOn) { PlayerPrefs.SetInt(AUDIO_KEY, 1); }
            else { PlayerPrefs.SetInt(AUDIO_KEY, 0); }
            Dispatcher.SendEvent("pause_menu_sound", "enabled", isOn);
        }
        ToggleSFXSound(isOn);
        // Reads back the key just written; if it was never set, GetInt defaults to 1 and
        // background audio stays on.
        bool isBGMOn = PlayerPrefs.GetInt(AUDIO_KEY, 1) == 1;
        AudioManager.Instance.SetAudioEnable(isBGMOn);
        AudioManager.Instance.SetSFXEnable(isOn, true);
        AudioManager.Instance.SetMusicEnable(isOn, true);
    }

    public void SetSFXToggleInitState(bool isOn) 
    {
        AudioManager.Instance.SetSFXEnable(isOn);
        AudioManager.Instance.SetMusicEnable(isOn);
        Toggle toggle = m_audioToggle.gameObject.GetComponent<Toggle>();
        toggle.isOn = isOn;
        if (isOn) { m_audioToggle.Play(SFX_TOGGLEON); }
        else { m_audioToggle.Play(SFX_TOGGLEOFF); }
        // Saves only when the stored key disagrees with isOn: stored 0 and isOn true gives
        // !(false) == true, so 1 is saved and the event is sent. A missing key reads as 0 here, so
        // opening with sound on writes 1 the first time.
        if(!(PlayerPrefs.GetInt(AUDIO_KEY) == 1) == isOn) {
            if (isOn) { PlayerPrefs.SetInt(AUDIO_KEY, 1); }
            else { PlayerPrefs.SetInt(AUDIO_KEY, 0); }
            Dispatcher.SendEvent("pause_menu_sound", "enabled", isOn);
        }
    }

    public void OpenEllavioTwitter()
    {
        AudioManager.Instance.PlayOneShot(AudioClips.ButtonPositive);
        Application.OpenURL(ELLAVIO_TWITTER);

        Dispatcher.SendEvent("twitter_clicked");
    }

    public void CreateFeedbackEmail()
    {
        AudioManager.Instance.PlayOneShot(AudioClips.ButtonPositive);
        string email = TextManager.Get("StartScreen.EmailRecipient");
        string subject = MyEscapeURL(TextManager.Get("StartScreen.EmailSubject"));
        string body = MyEscapeURL(string.Format(TextManager.Get("StartScreen.EmailBody"), PlayerHandler.Instance.GetPlayerID()));
        string url = "mailto:" + email + "?subject=" + subject + "&body=" + body;
        Application.OpenURL(url);

        Dispatcher.SendEvent("email_feedback_clicked");
    }

    string MyEscapeURL(string url) // Workaround for spaces not showing up in email subject or body.
    {
        // Example: "Hi there" escapes to "Hi+there" and then becomes "Hi%20there".
        return WWW.EscapeURL(url).Replace("+", "%20");
    }

    public void OpenEllavioFacebook()
    {
        AudioManager.Instance.PlayOneShot(AudioClips.ButtonPositive);
        Application.OpenURL(ELLAVIO_FACEBOOK);

        Dispatcher.SendEvent("facebook_clicked");
    }

    private void GenerateCrossPromotion()
    {
        // The cross-promotion prefab is optional; when it is unassigned nothing is spawned and the
        // container stays empty.
        if(m_crossPromotionModel != null)
        {
            GameObject crossPromoParent = Instantiate(m_crossPromotionModel, m_crossPromotionContainer.transform);
            crossPromoParent.GetComponent<CrossPromotionAmbient>().Init(CrossPromotionLocations.SETTINGS, "settings", null);
        }
    }

    public void OnConnectToFacebook()
    {
        // Settings are read before login so that the second callback can decide whether to show
        // the invite button.
        TensServerObjects.TensGameSettings settings = TensGameSettingsManager.Instance.GetGameSettings();

        Button fbConnectButton = m_settingsButtonConnectFb.GetComponentInChildren<Button>();
        // Disabled to block repeated taps while login is pending; only the first callback passed
        // to Login enables it again.
        fbConnectButton.interactable = false;
        FacebookAuth.Login(() => fbConnectButton.interactable = true, (type) =>
        {
            m_settingsButtonConnectFb.SetActive(false);
            m_settingsButtonInviteFriends.SetActive(settings.fbAppInviteActive);
        });


    }

    public void OnInviteFriends()
    {
        FacebookAuth.CheckReadPermissionsOrLogin(() => { }, (result) =>
        {
            // Inside the second callback the fb_logged_in flag is stored before the app invite is
            // sent; the first callback does nothing.
            PlayerPrefs.SetInt("fb_logged_in", 1);
            FacebookHelper.SendAppInvite("https://fb.me/APP_LINK_ID", TextManager.Get("ShopScreen.FacebookInviteImageURL"), OnFinishInvitedFriends);
        });
    }

    void OnFinishInvitedFriends(bool invited)
    {
    }

    protected override void OnBackPressed()
    {
        //Only close if it is the only popup currently active.
        if (PopupBase.NumPopupsActive() == 1)
        {
            base.OnBackPressed();
        }
    }
}
