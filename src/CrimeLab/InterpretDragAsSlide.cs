using UnityEngine;

namespace CrimeLab
{
    public class InterpretDragAsSlide : DragInterpretation
    {
        [SerializeField]
        private Transform m_slideAxis;

        protected override float Interpret(Dragger.Drag drag)
        {
            // Positions are taken in the slide axis's local space, so x is the distance along its
            // right vector.
            var from = m_slideAxis.InverseTransformPoint(drag.from);
            var to = m_slideAxis.InverseTransformPoint(drag.to);

            // what's the dot of the axis with our drag direction?
            var localDirection = m_slideAxis.InverseTransformDirection( (drag.to - drag.from).normalized );

            // This is always local (1,0,0), so the dot equals localDirection.x.
            var localAxis = m_slideAxis.InverseTransformDirection(m_slideAxis.right);

            var dot = Vector3.Dot( localDirection, localAxis );
            Vector3 delta = Vector3.zero;

            // if the arrow is pointing outside a certain cone of the axis, ignore it.
            var isWithin30DegreesOfXAxis = 1 - Mathf.Abs(dot) < 0.3f;
            // also, if the camera is limiting you, it also wont do.
            var isCameraOrientation = drag.planeChoice == Dragger.PlaneChoice.CAMERA_SPACE;

            bool moveSlider = false;

            if (isWithin30DegreesOfXAxis
                || isCameraOrientation)
            {
                moveSlider = true;
            }
            else
            {
                moveSlider = false;
            }

            var blockResult = BlockCamera(moveSlider);

            if (blockResult == false || moveSlider == true)
            {
                delta = to - from;
            }

            // For example, from local (0.2,0,0) to (0.5,0.1,0) this returns 0.3.
            return delta.x;
        }
    }
}
