/*
 * Connects the game's social-provider layer to a native Google Play plugin. Login starts the
 * plugin connection, and the plugin's connect and disconnect events come back here to fill the
 * cached profile table and answer pending login callbacks. Awake subscribes the handlers and
 * OnDestroy removes them. A successful connection records the player, loads achievements and calls
 * RefreshInfo, which starts a profile-image coroutine and a friends-list load. Player and friend
 * entries share m_profileInfo, keyed by player id, which the picture, share and recipient-JSON
 * helpers all read.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;

using Belviro.Social.Common;

using AndroidNativePlugin;

namespace Belviro.Social.GooglePlay
{
	public class GoogleNativeProvider : GooglePlayProviderBase
	{
		/// <summary>
		/// Because of this nested subclass, the name GooglePlayManager inside this class reaches
		/// the plugin's manager, and its inherited static members such as instance and the Action
		/// events are used through it.
		/// </summary>
		private class GooglePlayManager : AndroidNativePlugin.GooglePlayManager { }
		protected override string ProviderName { get { return "GoogleNative"; } }

		private int m_connectionAttempts = 0;
		/// <summary>
		/// Holds the callbacks from Login calls that wait on the next connect or disconnect event;
		/// both handlers invoke it once and then set it to null, so each queued callback fires at
		/// most once.
		/// </summary>
		private event Action<bool> LogInCompleted;


		string m_username = string.Empty;
		public override string Username { get { return m_username; } }

		string m_userId = string.Empty;
		public override string UserId { get { return m_userId; } }

		string m_UserEmail = string.Empty;
		string m_CurrentPagingToken = string.Empty;
		string m_PlusLoginAuthToken = string.Empty;
		string m_AccessCodeForPlusLogin = string.Empty;


		/// <summary>
		/// Both overloads prefix the text with ProviderName; for example,
		/// GooglePlusLog("RefreshInfo", "No user") logs "GoogleNative.RefreshInfo() No user" in
		/// blue.
		/// </summary>
		void GooglePlusLog(string str)
		{
			DebugUtils.Log_InColor(DebugUtils.LogColor.blue, (ProviderName + ". " + str));
		}
		void GooglePlusLog(string caller, string str)
		{
			DebugUtils.Log_InColor(DebugUtils.LogColor.blue, (ProviderName + "." + caller + "() " + str));
		}

		/// <summary>
		/// These static-event subscriptions are matched in OnDestroy; without the removal, the
		/// plugin's static events would keep a destroyed provider referenced and keep calling it.
		/// </summary>
		void Awake()
		{
			GooglePlayManager.ActionAchievementsLoaded += LoadedAchievements;
			GooglePlayConnection.ActionPlayerConnected += Action_PlayerConnected;
			GooglePlayConnection.ActionPlayerDisconnected += Action_PlayerDisConnected;
		}

		private void OnDestroy()
		{
			GooglePlayManager.ActionAchievementsLoaded -= LoadedAchievements;
			GooglePlayConnection.ActionPlayerConnected -= Action_PlayerConnected;
			GooglePlayConnection.ActionPlayerDisconnected -= Action_PlayerDisConnected;
		}

		/// <summary>
		/// Calls the base first and then marks the provider initialised; no connection is opened
		/// until Login.
		/// </summary>
		public override void Initialise(CoreBehaviour.SharedDllSourceCode.CoreBehaviour.SingletonBehaviour.WaitingFor waitingFor)
		{
			base.Initialise(waitingFor);

			ProfileFriendlyName profileName = Belviro.Core.SingletonManager.Get<ApplicationSettingsBehaviour>().ApplicationSettings.friendlyProfileName;

			bool OverrideInactive = false;
			if (profileName != ProfileFriendlyName.v_Release && Debug.isDebugBuild)
				OverrideInactive = true;

			IsInitialised = true;
		}

		#region Login UI
		/// <summary>
		/// When the connection is already connecting or connected, it returns before queuing, so
		/// that callback is not invoked; otherwise the callback waits on LogInCompleted until
		/// Action_PlayerConnected or Action_PlayerDisConnected resolves it.
		/// </summary>
		public override void Login(SocialProviderDelegate callback)
		{
			GooglePlusLog("Login");

			if (GooglePlayConnection.state == GPConnectionState.STATE_CONNECTING || GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED) 			
				return;

			LogInCompleted += (bool result) => 
			{
				Debug.Log("Login was completed with result" + result);
				if (callback != null)
					callback(result);
			};

			// Connect to the plus API - when it connects it will fire off listeners added by this class
			GooglePlayConnection.instance.connect();
		}

		/// <summary>
		/// OnLoggedIn runs first so the player id, name and profile entry are set before queued
		/// login callbacks receive true.
		/// </summary>
		private void Action_PlayerConnected() 
		{
			Debug.Log ("Connected");
			OnLoggedIn (true);

			if (LogInCompleted != null) 
			{
				LogInCompleted (true);
				// Clearing after invocation stops a later reconnect from re-running callbacks from
				// earlier Login calls.
				LogInCompleted = null;
			}
		}

		private void Action_PlayerDisConnected()
		{
			Debug.Log ("Disconnected");
			// A disconnect goes through OnLoggedIn(false), which only logs telemetry, before the
			// pending callbacks receive false.
			OnLoggedIn (false);

			if (LogInCompleted != null) 
			{
				LogInCompleted (false);
				LogInCompleted = null;
			}
		}

		/// <summary>
		/// Empties the whole profile cache, including the player's own entry, before clearing the
		/// plus API's default account; m_userId and m_username keep their values.
		/// </summary>
		public override void Logout()
		{
			GooglePlusLog("Logout");
			m_profileInfo.Clear();

			GooglePlusAPI.instance.clearDefaultAccount();
		}
		#endregion

		/// <summary>
		/// Logs an Authentication telemetry event for either outcome. On success, when both plugin
		/// singletons exist, it also loads achievements, requests the player's icon, reuses or adds
		/// the player's UserInfo, stores id and name and refreshes info.
		/// </summary>
		void OnLoggedIn(bool successfulLogin)
		{
			GooglePlusLog("OnLoggedIn", "success=" + successfulLogin);

			// bool.ToString() gives the telemetry value "True" or "False".
			Belviro.Network.Analytics.TelemetryParams analyticsResult = new Belviro.Network.Analytics.TelemetryParams("Authentication", successfulLogin.ToString());
			if (GooglePlayConnection.HasInstance)
			{
				if (successfulLogin)
				{
					if (GooglePlayManager.HasInstance) 
					{
						GooglePlayManager.instance.LoadAchievements();
						var player = GooglePlayManager.instance.player;
						player.LoadIcon();

						// Create/update UserInfo
						UserInfo currentUserInfo = null;
						// An entry already cached under the player id is reused unchanged, so a
						// reconnect does not overwrite its name or picture.
						if (m_profileInfo.ContainsKey(player.playerId))
						{
							currentUserInfo = m_profileInfo[player.playerId];
						}
						else
						{
							// ProfilePic stays null when the plugin reports no icon image for the
							// player.
							currentUserInfo = new UserInfo
							{
								Id = player.playerId,
								IsPlayer = true,
								Name = player.name,
								ProfilePic = player.hasIconImage ? player.icon : null,
								SocialProviderType = SocialProviderType.GooglePlay
							};
							m_profileInfo.Add(player.playerId, currentUserInfo);
						}

						m_userId = player.playerId;
						m_username = player.name; 

						Logging.Log("Current user logged in  " + m_username);

						// Passing null makes RefreshInfo skip its callback.
						RefreshInfo(null);
					}
				}

			}

			Belviro.Core.SingletonManager.Get<Belviro.Network.Analytics.TelemetryManager>().LogEvent("GooglePlay", analyticsResult);
		}

		/// <summary>
		/// A failed achievements load is treated as a broken session and triggers Logout; on
		/// success nothing is done here.
		/// </summary>
		private void LoadedAchievements(GooglePlayResult result)
		{
			if (result.isFailure)
			{
				Logging.Log ("Failed to load achievents, response code ; " + result.response + " message: " + result.message);
				Logging.Log ("Logging out");
				Logout ();
			}
		}

		void CaptureOAuthTokens(string token)
		{
			GooglePlusLog("CaptureOAuthTokens", "Retrieving AuthTokens...");

			string authToken = token;
		}
		#region RefreshPlayerInfo

		/// <summary>
		/// Returns false only when the manager exists but has no player, or the connection exists
		/// but is not connected. If the manager instance is absent, it skips both loads but still
		/// calls back with true and returns true.
		/// </summary>
		public override bool RefreshInfo(SocialProviderDelegate callback)
		{
			//only continue if the logged on persons info is available
			if (GooglePlayManager.HasInstance)
			{
				var player = GooglePlayManager.instance.player;
				if (player == null)
				{
					GooglePlusLog("RefreshInfo", "No user");
					return false;
				}

				if (GooglePlayConnection.HasInstance && GooglePlayConnection.state != GPConnectionState.STATE_CONNECTED) 
				{
					GooglePlusLog("RefreshInfo", "User not authenticated");
					return false;
				}

				// If m_userId is still empty, the coroutine logs and ends without loading
				// anything.
				StartCoroutine(LoadProfileImageByID(m_userId, false));
				LoadFriends();
			}

			if (callback != null)
				callback(true);

			return true;
		}

		/// <summary>
		/// Subscribing before the request means the result cannot arrive unobserved; FriendsLoaded
		/// unsubscribes, so each subscription handles one result.
		/// </summary>
		private void LoadFriends()
		{
			GooglePlayManager.ActionFriendsListLoaded += FriendsLoaded;
			GooglePlayManager.instance.LoadFriends ();
		}

		/// <summary>
		/// Adds a UserInfo for each friend id not yet cached and leaves existing entries alone,
		/// then raises the profiles-updated event once for the whole batch; on failure it only logs
		/// the response code.
		/// </summary>
		private void FriendsLoaded(GooglePlayResult result)
		{
			GooglePlayManager.ActionFriendsListLoaded -= FriendsLoaded;

			if (result.isSuccess)
			{
				foreach (string playerId in GooglePlayManager.instance.friendsList)
				{
					GooglePlayerTemplate frientPlayer = GooglePlayManager.instance.GetPlayerById (playerId);
					// Create/update UserInfo
					if (!m_profileInfo.ContainsKey(frientPlayer.playerId))
					{
						UserInfo playerInfo = new UserInfo
						{
							Id = frientPlayer.playerId,
							Name = frientPlayer.name,
							SocialProviderType = SocialProviderType.GooglePlay
						};
						m_profileInfo.Add(frientPlayer.playerId, playerInfo);
					}
				}

				FireOnProfilesUpdated();
			}
			else
			{
				Logging.Log ("GoogleNativeProvider: Failed to load friends with error code " + result.response);
			}
		}

		/// <summary>
		/// Coroutine that picks the high-res image when the player has one and the icon otherwise;
		/// the loaded-event lambdas store the picture in _image, which the loop below polls.
		/// </summary>
		private IEnumerator LoadProfileImageByID(string id, bool loadHighRes, PictureDownloadedDelegate callback = null)
		{
			if (string.IsNullOrEmpty(id))
			{
				GooglePlusLog("LoadProfileImageByID", "No userId");
				yield break;
			}

			GooglePlayerTemplate googleFriend = GooglePlayManager.instance.GetPlayerById (id);
			if (googleFriend != null)
			{
				Texture2D _image = null;
				if (googleFriend.hasHiResImage) 
				{
					googleFriend.LoadImage ();
					googleFriend.ImageLoaded += () => { _image = googleFriend.image; };
				} 
				else if (googleFriend.hasIconImage)
				{
					googleFriend.LoadIcon ();
					googleFriend.IconLoaded += () => { _image = googleFriend.icon; };
				}
				else
				{
					Logging.Log ("GoogleNativeProvider: Failed to load Profile Image");
					if (callback != null && m_profileInfo.ContainsKey(id)) 
					{
						callback (m_profileInfo[id], false);
					}
					yield break;
				}


				// Yields one frame per pass with no timeout, so the coroutine lives until the
				// image event sets _image.
				while (_image == null)
					yield return null;

				// The picture is stored, and the event and callback fire, only for ids already in
				// m_profileInfo.
				if (m_profileInfo.ContainsKey(id))
				{
					UserInfo playerInfo = m_profileInfo[id];
					playerInfo.ProfilePic = _image;

					FireOnUserInfoUpdated(playerInfo, true);

					if (callback != null)
					{
						callback(playerInfo, true);
					}
				}
			}
		}
		#endregion

		/// <summary>
		/// Shares without specific recipients by forwarding null userIds.
		/// </summary>
		public override bool PostShare(
			string message,
			string photoUrl,
			string localImageDataPath,
			OnSharePostedHandler callback
			)
		{
			return PostShare (null, message, photoUrl, localImageDataPath, callback);
		}

		/// <summary>
		/// Logs the inputs, encodes recipients only for a non-empty userIds array, then starts a
		/// link or image share. It calls back with true and returns true right after starting the
		/// share, without waiting for its outcome.
		/// </summary>
		public override bool PostShare(
			string[] userIds,
			string message,
			string photoUrl,
			string localImageDataPath,
			OnSharePostedHandler callback
			)
		{
			// do some logging
			string debugInfo = "PostShare \n";
			debugInfo += "Message: [" + ((false == string.IsNullOrEmpty(message)) ? (message) : ("empty")) + "]\n";
			debugInfo += "photoUrl: [" + ((false == string.IsNullOrEmpty(photoUrl)) ? (photoUrl) : ("empty")) + "]\n";
			debugInfo += "localImageDataPath: [" + ((false == string.IsNullOrEmpty(localImageDataPath)) ? (localImageDataPath) : ("empty")) + "]\n";

			string UserIDsAsString = string.Empty;
			if (userIds != null)
			{
				if (userIds.Length > 0)
				{
					UserIDsAsString = GetRecipients_AsJSON(userIds);
				}
			}
			debugInfo += "userIds: [" + ((false == string.IsNullOrEmpty(UserIDsAsString)) ? (UserIDsAsString) : ("empty")) + "]\n";

			DebugUtils.Log_InOrange(debugInfo);

			// might post a link or an image
			bool isPostingLink = (true == string.IsNullOrEmpty(localImageDataPath));
			// For example, a null or "" localImageDataPath goes to StartShareLink, and a path such
			// as "/tmp/a.png" goes to StartShareImage.
			if (isPostingLink)
			{
				GooglePlusSocialGate.StartShareLink(message, photoUrl, UserIDsAsString, GetSelf_AsJSON());
			}
			else
			{
				GooglePlusSocialGate.StartShareImage(message, photoUrl, localImageDataPath, UserIDsAsString, GetSelf_AsJSON());
			}

			if (callback != null)
			{
				callback(true);
			}

			return true;
		}

		/// <summary>
		/// Returns a JSON string of the first "GooglePlus_SharePostRecipientCount" userids from the passed in parameters.
		/// Loads the name for each user id from m_profileInfo[userId].Name
		/// </summary>
		public string GetRecipients_AsJSON(string[] onlyTheseUserIDs)
		{
			//start  of validation
			int userIDCount = 0;
			//end of validation

			//create json
			List<Recipient> tmp_Recipients = new List<Recipient>();

			UserInfo tmp_UserInfo = null;
			// Without the social settings there is no recipient limit to apply, so it logs an
			// error and returns an empty string.
			ISocialSettingData settingData = Belviro.Core.SingletonManager.GetFromInterface<ISocialSettingData>();
			if (settingData == null)
			{
				Logging.LogError("GoogleGooglePlayProvider: settingData == null");
				return string.Empty;
			}

			// Ids missing from m_profileInfo are skipped and don't count toward the limit: with a
			// limit of 2 and ids [a, x, b, c], where x is unknown, a and b are added and the loop
			// breaks at c.
			foreach (string userId in onlyTheseUserIDs)
			{
				//start of validation
				if (userIDCount >= settingData.GooglePlus_SharePostRecipientCount)
				{
					break;
				}
				//end of validation

				if (m_profileInfo.ContainsKey(userId))
				{
					tmp_UserInfo = m_profileInfo[userId];

					Recipient tmp_Recipient = new Recipient
					{
						m_GooglePlusID = tmp_UserInfo.Id,
						m_DisplayName = tmp_UserInfo.Name,
					};
					tmp_Recipients.Add(tmp_Recipient);

					userIDCount++;
				}
			}

			return JSONSerialiserAlternative.AsString(tmp_Recipients);
		}

		/// <summary>
		/// Id and display-name pair; lists of these are serialised for the recipient JSON and the
		/// self JSON.
		/// </summary>
		public class Recipient
		{
			public string m_GooglePlusID;
			public string m_DisplayName;
		}

		/// <summary>
		/// Returns the player's google+ id and display name as a JSON string.
		/// </summary>
		/// <returns>The self As JSON.</returns>
		public string GetSelf_AsJSON()
		{
			// Wraps the player in a one-element list so it has the same JSON shape as the
			// recipient list; before login, UserId and Username are empty strings.
			List<Recipient> tmp_Recipients = new List<Recipient>();
			Recipient tmp_Recipient = new Recipient
			{
				m_GooglePlusID = this.UserId,
				m_DisplayName = this.Username,
			};
			tmp_Recipients.Add(tmp_Recipient);

			return JSONSerialiserAlternative.AsString(tmp_Recipients);
		}

		public string GetRecipients_AsJSON()
		{
			//start  of validation
			int userIDCount = 0;
			//end of validation

			//create json
			List<Recipient> tmp_Recipients = new List<Recipient>();

			foreach(KeyValuePair<string, UserInfo> keyVal in m_profileInfo)
			{
				Belviro.Social.Common.UserInfo tmp_UserInfo = keyVal.Value;
			}

			// An empty list returns string.Empty instead of serialised JSON.
			if (tmp_Recipients.Count > 0)
			{
				return JSONSerialiserAlternative.AsString(tmp_Recipients);
			}

			return string.Empty;
		}


		#region GetProfilePic

		/// <summary>
		/// The parameter arrives as object and is cast, so any other type throws
		/// InvalidCastException. It reuses or creates the UserInfo for the id, marking it as the
		/// player when the id equals m_userId, then passes that entry to the callback and the
		/// user-info event without fetching an image.
		/// </summary>
		IEnumerator GetProfilePicCoroutine(object requestProfilePicParamsObject)
		{
			RequestProfilePicParams requestProfilePicParams = (RequestProfilePicParams)requestProfilePicParamsObject;

			if (string.IsNullOrEmpty(requestProfilePicParams.UserId))
			{
				GooglePlusLog("GetProfilePicCoroutine", "No userId");
				yield break;
			}




			GooglePlusLog("GetProfilePicCoroutine", "Getting userInfo");
			UserInfo userInfo = null;
			if (m_profileInfo.ContainsKey(requestProfilePicParams.UserId))
			{
				GooglePlusLog("GetProfilePicCoroutine", "Already know about this user, updating.");
				userInfo = m_profileInfo[requestProfilePicParams.UserId];
			}
			else
			{
				bool isPlayer = (string.Compare(requestProfilePicParams.UserId, m_userId) == 0);
				userInfo = new UserInfo() 
				{ 
					Id = requestProfilePicParams.UserId,
					IsPlayer = isPlayer, 
					SocialProviderType = SocialProviderType.GooglePlay
				};
				GooglePlusLog("GetProfilePicCoroutine", "Creating new user.");
				m_profileInfo.Add(requestProfilePicParams.UserId, userInfo);
			}

			string logMsg = "Getting ProfilePic for User:" + requestProfilePicParams.UserId + "(" + userInfo.Name + ")" + userInfo.Id + "(" + userInfo.Name + ")";
			GooglePlusLog("GetProfilePicCoroutine", logMsg);
			if (requestProfilePicParams.Callback != null)
			{
				requestProfilePicParams.Callback(userInfo, true);
			}

			FireOnUserInfoUpdated(userInfo, true);
		}
		#endregion



		/// <summary>
		/// Returns false for an empty or uncached id. For a known id it returns true and, given a
		/// callback, answers at once from the cached picture or starts a coroutine that calls back
		/// once the image loads.
		/// </summary>
		public override bool GetProfilePicFor(string userId, PictureDownloadedDelegate callback)
		{
			if (string.IsNullOrEmpty(userId))
			{
				GooglePlusLog("GetProfilePicFor", "userId is NULL");
				return false;
			}

			if (!m_profileInfo.ContainsKey(userId))
			{
				GooglePlusLog("GetProfilePicFor", "unknown id: [" + userId + "]");
				return false;
			}

			if (callback != null)
			{
				if (m_profileInfo[userId].ProfilePic == null)
				{
					StartCoroutine(LoadProfileImageByID(userId, true, callback));
				}
				else
				{
					callback(m_profileInfo[userId], true);
				}
			}

			return true;
		}




		public override void ShowAchievementsUI()
		{
			if (IsLoggedIn)
			{
				GooglePlayManager.instance.ShowAchievementsUI ();
			}
			else
			{
				GooglePlusLog("ShowAchievementsUI", "User needs to be authenticated first");
			}
		}

		/// <summary>
		/// A null or empty context opens the list of all leaderboards; otherwise the context string
		/// is passed to ShowLeaderBoard.
		/// </summary>
		public override void ShowLeaderboardUI(string currentContext)
		{
			if (IsLoggedIn)
			{
				if (string.IsNullOrEmpty (currentContext)) 
				{
					GooglePlayManager.instance.ShowLeaderBoardsUI ();
				} 
				else 
				{
					GooglePlayManager.instance.ShowLeaderBoard (currentContext);
				}
			}
			else
			{
				GooglePlusLog("ShowLeaderboardUI", "User needs to be authenticated first");
			}
		}

		/// <summary>
		/// True only when the connection singleton exists and reports STATE_CONNECTED; the
		/// connecting state counts as logged out.
		/// </summary>
		public override bool IsLoggedIn
		{ 
			get 
			{ 
				bool Result = false;

				if (GooglePlayConnection.HasInstance && GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED)
					Result = true;

				return Result;
			} 
		}
	}
}
