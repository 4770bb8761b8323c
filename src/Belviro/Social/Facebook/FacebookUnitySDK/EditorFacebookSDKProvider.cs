/*
 * Simulates the Facebook SDK inside the editor: each protected FB* request calls the base class's
 * matching result handler at once, with an empty string as its first argument and fixed local
 * data. Awake builds that data from the device identifier and device name, so user id, username
 * and friend info agree with each other. Login and Logout only toggle a local flag. Initialise
 * finishes synchronously, so nothing runs asynchronously, makes a network call or waits on a
 * callback from outside.
 */
using System.Collections.Generic;
using System.Linq;
using CoreBehaviour.SharedDllSourceCode.CoreBehaviour.SingletonBehaviour;
using Belviro.Social.Common;
using Belviro.Social.Facebook.FacebookSDKData;
using UnityEngine;

namespace Belviro.Social.Facebook.FacebookUnitySDK {
public class EditorFacebookSDKProvider : FacebookSDKProviderBase {
	#region Protected Parts
	protected override string ProviderName {
		get { return "EditorFacebookSDKProvider"; }
	}
	#endregion

	#region Public Parts
	#region Init
	public override bool IsLoggedIn {
		get { return m_isLoggedIn; }
	}

	public override string UserId {
		get { return m_userId; }
	}
	#endregion
	#endregion

	#region Private Parts
	#region Init
	/// <summary>
	/// Starts false. Only Login sets it and only Logout clears it.
	/// </summary>
	private bool m_isLoggedIn;
	/// <summary>
	/// Assigned in the inspector. It is returned for every picture request, whatever the user id.
	/// </summary>
	[SerializeField]
	private Texture2D m_profilePic;
	private string m_userId;
	/// <summary>
	/// Starts empty until Awake fills it, so a request made before Awake passes an empty string to
	/// the handler.
	/// </summary>
	private string m_friendInfo = string.Empty;
	private string m_appRequests = string.Empty;
	/// <summary>
	/// Nothing assigns this, so the deep link handler always receives an empty string.
	/// </summary>
	private string m_deepLinkUrl = string.Empty;
	#endregion
	#endregion

	#region Event handlers
	private void Awake() {
		// deviceUniqueIdentifier stays the same for a machine, so the simulated user id repeats
		// across sessions.
		m_userId = SystemInfo.deviceUniqueIdentifier;
		Logging.Log("EditorFacebookSDKProvider: userId = " + m_userId);
		// Graph-style JSON: the user's own id and device name, then a fixed friend list with a
		// paging block. It goes unchanged to FBRequestInfoResultHandler, so any edit must keep the
		// escaping valid JSON.
		m_friendInfo = "{\"id\":\"" + m_userId + "\",\"first_name\":\"" + SystemInfo.deviceName + "\",\"friends\":{\"data\":[{\"first_name\":\"Alex\",\"id\":\"100000000000001\"},{\"first_name\":\"Sam\",\"id\":\"100000000000002\"},{\"first_name\":\"Sam\",\"id\":\"100000000000003\"},{\"first_name\":\"Alex\",\"id\":\"100000000000004\"},{\"first_name\":\"Test\",\"id\":\"100000000000005\"},{\"first_name\":\"Jordan\",\"id\":\"100000000000006\"},{\"first_name\":\"Casey\",\"id\":\"100000000000007\"},{\"first_name\":\"Riley\",\"id\":\"100000000000008\"},{\"first_name\":\"Taylor\",\"id\":\"100000000000009\"}],\"paging\":{\"next\":\"https:\\/\\/graph.facebook.com\\/100000000000010\\/friends?limit=100&fields=first_name,id&access_token=YOUR_ACCESS_TOKEN&offset=100&__after_id=100000000000009\"}}}";
		// Each request's data field is itself a JSON-encoded string nested inside the outer JSON.
		// That is why its quotes carry a second level of escaping.
		m_appRequests = "{\"data\":[{\"id\":\"200000000000001_100000000000004\",\"application\":{\"name\":\"Enigma Express\",\"namespace\":\"hidsecrets\",\"id\":\"YOUR_FACEBOOK_APP_ID\"},\"to\":{\"name\":\"Alex\",\"id\":\"100000000000001\"},\"from\":{\"name\":\"Sam\",\"id\":\"100000000000003\"},\"data\":\"{\\\"RT\\\":1,\\\"C\\\":\\\"ENG\\\"}\",\"message\":\"Come play Enigma Express\",\"created_time\":\"2014-01-27T16:12:06+0000\"},{\"id\":\"200000000000002_100000000000004\",\"application\":{\"name\":\"Enigma Express\",\"namespace\":\"hidsecrets\",\"id\":\"YOUR_FACEBOOK_APP_ID\"},\"to\":{\"name\":\"Alex\",\"id\":\"100000000000001\"},\"from\":{\"name\":\"Taylor\",\"id\":\"100000000000009\"},\"data\":\"{\\\"RT\\\":3,\\\"C\\\":\\\"ENG\\\"}\",\"message\":\"Come play Enigma Express\",\"created_time\":\"2014-01-27T16:12:06+0000\"}, {\"id\":\"200000000000003_100000000000004\",\"application\":{\"name\":\"Enigma Express\",\"namespace\":\"hidsecrets\",\"id\":\"YOUR_FACEBOOK_APP_ID\"},\"to\":{\"name\":\"Alex\",\"id\":\"100000000000001\"},\"from\":{\"name\":\"Taylor\",\"id\":\"100000000000009\"},\"data\":\"{\\\"RT\\\":5,\\\"C\\\":\\\"ENG\\\"}\",\"message\":\"Come play Enigma Express\",\"created_time\":\"2014-01-12T16:12:06+0000\"},{\"id\":\"200000000000002_100000000000011\",\"application\":{\"name\":\"Enigma Express\",\"namespace\":\"hidsecrets\",\"id\":\"YOUR_FACEBOOK_APP_ID\"},\"to\":{\"name\":\"Alex\",\"id\":\"100000000000001\"},\"from\":{\"name\":\"Taylor\",\"id\":\"100000000000009\"},\"data\":\"{\\\"RT\\\":5,\\\"C\\\":\\\"ENG\\\"}\",\"message\":\"Come play Enigma Express\",\"created_time\":\"2014-01-22T16:12:06+0000\"},{\"id\":\"200000000000002_100000000000012\",\"application\":{\"name\":\"Enigma Express\",\"namespace\":\"hidsecrets\",\"id\":\"YOUR_FACEBOOK_APP_ID\"},\"to\":{\"name\":\"Alex\",\"id\":\"100000000000001\"},\"from\":{\"name\":\"Taylor\",\"id\":\"100000000000009\"},\"data\":\"{\\\"RT\\\":5,\\\"C\\\":\\\"ENG\\\"}\",\"message\":\"Come play Enigma Express\",\"created_time\":\"2014-01-29T16:12:06+0000\"}],\"paging\":{\"previous\":\"https:\\/\\/graph.facebook.com\\/100000000000004\\/apprequests?access_token=YOUR_ACCESS_TOKEN&limit=50&since=1390839126&__paging_token=200000000000001_100000000000004&__previous=1\",\"next\":\"https:\\/\\/graph.facebook.com\\/100000000000004\\/apprequests?access_token=YOUR_ACCESS_TOKEN\"}}";
		// Matches the first_name written into m_friendInfo above.
		Username = SystemInfo.deviceName;
	}

	public override void Initialise(WaitingFor waitingFor) {
		base.Initialise(waitingFor);

		// The wait is registered under the FacebookSDKProvider type, not under this class.
		WaitingFor.SetIsWaitingFor<FacebookSDKProvider>();

		// Set synchronously, so callers see the provider ready as soon as Initialise returns.
		IsInitialised = true;
	}

	public override void Login(SocialProviderDelegate callback) {
		// The flag is set before the handler runs, so code inside the callback sees IsLoggedIn as
		// true. Login cannot fail here.
		m_isLoggedIn = true;
		FBLoginResultHandler(string.Empty, callback);
	}

	public override void Logout() {
		// The flag is cleared before base.Logout, so anything the base reads during logout already
		// sees false.
		m_isLoggedIn = false;
		base.Logout();
	}
	#endregion

	#region Custom Inspector functions
	#endregion

	#region Protected Functions
	protected override void FBGetPicture(string userId, PictureDownloadedDelegate callback) {
		// The userId is passed through unchanged, but the image is always the inspector texture.
		FBGetPictureResultHandler(userId, string.Empty, m_profilePic, callback);
	}

	protected override void FBRequestInfo() {
		FBRequestInfoResultHandler(string.Empty, m_friendInfo);
	}

	protected override void FBGetAppRequests() {
		FBGetAppRequestsResultHandler(string.Empty, m_appRequests);
	}

	protected override void FBGetDeepLink() {
		FBGetDeepLinkResultHandler(string.Empty, m_deepLinkUrl);
	}

	/// <summary>
	/// Every argument is ignored, and the send is reported through the handler with empty strings.
	/// </summary>
	protected override void FBSendAppRequests(string[] to, string message, List<object> filters, string[] excludeIds, int? maxRecipients, string data, string title, OnRequestsSentHandler callback) {
		FBSendAppRequestsResultHandler(string.Empty, string.Empty, callback);
	}

	protected override void FBDeleteAppRequests(List<FacebookRequest> requests) {
		// One handler call per request, in list order. An empty list produces no calls.
		foreach(FacebookRequest request in requests) {
			FBDeleteAppRequestsResultHandler(string.Empty, string.Empty, request);
		}
	}

	protected override void FBSharePost(string[] to, string message, string photoUrl, string localImageDataPath, OnSharePostedHandler callback) {
		FBFeedResultHandler(string.Empty, string.Empty, callback);
	}

	protected override void FBPermissions(OnPermissionsHandler callback) {
		// The list is always empty, yet the callback is told the query succeeded.
		List<Permissions> permissions = new List<Permissions>();
		
		// A null callback is skipped, so the result is dropped silently.
		if (callback != null) {
			callback(true, permissions);
		}
	}
	#endregion
}
}
