/*
 * Holds a screen's heading, content and extra widgets, assigned in the inspector, and exposes them
 * read-only.
 */
using UnityEngine;

namespace CrimeLab.FrontEnd
{
	public class ScreenLayout : MonoBehaviour
	{
		[SerializeField] private UIWidget	m_heading;
		[SerializeField] private UIWidget	m_content;
		[SerializeField] private UIWidget	m_extra;

		public UIWidget Heading { get { return m_heading; } }
		public UIWidget Content { get { return m_content; } }
		public UIWidget Extra   { get { return m_extra; } }
	}
}
