// Stand-in for TextFx (a Unity plug-in that animates text): the effect component on a text object. Nothing is drawn; it
// keeps the text it is given and, as TextFx's animation does, plays for its time from Start, then does its finish action.
using System.Collections;
using UnityEngine;

public enum ON_FINISH_ACTION
{
    NONE,
    DESTROY_OBJECT,
}

public class EffectManager : MonoBehaviour
{
    // Prefab data: the length of its animation, and what happens to the object at the end.
    public float m_duration = 1f;
    public ON_FINISH_ACTION m_on_finish_action = ON_FINISH_ACTION.NONE;

    public string Text { get; private set; }

    public void SetText(string text, bool forceUpdate)
    {
        Text = text;
    }

    private IEnumerator Start()
    {
        yield return new WaitForSeconds(m_duration);
        if (m_on_finish_action == ON_FINISH_ACTION.DESTROY_OBJECT)
        {
            Destroy(gameObject);
        }
    }
}
