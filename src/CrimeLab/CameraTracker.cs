/*
 * Every frame copies the target camera's local position, rotation, scale and enabled state onto
 * this object's camera, so that camera mirrors the target.
 */
using UnityEngine;

namespace CrimeLab
{
    public class CameraTracker : MonoBehaviour 
    {
        [SerializeField]
        Camera m_targetCamera;
    
        void Update()
        {
            camera.transform.localPosition = m_targetCamera.transform.localPosition;
            camera.transform.localRotation = m_targetCamera.transform.localRotation;
            camera.transform.localScale = m_targetCamera.transform.localScale;
            camera.enabled = m_targetCamera.enabled;
        }
    }
}
