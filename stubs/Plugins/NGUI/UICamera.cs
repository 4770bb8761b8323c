// Stand-in for NGUI (Tasharen Entertainment's UI plug-in for Unity): UICamera, the event system. It takes the host's pointer
// and touches from UnityEngine.Input, finds the collider under them through the UI and scene cameras (highest depth first,
// each with its event mask), and sends OnPress, OnClick, OnDoubleClick, OnDragStart, OnDrag, OnDragOver, OnDragOut, OnDrop
// and OnDragEnd by name to the objects concerned, and a copy of each to the generic event handler.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UICamera : MonoBehaviour
{
    /// <summary>One finger, or the mouse, from press to release.</summary>
    public class MouseOrTouch
    {
        public Vector2 pos;
        public Vector2 delta;
        public Vector2 totalDelta;
        public GameObject current;
        public GameObject pressed;
        public GameObject dragged;
        public Camera pressedCam;
        public bool dragStarted;
        internal bool down;
        internal GameObject over;
        internal GameObject clicked;
        internal float clickTime;
    }

    private const float c_doubleClickTime = 0.25f;
    private static readonly List<UICamera> s_cameras = new List<UICamera>();
    private static readonly Dictionary<int, MouseOrTouch> s_touches = new Dictionary<int, MouseOrTouch>();

    public LayerMask eventReceiverMask = -1;
    public float mouseDragThreshold = 4f;
    public float touchDragThreshold = 40f;

    /// <summary>The object that receives a copy of every event; set by the scene.</summary>
    public static GameObject genericEventHandler;

    public static MouseOrTouch currentTouch { get; private set; }
    public static int currentTouchID { get; private set; }
    public static Camera currentCamera { get; private set; }
    public static RaycastHit lastHit { get; private set; }
    public static GameObject hoveredObject { get; private set; }

    /// <summary>The UICamera that handles input: the enabled one with the highest camera depth.</summary>
    public static UICamera eventHandler
    {
        get { return s_cameras.FirstOrDefault(c => c.enabled && c.gameObject.activeInHierarchy); }
    }

    public static Camera mainCamera
    {
        get { return eventHandler != null ? eventHandler.camera : null; }
    }

    /// <summary>Fingers (and mouse buttons) that are down.</summary>
    public static int touchCount
    {
        get { return s_touches.Values.Count(t => t.down); }
    }

    /// <summary>The touch with that id: -1 is the left mouse button, 0 and up are fingers.</summary>
    public static MouseOrTouch GetTouch(int id)
    {
        MouseOrTouch touch;
        if (!s_touches.TryGetValue(id, out touch))
        {
            touch = new MouseOrTouch();
            s_touches[id] = touch;
        }
        return touch;
    }

    private void OnEnable()
    {
        s_cameras.Add(this);
        s_cameras.Sort((a, b) => b.camera.depth.CompareTo(a.camera.depth));
    }

    private void OnDisable()
    {
        s_cameras.Remove(this);
        if (s_cameras.Count == 0)
        {
            s_touches.Clear();
        }
    }

    private void Update()
    {
        if (eventHandler != this)
        {
            return;
        }
        if (Input.touchCount > 0)
        {
            for (int i = 0; i < Input.touchCount; i++)
            {
                var touch = Input.GetTouch(i);
                Process(touch.fingerId, touch.position, touch.phase == TouchPhase.Began,
                    touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled, touchDragThreshold);
            }
        }
        else if (Input.GetMouseButton(0) || Input.GetMouseButtonUp(0))
        {
            Process(-1, Input.mousePosition, Input.GetMouseButtonDown(0), Input.GetMouseButtonUp(0), mouseDragThreshold);
        }
    }

    private static void Process(int id, Vector2 pos, bool pressed, bool unpressed, float dragThreshold)
    {
        var touch = GetTouch(id);
        touch.delta = pressed ? Vector2.zero : pos - touch.pos;
        touch.pos = pos;
        currentTouch = touch;
        currentTouchID = id;
        touch.current = Raycast(pos) ? hoveredObject : null;

        if (pressed)
        {
            touch.down = true;
            touch.pressed = touch.dragged = touch.current;
            touch.pressedCam = currentCamera;
            touch.dragStarted = false;
            touch.totalDelta = Vector2.zero;
            Notify(touch.pressed, "OnPress", true);
        }
        else if (touch.pressed != null && touch.delta != Vector2.zero)
        {
            currentCamera = touch.pressedCam;
            touch.totalDelta += touch.delta;
            if (!touch.dragStarted && touch.totalDelta.magnitude > dragThreshold)
            {
                touch.dragStarted = true;
                Notify(touch.dragged, "OnDragStart", null);
            }
            if (touch.dragStarted)
            {
                if (touch.current != touch.over)
                {
                    Notify(touch.over, "OnDragOut", touch.dragged);
                    Notify(touch.current, "OnDragOver", touch.dragged);
                    touch.over = touch.current;
                }
                Notify(touch.dragged, "OnDrag", touch.delta);
            }
        }

        if (unpressed)
        {
            touch.down = false;
            if (touch.pressed != null)
            {
                currentCamera = touch.pressedCam;
                Notify(touch.pressed, "OnPress", false);
                if (touch.dragStarted)
                {
                    if (touch.current != touch.dragged)
                    {
                        Notify(touch.current, "OnDrop", touch.dragged);
                    }
                    Notify(touch.dragged, "OnDragEnd", null);
                }
                else if (touch.current == touch.pressed)
                {
                    bool isDouble = touch.clicked == touch.pressed && Time.time - touch.clickTime < c_doubleClickTime;
                    touch.clicked = touch.pressed;
                    touch.clickTime = Time.time;
                    Notify(touch.pressed, "OnClick", null);
                    if (isDouble)
                    {
                        Notify(touch.pressed, "OnDoubleClick", null);
                    }
                }
            }
            touch.pressed = touch.dragged = touch.over = null;
            touch.dragStarted = false;
        }
    }

    /// <summary>Finds the collider under the screen point, trying the cameras from the highest depth down.</summary>
    private static bool Raycast(Vector2 pos)
    {
        RaycastHit hit;
        Camera cam;
        if (Raycast(pos, out hit, out cam))
        {
            lastHit = hit;
            hoveredObject = hit.collider.gameObject;
            currentCamera = cam;
            return true;
        }
        hoveredObject = null;
        currentCamera = mainCamera;
        return false;
    }

    /// <summary>The collider under the point through the event cameras, the one drawn last first.</summary>
    internal static bool Raycast(Vector2 pos, out RaycastHit hit, out Camera cam)
    {
        foreach (var handler in s_cameras)
        {
            cam = handler.camera;
            if (!handler.enabled || cam == null || !cam.enabled || !cam.gameObject.activeInHierarchy)
            {
                continue;
            }
            if (Physics.Raycast(cam.ScreenPointToRay(pos), out hit, cam.farClipPlane - cam.nearClipPlane, cam.cullingMask & handler.eventReceiverMask))
            {
                return true;
            }
        }
        hit = new RaycastHit();
        cam = null;
        return false;
    }

    private static void Notify(GameObject go, string message, object value)
    {
        if (go == null)
        {
            return;
        }
        go.SendMessage(message, value, SendMessageOptions.DontRequireReceiver);
        if (genericEventHandler != null && genericEventHandler != go)
        {
            genericEventHandler.SendMessage(message, value, SendMessageOptions.DontRequireReceiver);
        }
    }
}
