/*
 * Exposes one Transform field for other code to read.
 */
using UnityEngine;

namespace CrimeLab {
    public class InventoryModelOrigin : MonoBehaviour {
        public Transform m_origin;
    }
}
