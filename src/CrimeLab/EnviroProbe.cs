/*
 * Editor helper that bakes the scene into m_OutputCubemap from this object's position. It moves
 * the main camera here for the render and then puts it back.
 */
using UnityEngine;
using Belviro;

namespace CrimeLab
{
	public class EnviroProbe : MonoBehaviour
	{
		[SerializeField]
		private Cubemap m_OutputCubemap;

		[ContextMenu("Rebake Cubemap")]
		private void Rebake()
		{
			var mainCamera = Camera.main;
			var position = mainCamera.transform.position;
			mainCamera.transform.position = transform.position;

			mainCamera.RenderToCubemap(m_OutputCubemap);

			mainCamera.transform.position = position;
		}

		private void OnValidate()
		{
			// Re-tagging on every validate keeps the probe an editor-only object, so it is left
			// out of builds.
			gameObject.tag = "EditorOnly";
		}
	}
}
