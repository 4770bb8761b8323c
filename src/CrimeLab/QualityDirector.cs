/*
 * Drives one named setting from a hidden, serialized scale that depends on the quality level. At
 * start the scale is 1 if the quality meets the limit. Later changes blend named animation clips
 * when the quality crosses exactly onto or off the limit.
 */
using UnityEngine;

namespace CrimeLab
{
    public class QualityDirector : PostProcessDirector
    {
        [SerializeField]
        public string m_scaleName = string.Empty;

        [HideInInspector]
        [SerializeField]
        public float m_effectScale = 0;
        QualityManager m_qualityManager = null;

        [SerializeField]
        public int m_qualityLimit = 1;

        void Start()
        {
            // A missing manager leaves the scale at its serialized value and subscribes to
            // nothing.
            m_qualityManager = Belviro.Core.SingletonManager.Get<QualityManager>();

            if (m_qualityManager != null)
            {
                m_qualityManager.QualityChanged += OnQualityChanged;

                if (m_qualityManager.Quality >= m_qualityLimit)
                {
                    m_effectScale = 1;
                }
            }
        }

        void OnDestroy()
        {
            if (m_qualityManager != null)
            {
                m_qualityManager.QualityChanged -= OnQualityChanged;
                m_qualityManager = null;
            }
        }

        void OnQualityChanged(int previous, int current)
        {
            // With limit 1, a change from 0 to 1 enables and a change from 1 to 0 disables. A
            // change from 0 to 2 triggers neither.
            if (previous < current && current == m_qualityLimit)
            {
                animation.Blend("QualityDirectorEnableEffect");
            }
            else if (previous > current && previous == m_qualityLimit)
            {
                animation.Blend("QualityDirectorDisableEffect");
            }
        }

        /// <summary>
        /// Scale 0 makes the setting exactly m_effectScale, whatever any earlier director did to
        /// it.
        /// </summary>
        public override void OnProcess(PostProcessManager settings)
        {
            settings.Modify(m_scaleName, 0.0f, m_effectScale);
        }
    }
}
