/*
 * Holds the icon and description widgets of an inventory description box.
 */
using UnityEngine;

namespace CrimeLab
{
    public class InventoryItemDescriptionBox : MonoBehaviour
    {
        public UITexture m_icon;
        public UILabel m_description;
    }
}
