/*
 * Queues Facebook query paths in a list and makes app requests and share posts wait on a
 * permission check before doing any work. FBGetPicture, FBRequestInfo, FBGetAppRequests and
 * FBDeleteAppRequests append to m_asyncFBRequests, and ProcessAsyncFacebookRequests drains it
 * front first, one request at a time, until each is flagged Handled. FBSendAppRequests and
 * FBSharePost give GetPermissions a lambda that scans the returned entries and either reports
 * failure or continues. A share continues through coroutines started by name, which choose a
 * text-only or a picture route and build a WWWForm for pictures.
 */
using System;
using System.Collections.Generic;
using Belviro.Social.Common;
using Belviro.Social.Facebook.FacebookSDKData;
using System.Collections;
using CoreBehaviour.SharedDllSourceCode.CoreBehaviour.SingletonBehaviour;
using UnityEngine;

namespace Belviro.Social.Facebook.FacebookUnitySDK {
/// <summary>
/// Holds all the share arguments in one object because starting a coroutine by name passes only a
/// single argument; each share coroutine casts it back.
/// </summary>
public class FBSharePostParams {
	public string[] To;
	public string Message;
	public byte[] ImageData;
	public string PhotoUrl;
	public OnSharePostedHandler Callback;
}

public class FacebookSDKProvider : FacebookSDKProviderBase {
	public const string BasicPermissionScope = "public_profile,user_friends";
	/// <summary>
	/// Same as BasicPermissionScope plus publish_actions, which is the permission FBSharePost
	/// requires before it will share.
	/// </summary>
	public const string SharePermissionScope = "public_profile,user_friends,publish_actions";

	#region Protected Parts
	protected override string ProviderName {
		get { return "FacebookSDKProvider"; }
	}
	#endregion

	#region Public Parts
	#region Init
	public override bool IsLoggedIn {
		get { return false; }
	}

	public override string UserId {
		get { return string.Empty; }
	}
	#endregion
	#endregion

	#region Private Parts

	#region Init
	/// <summary>
	/// Pending requests in arrival order; the methods below only append, and
	/// ProcessAsyncFacebookRequests alone removes, always from index 0.
	/// </summary>
	private List<AsyncFBAPIRequest> m_asyncFBRequests = new List<AsyncFBAPIRequest>();
	#endregion
	#endregion

	#region Event handlers
	public override void Initialise(WaitingFor waitingFor) {
		base.Initialise(waitingFor);

		WaitingFor.SetIsWaitingFor<FacebookSDKProvider>();

		if (!IsInitialised) {
		}
	}

	public override void Login(SocialProviderDelegate callback) {
		string scope = BasicPermissionScope;
	}

	private void InternalLogin(string permissionsScope, SocialProviderDelegate callback) {
	}

	public override void Logout() {
		base.Logout();
	}

	void OnDestroy() {
	}
	#endregion

	#region Protected Functions
	/// <summary>
	/// A null or empty id falls back to "me", so the query targets the current user; in that case
	/// GetPictureURL returns "/me/picture?g&amp;width=128&amp;height=128".
	/// </summary>
	protected override void FBGetPicture(string userId, PictureDownloadedDelegate callback) {
		string id = userId;
		if(string.IsNullOrEmpty(userId)) {
			id = "me";
		}

		AsyncFBAPIRequest req = new AsyncFBAPIRequest();
		req.Query = GetPictureURL(id, 128, 128, null);
		m_asyncFBRequests.Add(req);
	}

	protected override void FBRequestInfo() {
		AsyncFBAPIRequest req = new AsyncFBAPIRequest();
		req.Query = "/me?fields=id,name,first_name,gender,friends.fields(first_name,id)";
		m_asyncFBRequests.Add(req);
	}

	protected override void FBGetAppRequests() {
		AsyncFBAPIRequest req = new AsyncFBAPIRequest();
		req.Query = "/me/apprequests";
		m_asyncFBRequests.Add(req);
	}

	protected override void FBGetDeepLink() {
	}

	private void GetPermissions(PermissionsCallbackHandler callback) {
	}

	/// <summary>
	/// Sending needs public_profile and user_friends both equal to 1 in the same permissions entry;
	/// a failed lookup or no such entry ends in callback(false, string.Empty, null) instead of
	/// sending.
	/// </summary>
	protected override void FBSendAppRequests(string[] to, string message, List<object> filters, string[] excludeIds, int? maxRecipients, string data, string title, OnRequestsSentHandler callback) {

		GetPermissions((result, permissions) => {
			try {
				bool permissionsOk = false;
				if(result == true) {
					foreach(Permissions perms in permissions) {
						if(perms.public_profile == 1 && perms.user_friends == 1) {
							permissionsOk = true;
							break;
						}
					}
				}
				if(!permissionsOk) {
					if(callback!=null) {
						callback(false, string.Empty, null);
					}
					return;
				}
				CallbackForFBSendAppRequests(to, message, filters, excludeIds, maxRecipients, data, title, callback);
			} catch(System.Exception ex) {
				Logging.LogError("FacebookSDKProvider: FBSendAppRequests: Exception: " + ex.ToString());
				if(callback!=null) {
					callback(false, string.Empty, null);
				}
			}
		});
	}

	/// <summary>
	/// The image file is read before the permission check and outside the lambda's try block, so
	/// anything ReadAllBytes throws reaches this method's caller rather than the callback.
	/// </summary>
	protected override void FBSharePost(string[] to, string message, string photoUrl, string localImageDataPath, OnSharePostedHandler callback) {
		byte[] imageData = null;

		if(!string.IsNullOrEmpty(localImageDataPath)) {
			imageData = FileExtensions.ReadAllBytes(localImageDataPath);
		}

		GetPermissions((result, permissions) => {
			try {
				bool permissionsOk = false;
				if(result == true) {
					foreach(Permissions perms in permissions) {
						// Unlike app requests, only publish_actions is checked here;
						// public_profile and user_friends are not looked at.
						if(perms.publish_actions == 1) {
							permissionsOk = true;
							break;
						}
					}
				}
				if(!permissionsOk) {
					if(callback!=null) {
						callback(false);
					}
					return;
				}
				CallbackForFBSharePost(to, message, photoUrl, imageData, callback);
			} catch(System.Exception ex) {
				Logging.LogError("FacebookSDKProvider: FBSharePost: Exception: " + ex.ToString());
				if(callback!=null) {
					callback(false);
				}
			}
		});
	}

	protected override void FBPermissions(OnPermissionsHandler callback) {
	}

	protected override void FBDeleteAppRequests(List<FacebookRequest> requests) {
		foreach(FacebookRequest request in requests) {

			FacebookRequest req = request;

			AsyncFBAPIRequest asyncFBAPIReq = new AsyncFBAPIRequest();
			asyncFBAPIReq.Query = request.Id;
			m_asyncFBRequests.Add(asyncFBAPIReq);
		}
	}

	/// <summary>
	/// After one frame, each pass takes the front request, logs it, then yields frame by frame
	/// until its Handled flag is set before removing it. A request whose Handled never becomes true
	/// holds up every request queued after it. The loop has no exit, so it runs until the coroutine
	/// is stopped or its MonoBehaviour goes away.
	/// </summary>
	private IEnumerator ProcessAsyncFacebookRequests() {

		yield return null;
		while(true) {
			if(m_asyncFBRequests.Count > 0) {
				AsyncFBAPIRequest currentRequest = m_asyncFBRequests[0];
				try {
					Logging.Log("ProcessAsyncFacebookRequests: Processing " + currentRequest.Query);
				} catch(Exception ex) {
					Logging.LogError("ProcessAsyncFacebookRequests: Exception while making call: " + ex.ToString());
					// Marking the request handled when logging throws lets the queue move on
					// instead of waiting forever on it.
					currentRequest.Handled = true;
				}

				while(currentRequest.Handled == false) {
					yield return null;
				}
				Logging.Log("ProcessAsyncFacebookRequests: Finished " + currentRequest.Query);
				// Remove matches by reference, and because currentRequest came from index 0 and
				// only this loop removes, it takes out the front entry.
				m_asyncFBRequests.Remove(currentRequest);
			}

			yield return null;
		}
	}

	private delegate void FBSendAppRequestsCallback(string[] to, string message, string filters, string[] excludeIds, int? maxRecipients, string data, string title);

	private delegate void PermissionsCallbackHandler(bool result, List<Permissions> permissions);

	private void CallbackForFBSendAppRequests(string[] to, string message, List<object> filters, string[] excludeIds, int? maxRecipients, string data, string title, OnRequestsSentHandler callback) {
	}

	/// <summary>
	/// Starting the coroutine by string name is what lets FBSharePostParams travel as its single
	/// object argument.
	/// </summary>
	private void CallbackForFBSharePost(string[] to, string message, string photoUrl, byte[] imageData, OnSharePostedHandler callback) {

		FBSharePostParams fbSharePostParams = new FBSharePostParams {
			To = to,
			Message = message,
			ImageData = imageData,
			PhotoUrl = photoUrl,
			Callback = callback
		};

		StartCoroutine("CallbackForFBSharePostCoroutine", fbSharePostParams);
	}

	/// <summary>
	/// After one frame, a share with neither a non-empty PhotoUrl nor ImageData takes the text-only
	/// route and anything else takes the picture route; yielding the nested StartCoroutine makes
	/// this coroutine wait until that route ends.
	/// </summary>
	IEnumerator CallbackForFBSharePostCoroutine(object fbSharePostParamsObject) {

		FBSharePostParams fbSharePostParams = (FBSharePostParams)fbSharePostParamsObject;

		yield return null;

		if(string.IsNullOrEmpty(fbSharePostParams.PhotoUrl) && fbSharePostParams.ImageData == null) {
			yield return StartCoroutine("CallbackForFBSharePostWithOnlyTextCoroutine", fbSharePostParamsObject);
		} else {
			yield return StartCoroutine("CallbackForFBSharePostWithPictureCoroutine", fbSharePostParamsObject);
		}
	}

	IEnumerator CallbackForFBSharePostWithOnlyTextCoroutine(object fbSharePostParamsObject) {

		FBSharePostParams fbSharePostParams = (FBSharePostParams)fbSharePostParamsObject;

		yield return null;

		string linkUrl = "https://www.facebook.com/examplegamepage";
	}

	IEnumerator CallbackForFBSharePostWithPictureCoroutine(object fbSharePostParamsObject) {

		FBSharePostParams fbSharePostParams = (FBSharePostParams)fbSharePostParamsObject;

		yield return null;

		// Repeats the routing test, so this coroutine ends with Callback(false) if it is started
		// for a share that has no picture.
		if(string.IsNullOrEmpty(fbSharePostParams.PhotoUrl) && fbSharePostParams.ImageData == null) {
			Logging.LogError("FacebookSDKProvider: CallbackForFBSharePost: Cannot share without a photo");
			if(fbSharePostParams.Callback!=null) {
				fbSharePostParams.Callback(false);
			}
			yield break;
		}

		string resultOfPicUploadError = null;
		string resultOfPicUploadText = null;

		bool	hasCompleted = false;
		WWWForm	wwwForm = new WWWForm();
		
		// Raw bytes are uploaded only when PhotoUrl is empty; given both, the form carries just
		// the "url" field and the bytes are left out.
		if (string.IsNullOrEmpty(fbSharePostParams.PhotoUrl) && fbSharePostParams.ImageData != null) {
			wwwForm.AddBinaryData("source", fbSharePostParams.ImageData, "FacebookScreenshot.png");
		} else {
			wwwForm.AddField("url", fbSharePostParams.PhotoUrl);
		}
		
		wwwForm.AddField("message", fbSharePostParams.Message);

		// The share succeeds only if there is no upload error text, the response text parses and
		// the parsed id is non-empty; each failed check calls Callback(false) and ends the
		// coroutine.
		if(!string.IsNullOrEmpty(resultOfPicUploadError)) {
			Logging.LogError("FacebookSDKProvider: CallbackForFBSharePost: Failed to upload picture: " + resultOfPicUploadError);
			if(fbSharePostParams.Callback!=null) {
				fbSharePostParams.Callback(false);
			}
			yield break;
		}
		Logging.Log("FacebookSDKProvider: CallbackForFBSharePost: text = " + resultOfPicUploadText);

		PicuteUploadedResponse response = JSONSerialiserAlternative.Parse<PicuteUploadedResponse>(resultOfPicUploadText);

		if(response == null) {
			Logging.LogError("FacebookSDKProvider: CallbackForFBSharePost: Failed to parse JSON: " + resultOfPicUploadText);
			if(fbSharePostParams.Callback!=null) {
				fbSharePostParams.Callback(false);
			}
			yield break;
		}

		if(string.IsNullOrEmpty(response.id)) {
			Logging.LogError("FacebookSDKProvider: CallbackForFBSharePost: response id for uploaded photo is empty : " + resultOfPicUploadText);
			if(fbSharePostParams.Callback!=null) {
				fbSharePostParams.Callback(false);
			}
			yield break;
		}

		Logging.LogError("FacebookSDKProvider: CallbackForFBSharePost: Successfully posted to Facebook (id=" + response.id + ")");
		if(fbSharePostParams.Callback!=null) {
			fbSharePostParams.Callback(true);
		}
	}

	private void OnHideUnity(bool isGameShown) {
		Logging.Log("FacebookSDKProvider: OnHideUnity: Is game showing? " + isGameShown);
	}

	/// <summary>
	/// Builds the picture path, appends each supplied width, height or type as "&amp;name=value",
	/// then puts "?g" in front of them if any were added. Example: ("42", 50, null, "large") gives
	/// "/42/picture?g&amp;width=50&amp;type=large"; with no optional values it returns just
	/// "/42/picture".
	/// </summary>
	private string GetPictureURL(string facebookID, int? width = null, int? height = null, string type = null) {
		string url = string.Format("/{0}/picture", facebookID);
		string queryParams = !width.HasValue ? "" : "&width=" + width.ToString();
		queryParams += !height.HasValue ? "" : "&height=" + height.ToString();
		queryParams += type == null ? "" : "&type=" + type;
		
		if (queryParams != "")
			url += "?g" + queryParams;
		
		return url;
	}
	#endregion
}

/// <summary>
/// Adds no members, so it behaves exactly like FacebookSDKProvider.
/// </summary>
public class SafeFacebookSDKProvider : FacebookSDKProvider {
}
}
