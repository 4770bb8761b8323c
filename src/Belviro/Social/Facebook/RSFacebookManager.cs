/*
 * Forwards social calls to a FacebookProviderBase held by its base class, returning false or doing
 * nothing when no provider was found. After initialisation it listens for requests the provider
 * receives and passes them on through its own OnRequestsReceived event. When nobody listens, it
 * accepts all pending requests on the next frame instead.
 */
using System.Collections;
using System.Collections.Generic;
using CoreBehaviour.SharedDllSourceCode.CoreBehaviour.SingletonBehaviour;
using Belviro.Social.Common;
using Belviro.Social.Facebook.FacebookUnitySDK;

namespace Belviro.Social.Facebook {
public class RSFacebookManager : SocialProviderManagerBase<FacebookProviderBase>, ISocialProvider, ISocialShareProvider {
	public delegate void OnFacebookRequestsReceivedHandler(List<FacebookRequest> requests);
	/// <summary>
	/// Subscribing here changes behaviour: with no subscriber, every batch of received requests is
	/// accepted automatically.
	/// </summary>
	public event OnFacebookRequestsReceivedHandler OnRequestsReceived;

	#region Protected Parts
	public override string PlayerPrefsAuthenticationKey {
		get { return "FacebookHasAuthenticated"; }
	}

	public override string ProviderName {
		get { return "RSFacebookManager"; }
	}
	#endregion

	#region Public Parts
	#endregion

	#region Private Parts
	#endregion

	#region Event handlers
	/// <summary>
	/// Provider is checked only after base initialisation; if it is still null the error is logged
	/// and no request handler is hooked, so OnRequestsReceived never fires.
	/// </summary>
	protected override void Initialise() {
		base.Initialise();
		if (Provider == null) {
			Logging.LogError("RSFacebookManager: Failed to find a FB provider");
		} else {
			Provider.OnRequestsReceived += m_provider_OnRequestsReceived;
		}
	}
	#endregion

	#region Custom Inspector functions
	/// <summary>
	/// False means no provider existed; otherwise the provider's own result is returned unchanged.
	/// </summary>
	public bool SendRequest(string[] to, string message, RequestFilters filters, string[] excludeIds, int? maxRecipients, string data, string title, OnRequestsSentHandler callback) {
		if (Provider == null) {
			return false;
		}
		return Provider.SendRequest(to, message, filters, excludeIds, maxRecipients, data, title, callback);
	}

	public void AcceptRequests(List<FacebookRequest> requests) {
		if (Provider != null) {
			Provider.AcceptRequests(requests);
		}
	}

	public void AcceptAllRequests() {
		if (Provider != null) {
			Provider.AcceptAllRequests();
		}
	}

	public void CheckForRequests() {
		if (Provider != null) {
			Provider.CheckForRequests();
		}
	}

	public bool PostShare(string message, string photoUrl, string localImageDataPath, OnSharePostedHandler callback) {
		if (Provider == null) {
			return false;
		}
		return Provider.PostShare(message, photoUrl, localImageDataPath, callback);
	}

	public bool PostShare(string[] userIds, string message, string photoUrl, string localImageDataPath, OnSharePostedHandler callback) {
		if (Provider == null) {
			return false;
		}
		return Provider.PostShare(userIds, message, photoUrl, localImageDataPath, callback);
	}
	#endregion

	#region Protected Functions
	private void m_provider_OnRequestsReceived(List<FacebookRequest> requests) {
		if (FireOnRequestsReceived(requests) == false) {
			StartCoroutine(DeleteFacebookRequestsCoroutine());
		}
	}

	/// <summary>
	/// Returns true when at least one handler was invoked, which tells the caller that the requests
	/// were taken over.
	/// </summary>
	protected bool FireOnRequestsReceived(List<FacebookRequest> requests) {
		if (OnRequestsReceived != null) {
			OnRequestsReceived(requests);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Waiting one frame makes AcceptAllRequests run after, not inside, the provider's event that
	/// triggered it.
	/// </summary>
	IEnumerator DeleteFacebookRequestsCoroutine() {
		yield return null;
		AcceptAllRequests();
	}
	#endregion
}
}
