/*
 * Connects the game's menus and its social layer: it spawns menu prefabs in front of the main
 * camera, drives Facebook SDK login, permission checks, friend lists, app requests and feed posts,
 * and exchanges comma-separated "paramstr" forms with a game server through WWW coroutines. Most
 * social flows run in two halves. An Open or Cache method clears static lists on Base and fires a
 * Graph API call, and a response callback refills those lists and instantiates the matching menu.
 * Later Send methods read the same lists by index, so lists that are cleared and filled together
 * must stay parallel and the same length. Static events carry a one-second tick and two-stage
 * orientation changes to other scripts, and the delayMenu flags stop a second request from
 * starting while one is pending.
 */
using UnityEngine;
using Facebook;
using Facebook.MiniJSON;
using System;
using System.Collections;
using System.Collections.Generic;  // dic

/// <summary>
/// Needs scene objects named GameController and DataController, which Start looks up, and a main
/// camera, because every menu is placed relative to Camera.main.
/// </summary>
public class InterfaceController : MonoBehaviour
{
    /// <summary>
    /// Object ids passed as the object-id argument of FB.AppRequest: FBidLife for life asks and
    /// gifts, FBidKey for key asks and gifts.
    /// </summary>
    public string FBidLife, FBidKey;
    /// <summary>
    /// Read only by ShareResults: FBfeedLink and FBfeedPicture become the link and picture of the
    /// feed story, and FBactionLink becomes its action link.
    /// </summary>
    public string FBfeedLink, FBfeedPicture; //social
    public string FBactionLink;

    /// <summary>
    /// Menu prefabs. Each is cloned by its Open method at x 0, the main camera's y and a fixed
    /// negative z between -2 and -5, for example -5 for invite and store and -2 for the offline and
    /// permission menus.
    /// </summary>
    public GameObject connectingMenu;
    public GameObject disconnectMenu;
    public GameObject connectMenu;
    public GameObject inviteMenu;
    public GameObject askMenu;
    public GameObject sendMenu;
    public GameObject mailMenu;
    public GameObject toplistOffMenu;
    public GameObject toplistOnDetailsMenu;
    public GameObject toplistOnCompleteMenu;
    public GameObject topfriendlevel;
    public GameObject energyMenu;
    public GameObject energyAddedMenu;
    public GameObject storeMenu;
    public GameObject settingsMenu;
    public GameObject levelDetailsMenu;
    public GameObject pauseMenu;
    public GameObject completeMenu;
    public GameObject failedMenu;
    public GameObject exitMenu;
    public GameObject outofmovesMenu;
    /// <summary>
    /// Indexed 0 to 7 by OpenBooster1 to OpenBooster8, so every one of them works only with at
    /// least eight prefabs; a shorter array makes the higher methods throw
    /// IndexOutOfRangeException.
    /// </summary>
    public GameObject[] boosterMenu; //number of boosters
    public GameObject catwin;
    public GameObject portrait_me;
    public GameObject inviteMenuOff;
    public GameObject sendMenuOff;
    public GameObject rateusMenu;
    public GameObject mailMenuOff;
    public GameObject locationMenu;
    public GameObject askKeyMenu;
    public GameObject earnedCoinsMenu;
    /// <summary>
    /// Indexed from 1 by OpenChestBooster, which subtracts one: number 1 opens element 0.
    /// </summary>
    public GameObject[] chestBoosterMenu;
    /// <summary>
    /// Indexed 0 to 2 by OpenBoosterLev1 to OpenBoosterLev3.
    /// </summary>
    public GameObject[] boosterLevMenu;
    public GameObject permissionFriendsMenu;

    /// <summary>
    /// Found by object name in Start; supplies round data, location state, scores and energy to the
    /// methods below.
    /// </summary>
    private GameController gamecontroller;
    private DataController datacontroller;
    /// <summary>
    /// Busy flags for the invite, ask (shared by the life and key asks), send-lives and mail flows.
    /// Each is set just before its Graph request and cleared by the response callback after it
    /// instantiates the menu, so taps while a request is in flight are ignored; if the callback
    /// never completes, the flag stays set.
    /// </summary>
    private bool delayMenuInvite,
                 delayMenuAsk,
                 delayMenuSendLives,
                 delayMenuMail;
    /// <summary>
    /// Coins menu opened by the last SendInviteReguests that earned a reward, otherwise null;
    /// inviteReguestsCallback uses it to show zero coins when the dialog ends in a cancel or an
    /// error.
    /// </summary>
    private GameObject earnedmenu;

    /// <summary>
    /// Raised by LoginCallback after a successful login, before permissions are refreshed and
    /// scores synced.
    /// </summary>
    public delegate void FBLogin();
    public static event EverySecond OnFBLogin;

    /// <summary>
    /// Two-stage orientation events: SetOrientScreen raises OnRotate and then OnRotateSecond, so
    /// second-stage handlers run after every first-stage handler has returned.
    /// </summary>
    public delegate void RotateAction();
    public static event RotateAction OnRotate;
    public delegate void RotateActionSecond();
    public static event RotateActionSecond OnRotateSecond;

    /// <summary>
    /// Raised once per second by TimerEverySecond, which Start schedules with InvokeRepeating.
    /// </summary>
    public delegate void EverySecond();
    public static event EverySecond OnEverySecond;

    /// <summary>
    /// Locks orientation to the shape the screen has when the component is enabled: taller than
    /// wide gives Portrait, wider or square gives Landscape.
    /// </summary>
    void OnEnable()
    {
        if (Screen.height > Screen.width) Screen.orientation = ScreenOrientation.Portrait;
        else Screen.orientation = ScreenOrientation.Landscape;
    }
    /// <summary>
    /// Order matters. Orientation listeners fire first, then the two controllers are looked up,
    /// then the tick starts. The scene must hold objects named GameController and DataController
    /// with those components, or later calls throw NullReferenceException. Facebook init happens
    /// only in the Load scene and the engagement prompt only in the Menu scene.
    /// </summary>
    void Start()
    {
        SetOrientScreen();
        gamecontroller = GameObject.Find("GameController").GetComponent<GameController>();
        datacontroller = GameObject.Find("DataController").GetComponent<DataController>();
        // InvokeRepeating finds the method by its name string, with zero delay and a one-second
        // period, so renaming TimerEverySecond stops the tick without a compile error.
        InvokeRepeating("TimerEverySecond", 0, 1);  // timer event      
        if (Application.loadedLevelName == "Load") CallFBInit();  // fb init
        if (Application.loadedLevelName == "Menu") CreateEngagements();  // rate us, invite, send lives
    }
    void TimerEverySecond()
    {
        // A static event with no subscribers is null, hence the check.
        if (OnEverySecond != null) OnEverySecond();
    }
    void Update()
    {
        // Base.ScreenRotationEvent is polled every frame; when it reports a rotation, the
        // listeners are re-run half a second later through Invoke by name instead of in this
        // frame.
        if (Base.ScreenRotationEvent())
            Invoke("SetOrientScreen", 0.5f);
    }
    /// <summary>
    /// Runs on every scene load but acts only in Menu. If the permission state is already known,
    /// the mail badge is refreshed right away; otherwise RequestAboutMyPermissionsResponse calls
    /// CheckMail itself once the permissions arrive. Invitable friends are fetched only while the
    /// cache is empty.
    /// </summary>
    void OnLevelWasLoaded()
    {
        if (Application.loadedLevelName == "Menu")
        {
            SendRequestAboutMyPermissions();
            if (Base.isPermissionSet) CheckMail();
            // cache invitable friends (50 friends max 1-st request)
            if (Base.InviteFriendId.Count == 0) CacheInviteFriends();
        }
    }
    /// <summary>
    /// FB.Init is skipped when the SDK is already initialized; both init callbacks do nothing.
    /// </summary>
    void CallFBInit()
    {
        if (!FB.IsInitialized) FB.Init(OnInitComplete, OnHideUnity, null);
    }
    void OnHideUnity(bool isGameShown) { }
    void OnInitComplete() {}
    /// <summary>
    /// Does nothing if already logged in. Otherwise it starts a login for public_profile and
    /// user_friends and shows the connecting menu at z -4. LoginCallback later finds that menu by
    /// the tag m_connecting and destroys it, so the prefab must carry that tag.
    /// </summary>
    void CallFBLogin()
    { // app request login + user_friends 
        if (!FB.IsLoggedIn)
        {
            FB.Login("public_profile,user_friends", LoginCallback);
            Vector3 posconnecting = new Vector3(0, Camera.main.transform.position.y, -4);
            Instantiate(connectingMenu, posconnecting, Quaternion.identity);
        }
    }
    /// <summary>
    /// Unlike CallFBLogin it does not check the login state, asks only for user_friends, and shares
    /// the same callback and connecting menu.
    /// </summary>
    void CallFBReAskPermissions()
    { // app request login + user_friends after login 
        FB.Login("user_friends", LoginCallback);
        Vector3 posconnecting = new Vector3(0, Camera.main.transform.position.y, -4);
        Instantiate(connectingMenu, posconnecting, Quaternion.identity);
    }
    /// <summary>
    /// Removes the connecting menu, then picks one of three outcomes. An SDK error, or a finished
    /// login where the user is still logged out, shows the disconnect menu. A real login shows the
    /// connect menu, raises OnFBLogin, re-reads the permissions and starts the score sync.
    /// </summary>
    void LoginCallback(FBResult result)
    {
        GameObject menu_connecting = GameObject.FindWithTag("m_connecting");
        Destroy(menu_connecting);
        if (result.Error != null)
        {
            Vector3 posdisconnecting = new Vector3(0, Camera.main.transform.position.y, -4);
            Instantiate(disconnectMenu, posdisconnecting, Quaternion.identity);
        }
        else if (!FB.IsLoggedIn)
        {
            Vector3 posdi = new Vector3(0, Camera.main.transform.position.y, -4);
            Instantiate(disconnectMenu, posdi, Quaternion.identity);
        }
        else
        {
            Vector3 posco = new Vector3(0, Camera.main.transform.position.y, -4);
            Instantiate(connectMenu, posco, Quaternion.identity);
            if (OnFBLogin != null) OnFBLogin();
            SendRequestAboutMyPermissions();
            ScoresFBSynhro();
        }
    }
    /// <summary>
    /// Logs out and shows the disconnect menu at z -3; the permission flags on Base keep their
    /// values.
    /// </summary>
    void CallFBLogout()
    {
        FB.Logout();
        Vector3 posdi = new Vector3(0, Camera.main.transform.position.y, -3);
        Instantiate(disconnectMenu, posdi, Quaternion.identity);
    }
    /// <summary>
    /// Without a login no request is made, so the permission flags and isPermissionSet keep their
    /// old values.
    /// </summary>
    void SendRequestAboutMyPermissions()
    {
        if (FB.IsLoggedIn)
            FB.API("me/permissions", HttpMethod.GET, RequestAboutMyPermissionsResponse);
    }
    /// <summary>
    /// Reads the Graph "data" array of permission/status pairs and looks only at user_friends and
    /// email. Status "granted" sets the flag, any other status clears it, and a permission missing
    /// from the list leaves its flag untouched. Example: user_friends granted plus email declined
    /// gives isPermissionFriends true and isPermissionEmail false.
    /// </summary>
    void RequestAboutMyPermissionsResponse(FBResult result)
    {           
        var dic = Json.Deserialize(result.Text) as Dictionary<string, object>;
        var data = new List<object>();
        // data defaults to an empty list, so a null or non-object response counts as no
        // permissions and still reaches isPermissionSet.
        if (dic != null && dic.ContainsKey("data")) data = (List<object>)dic["data"];
        if (data.Count > 0)
            for (int i = 0; i < data.Count; i++)
            {
                // Each element is cast to a dictionary and both keys are read directly, so an
                // element without permission or status throws, and the rest of the method,
                // including isPermissionSet, is skipped.
                var permission = (Dictionary<string, object>)data[i];
                var entry = new Dictionary<string, string>();
                entry["permission"] = (string)permission["permission"];
                entry["status"] = (string)permission["status"];
                if (entry["permission"] == "user_friends")
                {
                    if (entry["status"] == "granted") Base.isPermissionFriends = true;
                    else Base.isPermissionFriends = false;
                }
                if (entry["permission"] == "email")
                {
                    if (entry["status"] == "granted") Base.isPermissionEmail = true;
                    else Base.isPermissionEmail = false;
                }
            }
        // Set even when the response held no data; OnLevelWasLoaded reads it to decide whether the
        // mail badge can be refreshed immediately.
        Base.isPermissionSet = true;
        // In the Load scene a granted friends permission queues the invite prompt phase. In the
        // Menu scene the mail badge is refreshed, which covers the case OnLevelWasLoaded deferred.
        if (Application.loadedLevelName == "Load" && Base.isPermissionFriends) Base.TasksPhasesQueue.Enqueue(Phases.OpenInviteOn);
        if (Application.loadedLevelName == "Menu") CheckMail();
    }
    /// <summary>
    /// Sends /me only while the profile is unsaved: it needs a login, the email permission, and
    /// isDataAboutMeSet still false.
    /// </summary>
    void SendRequestAboutMe()
    {
        if (FB.IsLoggedIn && !Base.isDataAboutMeSet && Base.isPermissionEmail)
            FB.API("/me", HttpMethod.GET, RequestAboutMe);
    }
    /// <summary>
    /// Exceptions raised while parsing or starting the upload are swallowed by the empty catch. In
    /// that case isDataAboutMeSet stays false, so a later SendRequestAboutMe can try again.
    /// </summary>
    void RequestAboutMe(FBResult result)
    {
        try
        {
            var dic = Json.Deserialize(result.Text) as Dictionary<string, object>;
            StartCoroutine(SaveDataAboutMe(dic));
        }
        catch {}
    }
    /// <summary>
    /// Posts the profile as one comma-joined paramstr: command code 15, the game id, then id,
    /// email, first_name, last_name, gender, link, locale, name, timezone, updated_time, verified
    /// and the device identifier, in that order. Every key is read directly from the /me
    /// dictionary, so a missing field throws before any request is sent.
    /// </summary>
    IEnumerator SaveDataAboutMe(Dictionary<string, object> resp)
    {
        WWWForm form = new WWWForm();
        string par = "15," + Base.idGame.ToString() + "," +
                             resp["id"] + "," +
                             resp["email"] + "," +
                             resp["first_name"] + "," +
                             resp["last_name"] + "," +
                             resp["gender"] + "," +
                             resp["link"] + "," +
                             resp["locale"] + "," +
                             resp["name"] + "," +
                             resp["timezone"] + "," +
                             resp["updated_time"] + "," +
                             resp["verified"] + "," +
                             SystemInfo.deviceUniqueIdentifier.ToString();
        form.AddField("paramstr", par);
        WWW connect = new WWW("https://api-host.example/serv/api/gserv", form);
        yield return connect;
        // isDataAboutMeSet is set only when the post ends without a transport error; the reply
        // body is not checked.
        if(connect.error == null)
            Base.isDataAboutMeSet = true;
    }
    /// <summary>
    /// Clears the four parallel invite caches before the request so the response appends to empty
    /// lists; when logged out the caches are left as they are.
    /// </summary>
    void CacheInviteFriends()
    {
        if (FB.IsLoggedIn)
        {
            Base.InviteFriendId.Clear();
            Base.InviteFriendName.Clear();
            Base.InviteFriendPhoto.Clear();
            Base.InviteFriendBox.Clear();
            FB.API("/me/invitable_friends", HttpMethod.GET, CacheInviteFriendsResponse);
        }
    }
    /// <summary>
    /// Fills the invite caches from the first 50 entries of the response, each with id, name,
    /// picture.data.url and a box value of 0. Example: 73 invitable friends give 50 entries in each
    /// list. An empty or non-object response leaves the lists empty.
    /// </summary>
    void CacheInviteFriendsResponse(FBResult result)
    {
        var dic = Json.Deserialize(result.Text) as Dictionary<string, object>;
        var data = new List<object>();
        if (dic != null && dic.ContainsKey("data")) data = (List<object>)dic["data"];
        if (data.Count > 0)
        {
            int lng = data.Count;
            // The cap keeps at most 50 rows, the same limit the other friend lists here use.
            lng = lng > 50 ? 50 : lng;
            for (int i = 0; i < lng; i++)
            {
                var friend = (Dictionary<string, object>)data[i];
                var entry = new Dictionary<string, string>();
                entry["id"] = (string)friend["id"];
                entry["name"] = (string)friend["name"];
                var picture = (Dictionary<string, object>)friend["picture"];
                var pictureData = (Dictionary<string, object>)picture["data"];
                var pictureEntry = new Dictionary<string, string>();
                pictureEntry["url"] = (string)pictureData["url"];
                Base.InviteFriendId.Add((string)friend["id"]);
                Base.InviteFriendName.Add((string)friend["name"]);
                Base.InviteFriendPhoto.Add((string)pictureData["url"]);
                Base.InviteFriendBox.Add(0);
            }
        }
    }
    /// <summary>
    /// With a login, no invite request pending, and the game in WaitUser or LevelDetails, it does
    /// one of two things. With the friends permission it clears the five friend lists and requests
    /// invitable friends; without it, it opens the permission menu. Without a login it opens the
    /// offline invite menu, but only in WaitUser; in other phases nothing happens.
    /// </summary>
    void OpenInviteFriends()
    {
        if (FB.IsLoggedIn)            
            if (!delayMenuInvite)
                if (Base.GamePhase == Phases.WaitUser || Base.GamePhase == Phases.LevelDetails)
                {
                    if (Base.isPermissionFriends)
                    {
                        delayMenuInvite = true;
                        Base.friendId.Clear();
                        Base.friendName.Clear();
                        Base.friendPhoto.Clear();
                        Base.friendBox.Clear();
                        Base.friendInvite.Clear();
                        FB.API("/me/invitable_friends", HttpMethod.GET, InviteFriendsResponse);
                    }
                    else OpenPermissionFriendsOff();
                }
        if (!FB.IsLoggedIn)
            if (Base.GamePhase == Phases.WaitUser)
                OpenInviteFriendsOff();
    }
    /// <summary>
    /// Builds the parallel friend lists from up to 50 invitable friends, each unticked with
    /// friendInvite defaulted to 1, and joins the names into a semicolon list for CheckInvites,
    /// which then opens the menu. With no friends or no permission the menu opens here at once.
    /// Either way the invite menu opens and delayMenuInvite is cleared.
    /// </summary>
    void InviteFriendsResponse(FBResult result)
    {
        if (Base.isPermissionFriends)
        {
            List<string> ConvertNametoId = new List<string>();
            string friends = string.Empty;
            var dic = Json.Deserialize(result.Text) as Dictionary<string, object>;
            var data = new List<object>();
            if (dic != null && dic.ContainsKey("data")) data = (List<object>)dic["data"];
            if (data.Count > 0)
            {
                int lng = data.Count;
                lng = lng > 50 ? 50 : lng;
                for (int i = 0; i < lng; i++)
                {
                    var friend = (Dictionary<string, object>)data[i];
                    var entry = new Dictionary<string, string>();
                    entry["id"] = (string)friend["id"];
                    entry["name"] = (string)friend["name"];
                    ConvertNametoId.Add(Base.GetUnicodeString(entry["name"]));
                    var picture = (Dictionary<string, object>)friend["picture"];
                    var pictureData = (Dictionary<string, object>)picture["data"];
                    var pictureEntry = new Dictionary<string, string>();
                    pictureEntry["url"] = (string)pictureData["url"];
                    Base.friendId.Add((string)friend["id"]);
                    Base.friendName.Add((string)friend["name"]);
                    Base.friendPhoto.Add((string)pictureData["url"]);
                    // friendBox starts at 0 (unticked); the invite menu presumably sets it to 1
                    // for chosen rows, which SendInviteReguests reads.
                    Base.friendBox.Add(0);
                    Base.friendInvite.Add(1);
                    // friendName[i] is the name just added, because OpenInviteFriends cleared the
                    // lists and each pass adds one row. Example: names A and B give "A;B" after
                    // Base.GetUnicodeString.
                    if (friends == string.Empty)
                        friends = Base.GetUnicodeString(Base.friendName[i]);
                    else
                        friends = friends + ";" + Base.GetUnicodeString(Base.friendName[i]);
                }
                // CheckInvites opens the menu and clears the busy flag on this path, so neither
                // happens here.
                StartCoroutine(CheckInvites(friends));  // check coming sent invites
            }
            else
            {
                Vector3 posInv = new Vector3(0, Camera.main.transform.position.y, -5);
                Instantiate(inviteMenu, posInv, Quaternion.identity);
                delayMenuInvite = false;
            }
        }
        else
        {
            Vector3 posInv = new Vector3(0, Camera.main.transform.position.y, -5);
            Instantiate(inviteMenu, posInv, Quaternion.identity);
            delayMenuInvite = false;
        }
    }
    /// <summary>
    /// Sends command 24 with the game id, the user id and the semicolon name list. It expects the
    /// reply as semicolon-separated name:value pairs in the same order as the names sent, and the
    /// value of pair i becomes friendInvite[i]. Example: "A:0;B:1" sets friendInvite[0] to 0 and
    /// friendInvite[1] to 1.
    /// </summary>
    IEnumerator CheckInvites(string friends)
    {
        WWWForm form = new WWWForm();
        string par = "24," + Base.idGame.ToString() + "," + FB.UserId.ToString() + "," + friends;
        form.AddField("paramstr", par);
        WWW connect = new WWW("https://api-host.example/serv/api/gserv", form);
        yield return connect;
        // Parsing errors are swallowed. A pair without a colon, or a reply longer than the list,
        // ends the loop at that point, leaving earlier rows updated and later ones at their
        // default of 1.
        try
        {
            string resp = Base.respDeserialize(connect);
            string[] friendsinv = resp.Split(';');
            for (int i = 0; i < friendsinv.Length; i++)
            {
                string[] f = friendsinv[i].Split(':');
                Base.friendInvite[i] = int.Parse(f[1].ToString());
            }
        }
        catch {}
        // Runs after the try whatever its outcome, so once the request completes the menu opens
        // and the busy flag is cleared.
        Vector3 posInv = new Vector3(0, Camera.main.transform.position.y, -5);
        Instantiate(inviteMenu, posInv, Quaternion.identity);
        delayMenuInvite = false;
    }
    /// <summary>
    /// Collects the ticked rows (friendBox 1) as recipients, joins their names for SaveInvites, and
    /// counts as reward the ticked rows whose friendInvite is 0. Example: three ticked friends with
    /// friendInvite 0, 1, 0 send three invites and give a reward of 2. The request, the server save
    /// and the coins menu happen only when at least one friend is ticked.
    /// </summary>
    void SendInviteReguests()
    {
        string friends = string.Empty;
        string msg = "Join to " + Base.nameGame + " adventures with me";
        int amount = Base.friendName.Count;
        List<string> recipients = new List<string>();
        int reward = 0;
        earnedmenu = null;
        for (int i = 0; i < amount; i++)
        {
            if (Base.friendBox[i] == 1)
            {
                recipients.Add(Base.friendId[i]);
                if (friends == string.Empty)
                    friends = Base.GetUnicodeString(Base.friendName[i]);
                else
                    friends = friends + ";" + Base.GetUnicodeString(Base.friendName[i]);
                // friendInvite holds the value set by CheckInvites: 1 unless the server reported 0
                // for that name.
                if(Base.friendInvite[i] == 0) reward++;
            }
        }
        if (recipients.Count != 0)
        {
            string[] groupfIds = recipients.ToArray();
            // Plain app request: no action type, empty object id, no filters or data, and the game
            // name as title.
            FB.AppRequest(msg, null, string.Empty, groupfIds, string.Empty, Base.nameGame, inviteReguestsCallback);
            StartCoroutine(SaveInvites(friends));
            // The coins menu opens before the dialog result is known; inviteReguestsCallback later
            // sets its count to zero if the result text reports a cancel or an error.
            if (reward > 0)
            {
                earnedmenu = OpenMenu(Base.interfaceController().earnedCoinsMenu);
                earnedmenu.GetComponent<MenuEarnedCoins>().SetCoins(reward);
            }
        }
    }
    void inviteReguestsCallback(FBResult result)
    {
        // Either spelling of cancel, or any error_code in the raw result text, counts as failure;
        // on success the menu keeps the reward count.
        if (earnedmenu != null &&
            (result.Text.Contains("cancelled") ||
            result.Text.Contains("error_code")||
            result.Text.Contains("canceled")))
        {
            earnedmenu.GetComponent<MenuEarnedCoins>().SetCoins(0);
        }
    }
    /// <summary>
    /// Records the invited names with command 23, in the same layout as the CheckInvites call.
    /// </summary>
    IEnumerator SaveInvites(string friends)
    {
        WWWForm form = new WWWForm();
        string par = "23," + Base.idGame.ToString() + "," + FB.UserId.ToString() + "," + friends;
        form.AddField("paramstr", par);
        WWW connect = new WWW("https://api-host.example/serv/api/gserv", form);
        yield return connect;
        string resp = Base.respDeserialize(connect);
    }
    /// <summary>
    /// Like OpenInviteFriends, but with no game-phase check and no logged-out branch. It reads
    /// /me/friends into four lists and leaves friendInvite alone. delayMenuAsk is shared with the
    /// key flow, so only one ask list loads at a time.
    /// </summary>
    void OpenAskFriends()
    {
        if (FB.IsLoggedIn)            
            if (!delayMenuAsk)
            {
                if (Base.isPermissionFriends)
                {
                    delayMenuAsk = true;
                    Base.friendId.Clear();
                    Base.friendName.Clear();
                    Base.friendPhoto.Clear();
                    Base.friendBox.Clear();
                    FB.API("/me/friends", HttpMethod.GET, AskfriendsResponse);
                }
                else OpenPermissionFriendsOff();
            }
    }
    /// <summary>
    /// Up to 50 friends are added with an empty photo and an unticked box. The ask menu opens and
    /// the busy flag clears even when the friends permission is missing or the list is empty; in
    /// that case the menu sees empty lists.
    /// </summary>
    void AskfriendsResponse(FBResult result)
    {
        if (Base.isPermissionFriends)
        {
            var dic = Json.Deserialize(result.Text) as Dictionary<string, object>;
            var data = new List<object>();
            if (dic != null && dic.ContainsKey("data")) data = (List<object>)dic["data"];
            if (data.Count > 0)
            {
                int lng = data.Count;
                lng = lng > 50 ? 50 : lng;
                for (int i = 0; i < lng; i++)
                {
                    var friend = (Dictionary<string, object>)data[i];
                    var entry = new Dictionary<string, string>();
                    entry["id"] = (string)friend["id"];
                    entry["name"] = (string)friend["name"];
                    Base.friendId.Add((string)friend["id"]);
                    Base.friendName.Add((string)friend["name"]);
                    Base.friendPhoto.Add(string.Empty);
                    Base.friendBox.Add(0);
                }
            }
        }
        Vector3 posask = new Vector3(0, Camera.main.transform.position.y, -3);
        Instantiate(askMenu, posask, Quaternion.identity);
        delayMenuAsk = false;
    }
    /// <summary>
    /// Unlike the other openers it skips the permission check here. AskKeyfriendsResponse checks it
    /// instead, so a missing permission gives an empty key-ask menu rather than the permission
    /// menu.
    /// </summary>
    void OpenAskKeyFriends()
    {
        if (FB.IsLoggedIn)
            if (!delayMenuAsk)
            {
                delayMenuAsk = true;
                Base.friendId.Clear();
                Base.friendName.Clear();
                Base.friendPhoto.Clear();
                Base.friendBox.Clear();
                FB.API("/me/friends", HttpMethod.GET, AskKeyfriendsResponse);
            }
    }
    /// <summary>
    /// Fills the lists the same way as AskfriendsResponse but opens askKeyMenu.
    /// </summary>
    void AskKeyfriendsResponse(FBResult result)
    {
        if (Base.isPermissionFriends)
        {
            var dic = Json.Deserialize(result.Text) as Dictionary<string, object>;
            var data = new List<object>();
            if (dic != null && dic.ContainsKey("data")) data = (List<object>)dic["data"];
            if (data.Count > 0)
            {
                int lng = data.Count;
                lng = lng > 50 ? 50 : lng;
                for (int i = 0; i < lng; i++)
                {
                    var friend = (Dictionary<string, object>)data[i];
                    var entry = new Dictionary<string, string>();
                    entry["id"] = (string)friend["id"];
                    entry["name"] = (string)friend["name"];
                    Base.friendId.Add((string)friend["id"]);
                    Base.friendName.Add((string)friend["name"]);
                    Base.friendPhoto.Add(string.Empty);
                    Base.friendBox.Add(0);
                }
            }
        }
        Vector3 posask = new Vector3(0, Camera.main.transform.position.y, -3);
        Instantiate(askKeyMenu, posask, Quaternion.identity);
        delayMenuAsk = false;
    }
    void SendAskReguests()
    {     
        string msg = "I need more lives for beat a rounds, help";
        int amount = Base.friendName.Count;
        List<string> recipients = new List<string>();        
        for (int i = 0; i < amount; i++)
        {
            if (Base.friendBox[i] == 1)
                recipients.Add(Base.friendId[i]);         
        }
        if (recipients.Count != 0)
        {
            string[] groupfIds = recipients.ToArray();   
            // AskFor with FBidLife marks this as a life request; the recipients are the ticked
            // rows of the lists AskfriendsResponse filled.
            FB.AppRequest(msg, OGActionType.AskFor, FBidLife, groupfIds, string.Empty, Base.nameGame, AskCallback);
        }
    }
    void SendAskKeyReguests()
    {
        string msg = "I need key for open location, help";
        int amount = Base.friendName.Count;
        List<string> recipients = new List<string>();
        for (int i = 0; i < amount; i++)
        {
            if (Base.friendBox[i] == 1)
                recipients.Add(Base.friendId[i]);
        }
        if (recipients.Count != 0)
        {
            string[] groupfIds = recipients.ToArray();
            FB.AppRequest(msg, OGActionType.AskFor, FBidKey, groupfIds, string.Empty, Base.nameGame, AskCallback);
        }
    }
    void AskCallback(FBResult result) { }
    /// <summary>
    /// Clears friendId, friendName and the three message lists, then fetches /me/apprequests;
    /// friendPhoto and friendBox are not cleared here. When logged out it opens the offline mail
    /// menu instead.
    /// </summary>
    void OpenMail()
    {
        if (FB.IsLoggedIn)
            if (!delayMenuMail)
            {
                if (Base.isPermissionFriends)
                {
                    delayMenuMail = true;
                    Base.friendId.Clear();
                    Base.friendName.Clear();
                    Base.messageId.Clear();
                    Base.messageType.Clear();
                    Base.messageBox.Clear();
                    FB.API("/me/apprequests", HttpMethod.GET, MailResponse);
                }
                else OpenPermissionFriendsOff();
            }
        if (!FB.IsLoggedIn)
            OpenMailOff();
    }
    void MailResponse(FBResult result)
    {
        if (Base.isPermissionFriends)
        {
            var dic = Json.Deserialize(result.Text) as Dictionary<string, object>;
            var data = new List<object>();
            if (dic != null && dic.ContainsKey("data")) data = (List<object>)dic["data"];

            if (data.Count > 0)
            {
                for (int i = 0; i < data.Count; i++)
                {
                    var request = (Dictionary<string, object>)data[i];
                    var entry = new Dictionary<string, string>();
                    entry["id"] = (string)request["id"];
                    entry["message"] = (string)request["message"];
                    // Each request is expected to have id, message, and a from object with id and
                    // name; a missing key throws and ends the method before the menu opens or
                    // delayMenuMail is cleared.
                    var sender = (Dictionary<string, object>)request["from"];
                    var senderEntry = new Dictionary<string, string>();
                    senderEntry["id"] = (string)sender["id"];
                    senderEntry["name"] = (string)sender["name"];
                    if (entry["message"].Contains("I need more lives")) Base.messageType.Add(0);
                    else if (entry["message"].Contains("I give you life")) Base.messageType.Add(1);
                    else if (entry["message"].Contains("I need key")) Base.messageType.Add(2);
                    else if (entry["message"].Contains("I give you key")) Base.messageType.Add(3);
                    else continue;
                    // These four adds run only for recognised messages, keeping row i of every
                    // mail list about the same request.
                    Base.friendId.Add((string)sender["id"]);
                    Base.friendName.Add((string)sender["name"]);
                    Base.messageBox.Add(0);
                    Base.messageId.Add((string)request["id"]);
                }
            }
        }
        Vector3 posmail = new Vector3(0, Camera.main.transform.position.y, -3);
        Instantiate(mailMenu, posmail, Quaternion.identity);
        delayMenuMail = false;
    }
    /// <summary>
    /// When logged out the badge is set to 0 without a request.
    /// </summary>
    void CheckMail()
    {
        if (FB.IsLoggedIn)
            FB.API("/me/apprequests", HttpMethod.GET, checkMailResponse);
        else
            Base.hudMap("top_right").SetCountMail(0);
    }
    /// <summary>
    /// The badge shows data.Count, which counts every pending request, including those MailResponse
    /// skips for unknown text, so it can exceed the number of rows in the mail menu. Without the
    /// friends permission the badge is left unchanged.
    /// </summary>
    void checkMailResponse(FBResult result)
    {
        if (Base.isPermissionFriends)
        {
            var dic = Json.Deserialize(result.Text) as Dictionary<string, object>;
            var data = new List<object>();
            if (dic != null && dic.ContainsKey("data")) data = (List<object>)dic["data"];
            Base.hudMap("top_right").SetCountMail(data.Count);
        }
    }
    /// <summary>
    /// Works through the mail rows in two passes. The first sends a life to each ticked life
    /// request (type 0) and adds one energy per ticked life gift (type 1). The second sends a key
    /// to each ticked key request (type 2), collects the sender ids of ticked key gifts (type 3),
    /// and deletes every listed request from the Graph. Example: types 0, 1, 1, 3 with boxes 1, 1,
    /// 0, 1 give one life sent, one energy added, one key id stored and four deletions.
    /// </summary>
    void SendMessagesReguests()
    {   // life
        List<string> recipients = new List<string>();
        int lifecount = 0;
        for (int i = 0; i < Base.messageId.Count; i++)
        {
            if (Base.messageType[i] == 0)
            {
                if (Base.messageBox[i] == 1)
                    recipients.Add(Base.friendId[i]);                
            }
            else
                if (Base.messageType[i] == 1)
                {
                    if (Base.messageBox[i] == 1) lifecount++;
                }
        }
        
        // One SetEnergyCount call carries the total; its callback re-initialises the energy HUD.
        if (lifecount > 0)
            datacontroller.SetEnergyCount(lifecount, SetEnergyCountCallback);
        
        if (recipients.Count > 0)
        {
            string msg = "I give you life for beat a rounds";
            string[] groupfIds = recipients.ToArray();
            FB.AppRequest(msg, OGActionType.Send, FBidLife, groupfIds, string.Empty, Base.nameGame, sendMessagesReguestsCallback);
        }
        // key
        string keysid = string.Empty;
        // The recipient list is reused for key gifts, so it is cleared after the life request has
        // gone out.
        recipients.Clear();
        for (int i = 0; i < Base.messageId.Count; i++)
        {
            if (Base.messageType[i] == 2)
            {
                if (Base.messageBox[i] == 1)
                    recipients.Add(Base.friendId[i]);
            }
            else
                if (Base.messageType[i] == 3)
                {
                    if (Base.messageBox[i] == 1)
                    {                        
                        if (keysid == string.Empty)
                            keysid = Base.friendId[i].ToString();
                        else
                            keysid = keysid + "," + Base.friendId[i].ToString();
                    }
                }
            // The delete runs for every row of this loop, outside the type checks, so unticked
            // requests are removed too.
            string path = "/" + Base.messageId[i].ToString();
            FB.API(path, HttpMethod.DELETE, messagesDeleteCallback);
        }
        // Key gifts are merged into location -1 asynchronously. Each sender id not already in the
        // three key slots goes into the first slot still equal to "0"; when all three slots are
        // taken the id is dropped. Example: slots "0", "0", "0" and ids x and y give key1 x and
        // key2 y.
        if (keysid != string.Empty)
        {
            string[] keyIds = keysid.Split(',');
            datacontroller.GetLocation(-1, delegate(DataResult sdata)
            {
                if (!sdata.location_date.Contains("2099"))
                { // was opened
                    string keys = sdata.location_key1 + "," + sdata.location_key2 + "," + sdata.location_key3;
                    for (int j = 0; j < keyIds.Length; j++)
                    {
                        if (!keys.Contains(keyIds[j]))
                        {
                            if (sdata.location_key1 == "0") sdata.location_key1 = keyIds[j];
                            else
                                if (sdata.location_key2 == "0") sdata.location_key2 = keyIds[j];
                            else
                                if (sdata.location_key3 == "0") sdata.location_key3 = keyIds[j];
                            // Appending the id to keys stops a repeated id within the same batch
                            // from filling a second slot.
                            keys = keys + "," + keyIds[j];
                        }
                    }
                }
                // SetLocation runs whether or not keys were merged and writes the current local
                // time as the date; when it returns, the game controller rechecks location states.
                datacontroller.SetLocation(-1, sdata.location_active, System.DateTime.Now.ToString(),
                                              sdata.location_key1, sdata.location_key2, sdata.location_key3,
                delegate(DataResult servresp) { gamecontroller.CheckStateLocations(); });
            });
        }
        if (recipients.Count > 0)
        {
            string msg = "I give you key for open a location";
            string[] groupfIds = recipients.ToArray();
            FB.AppRequest(msg, OGActionType.Send, FBidKey, groupfIds, string.Empty, Base.nameGame, sendMessagesReguestsCallback);
        }
        // The badge is zeroed right away, since every listed request was sent for deletion above.
        Base.hudMap("top_right").SetCountMail(0);
    }
    /// <summary>
    /// After the energy is stored, tells the HudMapEnergy object to reload its display.
    /// </summary>
    void SetEnergyCountCallback(DataResult sdata)
    {
        Base.sendMessageToObject("HudMapEnergy", "InitEnergy");
    }
    void messagesDeleteCallback(FBResult result)
    {
    }
    void sendMessagesReguestsCallback(FBResult result)
    {
    }
    /// <summary>
    /// The star count for the feed story comes from the current score and the round's three
    /// thresholds. curRound is 1-based, so round n reads rounds[n-1].
    /// </summary>
    public void ShareResults()
    {
        int curscore = GameObject.Find("Hud_target").GetComponent<HudTarget>().GetScore();
        int curround = Base.curRound;
        int star1 = gamecontroller.rounds[curround - 1].GetComponent<Round>().grid.star1;
        int star2 = gamecontroller.rounds[curround - 1].GetComponent<Round>().grid.star2;
        int star3 = gamecontroller.rounds[curround - 1].GetComponent<Round>().grid.star3;
        int stars = 0;
        // Each check overrides the one before, so with thresholds 1000, 2000 and 3000 a score of
        // 2500 gives 2 stars, and a score below 1000 gives 0.
        if (curscore >= star1) stars = 1;
        if (curscore >= star2) stars = 2;
        if (curscore >= star3) stars = 3;
        string caption = "Level " + Base.curRound.ToString() + " Complete!";
        string description = "Earned " + stars.ToString() + " stars with a score of " + curscore.ToString() + "!";
        string feedlink = this.FBfeedLink;
        string actionlink = this.FBactionLink;
        // Posts the story with the configured link, picture and action link; feedCallback ignores
        // the result.
        FB.Feed(string.Empty, feedlink, caption,
                             "I just beat new round", description,
                              FBfeedPicture, string.Empty, Base.nameGame,
                              actionlink, string.Empty, null, feedCallback);
    }
    void feedCallback(FBResult result) { }
    /// <summary>
    /// Sends a life to each ticked row of the top list in one app request, skipping the player's
    /// own id.
    /// </summary>
    void SendTopListLivesReguests()
    {
        List<string> recipients = new List<string>();
        for (int i = 0; i < Base.topfriendId.Count; i++)
            if (Base.topfriendBox[i] == 1 && Base.topfriendId[i] != FB.UserId)
                recipients.Add(Base.topfriendId[i]);
        if (recipients.Count > 0)
        {
            string msg = "I give you life for beat a rounds";
            string[] groupfIds = recipients.ToArray();
            FB.AppRequest(msg, OGActionType.Send, FBidLife, groupfIds, string.Empty, Base.nameGame,
                            SendTopListLivesReguestsCallback);
        }
    }
    void SendTopListLivesReguestsCallback(FBResult result) { }
    /// <summary>
    /// Needs both a login and the friends permission; otherwise the portraits are not refreshed.
    /// </summary>
    void GetTopLevelsPortraits()
    {
        if (FB.IsLoggedIn && Base.isPermissionFriends)
            FB.API("/me/friends", HttpMethod.GET, TopLevelfriendsResponse);
    }
    /// <summary>
    /// Joins up to 50 friend ids with commas and passes them to TopListLevels, even when the list
    /// is empty. Example: ids 11 and 22 give "11,22".
    /// </summary>
    void TopLevelfriendsResponse(FBResult result)
    {        
        var dic = Json.Deserialize(result.Text) as Dictionary<string, object>;
        var data = new List<object>();
        if (dic != null && dic.ContainsKey("data")) data = (List<object>)dic["data"];
        string friends = string.Empty;
        if (data.Count > 0)
        {
            int lng = data.Count;
            lng = lng > 50 ? 50 : lng;
            for (int i = 0; i < lng; i++)
            {
                var friend = (Dictionary<string, object>)data[i];
                if (friends == string.Empty) friends = (string)friend["id"];
                else friends = friends + "," + (string)friend["id"];
            }            
        }
        StartCoroutine(TopListLevels(friends));
    }
    /// <summary>
    /// Asks the server (command 6, with 1 after the game id) for the levels of the player and the
    /// listed friends. The reply is one comma list whose first half holds ids and second half the
    /// matching levels, so "a,b,3,7" pairs a with 3 and b with 7. With an odd count the last
    /// element is never read, and an empty reply yields no pairs.
    /// </summary>
    IEnumerator TopListLevels(string friends)
    {
        Base.topfriendLevelId.Clear();
        Base.topfriendLevel.Clear();
        WWWForm form = new WWWForm();
        string par = "6," + Base.idGame.ToString() + ",1," + FB.UserId.ToString() + "," + friends;
        form.AddField("paramstr", par);
        WWW connect = new WWW("https://api-host.example/serv/api/gserv", form);
        yield return connect;
        string resp = Base.respDeserialize(connect);
        string[] topfriends = resp.Split(',');
        int count = topfriends.Length;
        for (int i = 0; i < (count / 2); i++)
        {
            string id = topfriends[i];
            string lev = topfriends[i + count / 2];
            Base.topfriendLevelId.Add(id);
            Base.topfriendLevel.Add(lev);
        }
        // Needs a scene object named Map with a Map component; its old portraits are removed
        // before new ones are added.
        Map map = GameObject.Find("Map").GetComponent<Map>();  
        map.DeletePortraits();        
        int level = 0;
        for (int i = 0; i < Base.topfriendLevelId.Count; i++)
        {
            level = int.Parse(Base.topfriendLevel[i]);
            // Maps a stored level to the round the portrait shows: one past the stored level,
            // capped at the round count, except that 1 stays 1. With 100 rounds, 0 gives 1, 1
            // gives 1, 5 gives 6, and 99 and 100 give 100.
            level = level + 1 > gamecontroller.rounds.Length ? gamecontroller.rounds.Length : level == 1 ? 1 : level + 1;
            // A friend at round 1 moves to round 2 when the player's own first score is above
            // zero.
            if (level == 1 && Base.scores[0] > 0) level++;
            bool me = false;
            // The player's own entry gets no portrait.
            if (Base.topfriendLevelId[i] == FB.UserId) me = true;
            if(!me)
            {
                Vector3 posfriendrow = new Vector3(50, 50, 0);
                GameObject friendrow = Instantiate(topfriendlevel, posfriendrow, transform.rotation) as GameObject;
                FBFriendTopLevelPortrait rowscript = friendrow.GetComponent<FBFriendTopLevelPortrait>();
                // numRow is the row index in topfriendLevelId and topfriendLevel; because the
                // player's own row is skipped, the numRow values can have a gap.
                rowscript.numRow = i;
                map.portraits.Add(new Portrait(friendrow,level,me));
            }
        }
        // Portraits are created at (50, 50, 0) and then laid out by the map.
        map.ToPlacePortraitsFriends();
    }
    /// <summary>
    /// Same gatekeeping as OpenMail: the permission menu when logged in without the friends
    /// permission, the offline menu when logged out.
    /// </summary>
    void OpenSendLives()
    {
        if (FB.IsLoggedIn)
            if (!delayMenuSendLives)
            {
                if (Base.isPermissionFriends)
                {
                    delayMenuSendLives = true;
                    Base.friendId.Clear();
                    Base.friendName.Clear();
                    Base.friendPhoto.Clear();
                    Base.friendBox.Clear();
                    FB.API("/me/friends", HttpMethod.GET, SendLivesResponse);
                }
                else OpenPermissionFriendsOff();
            }        
        if (!FB.IsLoggedIn)
            OpenSendLivesOff();
    }
    /// <summary>
    /// Fills the lists the same way as AskfriendsResponse; it then opens sendMenu and clears
    /// delayMenuSendLives on every path.
    /// </summary>
    void SendLivesResponse(FBResult result)
    {
        if (Base.isPermissionFriends)
        {
            var dic = Json.Deserialize(result.Text) as Dictionary<string, object>;
            var data = new List<object>();
            if (dic != null && dic.ContainsKey("data")) data = (List<object>)dic["data"];
            if (data.Count > 0)
            {
                int lng = data.Count;
                lng = lng > 50 ? 50 : lng;
                for (int i = 0; i < lng; i++)
                {
                    var friend = (Dictionary<string, object>)data[i];
                    var entry = new Dictionary<string, string>();
                    entry["id"] = (string)friend["id"];
                    entry["name"] = (string)friend["name"];
                    Base.friendId.Add((string)friend["id"]);
                    Base.friendName.Add((string)friend["name"]);
                    Base.friendPhoto.Add(string.Empty);
                    Base.friendBox.Add(0);
                }
            }
        }
        Vector3 postosend = new Vector3(0, Camera.main.transform.position.y, -3);
        Instantiate(sendMenu, postosend, Quaternion.identity);
        delayMenuSendLives = false;
    }
    void SendLivesReguests()
    {
        string msg = "I give you life for beat a rounds";
        int amount = Base.friendName.Count;
        List<string> recipients = new List<string>();
        for (int i = 0; i < amount; i++)
        {
            if (Base.friendBox[i] == 1)
                recipients.Add(Base.friendId[i]);
        }
        if (recipients.Count != 0)
        {
            string[] groupfIds = recipients.ToArray();
            FB.AppRequest(msg, OGActionType.Send, FBidLife, groupfIds, string.Empty, Base.nameGame, sendLivesCallback);
        }
    }
    void sendLivesCallback(FBResult result) { }
    // fb attempt 
    public void ScoresFBSynhro()  
    {
        if (FB.IsLoggedIn) 
            StartCoroutine(GetFBscores(1));
    }
    /// <summary>
    /// Downloads the server scores with command 4, keeps for each round the higher of the server
    /// and local scores, then uploads all 100 local scores. Element i of the reply is round i+1, so
    /// "120,0,300" against local scores 150, 80, 0 keeps 150 and 80 and raises round 3 to 300.
    /// </summary>
    IEnumerator GetFBscores(int part) // first step
    {
        WWWForm form = new WWWForm();
        string par = "4," + Base.idGame.ToString() + "," + part + "," + FB.UserId.ToString();
        form.AddField("paramstr", par);
        WWW connect = new WWW(Base.SMGurl, form);
        yield return connect;
        if (connect.isDone)
        {
        }
        else
            if (connect.error != null)
                Base.SubGamePhase = SubPhases.None;
        string resp = Base.respDeserialize(connect);
        string[] scores = resp.Split(',');
        int count = scores.Length;
        // int.Parse throws on any non-numeric element, including the single empty element an empty
        // reply splits into, which ends this coroutine before SetFBscores starts.
        for (int i = 0; i < count; i++)
        {
            int sc = int.Parse(scores[i]);
            if (sc > datacontroller.GetScoreXml(i + 1)) 
                datacontroller.SetScoreXml(i + 1, sc);
        }
        string scors = string.Empty;
        // Rounds 1 to 100 are sent whatever the reply's length, joined with commas and with no
        // trailing comma.
        for (int i = 1; i <= 100; i++)
        {
            if (scors == string.Empty)
                scors = datacontroller.GetScoreXml(i).ToString();
            else
                scors = scors + "," + datacontroller.GetScoreXml(i).ToString();
        }
        StartCoroutine(SetFBscores(scors, part));
    }
    /// <summary>
    /// Uploads the merged scores with command 7; in the Menu scene the map is then told by message
    /// to recheck its rounds.
    /// </summary>
    IEnumerator SetFBscores(string scors, int part) // second step
    {
        WWWForm form = new WWWForm();
        string par = "7," + Base.idGame.ToString() + "," + part + "," +
                             FB.UserId.ToString() + "," +
                             scors;
        form.AddField("paramstr", par);
        WWW connect = new WWW(Base.SMGurl, form);
        yield return connect;
        if (connect.isDone)
        {
        }
        else
            if (connect.error != null) 
            Base.SubGamePhase = SubPhases.None;
        if (Application.loadedLevelName == "Menu") 
            Base.sendMessageToObject("Map", "CheckStateRoundsMap");
    }
    /// <summary>
    /// Starts the download of the server-side parameter list.
    /// </summary>
    void GetAdditionalParameters()
    {
        StartCoroutine(AdditionalParameters());
    }
    /// <summary>
    /// Command 18 returns comma-separated key:value pairs, which are stored as AddParam items and
    /// written to the XML file "AddParams" through Base. Example: "a:1,b:2" gives two items. A pair
    /// without a colon throws IndexOutOfRangeException and ends the coroutine before anything is
    /// saved; text after a second colon is dropped.
    /// </summary>
    IEnumerator AdditionalParameters()
    {
        WWWForm form = new WWWForm();
        string par = "18," + Base.idGame.ToString();
        form.AddField("paramstr", par);
        WWW connect = new WWW(Base.SMGurl, form);
        yield return connect;
        string resp = Base.respDeserialize(connect);
        string[] parameters = resp.Split(',');
        AdditionalParameters addparams = new AdditionalParameters();
        foreach(string p in parameters) {
            string[] param = p.Split(':');                        
            AddParam paramitem = new AddParam(param[0], param[1]);
            addparams.paramlist.Add(paramitem);
        }
        Base.SerializeToXmlFile<AdditionalParameters>("AddParams", addparams);
    }
    /// <summary>
    /// Raises both orientation stages in order; Start calls it directly and Update calls it by name
    /// after a rotation.
    /// </summary>
    void SetOrientScreen()
    {
        if (OnRotate != null) OnRotate();             // list orient listeners
        if (OnRotateSecond != null) OnRotateSecond(); // list orient listeners after first orient listeners
    }
    /// <summary>
    /// Raises only the second orientation stage and leaves OnRotate listeners untouched.
    /// </summary>
    void OnRotateSecondEvent()
    {
        if (OnRotateSecond != null) OnRotateSecond(); // list orient listeners
    }
    /// <summary>
    /// Each Open method below clones one prefab at x 0, the main camera's y and a fixed z; only
    /// OpenMenu returns the clone.
    /// </summary>
    void OpenEnergyPlus()
    {
        Vector3 posmenuenergy = new Vector3(0, Camera.main.transform.position.y, -3);
        Instantiate(energyMenu, posmenuenergy, Quaternion.identity);
    }
    void OpenEnergyAdded()
    {
        Vector3 posmenuenergyadded = new Vector3(0, Camera.main.transform.position.y, -3);
        Instantiate(energyAddedMenu, posmenuenergyadded, Quaternion.identity);
    }
    void OpenStore()
    {
        Vector3 posmenustore = new Vector3(0, Camera.main.transform.position.y, -5);
        Instantiate(storeMenu, posmenustore, Quaternion.identity);
    }
    void OpenSettings()
    {
        Vector3 posmenusettings = new Vector3(0, Camera.main.transform.position.y, -3); 
        Instantiate(settingsMenu, posmenusettings, Quaternion.identity);
    }
    void OpenLevelDetails() // menu
    {
        // Skips opening when an object tagged menu_level_details already exists, so repeated calls
        // show a single details menu; the prefab must carry that tag for the check to work.
        if (GameObject.FindGameObjectWithTag("menu_level_details") == null)
        {
            Vector3 poslv = new Vector3(0, Camera.main.transform.position.y, -3);
            Instantiate(levelDetailsMenu, poslv, Quaternion.identity);
        }
    }
    void OpenPause()
    {
        Vector3 poslv = new Vector3(0, Camera.main.transform.position.y, -3);
        Instantiate(pauseMenu, poslv, Quaternion.identity);
    }
    void OpenComplete()
    {
        Vector3 poslv = new Vector3(0, Camera.main.transform.position.y, -3);
        Instantiate(completeMenu, poslv, Quaternion.identity);
    }
    void OpenFailed()
    {
        Vector3 poslv = new Vector3(0, Camera.main.transform.position.y, -3);
        Instantiate(failedMenu, poslv, Quaternion.identity);
    }
    void OpenExit()
    {
        Vector3 poslv = new Vector3(0, Camera.main.transform.position.y, -4);
        Instantiate(exitMenu, poslv, Quaternion.identity);
    }
    void OpenOutOfMoves()
    {
        Vector3 poslv = new Vector3(0, Camera.main.transform.position.y, -3);
        Instantiate(outofmovesMenu, poslv, Quaternion.identity);
    }
    /// <summary>
    /// OpenBooster1 to OpenBooster8 map to boosterMenu elements 0 to 7, all at z -4.
    /// </summary>
    void OpenBooster1()
    {
        Vector3 posb = new Vector3(0, Camera.main.transform.position.y, -4);
        Instantiate(boosterMenu[0], posb, Quaternion.identity);        
    }
    void OpenBooster2()
    {
        Vector3 posb = new Vector3(0, Camera.main.transform.position.y, -4);
        Instantiate(boosterMenu[1], posb, Quaternion.identity);
    }
    void OpenBooster3()
    {
        Vector3 posb = new Vector3(0, Camera.main.transform.position.y, -4);
        Instantiate(boosterMenu[2], posb, Quaternion.identity);
    }
    void OpenBooster4()
    {
        Vector3 posb = new Vector3(0, Camera.main.transform.position.y, -4);
        Instantiate(boosterMenu[3], posb, Quaternion.identity);
    }
    void OpenBooster5()
    {
        Vector3 posb = new Vector3(0, Camera.main.transform.position.y, -4);
        Instantiate(boosterMenu[4], posb, Quaternion.identity);
    }
    void OpenBooster6()
    {
        Vector3 posb = new Vector3(0, Camera.main.transform.position.y, -4);
        Instantiate(boosterMenu[5], posb, Quaternion.identity);
    }
    void OpenBooster7()
    {
        Vector3 posb = new Vector3(0, Camera.main.transform.position.y, -4);
        Instantiate(boosterMenu[6], posb, Quaternion.identity);
    }
    void OpenBooster8()
    {
        Vector3 posb = new Vector3(0, Camera.main.transform.position.y, -4);
        Instantiate(boosterMenu[7], posb, Quaternion.identity);
    }
    void OpenCatWin()
    {
        Vector3 posp = new Vector3(0, Camera.main.transform.position.y, -2);
        Instantiate(catwin, posp, Quaternion.identity);
    }
    void OpenInviteFriendsOff()
    {
        Vector3 posp = new Vector3(0, Camera.main.transform.position.y, -2);
        Instantiate(inviteMenuOff, posp, Quaternion.identity);
    }
    void OpenSendLivesOff()
    {
        Vector3 posp = new Vector3(0, Camera.main.transform.position.y, -2);
        Instantiate(sendMenuOff, posp, Quaternion.identity);
    }
    void OpenMailOff()
    {
        Vector3 posp = new Vector3(0, Camera.main.transform.position.y, -2);
        Instantiate(mailMenuOff, posp, Quaternion.identity);
    }
    void OpenPermissionFriendsOff()
    {
        Vector3 posp = new Vector3(0, Camera.main.transform.position.y, -2);
        Instantiate(permissionFriendsMenu, posp, Quaternion.identity);
    }
    void OpenRateUs()
    {
        Vector3 posm = new Vector3(0, Camera.main.transform.position.y, -2);
        Instantiate(rateusMenu, posm, Quaternion.identity);
    }
    void OpenLocation()
    {
        Vector3 pos = new Vector3(0, Camera.main.transform.position.y, -2);
        Instantiate(locationMenu, pos, Quaternion.identity);
    }
    /// <summary>
    /// The only opener that returns its clone, so callers can configure it; SendInviteReguests uses
    /// it to set the coin count.
    /// </summary>
    public GameObject OpenMenu(GameObject prefab)
    {
        Vector3 pos = new Vector3(0, Camera.main.transform.position.y, -2);
        return Instantiate(prefab, pos, Quaternion.identity) as GameObject;
    }
    /// <summary>
    /// number is 1-based; 0, or a number above the array length, throws IndexOutOfRangeException.
    /// </summary>
    public void OpenChestBooster(int number)
    {
        Vector3 pos = new Vector3(0, Camera.main.transform.position.y, -2);
        Instantiate(chestBoosterMenu[number-1], pos, Quaternion.identity);
    }
    /// <summary>
    /// OpenBoosterLev1 to OpenBoosterLev3 map to boosterLevMenu elements 0 to 2 at z -4.
    /// </summary>
    void OpenBoosterLev1()
    {
        Vector3 pos = new Vector3(0, Camera.main.transform.position.y, -4);
        Instantiate(boosterLevMenu[0], pos, Quaternion.identity);
    }
    void OpenBoosterLev2()
    {
        Vector3 pos = new Vector3(0, Camera.main.transform.position.y, -4);
        Instantiate(boosterLevMenu[1], pos, Quaternion.identity);
    }
    void OpenBoosterLev3()
    {
        Vector3 pos = new Vector3(0, Camera.main.transform.position.y, -4);
        Instantiate(boosterLevMenu[2], pos, Quaternion.identity);
    }
    /// <summary>
    /// Decides whether to queue one engagement prompt when the Menu scene starts. It needs more
    /// than 6 whole hours since the stored engagement date and a positive score on the level named
    /// by the engagement_from_level parameter. It then stamps a new date and queues rate-us, invite
    /// or send-lives.
    /// </summary>
    void CreateEngagements()
    {
        TimeSpan ts = DateTime.Now - DateTime.Parse(Base.dataController().getEngagementDate());
        // Only whole hours count: 1 day 3 hours 50 minutes gives 27, and 6 hours 59 minutes gives
        // 6, which fails the check.
        int hours = ts.Days * 24 + ts.Hours;           
        int level = 0;
        // A missing or non-numeric parameter leaves level at 0, so the check reads GetScoreXml(0).
        try { level = int.Parse(datacontroller.GetAddParam("engagement_from_level")); }
        catch {}
        if (hours > 6 && Base.dataController().GetScoreXml(level) > 0)
        {
            Base.dataController().setEngagementDate();
            // Random.Range with int arguments excludes the upper bound, so engage is 0, 1 or 2,
            // each with a chance of one in three.
            int engage = UnityEngine.Random.Range(0, 3);
            if(engage == 0) Base.TasksPhasesQueue.Enqueue(Phases.OpenRateUsOn);
            if(engage == 1) Base.TasksPhasesQueue.Enqueue(Phases.OpenInviteOn);
            if(engage == 2) Base.TasksPhasesQueue.Enqueue(Phases.OpenSendLivesOn);
        }
    }
    /// <summary>
    /// Builds a script for the page hosting the web player. The script sets the player element,
    /// looked up under two ids, and its first child to a height of 650 px, inserts two banner divs
    /// before the body's first child, and inserts one more before its last child.
    /// </summary>
    void createWebEnvironment() // web
    {
          string adTag = "\r\n" +
        "var unity = document.getElementById('unityPlayer');\r\n" +
        "\r\n" +
        "if(unity == null)\r\n" + // build 3.3 has different class
        "    unity = document.getElementById('unityPlayerEmbed');\r\n" +
        " \r\n" +
        "if(unity != null)\r\n" +
        "{                  \r\n" +
        "    unity.style.height = '650px';\r\n" +
        "    unity.children[0].style.height = '650px';\r\n" +
        "}\r\n" +
        "\r\n" +
        "var headerElementTop = document.createElement('div');\r\n" +
        "headerElementTop.style.height = 88 + 'px';\r\n" +
        "headerElementTop.style.backgroundImage = 'url(http://media.example/facebook_games/top_banner2_juice.png)';\r\n" +
        "headerElementTop.style.backgroundSize = 'cover';\r\n" +
        "headerElementTop.innerHTML += '<a href=https://play.google.com/store/apps/details?id=com.belvanor.juicefruitmania target=_blank><img src=http://media.example/facebook_games/top_googlePlay.png   style=\"margin: 55px 5px 0px 270px;\"></a>'; \r\n" +
        "headerElementTop.innerHTML += '<a href=https://itunes.apple.com/ua/app/juice-fruit-mania/id943913535?mt=8 target=_blank><img src=http://media.example/facebook_games/top_appstore.png   style=\"margin: 55px 5px 0px 5px\"></a>'; \r\n" +
        "headerElementTop.innerHTML += '<a href=https://www.facebook.com/juicefruitmania target=_blank><img src=http://media.example/facebook_games/fan_page.png  style=\"margin: 0px 5px 20px 50px\"></a>';\r\n" +
        "\r\n" +
        "var headerElement = document.createElement('div');\r\n" +
        "headerElement.style.height = 78 + 'px';\r\n" +
        "headerElement.style.backgroundImage = 'url(http://media.example/facebook_games/block.png)';\r\n" +
        "headerElement.style.backgroundSize = 'cover';\r\n" +
        "headerElement.innerHTML += '<a href=https://apps.facebook.com/candysplashmania target=_blank><img src=http://media.example/facebook_games/game1_candy_on.png style=\"margin: 0px 0px 0px 235px\" onmouseout=this.src=\"http://media.example/facebook_games/game1_candy_on.png\" onmouseover=this.src=\"http://media.example/facebook_games/game1_candy_off.png\"></a>'; \r\n" +
        "headerElement.innerHTML += '<a href=https://apps.facebook.com/sweetcandymania target=_blank><img src=http://media.example/facebook_games/game4_swcandy_on.png style=\"margin: 0px 0px 0px 10px\" onmouseout=this.src=\"http://media.example/facebook_games/game4_swcandy_on.png\" onmouseover=this.src=\"http://media.example/facebook_games/game4_swcandy_off.png\"></a>'; \r\n" +
        "\r\n" +
        "var headerElementBottom = document.createElement('div');\r\n" +
        "headerElementBottom.innerHTML = '<a href=https://apps.facebook.com/candysplashmania target=_blank><img src=http://media.example/facebook_games/banner_bottom1_candy.png width=760 height=320 /></a>';\r\n" +
        "\t\t\t\r\n" +        
        "var body = document.getElementsByTagName('body')[0];\r\n" +   
        "\r\n" +
        "var insertionPoint = body.children[0];\r\n" +
        "body.insertBefore(headerElementTop, insertionPoint);\r\n" +
        "body.insertBefore(headerElement, insertionPoint);\r\n" +
        "\r\n" +
        "var insertionPointBottom = body.lastChild;\r\n" +
        "body.insertBefore(headerElementBottom, insertionPointBottom);";
        // Application.ExternalEval runs the script in the browser page that contains the web
        // player.
        Application.ExternalEval(adTag);
    }
}
