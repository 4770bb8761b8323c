// Stand-in for NGUI (Tasharen Entertainment's UI plug-in for Unity): the grid, the scroll view and NGUITools.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>Lays its children out in cells, row by row (or column by column).</summary>
public class UIGrid : MonoBehaviour
{
    public enum Arrangement
    {
        Horizontal,
        Vertical,
    }

    public enum Sorting
    {
        None,
        Alphabetic,
        Horizontal,
        Vertical,
    }

    public Arrangement arrangement = Arrangement.Horizontal;
    public Sorting sorting = Sorting.None;
    // Cells per row (or column); 0 means one unbroken line.
    public int maxPerLine;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public bool hideInactive = true;

    private void Start()
    {
        Reposition();
    }

    /// <summary>Places the children now: cell (x, y) goes to (cellWidth * x, -cellHeight * y), keeping each child's z.</summary>
    public void Reposition()
    {
        var children = new List<Transform>();
        foreach (Transform child in transform)
        {
            if (!hideInactive || child.gameObject.activeSelf)
            {
                children.Add(child);
            }
        }
        IEnumerable<Transform> ordered = children;
        switch (sorting)
        {
            case Sorting.Alphabetic:
                ordered = children.OrderBy(t => t.name, StringComparer.Ordinal);
                break;
            case Sorting.Horizontal:
                ordered = children.OrderBy(t => t.localPosition.x);
                break;
            case Sorting.Vertical:
                ordered = children.OrderByDescending(t => t.localPosition.y);
                break;
        }
        int x = 0;
        int y = 0;
        foreach (Transform t in ordered.ToList())
        {
            float z = t.localPosition.z;
            t.localPosition = arrangement == Arrangement.Horizontal
                ? new Vector3(cellWidth * x, -cellHeight * y, z)
                : new Vector3(cellWidth * y, -cellHeight * x, z);
            if (++x >= maxPerLine && maxPerLine > 0)
            {
                x = 0;
                ++y;
            }
        }
    }
}

/// <summary>A scrollable area. Nothing scrolls in the stand-in, so the content always sits at its start.</summary>
public class UIScrollView : MonoBehaviour
{
    /// <summary>Returns the content to its start position (already there).</summary>
    public void ResetPosition()
    {
    }
}

public static class NGUITools
{
    /// <summary>Sets the layer of the object and all its descendants.</summary>
    public static void SetLayer(GameObject go, int layer)
    {
        go.layer = layer;
        foreach (Transform child in go.transform)
        {
            SetLayer(child.gameObject, layer);
        }
    }
}
