/*
 * On each view click reported by the sibling clue menu, creates a tooltip for that view's clue
 * under this transform at unit scale. Clicks with a null view, or a view with no clue, are
 * ignored.
 */
using UnityEngine;

namespace CrimeLab.Investigation.ClueMatcher
{
    public class ClueMenuTooltipListener : MonoBehaviour
    {
        [SerializeField]
        ClueTooltip m_toolTipPrefab;

        [SerializeField]
        float m_up;

        void Start()
        {
            var cm = GetComponent<ClueMenu>();

            cm.ClueViewClicked += (view) =>
            {
                var clue = view != null ? view.Clue : null;

                if (clue == null)
                    return;

                var tt = Instantiate(m_toolTipPrefab) as ClueTooltip;                
                tt.Setup(clue, view);
                tt.transform.parent = transform;
                tt.transform.localScale = Vector3.one;
            };
        }
    }
}
