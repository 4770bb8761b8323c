using UnityEngine;

namespace CrimeLab.FrontEnd
{
	/// <summary>
	/// A menu screen's way to one of its sub-screens: the button that opens it and the screen prefab it creates.
	/// </summary>
	[System.Serializable]
	public class Options
	{
		[SerializeField] private UIButton			m_button;
		[SerializeField] private MenuScreenLogic	m_screenPrefab;

		/// <summary>
		/// Makes the button open the sub-screen under the root, on top of the previous screen.
		/// </summary>
		public void Create(Transform root, MenuScreenLogic previous)
		{
			m_button.onClick.Add(new EventDelegate(() => Open(root, previous)));
		}

		public void Open(Transform root, MenuScreenLogic previous)
		{
			MenuScreenLogic screen	= Object.Instantiate(m_screenPrefab) as MenuScreenLogic;
			screen.m_previous		= previous;
			Transform t				= screen.transform;
			t.parent				= root;
			t.localPosition			= Vector3.zero;
			t.localScale			= Vector3.one;
		}
	}
}
