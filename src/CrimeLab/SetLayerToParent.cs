/*
 * At Start, copies the parent's layer onto this object through NGUITools.SetLayer; an object
 * without a parent keeps its own layer.
 */
using UnityEngine;

namespace CrimeLab
{
    public class SetLayerToParent : MonoBehaviour
    {
        // Use this for initialization
        void Start()
        {
            if (transform.parent != null)
            {
                int parentLayer = transform.parent.gameObject.layer;
                NGUITools.SetLayer(gameObject, parentLayer);
            }
        }
    }
}
