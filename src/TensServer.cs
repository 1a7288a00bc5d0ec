/*
 * Configures the game's server singleton. BootStrap must run before any request: it picks the
 * stored environment, sets its URL, restores or creates the auth player, registers response object
 * types and then starts the request queue. The overrides tag new players with the game id and show
 * a forced update popup.
 */
using UnityEngine;
using Evrario;
using TensServerObjects;
using Core.Utils;
using Core.Save;
using Core.Localisation;

public class TensServer : Evrario.Server
{
	#region Instance

	public static TensServer Instance
	{
		// The instance is resolved through the base class's typed lookup and is not held in a
		// field here.
		get { return GetTypedInstance<TensServer>(); }
	}
    #endregion

    public void CancelRequestById(string requestGroupId)
    {
        UnqueueRequest(requestGroupId);
    }

    protected override void Init()
    {
        base.Init();
    }

    protected override bool IsProjectVersion()
    {
        return true;
    }

    public void BootStrap()
	{
        m_currentEnviroment = (Evrario.Server.ServerEnviromentID)PlayerPrefs.GetInt("currentServerEnviroment", (int)Evrario.Server.ServerEnviromentID.NONE);
        // A missing value or a stored NONE falls back to LIVE and is saved, so later launches read
        // LIVE directly.
        if(m_currentEnviroment == Evrario.Server.ServerEnviromentID.NONE)
        {
            m_currentEnviroment = Evrario.Server.ServerEnviromentID.LIVE;
            PlayerPrefs.SetInt("currentServerEnviroment", (int)m_currentEnviroment);
        }

        SetURLForEnviroment();
        
        // A new auth player is created only when no stored player loads.
        if (LoadFromPlayerPreferences())
        {

        }
        else
		{
            NewAuthPlayer();
		}
        

	    RegisterServerObjects();
        StartQueue();
	}

    protected override void NewAuthPlayer()
	{
        AuthDetails.authGameId = "tens";
        base.NewAuthPlayer();
	}

    public override void RegisterServerObjects()
    {
        base.RegisterServerObjects();
		// Each string is the type name for that class, and the adventure code looks up friend
		// progress by a key ending in this same name.
		ServerObjectFactory.RegisterType<PlayerAdventureProgress>("tens_player_adventure_progress");
		ServerObjectFactory.RegisterType<PlayerFriendCollection>("player_friend_collection");

        ServerObjectFactory.RegisterType<LevelSettings>("tens_level");
        ServerObjectFactory.RegisterType<LevelBlockTemplate>("tens_level_block_template");
        ServerObjectFactory.RegisterType<TensGameSettings>("game");
		ServerObjectFactory.RegisterType<Competition>("competition");

	}

    protected override void ProcessUpdateAvailable()
    {
        base.ProcessUpdateAvailable();
        string updateTitle = TextManager.Get("UpdatePopup.Title");
        string updateBody = TextManager.Get("UpdatePopup.Body");
        string updateButton = TextManager.Get("UpdatePopup.Button");
        var popup = PopupBase.ShowPopup<PopupYesNo>("Prefabs/PopUps/PopupYesNo", delegate (int button) {
                UnityEngine.Application.OpenURL("https://store-redirect.example/index.html");
        });
        popup.Init(updateTitle, updateBody, updateButton);
        // Only the confirm button stays visible, and the popup does not close itself after a
        // press, so the store link is its one action.
        popup.HideNoButton();
        popup.NotAutoClose();

        Core.Analytics.Dispatcher.SendEvent("forced_upgrade_popup", "game_edition_version", "1.8.1.4904");
    }
}
