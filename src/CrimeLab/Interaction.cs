using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CrimeLab
{
    /// <summary>
    /// General class for various types of interactions. Subclass this when describing a specific interaction
    /// between objects and the target.
    /// </summary>
    public class Interaction : MonoBehaviour
    {
		/// <summary>
		/// If true, will use events even if the object is not currently visible.
		/// </summary>
		protected bool m_fireBaseEventsWhenDisabled;
    	
        /// <summary>
        /// Occurs whenever the behaviour has interacted with its activator.
        /// </summary>
        public event Action Interacted;

		/// <summary>
		/// Called by Fire() before the interaction is sent out. It is also called while the behaviour is disabled
		/// when m_fireBaseEventsWhenDisabled is set, even though no interaction will then be sent.
		/// </summary>
		protected virtual void BaseEvents()
		{
			
		}

        /// <summary>
        /// Fires the interaction.
        /// </summary>
        protected void Fire()
        {

			if (gameObject.activeInHierarchy == false || enabled == false)
			{
				if (!m_fireBaseEventsWhenDisabled)
					return;
			}

	        BaseEvents();
	        
	        if (gameObject.activeInHierarchy == false || enabled == false)
		        return;
	        
            StartCoroutine(FireFlow());
        }

        /// <summary>
        /// Sends out notification about the interaction. Called by Fire().
        /// </summary>
        private IEnumerator FireFlow()
        {
			//relegated to the coroutine
			if (Interacted != null)
				Interacted();

            yield break;
        }
    }
}
