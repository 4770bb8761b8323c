using UnityEngine;

namespace CrimeLab
{
    /// <summary>
    /// Returns the number of degrees turned by a drag.
    /// </summary>
    public class InterpretDragAsTurn : DragInterpretation
    {
        [SerializeField]
        private Transform m_pivot;

        protected override float Interpret(Dragger.Drag drag)
        {
            // operate in local space
            var from = m_pivot.InverseTransformPoint(drag.from);
            var to = m_pivot.InverseTransformPoint(drag.to);

            // discard the z's - we have on on

            from.z = 0.0f;
            to.z = 0.0f;

            // angle between these two vectors.
            // first normalize
            var localNormFrom = from.normalized;
            var localNormTo = to.normalized;
            // local space is relative, which is what's nice about this
            // cross product in local space and you have an axis of rotation.
            var crossed = Vector3.Cross(localNormFrom, localNormTo);

            // angle between these is arc sin of the crossed product
            var angle = Mathf.Rad2Deg * Mathf.Asin(crossed.magnitude);

            // if the dot is negative, then they (and hopefully the crossed) are aligned
            var isOpposites = Vector3.Dot(localNormFrom, localNormTo) < 0f;

            if (isOpposites)
            {
                // their alignment was good, it just started at 90, was the larger delta it
                // could be due to how we calculate cross products.
                angle = 90 + (90 - angle);
            }

            var shouldFlip = Vector3.Dot(crossed, Vector3.forward) < 0f;

            // positive is going to be a particular direction - neg will be the other.
            if (shouldFlip)
            {
                angle *= -1;
            }

            // and we need to flip them if we are drawing a neg Z normal.
            var shouldFlip2 = Vector3.Dot(drag.ray.direction, drag.plane.normal) >= 0f;

            if (shouldFlip2)
            {
                angle *= -1;
            }

            return angle;
        }
    }
}
