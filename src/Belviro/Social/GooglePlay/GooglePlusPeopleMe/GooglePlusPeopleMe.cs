/*
 * Holds name, image and age data. Image and AgeRange differ from the classes of the same name in
 * the sibling namespace, so the using directives decide which shape applies.
 */
using UnityEngine;

namespace Belviro.Social.GooglePlay.GooglePlusPeopleMe
{
	public class Name
	{
		public Name() { }
		public string familyName { get; set; }
		public string givenName { get; set; }
	}
	
	public class Image
	{
		public Image() { }
		public string url { get; set; }
		public bool isDefault { get; set; }
	}
	
	public class AgeRange
	{
		public AgeRange() { }
		public int min { get; set; }
	}

}
