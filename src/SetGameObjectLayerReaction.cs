/*
 * Moves an object to the layer named by m_newLayer when fired, completing after one frame.
 */
using System.Collections;
using UnityEngine;
using CrimeLab;

public class SetGameObjectLayerReaction : Reaction
{
    [SerializeField]
    private GameObject m_object;

	[SerializeField]
	private string m_newLayer;

    protected override IEnumerator _React()
    {
		m_object.layer = LayerMask.NameToLayer(m_newLayer);
		yield return null;
    }
}
