/*
 * Base type for components that adjust shared settings each frame once the manager has reset them.
 */
using UnityEngine;

namespace CrimeLab
{
    public abstract class PostProcessDirector : MonoBehaviour
    {
        public abstract void OnProcess(PostProcessManager manager);
    }
}
