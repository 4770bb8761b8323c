/*
 * Signs the local user in through Unity's Social API and keeps a cache of profiles, keyed by id,
 * for the player and their friends. Each login attempt records the player in m_profileInfo, logs a
 * telemetry event and then asks RefreshInfo to load friends. A successful load merges them into
 * the same cache and raises FireOnProfilesUpdated. GetProfilePicFor answers only from that cache,
 * so pictures exist only for ids loaded by these two paths.
 */
using System.Collections.Generic;
using Belviro.Core;
using Belviro.Core.Crypto;
using Belviro.Network.Analytics;
using Belviro.Social.Common;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace Belviro.Social.GameCenter {
public class EditorGameCenterProvider : SocialScoreProviderBase {
	#region Protected Parts
	protected override string ProviderName {
		get { return "EditorGameCenterProvider"; }
	}
	#endregion

	#region Public Parts
	#region Init
	public override bool IsLoggedIn {
		get {
			bool result = false;
			if (UnityEngine.Social.localUser != null && UnityEngine.Social.localUser.authenticated) {
				result = true;
			}
			return result;
		}
	}

	/// <summary>
	/// Returns null when not signed in, whereas Username returns an empty string in the same case.
	/// </summary>
	public override string UserId {
		get {
			if (UnityEngine.Social.localUser != null && UnityEngine.Social.localUser.authenticated) {
				return UnityEngine.Social.localUser.id;
			}
			return null;
		}
	}

	public override string Username {
		get {
			if (UnityEngine.Social.localUser != null && UnityEngine.Social.localUser.authenticated) {
				return UnityEngine.Social.localUser.userName;
			}
			return string.Empty;
		}
	}
	#endregion
	#endregion

	#region Private Parts
	#endregion

	#region Event handlers
	/// <summary>
	/// OnLoggedIn runs before the caller's callback, so the player's cache entry already exists
	/// when the callback sees the result.
	/// </summary>
	public override void Login(SocialProviderDelegate callback) {
		Logging.Log("EditorGameCenterProvider: Login");

		UnityEngine.Social.localUser.Authenticate((result) => {
			OnLoggedIn(result);
			if (callback != null) {
				callback(result);
			}
		});
	}
	#endregion

	#region Custom Inspector functions

	public override void ShowAchievementsUI() {
	}

	public override void ShowLeaderboardUI(string currentContext) {
	}

	public override void Logout() {
	}

	/// <summary>
	/// A false return means the callback will never be called; true means LoadFriends was started
	/// and the callback later receives its result.
	/// </summary>
	public override bool RefreshInfo(SocialProviderDelegate callback) {
		if (UnityEngine.Social.localUser == null) {
			Logging.LogError("EditorGameCenterProvider: RefreshInfo: User not authenticated");
			return false;
		}

		if (UnityEngine.Social.localUser.authenticated == false) {
			Logging.LogError("EditorGameCenterProvider: RefreshInfo: User not authenticated");
			return false;
		}
		UnityEngine.Social.localUser.LoadFriends((result) => {
			Logging.Log("EditorGameCenterProvider: RefreshInfo: LoadFriends result=" + result);
			// Friends are merged and listeners notified only on success, but the callback runs
			// either way.
			if (result) {
				UpdateUserInfo(UnityEngine.Social.localUser.friends);

				FireOnProfilesUpdated();
			}
			if (callback != null) {
				callback(result);
			}
		});

		return true;
	}

	/// <summary>
	/// Answers synchronously from m_profileInfo with success true and fetches nothing, so an id not
	/// yet cached returns false.
	/// </summary>
	public override bool GetProfilePicFor(string userId, PictureDownloadedDelegate callback) {
		if(string.IsNullOrEmpty(userId)) {
			Logging.LogError("EditorGameCenterProvider: GetProfilePicFor: (null) id");
			return false;
		}

		if(!m_profileInfo.ContainsKey(userId)) {
			Logging.LogError("EditorGameCenterProvider: GetProfilePicFor: unknown id");
			return false;
		}


		UserInfo userInfo = m_profileInfo[userId];
		if(callback != null) {
			callback(userInfo, true);
		}
		return true;
	}

	/// <summary>
	/// Profiles without an id are skipped; an existing entry keeps its name and only its picture is
	/// refreshed, while a new one is created without IsPlayer set.
	/// </summary>
	private void UpdateUserInfo(IEnumerable<IUserProfile> profiles) {
		foreach (IUserProfile profile in profiles) {
			if(string.IsNullOrEmpty(profile.id)) {
				Logging.LogError("EditorGameCenterProvider: friend with (null) id : " + profile.userName);
				continue;
			}
			UserInfo info;
			if (m_profileInfo.ContainsKey(profile.id)) {
				info = m_profileInfo[profile.id];
			} else {
				info = new UserInfo {
					Id = profile.id,
					Name = profile.userName,
					ProfilePic = profile.image,
					SocialProviderType = SocialProviderType.GameCenter
				};
				m_profileInfo.Add(profile.id, info);
			}
			info.ProfilePic = profile.image;
		}
	}

	/// <summary>
	/// The player entry is created or refreshed whenever localUser exists, even after a failed
	/// login, and IsPlayer is set only when the entry is first created here.
	/// </summary>
	private void OnLoggedIn(bool success) {
		Logging.Log("EditorGameCenterProvider: OnLoggedIn success=" + success);

		if (UnityEngine.Social.localUser != null) {
			UserInfo userInfo = null;
			if (m_profileInfo.ContainsKey(UnityEngine.Social.localUser.id)) {
				userInfo = m_profileInfo[UnityEngine.Social.localUser.id];
				userInfo.ProfilePic = UnityEngine.Social.localUser.image;
			} else {
				userInfo = new UserInfo {
					Id = UnityEngine.Social.localUser.id,
					IsPlayer = true,
					Name = UnityEngine.Social.localUser.userName,
					ProfilePic = UnityEngine.Social.localUser.image,
					SocialProviderType = SocialProviderType.GameCenter
				};
				m_profileInfo.Add(UnityEngine.Social.localUser.id, userInfo);
			}
		}

		TelemetryParams telemetryParams = new TelemetryParams ("Authentication", success.ToString());
		if (success) {
			telemetryParams.Add ("GCUserName", UnityEngine.Social.localUser.userName);
			// Telemetry receives a SHA256 hash of the id rather than the id itself.
			telemetryParams.Add ("GCID", Hash.ComputeHash(UnityEngine.Social.localUser.id, Hash.Algorithm.SHA256, "Belviro"));
		}
		SingletonManager.Get<TelemetryManager> ().LogEvent ("GameCenter", telemetryParams);
		
		// After a failed login, RefreshInfo finds the user unauthenticated, logs an error and
		// returns false.
		RefreshInfo(null);
	}
	#endregion

	#region Protected Functions
	#endregion
}
}
