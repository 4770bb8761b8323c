using UnityEngine;
using System;
using Belviro.Localisation;
using System.Linq;

namespace CrimeLab.Investigation.ClueMatcher
{
    public class ClueMenuDiscoveredCounter : MonoBehaviour
    {
        [SerializeField]
        UILabel m_label;

        void Start()
        {
            var cm = GetComponent<ClueMenu>();
            var loco = NGUILocaliser.Get(m_label);
            loco.SetNamedTextKey("FRONTEND_CLUEMATCHER_CLUESHEADING");

            Action updateCount = () =>
            {
                var discovered = cm.Slots.Where(slot => slot.Clue != null).Count();
                var total = cm.Slots.Count();
                loco.SetStringFormatReplacements(new object[] { discovered, total });                
            };

            updateCount();

            //good enough, dont need events at this point (player can only add, not remove clues at this point)
            cm.ClueViewingChanged += a => updateCount();
        }
    }
}
