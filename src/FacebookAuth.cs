/*
 * Links the player's account to Facebook. It logs in through the Facebook Unity SDK, reads the
 * account's token_for_business from the Graph API and sends that to the game server for
 * authentication. A successful server answer is compared with the local player and ends in one of
 * three outcomes: a same-account result, an immediate silent swap, or a yes/no popup that can swap
 * accounts. A 401 answer instead leads to a user update that merges the Facebook details into the
 * current player. Results reach callers through a fail callback or a success callback carrying a
 * LoginType. The time of the last server auth or update is kept under the fb_last_info_stamp save
 * key, which lets UpdateFacebookData refresh server-side Facebook data at most once a day.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Evrario;

public static class FacebookAuth
{
    public const int USER_EXISTS_SERVER_CODE = 409;
	/// <summary>
	/// The only error code that LoginCheckErrorCode answers with a merge into the current player
	/// rather than a failure.
	/// </summary>
	public const int COULD_NOT_AUTHENTICATE = 401;
    /// <summary>
    /// Key of the numeric code entry in the server's error Hashtable.
    /// </summary>
    public const string CODE = "code";

    /// <summary>
    /// True from when SwapAccountPopup shows the yes/no popup until SwapAccountResponse handles a
    /// button.
    /// </summary>
    public static bool IsSwapAccountPopupPresent { get; set; }

    private const string LINK_IMAGE = "Icon-Logout-Facebook";

    /// <summary>
    /// One day in seconds (86,400). UpdateFacebookData multiplies it by 1000 to compare it against
    /// millisecond timestamps.
    /// </summary>
    private const long DAY = 24 * 60 * 60;

    /// <summary>
    /// Outcome passed to success callbacks. SILENT_SWAP and SWAP follow a switch to the server's
    /// account. MERGE follows a 401 that led to updating the current player. SAME_ACCOUNT means the
    /// server returned the local player. PERMISSION_ADD comes from the permission flows.
    /// </summary>
    public enum LoginType
    {
        SILENT_SWAP,
        SWAP,
        MERGE,
        SAME_ACCOUNT,
        PERMISSION_ADD
    }
    
    /// <summary>
    /// Builds a new list on each call, because the permission methods remove already granted
    /// entries from the list they get.
    /// </summary>
    public static List<string> GetReadPermissions()
    {
        List<string> permissions = new List<string>();
        permissions.Add("public_profile");
        permissions.Add("email");
        permissions.Add("user_friends");
        return permissions;
    }

    public static List<string> GetPublishPermissions()
    {
        List<string> permissions = new List<string>();
        permissions.Add("publish_actions");

        return permissions;
    }

    /// <summary>
    /// Logs in again only when the SDK is initialized and a non-empty value is stored in
    /// facebookAccessToken. Failure is ignored; success checks app requests and refreshes Facebook
    /// data.
    /// </summary>
    public static void TryReLogin()
    {
        if (Facebook.Unity.FB.IsInitialized)
        {
            AuthDetails auth = TensServer.Instance.GetAuthPlayer();
            bool canRelogin = !string.IsNullOrEmpty(auth.facebookAccessToken);

            if (canRelogin)
            {
                Login(
                    () => {},
                    (LoginType type) => 
                    {
                        CheckAppRequests();
                        UpdateFacebookData();
                    }
                );
            }
        }
    }

    public static void Login()
    {
        Login(() => {}, (LoginType type) => {});
    }

    /// <summary>
    /// When the player is not logged in, the full read login runs first and publish permissions are
    /// requested only after it succeeds. The login's LoginType is therefore dropped, and success
    /// always reports PERMISSION_ADD.
    /// </summary>
    public static void CheckPublishPermissionsOrLogin(Action failCallback, Action<LoginType> sucessCallback, Action swapPopupCallback = null, bool silent = false)
    {
        if (!Core.Facebook.FacebookHelper.IsLoggedIn())
        {
            Login (failCallback, (LoginType type) =>
                {
                    AddPublishPermissions(failCallback, sucessCallback);
                }, swapPopupCallback, silent);
        }
        else
        {
            AddPublishPermissions(failCallback, sucessCallback);
        }
    }

    public static void Login(Action failCallback, Action<LoginType> sucessCallback, Action swapPopupCallback = null, bool silent = false)
    {
        CheckReadPermissionsOrLogin(failCallback, sucessCallback, swapPopupCallback, silent);
    }

    /// <summary>
    /// The logged-out case shows the full-screen loading overlay and starts the SDK read login. The
    /// logged-in case skips server authentication entirely and only asks for missing read
    /// permissions.
    /// </summary>
    public static void CheckReadPermissionsOrLogin(Action failCallback, Action<LoginType> sucessCallback, Action swapPopupCallback = null, bool silent = false)
    {
        if (!Core.Facebook.FacebookHelper.IsLoggedIn())
        {
            List<string> permissions = GetReadPermissions();

			Core.Utils.MonoSingleton<UI.FullScreenLoading>.Instance.RequestSent();
            Facebook.Unity.FB.LogInWithReadPermissions(permissions, (Facebook.Unity.ILoginResult result) =>
            {
				// Hides the overlay before handling the result, so every RequestSent is paired
				// with a RequestReceived whatever the outcome.
				Core.Utils.MonoSingleton<UI.FullScreenLoading>.Instance.RequestReceived();
                AuthLoginCallback(result, failCallback, sucessCallback, swapPopupCallback, silent);
            });
        }
        else
        {
            AddReadPermissions(failCallback, sucessCallback);
        }
    }

    /// <summary>
    /// Only an error-free, non-cancelled login goes on to server authentication. The analytics
    /// event is sent as soon as the SDK login succeeds, before the server answers. Otherwise the
    /// result dictionary is logged as an error, the caller is told, and the SDK session is closed.
    /// </summary>
    public static void AuthLoginCallback(Facebook.Unity.ILoginResult result, Action failCallback, Action<LoginType> sucessCallback, Action swapPopupCallback = null, bool silent = false)
    {
        if (result.Error == null && !result.Cancelled)
        {
            ProceedToAuthenticate(result, failCallback, (LoginType type) =>
                {
                    // Stores the Facebook user id under facebookAccessToken once the login has
                    // succeeded; TryReLogin only checks that this value is non-empty.
                    SaveFacebookToken(result.AccessToken.UserId, null);
                    sucessCallback(type);
                }, swapPopupCallback, silent);
            Core.Analytics.Dispatcher.SendEvent("facebook_login_success");
        }
        else
        {
            Core.Debugging.Debugger.Log("Login: FB.LogInWithReadPermissions " + Core.Debugging.Debugger.ServerObjectAsString(
                new Hashtable((IDictionary)result.ResultDictionary),
                0), Core.Debugging.Debugger.Severity.ERROR);

            failCallback();
            Facebook.Unity.FB.LogOut();
        }
    }

    /// <summary>
    /// Subtracts the granted permissions from the wanted ones and asks the SDK only for the rest.
    /// For example, with publish_actions already granted the list ends up empty, and success is
    /// reported at once with no dialog.
    /// </summary>
    public static void AddPublishPermissions(Action failCallback, Action<LoginType> sucessCallback)
    {
        List<string> permissions = GetPublishPermissions();
        IEnumerable<string> havePermissions = Facebook.Unity.AccessToken.CurrentAccessToken.Permissions;
        foreach (string havePermission in havePermissions)
        {
            permissions.Remove(havePermission);
        }

        if (permissions.Count > 0)
        {
            Facebook.Unity.FB.LogInWithPublishPermissions(permissions, (Facebook.Unity.ILoginResult result) =>
            {
                if (result.Error == null && !result.Cancelled)
                {
                    sucessCallback(LoginType.PERMISSION_ADD);
                }
                else
                {
                    failCallback();
                }
            });
        }
        else
        {
            sucessCallback(LoginType.PERMISSION_ADD);
        }
    }

    /// <summary>
    /// Same subtraction for read permissions. For example, with public_profile and email granted,
    /// only user_friends is requested.
    /// </summary>
    public static void AddReadPermissions(Action failCallback, Action<LoginType> sucessCallback)
    {
        List<string> permissions = GetReadPermissions();
        IEnumerable<string> havePermissions = Facebook.Unity.AccessToken.CurrentAccessToken.Permissions;
        foreach (string havePermission in havePermissions)
        {
            permissions.Remove(havePermission);
        }

        if (permissions.Count > 0)
        {
            Facebook.Unity.FB.LogInWithReadPermissions(permissions, (Facebook.Unity.ILoginResult result) =>
            {
                if (result.Error == null && !result.Cancelled)
                {
                    sucessCallback(LoginType.PERMISSION_ADD);
                }
                else
                {
                    failCallback();
                }
            });
        }
        else
        {
            sucessCallback(LoginType.PERMISSION_ADD);
        }
    }

    /// <summary>
    /// Writes the value into AuthDetails and persists it to player preferences before invoking the
    /// optional callback.
    /// </summary>
    public static void SaveFacebookToken(string token, Action swapPopupCallback)
    {
        TensServer.Instance.AuthDetails.facebookAccessToken = token;
        TensServer.Instance.AuthDetails.SaveToPlayerPreferences();
        if (swapPopupCallback != null)
        {
            swapPopupCallback.Invoke();
        }
    }

    /// <summary>
    /// Fetches token_for_business, then sends it with the current access token to the server. A
    /// server error is routed to LoginCheckErrorCode. A server success first initializes analytics
    /// with the auth player id, then runs the swap check.
    /// </summary>
    public static void ProceedToAuthenticate(Facebook.Unity.ILoginResult result, Action failCallback, Action<LoginType> successCallback, Action swapPopupCallback, bool silent)
    {
        Facebook.Unity.FB.API("/me?fields=token_for_business", Facebook.Unity.HttpMethod.GET, (Facebook.Unity.IGraphResult graphResult) =>
        {
            // Without the business token the server cannot authenticate, so the login fails.
            if (!string.IsNullOrEmpty(graphResult.Error) || graphResult.Cancelled)
            {
                Facebook.Unity.FB.LogOut();
                failCallback();
                return;
            }

            string businessId = graphResult.ResultDictionary["token_for_business"] as string;

            Authenticate(businessId, (Hashtable error) =>
            {
                LoginCheckErrorCode(businessId, error, result, failCallback, successCallback, silent);
            }, (Evrario.ResponseObjectHandler responseHandler) =>
            {
                Core.Analytics.Handler.Initialize(TensServer.Instance.GetAuthPlayer().authPlayerId);
                LoginCheckIfNeedToSwapUsers(responseHandler, failCallback, successCallback, swapPopupCallback, silent);
            });
        });
    }

    /// <summary>
    /// Gathers the stored player, install and game edition ids plus the device language into
    /// FBAuthOptions and queues the Facebook authentication request. The fb_last_info_stamp
    /// timestamp is written when the request is sent, not when it succeeds.
    /// </summary>
    private static void Authenticate(string fbBusinessId, Action<Hashtable> failCallback, Action<Evrario.ResponseObjectHandler> sucessCallback)
    {
        Facebook.Unity.AccessToken fbToken = Facebook.Unity.AccessToken.CurrentAccessToken;
        string playerID = TensServer.Instance.AuthDetails.authPlayerId;
        string installID = TensServer.Instance.AuthDetails.authInstallId;
        string gameID = TensServer.Instance.AuthDetails.authGameId;
        string gameEditionID = TensServer.Instance.AuthDetails.authGameEditionId;
        string gameEditionVersion = TensServer.Instance.AuthDetails.authGameEditionVersion;
        string language = Core.Utils.MonoSingleton<Core.Utils.DeviceSettingsManager>.Instance.Settings.GetLanguageCode();
        EvrarioRequests.Users.FBAuthOptions options = new EvrarioRequests.Users.FBAuthOptions(playerID, fbToken.UserId, fbBusinessId, fbToken.TokenString,
            installID, language, gameID, gameEditionID, gameEditionVersion);
        EvrarioRequests.Users.FacebookaAuthenticate(options, failCallback, sucessCallback, null);
        Core.Utils.SaveDataManager.SetLong("fb_last_info_stamp", Core.Utils.Date.GetEpochTimeMills());
    }

    /// <summary>
    /// Compares the first player in the server answer with the local player by objectID. A
    /// different player is swapped in at once when silent, or offered through the yes/no popup
    /// otherwise. swapPopupCallback runs right after either branch, which in the popup case is
    /// before the player has answered.
    /// </summary>
    public static void LoginCheckIfNeedToSwapUsers(Evrario.ResponseObjectHandler responseHandler, Action failCallback, Action<LoginType> successCallback, Action swapPopupCallback, bool silent)
    {
        EvrarioObjects.Player loggedInPlayer = responseHandler.GetHitFromIndex<EvrarioObjects.Player>(0);
        EvrarioObjects.Player currentPlayer = Core.Utils.MonoSingleton<PlayerHandler>.Instance.GetPlayer();
        if (loggedInPlayer.objectID != currentPlayer.objectID)
        {
            if (silent)
            {
                SwapAccount(responseHandler);
                successCallback(LoginType.SILENT_SWAP);
            }
            else
            {
                SwapAccountPopup(responseHandler, failCallback, successCallback);
            }
            if (swapPopupCallback != null)
            {
                swapPopupCallback.Invoke();
            }
        }
        else
        {
            successCallback(LoginType.SAME_ACCOUNT);
        }
    }

    /// <summary>
    /// Saves the server's auth, sets the new player and raises the swapped-account event. It then
    /// shows the loading overlay while the save data loads from the server. Only after loading does
    /// it return to the start screen and run the market migration.
    /// </summary>
    private static void SwapAccount(Evrario.ResponseObjectHandler responseHandler)
    {
        TensServer.Instance.AuthDetails.SaveAuth(responseHandler);
        PlayerHandler playerHandler = Core.Utils.MonoSingleton<PlayerHandler>.Instance;
        EvrarioObjects.Player player = responseHandler.GetHitFromIndex<EvrarioObjects.Player>(0);
        playerHandler.SetPlayer(player);
        Evrario.Utils.EvrarioEvents.SendPlayerSwappedAccountEvent(player);
		Core.Utils.MonoSingleton<UI.FullScreenLoading>.Instance.RequestSent();
        TensSaveManager.Instance.LoadFromServer(() => 
            {
				Core.Utils.MonoSingleton<UI.FullScreenLoading>.Instance.RequestReceived();
                Core.Utils.MonoSingleton<UI.ScreenManager>.Instance.ReplaceAllScreens(TensScreenManager.ScreenNames[(int)TensScreenManager.Screen.START_SCREEN]);
                TensSaveManager.Instance.ProcessMigrationDataToMarket();
            });
    }

    /// <summary>
    /// Only an error whose code is 401 continues. The profile names are fetched and sent as a user
    /// update that links Facebook to the current player, ending in MERGE. Any other code, or an
    /// error Hashtable with no code, logs out and fails.
    /// </summary>
    public static void LoginCheckErrorCode(string fbBusinessId, Hashtable error, Facebook.Unity.ILoginResult result, Action failCallback, Action<LoginType> successCallback, bool silent)
    {
        Facebook.Unity.AccessToken fbToken = result.AccessToken;
        if (error.ContainsKey(CODE) && (int) error[CODE] == COULD_NOT_AUTHENTICATE)
        {
            string fbUserId = fbToken.UserId;
            string fbTokenString = fbToken.TokenString;

            Facebook.Unity.FB.API("/me?fields=first_name,last_name,email,age_range", Facebook.Unity.HttpMethod.GET, (Facebook.Unity.IGraphResult graphResult) =>
            {
                if (string.IsNullOrEmpty(graphResult.Error) && !graphResult.Cancelled)
                {
                    // The name is first and last name joined by one space, so "A" and "B" give "A
                    // B".
                    string name = (string) graphResult.ResultDictionary["first_name"] + " " + (string) graphResult.ResultDictionary["last_name"];

                    EvrarioRequests.Users.UpdateOptions options = new EvrarioRequests.Users.UpdateOptions(null, fbTokenString, fbBusinessId, name, fbUserId, null, null, null);
                    UpdatePlayer(options, failCallback, successCallback, silent);
                }
                else
                {
                    Facebook.Unity.FB.LogOut();
                    failCallback();
                }
            });

            // Runs as soon as the profile request is started, without waiting for its result.
            CheckAppRequests();
        }
        else
        {
            Facebook.Unity.FB.LogOut();
            failCallback();
        }
    }

    /// <summary>
    /// A server error logs out and fails. Success starts the photo and cover grabs, replaces the
    /// local player with the first hit and reports MERGE. The timestamp is set when the request is
    /// queued.
    /// </summary>
    private static void UpdatePlayer(EvrarioRequests.Users.UpdateOptions options, Action failCallback, Action<LoginType> successCallback, bool silent)
    {
        EvrarioRequests.Users.UpdateUser(options, (Hashtable errorResponse) =>
            {
                Facebook.Unity.FB.LogOut();
                failCallback();
            }, (Evrario.ResponseObjectHandler objectHandler) =>
            {
                GrabFacebookPhoto();
                GrabFacebookCover();
                Core.Utils.MonoSingleton<PlayerHandler>.Instance.SetPlayer(objectHandler.GetHitFromIndex<EvrarioObjects.Player>(0));
                successCallback(LoginType.MERGE);
            }, null);
        Core.Utils.SaveDataManager.SetLong("fb_last_info_stamp", Core.Utils.Date.GetEpochTimeMills());
    }

    /// <summary>
    /// Fetches pending app requests and deletes every one returned. A non-error result is read as a
    /// data list whose entries each have id and data strings.
    /// </summary>
    public static void CheckAppRequests()
    {
        Core.Facebook.FacebookHelper.GetAppRequests((Facebook.Unity.IGraphResult result) =>
            {
                // A failed request has no list to read; the requests wait for the next login.
                if (!string.IsNullOrEmpty(result.Error) || result.Cancelled)
                {
                    return;
                }

                List<object> dataResponse = result.ResultDictionary["data"] as List<object>;
                List<string> appRequestsList = new List<string>();
                List<string> playerList = new List<string>();
                for (int i = 0; i < dataResponse.Count; i++)
                {
                    Dictionary<string, object> dictionary = dataResponse[i] as Dictionary<string, object>;
                    string id = dictionary["id"] as string;
                    // Takes the part of the request id before the first underscore, so "12_34"
                    // gives "12". An id without an underscore is used whole.
                    string facebookId = id.Split('_')[0];
                    string type = dictionary["data"] as string;
                    switch (type)
                    {
                        default:
                            break;
                        case "apprequest":
                            break;
                        case "askfor":
                            break;
                        case "send":
                            break;
                        case "turn":
                            break;
                    }

                    playerList.Add(facebookId);
                    appRequestsList.Add(id);
                }

                if (playerList.Count > 0)
                {
                    DeleteAppRequests(appRequestsList);
                }
                else
                {
                    if (appRequestsList.Count > 0)
                    {
                        DeleteAppRequests(appRequestsList);
                    }
                }
            }
        );
    }

    /// <summary>
    /// Issues one delete call per id, in list order; an empty list makes no calls.
    /// </summary>
    private static void DeleteAppRequests(List<string> appRequestIdList)
    {
        for (int i = 0; i < appRequestIdList.Count; i++)
        {
            Core.Facebook.FacebookHelper.DeleteAppRequests(appRequestIdList[i]);
        }
    }

    /// <summary>
    /// Yes accepts the swap and reports success; any other button logs out and reports
    /// failure. The popup flag is cleared either way.
    /// </summary>
    private static void SwapAccountResponse(int button, Evrario.ResponseObjectHandler responseHandler, Action failCallback, Action<LoginType> successCallback)
    {
        if (button == PopupYesNo.YES)
        {
            SwapAccount(responseHandler);
            successCallback(LoginType.SWAP);
        }
        else
        {
            Facebook.Unity.FB.LogOut();
            if (failCallback != null)
            {
                failCallback();
            }
        }
        IsSwapAccountPopupPresent = false;
    }

    /// <summary>
    /// Shows the localized yes/no swap popup. The button handler keeps the server response so that
    /// a yes can swap to it later. The present flag is set after the popup is shown.
    /// </summary>
    private static void SwapAccountPopup(Evrario.ResponseObjectHandler responseHandler, Action failCallback, Action<LoginType> successCallback)
    {
        string title = Core.Localisation.TextManager.Get("FacebookConnect.Swap");
        string info = Core.Localisation.TextManager.Get("FacebookConnect.Swap2");

        Core.Utils.PopupBase.ShowPopup<PopupYesNo>("Prefabs/PopUps/PopupYesNo", (int button) => SwapAccountResponse(button, responseHandler, failCallback, successCallback)).Init(title, info);

        IsSwapAccountPopupPresent = true;
    }

    private static void SucessLinkPopup()
    {
    }

    /// <summary>
    /// Button index 0 starts both the photo and the cover grab; other indexes do nothing.
    /// </summary>
    private static void GrabPhotoDecission(int buttonIndex)
    {
        if (buttonIndex == 0)
        {
            GrabFacebookPhoto();
            GrabFacebookCover();
        }
    }

    public static void GrabFacebookPhoto(Action<Hashtable> failCallback = null, Action<Evrario.ResponseObjectHandler> successCallback = null, Action<UnityEngine.Texture2D> textureLoadedCallback = null)
    {
    }

    public static void GrabFacebookCover(Action<Hashtable> failCallback = null, Action<Evrario.ResponseObjectHandler> successCallback = null, Action<UnityEngine.Texture2D> textureLoadedCallback = null)
    {
    }

    /// <summary>
    /// Passes the texture to textureLoadedCallback when one is given.
    /// </summary>
    public static void GrabImageGeneric(string arg, UnityEngine.Texture2D texture, Action<Hashtable> failCallback, Action<Evrario.ResponseObjectHandler> successCallback, Action<UnityEngine.Texture2D> textureLoadedCallback)
    {
        if (textureLoadedCallback != null)
        {
            textureLoadedCallback.Invoke(texture);
        }
    }

    /// <summary>
    /// Refreshes the server's Facebook data when logged in and at least a day has passed since
    /// fb_last_info_stamp. With no stored stamp, the default of 0 makes the wait equal the whole
    /// epoch time, so the refresh runs.
    /// </summary>
    public static void UpdateFacebookData()
    {
        if (Facebook.Unity.FB.IsLoggedIn)
        {
            long previousEpoch = Core.Utils.SaveDataManager.GetLong("fb_last_info_stamp", 0L);
            long waitTime = Core.Utils.Date.GetEpochTimeMills() - previousEpoch;

            // Compares milliseconds against 24 * 60 * 60 * 1000 = 86,400,000. A stamp 23 hours old
            // (82,800,000 ms) therefore skips the refresh.
            if (waitTime >= DAY * 1000)
            {
                Facebook.Unity.FB.API("/me?fields=token_for_business", Facebook.Unity.HttpMethod.GET, (Facebook.Unity.IGraphResult graphResult) =>
                {
                    // A failed request leaves the refresh due next time.
                    if (!string.IsNullOrEmpty(graphResult.Error) || graphResult.Cancelled)
                    {
                        return;
                    }

                    string fbBusinessID = graphResult.ResultDictionary["token_for_business"] as string;

                    EvrarioRequests.Users.UpdateOptions options = new EvrarioRequests.Users.UpdateOptions(null, Facebook.Unity.AccessToken.CurrentAccessToken.TokenString, fbBusinessID, null, Facebook.Unity.AccessToken.CurrentAccessToken.UserId, null, null, null);
                    // Sent with no callbacks, so the stamp below is written whether or not the
                    // update succeeds.
                    EvrarioRequests.Users.UpdateUser(options, null, null, null);
                    Core.Utils.SaveDataManager.SetLong("fb_last_info_stamp", Core.Utils.Date.GetEpochTimeMills());
                });
            }
        }
    }
}
