using UnityEngine;

namespace CrimeLab
{
	/// <summary>
	/// The pre-render stage, on the scene camera: the scene renders into a texture that the manager's material takes as
	/// _InputTex, and the effects that work on the scene image (not Composition) then run on it.
	/// </summary>
	[RequireComponent(typeof(Camera))]
	public class PostProcessInjector : PostProcessStage
	{
		private RenderTexture m_sceneTexture;

		void OnPreRender()
		{
			// Recreated whenever the screen size changes, so the scene texture always matches the
			// screen. The old texture is released first so its memory is freed.
			if (m_sceneTexture == null || m_sceneTexture.width != Screen.width || m_sceneTexture.height != Screen.height)
			{
				if (m_sceneTexture != null)
				{
					m_sceneTexture.Release();
				}
				m_sceneTexture = new RenderTexture(Screen.width, Screen.height, 24);
			}

			// From here on the camera draws into the texture instead of the screen.
			camera.targetTexture = m_sceneTexture;
		}

		void OnPostRender()
		{
			if (PostProcessor == null)
			{
				return;
			}

			// The effects' first pass starts from the scene image.
			Source = m_sceneTexture;
			PostProcessor.Material.SetTexture("_InputTex", m_sceneTexture);
			PostProcessor.OnStageUpdated(this);
		}
	}
}
