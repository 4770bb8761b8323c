namespace Belviro.Social.GooglePlay
{
	/// <summary>
	/// The Google web APIs the Google+ provider can ask for profiles, friends and pictures.
	/// </summary>
	public enum GoogleAPI
	{
		webpicasa,
		plus_v1_people_me,
		plus_v1_people_me_people_connected,
		plus_v1_people_me_people_visible,
		m8_feeds_photos,
		s2_photos_profile_me,
	}
}
