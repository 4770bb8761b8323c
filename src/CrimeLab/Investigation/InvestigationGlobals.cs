/*
 * Exposes a prefab for evidence icons, assigned in the inspector, through a read-only property for
 * other code to fetch.
 */
using UnityEngine;

namespace CrimeLab.Investigation
{
    public class InvestigationGlobals : MonoBehaviour
    {
        #region Fields

        [SerializeField]
        GameObject m_evidenceIconPrefab;

        #endregion Fields

        #region Methods

        public GameObject EvidenceIconPrefab
        {
            get { return m_evidenceIconPrefab; }
        }

        #endregion Methods
    }
}
