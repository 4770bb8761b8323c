/*
 * Holds lightmap atlas size and resolution settings; each Size value equals its pixel size, so
 * casting gives 512, 1024 or 2048.
 */
using UnityEngine;
using Belviro;

namespace CrimeLab.Lightmapping {
	public class MainSceneLightmapInfo : MonoBehaviour {
		public enum Size {
			SIZE_512 = 512,
			SIZE_1024 = 1024,
			SIZE_2048 = 2048,
		}
		
		[SerializeField]
		Size m_size = Size.SIZE_512;
		
		[SerializeField]
		int m_resolution = 20;
		
		public Size AtlasSize { get { return m_size; } }
		public int Resolution { get { return m_resolution; } }
	}
}
