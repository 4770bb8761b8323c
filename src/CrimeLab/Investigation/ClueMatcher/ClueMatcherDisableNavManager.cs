/*
 * Keeps navigation disabled for as long as each clue matcher from the sibling factory exists. A
 * disable request is taken when the factory reports a matcher, and it is disposed when that
 * matcher's game object is destroyed.
 */
using UnityEngine;

namespace CrimeLab.Investigation.ClueMatcher
{
    public class ClueMatcherDisableNavManager : MonoBehaviour
    {
        private void Start()
        {
            var navMan = FindObjectOfType<NavigationManager>();
            var factory = GetComponent<ClueMatcherFactory>();
            
            factory.ClueMatcherCreated += cm =>
            {
                var disableNavigation = navMan.RequestDisable();

                Belviro.Core.ComponentEvents.Get(cm.gameObject).Destroyed += () =>
                {
                    disableNavigation.Dispose();
                    disableNavigation = null;
                };
            };
        }
    }
}
