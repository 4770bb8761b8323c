/*
 * On Start, parents one object under another: under the runtime identity's object once it
 * resolves, or otherwise under the directly assigned object.
 */
using UnityEngine;
using Belviro.Core;

namespace CrimeLab
{
    public class SetParentOnPlay : MonoBehaviour 
    {
        [SerializeField]
        GameObject m_setThisAsChild;
        
        [SerializeField]
        GameObject m_OfThis;
        
        [SerializeField]
        RuntimeIdentity m_parentRID;
    
        void Start()
        {
            // The runtime identity takes precedence, and m_OfThis is ignored whenever it is set.
            if(m_parentRID != null)
            {
                m_parentRID.WhenResolved(go => {
                    m_setThisAsChild.transform.parent = go.transform;
                });
            }
            else
            {
                if(m_OfThis != null)
                    m_setThisAsChild.transform.parent = m_OfThis.transform;
            }
        }
    }
}
