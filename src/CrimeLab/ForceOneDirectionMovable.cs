/*
 * Makes a movable one-way: after every move its Min is set to the current Value, so it cannot be
 * wound back past any position it has reached.
 */
using UnityEngine;

namespace CrimeLab
{
    /// <summary>
    /// you cannot wind movables backwards.
    /// </summary>
    public class ForceOneDirectionMovable : MonoBehaviour
    {
        [SerializeField]
        private Movable m_movable;

        private void Start()
        {
            m_movable.Moved += () =>
            {
                m_movable.Min = m_movable.Value;
            };
        }
    }
}
