/*
 * Pushes highlight data from a CharacterHighlight source into this object's materials just before
 * each render, so shaders can light the character from a specular anchor and a diffuse anchor.
 */
using UnityEngine;

namespace CrimeLab
{
	[ExecuteInEditMode]
	public class CharacterHighlightReciever :
		MonoBehaviour
	{
		public CharacterHighlight Source;

		private void Awake()
		{
			Renderer renderer = this.transform.GetComponent<Renderer>();
			// Except in the editor outside play mode, swaps the shared materials for this
			// renderer's own copies, so the per-render writes below change only this object.
			if (renderer && !(Application.isEditor && !Application.isPlaying))
			{
				renderer.sharedMaterials = renderer.materials;
			}
		}

		private void OnWillRenderObject()
		{
			Renderer renderer = this.transform.GetComponent<Renderer>();
			if (renderer && this.Source)
			{
			    float specIntensity = 0.0f;
				float diffIntensity = 0.0f;
				Transform specAnchor = this.Source.SpecularAnchor;
				Transform diffAnchor = this.Source.DiffuseAnchor;

				// An inactive source still updates both anchor positions but leaves both
				// intensities at zero.
				if (this.Source.Active)
				{
					specIntensity = this.Source.SpecularIntensity;
					diffIntensity = this.Source.DiffuseIntensity;
				}
				
				var materials = renderer.sharedMaterials;
				foreach (Material material in materials)
				{
					if (material)
					{
						material.SetVector("_HighlightPosition0", specAnchor.position);
						material.SetFloat("_HighlightIntensity0", specIntensity);

						material.SetVector("_HighlightPosition1", diffAnchor.position);
						material.SetFloat("_HighlightIntensity1", diffIntensity);
					}
				}
			}
		}
	}
}
