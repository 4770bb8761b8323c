// Stand-in for NGUI (Tasharen Entertainment's UI plug-in for Unity): drag and drop. A UIDragDropItem that is dragged
// (or, with cloneOnDrag, a copy of it under the UIDragDropRoot) follows the pointer with its collider off, so the
// object under the pointer gets OnDragOver/OnDragOut and OnDrop; a copy is removed when the drag ends.
using UnityEngine;

public class UIDragDropItem : MonoBehaviour
{
    public enum Restriction
    {
        None,
        Horizontal,
        Vertical,
    }

    public Restriction restriction = Restriction.None;
    public bool cloneOnDrag = false;

    private bool m_dragging;

    private void OnDragStart()
    {
        var touch = UICamera.currentTouch;
        float x = Mathf.Abs(touch.totalDelta.x);
        float y = Mathf.Abs(touch.totalDelta.y);
        if (restriction == Restriction.Vertical && x > y || restriction == Restriction.Horizontal && y > x)
        {
            return;
        }

        var item = this;
        if (cloneOnDrag)
        {
            var clone = (GameObject)Instantiate(gameObject);
            clone.transform.parent = UIDragDropRoot.root != null ? UIDragDropRoot.root : transform.parent;
            clone.transform.position = transform.position;
            clone.transform.localScale = transform.localScale;
            item = clone.GetComponent<UIDragDropItem>();
            touch.dragged = clone;
        }
        item.m_dragging = true;
        item.SetCollider(false);
    }

    private void OnDrag(Vector2 delta)
    {
        var cam = UICamera.currentCamera;
        if (!m_dragging || cam == null)
        {
            return;
        }
        var pos = UICamera.currentTouch.pos;
        float depth = cam.WorldToScreenPoint(transform.position).z;
        transform.position += cam.ScreenToWorldPoint(new Vector3(pos.x, pos.y, depth))
            - cam.ScreenToWorldPoint(new Vector3(pos.x - delta.x, pos.y - delta.y, depth));
    }

    private void OnDragEnd()
    {
        if (!m_dragging)
        {
            return;
        }
        m_dragging = false;
        SetCollider(true);
        if (cloneOnDrag)
        {
            Destroy(gameObject);
        }
    }

    private void SetCollider(bool on)
    {
        var col = collider;
        if (col != null)
        {
            col.enabled = on;
        }
    }
}

/// <summary>Where dragged copies are put while they are dragged.</summary>
public class UIDragDropRoot : MonoBehaviour
{
    public static Transform root;

    private void OnEnable()
    {
        root = transform;
    }

    private void OnDisable()
    {
        if (root == transform)
        {
            root = null;
        }
    }
}

/// <summary>Marks an object whose drags scroll the UIScrollView it sits in.</summary>
public class UIDragScrollView : MonoBehaviour
{
}
