// Stand-in for Fabric (Tazman-Audio's audio middleware for Unity): there is no sound device here, so a posted event
// is written to the log.
using UnityEngine;

namespace Fabric
{
    public class EventManager : MonoBehaviour
    {
        public static EventManager Instance { get; private set; }

        private void Awake()
        {
            Instance = this;
        }

        private void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }

        public bool PostEvent(string eventName, GameObject parentGameObject)
        {
            Debug.Log("Fabric: " + eventName);
            return true;
        }
    }
}
