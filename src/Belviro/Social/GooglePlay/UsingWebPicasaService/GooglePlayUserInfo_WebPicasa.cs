/*
 * Models a user entry as nested objects: RootObject carries a version, an encoding and one Entry,
 * and Entry groups the id, dates, categories, links, authors and photo-user fields. Most leaf
 * classes wrap a single string in a property named t. The only behavior is Entry's logging method,
 * which reads several of those wrappers and writes them out through DebugUtils.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Belviro.Social.GooglePlay.UsingWebPicasaService
{
	public class Id
	{
		public Id() { }
		public string t { get; set; }
	}
	
	public class Published
	{
		public Published() { }
		public string t { get; set; }
	}
	
	public class Updated
	{
		public Updated() { }
		public string t { get; set; }
	}
	
	public class Category
	{
		public Category() { }
		public string scheme { get; set; }
		public string term { get; set; }
	}
	
	public class Title
	{
		public Title() { }
		public string t { get; set; }
		public string type { get; set; }
	}
	
	public class Summary
	{
		public Summary() { }
		public string t { get; set; }
		public string type { get; set; }
	}
	
	public class Link
	{
		public Link() { }
		public string rel { get; set; }
		public string type { get; set; }
		public string href { get; set; }
	}
	
	public class Name
	{
		public Name() { }
		public string t { get; set; }
	}
	
	/// <summary>
	/// Inside this namespace the name Uri resolves to this class, not System.Uri, so code here that
	/// needs the framework type must qualify it.
	/// </summary>
	public class Uri
	{
		public Uri() { }
		public string t { get; set; }
	}
	
	public class Author
	{
		public Author() { }
		public Name name { get; set; }
		public Uri uri { get; set; }
	}
	
	public class Gphotouser
	{
		public Gphotouser() { }
		public string t { get; set; }
	}
	
	public class Gphotonickname
	{
		public Gphotonickname() { }
		public string t { get; set; }
	}
	
	public class Gphotothumbnail
	{
		public Gphotothumbnail() { }
		public string t { get; set; }
	}
	
	public class Gphotoorganization
	{
		public Gphotoorganization() { }
		public string name { get; set; }
	}
	
	public class RootObject
	{
		public RootObject() { }
		public string version { get; set; }
		public string encoding { get; set; }
		public Entry entry { get; set; }
	}
	
	public class Entry
	{
		public Entry() { }
		public string xmlns { get; set; }
		public string xmlnsgphoto { get; set; }
		public Id id { get; set; }
		public Published published { get; set; }
		public Updated updated { get; set; }
		public List<Category> category { get; set; }
		public Title title { get; set; }
		public Summary summary { get; set; }
		public List<Link> link { get; set; }
		public List<Author> author { get; set; }
		public Gphotouser gphotouser { get; set; }
		public Gphotonickname gphotonickname { get; set; }
		public Gphotothumbnail gphotothumbnail { get; set; }
		public Gphotoorganization gphotoorganization { get; set; }

		/// <summary>
		/// Reads the t values of id, gphotothumbnail, gphotouser, title and gphotonickname, so all
		/// five must be set first. If one of them is null, a NullReferenceException is thrown
		/// partway through, after the earlier lines have already been logged.
		/// </summary>
		public void LogImportantFieldsToConsole()
		{
			DebugUtils.Log_InOrange("GooglePlayUserInfo_WebPicasa, id: " + id.t);
			DebugUtils.Log_InOrange("GooglePlayUserInfo_WebPicasa, gphotothumbnail: " + gphotothumbnail.t);
			DebugUtils.Log_InOrange("GooglePlayUserInfo_WebPicasa, gphotouser: " + gphotouser.t);
			DebugUtils.Log_InOrange("GooglePlayUserInfo_WebPicasa, Author: " + this.author);
			DebugUtils.Log_InOrange("GooglePlayUserInfo_WebPicasa, title: " + this.title.t);
			DebugUtils.Log_InOrange("GooglePlayUserInfo_WebPicasa, gphotonickname: " + this.gphotonickname.t);
		}
	}
}
