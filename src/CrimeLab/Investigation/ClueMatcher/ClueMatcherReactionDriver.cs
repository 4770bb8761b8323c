/*
 * Fires the opened reaction as soon as Start runs. Fires the close-button reaction on each click
 * of the matcher's close button, using an NGUI event listener.
 */
using UnityEngine;

namespace CrimeLab.Investigation.ClueMatcher
{
    public class ClueMatcherReactionDriver : MonoBehaviour
    {
        [SerializeField]
        CompoundReaction m_opened;

        [SerializeField]
        CompoundReaction m_closeButtonClicked;

        void Start()
        {
            ReactionDriver.Fire(m_opened, this);
            var matcher = GetComponent<ClueMatcher>();

            var listener = UIEventListener.Get(matcher.CloseButton.gameObject);
            listener.onClick += go =>
            {
                ReactionDriver.Fire(m_closeButtonClicked, this);
            };
        }
    }
}
