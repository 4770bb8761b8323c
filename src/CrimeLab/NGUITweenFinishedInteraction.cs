/*
 * Fires this interaction each time the assigned NGUI tweener reports that it has finished.
 */
using UnityEngine;

namespace CrimeLab
{
	public class NGUITweenFinishedInteraction : Interaction
	{
		[SerializeField]
		private UITweener m_tween;

		private void Start()
		{
			m_tween.onFinished.Add(new EventDelegate (delegate {
				Fire();
			}));
		}
	}
}
