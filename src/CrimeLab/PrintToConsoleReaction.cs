/*
 * Writes the configured text to the log when fired, completing after one frame.
 */
using System.Collections.Generic;
using UnityEngine;
namespace CrimeLab
{
    public class PrintToConsoleReaction : Reaction
    {
        [SerializeField]
        private string m_text;

        protected override System.Collections.IEnumerator _React()
        {
            Belviro.Logging.Log(m_text);
            yield return null;
        }
    }

}
