using System;
using CrimeLab.Investigation;
using UnityEngine;
using Belviro.Core;
using Belviro;
using Belviro.SceneCapture;

namespace CrimeLab.Investigation.ClueMatcher
{
    /// <summary>
    /// Analysis dialog that closes itself once the question's analysis completes.
    /// </summary>
    public class AnalysisDialog : MonoBehaviour
    {
        /// <summary>
        /// Fired when the analysis dialog is destroyed.
        /// </summary>
        public event Action Destroyed;

        /// <summary>
        /// Sets the parameters of the analysis dialog.
        /// </summary>
        public void Setup(Question q)
        {
            Action goAway = () => Destroy(gameObject);

            q.AnalysisCompleted += goAway;
            Destroyed += () => q.AnalysisCompleted -= goAway;
        }

        public void OnDestroy()
        {
            if (Destroyed != null)
                Destroyed();
        }
    }
}
