/*
 * Fans out: when any reaction in the trigger list starts, every reaction in the target list is
 * fired through the reaction driver, with this component as the source. Start can first append
 * direct-child reactions to the targets, then hooks each trigger's Started event.
 */
using UnityEngine;
using System.Collections.Generic;

namespace CrimeLab
{
    public class MultiTrigger : MonoBehaviour
    {

        [SerializeField]
        List<Reaction> m_Triggers;

        [SerializeField]
        List<Reaction> m_reactionsToTrigger;

        [SerializeField]
        bool m_collectReactionsToTriggerInChildren = true;

        void Start()
        {
            if (m_collectReactionsToTriggerInChildren)
            {
                HashSet<Reaction> reactions = new HashSet<Reaction>(gameObject.GetComponentsInChildren<Reaction>());

                // Keeps only reactions whose parent is this transform, which also drops any
                // reaction on this object itself.
                reactions.RemoveWhere(x => x.transform.parent != this.transform); // do not included Reactions that are 2 levels or more below us

                foreach(Reaction r in reactions)
                {
                    m_reactionsToTrigger.Add(r);
                }
            }


            foreach (Reaction t in m_Triggers)
            {
                Reaction trigger = t;
                trigger.Started += () =>
                {
                    TriggerReactions();
                };
            }
        }

        void TriggerReactions()
        {
            foreach (Reaction r in m_reactionsToTrigger)
            {
                Reaction resp = r;
                ReactionDriver.Fire(resp, this);
            }
        }
    }
}
