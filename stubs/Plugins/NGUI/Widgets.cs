// Stand-in for NGUI (Tasharen Entertainment's UI plug-in for Unity): the widgets the game's scripts use. Drawing is not rebuilt.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
}

public class UILabel : UIWidget
{
    public string text { get; set; }
}

public class UIProgressBar : MonoBehaviour
{
    public float value { get; set; }
}

public class UISlider : UIProgressBar
{
}
