using System;
using Belviro.Core;
using UnityEngine;

namespace CrimeLab
{
	/// <summary>
	/// The service that holds the graphics quality level the game runs at (0 is the lowest): it steps the level down one at
	/// a time while the frame rate stays low, and back up while it stays high.
	/// </summary>
	public class QualityManager : SingletonBehaviour
	{
		[SerializeField]
		private int m_quality = 5;

		[SerializeField]
		private int m_highestQuality = 5;

		[SerializeField]
		private float m_lowFrameRate = 20f;

		[SerializeField]
		private float m_highFrameRate = 28f;

		[SerializeField]
		private float m_samplePeriod = 2f;

		private float m_sampledTime = 0f;
		private int m_sampledFrames = 0;

		public event Action<int, int> QualityChanged;

		public int Quality
		{
			get { return m_quality; }
		}

		void Update()
		{
			m_sampledTime += Time.deltaTime;
			++m_sampledFrames;

			if (m_sampledTime < m_samplePeriod)
			{
				return;
			}

			float frameRate = m_sampledFrames / m_sampledTime;
			m_sampledTime = 0f;
			m_sampledFrames = 0;

			int previous = m_quality;

			if (frameRate < m_lowFrameRate && m_quality > 0)
			{
				--m_quality;
			}
			else if (frameRate > m_highFrameRate && m_quality < m_highestQuality)
			{
				++m_quality;
			}

			if (m_quality != previous && QualityChanged != null)
			{
				QualityChanged(previous, m_quality);
			}
		}
	}
}
