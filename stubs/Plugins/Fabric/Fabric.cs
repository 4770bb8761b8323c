// Stand-in for Fabric (Tazman-Audio's audio middleware for Unity): there is no sound device here, so a posted event
// is written to the log.
using System.Collections.Generic;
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

    // Added for FabricPrefabLoaderReaction (skeleton stage): Fabric's manager, which loads audio prefabs into its
    // hierarchy and unloads them. With no sound device here, loading and unloading are only logged.
    public class FabricManager : MonoBehaviour
    {
        public static FabricManager Instance { get; private set; }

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

        public bool LoadAsset(string prefabName, string hierarchyLocation)
        {
            Debug.Log("Fabric: load " + prefabName + " at " + hierarchyLocation);
            return true;
        }

        public void UnloadAsset(string hierarchyName, bool immediate)
        {
            Debug.Log("Fabric: unload " + hierarchyName);
        }
    }

    // Added for FabricPrefabUnloader (skeleton stage): Fabric's pool of audio sources. Nothing plays here, so no
    // source is ever allocated.
    public class AudioSourcePool
    {
        private static readonly AudioSourcePool s_instance = new AudioSourcePool();

        private readonly List<AudioSource> m_allocated = new List<AudioSource>();

        public static AudioSourcePool Instance
        {
            get { return s_instance; }
        }

        public IEnumerable<AudioSource> AllocatedList
        {
            get { return m_allocated; }
        }
    }
}
