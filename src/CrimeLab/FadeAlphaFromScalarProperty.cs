/*
 * Drives a renderer's alpha from a scalar property, keeping the material's starting RGB and using
 * each changed value as alpha.
 */
using UnityEngine;

namespace CrimeLab
{
    public class FadeAlphaFromScalarProperty : MonoBehaviour
    {
        [SerializeField]
        private ScalarProperty m_property;
        [SerializeField]
        private Renderer m_renderer;

        private Color m_originalColor;
        private Material m_material;

        private void Start()
        {
            m_material = m_renderer.material;
            m_originalColor = m_material.color;

            // The RGB comes from the colour read once in Start, so any later RGB change made
            // elsewhere is overwritten on the next change.
            m_property.PropertyChanged += (x) =>
            {
                m_material.color = new Color(m_originalColor.r, m_originalColor.g, m_originalColor.b, x);
            };
        }
    }
}
