/*
 * Anchors this object's UIWidget, with configurable offsets, to a GameObject obtained from a
 * RuntimeIdentity, and re-applies the anchor when the screen size changes. Awake hands ApplyAnchor
 * to the identity as its callback, and Update compares the screen size with the last recorded
 * size.
 */
using UnityEngine;
using Belviro;
using Belviro.Core;
using System;

namespace CrimeLab
{
    public class UIRuntimeIdentityWidget : MonoBehaviour
    {
        [Serializable]
        struct RectSettings
        {
            public int left,right,bottom,top;
        }

        [SerializeField]
        private RuntimeIdentity m_target;

        [SerializeField]
        private RectSettings m_offsets;

        UIWidget m_widget;
        ResolutionManager m_resolutionManager;
        int m_originalWidth,m_originalHeight;
        GameObject m_resolvedTarget = null;

        /// <summary>
        /// The screen size is recorded before the early returns. If the target or the widget is
        /// missing, ApplyAnchor is never registered, m_resolvedTarget stays null and Update does
        /// nothing.
        /// </summary>
        void Awake()
        {
            m_originalWidth = Screen.width;
            m_originalHeight = Screen.height;
    
            if (m_target == null)
            {
                Logging.LogWarning(gameObject.name + ": m_target == null");
                return;
            }

            m_widget = GetComponent<UIWidget>();
            if (m_widget == null)
            {
                Logging.LogWarning(gameObject.name + " requested a UIWidget but couldn't find one");
                return;
            }

            m_target.WhenResolved(ApplyAnchor);
        }

        void ApplyAnchor(GameObject go)
        {
            m_resolvedTarget = go;

            if (m_resolvedTarget == null)
            {
                Logging.LogWarning(gameObject.name + " failed to resolve target");
                return;
            }

            if (m_widget != null)
            {
                // SetAnchor takes left, bottom, right, top, which is not the field order of
                // RectSettings.
                m_widget.SetAnchor(go, m_offsets.left, m_offsets.bottom, m_offsets.right, m_offsets.top);
            }
        }

        void Update()
        {
            int width = Screen.width;
            int height = Screen.height;

            if (width != m_originalWidth || height != m_originalHeight)
            {
                // The stored size is updated only once a target exists, so until then the size
                // check keeps succeeding every frame with no effect.
                if(m_resolvedTarget != null)
                {
                    m_originalWidth = Screen.width;
                    m_originalHeight   = Screen.height;

                    ApplyAnchor(m_resolvedTarget);                   
                }
            }   
        }       
    }
}
