/*
 * Callback and event shapes used by the social providers and managers: most report a success flag,
 * and the profile ones pass one UserInfo or the whole profile dictionary keyed by user id.
 */
using System.Collections.Generic;

namespace Belviro.Social.Common
{
	public delegate void SocialProviderDelegate(bool success);

	public delegate void PictureDownloadedDelegate(UserInfo userInfo, bool succeeded);

	public delegate void OnSharePostedHandler(bool success);

	public delegate void OnUserInfoUpdatedHandler(UserInfo userInfo, bool picOnly);

	public delegate void OnProfilesUpdatedHandler(Dictionary<string, UserInfo> profileInfos);

	public delegate void OnAuthenticateCompleteHandler(bool success);

	public delegate void OnRequestsSentHandler(bool success, string requestId, List<string> to);
}
