// SKELETON(postprocess): a camera's post-process stage: holds the source render texture and blits it through a material pass at a downsampled size (the pre-render stage, which renders the scene into _InputTex and reports OnStageUpdated, is still to write).
using UnityEngine;

namespace CrimeLab
{
	public abstract class PostProcessStage : MonoBehaviour
	{
		public PostProcessManager PostProcessor { get; set; }

		public RenderTexture Source { get; set; }

		/// <summary>
		/// Blits Source through the material's pass at 1/downsample of its size; 0 goes back to full size.
		/// </summary>
		public void PerformPass(int downsample, Material material, int pass)
		{
			throw new System.NotImplementedException("skeleton");
		}
	}
}
