/*
 * Base for on-screen text tags. Each GUI pass draws the subclass's label four times, offset one
 * pixel left, up, right and down in the back colour, then once in place in the content colour,
 * giving an outlined label. Subclasses override GetLabelText and may override either colour.
 */
using UnityEngine;

namespace Belviro
{
	public class TagBase : MonoBehaviour
	{
		[SerializeField]
		private Rect m_labelPosition;

		[SerializeField]
		private Color m_backColor = Color.black;

		[SerializeField]
		private Color m_foreColor = Color.white;

		virtual protected string GetLabelText()
		{
		  return string.Empty;
		}

		virtual protected Color ContentColor
		{
			get
			{
				return m_foreColor;
			}
		}
		virtual protected Color BackColor
		{
			get
			{
				return m_backColor;
			}
		}

		private void OnGUI() 
		{
			Color oldColor = GUI.contentColor;

			string label = GetLabelText();
			var boxPosition = m_labelPosition;

			GUI.contentColor = BackColor;

			boxPosition.x -= 1;
			GUI.Label(boxPosition, label);

			boxPosition = m_labelPosition;
			boxPosition.y -= 1;
			GUI.Label(boxPosition, label);

			boxPosition = m_labelPosition;
			boxPosition.x += 1;
			GUI.Label(boxPosition, label);

			boxPosition = m_labelPosition;
			boxPosition.y += 1;
			GUI.Label(boxPosition, label);

			GUI.contentColor = ContentColor;

			boxPosition = m_labelPosition;
			GUI.Label(boxPosition, label);
			// Restores the GUI content colour so later GUI code is unaffected.
			GUI.contentColor = oldColor;
		}
	}
}
