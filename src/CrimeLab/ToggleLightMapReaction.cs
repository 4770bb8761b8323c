using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace CrimeLab
{
	/// <summary>
	/// Doesn't use the lighting system like SwitchableLight does - just lights objects off and on
	/// </summary>
	public class ToggleLightMapReaction : Reaction 
	{
		[SerializeField]
		GameObject[] m_objects;

        protected override IEnumerator _React()
        {
            foreach ( var o in m_objects )
            {
                Renderer[] renderers = o.GetComponentsInChildren<Renderer>(true);
                foreach (Renderer r in renderers)
                {
                    r.lightmapIndex = 1 - r.lightmapIndex;
                }
            }
            yield break;
        }
	}
}
