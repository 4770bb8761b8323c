/*
 * Connects the game's social layer to Twitter on Android through the Prime31 TwitterAndroid and
 * EtceteraAndroid plugins, turning plugin events into login results, profile entries and share
 * outcomes. Initialise subscribes to the static manager events and starts
 * PerformRequestsCoroutine, a loop that sends queued REST calls one at a time. Coroutines queue a
 * RequestCallParams through AddAndWaitForRequestCoroutine and resume once the loop has written the
 * result back onto it. A successful login runs VerifyCredentialsCoroutine, which records the
 * player in the inherited m_profileInfo map and then starts RefreshInfoCoroutine to fetch the
 * player's picture and, when settings allow, the mutual-follow list. Event handlers and coroutines
 * share state through fields that the handlers set and the coroutines poll once per frame.
 */
using CoreBehaviour.SharedDllSourceCode.CoreBehaviour.SingletonBehaviour;
using UnityEngine;
using Prime31;
using System.Collections;
using System.Collections.Generic;
using Belviro.Core;
using Belviro.Data;
using Belviro.Social.Common;

namespace Belviro.Social.Twitter.Providers
{
    /// <summary>
    /// Twitter provider that keeps the signed-in user's id and names and sends every REST call
    /// through one queue. All of its asynchronous work runs as coroutines started on this
    /// component.
    /// </summary>
    public class P31TwitterProvider : TwitterProviderBase
    {
        protected override string ProviderName
        {
            get { return "P31Twitter"; }
        }

        #region Private Vars

        /// <summary>
        /// Handle, display name and string id of the signed-in user. VerifyCredentialsCoroutine
        /// fills them and Logout clears them. An empty m_userId makes RefreshInfoCoroutine and
        /// GetFriendsCoroutine stop early.
        /// </summary>
        private string m_screenName = string.Empty;
        private string m_name = string.Empty;
        private string m_userId = string.Empty;
        /// <summary>
        /// Guard flags that stop a second Initialise call from attaching the handlers to the static
        /// manager events twice, and that let OnDestroy detach only what was attached.
        /// </summary>
        private bool m_connectedToTwitterManagerEvents = false;
        private bool m_connectedToEtceteraManagerEvents = false;
        /// <summary>
        /// Pending login callback. OnLoginCallback invokes it once and clears it, so later login
        /// outcomes reach no caller until Login stores a new one.
        /// </summary>
        private SocialProviderDelegate m_loginCallback = null;
        /// <summary>
        /// Result of the request in flight. A null m_lastResult means still waiting.
        /// requestDidFinishEvent or requestDidFailEvent set it to true or false. These events carry
        /// no request identity, so PerformRequestsCoroutine keeps only one request outstanding and
        /// can match the result to it.
        /// </summary>
        private object m_lastResultObject = null;
        private bool? m_lastResult = null;
        /// <summary>
        /// Loop condition of PerformRequestsCoroutine.
        /// </summary>
        private bool m_shouldRun = true;
        /// <summary>
        /// PostShareCoroutine raises m_waitingForPrompt before it shows the prompt, and the prompt
        /// and tweet sheet handlers lower it. m_promptTextEntered carries the confirmed text, and
        /// null means the prompt was cancelled.
        /// </summary>
        private bool m_waitingForPrompt = false;
        private string m_promptTextEntered = string.Empty;
        /// <summary>
        /// Outcome of the tweet sheet; it stays null until tweetSheetCompletedEvent reports one.
        /// </summary>
        private bool? m_tweetSheetSucceeded = null;
        /// <summary>
        /// FIFO of pending REST calls. The head stays in the list while it is being performed and
        /// is removed only after its result is stored, which is how waiting coroutines learn that
        /// it finished. Every access goes through m_lock.
        /// </summary>
        private List<RequestCallParams> m_requests = new List<RequestCallParams>();
        private object m_lock = new object();
        #endregion

        #region Serialized Vars
        /// <summary>
        /// OAuth app credentials and callback URL scheme. They are assigned in the Unity inspector
        /// and passed to TwitterAndroid.init during Initialise.
        /// </summary>
        [SerializeField]
        string m_urlScheme;
        [SerializeField]
        string m_oAuthConsumerKey;
        [SerializeField]
        string m_oAuthConsumerSecret;
        #endregion

        #region ISocialProvider
        /// <summary>
        /// Asks the plugin directly instead of using local state. It can therefore be true before
        /// VerifyCredentialsCoroutine has filled m_userId, for example while login verification is
        /// still running.
        /// </summary>
        public override bool IsLoggedIn
        {
            get
            {
                return TwitterAndroid.isLoggedIn();
            }
        }

        /// <summary>
        /// Empty until credentials are verified, and empty again after Logout.
        /// </summary>
        public override string UserId
        {
            get
            {
                return m_userId;
            }
        }

        /// <summary>
        /// Prefers the display name and falls back to the handle. For example, name "" and screen
        /// name "abc" give "abc".
        /// </summary>
        public override string Username
        {
            get
            {
                if (string.IsNullOrEmpty(m_name))
                {
                    return m_screenName;
                }

                return m_name;
            }
        }

        public override void Initialise(WaitingFor waitingFor)
        {
            Logging.Log("P31Twitter: Initialise ProviderType=" + this + ", OAuthConsumerKey=" + m_oAuthConsumerKey + ", urlScheme=" + m_urlScheme);

            base.Initialise(waitingFor);

            // Handlers are attached before TwitterAndroid.init so that twitterInitializedEvent, or
            // the login-failed form of it, cannot arrive unobserved.
            if (!m_connectedToTwitterManagerEvents)
            {
                TwitterManager.loginSucceededEvent += TwitterManager_loginSucceededEvent;
                TwitterManager.loginFailedEvent += TwitterManager_loginFailedEvent;
                TwitterManager.requestDidFinishEvent += TwitterManager_requestDidFinishEvent;
                TwitterManager.requestDidFailEvent += TwitterManager_requestDidFailEvent;
                TwitterManager.tweetSheetCompletedEvent += TwitterManager_tweetSheetCompletedEvent;
                TwitterManager.twitterInitializedEvent += TwitterManager_twitterInitializedEvent;

                m_connectedToTwitterManagerEvents = true;
            }

            if (!m_connectedToEtceteraManagerEvents)
            {
                EtceteraAndroidManager.promptFinishedWithTextEvent += EtceteraAndroidManager_promptFinishedWithTextEvent;
                EtceteraAndroidManager.promptCancelledEvent += EtceteraAndroidManager_promptCancelledEvent;

                m_connectedToEtceteraManagerEvents = true;
            }

            // Puts the Android system UI into low-profile mode and sets the dialog theme used by
            // the share prompt.
            EtceteraAndroid.setSystemUiVisibilityToLowProfile(true);
            EtceteraAndroid.setAlertDialogTheme(4);

            // IsInitialised is not set here. It becomes true only when twitterInitializedEvent
            // arrives, or when loginFailedEvent reports "twitterInitialized".
            TwitterAndroid.init(m_oAuthConsumerKey, m_oAuthConsumerSecret, m_urlScheme);

            // Starts the request loop that every AddAndWaitForRequestCoroutine caller depends on.
            // Without it, queued requests would never leave m_requests and their callers would
            // wait indefinitely.
            StartCoroutine(PerformRequestsCoroutine());
        }

        /// <summary>
        /// Detaches from the static manager events. Otherwise those events would keep referencing
        /// this instance and would call its handlers after it is destroyed.
        /// </summary>
        void OnDestroy()
        {
            if (m_connectedToTwitterManagerEvents)
            {
                TwitterManager.loginSucceededEvent -= TwitterManager_loginSucceededEvent;
                TwitterManager.loginFailedEvent -= TwitterManager_loginFailedEvent;
                TwitterManager.requestDidFinishEvent -= TwitterManager_requestDidFinishEvent;
                TwitterManager.requestDidFailEvent -= TwitterManager_requestDidFailEvent;
                TwitterManager.tweetSheetCompletedEvent -= TwitterManager_tweetSheetCompletedEvent;
                TwitterManager.twitterInitializedEvent -= TwitterManager_twitterInitializedEvent;

                m_connectedToTwitterManagerEvents = false;
            }

            if (m_connectedToEtceteraManagerEvents)
            {
                EtceteraAndroidManager.promptFinishedWithTextEvent -= EtceteraAndroidManager_promptFinishedWithTextEvent;
                EtceteraAndroidManager.promptCancelledEvent -= EtceteraAndroidManager_promptCancelledEvent;

                m_connectedToEtceteraManagerEvents = false;
            }
        }

        void TwitterManager_twitterInitializedEvent()
        {
            Logging.Log("P31Twitter: twitterInitializedEvent");

            IsInitialised = true;
        }

        /// <summary>
        /// Records the tweet sheet outcome and releases the wait loop in PostShareCoroutine.
        /// </summary>
        void TwitterManager_tweetSheetCompletedEvent(bool didSucceed)
        {
            Logging.Log("P31Twitter: tweetSheetCompletedEvent: didSucceed=" + didSucceed);

            m_tweetSheetSucceeded = didSucceed;
            m_waitingForPrompt = false;
        }

        /// <summary>
        /// Marks the in-flight request as failed. PerformRequestsCoroutine polls m_lastResult and
        /// moves on once it is non-null.
        /// </summary>
        void TwitterManager_requestDidFailEvent(string error)
        {
            m_lastResult = false;

            Logging.LogError("P31Twitter: requestDidFailEvent: " + error);
        }

        /// <summary>
        /// Stores the payload before setting m_lastResult, so the object is already in place when
        /// the polling loop sees true. A null result still counts as success, and callers then fail
        /// their JsonObject cast and report failure.
        /// </summary>
        void TwitterManager_requestDidFinishEvent(object result)
        {
            m_lastResultObject = result;
            m_lastResult = true;

            if (result != null)
            {
                Logging.Log("P31Twitter: requestDidFinishEvent: " + Prime31.Json.encode(result));
            }
            else
            {
                Logging.Log("P31Twitter: requestDidFinishEvent: null");
            }
        }

        /// <summary>
        /// The plugin can report initialisation through this failure event with the text
        /// "twitterInitialized". That case marks the provider initialised instead of failing a
        /// login. Any other error fails the pending login.
        /// </summary>
        void TwitterManager_loginFailedEvent(string error)
        {
            Logging.LogError("P31Twitter: login failed: " + error);

            if (error == "twitterInitialized")
            {
                IsInitialised = true;
            }
            else
            {
                OnLoggedIn(false);
            }
        }

        /// <summary>
        /// The username argument is only logged. The user's id and names come from
        /// VerifyCredentialsCoroutine.
        /// </summary>
        void TwitterManager_loginSucceededEvent(string username)
        {
            Logging.Log("P31Twitter: Successfully logged in to Twitter: " + username);

            OnLoggedIn(true);
        }

        void EtceteraManager_singleFieldPromptTextEnteredEvent(string text)
        {
            Logging.Log("P31Twitter: singleFieldPromptTextEnteredEvent: received " + text);

            m_promptTextEntered = text;
            m_waitingForPrompt = false;
        }

        /// <summary>
        /// Text confirmed in the Android prompt. An empty string is later treated like a cancel by
        /// PostShareCoroutine.
        /// </summary>
        void EtceteraAndroidManager_promptFinishedWithTextEvent(string text)
        {
            Logging.Log("P31Twitter: promptFinishedWithTextEvent: received " + text);

            m_promptTextEntered = text;
            m_waitingForPrompt = false;
        }

        /// <summary>
        /// A null text tells PostShareCoroutine the prompt was cancelled, and it then reports
        /// failure to the share callback.
        /// </summary>
        void EtceteraAndroidManager_promptCancelledEvent()
        {
            Logging.Log("P31Twitter: promptCancelledEvent ");

            m_promptTextEntered = null;
            m_waitingForPrompt = false;
        }

        void EtceteraManager_promptCancelledEvent()
        {
            Logging.Log("P31Twitter: promptCancelledEvent ");

            m_promptTextEntered = null;
            m_waitingForPrompt = false;
        }

        /// <summary>
        /// Stores the callback, then takes one of two routes. If the plugin already has a session,
        /// it goes straight to verification. Otherwise it opens the login dialog and leaves the
        /// result to loginSucceededEvent or loginFailedEvent. On either success route the callback
        /// fires only after VerifyCredentialsCoroutine has fetched the user. A second Login before
        /// the first completes replaces the stored callback, so only the latest caller is answered.
        /// </summary>
        public override void Login(SocialProviderDelegate callback)
        {
            Logging.Log("P31Twitter: Login ");

            m_loginCallback = callback;

            bool callImmediate = false;

            if (TwitterAndroid.isLoggedIn())
            {
                Logging.Log("P31Twitter: Login: isLoggedIn == true ");

                callImmediate = true;
            }
            else
            {
                TwitterAndroid.showLoginDialog(true);
            }

            if (callImmediate)
            {
                Logging.Log("P31Twitter: Login: already logged in");

                OnLoggedIn(true);
            }
        }

        /// <summary>
        /// Clears the pending callback first, so no login result reaches a caller after logout. It
        /// then wipes the cached identity and every profile entry, friends included, before ending
        /// the plugin session.
        /// </summary>
        public override void Logout()
        {
            Logging.Log("P31Twitter: Logout ");

            m_loginCallback = null;

            m_screenName = string.Empty;
            m_name = string.Empty;
            m_userId = string.Empty;
            m_profileInfo.Clear();

            TwitterAndroid.logout();
        }

        /// <summary>
        /// Returns false only when not logged in. The callback is called with true at once, before
        /// RefreshInfoCoroutine has fetched anything; the actual results arrive through the profile
        /// update events that coroutine fires.
        /// </summary>
        public override bool RefreshInfo(SocialProviderDelegate callback)
        {
            Logging.Log("P31Twitter: RefreshInfo");

            if (!IsLoggedIn)
            {
                Logging.LogError("P31Twitter: RefreshInfo: not logged in");
                return false;
            }

            StartCoroutine(RefreshInfoCoroutine());

            if (callback != null)
            {
                callback(true);
            }

            return true;
        }

        /// <summary>
        /// The return value only says that a lookup was started. The picture result arrives through
        /// the callback and through FireOnUserInfoUpdated in GetProfilePicCoroutine.
        /// </summary>
        public override bool GetProfilePicFor(string userId, PictureDownloadedDelegate callback)
        {
            Logging.LogError("P31Twitter: GetProfilePicFor: Not implemented for this platform");
            if (!IsLoggedIn)
            {
                Logging.LogError("P31Twitter: GetProfilePicFor: not logged in");
                return false;
            }

            RequestProfilePicParams parameters = new RequestProfilePicParams()
            {
                Callback = callback,
                UserId = userId,
            };
            // The string overload of StartCoroutine passes a single object argument. The
            // parameters are therefore bundled into RequestProfilePicParams, and the coroutine
            // casts them back.
            StartCoroutine("GetProfilePicCoroutine", parameters);

            return true;
        }

        /// <summary>
        /// Leaves To null, which PostShareCoroutine reads as a public status update rather than
        /// direct messages.
        /// </summary>
        public override bool PostShare(string message, string photoUrl, string localImageDataPath, OnSharePostedHandler callback)
        {
            Logging.Log("P31Twitter: PostShare");

            if (!IsLoggedIn)
            {
                Logging.LogError("P31Twitter: PostShare: not logged in");
                return false;
            }

            RequestPostShareParams parameters = new RequestPostShareParams()
            {
                Callback = callback,
                LocalImageDataPath = localImageDataPath,
                PhotoUrl = photoUrl,
                Message = message
            };
            StartCoroutine("PostShareCoroutine", parameters);

            return true;
        }

        /// <summary>
        /// A non-null userIds selects the direct message path in PostShareCoroutine, even when the
        /// array is empty.
        /// </summary>
        public override bool PostShare(string[] userIds, string message, string photoUrl, string localImageDataPath, OnSharePostedHandler callback)
        {
            Logging.Log("P31Twitter: PostShare");

            if (!IsLoggedIn)
            {
                Logging.LogError("P31Twitter: PostShare: not logged in");
                return false;
            }

            RequestPostShareParams parameters = new RequestPostShareParams()
            {
                To = userIds,
                Callback = callback,
                LocalImageDataPath = localImageDataPath,
                PhotoUrl = photoUrl,
                Message = message
            };
            StartCoroutine("PostShareCoroutine", parameters);

            return true;
        }
        #endregion

        /// <summary>
        /// Success is not reported straight away. It first has to pass credential verification,
        /// which can still turn it into a failure.
        /// </summary>
        private void OnLoggedIn(bool succeeded)
        {
            if (succeeded)
            {
                StartCoroutine(VerifyCredentialsCoroutine());
            }
            else
            {
                OnLoginCallback(false);
            }
        }
        /// <summary>
        /// Fetches the signed-in account from the verify_credentials endpoint and records the
        /// player. Every failure ends in OnLoginCallback(false): the request failed, the payload is
        /// not a JsonObject, it carries an errors key, it does not parse, or it has no id. On
        /// success the order is login callback, then user info update, then a background refresh of
        /// picture and friends.
        /// </summary>
        IEnumerator VerifyCredentialsCoroutine()
        {
            Logging.Log("P31Twitter: VerifyCredentialsCoroutine: ");

            // The two parameters ask Twitter to leave out entities and the latest status, keeping
            // the response to the user fields read below.
            RequestCallParams requestParams = new RequestCallParams()
            {
                RequestUrl = "/1.1/account/verify_credentials.json",
                MethodType = "get",
                Parameters = new Dictionary<string, string>()
                {
                    { "include_user_entities", "false"},
                    { "skip_status", "true"}
                }
            };

            // Runs as a nested coroutine, so this one resumes only after PerformRequestsCoroutine
            // has written the outcome onto requestParams.
            yield return StartCoroutine("AddAndWaitForRequestCoroutine", requestParams);

            if (!requestParams.RequestResult)
            {
                Logging.LogError("P31Twitter: VerifyCredentialsCoroutine: Request failed");

                OnLoginCallback(false);
                yield break;
            }
            else
            {
                JsonObject resultObject = requestParams.RequestResultObject as JsonObject;
                if (resultObject == null)
                {
                    Logging.LogError("P31Twitter: VerifyCredentialsCoroutine: RequestResultObject is not a Prime31.JsonObject");

                    OnLoginCallback(false);
                }
                else
                {

                    if (resultObject.ContainsKey("errors"))
                    {
                        Logging.LogError("P31Twitter: VerifyCredentialsCoroutine: RequestResultObject has errors: " + resultObject["errors"]);

                        OnLoginCallback(false);
                    }
                    else
                    {
                        string resultString = resultObject.ToString();
                        Logging.Log("P31Twitter: VerifyCredentialsCoroutine: RequestResultObject = " + resultString);

                        // Goes through a string because the plugin hands back a Prime31
                        // JsonObject, while TwitterUserObject is filled by
                        // JSONSerialiserAlternative.
                        TwitterUserObject twitterUserObject = JSONSerialiserAlternative.Parse<TwitterUserObject>(resultString);

                        if (twitterUserObject != null)
                        {
                            m_screenName = twitterUserObject.screen_name;
                            m_userId = twitterUserObject.id_str;
                            m_name = twitterUserObject.name;

                            if (string.IsNullOrEmpty(m_userId))
                            {
                                Logging.LogError("P31Twitter: VerifyCredentialsCoroutine: userid is empty");

                                OnLoginCallback(false);
                            }
                            else
                            {
                                UserInfo playerInfo;
                                // An entry may already exist, for example from an earlier picture
                                // lookup. Reusing it keeps any picture already downloaded, and it
                                // is marked as the player again.
                                if (m_profileInfo.ContainsKey(m_userId))
                                {
                                    playerInfo = m_profileInfo[m_userId];
                                    playerInfo.Id = m_userId;
                                    playerInfo.IsPlayer = true;
                                }
                                else
                                {
                                    playerInfo = new UserInfo()
                                    {
                                        Id = m_userId,
                                        IsPlayer = true,
                                        SocialProviderType = SocialProviderType.Twitter
                                    };

                                    m_profileInfo.Add(m_userId, playerInfo);
                                }

                                // Same fallback as Username: display name first, handle otherwise.
                                if (!string.IsNullOrEmpty(m_name))
                                {
                                    playerInfo.Name = m_name;
                                }
                                else
                                {
                                    playerInfo.Name = m_screenName;
                                }

                                OnLoginCallback(true);
                                FireOnUserInfoUpdated(playerInfo, false);

                                // The login flow does not wait for this. The picture and friends
                                // arrive later through update events.
                                StartCoroutine(RefreshInfoCoroutine());
                            }
                        }
                        else
                        {
                            Logging.LogError("P31Twitter: VerifyCredentialsCoroutine: RequestResultObject failed to deserialise as a 'TwitterUserObject'");

                            OnLoginCallback(false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing, telemetry included, when no callback is pending. The logged event data is
        /// Authentication set to "True" or "False", as produced by bool.ToString. Clearing the
        /// callback after the call means each Login is answered at most once.
        /// </summary>
        void OnLoginCallback(bool succeeded)
        {
            if (m_loginCallback != null)
            {
                Dictionary<string, string> newEvent = new Dictionary<string, string>();
                newEvent.Add("Authentication", succeeded.ToString());

                SingletonManager.GetFromInterface<ITelemetryManager>().LogEvent("Twitter", newEvent);

                m_loginCallback(succeeded);
                m_loginCallback = null;
            }
        }

        /// <summary>
        /// Downloads the player's picture only when the cached entry has none, and waits for it.
        /// Then it either builds the mutual-follow friend list or, when UseTwitterFriends is off,
        /// just fires FireOnProfilesUpdated.
        /// </summary>
        IEnumerator RefreshInfoCoroutine()
        {
            if (string.IsNullOrEmpty(m_userId))
            {
                Logging.LogError("P31Twitter: RefreshPlayerInfoCoroutine: No userid");
                yield break;
            }

            bool getProfilePic = true;

            if (m_profileInfo.ContainsKey(m_userId))
            {
                UserInfo userInfo = m_profileInfo[m_userId];
                if (userInfo.ProfilePic != null)
                {
                    getProfilePic = false;
                }
            }

            if (getProfilePic)
            {

                // The callback here only logs. The downloaded picture is stored on the player's
                // entry by GetProfilePicCoroutine itself.
                RequestProfilePicParams parameters = new RequestProfilePicParams()
                {
                    UserId = m_userId,
                    Callback = (userInfo, result) =>
                    {
                        if (result)
                        {
                            Logging.Log("P31Twitter: RefreshPlayerInfoCoroutine: Player pic downloaded");
                        }
                        else
                        {
                            Logging.LogError("P31Twitter: RefreshPlayerInfoCoroutine: Player pic failed to downloaded");
                        }
                    }
                };
                yield return StartCoroutine("GetProfilePicCoroutine", parameters);
            }

            Logging.Log("P31Twitter: RefreshPlayerInfoCoroutine: Getting friends for " + m_userId);

            // When this is on, GetFriendsCoroutine decides whether FireOnProfilesUpdated fires; it
            // skips the event when no friends are found.
            if (SingletonManager.GetFromInterface<ISettingData>().UseTwitterFriends)
            {
                yield return StartCoroutine(GetFriendsCoroutine());
            }
            else
            {
                FireOnProfilesUpdated();
            }
        }

        /// <summary>
        /// Looks a user up through users/show, creates or updates their entry in m_profileInfo, and
        /// downloads the picture into it. The callback gets false when the lookup fails at any
        /// stage. It gets true once the lookup succeeds, whether or not the image download worked.
        /// FireOnUserInfoUpdated runs only on that success path.
        /// </summary>
        IEnumerator GetProfilePicCoroutine(object requestProfilePicParamsObject)
        {
            yield return null;

            RequestProfilePicParams requestProfilePicParams = (RequestProfilePicParams)requestProfilePicParamsObject;

            if (string.IsNullOrEmpty(requestProfilePicParams.UserId))
            {
                Logging.LogError("P31Twitter: GetProfilePicCoroutine: No userId");
                yield break;
            }

            UserInfo userInfo = null;

            // A new entry is flagged IsPlayer only when the requested id equals the signed-in
            // user's id.
            if (m_profileInfo.ContainsKey(requestProfilePicParams.UserId))
            {
                userInfo = m_profileInfo[requestProfilePicParams.UserId];
            }
            else
            {
                bool isPlayer = string.Compare(requestProfilePicParams.UserId, m_userId) == 0;
                userInfo = new UserInfo()
                {
                    Id = requestProfilePicParams.UserId,
                    IsPlayer = isPlayer,
                    SocialProviderType = SocialProviderType.Twitter
                };

                m_profileInfo.Add(requestProfilePicParams.UserId, userInfo);
            }

            Logging.Log("P31Twitter: GetProfilePicCoroutine: Getting pic for " + requestProfilePicParams.UserId);

            RequestCallParams requestParams = new RequestCallParams()
            {
                RequestUrl = "/1.1/users/show.json",
                MethodType = "get",
                Parameters = new Dictionary<string, string>()
                {
                    { "user_id", requestProfilePicParams.UserId},
                    { "include_user_entities", "false"},
                    { "skip_status", "true"}
                }
            };

            yield return StartCoroutine("AddAndWaitForRequestCoroutine", requestParams);


            // A failed entry is left in m_profileInfo, so later lookups for the same id reuse it.
            if (!requestParams.RequestResult)
            {
                if (requestProfilePicParams.Callback != null)
                {
                    requestProfilePicParams.Callback(userInfo, false);
                }

                yield break;
            }

            JsonObject resultObject = requestParams.RequestResultObject as JsonObject;
            if (resultObject == null)
            {
                Logging.LogError("P31Twitter: GetProfilePicCoroutine: RequestResultObject is not a Prime31.JsonObject");

                if (requestProfilePicParams.Callback != null)
                {
                    requestProfilePicParams.Callback(userInfo, false);
                }

                yield break;
            }

            if (resultObject.ContainsKey("errors"))
            {
                Logging.LogError("P31Twitter: GetProfilePicCoroutine: RequestResultObject has errors: " + resultObject["errors"]);

                if (requestProfilePicParams.Callback != null)
                {
                    requestProfilePicParams.Callback(userInfo, false);
                }

                yield break;
            }

            string resultString = resultObject.ToString();
            Logging.Log("P31Twitter: GetProfilePicCoroutine: RequestResultObject = " + resultString);

            TwitterUserObject twitterUserObject = JSONSerialiserAlternative.Parse<TwitterUserObject>(resultString);

            if (twitterUserObject == null)
            {
                Logging.LogError("P31Twitter: GetProfilePicCoroutine: RequestResultObject failed to deserialise as a 'TwitterUserObject'");

                if (requestProfilePicParams.Callback != null)
                {
                    requestProfilePicParams.Callback(userInfo, false);
                }

                yield break;
            }

            // The player's own name is set by VerifyCredentialsCoroutine, so only other users'
            // entries are filled here, and only in fields that are still empty.
            if (!userInfo.IsPlayer)
            {
                if (string.IsNullOrEmpty(userInfo.Id))
                {
                    userInfo.Id = twitterUserObject.id_str;
                }
                if (string.IsNullOrEmpty(userInfo.Name))
                {
                    if (string.IsNullOrEmpty(twitterUserObject.name))
                    {
                        userInfo.Name = twitterUserObject.screen_name;
                    }
                    else
                    {
                        userInfo.Name = twitterUserObject.name;
                    }
                }
            }

            // Prefers the HTTPS image URL and falls back to the plain one. When both are empty,
            // the picture is skipped but the call still counts as success.
            string profilePicUrl = twitterUserObject.profile_image_url_https;
            if (string.IsNullOrEmpty(profilePicUrl))
            {
                profilePicUrl = twitterUserObject.profile_image_url;
            }


            if (!string.IsNullOrEmpty(profilePicUrl))
            {
                // The using block disposes the WWW request after the texture has been taken from
                // it. The Texture2D stays referenced through userInfo.ProfilePic.
                using (WWW www = new WWW(profilePicUrl))
                {
                    yield return www;

                    if (!string.IsNullOrEmpty(www.error))
                    {
                        Logging.LogError("P31Twitter: GetProfilePicCoroutine: Failed to download user pic: " + www.error);
                    }
                    else
                    {
                        Texture2D tex = www.texture;
                        if (tex != null)
                        {
                            userInfo.ProfilePic = tex;
                        }
                        else
                        {
                            Logging.LogError("P31Twitter: GetProfilePicCoroutine: Texture downloaded is null");
                        }
                    }
                }
            }
            else
            {
                Logging.LogError("P31Twitter: GetProfilePicCoroutine: download urls were all null");
            }

            if (requestProfilePicParams.Callback != null)
            {
                requestProfilePicParams.Callback(userInfo, true);
            }

            FireOnUserInfoUpdated(userInfo, true);

            yield return null;
        }

        /// <summary>
        /// Shows a native prompt pre-filled with the message so the user can edit it, then posts
        /// whatever the user confirms. An empty or cancelled prompt reports false and posts
        /// nothing. The post then goes one of three ways: direct messages when To is set, a text
        /// status update when there is no local image path, or a status update carrying the image
        /// file's bytes.
        /// </summary>
        IEnumerator PostShareCoroutine(object requestPostShareParamsObject)
        {
            yield return null;

            RequestPostShareParams requestPostShareParams = (RequestPostShareParams)requestPostShareParamsObject;

            var shouldPromptUserToEditMessage = true;

            string message = requestPostShareParams.Message;

            if (shouldPromptUserToEditMessage)
            {
                var localisation = SingletonManager.Get<Belviro.Localisation.LocalisationBehaviour>();

                string promptTitle = localisation.GetText("FrontEnd_ClueMatcher_ShareQuestion_TwitterDialogTitle");
                string promptMessage = localisation.GetText("FrontEnd_ClueMatcher_ShareQuestion_TwitterDialogMessage");
                string promptHint = message;
                string positiveButton = localisation.GetText("FrontEnd_General_Ok");
                string negativeButton = localisation.GetText("FrontEnd_General_Cancel");

                // Seeds the text with the original message and resets the flags before showing the
                // prompt, so the values read after the wait are the ones the handlers wrote for
                // this prompt.
                m_promptTextEntered = message;
                m_waitingForPrompt = true;
                m_tweetSheetSucceeded = null;

                bool useNativeDialog = true;
                if (useNativeDialog)
                {
                    EtceteraAndroid.showAlertPrompt(promptTitle, promptMessage, promptHint, message, positiveButton, negativeButton);
                }
                else
                {
                    m_waitingForPrompt = false;
                }

                // Polls once per frame. The prompt's finish or cancel handler, or
                // tweetSheetCompletedEvent, clears the flag.
                while (m_waitingForPrompt)
                {
                    yield return null;
                }

                if (useNativeDialog)
                {
                    // Covers both a cancel, which sets null, and a confirmed empty text.
                    if (string.IsNullOrEmpty(m_promptTextEntered))
                    {
                        if (requestPostShareParams.Callback != null)
                        {
                            requestPostShareParams.Callback(false);
                        }

                        yield break;
                    }
                    else
                    {
                        message = m_promptTextEntered;
                    }
                }
                else
                {
                    if (m_tweetSheetSucceeded == null)
                    {
                        m_tweetSheetSucceeded = false;
                    }

                    if (requestPostShareParams.Callback != null)
                    {
                        requestPostShareParams.Callback(m_tweetSheetSucceeded.Value);
                    }

                    yield break;
                }
            }

            if (requestPostShareParams.To != null) //Send as Direct Message
            {

                // The direct message request sends only user_id and text, so a photo URL is
                // appended to the text. For example, message "Hi" with URL "u" sends "Hi u".
                if (!string.IsNullOrEmpty(requestPostShareParams.PhotoUrl))
                {
                    message = message + " " + requestPostShareParams.PhotoUrl;
                }

                // sent starts true and is ANDed with each request result, so a single failed
                // message makes the callback report false. With no non-empty ids, nothing is sent
                // and it reports true. Messages go out one after another through the request
                // queue.
                bool sent = true;
                foreach (var userId in requestPostShareParams.To)
                {
                    if (string.IsNullOrEmpty(userId))
                    {
                        continue;
                    }

                    RequestCallParams requestParams = new RequestCallParams()
                    {
                        RequestUrl = "/1.1/direct_messages/new.json",
                        MethodType = "post",
                        Parameters = new Dictionary<string, string>()
                        {
                            { "user_id", userId},
                            { "text", message}
                        }
                    };

                    yield return StartCoroutine("AddAndWaitForRequestCoroutine", requestParams);
                    sent &= requestParams.RequestResult;
                }

                if (requestPostShareParams.Callback != null)
                {
                    requestPostShareParams.Callback(sent);
                }
            }
            else if (string.IsNullOrEmpty(requestPostShareParams.LocalImageDataPath))
            {

                // Path for status updates with no local image. The callback reports true right
                // after postStatusUpdate is called, without waiting for any plugin result.
                if (!string.IsNullOrEmpty(requestPostShareParams.PhotoUrl))
                {
                    message = message + " " + requestPostShareParams.PhotoUrl;
                }

                TwitterAndroid.postStatusUpdate(message);

                if (requestPostShareParams.Callback != null)
                {
                    requestPostShareParams.Callback(true);
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(requestPostShareParams.LocalImageDataPath))
                {
                    // Reads the image file and posts it with the text. On this path the photo URL
                    // is not appended, and the callback again reports true without waiting for a
                    // result.
                    byte[] imageData = Belviro.FileExtensions.ReadAllBytes(requestPostShareParams.LocalImageDataPath);

                    TwitterAndroid.postStatusUpdate(message, imageData);

                    if (requestPostShareParams.Callback != null)
                    {
                        requestPostShareParams.Callback(true);
                    }
                }
            }
        }

        /// <summary>
        /// Treats as friends the users who both follow the player and are followed by the player.
        /// For example, followers [A, B, C] and following [B, C, D] give friends [B, C]. Each
        /// friend gets an entry in m_profileInfo with an empty name, or an existing entry has
        /// IsPlayer cleared. Names and pictures are not fetched here.
        /// </summary>
        IEnumerator GetFriendsCoroutine()
        {
            yield return null;

            if (string.IsNullOrEmpty(m_userId))
            {
                Logging.LogError("P31Twitter: GetFriendsCoroutine: No userId");
                yield break;
            }

            // Requires the player's entry that VerifyCredentialsCoroutine creates.
            if (!m_profileInfo.ContainsKey(m_userId))
            {
                Logging.LogError("P31Twitter: GetFriendsCoroutine: No userInfo for " + m_userId);
                yield break;
            }

            Logging.Log("P31Twitter: GetFriendsCoroutine: Getting friends for " + m_userId);

            /*	RULES
             * 	GET followers
             * 	
             * 	GET friends
             * 	
             * 	FOR follower in followers:
             * 		IF followers in friends
             */
            List<string> listOfFollowers = new List<string>();

            // If a paged fetch fails partway, its list keeps the ids gathered so far, so the
            // intersection below may be based on partial lists.
            RequestPagedUserIdsParams requestFollowersParams = new RequestPagedUserIdsParams()
            {
                RequestUrl = "/1.1/followers/ids.json",
                ListToReturn = listOfFollowers
            };

            yield return StartCoroutine("GetPagedListOfUserIds", requestFollowersParams);
            yield return null;


            List<string> listOfFollowing = new List<string>();

            requestFollowersParams = new RequestPagedUserIdsParams()
            {
                RequestUrl = "/1.1/friends/ids.json",
                ListToReturn = listOfFollowing
            };

            yield return StartCoroutine("GetPagedListOfUserIds", requestFollowersParams);
            yield return null;

            List<string> listOfUserIdsToUseAsFriends = new List<string>();
            foreach (string followerId in listOfFollowers)
            {
                if (string.IsNullOrEmpty(followerId))
                {
                    continue;
                }

                if (listOfFollowing.Contains(followerId))
                {
                    listOfUserIdsToUseAsFriends.Add(followerId);
                }
            }

            Logging.Log("P31Twitter: GetFriendsCoroutine: friend count = " + listOfUserIdsToUseAsFriends.Count);

            // With no mutual follows, FireOnProfilesUpdated is not fired.
            if (listOfUserIdsToUseAsFriends.Count == 0)
            {
                Logging.Log("P31Twitter: GetFriendsCoroutine: listOfUserIdsToUseAsFriends.Count == 0");
                yield break;
            }

            foreach (var friendId in listOfUserIdsToUseAsFriends)
            {
                if (string.IsNullOrEmpty(friendId))
                {
                    Logging.LogError("P31Twitter: GetFriendsCoroutine: (null) friend id while iterating friends");
                    continue;
                }

                // Skips the player's own id so the player's entry is never marked as a non-player.
                if (string.CompareOrdinal(friendId, m_userId) == 0)
                {
                    Logging.LogError("P31Twitter: GetFriendsCoroutine: friend id is same as user id while iterating friends " + m_userId);
                    continue;
                }

                if (!m_profileInfo.ContainsKey(friendId))
                {
                    // add new frined
                    var newUserprofile = new UserInfo()
                    {
                        Id = friendId,
                        Name = string.Empty,
                        SocialProviderType = SocialProviderType.Twitter,
                    };

                    m_profileInfo.Add(friendId, newUserprofile);
                }
                else
                {
                    // make sure existing frined is not marked as a player
                    var existingUserprofile = m_profileInfo[friendId];
                    existingUserprofile.Id = friendId;
                    existingUserprofile.IsPlayer = false;
                }
            }

            // Fires once, after all friend entries are in place.
            FireOnProfilesUpdated();
            yield return null;
        }

        /// <summary>
        /// Walks Twitter's cursored id lists. The first page uses cursor -1, and the loop stops
        /// when next_cursor_str is "0". The walk ends early on any failed request, non-JsonObject
        /// payload, errors key or parse failure, and keeps the ids already appended. Ids are
        /// requested as strings through stringify_ids, and both ids and ids_str are appended when
        /// present. Results go into the caller's ListToReturn, which is created if it is null.
        /// </summary>
        IEnumerator GetPagedListOfUserIds(object requestPagedUserIdsParams)
        {
            var requestPagedUserIds = (RequestPagedUserIdsParams)requestPagedUserIdsParams;

            if (requestPagedUserIds.ListToReturn == null)
            {
                requestPagedUserIds.ListToReturn = new List<string>();
            }

            yield return null;

            string cursor = "-1";
            do
            {
                Logging.Log("P31Twitter: GetPagedListOfUserIds: getting page = " + cursor);

                RequestCallParams requestParams = new RequestCallParams()
                {
                    RequestUrl = requestPagedUserIds.RequestUrl,
                    MethodType = "get",
                    Parameters = new Dictionary<string, string>()
                    {
                        { "user_id", m_userId},
                        { "count", "4000" },
                        { "cursor", cursor},
                        { "stringify_ids", "true"},
                    }
                };

                // Each page waits for its own queued request, so pages are fetched strictly in
                // order.
                yield return StartCoroutine("AddAndWaitForRequestCoroutine", requestParams);

                if (!requestParams.RequestResult)
                {
                    break;
                }

                JsonObject resultObject = requestParams.RequestResultObject as JsonObject;
                if (resultObject == null)
                {
                    Logging.LogError("P31Twitter: GetPagedListOfUserIds: RequestResultObject is not a Prime31.JsonObject (page = " + cursor + ")");
                    break;
                }
                else
                {
                    string resultString = resultObject.ToString();
                    Logging.Log("P31Twitter: GetPagedListOfUserIds: RequestResultObject = " + resultString);

                    if (resultObject.ContainsKey("errors"))
                    {
                        Logging.LogError("P31Twitter: GetPagedListOfUserIds: RequestResultObject has errors: " + resultString + " (page = " + cursor + ")");
                        break;
                    }

                    TwitterUserIdListObject twitterUserIdListObject = JSONSerialiserAlternative.Parse<TwitterUserIdListObject>(resultString);

                    if (twitterUserIdListObject == null)
                    {
                        Logging.LogError("P31Twitter: GetPagedListOfUserIds: RequestResultObject failed to deserialise as a 'TwitterUserIdListObject'  (page = " + cursor + ")");
                        break;
                    }

                    if (twitterUserIdListObject.ids != null && twitterUserIdListObject.ids.Count > 0)
                    {
                        requestPagedUserIds.ListToReturn.AddRange(twitterUserIdListObject.ids);
                    }

                    if (twitterUserIdListObject.ids_str != null && twitterUserIdListObject.ids_str.Count > 0)
                    {
                        requestPagedUserIds.ListToReturn.AddRange(twitterUserIdListObject.ids_str);
                    }

                    // The next request uses the cursor the server returned for the following page.
                    cursor = twitterUserIdListObject.next_cursor_str;
                }

            } while (cursor != "0");

            yield return null;
        }

        /// <summary>
        /// Queues a request and, when started with yield return, holds its caller until
        /// PerformRequestsCoroutine removes the request from m_requests. That happens only after
        /// RequestResult and RequestResultObject have been written, so callers then read the
        /// outcome from the same object they queued.
        /// </summary>
        IEnumerator AddAndWaitForRequestCoroutine(object requestParamsObject)
        {
            RequestCallParams requestParams = (RequestCallParams)requestParamsObject;

            yield return null; //push the request to the next frame

            lock (m_lock)
            {
                m_requests.Add(requestParams);
            }

            bool shouldKeepWaiting = true;
            // The request leaves the list only on completion, so Contains turning false is the
            // finish signal.
            while (shouldKeepWaiting)
            {
                yield return null; //wait until next frame before checking again

                lock (m_lock)
                {
                    shouldKeepWaiting = m_requests.Contains(requestParams);
                }
            }

            yield return null;
        }

        /// <summary>
        /// Request pump that keeps at most one plugin request in flight. This is needed because
        /// requestDidFinishEvent and requestDidFailEvent write shared fields that carry no request
        /// identity. Requests run in the order they were queued.
        /// </summary>
        IEnumerator PerformRequestsCoroutine()
        {
            yield return null; //make sure this coroutine get's its own frame

            while (m_shouldRun)
            {
                yield return null; //wait until next frame before checking again

                bool hasRequests = false;

                lock (m_lock)
                {
                    // Only the count is checked under the lock; the head is read separately below.
                    hasRequests = m_requests.Count > 0;
                }

                if (!hasRequests)
                {
                    continue;
                }


                RequestCallParams nextRequest = null;

                lock (m_lock)
                {
                    // Reads the head without removing it, so its waiting coroutine keeps waiting
                    // until the result is stored.
                    nextRequest = m_requests[0];
                }

                // Cleared before sending, so a result left from an earlier request cannot be taken
                // for this one.
                m_lastResult = null;
                m_lastResultObject = null;

                Logging.Log("P31Twitter: PerformRequestsCoroutine: " + nextRequest.MethodType + " to " + nextRequest.RequestUrl);

                TwitterAndroid.performRequest(nextRequest.MethodType, nextRequest.RequestUrl, nextRequest.Parameters);

                // Waits as many frames as the plugin needs; one of the two request events ends the
                // wait.
                while (!m_lastResult.HasValue)
                {
                    yield return null; //wait until next frame before checking again
                }

                Logging.Log("P31Twitter: PerformRequestsCoroutine: request complete : result = " + m_lastResult.Value.ToString());

                if (m_lastResult.Value)
                {
                    nextRequest.RequestResult = true;
                    nextRequest.RequestResultObject = m_lastResultObject;
                }
                else
                {
                    // On failure, RequestResultObject is left untouched, and callers check
                    // RequestResult before reading it.
                    nextRequest.RequestResult = false;
                }

                // Removal comes after the result fields are set. In the other order, the waiter
                // could resume and read results that were not yet written.
                lock(m_lock)
                {
                    m_requests.Remove(nextRequest);
                }

                nextRequest = null;
                // Reset again so the next iteration starts with no leftover result.
                m_lastResult = null;
                m_lastResultObject = null;
            }

            yield return null;
        }
    }
}
