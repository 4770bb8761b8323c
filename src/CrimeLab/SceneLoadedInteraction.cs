/*
 * Fires each time the scene capture reports a loaded scene, until destroyed.
 */
using UnityEngine;
using Belviro;

namespace CrimeLab
{
	public class SceneLoadedInteraction : Interaction
	{
		public void Start()
		{
			Belviro.SceneCapture.SceneCapture.SceneLoaded += Fire;
		}

		private void OnDestroy()
		{
			Belviro.SceneCapture.SceneCapture.SceneLoaded -= Fire;
		}
	}
}
