/*
 * Tap target shaped as a rectangle on the X/Z plane, limited in height by a Y band.
 * IsTapWithinShape walks the included shapes and returns on the first one whose rectangle and band
 * contain the tap while its centre is nearer than the caller's running shortest distance, so later
 * shapes are not compared.
 */
using System;
using UnityEngine;

namespace CrimeLab
{
	[Serializable]
    public class ClickableRectShape : ClickableShape
    {
        public float m_upperY = 0.0f;
        public float m_lowerY = 0.0f;
        public float m_width;
        public float m_breadth;

        public override Vector3 GetPosition()
        {
            if(m_lookAtThisOnExit != null)
            {
                return m_lookAtThisOnExit.position;
            }

			// Centre of the rectangle at the base height: position (2,0,4) with width 6 and
			// breadth 2 gives (5,0,5).
			return new Vector3(m_position.x + m_width*0.5f, m_position.y, m_position.z + m_breadth*0.5f);
        }

        public override bool IsTapWithinShape(Vector3 tapPoint, ref float shortestDistance)
        {
            foreach(ClickableShape shape in m_includedShapes)
            {
                var aShape = shape as ClickableRectShape;

                // The centre is taken at the tap's own height, so the distance is horizontal only.
                Vector3 pos = new Vector3(aShape.m_position.x + aShape.m_width*0.5f, tapPoint.y, aShape.m_position.z + aShape.m_breadth*0.5f);
                float distance = Vector3.Distance(tapPoint, pos);
                if (distance < shortestDistance)
                {
                    Vector2 tap2D = new Vector2(tapPoint.x, tapPoint.z);
                    Rect rect = new Rect(aShape.m_position.x, aShape.m_position.z, aShape.m_width, aShape.m_breadth);
                    // The Y bounds are strict, so with both left at 0 no tap can pass.
                    if (rect.Contains(tap2D) && tapPoint.y > aShape.m_lowerY && tapPoint.y < aShape.m_upperY)
                    {
                        // Writing the distance back means any later test against this value needs
                        // a closer hit.
                        shortestDistance = distance;
                        return true;
                    }
                }
            }
			
			return false;
        }
    }
}
