// SKELETON(labchat): a backstory prefab that plays once instantiated and raises BackstoryCompleted at its end.
using System;
using UnityEngine;

namespace CrimeLab
{
	public class BackstorySequence : MonoBehaviour
	{
		public event Action BackstoryCompleted;
	}
}
