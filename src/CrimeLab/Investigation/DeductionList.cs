/*
 * Exposes an inspector-assigned list of deductions to other components as an enumerable sequence.
 */
using System.Collections.Generic;
using Belviro;
using Belviro.Core;
using Belviro.SceneCapture;
using UnityEngine;

namespace CrimeLab.Investigation
{
    // the list of deductions
    public class DeductionList : MonoBehaviour
    {
        [SerializeField]
        private List<Deduction> m_deductions;

        public IEnumerable<Deduction> Deductions { get { return m_deductions; } }
    }
}
