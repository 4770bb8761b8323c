using System;
using System.Collections;
using UnityEngine;

namespace CrimeLab
{
	/// <summary>
	/// A backstory prefab: once instantiated it plays its animation, raises BackstoryCompleted at the end and goes.
	/// </summary>
	public class BackstorySequence : MonoBehaviour
	{
		public event Action BackstoryCompleted;

		IEnumerator Start()
		{
			animation.Play();
			yield return StartCoroutine(animation.AwaitFinish());
			if (BackstoryCompleted != null)
			{
				BackstoryCompleted();
			}
			Destroy(gameObject);
		}
	}
}
