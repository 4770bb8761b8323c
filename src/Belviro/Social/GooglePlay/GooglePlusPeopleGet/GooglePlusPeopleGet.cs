/*
 * Plain data classes for profile details: emails, links, images, places lived, an age range, and a
 * cover made of a photo plus offset info. Each class has only a public parameterless constructor
 * and settable properties, so it can be created empty and then filled field by field. Nothing here
 * checks or links the values.
 */
using UnityEngine;

namespace Belviro.Social.GooglePlay.GooglePlusPeopleGet
{
	public class Email
	{
		public Email() { }
		public string value { get; set; }
		public string type { get; set; }
	}
	
	public class Url
	{
		public Url() { }
		public string value { get; set; }
		public string type { get; set; }
		public string label { get; set; }
	}
	
	public class Image
	{
		public Image() { }
		public string url { get; set; }
	}
	
	public class PlacesLived
	{
		public PlacesLived() { }
		public string value { get; set; }
		public bool primary { get; set; }
	}
	
	public class AgeRange
	{
		public AgeRange() { }
		public int min { get; set; }
		public int max { get; set; }
	}
	
	public class CoverPhoto
	{
		public CoverPhoto() { }
		public string url { get; set; }
		public int height { get; set; }
		public int width { get; set; }
	}
	
	public class CoverInfo
	{
		public CoverInfo() { }
		public int topImageOffset { get; set; }
		public int leftImageOffset { get; set; }
	}
	
	public class Cover
	{
		public Cover() { }
		public string layout { get; set; }
		public CoverPhoto coverPhoto { get; set; }
		public CoverInfo coverInfo { get; set; }
	}

}
