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

    // Fabric's manager, kept across scene loads: it loads audio prefabs from the resources into its hierarchy, where each is
    // named "<hierarchy location>_<prefab name>", and unloads them by that name. With no sound device here, it only keeps
    // and logs the names.
    public class FabricManager : MonoBehaviour
    {
        private readonly List<string> m_loaded = new List<string>();

        public static FabricManager Instance { get; private set; }

        private void Awake()
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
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
            string name = hierarchyLocation + "_" + prefabName.Substring(prefabName.LastIndexOf('/') + 1);
            m_loaded.Add(name);
            Debug.Log("Fabric: loaded " + name + " from " + prefabName);
            return true;
        }

        public void UnloadAsset(string hierarchyName, bool immediate)
        {
            if (m_loaded.Remove(hierarchyName))
            {
                Debug.Log("Fabric: unloaded " + hierarchyName);
            }
            else
            {
                Debug.LogWarning("Fabric: nothing loaded at " + hierarchyName);
            }
        }
    }

    // Fabric's pool of audio sources, which live under the FabricManager; a source that is playing has a clip.
    public class AudioSourcePool
    {
        private static readonly AudioSourcePool s_instance = new AudioSourcePool();

        public static AudioSourcePool Instance
        {
            get { return s_instance; }
        }

        public IEnumerable<AudioSource> AllocatedList
        {
            get { return FabricManager.Instance != null ? FabricManager.Instance.GetComponentsInChildren<AudioSource>() : new AudioSource[0]; }
        }
    }
}
