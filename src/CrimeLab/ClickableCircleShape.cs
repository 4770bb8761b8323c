/*
 * A circular tap zone that tests a tap against each included circle, measuring distance in the
 * horizontal plane and bounding it by a vertical band.
 */
using System;
using UnityEngine;

namespace CrimeLab
{
    [Serializable]
    public class ClickableCircleShape : ClickableShape
    {
        public float m_radius;
        public float m_upperY;
        public float m_lowerY = 0;

        public override Vector3 GetPosition()
        {
            return m_position;
        }
        
        public override bool IsTapWithinShape(Vector3 tapPoint, ref float shortestDistance)
        {
            foreach(ClickableShape shape in m_includedShapes)
            {
                var aShape = shape as ClickableCircleShape;

                // Uses the tap's own y, so distance is horizontal only: for a circle at x 0, z 0
                // with radius 1, a tap at (0.5, 2, 0) is 0.5 away.
                Vector3 pos = new Vector3(aShape.m_position.x, tapPoint.y, aShape.m_position.z);
                float distance = Vector3.Distance(tapPoint, pos);
                // Returns on the first circle that beats shortestDistance, not the nearest one,
                // and lowers shortestDistance for later comparisons; the y bounds are exclusive.
                if (distance < shortestDistance && distance < aShape.m_radius && 
                    tapPoint.y > aShape.m_lowerY && tapPoint.y < aShape.m_upperY)
                
                {
                    shortestDistance = distance;
                    return true;
                }
            }

            return false;
        }
    }
}
