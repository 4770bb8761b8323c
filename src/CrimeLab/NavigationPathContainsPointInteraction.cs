/*
 * Fires this interaction whenever the navigation manager reports a transition to the configured
 * camera point. The handler is added in Start and removed when this object's destroyed event is
 * raised, so the manager stops calling it.
 */
using Belviro.Core;
using UnityEngine;
namespace CrimeLab
{
    public class NavigationPathContainsPointInteraction : Interaction
    {
        [SerializeField]
        private CameraPointBehaviour m_point;

        private NavigationManager m_navManager;

        private void Start()
        {
            m_navManager = GameSpecificGlobals.GameGlobals.m_navigationManager;
            m_navManager.OnTransition += PathContainsPoint;
            ComponentEvents.Get(gameObject).Destroyed += () => { m_navManager.OnTransition -= PathContainsPoint; };
        }

        private void PathContainsPoint(bool pinch, CameraPointBehaviour cpL)
        {
            if (cpL == m_point)
            {
                Fire();
            }
        } 

    }
}
