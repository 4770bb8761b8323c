using UnityEngine;

namespace CrimeLab
{
	/// <summary>
	/// A camera's post-process stage: it holds the image the effects work on and blits it through a material's passes.
	/// </summary>
	public abstract class PostProcessStage : MonoBehaviour
	{
		public PostProcessManager PostProcessor { get; set; }

		public RenderTexture Source { get; set; }

		/// <summary>
		/// This is the texture this stage last made. A Source set from outside is never held here,
		/// so PerformPass never releases it.
		/// </summary>
		private RenderTexture m_passTexture;

		/// <summary>
		/// Blits Source through the material's pass into a texture 1/downsample of the screen's size (0: full size), which becomes the Source;
		/// the texture of the stage's previous pass is released.
		/// </summary>
		public void PerformPass(int downsample, Material material, int pass)
		{
			// A downsample of 0 or less counts as 1 (full size). For example, 2 on a 1920x1080
			// screen gives 960x540 (integer division).
			int scale = Mathf.Max(1, downsample);
			RenderTexture destination = new RenderTexture(Screen.width / scale, Screen.height / scale, 0);

			Graphics.Blit(Source, destination, material, pass);
			// The previous texture is released only after the blit, because it may be the Source
			// that was just read.
			if (m_passTexture != null)
			{
				m_passTexture.Release();
			}
			Source = m_passTexture = destination;
		}
	}
}
