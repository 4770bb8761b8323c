using System;
using System.Collections;
using CrimeLab.Investigation.Events;
using UnityEngine;

namespace CrimeLab
{
	/// <summary>
	/// Shows 3D "monologue" objects on request, each until the toasts and monologues are dismissed (a tap does that).
	/// </summary>
	public class _3DObjectManager : MonoBehaviour
	{
		/// <summary>
		/// Given the reaction and the coroutine that shows its object; returns the coroutine to run instead (which may run the show or skip it).
		/// </summary>
		public static event Func<Show3DObjectReaction, Func<IEnumerator>, IEnumerator> _3DObjectRequested;

		public event Action<Show3DObjectReaction> ObjectShown;

		/// <summary>
		/// Shows the reaction's object, unless the request handler skips it; ends when it is hidden again.
		/// </summary>
		public IEnumerator Show(Show3DObjectReaction reaction, GameObject shown)
		{
			Func<IEnumerator> show = () => ShowUntilDismissed(reaction, shown);
			// With no handler, the object is shown directly. With several handlers, only the last
			// handler's returned coroutine is run.
			return _3DObjectRequested != null ? _3DObjectRequested(reaction, show) : show();
		}

		private IEnumerator ShowUntilDismissed(Show3DObjectReaction reaction, GameObject shown)
		{
			bool dismissed = false;
			Action dismiss = null;
			// The handler removes itself, so one dismissal ends only this show.
			dismiss = () =>
			{
				dismissed = true;
				DismissToastsAndMonologues.Dismiss -= dismiss;
				// The object may have been destroyed meanwhile; Unity's bool check is false then.
				if (shown)
				{
					shown.SetActive(false);
				}
			};
			DismissToastsAndMonologues.Dismiss += dismiss;

			shown.SetActive(true);
			if (ObjectShown != null)
			{
				ObjectShown(reaction);
			}

			// This is checked once a frame, so the coroutine ends on the first frame after the
			// dismissal.
			while (!dismissed)
			{
				yield return null;
			}
		}
	}
}
