/*
 * Connects the game to a remote game server and to the Facebook SDK. A Facebook login produces an
 * access token, and the server exchanges it for a session; the server's reply then replaces the
 * local player and level state through SetUserData. Every server call is a UnityWebRequest run
 * through the Request coroutine, which hands the finished request to a callback. That callback
 * checks for transport errors, then the JSON "code" field, and only then reads "data". Later calls
 * authenticate with Player.SessionKey, so a registration must succeed first. The upload methods
 * push unsynced levels and resources and set the sync flags only on success.
 */
using Facebook.Unity;
using GameAnalyticsSDK;
using Stores;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Kept as one persistent MonoBehaviour because every request runs as a coroutine on it.
/// </summary>
public class NetworkController : MonoBehaviour
{
    /// <summary>
    /// Backing field for the singleton. The Instance getter sets it when it creates a host object,
    /// and Awake sets it when a component already placed in a scene wakes first.
    /// </summary>
    private static NetworkController instance;

    public static NetworkController Instance
    {
        get
        {
            // Lazily builds a persistent host object on first access. DontDestroyOnLoad keeps that
            // object, and the coroutines it runs, alive across scene loads, so pending requests
            // still reach their callbacks.
            if (instance == null)
            {
                GameObject go = new GameObject("SocialController");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<NetworkController>();
            }
            return instance;
        }
    }

    private void Awake()
    {
        // AddComponent runs Awake immediately, so for a component the getter creates, this assigns
        // the same object the getter then stores. A later second component leaves the existing
        // instance in place.
        if (instance == null) instance = this;
    }

    #region Facebook
    public void InitFb()
    {
        ErrorWindow errorWindow = WindowManager.Instance.GetWindow<ErrorWindow>();

        // The first delegate runs when initialization finishes and shows an error window only if
        // the SDK still reports itself uninitialized. The second delegate only logs the SDK's
        // hide/show notification.
        FB.Init(delegate ()
        {
            if (!FB.IsInitialized)
            {
                errorWindow.onClickCloseButton += () => errorWindow.Hide(true);
                errorWindow.Show(Localization.Instance.Get("W_T_ERROR"), "FB.Init() failed :(", false);
            }
        }, isGameShown => Debug.LogFormat("Success Response: OnHideUnity Called. Is game shown:{0}", isGameShown), null);
    }

    /// <summary>
    /// Requests read permissions. On success it hands the current token to RegistrationUserSocial,
    /// which performs the server exchange and invokes callback. On failure it only shows an error
    /// window, and callback is never invoked.
    /// </summary>
    public void LoginFb(Action callback)
    {
        LoadingWindow loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
        ErrorWindow errorWindow = WindowManager.Instance.GetWindow<ErrorWindow>();

        // The loading window stays up until the SDK callback hides it, so it covers the whole
        // login dialog.
        loadingWindow.Show(true);

        List<string> permissions = new List<string>();
        permissions.Add("public_profile");
        permissions.Add("email");
        permissions.Add("user_friends");

        FB.LogInWithReadPermissions(permissions, result =>
        {
            loadingWindow.Hide(false);

            // Both checks are needed, because a cancelled or failed login leaves either no
            // logged-in state or no current token.
            if (FB.IsLoggedIn && AccessToken.CurrentAccessToken != null)
            {
                Debug.Log("!!! access token received");
                RegistrationUserSocial(AccessToken.CurrentAccessToken.TokenString, E_SocialType.Fb, callback);
            }
            else
            {
                errorWindow.onClickCloseButton += () => errorWindow.Hide(true);
                errorWindow.Show(Localization.Instance.Get("W_T_ERROR"), "FB.LogIn() failed :(", false);
            }
        });
    }

    /// <summary>
    /// Logs out of the SDK and clears local player and level data, saving the cleared prefs right
    /// away. There is no server call, and callback runs synchronously before the method returns.
    /// </summary>
    public void LogoutFb(Action callback)
    {
        FB.LogOut();

        Player.Wipe();
        SingletonResources<LevelManager>.Instance.Wipe();
        PlayerPrefs.Save();

        if (callback != null) callback();
    }

    public void InviteFbFriend(Action<string[]> callback)
    {
        LoadingWindow loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
        ErrorWindow errorWindow = WindowManager.Instance.GetWindow<ErrorWindow>();

        loadingWindow.Show(true);

        // This filter makes the request dialog offer only friends who are not users of the app.
        List<object> filterList = new List<object>() { "app_non_users" };

        FB.AppRequest(Localization.Instance.Get("INVITE_MESSAGE"), null, filterList, null, 0, string.Empty, string.Empty, result =>
        {
            loadingWindow.Hide(false);

            List<string> friends = new List<string>();

            // To is null when the dialog is cancelled. The callback still runs in that case, with
            // an empty array.
            if (result.To != null)
            {
                foreach (string to in result.To)
                {
                    friends.Add(to);
                    Debug.Log("Invite userId: " + to);
                }
            }

            if (callback != null) callback(friends.ToArray());
        });
    }

    /// <summary>
    /// Refreshes the current token without a new login dialog. On success it sends the token to the
    /// server through SetAccessToken, so the existing session keeps a valid token. It is reached
    /// only from ReLogin.
    /// </summary>
    private void ReLoginFb()
    {
        LoadingWindow loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
        ErrorWindow errorWindow = WindowManager.Instance.GetWindow<ErrorWindow>();

        loadingWindow.Show(true);

        FB.Mobile.RefreshCurrentAccessToken(result =>
        {
            loadingWindow.Hide(false);

            if (FB.IsLoggedIn && AccessToken.CurrentAccessToken != null)
            {
                Debug.Log("!!! access token received");
                SetAccessToken(AccessToken.CurrentAccessToken.TokenString);
            }
            else
            {
                errorWindow.onClickCloseButton += () => errorWindow.Hide(true);
                errorWindow.Show(Localization.Instance.Get("W_T_ERROR"), "FB.LogIn() failed :(", false);
            }
        });
    }
    #endregion

    #region Networking
    /// <summary>
    /// Creates a guest account on the server and loads it into local state via SetUserData. The
    /// returned request has already been sent, because StartCoroutine runs Request up to its first
    /// yield, which calls SendWebRequest.
    /// </summary>
    public UnityWebRequest RegistrationUserGuest(Action callback)
    {
        LoadingWindow loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
        ErrorWindow errorWindow = WindowManager.Instance.GetWindow<ErrorWindow>();

        loadingWindow.Show(true);

        UnityWebRequest request = UnityWebRequest.Get("https://game-api.example/api.php?cmd=users.guest");
        StartCoroutine(Request(request, delegate (UnityWebRequest request2)
        {
            loadingWindow.Hide(false);

            // Transport and HTTP failures show the request's own error text. A positive "code" in
            // the JSON body is a server-level error, shown with its code and message. callback
            // runs only when both checks pass.
            if (request2.isNetworkError || request2.isHttpError)
            {
                errorWindow.onClickCloseButton += () => errorWindow.Hide(true);
                errorWindow.Show(Localization.Instance.Get("W_T_ERROR"), request2.error, false);
            }
            else
            {
                Debug.Log("users.guest: " + request2.downloadHandler.text);

                var message = JSON.JsonDecode(request2.downloadHandler.text) as Hashtable;

                if ((int)message["code"] > 0)
                {
                    errorWindow.onClickCloseButton += () => errorWindow.Hide(true);
                    errorWindow.Show(string.Format(Localization.Instance.Get("W_T_ERROR_CODE"), message["code"]), message["message"].ToString(), false);
                }
                else
                {
                    Hashtable data = message["data"] as Hashtable;

                    // Replaces all local player and level data with the server's copy before the
                    // callback runs.
                    SetUserData(data);

                    if (callback != null) callback();
                }
            }
        }));

        return request;
    }

    /// <summary>
    /// Exchanges a social access token for a server session. The current session key is added only
    /// when one exists, so a first-time login sends the token alone.
    /// </summary>
    private void RegistrationUserSocial(string accessToken, E_SocialType socialType, Action callback)
    {
        Debug.Log("RegistrationUserSocial socialType: " + socialType);

        LoadingWindow loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
        ErrorWindow errorWindow = WindowManager.Instance.GetWindow<ErrorWindow>();
        MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();

        loadingWindow.Show(true);

        WWWForm form = new WWWForm();
        form.AddField("access_token", accessToken);

        if (!string.IsNullOrEmpty(Player.SessionKey))
        {
            form.AddField("session_key", Player.SessionKey);
        }

        UnityWebRequest request = null;

        // The provider is stored and saved before the request, so ReLogin can later pick the
        // matching refresh path even if this request fails.
        Player.SocialType = socialType;
        PlayerPrefs.Save();

        // Each provider has its own completion command on the server, and all three send the same
        // form.
        switch (Player.SocialType)
        {
            case E_SocialType.Vk:
                request = UnityWebRequest.Post("https://game-api.example/api.php?cmd=users.completeVk", form);
                break;
            case E_SocialType.Ok:
                request = UnityWebRequest.Post("https://game-api.example/api.php?cmd=users.completeOk", form);
                break;
            case E_SocialType.Fb:
                request = UnityWebRequest.Post("https://game-api.example/api.php?cmd=users.completeFb", form);
                break;
        }

        StartCoroutine(Request(request, delegate (UnityWebRequest request2)
        {
            // The loading window is hidden before any branch, so it never stays up after a
            // response arrives.
            loadingWindow.Hide(false);

            if (request2.isNetworkError || request2.isHttpError)
            {
                errorWindow.onClickCloseButton += () => errorWindow.Hide(true);
                errorWindow.Show(Localization.Instance.Get("W_T_ERROR"), request2.error, false);
            }
            else
            {
                Debug.Log("users.complete: " + request2.downloadHandler.text);

                var message = JSON.JsonDecode(request2.downloadHandler.text) as Hashtable;

                if ((int)message["code"] > 0)
                {
                    errorWindow.onClickCloseButton += () => errorWindow.Hide(true);
                    errorWindow.Show(string.Format(Localization.Instance.Get("W_T_ERROR_CODE"), message["code"]), message["message"].ToString(), false);
                }
                else
                {
                    Hashtable data = message["data"] as Hashtable;

                    // An Id of 0 means no account is loaded locally, so the server's account is
                    // taken as it is, without asking.
                    if (Player.Id == 0)
                    {
                        SetUserData(data);

                        // The 50-coin bonus is added after SetUserData, on top of the server's
                        // coin count, and only while level 2 is still closed. For example, if the
                        // server returns 120 coins and level 2 is locked, the player ends with
                        // 170.
                        if (!SingletonResources<LevelManager>.Instance.GetLevel(2).IsOpen)
                        {
                            Player.Coins += 50;
                        }

                        if (callback != null) callback();
                    }
                    else
                    {
                        // The social account belongs to a different server user than the local
                        // one, so the player must confirm before the local data is replaced.
                        // Cancel only closes the window and never calls callback.
                        if (Player.Id != (int)data["id"])
                        {
                            messageWindow.onClickCancelButton += () => messageWindow.Hide(true);
                            messageWindow.onClickOkButton += delegate ()
                            {
                                messageWindow.Hide(true);

                                // The data captured from this response is applied only when OK is
                                // pressed, wiping the current local account.
                                SetUserData(data);

                                if (callback != null) callback();
                            };
                            messageWindow.Show(Localization.Instance.Get("W_T_ACCAUNT_RESTORE"), Localization.Instance.Get("W_B_ACCAUNT_RESTORE"), false);
                        }
                        else
                        {
                            // Same user: only the token, name and photo are refreshed, local
                            // progress is kept, and 50 coins are added.
                            Player.AccessToken = (string)data["access_token"];
                            Player.Name = (string)data["name"];
                            Player.PhotoUrl = (string)data["photo_url"];
                            Player.Coins += 50;

                            PlayerPrefs.Save();

                            if (callback != null) callback();
                        }
                    }
                }
            }
        }));
    }

    /// <summary>
    /// Sends every open level not yet synced, as its 1-based id, stars and best score. With nothing
    /// to send, it returns at once and callback is not called. Errors are silent: the sent levels
    /// keep IsSync false and go out again on the next call.
    /// </summary>
    public void UploadLevels(Action callback = null)
    {
        ArrayList levels = new ArrayList();

        List<Level> levelList = new List<Level>();

        // Level ids are 1-based, so the loop runs up to and including GetLevelCount().
        for (int i = 1; i <= SingletonResources<LevelManager>.Instance.GetLevelCount(); i++)
        {
            Level level = SingletonResources<LevelManager>.Instance.GetLevel(i);

            if (level.IsOpen && !level.IsSync)
            {
                Hashtable hashtable = new Hashtable();
                hashtable.Add("id", i);
                hashtable.Add("stars", level.Stars);
                hashtable.Add("score", level.BestScore);

                levels.Add(hashtable);
                // levelList mirrors the payload, so the response handler marks as synced exactly
                // the levels that were sent.
                levelList.Add(level);
            }
        }

        if (levels.Count == 0) return;
        
        string levelsJson = JSON.JsonEncode(levels);

        Debug.Log(levelsJson);

        WWWForm form = new WWWForm();
        form.AddField("session_key", Player.SessionKey);
        form.AddField("levels", levelsJson);

        UnityWebRequest request = UnityWebRequest.Post("https://game-api.example/api.php?cmd=users.setLevels", form);
        StartCoroutine(Request(request, delegate (UnityWebRequest request2)
        {
            // Upload failures are never shown to the player.
            if (request2.isNetworkError || request2.isHttpError) return;

            Debug.Log("users.setLevels: " + request2.downloadHandler.text);

            Hashtable message = JSON.JsonDecode(request2.downloadHandler.text) as Hashtable;

            // A body that does not decode to a JSON object is treated like a failure.
            if (message == null) return;

            // Unlike the registration paths, where only a positive code is an error, any nonzero
            // code counts as failure here.
            if ((int)message["code"] != 0) return;

            for (int i = 0; i < levelList.Count; i++)
            {
                levelList[i].IsSync = true;
            }

            if (callback != null) callback();
        }));
    }

    /// <summary>
    /// Pushes coins, the permanent energy flag, the ads flag and every boost count, unless
    /// Player.IsSync is already true. On any failure IsSync stays false, so the next call retries.
    /// callback runs only on success.
    /// </summary>
    public void UploadResources(Action callback = null)
    {
        if (Player.IsSync) return;

        Hashtable hashtable = new Hashtable();
        hashtable.Add("coins", Player.Coins);

        // Only the unlimited form of infinite energy is sent, meaning IsEnergyInfinity with an end
        // date of 0. A timed grant, which has a nonzero end date, is left out.
        if (Player.IsEnergyInfinity && Player.EndDateEnergyInfinity == 0)
        {
            hashtable.Add("isEnergyInfinity", true);
        }

        // Ads are reported only when switched off, so a missing key means ads are on.
        if (!AdsController.IsShowAds)
        {
            hashtable.Add("isShowAds", false);
        }

        // Adds one entry per boost, keyed by the enum value. SetUserData reads these back by the
        // enum's name string over the same 0 to Count-1 range.
        for (int i = 0; i < (int)E_BoostType.Count; i++)
        {
            hashtable.Add((E_BoostType)i, Player.GetBoost((E_BoostType)i));
        }

        string resourcesJson = JSON.JsonEncode(hashtable);

        Debug.Log(resourcesJson);

        WWWForm form = new WWWForm();
        form.AddField("session_key", Player.SessionKey);
        form.AddField("resources", resourcesJson);

        UnityWebRequest request = UnityWebRequest.Post("https://game-api.example/api.php?cmd=users.setResources", form);
        StartCoroutine(Request(request, delegate (UnityWebRequest request2)
        {
            if (request2.isNetworkError || request2.isHttpError) return;

            Debug.Log("users.setResources: " + request2.downloadHandler.text);

            Hashtable message = JSON.JsonDecode(request2.downloadHandler.text) as Hashtable;

            if (message == null) return;

            if ((int)message["code"] != 0) return;

            Player.IsSync = true;

            if (callback != null) callback();
        }));
    }

    /// <summary>
    /// Fetches friends with their current level for the map and returns the already-sent request.
    /// Failures are silent and never call callback. The three listed codes open the re-login prompt
    /// instead.
    /// </summary>
    public UnityWebRequest GetMapFriends(Action<List<Friend>> callback)
    {
        WWWForm form = new WWWForm();
        form.AddField("session_key", Player.SessionKey);

        UnityWebRequest request = UnityWebRequest.Post("https://game-api.example/api.php?cmd=users.getMapFriends", form);
        StartCoroutine(Request(request, delegate (UnityWebRequest request2)
        {
            if (request2.isNetworkError || request2.isHttpError) return;

            Debug.Log("users.getMapFriends: " + request2.downloadHandler.text);

            Hashtable message = JSON.JsonDecode(request2.downloadHandler.text) as Hashtable;

            if (message == null) return;

            // Codes 4001, 5001 and 6001 all lead to ReLogin. Any other nonzero code is dropped
            // without a message.
            switch ((int)message["code"])
            {
                case 4001:
                case 5001:
                case 6001:
                    ReLogin();
                    break;
                default:
                    if ((int)message["code"] != 0) return;

                    Hashtable data = message["data"] as Hashtable;
                    ArrayList friendsList = data["friends"] as ArrayList;

                    List<Friend> friends = new List<Friend>();

                    for (int i = 0; i < friendsList.Count; i++)
                    {
                        Hashtable value = friendsList[i] as Hashtable;

                        Friend friend = new Friend();
                        friend.name = value["name"].ToString();
                        friend.photoUrl = value["photo_url"].ToString();
                        // Map entries carry level_id, while the level-friends query fills score
                        // instead, so each Friend has only one of the two set.
                        friend.currLevelId = (int)value["level_id"];

                        friends.Add(friend);
                    }

                    if (callback != null) callback(friends);
                    break;
            }
        }));

        return request;
    }

    /// <summary>
    /// Follows the same flow as GetMapFriends, but for a single level: it sends that level's id and
    /// reads each friend's score.
    /// </summary>
    public UnityWebRequest GetLevelFriends(int levelIndex, Action<List<Friend>> callback)
    {
        WWWForm form = new WWWForm();
        form.AddField("session_key", Player.SessionKey);
        form.AddField("level_id", levelIndex);

        UnityWebRequest request = UnityWebRequest.Post("https://game-api.example/api.php?cmd=users.getLevelFriends", form);
        StartCoroutine(Request(request, delegate (UnityWebRequest request2)
        {
            if (request2.isNetworkError || request2.isHttpError) return;

            Debug.Log("users.getLevelFriends: " + request2.downloadHandler.text);

            Hashtable message = JSON.JsonDecode(request2.downloadHandler.text) as Hashtable;

            if (message == null) return;

            switch ((int)message["code"])
            {
                case 4001:
                case 5001:
                case 6001:
                    ReLogin();
                    break;
                default:
                    if ((int)message["code"] != 0) return;

                    Hashtable data = message["data"] as Hashtable;
                    ArrayList friendsList = data["friends"] as ArrayList;

                    List<Friend> friends = new List<Friend>();

                    for (int i = 0; i < friendsList.Count; i++)
                    {
                        Hashtable value = friendsList[i] as Hashtable;

                        Friend friend = new Friend();
                        friend.name = value["name"].ToString();
                        friend.photoUrl = value["photo_url"].ToString();
                        friend.score = (int)value["score"];

                        friends.Add(friend);
                    }

                    if (callback != null) callback(friends);
                    break;
            }
        }));

        return request;
    }

    /// <summary>
    /// Redeems a code on the server. A positive code shows a generic promo error rather than the
    /// server's message. On success, data.type selects the reward, which is applied locally and
    /// announced in the message window.
    /// </summary>
    public void UseCode(string code)
    {
        ErrorWindow errorWindow = WindowManager.Instance.GetWindow<ErrorWindow>();
        LoadingWindow loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();

        loadingWindow.Show(true);

        WWWForm form = new WWWForm();
        form.AddField("session_key", Player.SessionKey);
        form.AddField("code", code);

        UnityWebRequest request = UnityWebRequest.Post("https://game-api.example/api.php?cmd=users.useCode", form);
        StartCoroutine(Request(request, delegate (UnityWebRequest request2)
        {
            loadingWindow.Hide(false);

            if (request2.isNetworkError || request2.isHttpError)
            {
                errorWindow.onClickCloseButton += () => errorWindow.Hide(true);
                errorWindow.Show(Localization.Instance.Get("W_T_ERROR"), request2.error, false);
            }
            else
            {
                Debug.Log("users.useCode: " + request2.downloadHandler.text);

                Hashtable message = JSON.JsonDecode(request2.downloadHandler.text) as Hashtable;

                if ((int)message["code"] > 0)
                {
                    errorWindow.onClickCloseButton += () => errorWindow.Hide(true);
                    errorWindow.Show(Localization.Instance.Get("W_T_PROMO_ERROR"), Localization.Instance.Get("W_B_PROMO_ERROR"), false);
                }
                else
                {
                    Hashtable data = message["data"] as Hashtable;
                    int type = (int)data["type"];

                    MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
                    messageWindow.onClickOkButton += () => messageWindow.Hide(true);

                    // A type outside 0 to 5 applies nothing and shows no window.
                    switch (type)
                    {
                        case 0:
                            Player.Coins += 50;
                            WindowManager.Instance.GetTopBar().SetCoins(Player.Coins, true);
                            messageWindow.Show(Localization.Instance.Get("W_T_PROMO_OK"), Localization.Instance.Get("W_B_PROMO_OK0"), true);
                            break;
                        case 1:
                            Player.Coins += 100;
                            WindowManager.Instance.GetTopBar().SetCoins(Player.Coins, true);
                            messageWindow.Show(Localization.Instance.Get("W_T_PROMO_OK"), Localization.Instance.Get("W_B_PROMO_OK1"), true);
                            break;
                        case 2:
                            // Skipped when energy is already unlimited (flag set with end date 0),
                            // so a timed grant never overwrites the permanent state.
                            if (!Player.IsEnergyInfinity || Player.EndDateEnergyInfinity != 0)
                            {
                                Player.IsEnergyInfinity = true;

                                if (Player.EndDateEnergyInfinity == 0)
                                {
                                    // With no stored end date, the end becomes the ticks of UTC
                                    // now plus 24 hours.
                                    Player.EndDateEnergyInfinity = DateTime.UtcNow.AddHours(24).Ticks;
                                }
                                else
                                {
                                    // An existing end date is extended from itself, not from now.
                                    // For example, an end stored 10 hours ahead becomes 34 hours
                                    // ahead.
                                    Player.EndDateEnergyInfinity = new DateTime(Player.EndDateEnergyInfinity).AddHours(24).Ticks;
                                }

                                WindowManager.Instance.GetTopBar().SetEnergyInfinty();
                            }

                            // Ads are switched off whether or not the energy grant applied.
                            AdsController.IsShowAds = false;

                            messageWindow.Show(Localization.Instance.Get("W_T_PROMO_OK"), Localization.Instance.Get("W_B_PROMO_OK2"), true);
                            break;
                        case 3:
                            if (!Player.IsEnergyInfinity || Player.EndDateEnergyInfinity != 0)
                            {
                                Player.IsEnergyInfinity = true;

                                if (Player.EndDateEnergyInfinity == 0)
                                {
                                    // Same rule as type 2, but the grant lasts seven days: an end
                                    // 2 days ahead becomes 9 days ahead.
                                    Player.EndDateEnergyInfinity = DateTime.UtcNow.AddDays(7).Ticks;
                                }
                                else
                                {
                                    Player.EndDateEnergyInfinity = new DateTime(Player.EndDateEnergyInfinity).AddDays(7).Ticks;
                                }

                                WindowManager.Instance.GetTopBar().SetEnergyInfinty();
                            }

                            AdsController.IsShowAds = false;

                            messageWindow.Show(Localization.Instance.Get("W_T_PROMO_OK"), Localization.Instance.Get("W_B_PROMO_OK3"), true);
                            break;
                        // Sets the permanent state directly, replacing any timed end date with 0.
                        case 4:
                            Player.IsEnergyInfinity = true;
                            Player.EndDateEnergyInfinity = 0;

                            WindowManager.Instance.GetTopBar().SetEnergyInfinty();
                            AdsController.IsShowAds = false;

                            messageWindow.Show(Localization.Instance.Get("W_T_PROMO_OK"), Localization.Instance.Get("W_B_PROMO_OK4"), true);
                            break;
                        case 5:
                            // Same 24-hour energy rule as type 2. This type also adds one of each
                            // of the four boosts, 30 coins and the starter-pack flag.
                            if (!Player.IsEnergyInfinity || Player.EndDateEnergyInfinity != 0)
                            {
                                Player.IsEnergyInfinity = true;

                                if (Player.EndDateEnergyInfinity == 0)
                                {
                                    Player.EndDateEnergyInfinity = DateTime.UtcNow.AddHours(24).Ticks;
                                }
                                else
                                {
                                    Player.EndDateEnergyInfinity = new DateTime(Player.EndDateEnergyInfinity).AddHours(24).Ticks;
                                }
                            }

                            AdsController.IsShowAds = false;

                            WindowManager.Instance.GetTopBar().SetEnergyInfinty();

                            Player.BoostSwap++;
                            Player.BoostBreak++;
                            Player.BoostRemove++;
                            Player.BoostFind++;

                            Player.Coins += 30;
                            Player.IsPurchasedStarterPack = true;

                            WindowManager.Instance.GetTopBar().SetCoins(Player.Coins, true);

                            messageWindow.Show(Localization.Instance.Get("W_T_PROMO_OK"), Localization.Instance.Get("W_B_PROMO_OK5"), true);
                            break;
                    }
                }
            }
        }));
    }

    /// <summary>
    /// Fetches the friend list with ids, names and photos. Unlike the map and level queries,
    /// transport errors and nonzero codes show an error window. callback runs only on code 0.
    /// </summary>
    public void GetFriends(Action<List<Friend>> callback)
    {
        LoadingWindow loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
        ErrorWindow errorWindow = WindowManager.Instance.GetWindow<ErrorWindow>();

        loadingWindow.Show(true);

        WWWForm form = new WWWForm();
        form.AddField("session_key", Player.SessionKey);

        UnityWebRequest request = UnityWebRequest.Post("https://game-api.example/api.php?cmd=users.getFriends", form);
        StartCoroutine(Request(request, delegate (UnityWebRequest request2)
        {
            loadingWindow.Hide(false);

            if (request2.isNetworkError || request2.isHttpError)
            {
                errorWindow.onClickCloseButton += () => errorWindow.Hide(true);
                errorWindow.Show(Localization.Instance.Get("W_T_ERROR"), request2.error, false);
            }
            else
            {
                Debug.Log("users.getFriends: " + request2.downloadHandler.text);

                Hashtable message = JSON.JsonDecode(request2.downloadHandler.text) as Hashtable;

                // A body that is not a JSON object returns silently, without the error window a
                // nonzero code would get.
                if (message == null) return;

                switch ((int)message["code"])
                {
                    case 4001:
                    case 5001:
                    case 6001:
                        ReLogin();
                        break;
                    default:
                        if ((int)message["code"] != 0)
                        {
                            errorWindow.onClickCloseButton += () => errorWindow.Hide(true);
                            errorWindow.Show("Ошибка: " + (int)message["code"], message["message"].ToString(), false);
                        }
                        else
                        {
                            Hashtable data = message["data"] as Hashtable;
                            ArrayList friendsList = data["friends"] as ArrayList;

                            List<Friend> friends = new List<Friend>();

                            for (int i = 0; i < friendsList.Count; i++)
                            {
                                Hashtable value = friendsList[i] as Hashtable;

                                Friend friend = new Friend();
                                friend.id = (string)value["id"];
                                friend.name = (string)value["name"];
                                friend.photoUrl = (string)value["photo_url"];

                                friends.Add(friend);
                            }

                            if (callback != null) callback(friends);
                        }
                        break;
                }
            }
        }));
    }

    /// <summary>
    /// Registers a refreshed social token with the current session. The local Player.AccessToken
    /// changes only after the server accepts the token.
    /// </summary>
    private void SetAccessToken(string access_token)
    {
        LoadingWindow loadingWindow = WindowManager.Instance.GetWindow<LoadingWindow>();
        ErrorWindow errorWindow = WindowManager.Instance.GetWindow<ErrorWindow>();

        loadingWindow.Show(true);

        WWWForm form = new WWWForm();
        form.AddField("session_key", Player.SessionKey);
        form.AddField("access_token", access_token);

        UnityWebRequest request = UnityWebRequest.Post("https://game-api.example/api.php?cmd=users.setAccessToken", form);
        StartCoroutine(Request(request, delegate (UnityWebRequest request2)
        {
            loadingWindow.Hide(false);

            if (request2.isNetworkError || request2.isHttpError)
            {
                errorWindow.onClickCloseButton += () => errorWindow.Hide(true);
                errorWindow.Show(Localization.Instance.Get("W_T_ERROR"), request2.error, false);
            }
            else
            {
                Debug.Log("users.setAccessToken " + request2.downloadHandler.text);

                Hashtable message = JSON.JsonDecode(request2.downloadHandler.text) as Hashtable;

                if ((int)message["code"] > 0)
                {
                    errorWindow.onClickCloseButton += () => errorWindow.Hide(true);
                    errorWindow.Show(string.Format(Localization.Instance.Get("W_T_ERROR_CODE"), message["code"]), message["message"].ToString(), false);
                }
                else
                {
                    Player.AccessToken = access_token;
                    PlayerPrefs.Save();
                }
            }
        }));
    }

    /// <summary>
    /// Replaces local state with a server account record. Both wipes run first, so nothing from a
    /// previous account survives. id and session_key are required, while the profile, levels and
    /// resources are optional. It ends by setting Player.IsSync, since local resources now match
    /// the server, and saving prefs.
    /// </summary>
    private void SetUserData(Hashtable data)
    {
        Player.Wipe();
        SingletonResources<LevelManager>.Instance.Wipe();

        Player.Id = (int)data["id"];
        Player.SessionKey = (string)data["session_key"];

        // Account detail
        if (data.ContainsKey("access_token"))
        {
            Player.AccessToken = (string)data["access_token"];
        }
        if (data.ContainsKey("name"))
        {
            Player.Name = (string)data["name"];
        }
        if (data.ContainsKey("photo_url"))
        {
            Player.PhotoUrl = (string)data["photo_url"];
        }

        // Analytics
        GameAnalytics.SetCustomId("user" + Player.Id);

        // The birthday string is split on dots. Only when there are exactly three parts is the
        // third parsed as the birth year; otherwise nothing is sent.
        if (data.ContainsKey("birthday"))
        {
            string birthday = (string)data["birthday"];
            string[] birthdayStr = birthday.Split('.');
            if (birthdayStr.Length == 3)
            {
                GameAnalytics.SetBirthYear(int.Parse(birthdayStr[2]));
            }
        }

        if (data.ContainsKey("sex"))
        {
            // Values 0, 1 and 2 map to undefined, female and male. Any other value leaves the
            // analytics gender unset.
            switch ((int)data["sex"])
            {
                case 0:
                    GameAnalytics.SetGender(GAGender.Undefined);
                    break;
                case 1:
                    GameAnalytics.SetGender(GAGender.female);
                    break;
                case 2:
                    GameAnalytics.SetGender(GAGender.male);
                    break;
            }
        }

        // Levels
        ArrayList levels = data["levels"] as ArrayList;

        // Every level the server lists is marked open and synced, so UploadLevels will not resend
        // it. Ids the local LevelManager does not know are skipped.
        if (levels != null && levels.Count > 0)
        {
            for (int i = 0; i < levels.Count; i++)
            {
                Hashtable hashtable = levels[i] as Hashtable;
                Level level = SingletonResources<LevelManager>.Instance.GetLevel((int)hashtable["id"]);

                if (level == null) continue;

                level.IsOpen = true;
                level.IsSync = true;
                level.Stars = (int)hashtable["stars"];
                level.BestScore = (int)hashtable["score"];
            }
        }

        // Resources
        Hashtable resources = data["resources"] as Hashtable;

        if (resources != null && resources.Count > 0)
        {
            if (resources.ContainsKey("coins"))
            {
                Player.Coins = (int)resources["coins"];
            }
            if (resources.ContainsKey("isEnergyInfinity"))
            {
                // A true flag sets the permanent state with end date 0. A false value changes
                // nothing here.
                if ((bool)resources["isEnergyInfinity"])
                {
                    Player.IsEnergyInfinity = true;
                    Player.EndDateEnergyInfinity = 0;
                }
            }
            if (resources.ContainsKey("isShowAds"))
            {
                // Only a false value is applied; true leaves AdsController.IsShowAds unchanged.
                if (!(bool)resources["isShowAds"])
                {
                    AdsController.IsShowAds = false;
                }
            }

            for (int i = 0; i < (int)E_BoostType.Count; i++)
            {
                E_BoostType boostType = (E_BoostType)i;

                // Boosts are looked up by the enum's name string, matching the keys
                // UploadResources sends. A missing key skips that boost.
                if (resources.ContainsKey(boostType.ToString()))
                {
                    Player.SetBoost(boostType, (int)resources[boostType.ToString()]);
                }
            }
        }

        Player.IsSync = true;

        PlayerPrefs.Save();
    }

    /// <summary>
    /// Asks the player to sign in again. On OK, a Facebook account has its token refreshed through
    /// ReLoginFb, and Cancel only closes the window.
    /// </summary>
    private void ReLogin()
    {
        MessageWindow messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
        messageWindow.onClickCancelButton += () => messageWindow.Hide(true);
        messageWindow.onClickOkButton += delegate ()
        {
            messageWindow.Hide(false);

            switch (Player.SocialType)
            {
                case E_SocialType.Vk:
                    break;
                case E_SocialType.Ok:
                    break;
                case E_SocialType.Fb:
                    ReLoginFb();
                    break;
            }
        };
        messageWindow.Show(Localization.Instance.Get("W_T_AUTH_ERROR"), Localization.Instance.Get("W_B_AUTH_ERROR"), false);
    }

    /// <summary>
    /// Sends the request, waits for it to finish, then passes the same request to callback. The
    /// callback checks isNetworkError and isHttpError itself, since this coroutine does no error
    /// handling.
    /// </summary>
    private IEnumerator Request(UnityWebRequest request, Action<UnityWebRequest> callback)
    {
        yield return request.SendWebRequest();

        if (callback != null) callback(request);
    }
    #endregion    
}
