/*
 * Keeps a Google+ player's profile and friend list in the inherited m_profileInfo dictionary and
 * fetches profile data and pictures over HTTP with Unity's WWW inside coroutines. RefreshInfo
 * starts RefreshInfoCoroutine, which first runs GetProfilePicCoroutine to make sure the player's
 * own UserInfo exists and then GetFriendsCoroutine, which pages through the visible-people API and
 * merges each page into m_profileInfo while caching each friend's image URL. The Generate… helpers
 * build request URLs and the Decode… helpers parse JSON responses, both switching on a GoogleAPI
 * value. The paging token is instance state shared between request building and decoding.
 * GetContactProfilePicViaCachedURL downloads a picture from a cached URL, or resolves one through
 * a Picasa lookup when settings permit.
 */
using Belviro.Core;
using CoreBehaviour.SharedDllSourceCode.CoreBehaviour;

using System;
using System.Collections;
using Belviro.Social.Common;
using Belviro.Social.GooglePlay.GooglePlusPeopleMe;
using Belviro.Social.GooglePlay.GooglePlusGetList;
using System.Collections.Generic;
using System.Text;
using Belviro.Social.GooglePlay.UsingWebPicasaService;
using UnityEngine;

namespace Belviro.Social.GooglePlay
{
  /// <summary>
  /// Relies on its base classes for m_profileInfo, IsInitialised, StartCoroutine and the
  /// FireOnUserInfoUpdated and FireOnProfilesUpdated events used below.
  /// </summary>
  public class GoogleGooglePlayProvider : GooglePlayProviderBase
  {
    /// <summary>
    /// Serialised as a JSON array by the share helpers, one entry per user, holding the id and
    /// display name copied from a UserInfo or from the player's own UserId and Username.
    /// </summary>
    public class Recipient
    {
      public string m_GooglePlusID;
      public string m_DisplayName;
    }


    #region SocialProviderBase
    private string m_username = string.Empty;
    private string m_userId = string.Empty;

    private string m_UserEmail = string.Empty;
    /// <summary>
    /// Next-page token from the last decoded friends page, where empty means no further page. It is
    /// written by DecodeFriendsMetaFromResultViaAPI, read by GenerateFriendsListRequestViaAPI, and
    /// reset at the start of each GetFriendsCoroutine run.
    /// </summary>
    private string m_CurrentPagingToken = string.Empty;
    private string m_PlusLoginAuthToken = string.Empty;
    /// <summary>
    /// Appended as access_token to every Google+ request URL, and replaced by [hidden] when
    /// GenerateFriendsListRequestViaAPI logs a request.
    /// </summary>
    private string m_AccessCodeForPlusLogin = string.Empty;

    /// <summary>
    /// Maps a user id to the image URL reported for that person by the friends list. It is filled
    /// page by page in DecodeFriendsMetaFromResultViaAPI, read by GetContactProfilePicViaCachedURL,
    /// and emptied only by Logout.
    /// </summary>
    private Dictionary<string, string> m_CachedContactProfilePicURLs = new Dictionary<string, string>();

    /// <summary>
    /// Used as the prefix of every line written through GooglePlusLog.
    /// </summary>
    protected override string ProviderName
    {
      get { return "Google+"; }
    }

    public override bool IsLoggedIn
    {
      get { return false; }
    }

    public override string UserId
    {
      get { return m_userId; }
    }

    public override string Username
    {
      get { return m_username; }
    }

    /// <summary>
    /// Both overloads log in blue. The two-argument form adds the calling method, giving lines such
    /// as "Google+.GetFriendsCoroutine() No userId".
    /// </summary>
    void GooglePlusLog(string str)
    {
      DebugUtils.Log_InColor(DebugUtils.LogColor.blue, ProviderName + ". " + str);
    }

    void GooglePlusLog(string caller, string str)
    {
      DebugUtils.Log_InColor(DebugUtils.LogColor.blue, ProviderName + "." + caller + "() " + str);
    }

    public override void Initialise(CoreBehaviour.SharedDllSourceCode.CoreBehaviour.SingletonBehaviour.WaitingFor waitingFor)
    {
      base.Initialise(waitingFor);

      bool dd = false;
      if ((SingletonManager.Get<ApplicationSettingsBehaviour>().ApplicationSettings.friendlyProfileName != ProfileFriendlyName.DEV) && UnityEngine.Debug.isDebugBuild)
        dd = true;

      IsInitialised = true;
    }

    public override void Login(SocialProviderDelegate callback)
    {
      GooglePlusLog("Login");
    }
    public override void Logout()
    {
      GooglePlusLog("Logout");
      // Forgets all known profiles and cached picture URLs, so the next refresh rebuilds both from
      // scratch.
      m_profileInfo.Clear();
      m_CachedContactProfilePicURLs.Clear();
    }

    void OnLoggedIn(bool successfulLogin)
    {
      GooglePlusLog("OnLoggedIn", "success=" + successfulLogin);
    }

    void CaptureOAuthTokens()
    {
      GooglePlusLog("CaptureOAuthTokens", "Retrieving AuthTokens...");
    }
    #endregion

    #region SocialProviderInterface

    public override bool RefreshInfo(SocialProviderDelegate callback)
    {
      // The coroutine is only started here, and the callback runs with true at once, before any
      // profile or friend data has arrived. Completion is signalled later by FireOnProfilesUpdated
      // from GetFriendsCoroutine, and only when a page was received.
      StartCoroutine(RefreshInfoCoroutine());
      if (callback != null)
        callback(true);
      return true;
    }

    private IEnumerator RefreshInfoCoroutine()
    {
      // Without a player id there is nothing to request, so the whole refresh is skipped.
      if (string.IsNullOrEmpty(m_userId))
      {
        GooglePlusLog("RefreshPlayerInfoCoroutine", "No userid");
        yield break;
      }

      // Get Profile pic for player
      var requestProfilePicParams = new RequestProfilePicParams {
        UserId = m_userId,
        Callback = (userInfo, result) => {
          if (result) {
            GooglePlusLog("RefreshInfoCoroutine", "ProfilePic downloaded!");
          }
        }
      };

      GooglePlusLog("RefreshInfoCoroutine", "Getting ProfilePic for " + m_userId);

      // Waiting on this step puts the player's UserInfo into m_profileInfo before
      // GetFriendsCoroutine runs, which exits early when that entry is missing. The coroutine is
      // started by name, which lets only a single object argument through.
      yield return StartCoroutine("GetProfilePicCoroutine", requestProfilePicParams);

      // Get Friends of the player
      GooglePlusLog("RefreshInfoCoroutine", "Getting friends for " + m_userId);

      yield return StartCoroutine(GetFriendsCoroutine());
    }

    public override bool PostShare(string message, string photoUrl, string localImageDataPath, OnSharePostedHandler callback)
    {
      // Forwards with a null recipient list, so the recipients are logged as empty.
      return PostShare(null, message, photoUrl, localImageDataPath, callback);
    }

    /// <summary>
    /// Builds a multi-line summary of the share, including recipients as JSON when ids are given,
    /// logs it, and reports success to the callback.
    /// </summary>
    public override bool PostShare(string[] userIds, string message, string photoUrl, string localImageDataPath, OnSharePostedHandler callback)
    {
      string msg = "PostShare \n";

      msg += "Message: [" + (!string.IsNullOrEmpty(message) ? message : "empty") + "]\n";
      msg += "photoUrl: [" + (!string.IsNullOrEmpty(photoUrl) ? photoUrl : "empty") + "]\n";
      msg += "localImageDataPath: [" + (!string.IsNullOrEmpty(localImageDataPath) ? localImageDataPath : "empty") + "]\n";

      string workingString = string.Empty;
      if ((userIds != null) && (userIds.Length > 0))
      {
        workingString = GetRecipients_AsJSON(userIds);
      }

      msg += "userIds: [" + (!string.IsNullOrEmpty(workingString) ? workingString : "empty") + "]\n";

      DebugUtils.Log_InOrange(msg);

      bool lPhotoUrlIsEmpty = string.IsNullOrEmpty(localImageDataPath);

      if (lPhotoUrlIsEmpty)
      {
      }

      if (callback != null)
        callback(true);
      return true;
    }

    #endregion

    #region Helper Functions

    /// <summary>
    /// Walks the ids in the given order, skipping any id not in m_profileInfo, and adds at most
    /// GooglePlus_SharePostRecipientCount recipients. A duplicate id is added once for each time it
    /// appears. If the settings are missing it returns an empty string; otherwise it returns a JSON
    /// array, which may be empty.
    /// </summary>
    public string GetRecipients_AsJSON(string[] onlyTheseUserIDs)
    {
      int recipientCount = 0;
      List<Recipient> recipients = new List<Recipient>(); 
      UserInfo userInfo = null;
      
      ISocialSettingData settingData = SingletonManager.GetFromInterface<ISocialSettingData>();
      if(settingData == null) {
        Logging.LogError("GoogleGooglePlayProvider: settingData == null");
        return string.Empty;
      }
        
      foreach (var otherUserID in onlyTheseUserIDs)
      {
        // Example: with a limit of 2 and ids [a, x, b, c] where x is unknown, a and b are added.
        // At c the count is already 2, so the loop breaks. A limit of 0 or less adds nobody.
        if (recipientCount < settingData.GooglePlus_SharePostRecipientCount)
        {
          if (m_profileInfo.ContainsKey(otherUserID))
          {
            userInfo = m_profileInfo[otherUserID];

            Recipient mRecipient = new Recipient() { m_GooglePlusID = userInfo.Id, m_DisplayName = userInfo.Name };
            recipients.Add(mRecipient);

            recipientCount++;
          }
        } else {
          break;
        }
      }

      return JSONSerialiserAlternative.AsString<List<Recipient>>(recipients);
    }

    /// <summary>
    /// Produces the same JSON shape as the recipient list, holding only the player built from
    /// UserId and Username.
    /// </summary>
    public string GetSelf_AsJSON()
    {
      List<Recipient> recipients = new List<Recipient>();
      recipients.Add(new Recipient() { m_GooglePlusID = UserId, m_DisplayName = Username });

      return JSONSerialiserAlternative.AsString<List<Recipient>>(recipients);
    }

    public string GetRecipients_AsJSON()
    {
      int recipientCount = 0;
      List<Recipient> recipients = new List<Recipient>(); 
      foreach (var pair in m_profileInfo)
      {
        UserInfo info = pair.Value;
      }

      if (recipients.Count > 0)
      {
        return JSONSerialiserAlternative.AsString<List<Recipient>>(recipients);
      }

      return string.Empty;
    }


    /// <summary>
    /// Takes an object because it is started by name through StartCoroutine, which passes one
    /// untyped argument. It looks up or creates the user's UserInfo, then reports success through
    /// the request callback and FireOnUserInfoUpdated. An empty user id ends it with neither the
    /// callback nor the event.
    /// </summary>
    private IEnumerator GetProfilePicCoroutine(object requestProfilePicParamsObject)
    {
      RequestProfilePicParams requestProfilePicParams = (RequestProfilePicParams)requestProfilePicParamsObject;

      if (string.IsNullOrEmpty(requestProfilePicParams.UserId))
      {
        GooglePlusLog("GetProfilePicCoroutine", "No userId");
        yield break;
      }

      // Get existing user (or create them if they don't exist
      GooglePlusLog("GetProfilePicCoroutine", "Getting userInfo");

      UserInfo userInfo = null;
      if (m_profileInfo.ContainsKey(requestProfilePicParams.UserId))
      {
        GooglePlusLog("GetProfilePicCoroutine", "Already know about this user, updating.");
        userInfo = m_profileInfo[requestProfilePicParams.UserId];
      } else {
        // IsPlayer is decided only when the entry is created here, by comparing the requested id
        // with m_userId. Entries that already exist keep their flag.
        bool isPlayer = string.Compare(requestProfilePicParams.UserId, m_userId) == 0;
        userInfo = new UserInfo() { Id = requestProfilePicParams.UserId, IsPlayer = isPlayer, SocialProviderType = SocialProviderType.GooglePlay };
        GooglePlusLog("GetProfilePicCoroutine", "Creating new user.");
        // Creating the player's entry here is what lets GetFriendsCoroutine continue, because it
        // exits when the player has no entry.
        m_profileInfo.Add( requestProfilePicParams.UserId, userInfo);
      }

      GooglePlusLog("GetProfilePicCoroutine", "Getting ProfilePic for User:" + requestProfilePicParams.UserId + "(" + userInfo.Name + ")" + userInfo.Id + "(" + userInfo.Name + ")");
      if (requestProfilePicParams.Callback != null)
      {
        requestProfilePicParams.Callback(userInfo, true);
      }

      FireOnUserInfoUpdated(userInfo, true);
    }

    private IEnumerator GetFriendsCoroutine()
    {
      if (string.IsNullOrEmpty(m_userId))
      {
        GooglePlusLog("GetFriendsCoroutine", "No userId");
        yield break;
      }

      // Get existing user (or create them if they don't exist
      if (! m_profileInfo.ContainsKey(m_userId))
      {
        GooglePlusLog("GetFriendsCoroutine", "No userInfo for " + m_userId);
        yield break;
      }

      GoogleAPI googleAPI = GoogleAPI.plus_v1_people_me_people_visible;
      bool profilesWereUpdated = false;
      
      // Cleared so the first request carries no pageToken and starts from the first page.
      m_CurrentPagingToken = string.Empty;
      int pageCount = 0;

      ISocialSettingData settingData = SingletonManager.GetFromInterface<ISocialSettingData>();
      if(settingData == null) {
        Logging.LogError("GoogleGooglePlayProvider: settingData == null");
        yield break;
      }      

      // Each pass requests one page with the current token and decodes it, which updates the
      // token. The loop stops when no next token remains or the page limit is passed. A request
      // error ends the coroutine without calling FireOnProfilesUpdated, even if earlier pages were
      // already merged.
      while (true)
      {
        string getRequest = GenerateFriendsListRequestViaAPI(googleAPI, true);
        string resultText = string.Empty;

        using (WWW googleAPIrequest = new WWW(getRequest))
        {
          yield return googleAPIrequest;

          if (googleAPIrequest.error != null)
          {
            GooglePlusLog("GetFriendsCoroutine", "Request encountered an error... [" + googleAPIrequest.error.ToString() + "]");
            googleAPIrequest.Dispose();
            yield break;
          }

          GooglePlusLog("GetFriendsCoroutine", "Received: " + googleAPIrequest.text);
          resultText = googleAPIrequest.text;
        }

        GooglePlusLog("GetFriendsCoroutine", ((!string.IsNullOrEmpty(resultText)) ? "Decoding" : "Failed to receive a valid response"));
        if (!string.IsNullOrEmpty(resultText))
        {
          DecodeFriendsMetaFromResultViaAPI(resultText, googleAPI);
          // Set on any non-empty response, whether or not decoding added anyone.
          profilesWereUpdated = true;
        }

        pageCount++;

        // Exit if cacheID is not changed
        if (string.IsNullOrEmpty(m_CurrentPagingToken))
          break;

        // pageCount is increased before this check, so up to limit plus one pages are fetched.
        // Example: with GooglePlus_PageLimit 3 the loop continues after page 3 (3 > 3 is false)
        // and stops after page 4 (4 > 3). A limit of 0 still allows one page.
        if (pageCount > settingData.GooglePlus_PageLimit)
          break;
      }

      // Logs every cached URL, one per line. This includes URLs from earlier refreshes, because
      // the cache is cleared only on Logout.
      StringBuilder results = new StringBuilder();
      results.Append("Cached Google+ image URLs follow:\n");
      foreach (KeyValuePair<string, string> pair in m_CachedContactProfilePicURLs)
      {
        results.Append(pair.Value + "\n");
      }
      GooglePlusLog("GetFriendsCoroutine", results.ToString());

      if( profilesWereUpdated) {
        FireOnProfilesUpdated();
      }
    }

    /// <summary>
    /// Returns false without calling the callback when the id is empty or not in m_profileInfo.
    /// Otherwise it starts GetProfilePicCoroutine by name and returns true before the callback has
    /// run.
    /// </summary>
    public override bool GetProfilePicFor(string userId, PictureDownloadedDelegate callback)
    {
      if (string.IsNullOrEmpty(userId))
      {
        GooglePlusLog("GetProfilePicFor", "userId is NULL");
        return false;
      }
      
      if (! m_profileInfo.ContainsKey(userId)) {
        GooglePlusLog("GetProfilePicFor", "unknown id: [" + userId + "]");
        return false;
      }

      RequestProfilePicParams requestParams = new RequestProfilePicParams { Callback = callback, UserId = userId };
      StartCoroutine("GetProfilePicCoroutine", requestParams);
      return true;
    }

    /// <summary>
    /// Builds a single-profile request URL for the given API, and API values with no case give an
    /// empty string. All three Google+ cases return the people/me URL with the access token and
    /// ignore userId.
    /// </summary>
    private string GenerateProfilePicRequestViaAPI(GoogleAPI googleAPI, string userId)
    {
      string request = string.Empty;
      switch (googleAPI)
      {
        case GoogleAPI.webpicasa:
          request = "http://picasaweb.google.com/data/entry/api/user/"; //default profile photos
          request += userId;
          request += "&alt=json";
          break;

        case GoogleAPI.plus_v1_people_me:
        case GoogleAPI.plus_v1_people_me_people_connected:
        case GoogleAPI.plus_v1_people_me_people_visible:
          {
            // https://www.googleapis.com/plus/v1/people/me?access_token=code
            request += "https://www.googleapis.com/plus/v1/people/me";
            request += "?access_token=" + m_AccessCodeForPlusLogin;
          }
          break;

        case GoogleAPI.m8_feeds_photos:
          // https://www.google.com/m8/feeds/photos/media/default/[contactId]?access_token=[access_token]
          request += "https://www.google.com/m8/feeds/photos/media/default/";
          request += userId;
          request += "&alt=json";
          break;
      }

      return request;
    }

    /// <summary>
    /// Parses a profile response into an image URL for the given API. The connected, visible and
    /// contacts-photo cases set nothing, so they return an empty string, as do the early exits when
    /// the Picasa parse or its entry is null.
    /// </summary>
    private string DecodeProfilePicURLFromResultViaAPI(string requestResultAsText, GoogleAPI googleAPI)
    {
      string profilePicUrl = string.Empty;

      switch (googleAPI)
      {
        case GoogleAPI.webpicasa:
          {
            // SUGAR HACK: Insert breaks into file to fix bad formatting from servers
            requestResultAsText = requestResultAsText.Replace("$", string.Empty);
            // Every '$' is removed from the text that is parsed. The copy with line breaks around
            // braces is used only for the log.
            string dataDump = requestResultAsText;
            dataDump = dataDump.Replace("{", "\n{");
            dataDump = dataDump.Replace("}", "}\n");
            GooglePlusLog("DecodeProfilePicURLFromResultViaAPI", "DECODE[" + dataDump + "]");

            Belviro.Social.GooglePlay.UsingWebPicasaService.RootObject decodedResult = JSONSerialiserAlternative.Parse<Belviro.Social.GooglePlay.UsingWebPicasaService.RootObject>(requestResultAsText);

            if (null == decodedResult)
            {
              GooglePlusLog("DecodeProfilePicURLFromResultViaAPI", "decodedResult NULL");
              return string.Empty;
            }

            if (null == decodedResult.entry)
            {
              GooglePlusLog("DecodeProfilePicURLFromResultViaAPI", "decodedResult.entry NULL");
              return string.Empty;
            }

            decodedResult.entry.LogImportantFieldsToConsole();

            // The Picasa case takes its URL from the thumbnail field of the entry.
            profilePicUrl = decodedResult.entry.gphotothumbnail.t;
          }
          break;

        case GoogleAPI.plus_v1_people_me:
          {
            Belviro.Social.GooglePlay.GooglePlusPeopleMe.RootObject decodedResult = JSONSerialiserAlternative.Parse<Belviro.Social.GooglePlay.GooglePlusPeopleMe.RootObject>(requestResultAsText);
            // The people/me case reads the image URL straight from the parsed root object.
            profilePicUrl = decodedResult.image.url;
          }
          break;
        case GoogleAPI.plus_v1_people_me_people_connected:
          {
          }
          break;
        case GoogleAPI.plus_v1_people_me_people_visible:
          {
          }
          break;

        case GoogleAPI.m8_feeds_photos:
          {
            // SUGAR HACK: Insert breaks into file to fix bad formatting from servers
            GooglePlusLog("DecodeProfilePicURLFromResultViaAPI", "DECODE[" + requestResultAsText + "]");
            requestResultAsText = requestResultAsText.Replace("$", string.Empty);
            string dataDump = requestResultAsText;
            dataDump = dataDump.Replace("{", "\n{");
            dataDump = dataDump.Replace("}", "}\n");
            GooglePlusLog("DecodeProfilePicURLFromResultViaAPI", "DECODE[" + dataDump + "]");
          }
          break;
      }

      return profilePicUrl;
    }

    /// <summary>
    /// Builds the list request URL for the given API, and returns an empty string when the settings
    /// are missing or the API has no URL here. The people/me and connected cases carry only the
    /// access token.
    /// </summary>
    private string GenerateFriendsListRequestViaAPI(GoogleAPI googleAPI, bool paged) 
    {
      GooglePlusLog("GenerateFriendsListRequestViaAPI", "USING API: " + googleAPI.ToString());

      ISocialSettingData settingData = SingletonManager.GetFromInterface<ISocialSettingData>();
      if(settingData == null) {
        Logging.LogError("GoogleGooglePlayProvider: settingData == null");
        return string.Empty;
      }

      string request = string.Empty;
      switch (googleAPI)
      {
        case GoogleAPI.webpicasa:
          {
            // Not going to be implemented
          }
          break;
        case GoogleAPI.plus_v1_people_me:
          {
            // Used to retrieve the User ID
            // https://www.googleapis.com/plus/v1/people/me
            request += "https://www.googleapis.com/plus/v1/people/me";
            request += "?access_token=" + m_AccessCodeForPlusLogin;
          }
          break;
        case GoogleAPI.plus_v1_people_me_people_connected:
          {
            // https://www.googleapis.com/plus/v1/people/me/people/connected
            // Friends who have enabled their 'full sharing' permission
            request += "https://www.googleapis.com/plus/v1/people/me/people/connected";
            request += "?access_token=" + m_AccessCodeForPlusLogin;
          }
          break;
        case GoogleAPI.plus_v1_people_me_people_visible:
          {
            // https://www.googleapis.com/plus/v1/people/me/people/visible?1.&fields=nextPageToken,totalItems,items(id,displayName,url,image)//&access_token=[access_token]
            // Friends who have NOT enabled full sharing and may have only 'shared everything', 'shared with me' and 'public'
            request += "https://www.googleapis.com/plus/v1/people/me/people/visible";
            request += "?access_token=" + m_AccessCodeForPlusLogin;
            // The fields filter limits each returned person to id, displayName, url and image,
            // plus the paging fields, which is what DecodeFriendsMetaFromResultViaAPI reads.
            request += "&fields=nextPageToken,totalItems,items(id,displayName,url,image)";

            if (paged)
            {
              // Example: with paging size 50, a held token T and sort value best, the URL ends
              // with &maxResults=50&pageToken=T&orderBy=best. With paged false, only orderBy can
              // follow the fields filter.
              request += "&maxResults=" + settingData.GooglePlus_PagingSize;
              // The token is empty on the first page, so no pageToken is sent then.
              if (m_CurrentPagingToken != string.Empty)
              {
                request += "&pageToken=" + m_CurrentPagingToken;
              }
            }

            var sortingAlgo = settingData.GooglePlus_SortingAlgorithm;//  "alphabetical" | "best"	Sort the list of relevant people by this criteria.
            if (!string.IsNullOrEmpty(sortingAlgo))
            {
              request += "&orderBy=" + sortingAlgo;
            }
          }
          break;

        case GoogleAPI.m8_feeds_photos:
          {
            // https://www.google.com/m8/feeds/contacts/me/full
            request += "https://www.google.com/m8/feeds/contacts/me/full";
            request += "&alt=json";
          }
          break;
      }

      // Only the logged copy has the token hidden, and the returned request keeps it. The empty
      // check matters because string.Replace throws when asked to search for an empty or null
      // string.
      string requestForLog = string.IsNullOrEmpty(m_AccessCodeForPlusLogin) ? request : request.Replace(m_AccessCodeForPlusLogin, "[hidden]");
      GooglePlusLog("GenerateFriendsListRequestViaAPI", "REQUEST: " + requestForLog);

      return request;
    }

    /// <summary>
    /// Decodes only the connected and visible people lists and ignores the other API values. For a
    /// parsed page it sets m_CurrentPagingToken from nextPageToken, or to empty when there is none,
    /// then adds or updates each person in m_profileInfo and stores their image URL in the URL
    /// cache.
    /// </summary>
    private void DecodeFriendsMetaFromResultViaAPI(string requestResultsAsText, GoogleAPI googleAPI)
    {
      GooglePlusLog("DecodeFriendsMetaFromResultViaAPI", "USING API: " + googleAPI.ToString());

      switch (googleAPI)
      {
        case GoogleAPI.s2_photos_profile_me:
          break;

        case GoogleAPI.m8_feeds_photos:
          break;

        case GoogleAPI.plus_v1_people_me_people_connected: // Fully sharing
        case GoogleAPI.plus_v1_people_me_people_visible:   // Less sharing
          {
            var decodedResult = JSONSerialiserAlternative.Parse<Belviro.Social.GooglePlay.GooglePlusGetList.RootObject>(requestResultsAsText);

            // A null result or null item list returns before the token is touched, so
            // m_CurrentPagingToken keeps its previous value.
            if (null == decodedResult)
            {
              GooglePlusLog("DecodeFriendsMetaFromResultViaAPI", "decodedResult is NULL");
              return;
            }

            if (null == decodedResult.items)
            {
              GooglePlusLog("DecodeFriendsMetaFromResultViaAPI", "decodedResult.items is NULL");
              return;
            }

            if (decodedResult.nextPageToken != null)
            {
              m_CurrentPagingToken = decodedResult.nextPageToken;
            } else {
              m_CurrentPagingToken = string.Empty;
            }

            GooglePlusLog("DecodeFriendsMetaFromResultViaAPI", "Found " + decodedResult.items.Count + " friends...");

            foreach (Belviro.Social.GooglePlay.GooglePlusGetList.Person entry in decodedResult.items)
            {
              GooglePlusLog("DecodeFriendsMetaFromResultViaAPI", "Friend.id: " + entry.id);
              GooglePlusLog("DecodeFriendsMetaFromResultViaAPI", "Friend.displayName: " + entry.displayName);
              GooglePlusLog("DecodeFriendsMetaFromResultViaAPI", "Friend.image.url: " + entry.image.url);

              if(!m_profileInfo.ContainsKey(entry.id)) {
                var newUserInfo = new UserInfo() { Id = entry.id, Name = entry.displayName, SocialProviderType = SocialProviderType.GooglePlay };
                m_profileInfo.Add(entry.id, newUserInfo);
              } else {
                // An existing entry keeps its other fields, such as ProfilePic, but its Name is
                // overwritten and IsPlayer is cleared.
                UserInfo info = m_profileInfo[entry.id];
                info.Id = entry.id;
                info.Name = entry.displayName;
                info.IsPlayer = false;
              }

              // A repeated id, within one page or across pages, keeps only its latest URL.
              if (m_CachedContactProfilePicURLs.ContainsKey(entry.id))
              {
                m_CachedContactProfilePicURLs[entry.id] = entry.image.url;
              } else {
                m_CachedContactProfilePicURLs.Add(entry.id, entry.image.url);
              }
            }
          }
          break;
      }
    }

    /// <summary>
    /// Fetches a profile document for userId from the given API, decodes an image URL from it and
    /// downloads that image. An HTTP error ends the coroutine with no callback or event.
    /// </summary>
    private IEnumerator GetContactProfilePicFromAPI(GoogleAPI googleAPI, string userId)
    {
      string requestBody = GenerateProfilePicRequestViaAPI(googleAPI, userId);
      string requestResult = string.Empty;

      using (WWW request = new WWW(requestBody))
      {
        yield return request;

        if (request.error != null)
        {
          GooglePlusLog("GetContactProfilePicFromAPI", " Request encountered an error... [" + request.error.ToString() + "]");
          request.Dispose();
          yield break;
        }

        GooglePlusLog("GetContactProfilePicFromAPI", "Received: " + request.text);
        requestResult = request.text;
      }

      // Using PlusAPI
      string profilePicUrl = DecodeProfilePicURLFromResultViaAPI(requestResult, googleAPI);

      GooglePlusLog("GetContactProfilePicFromAPI", ((profilePicUrl != null) ? "Starting download..." : "No profile pic to download"));

      // An empty URL passes this null check and is then rejected by the empty-URL check in
      // DownloadProfileImageViaURL.
      if (profilePicUrl != null)
      {
        yield return StartCoroutine(DownloadProfileImageViaURL(profilePicUrl, userId));
      }
    }

    /// <summary>
    /// Uses the URL cached from the friends list when there is one. Otherwise, when
    /// GooglePlus_PermitWebPicasaFallback is set, it resolves a URL through the Picasa lookup. With
    /// neither, it ends without a result.
    /// </summary>
    private IEnumerator GetContactProfilePicViaCachedURL(string userId)
    {
      GooglePlusLog("GetContactProfilePic", "Getting:" + userId);
      
      ISocialSettingData settingData = SingletonManager.GetFromInterface<ISocialSettingData>();
      if(settingData == null) {
        Logging.LogError("GoogleGooglePlayProvider: settingData == null");
        yield break;
      }

      if (m_CachedContactProfilePicURLs.ContainsKey(userId))
      {
        // We have a pic url to use directly
        string url = m_CachedContactProfilePicURLs[userId];
        GooglePlusLog("GetContactProfilePic", "Have URL!:" + url);
        yield return StartCoroutine(DownloadProfileImageViaURL(url, userId));
      } else {
        GooglePlusLog("GetContactProfilePic", "No URL!:");
        if (settingData.GooglePlus_PermitWebPicasaFallback)
        {
          yield return StartCoroutine(GetContactProfilePicFromAPI(GoogleAPI.webpicasa, userId));
        }
      }
    }

    /// <summary>
    /// Downloads the image and stores the texture on the user's ProfilePic. An HTTP error is only
    /// logged, and a null texture starts the Picasa lookup when that is permitted.
    /// </summary>
    private IEnumerator DownloadProfileImageViaURL(string profilePicUrl, string userId)
    {
      GooglePlusLog("DownloadProfileImageViaURL", "User:" + userId);
      
      ISocialSettingData settingData = SingletonManager.GetFromInterface<ISocialSettingData>();
      if(settingData == null) {
        Logging.LogError("GoogleGooglePlayProvider: settingData == null");
        yield break;
      }

      if (string.IsNullOrEmpty(profilePicUrl))
      {
        Logging.LogError("GoogleGooglePlayProvider: profilePicUrl is empty");
        yield break;
      }

      using (WWW www = new WWW(profilePicUrl))
      {
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
          GooglePlusLog("DownloadProfileImageViaURL", "Failed to download user pic: [" + www.error + "]");
        } else {
          GooglePlusLog("DownloadProfileImageViaURL", "Successful download of texture");

          var tex = www.texture;
          GooglePlusLog("DownloadProfileImageViaURL", (tex != null) ? "Allocating texture data" : "Texture downloaded is NULL");
          
          if (tex == null)
          {
            if (settingData.GooglePlus_PermitWebPicasaFallback)
            {
              yield return StartCoroutine(GetContactProfilePicFromAPI(GoogleAPI.webpicasa, userId));
            }
          }
          else
          {
            // This uses the indexer rather than ContainsKey, so it expects userId to be in
            // m_profileInfo already. An unknown id throws a KeyNotFoundException.
            UserInfo uInfo = m_profileInfo[userId];
            uInfo.ProfilePic = tex;
          }
        }
      }
    }


    #endregion
    #region Backup
    /// <summary>
    /// Logs and returns early unless IsLoggedIn is true.
    /// </summary>
    public override void ShowAchievementsUI()
    {
      if (!IsLoggedIn)
      {
        GooglePlusLog("ShowAchievementsUI", "User needs to be authenticated first");
        return;
      }
    }

    /// <summary>
    /// Logs and returns early unless IsLoggedIn is true, whatever currentContext holds.
    /// </summary>
    public override void ShowLeaderboardUI(string currentContext)
    {
      if (!IsLoggedIn)
      {
        GooglePlusLog("ShowLeaderboardUI", "User needs to be authenticated first");
        return;
      }
    }
    #endregion

  }
}
