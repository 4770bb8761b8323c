/*
 * Read-only tuning for the social services: log-in and request wait times in seconds, and the
 * Google+ paging, sorting, share-recipient and picture-fallback settings.
 */
namespace Belviro.Social
{
	/// <summary>
	/// The social services' tuning values.
	/// </summary>
	public interface ISocialSettingData
	{
		float SocialLoginWaitTimeInSeconds { get; }
		float SocialRequestsWaitTimeoutInSeconds { get; }
		int GooglePlus_SharePostRecipientCount { get; }
		int GooglePlus_PageLimit { get; }
		int GooglePlus_PagingSize { get; }
		string GooglePlus_SortingAlgorithm { get; }
		bool GooglePlus_PermitWebPicasaFallback { get; }
	}
}
