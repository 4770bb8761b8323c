/*
 * Poses an object at a fixed time of a clip when fired, by sampling the clip rather than playing
 * it. Start throws if the Animation or clip is missing, or if the clip is not on that Animation.
 */
using System;
using UnityEngine;
using System.Collections;

namespace CrimeLab
{
	public class SetAnimationTimeReaction : Reaction
	{
		
		[SerializeField]
		Animation m_anim;
		
		[SerializeField]
		AnimationClip m_clip;
		
		[SerializeField]
		float m_targetTime;
		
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
		}
		
		protected override IEnumerator _React()
		{
			var anim = m_anim ?? this.animation;

			// Inactive objects are left unposed and the reaction finishes at once; otherwise it
			// completes one frame after sampling.
			if (anim.gameObject.activeInHierarchy)
            {
				anim.gameObject.SampleAnimation(m_clip, m_targetTime);
				yield return null;
            }
		}
	}
}
