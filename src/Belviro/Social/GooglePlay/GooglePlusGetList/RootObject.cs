/*
 * Shapes for deserialising Google+ people.list pages: each page holds its people and the token for
 * the next page.
 */
using System.Collections.Generic;

namespace Belviro.Social.GooglePlay.GooglePlusGetList
{
	/// <summary>
	/// A page of Google+ people.list.
	/// </summary>
	public class RootObject
	{
		public string nextPageToken { get; set; }
		public List<Person> items { get; set; }
	}

	/// <summary>
	/// One listed person: id, display name and picture.
	/// </summary>
	public class Person
	{
		public string id { get; set; }
		public string displayName { get; set; }
		public Image image { get; set; }
	}
}
