// Stand-in for NGUI's scroll view parts: centring the content on a child, and laying children out
// in a row. No dragging.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
    public delegate void OnDragNotification();

    [NonSerialized] public OnDragNotification onStoppedMoving;
}

/// <summary>
/// Sits on the scroll content; the content's parent holds the UIScrollView.
/// </summary>
public class UICenterOnChild : MonoBehaviour
{
    public GameObject centeredObject { get; private set; }

    /// <summary>
    /// Moves the content so the target sits at the scroll view's centre, then tells the scroll view
    /// it stopped moving.
    /// </summary>
    public void CenterOn(Transform target)
    {
        Transform view = transform.parent;
        Vector3 offset = view.position - target.position;
        offset.z = 0f;
        transform.position = transform.position + offset;
        centeredObject = target.gameObject;
        UIScrollView scrollView = view.GetComponent<UIScrollView>();
        if (scrollView != null && scrollView.onStoppedMoving != null)
        {
            scrollView.onStoppedMoving();
        }
    }
}

public class UIWrapContent : MonoBehaviour
{
    public int itemSize = 100;
    public int minIndex;
    public int maxIndex;

    public void SortAlphabetically()
    {
        List<Transform> children = new List<Transform>();
        for (int i = 0; i < transform.childCount; i++)
        {
            children.Add(transform.GetChild(i));
        }
        children = children.OrderBy(child => child.name, StringComparer.Ordinal).ToList();
        for (int i = 0; i < children.Count; i++)
        {
            children[i].SetSiblingIndex(i);
        }
        WrapContent();
    }

    /// <summary>
    /// Puts child i at (i * itemSize, 0, 0).
    /// </summary>
    public void WrapContent()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).localPosition = new Vector3(i * itemSize, 0f, 0f);
        }
    }
}
