using System;
using Belviro.Core;
using UnityEngine;

namespace CrimeLab
{
	/// <summary>
	/// The service that holds the graphics quality level the game runs at: 0 is the lowest.
	/// </summary>
	public class QualityManager : SingletonBehaviour
	{
		[SerializeField]
		private int m_quality = 5;

		// SKELETON(framework): (previous, current) quality; to be raised when the quality level changes (nothing changes it yet).
		public event Action<int, int> QualityChanged;

		public int Quality
		{
			get { return m_quality; }
		}
	}
}
