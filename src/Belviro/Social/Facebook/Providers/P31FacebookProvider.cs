/*
 * Handles Facebook login, profile and friend refresh, profile-picture download and share posting
 * on Android, using Prime31's FacebookAndroid calls and FacebookManager events. Initialise must
 * run first so the event handlers are attached; those handlers carry the outcome of each
 * asynchronous call back by invoking the stored login callback or by setting nullable flags.
 * Coroutines started by name poll these flags once per frame until a result arrives. A successful
 * login or reauthorization goes through OnLoggedIn to RefreshInfoCoroutine, whose graph "me"
 * request fills the shared m_profileInfo map with the player and friends and starts the player's
 * picture download.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Prime31;
using Belviro.Core;
using Belviro.Social.Common;
using UnityEngine;

namespace Belviro.Social.Facebook.Providers
{
    /// <summary>
    /// Most public operations check IsLoggedIn first and return false or do nothing when there is
    /// no valid session. Results are reported later through delegates, not through return values.
    /// </summary>
    public class P31FacebookProvider : FacebookProviderBase
    {
        /// <summary>
        /// Backing field for IsInitialised, set to true at the end of Initialise.
        /// </summary>
        private bool m_isInitialised;
        /// <summary>
        /// Filled from the graph "me" response in FBMeRequestCallback and returned by UserId; it
        /// stays null until a refresh has succeeded.
        /// </summary>
        private string m_userId;
        private string m_userName;
        /// <summary>
        /// Guards against attaching the static FacebookManager handlers twice when Initialise runs
        /// more than once. OnDestroy clears it again.
        /// </summary>
        private bool m_isConnectedToFBEvents;
        /// <summary>
        /// Three states: null while a share dialog is pending, then true or false once a dialog or
        /// share-dialog event arrives. PostShareCoroutine resets it to null before showing the
        /// dialog and polls until it has a value.
        /// </summary>
        private bool? m_shareDialogSucceeded;
        /// <summary>
        /// Holds the flag passed by the composer-completed event.
        /// </summary>
        private bool? m_composeDialogSucceeded;
        /// <summary>
        /// Null while a reauthorization started by EnsurePermissions is pending, then true or false
        /// from the reauthorization handlers. PostShareCoroutine waits on it.
        /// </summary>
        private bool? m_authPermissionsSucceeded;
        /// <summary>
        /// Callback of the Login call in progress. Whichever handler settles the login (session
        /// opened, login failed, reauthorization succeeded or failed) uses it and then sets it to
        /// null, so it is answered at most once.
        /// </summary>
        private SocialProviderDelegate m_loginCallback;

        /// <summary>
        /// Read scope requested at login and checked by Login when a session already exists.
        /// </summary>
        public static readonly string[] BasicPermissionScope = { "public_profile", "user_friends" };
        /// <summary>
        /// Basic scope plus the publish permission. Used by PostShareCoroutine, so sharing can
        /// trigger a reauthorization even when Login succeeded.
        /// </summary>
        public static readonly string[] SharePermissionScope = { "public_profile", "user_friends", "publish_actions" };

        public override bool IsInitialised
        {
            get { return m_isInitialised; }
            protected set { m_isInitialised = value; }
        }
        public override bool IsLoggedIn
        {
            get
            {
                // Queried from the plugin on every read rather than cached, so it reflects logouts
                // and expiry made outside this class.
                return FacebookAndroid.isSessionValid();
            }
        }
        public override string UserId
        {
            get
            {
                return m_userId;
            }
        }
        public override string Username
        {
            get
            {
                return m_userName;
            }
            protected set { m_userName = value; }
        }
        protected override string ProviderName
        {
            get { return "P31FacebookProvider"; }
        }

        /// <summary>
        /// Attaches the event handlers once, then initialises the plugin with frictionless requests
        /// disabled and single-sign-on-only login. Login and the other calls depend on those
        /// handlers, so this has to run before them.
        /// </summary>
        public override void Initialise(global::CoreBehaviour.SharedDllSourceCode.CoreBehaviour.SingletonBehaviour.WaitingFor waitingFor)
        {
            base.Initialise(waitingFor);

            if (!m_isConnectedToFBEvents)
            {
                FacebookManager.sessionOpenedEvent += FacebookManager_sessionOpenedEvent;
                FacebookManager.preLoginSucceededEvent += FacebookManager_preLoginSucceededEvent;
                FacebookManager.loginFailedEvent += FacebookManager_loginFailedEvent;
                FacebookManager.dialogCompletedWithUrlEvent += FacebookManager_dialogCompletedWithUrlEvent;
                FacebookManager.dialogFailedEvent += FacebookManager_dialogFailedEvent;
                FacebookManager.graphRequestCompletedEvent += FacebookManager_graphRequestCompletedEvent;
                FacebookManager.graphRequestFailedEvent += FacebookManager_graphRequestFailedEvent;
                FacebookManager.facebookComposerCompletedEvent += FacebookManager_facebookComposerCompletedEvent;
                FacebookManager.reauthorizationSucceededEvent += FacebookManager_reauthorizationSucceededEvent;
                FacebookManager.reauthorizationFailedEvent += FacebookManager_reauthorizationFailedEvent;
                FacebookManager.shareDialogSucceededEvent += FacebookManager_shareDialogSucceededEvent;
                FacebookManager.shareDialogFailedEvent += FacebookManager_shareDialogFailedEvent;

                m_isConnectedToFBEvents = true;
            }

            const bool enableFrictionlessRequests = false;
            FacebookAndroid.init(enableFrictionlessRequests);
            FacebookAndroid.setSessionLoginBehavior(FacebookSessionLoginBehavior.SSO_ONLY);

            m_isInitialised = true;
        }
        /// <summary>
        /// Unity message on destruction. It detaches every handler attached in Initialise, because
        /// the events are static and would otherwise keep calling into a destroyed component.
        /// </summary>
        private void OnDestroy()
        {
            if (m_isConnectedToFBEvents)
            {
                FacebookManager.sessionOpenedEvent -= FacebookManager_sessionOpenedEvent;
                FacebookManager.preLoginSucceededEvent -= FacebookManager_preLoginSucceededEvent;
                FacebookManager.loginFailedEvent -= FacebookManager_loginFailedEvent;
                FacebookManager.dialogCompletedWithUrlEvent -= FacebookManager_dialogCompletedWithUrlEvent;
                FacebookManager.dialogFailedEvent -= FacebookManager_dialogFailedEvent;
                FacebookManager.graphRequestCompletedEvent -= FacebookManager_graphRequestCompletedEvent;
                FacebookManager.graphRequestFailedEvent -= FacebookManager_graphRequestFailedEvent;
                FacebookManager.facebookComposerCompletedEvent -= FacebookManager_facebookComposerCompletedEvent;
                FacebookManager.reauthorizationSucceededEvent -= FacebookManager_reauthorizationSucceededEvent;
                FacebookManager.reauthorizationFailedEvent -= FacebookManager_reauthorizationFailedEvent;
                FacebookManager.shareDialogSucceededEvent -= FacebookManager_shareDialogSucceededEvent;
                FacebookManager.shareDialogFailedEvent -= FacebookManager_shareDialogFailedEvent;

                m_isConnectedToFBEvents = false;
            }
        }

        #region Prime31 Event Handlers
        /// <summary>
        /// Reports failure to the pending login callback, if there is one, and then clears it.
        /// </summary>
        private void FacebookManager_loginFailedEvent(P31Error obj)
        {
            Logging.Log("P31FacebookProvider: FacebookManager_loginFailedEvent");

            // respond to callback, stating auth failed
            if (m_loginCallback != null)
            {
                m_loginCallback(false);
            }
            m_loginCallback = null;
        }

        private void FacebookManager_dialogCompletedWithUrlEvent(string obj)
        {
            Logging.Log("P31FacebookProvider: FacebookManager_dialogCompletedWithUrlEvent");

            // A completed dialog counts as a successful share for PostShareCoroutine's wait loop.
            m_shareDialogSucceeded = true;
        }
        private void FacebookManager_dialogFailedEvent(P31Error obj)
        {
            Logging.Log("P31FacebookProvider: FacebookManager_dialogFailedEvent");

            // Ends PostShareCoroutine's wait with a failure result.
            m_shareDialogSucceeded = false;
        }
        private void FacebookManager_graphRequestCompletedEvent(object obj)
        {
            Logging.Log("P31FacebookProvider: FacebookManager_graphRequestCompletedEvent");
        }
        private void FacebookManager_graphRequestFailedEvent(P31Error obj)
        {
            Logging.Log("P31FacebookProvider: FacebookManager_graphRequestFailedEvent");
        }
        private void FacebookManager_facebookComposerCompletedEvent(bool obj)
        {
            Logging.Log("P31FacebookProvider: FacebookManager_facebookComposerCompletedEvent");
            m_composeDialogSucceeded = obj;
        }
        /// <summary>
        /// Reauthorization is started by EnsurePermissions, either from Login or from
        /// PostShareCoroutine. Success finishes a pending login through OnLoggedIn, which also
        /// refreshes profile data when the callback is null. It then sets the flag
        /// PostShareCoroutine is polling.
        /// </summary>
        private void FacebookManager_reauthorizationSucceededEvent()
        {
            Logging.Log("P31FacebookProvider: FacebookManager_reauthorizationSucceededEvent");

            OnLoggedIn(m_loginCallback);
            m_loginCallback = null;

            m_authPermissionsSucceeded = true;
        }
        /// <summary>
        /// Fails a pending login, clears its callback, and sets the flag to false so that a waiting
        /// PostShareCoroutine reports a failed share.
        /// </summary>
        private void FacebookManager_reauthorizationFailedEvent(P31Error obj)
        {
            Logging.Log("P31FacebookProvider: FacebookManager_reauthorizationFailedEvent");

            // respond to callback, stating auth failed
            if (m_loginCallback != null)
            {
                m_loginCallback(false);
            }
            m_loginCallback = null;
            m_authPermissionsSucceeded = false;
        }
        private void FacebookManager_shareDialogSucceededEvent(Dictionary<string, object> obj)
        {
            Logging.Log("P31FacebookProvider: FacebookManager_shareDialogSucceededEvent");
            m_shareDialogSucceeded = true;
        }
        private void FacebookManager_shareDialogFailedEvent(P31Error obj)
        {
            Logging.Log("P31FacebookProvider: FacebookManager_shareDialogFailedEvent");
            m_shareDialogSucceeded = false;
        }
        /// <summary>
        /// Reached after loginWithReadPermissions succeeds. It hands the stored callback to
        /// OnLoggedIn and clears it so no later handler answers it again.
        /// </summary>
        private void FacebookManager_sessionOpenedEvent()
        {
            Logging.Log("P31FacebookProvider: FacebookManager_sessionOpenedEvent");

            OnLoggedIn(m_loginCallback);
            m_loginCallback = null;
        }
        private void FacebookManager_preLoginSucceededEvent()
        {
            Logging.Log("P31FacebookProvider: FacebookManager_preLoginSucceededEvent");
        }
        #endregion

        #region Belviro.Social.FacebookBaseProvider Interface
        /// <summary>
        /// Three paths. If a session exists and the basic permissions are granted, the callback is
        /// answered at once through OnLoggedIn. If a session exists but permissions are missing,
        /// EnsurePermissions starts a reauthorization and the callback stays stored for the
        /// reauthorization handlers. With no session, a read-permission login starts and the
        /// session-opened or login-failed handler answers.
        /// </summary>
        public override void Login(SocialProviderDelegate callback)
        {
            Logging.Log("P31FacebookProvider: Login");

            m_loginCallback = callback;

            if (IsLoggedIn)
            {
                if (EnsurePermissions(BasicPermissionScope))
                {
                    // Cleared before OnLoggedIn so that a later event handler cannot invoke the
                    // same callback a second time.
                    m_loginCallback = null;
                    OnLoggedIn(callback);
                }
            }
            else
            {
                m_loginCallback = callback;
                FacebookAndroid.loginWithReadPermissions(BasicPermissionScope);
            }
        }
        public override void Logout()
        {
            Logging.Log("P31FacebookProvider: Logout");

            // Closes the plugin session first; the base class then runs its own logout handling.
            FacebookAndroid.logout();

            base.Logout();
        }
        /// <summary>
        /// Returns true only when the refresh has been started. The success of the refresh itself
        /// arrives through the callback.
        /// </summary>
        public override bool RefreshInfo(SocialProviderDelegate callback)
        {
            Logging.Log("P31FacebookProvider: RefreshInfo");

            if (!IsLoggedIn)
            {
                Logging.LogError("P31FacebookProvider: RefreshInfo: not logged in");
                return false;
            }

            var fbRequestInfoParams = new FBRequestInfoParams { callback = callback };

            // Unity's string overload of StartCoroutine finds the method by name and passes a
            // single object argument. Renaming RefreshInfoCoroutine would therefore break this
            // call without a compile error, and the argument has to be cast back inside.
            StartCoroutine("RefreshInfoCoroutine", fbRequestInfoParams);

            return true;
        }
        public override void CheckForRequests()
        {
            Logging.Log("P31FacebookProvider: CheckForRequests");

            if (!IsLoggedIn)
            {
                Logging.LogError("P31FacebookProvider: CheckForRequests: not logged in");
                return;
            }
        }
        public override bool GetProfilePicFor(string userId, PictureDownloadedDelegate callback)
        {
            Logging.Log("P31FacebookProvider: GetProfilePicFor");

            if (!IsLoggedIn)
            {
                Logging.LogError("P31FacebookProvider: GetProfilePicFor: not logged in");
                return false;
            }

            var fbPictureRequestParams = new FBPictureRequestParams { callback = callback, userId = userId };

            // Started by name, like the other coroutines. The result reaches the callback through
            // FBGetProfilePicResultHandler.
            StartCoroutine("FBGetProfilePicForCoroutine", fbPictureRequestParams);

            return true;
        }
        public override bool SendRequest(string[] to, string message, RequestFilters filters, string[] excludeIds,
                                         int? maxRecipients, string data, string title, OnRequestsSentHandler callback)
        {
            Logging.Log("P31FacebookProvider: SendRequest");

            if (!IsLoggedIn)
            {
                Logging.LogError("P31FacebookProvider: SendRequest: not logged in");
                return false;
            }
            return false;
        }
        public override void AcceptRequests(List<FacebookRequest> requests)
        {
            Logging.Log("P31FacebookProvider: AcceptRequests");

            if (!IsLoggedIn)
            {
                Logging.LogError("P31FacebookProvider: AcceptRequests: not logged in");
                return;
            }
        }
        public override void AcceptAllRequests()
        {
            Logging.Log("P31FacebookProvider: AcceptAllRequests");

            if (!IsLoggedIn)
            {
                Logging.LogError("P31FacebookProvider: AcceptAllRequests: not logged in");
                return;
            }
        }
        public override bool PostShare(string message, string photoUrl, string localImageDataPath, OnSharePostedHandler callback)
        {
            // Shares with no explicit recipients by passing null for userIds.
            return PostShare(null, message, photoUrl, localImageDataPath, callback);
        }
        /// <summary>
        /// Returns true when PostShareCoroutine has been started, not when the post succeeded. The
        /// outcome goes to the callback.
        /// </summary>
        public override bool PostShare(string[] userIds, string message, string photoUrl, string localImageDataPath, OnSharePostedHandler callback)
        {
            Logging.Log("P31FacebookProvider: PostShare : message=" + message + ", photoUrl=" + (!string.IsNullOrEmpty(photoUrl) ? photoUrl : string.Empty));

            if (!IsLoggedIn)
            {
                Logging.LogError("P31FacebookProvider: PostShare: not logged in");
                return false;
            }

            FBSharePostParams fbSharePostParams = new FBSharePostParams();
            fbSharePostParams.Callback = callback;
            fbSharePostParams.LocalImageDataPath = localImageDataPath;
            fbSharePostParams.Message = message;
            fbSharePostParams.PhotoUrl = photoUrl;
            fbSharePostParams.To = userIds;

            StartCoroutine("PostShareCoroutine", fbSharePostParams);
            return true;
        }
        #endregion

        #region Coroutines
        /// <summary>
        /// coroutine defines the state flow for the PostShare function
        /// </summary>
        private IEnumerator PostShareCoroutine(object fbSharePostParamsObject)
        {
            // The cast is needed because the string form of StartCoroutine passes its argument as
            // object.
            FBSharePostParams fbSharePostParams = (FBSharePostParams)fbSharePostParamsObject;

            // Waits one frame, so the callback is never invoked before PostShare has returned.
            yield return null;

            // before we share, make sure we have permissions to access
            if (!EnsurePermissions(SharePermissionScope))
            {
                // EnsurePermissions has reset the flag to null and started a reauthorization. This
                // loop yields each frame until a reauthorization handler sets it.
                while (!m_authPermissionsSucceeded.HasValue)
                {
                    yield return null;
                }
                if (!m_authPermissionsSucceeded.Value)
                {
                    if (fbSharePostParams.Callback != null)
                    {
                        fbSharePostParams.Callback(false);
                    }
                    yield break;
                }
            }

            // The dialog content comes from ApplicationSettings: the link is the configured short
            // link, name and caption are the product name, the description is the caller's
            // message, and "ref" tags the post as a share post.
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            ApplicationSettings applicationSettings = SingletonManager.Get<ApplicationSettingsBehaviour>().ApplicationSettings;
            string shortLinkUrl = applicationSettings.FacebookSettings.ShortLinkUrl;
            parameters.Add("link", shortLinkUrl);
            parameters.Add("name", applicationSettings.productName);
            parameters.Add("caption", applicationSettings.productName);
            parameters.Add("description", fbSharePostParams.Message);
            // Picture is added only when a non-empty URL was given. For an empty PhotoUrl the key
            // is left out instead of being sent empty.
            if (!string.IsNullOrEmpty(fbSharePostParams.PhotoUrl))
            {
                parameters.Add("picture", fbSharePostParams.PhotoUrl);
            }
            parameters.Add("ref", "sharepost");

            // Reset just before the dialog opens, so a result left over from an earlier share
            // cannot end the wait at once.
            m_shareDialogSucceeded = null;
            FacebookAndroid.showFacebookShareDialog(parameters);

            while (!m_shareDialogSucceeded.HasValue)
            {
                yield return null;
            }
            if (fbSharePostParams.Callback != null)
            {
                fbSharePostParams.Callback(m_shareDialogSucceeded.Value);
            }
        }
        #endregion

        #region P31 Provider helpers
        /// <summary>
        /// Wraps the caller's callback so that every login outcome first logs a FacebookLogon
        /// telemetry event carrying the refresh result as a string. It then runs the profile
        /// refresh, so the callback's value reports whether the "me" request and its parsing
        /// succeeded, not only the login.
        /// </summary>
        private void OnLoggedIn(SocialProviderDelegate callback)
        {
            var fbRequestInfoParams = new FBRequestInfoParams
                {
                    callback = delegate(bool result)
                                   {
                                       Network.Analytics.TelemetryParams telParams = new Network.Analytics.TelemetryParams("Authenticated", result.ToString());
                                       SingletonManager.Get<Network.Analytics.TelemetryManager>().LogEvent("FacebookLogon", telParams);

                                       if (callback != null)
                                       {
                                           callback(result);
                                       }
                                   }
                };

            StartCoroutine("RefreshInfoCoroutine", fbRequestInfoParams);
        }

        /// <summary>
        /// Builds the public graph picture URL and adds only the arguments that are non-null. For
        /// example, width 128 and height 128 with no type give the query
        /// "&amp;width=128&amp;height=128", so the URL ends in
        /// "/picture?g&amp;width=128&amp;height=128". With no arguments the URL has no query
        /// string.
        /// </summary>
        private string GetPictureURL(string facebookID, int? width = null, int? height = null, string type = null)
        {
            string url = string.Format("http://graph.facebook.com/{0}/picture", facebookID);
            string query = (width != null) ? "&width=" + width : String.Empty;
            query += (height != null) ? "&height=" + height : String.Empty;
            query += (type != null) ? "&type=" + type : String.Empty;
            if (query != String.Empty)
            {
                url = url + "?g" + query;
            }
            return url;
        }

        private IEnumerator FBGetProfilePicForCoroutine(object fbPictureRequestParamsObject)
        {
            FBPictureRequestParams fbPictureRequestParams = (FBPictureRequestParams)fbPictureRequestParamsObject;

            // Defers the download by one frame, so the callback never runs inside
            // GetProfilePicFor.
            yield return null;

            string url = GetPictureURL(fbPictureRequestParams.userId, 128, 128);
            // The using block disposes the request after the texture has been handed on. The
            // handler therefore stores its own copy of the texture rather than the reference it
            // receives.
            using (WWW www = new WWW(url))
            {
                // Yielding a WWW suspends the coroutine until the download finishes or fails.
                yield return www;

                if (!string.IsNullOrEmpty(www.error))
                {
                    Logging.Log("P31FacebookProvider: FBGetProfilePicForCoroutine: Error attempting to load profile image: " + www.error);
                    FBGetProfilePicResultHandler(fbPictureRequestParams.userId, www.error, null, fbPictureRequestParams.callback);
                }
                else
                {
                    Logging.Log("P31FacebookProvider: FBGetProfilePicForCoroutine: Downloaded profile image: " + www.error);
                    FBGetProfilePicResultHandler(fbPictureRequestParams.userId, www.error, www.texture, fbPictureRequestParams.callback);
                }
            }
        }

        /// <summary>
        /// The callback gets success only when the user is already in m_profileInfo, there is no
        /// error and a texture is present. On success the user's ProfilePic is set to a copy of the
        /// texture and listeners are notified. On any exception the callback receives null info and
        /// false. If the user is missing the callback also gets null, while an error or missing
        /// texture still passes the found info with false.
        /// </summary>
        protected void FBGetProfilePicResultHandler(string userId, string error, Texture2D profilePic, PictureDownloadedDelegate callback)
        {
            bool succeeded = false;
            UserInfo info = null;
            try
            {
                if (m_profileInfo.ContainsKey(userId))
                {
                    info = m_profileInfo[userId];
                }

                if (info == null)
                {
                    Logging.LogError("P31FacebookProvider: FBGetProfilePicResultHandler failed: cannot find userinfo for " + userId);
                }
                else if (!string.IsNullOrEmpty(error))
                {
                    Logging.LogError("P31FacebookProvider: FBGetProfilePicResultHandler failed: " + error);
                }
                else if (profilePic != null)
                {
                    info.ProfilePic = (Texture2D)UnityEngine.Object.Instantiate(profilePic);
                    succeeded = true;
                    FireOnUserInfoUpdated(info, true);
                }
            }
            catch (Exception e)
            {
                Logging.LogError("FacebookSDKProvider: Exception: " + e);
                succeeded = false;
                info = null;
            }

            if (callback != null)
            {
                callback(info, succeeded);
            }
        }

        /// <summary>
        /// Issues the graph "me" request for the player's id, names, gender and friends' first
        /// names and ids. It then waits for the request's delegate and reports whether it
        /// succeeded. The callback stays false if the request returns an error or a null result, or
        /// if parsing fails.
        /// </summary>
        protected IEnumerator RefreshInfoCoroutine(object fbRequestInfoParamsObject)
        {
            FBRequestInfoParams fbRequestInfoParams = (FBRequestInfoParams)fbRequestInfoParamsObject;

            yield return null;

            Logging.Log("P31FacebookProvider: RefreshInfo: start");

            bool isWaiting = true;
            bool successfullyCompleted = true;

            // The delegate writes the two captured locals, and the loop below polls isWaiting, so
            // the coroutine only continues once the delegate has run.
            global::Facebook.instance.graphRequest(
                "me?fields=id,name,first_name,gender,friends.fields(first_name,id)",
                delegate (string error, object result)
                {
                    if (!string.IsNullOrEmpty(error))
                    {
                        Logging.LogError("P31FacebookProvider: RefreshInfo: me: error = " + error);
                        successfullyCompleted = false;
                    }
                    else if (result == null)
                    {
                        Logging.LogError("P31FacebookProvider: RefreshInfo: me: result = null");
                        successfullyCompleted = false;
                    }
                    else
                    {
                        successfullyCompleted = FBMeRequestCallback(error, result);
                    }

                    isWaiting = false;
                });

            while (isWaiting)
            {
                yield return null;
            }

            if (fbRequestInfoParams.callback != null)
            {
                fbRequestInfoParams.callback(successfullyCompleted);
            }

            Logging.Log("P31FacebookProvider: RefreshInfo: exit");
        }

        /// <summary>
        /// Merges the response into m_profileInfo. The player's entry is created or updated with
        /// IsPlayer true, and m_userId and m_userName are set. A picture download starts if the
        /// player has no picture yet, then each friend is added or updated. Returns false only when
        /// parsing fails or an exception is thrown. A response without a friends list still counts
        /// as success, after the player has been stored.
        /// </summary>
        private bool FBMeRequestCallback(string error, object result)
        {
            try
            {
                Logging.Log("P31FacebookProvider: FBMeRequestCallback: JSON: " + Json.jsonEncode(result));

                var profileRequestResponse = Json.decodeObject<FacebookSDKData.ProfileRequestResponse>(result, null);
                if (profileRequestResponse == null)
                {
                    Logging.LogError("P31FacebookProvider: FBMeRequestCallback: Failed to parse JSON: " + Json.jsonEncode(result));
                    return false;
                }

                UserInfo userInfo = null;

                if (m_profileInfo.ContainsKey(profileRequestResponse.id))
                {
                    userInfo = m_profileInfo[profileRequestResponse.id];
                    userInfo.Id = profileRequestResponse.id;
                    userInfo.IsPlayer = true;
                    userInfo.Gender = profileRequestResponse.gender;
                    userInfo.Name = profileRequestResponse.first_name;
                    userInfo.SocialProviderType = SocialProviderType.Facebook;
                }
                else
                {
                    userInfo = new UserInfo
                        {
                            Id = profileRequestResponse.id,
                            Name = profileRequestResponse.first_name,
                            IsPlayer = true,
                            Gender = profileRequestResponse.gender
                        };
                    // The player must be in m_profileInfo before the picture download below is
                    // started, because FBGetProfilePicResultHandler looks the user up there and
                    // fails without the entry.
                    m_profileInfo.Add(profileRequestResponse.id, userInfo);
                }
                m_userId = profileRequestResponse.id;
                // Taken from the stored UserInfo, which holds the first name and not the full name
                // field.
                m_userName = userInfo.Name;

                FireOnUserInfoUpdated(userInfo, false);

                // A picture already stored from an earlier refresh is kept; only a missing picture
                // triggers a new download.
                if (userInfo.ProfilePic == null)
                {
                    var fbPictureRequestParams = new FBPictureRequestParams
                        {
                            callback = delegate(UserInfo userInfo_, bool succeeded)
                            {
                                if (succeeded)
                                {
                                    Logging.Log("P31FacebookProvider: FBMeRequestCallback: User pic downloaded");
                                }
                            },
                            userId = profileRequestResponse.id
                        };

                    StartCoroutine("FBGetProfilePicForCoroutine", fbPictureRequestParams);
                }

                if (profileRequestResponse.friends == null)
                {
                    Logging.LogError("P31FacebookProvider: FBMeRequestCallback: friends == null ");
                    return true;
                }

                // Friends with empty ids or the player's own id are skipped. Other friends get a
                // new entry, or an existing entry has its name refreshed and IsPlayer set to
                // false.
                foreach (var friend in profileRequestResponse.friends.data)
                {
                    if (string.IsNullOrEmpty(friend.id))
                    {
                        Logging.LogError("P31FacebookProvider: FBMeRequestCallback: (null) friend id while iterating friends");
                        continue;
                    }
                    if (string.CompareOrdinal(friend.id, profileRequestResponse.id) == 0)
                    {
                        Logging.LogError("P31FacebookProvider: FBMeRequestCallback: friend id is same as response id while iterating friends " + profileRequestResponse.id);
                        continue;
                    }
                    if (string.CompareOrdinal(friend.id, m_userId) == 0)
                    {
                        Logging.LogError("P31FacebookProvider: FBMeRequestCallback: friend id is same as m_userId while iterating friends " + m_userId);
                        continue;
                    }

                    if (!m_profileInfo.ContainsKey(friend.id))
                    {
                        var userInfo_ = new UserInfo
                            {
                                Id = friend.id,
                                Name = friend.first_name
                            };
                        m_profileInfo.Add(friend.id, userInfo_);
                    }
                    else
                    {
                        var userInfo_ = m_profileInfo[friend.id];
                        userInfo_.Id = friend.id;
                        userInfo_.Name = friend.first_name;
                        userInfo_.IsPlayer = false;
                    }
                }

                // Raised once after all friends are processed rather than once per friend.
                FireOnProfilesUpdated();
                return true;
            }
            catch (Exception e)
            {
                Logging.LogError("P31FacebookProvider: FBMeRequestCallback: Exception: " + e);
                return false;
            }
        }

        /// <summary>
        /// True only when every requested permission is in the session's current permission list.
        /// An empty request array gives true.
        /// </summary>
        protected bool CheckPermissions(string[] permissionsSeeked)
        {
            List<object> permList = null;
            permList = FacebookAndroid.getSessionPermissions();

            foreach (string perm in permissionsSeeked)
            {
                if (!permList.Contains(perm))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns true at once when the permissions are already granted. Otherwise it resets
        /// m_authPermissionsSucceeded to null, starts a publish reauthorization with the EVERYONE
        /// audience and returns false. The caller must then wait for the reauthorization handlers,
        /// which also answer any pending login callback.
        /// </summary>
        protected bool EnsurePermissions(string[] permissionsSeeked)
        {
            if (CheckPermissions(permissionsSeeked))
            {
                return true;
            }

            m_authPermissionsSucceeded = null;
            FacebookAndroid.reauthorizeWithPublishPermissions(permissionsSeeked, FacebookSessionDefaultAudience.EVERYONE);

            return false;
        }
        #endregion
    }
}
