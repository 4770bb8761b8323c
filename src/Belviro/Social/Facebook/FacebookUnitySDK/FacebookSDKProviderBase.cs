/*
 * Keeps the player's and friends' Facebook profiles, and the app requests waiting for the player,
 * between the calls out to the subclass's FB* hooks and the answers that come back. RefreshInfo
 * queues its callback until the next profile answer, which then answers every queued callback at
 * once. A log-in result starts such a refresh, so a log-in's callback learns whether the profile
 * was read. m_requests is replaced whole by each successful app-request read and shrinks as
 * deletions succeed.
 */
using System.Collections.Generic;
using Belviro.Social.Common;
using Belviro.Social.Facebook.FacebookSDKData;
using UnityEngine;

namespace Belviro.Social.Facebook.FacebookUnitySDK {
public delegate void OnPermissionsHandler(bool result, List<Permissions> permissions);

/// <summary>
/// A Graph API query waiting its turn.
/// </summary>
public class AsyncFBAPIRequest {
	public string Query;
	public bool Handled;
}

/// <summary>
/// The shared part of the Facebook SDK providers: a subclass makes the Graph calls (the FB* hooks) and hands each answer,
/// as JSON, to its result handler here, which turns it into profiles, app requests and results for the callers.
/// </summary>
public abstract class FacebookSDKProviderBase : FacebookProviderBase {
	#region Private Parts
	/// <summary>
	/// Callbacks from every RefreshInfo made since the last profile answer.
	/// FBRequestInfoResultHandler calls and clears them all.
	/// </summary>
	private readonly List<SocialProviderDelegate> m_refreshInfoCallbacks = new List<SocialProviderDelegate>();
	/// <summary>
	/// The requests from the latest successful read, minus those whose deletion has succeeded.
	/// Deletion finds them by reference, so objects from an earlier read are no longer matched once
	/// a later read replaces the list.
	/// </summary>
	private List<FacebookRequest> m_requests = new List<FacebookRequest>();
	#endregion

	#region Public Parts
	public override bool IsInitialised { get; protected set; }

	public override string Username { get; protected set; }

	/// <summary>
	/// Two calls made before any answer send two queries. The first answer resolves both callbacks,
	/// and the second answer finds the list empty.
	/// </summary>
	public override bool RefreshInfo(SocialProviderDelegate callback) {
		m_refreshInfoCallbacks.Add(callback);
		FBRequestInfo();
		return true;
	}

	public override void CheckForRequests() {
		FBGetAppRequests();
	}

	public override bool GetProfilePicFor(string userId, PictureDownloadedDelegate callback) {
		UserInfo info;
		// A cached picture answers the callback at once with true. Otherwise the picture is
		// downloaded and the callback waits for it.
		if (m_profileInfo.TryGetValue(userId, out info) && info.ProfilePic != null) {
			if (callback != null) {
				callback(info, true);
			}
		} else {
			FBGetPicture(userId, callback);
		}
		return true;
	}

	public override bool SendRequest(string[] to, string message, RequestFilters filters, string[] excludeIds, int? maxRecipients, string data, string title, OnRequestsSentHandler callback) {
		List<object> sdkFilters = null;
		// All sends no filter (null). AppUsers becomes "app_users", and every other value becomes
		// "app_non_users".
		if (filters != RequestFilters.All) {
			sdkFilters = new List<object> { filters == RequestFilters.AppUsers ? "app_users" : "app_non_users" };
		}
		FBSendAppRequests(to, message, sdkFilters, excludeIds, maxRecipients, data, title, callback);
		return true;
	}

	public override void AcceptRequests(List<FacebookRequest> requests) {
		FBDeleteAppRequests(requests);
	}

	public override void AcceptAllRequests() {
		// A copy, so removals made as deletions succeed, or a later read replacing m_requests,
		// leave the list being deleted unchanged.
		FBDeleteAppRequests(new List<FacebookRequest>(m_requests));
	}

	public override bool PostShare(string message, string photoUrl, string localImageDataPath, OnSharePostedHandler callback) {
		return PostShare(null, message, photoUrl, localImageDataPath, callback);
	}

	public override bool PostShare(string[] userIds, string message, string photoUrl, string localImageDataPath, OnSharePostedHandler callback) {
		FBSharePost(userIds, message, photoUrl, localImageDataPath, callback);
		return true;
	}
	#endregion

	#region Protected Functions
	protected abstract void FBGetPicture(string userId, PictureDownloadedDelegate callback);

	protected abstract void FBRequestInfo();

	protected abstract void FBGetAppRequests();

	protected abstract void FBGetDeepLink();

	protected abstract void FBSendAppRequests(string[] to, string message, List<object> filters, string[] excludeIds, int? maxRecipients, string data, string title, OnRequestsSentHandler callback);

	protected abstract void FBDeleteAppRequests(List<FacebookRequest> requests);

	protected abstract void FBSharePost(string[] to, string message, string photoUrl, string localImageDataPath, OnSharePostedHandler callback);

	protected abstract void FBPermissions(OnPermissionsHandler callback);

	/// <summary>
	/// A log-in is complete once the player's profile has been read.
	/// </summary>
	protected void FBLoginResultHandler(string error, SocialProviderDelegate callback) {
		// Only on success does the callback wait; it joins the refresh queue and gets that
		// answer's result.
		if (!string.IsNullOrEmpty(error)) {
			Logging.LogError(ProviderName + ": Login failed: " + error);
			if (callback != null) {
				callback(false);
			}
			return;
		}
		RefreshInfo(callback);
	}

	protected void FBGetPictureResultHandler(string userId, string error, Texture2D pic, PictureDownloadedDelegate callback) {
		UserInfo info;
		m_profileInfo.TryGetValue(userId, out info);
		// A picture for an id with no profile counts as a failure, even if it downloaded, and its
		// callback gets null info.
		bool succeeded = info != null && string.IsNullOrEmpty(error) && pic != null;
		if (succeeded) {
			// The texture is copied, so the cached picture is separate from the one handed in.
			info.ProfilePic = (Texture2D)Object.Instantiate(pic);
			FireOnUserInfoUpdated(info, true);
		} else {
			Logging.LogWarning(ProviderName + ": No picture for " + userId + " " + error);
		}
		if (callback != null) {
			callback(info, succeeded);
		}
	}

	/// <summary>
	/// Reads the player's profile and friends from the answer to "/me?fields=id,name,first_name,gender,friends...".
	/// </summary>
	protected void FBRequestInfoResultHandler(string error, string json) {
		// On an error the JSON is not parsed. The answer counts as good only if it carries an id.
		ProfileRequestResponse response = string.IsNullOrEmpty(error) ? JSONSerialiserAlternative.Parse<ProfileRequestResponse>(json) : null;
		if (response == null || string.IsNullOrEmpty(response.id)) {
			Logging.LogError(ProviderName + ": Failed to read the profile: " + error);
		} else {
			UserInfo player = Profile(response, true);
			// Profile stores first_name as Name, so Username is the player's first name.
			Username = player.Name;
			FireOnUserInfoUpdated(player, false);
			if (response.friends != null && response.friends.data != null) {
				foreach (Person friend in response.friends.data) {
					// Friends are added or updated, never removed, so profiles from earlier
					// answers stay in the map.
					Profile(friend, false);
				}
			}
			FireOnProfilesUpdated();
			if (player.ProfilePic == null) {
				// Passing no callback still caches the picture and raises OnUserInfoUpdated
				// through the picture's result handler.
				FBGetPicture(player.Id, null);
			}
		}

		// Copy, then clear before calling. A callback that calls RefreshInfo queues for the next
		// answer instead of changing the list being walked.
		List<SocialProviderDelegate> callbacks = new List<SocialProviderDelegate>(m_refreshInfoCallbacks);
		m_refreshInfoCallbacks.Clear();
		foreach (SocialProviderDelegate callback in callbacks) {
			if (callback != null) {
				callback(response != null && !string.IsNullOrEmpty(response.id));
			}
		}
	}

	/// <summary>
	/// Reads the app requests waiting for the player from the answer to "/me/apprequests" and hands them on.
	/// </summary>
	protected void FBGetAppRequestsResultHandler(string error, string json) {
		AppRequestResponse response = string.IsNullOrEmpty(error) ? JSONSerialiserAlternative.Parse<AppRequestResponse>(json) : null;
		if (response == null || response.data == null) {
			Logging.LogError(ProviderName + ": Failed to read the app requests: " + error);
			// On failure the previous requests are kept.
			return;
		}
		m_requests = new List<FacebookRequest>();
		foreach (AppRequest appRequest in response.data) {
			// A sender with a known profile reuses it. An unknown sender gets a new UserInfo that
			// is not added to the map, and a request with no sender gets null.
			UserInfo from = appRequest.from == null ? null : m_profileInfo.ContainsKey(appRequest.from.id) ? m_profileInfo[appRequest.from.id] : new UserInfo { Id = appRequest.from.id, Name = appRequest.from.name, SocialProviderType = SocialProviderType.Facebook };
			m_requests.Add(new FacebookRequest { Id = appRequest.id, From = from, Data = appRequest.data });
		}
		// Listeners get a copy, so changing it does not touch m_requests.
		FireOnRequestsReceived(new List<FacebookRequest>(m_requests));
	}

	protected void FBGetDeepLinkResultHandler(string error, string url) {
		Logging.Log(ProviderName + ": Deep link: " + url + " " + error);
	}

	protected void FBSendAppRequestsResultHandler(string error, string json, OnRequestsSentHandler callback) {
		bool success = string.IsNullOrEmpty(error);
		// The answer is read only on success with a body. Otherwise the callback gets an empty
		// request id and no recipients.
		SendRequestResponse response = success && !string.IsNullOrEmpty(json) ? JSONSerialiserAlternative.Parse<SendRequestResponse>(json) : null;
		if (!success) {
			Logging.LogError(ProviderName + ": Failed to send the app request: " + error);
		}
		if (callback != null) {
			callback(success, response != null ? response.request : string.Empty, response != null ? response.to : null);
		}
	}

	protected void FBDeleteAppRequestsResultHandler(string error, string json, FacebookRequest request) {
		if (!string.IsNullOrEmpty(error)) {
			Logging.LogError(ProviderName + ": Failed to delete the app request " + request.Id + ": " + error);
			return;
		}
		m_requests.Remove(request);
		Logging.Log(ProviderName + ": Deleted the app request " + request.Id);
	}

	protected void FBFeedResultHandler(string error, string json, OnSharePostedHandler callback) {
		bool success = string.IsNullOrEmpty(error);
		Logging.Log(ProviderName + ": Share posted: " + success + " " + error);
		if (callback != null) {
			callback(success);
		}
	}

	/// <summary>
	/// Finds or adds the profile, then overwrites its name, gender and player flag, so the latest
	/// answer wins.
	/// </summary>
	private UserInfo Profile(Person person, bool isPlayer) {
		UserInfo info;
		if (!m_profileInfo.TryGetValue(person.id, out info)) {
			info = new UserInfo { Id = person.id, SocialProviderType = SocialProviderType.Facebook };
			m_profileInfo.Add(person.id, info);
		}
		info.Name = person.first_name;
		info.Gender = person.gender;
		info.IsPlayer = isPlayer;
		return info;
	}
	#endregion
}
}
