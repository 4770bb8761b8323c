/*
 * Estimates how much of the view falls on glare emitters and turns that into bloom, brightness,
 * contrast and blur offsets. A 17×17 grid of rays spans the camera's field of view, and each ray
 * is weighted by a normalised Gaussian built in Start. Each frame casts only one row's worth of
 * rays and leaves the other cells at their last values. The summed estimate is smoothed over time
 * before the curves map it to setting offsets.
 */
using System.Linq;

using UnityEngine;

namespace CrimeLab
{
    public class GlareDirector : PostProcessDirector
    {
        [System.NonSerialized]
        const int m_filterRadius = 17;

        /// <summary>
        /// Smoothed glare estimate carried between frames; the curves are evaluated at this value.
        /// </summary>
        [System.NonSerialized]
        float m_glareScale;

        /// <summary>
        /// Next grid cell to sample, wrapping from 288 back to 0.
        /// </summary>
        [System.NonSerialized]
        int m_sampleIndex = 0;

        [SerializeField]
        AnimationCurve m_bloomCurve = new AnimationCurve();

        [SerializeField]
        AnimationCurve m_contrastCurve = new AnimationCurve();

        [SerializeField]
        AnimationCurve m_brightnessCurve = new AnimationCurve();

        [SerializeField]
        AnimationCurve m_blurCurve = new AnimationCurve();

        [SerializeField]
        LayerMask m_raycastLayers = new LayerMask();

        /// <summary>
        /// Row-major grid: index i is row i / 17 and column i % 17, so i = 20 is row 1, column 3.
        /// </summary>
        [System.NonSerialized]
        float[] m_sampleWeight = new float[m_filterRadius * m_filterRadius];

        [System.NonSerialized]
        float[] m_sampleValue = new float[m_filterRadius * m_filterRadius];

        public GlareDirector()
        {
        }

        /// <summary>
        /// The weight is the product of a row coefficient and a column coefficient, and the weights
        /// are then divided by their total so they sum to 1.
        /// </summary>
        void Start()
        {
            float weightSum = 0;

            for (int i = 0; i < m_sampleWeight.Length; ++i)
            {
                // Integer division happens before the float conversion, so this is the whole row
                // number.
                float chi = GaussianCoefficient(i / m_filterRadius);
                float phi = GaussianCoefficient(i % m_filterRadius);

                m_sampleWeight[i] = chi * phi;
                weightSum += m_sampleWeight[i];
            }

            for (int i = 0; i < m_sampleWeight.Length; ++i)
            {
                m_sampleWeight[i] /= weightSum;
            }
        }

        /// <summary>
        /// Each call casts 17 rays starting at m_sampleIndex, so all 289 cells are refreshed every
        /// 17 frames. The sum mixes fresh and older cells.
        /// </summary>
        float ComputeGlareFactor(Transform view)
        {
            float aperture = view.camera.fieldOfView;

            // Sixteen steps cover the full aperture. At 60°, increment is 3.75°, column 0 yaws
            // −30° and column 16 yaws +30°.
            float increment = aperture / (m_filterRadius - 1);

            for (int i = 0; i < m_filterRadius; ++i)
            {
                float value = 0.0f;

                Quaternion xAxisRotation = Quaternion.AngleAxis((m_sampleIndex % m_filterRadius) * increment - aperture / 2f, view.up);
                Quaternion yAxisRotation = Quaternion.AngleAxis((m_sampleIndex / m_filterRadius) * increment - aperture / 2f, view.right);

                Ray ray = new Ray(view.position, xAxisRotation * yAxisRotation * view.forward);

                RaycastHit hit = new RaycastHit();

                // A miss, or a hit on anything without a GlareEmissionZone, stores 0 and clears
                // that cell's old value.
                if (Physics.Raycast(ray, out hit, float.MaxValue, m_raycastLayers.value))
                {
                    GlareEmissionZone zone = hit.transform.GetComponent<GlareEmissionZone>();

                    if (zone)
                    {
                        value = m_sampleWeight[m_sampleIndex] * zone.Intensity;
                    }
                }

                m_sampleValue[m_sampleIndex] = value;

                if (++m_sampleIndex >= m_sampleValue.Length)
                {
                    m_sampleIndex = 0;
                }
            }

            return m_sampleValue.Sum();
        }

        public override void OnProcess(PostProcessManager manager)
        {
            if (!gameObject.activeInHierarchy) { return;  }

            float glareValue = ComputeGlareFactor(manager.PreRenderStage.transform);

            // This is an exponential approach rather than a jump; at 60 fps each frame moves about
            // 3% of the remaining gap.
            m_glareScale = Mathf.Lerp(m_glareScale, glareValue, Time.deltaTime * 2);

            // The bloom curve result is negated, so more glare lowers bloom by that amount.
            manager.Modify("Bloom", 1, -m_bloomCurve.Evaluate(m_glareScale));
            manager.Modify("Brightness", 1, m_brightnessCurve.Evaluate(m_glareScale));
            manager.Modify("Contrast", 1, m_contrastCurve.Evaluate(m_glareScale));
            manager.Modify("Blurriness", 1, m_blurCurve.Evaluate(m_glareScale));
        }

        /// <summary>
        /// Bell curve centred on 7.5 with a gentle falloff. n = 0 gives exp(−0.5 × 0.5²) ≈ 0.88,
        /// and n = 7.5 gives 1.
        /// </summary>
        float GaussianCoefficient(float n)
        {
            float median = 7.5f;

            float step = 0.25f / (median * 0.5f);

            return Mathf.Exp(-0.5f * Mathf.Pow(step * (n - median), 2f));
        }
    }
}
