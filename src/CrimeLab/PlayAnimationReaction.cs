/*
 * Plays a named clip on an Animation when fired and keeps the reaction running until the clip
 * stops. Start throws if the Animation or clip is missing, or if the clip is not on that
 * Animation. It can also subscribe a one-shot listener that ends the running loop early.
 */
using System;
using UnityEngine;
using System.Collections;
using Belviro;
using Belviro.SceneCapture;
using Fabric;

namespace CrimeLab
{
	public class PlayAnimationReaction : Reaction
	{
		
		[SerializeField]
		Animation m_anim;

		[SerializeField]
		AnimationClip m_clip;

		[SerializeField]
		int m_layerIndex;

		[SerializeField]
		private ScalarProperty m_positionProperty;

		[SerializeField]
		private Interaction m_interactionToBreakAnimLoop;
		private bool m_breakFromInteraction;

		public void Start()
		{
			base.Start();

			if (m_anim == null)
			{
				throw new ApplicationException(string.Format("Missing Animation on \"{0}\"", gameObject.name));
			}

			if (m_clip == null)
			{
				throw new ApplicationException(string.Format("Missing AnimationClip on {0}", gameObject.name));
			}

			
			bool hasClip = m_anim[m_clip.name] != null;
			if (!hasClip)
			{
				throw new ApplicationException(string.Format("Anim \"{0}\" does not have clip \"{1}\", for reaction \"{2}\"", m_anim.name, m_clip.name, gameObject.name));
			}

			if (m_interactionToBreakAnimLoop != null)
			{
				// The delegate is declared before it is assigned so it can unsubscribe itself on
				// the first interaction.
				Action loopBreaker = null;
				loopBreaker = () =>
				{
					m_breakFromInteraction = true;
					m_interactionToBreakAnimLoop.Interacted -= loopBreaker;
				};
				m_interactionToBreakAnimLoop.Interacted += loopBreaker;
			}
		}
		
		protected override IEnumerator _React()
		{
			var anim = m_anim ?? this.animation;

			// Does nothing, and completes at once, when the object is inactive or the Animation is
			// already playing.
			if ( anim.gameObject.activeInHierarchy && 
				 !anim.isPlaying)
            {
				var state = anim[m_clip.name];
				state.layer = m_layerIndex;
				anim.Play(m_clip.name);
				while (anim.isPlaying)
				{
                    // While paused, the clip's speed is held at zero and the loop yields until the
                    // pause clears, then speed is restored to 1.
                    if (PauseButton.IsPaused)
                    {
                        state.speed = 0.0f;

                        while (PauseButton.IsPaused)
                        {
                            yield return null;
                        }
                        state.speed = 1.0f;
                    }
					if (m_positionProperty != null)
					{
						// Reports progress as a fraction of the clip length; for example, time 1.5
						// of a 3 second clip reports 0.5.
						m_positionProperty.NotifyChanged(state.time / state.length);
					}
					
					if (m_breakFromInteraction)
					{
						yield break;
					}
					
					yield return null;
				}
            }
		}
		
	}
}
