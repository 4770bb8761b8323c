// Part of the stand-in for Unity's UnityEngine: the values a coroutine may yield.
namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    /// <summary>Returned by StartCoroutine; yielding it waits until that coroutine has finished.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal bool m_done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_seconds;

        public WaitForSeconds(float seconds)
        {
            m_seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>A scene load in progress (Application.LoadLevelAsync); yielding it waits until the scene is loaded.</summary>
    public class AsyncOperation : YieldInstruction
    {
        internal readonly string m_levelName;

        internal AsyncOperation(string levelName)
        {
            m_levelName = levelName;
        }

        public bool isDone { get; internal set; }
    }
}
