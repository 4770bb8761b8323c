// Stand-in for TextFx (a Unity plug-in that animates text): the effect component on a text object. Nothing is drawn;
// it keeps the text it is given.
using UnityEngine;

public class EffectManager : MonoBehaviour
{
    public string Text { get; private set; }

    public void SetText(string text, bool forceUpdate)
    {
        Text = text;
    }
}
