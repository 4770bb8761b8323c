/*
 * Marker on a collider whose Intensity scales the glare GlareDirector counts when one of its rays
 * hits it.
 */
using UnityEngine;

namespace CrimeLab
{
    public class GlareEmissionZone : MonoBehaviour
    {
        public float Intensity = 1.618f;
    }
}
