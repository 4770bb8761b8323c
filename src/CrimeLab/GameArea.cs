/*
 * Asset that holds an area's name and a link to the area that follows it.
 */
using UnityEngine;

namespace CrimeLab
{
	public class GameArea : ScriptableObject 
	{
		public GameArea NextArea;
		public string Name;
	}
}
