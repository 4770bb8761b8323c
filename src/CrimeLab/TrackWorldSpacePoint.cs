using UnityEngine;

namespace CrimeLab {
    public class TrackWorldSpacePoint : MonoBehaviour {
        Camera m_worldCam;
        Camera m_uiCam;
        Transform m_worldSpacePoint;

        public void Setup(Transform wsp, Camera uiCam) {
            m_worldSpacePoint = wsp;
            m_worldCam = Camera.main;
            m_uiCam = uiCam;
        }

        public void Update() {
            Vector3 pos = m_worldCam.WorldToViewportPoint(m_worldSpacePoint.position);
            bool isBehind = pos.z < 0.0f;
            
            if (isBehind)
                pos = new Vector3(-2.0f, 1.0f);      // put off-screen and up high

            //tracked objects are rotated/scaled, but the point of tracking is that our resultant value needs to be unscaled
            pos = m_uiCam.ViewportToWorldPoint(pos);
            transform.position = pos;

            
            //not needed any more, but for legacy reasons i needed tomaintain this fix due textures from when this class was first used
            Vector3 localPos = transform.localPosition;
            localPos.z = 0.0f;
            transform.localPosition = localPos;    
        }
    }
}
