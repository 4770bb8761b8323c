/*
 * Game area that also carries a preview image, a title and a synopsis.
 */
using UnityEngine;

namespace CrimeLab
{
	public class GameLevelArea : GameArea
	{
		public Texture2D m_levelPreview;
		public string m_levelTitle;
		public string m_levelSynopsis;
	}
}
