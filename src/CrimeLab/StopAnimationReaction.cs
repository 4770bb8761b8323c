using System.Collections;
using UnityEngine;

namespace CrimeLab
{
    // there is probably a more general anim reaction that supports play/stop/etc, so this should be deprecated.
    public class StopAnimationReaction : Reaction
    {
        [SerializeField]
        private Animation m_animationController;

        [SerializeField]
        private AnimationClip m_animationClip;

        public void Start()
        {
            base.Start();
            ASSERT.NotNull( m_animationController, "Missing animation controller on " + gameObject.name );
            ASSERT.NotNull( m_animationClip, "Missing animation clip on " + gameObject.name );
        }

        protected override IEnumerator _React()
        {
            m_animationController.Stop( m_animationClip.name );
            yield break;
        }
    }
}
