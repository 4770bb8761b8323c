// SKELETON(inventory): shows 3D "monologue" objects on request: each request goes through the static _3DObjectRequested handler (which decides whether to run the show), and ObjectShown is raised with the reaction whose object is shown.
using System;
using System.Collections;
using UnityEngine;

namespace CrimeLab
{
	public class _3DObjectManager : MonoBehaviour
	{
		/// <summary>
		/// Given the reaction and the coroutine that shows its object; returns the coroutine to run instead (which may run the show or skip it).
		/// </summary>
		public static event Func<Show3DObjectReaction, Func<IEnumerator>, IEnumerator> _3DObjectRequested;

		public event Action<Show3DObjectReaction> ObjectShown;
	}
}
