/*
 * Keeps one row per item that the itemCount callback reports and scrolls them inside a fixed view
 * height. Rebuild creates or destroys rows to match the count, refreshes each row through its
 * ListItemInfo, and stores each row's height. SetScroll then clamps the scroll offset, and
 * PositionItems places the rows and switches off the ones outside the view. The scrollbar and the
 * touch drag handlers on each row both end in SetScroll. InitializeList must run first, because
 * UpdateList does nothing until it has stored the count callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ixreLia.UI;

/// <summary>
/// Vertical list with one row per data item, made from itemPrefab under itemsHolder. listItems[i]
/// shows data index i. Rows scroll by dragging them or the scrollbar; rows outside the visible
/// height (scrollbar.height, or visibleHeight without a scrollbar) are deactivated.
/// </summary>
public class ListController : MonoBehaviour
{
    public GameObject itemPrefab;
    public Transform itemsHolder;
    public GameObject listBackground;
    public Scrollbar2D scrollbar;
    public float topBorderHeight;
    public float botBorderHeight;
    public float visibleHeight = 10.0f;

    /// <summary>
    /// Parallel to _itemHeights: both lists always grow and shrink together, so index i of one
    /// matches index i of the other.
    /// </summary>
    [NonSerialized] public List<GameObject> listItems = new List<GameObject>();
    /// <summary>Sum of the row heights, without the borders.</summary>
    [NonSerialized] public float height;

    private readonly List<float> _itemHeights = new List<float>();
    private Func<int> _itemCount;
    private Action<ITouchable, TouchAndMouse> _onItemClick;
    private float _scroll;
    private float _dragStartScroll;
    private float _dragStartY;
    private GameObject _draggedItem;

    /// <summary>
    /// Rows are shown and hidden against this height, and the background is sized to it.
    /// </summary>
    private float viewHeight { get { return scrollbar != null ? scrollbar.height : visibleHeight; } }
    private Transform holder { get { return itemsHolder != null ? itemsHolder : transform; } }

    public void InitializeList(Func<int> itemCount, Action<ITouchable, TouchAndMouse> onItemClick = null, int firstVisibleItem = 0)
    {
        // Removes the rows of any earlier initialization, so calling this again starts from an
        // empty list.
        DestroyList();
        _itemCount = itemCount;
        _onItemClick = onItemClick;
        if (scrollbar != null)
        {
            // Removing before adding keeps one subscription when InitializeList runs more than
            // once.
            scrollbar.onValueChanged -= OnScrollbarChanged;
            scrollbar.onValueChanged += OnScrollbarChanged;
        }
        Rebuild(firstVisibleItem);
    }

    /// <summary>Recounts the items, adds or removes rows and refreshes every row; -1 keeps the scroll position.</summary>
    public void UpdateList(int firstVisibleItem = -1)
    {
        if (_itemCount != null)
            Rebuild(firstVisibleItem);
    }

    public void DestroyList()
    {
        while (listItems.Count > 0)
            RemoveLastItem();
        height = 0;
        _scroll = 0;
        _draggedItem = null;
        if (scrollbar != null)
        {
            scrollbar.maxValue = 0;
            scrollbar.currentValue = 0;
        }
    }

    private void RemoveLastItem()
    {
        GameObject item = listItems[listItems.Count - 1];
        listItems.RemoveAt(listItems.Count - 1);
        _itemHeights.RemoveAt(_itemHeights.Count - 1);
        if (item != null)
        {
            item.SetActive(false);
            Destroy(item);
        }
    }

    private void Rebuild(int firstVisibleItem)
    {
        // A negative count is treated as zero, which removes every row.
        int count = Mathf.Max(0, _itemCount());
        while (listItems.Count > count)
            RemoveLastItem();

        for (int i = 0; i < count; i++)
        {
            // Existing rows are reused; only new rows get InitializeItem and the touch handlers.
            bool isNew = i >= listItems.Count;
            if (isNew)
            {
                listItems.Add(CreateItem());
                _itemHeights.Add(0);
            }
            ListItemInfo info = listItems[i].GetComponent<ListItemInfo>();
            // A row without ListItemInfo keeps its stored height, which is 0 for a new row.
            if (info == null)
                continue;
            info.idInList = i;
            // Handlers are set before the first UpdateItemContent, which copies them to the row's slots.
            if (isNew)
            {
                info.InitializeItem();
                WireTouches(listItems[i]);
            }
            info.UpdateItemContent();
            info.UpdateItemHeight();
            _itemHeights[i] = info.ItemHeight();
        }

        height = 0;
        // The scroll becomes the sum of the heights above firstVisibleItem. With heights 2, 3, 1
        // and firstVisibleItem 2, it is 5. An index of -1, or one past the end, never matches, so
        // the scroll stays as it was.
        for (int i = 0; i < _itemHeights.Count; i++)
        {
            if (firstVisibleItem == i)
                _scroll = height;
            height += _itemHeights[i];
        }

        if (listBackground != null)
        {
            SpriteSliced background = listBackground.GetComponent<SpriteSliced>();
            if (background != null)
                background.height = Mathf.Min(height, viewHeight) + topBorderHeight + botBorderHeight;
        }
        SetScroll(_scroll);
    }

    private GameObject CreateItem()
    {
        GameObject item = (GameObject)Instantiate(itemPrefab, holder.position, holder.rotation);
        item.transform.parent = holder;
        // The prefab's own scale is restored after parenting, since the holder's scale would
        // otherwise apply to it.
        item.transform.localScale = itemPrefab.transform.localScale;
        item.SetActive(true);
        return item;
    }

    private void WireTouches(GameObject item)
    {
        TouchableGameObject touchable = item.GetComponent<TouchableGameObject>();
        if (touchable == null)
            return;
        touchable.onClick = _onItemClick;
        touchable.sendDragEvents = true;
        touchable.onDragStart = ItemDragStart;
        touchable.onDragMove = ItemDragMove;
        touchable.onDragEnd = ItemDragEnd;
    }

    private void SetScroll(float value)
    {
        // For rows totalling 6 in a view of 4, the scroll can range over 0 to 2; a list shorter
        // than the view cannot scroll.
        float maxValue = Mathf.Max(0, height - viewHeight);
        _scroll = Mathf.Clamp(value, 0, maxValue);
        if (scrollbar != null)
        {
            scrollbar.maxValue = maxValue;
            scrollbar.currentValue = _scroll;
        }
        PositionItems();
    }

    private void PositionItems()
    {
        // top is a row's upper edge, measured down from the top of the view. With scroll 2 and
        // heights 2, 3, 1, the tops are -2, 0 and 3.
        float top = -_scroll;
        for (int i = 0; i < listItems.Count; i++)
        {
            GameObject item = listItems[i];
            if (item == null)
                continue;
            Vector3 position = item.transform.localPosition;
            item.transform.localPosition = new Vector3(position.x, -(topBorderHeight + top), position.z);
            // The 0.001 margin hides rows that only touch an edge. In the example with a view of
            // 4, row 0 ends exactly at 0 and is hidden, while rows 1 and 2 are shown.
            bool inView = top + _itemHeights[i] > 0.001f && top < viewHeight - 0.001f;
            // The dragged row keeps its active state until ItemDragEnd clears _draggedItem and
            // positions the rows again.
            if (inView != item.activeSelf && item != _draggedItem)
                item.SetActive(inView);
            top += _itemHeights[i];
        }
    }

    private void OnScrollbarChanged(float value)
    {
        SetScroll(value);
    }

    private float TouchYInList(TouchAndMouse touch)
    {
        // Without any camera, the raw screen y is used instead.
        Camera cam = InputManager.instance != null ? InputManager.instance.cameraForInputDepth : Camera.main;
        if (cam == null)
            return touch.position.y;
        // Unprojects the touch at the holder's depth into holder space, so y is in the same units
        // as the row heights.
        float distance = Mathf.Abs(holder.position.z - cam.transform.position.z);
        return holder.InverseTransformPoint(cam.ScreenToWorldPoint(new Vector3(touch.position.x, touch.position.y, distance))).y;
    }

    private void ItemDragStart(ITouchable sender, TouchAndMouse touch)
    {
        _draggedItem = ((Component)sender).gameObject;
        // The sender may be a child of a row, so parents are walked up to the row itself; the
        // result is null if no list row is found.
        while (_draggedItem != null && !listItems.Contains(_draggedItem))
            _draggedItem = _draggedItem.transform.parent != null ? _draggedItem.transform.parent.gameObject : null;
        _dragStartScroll = _scroll;
        // Backdated by this move, so the movement that started the drag scrolls too.
        TouchAndMouse previous = touch;
        previous._isReal = false;
        previous._position = touch.position - touch.deltaPosition;
        _dragStartY = TouchYInList(previous);
    }

    private void ItemDragMove(ITouchable sender, TouchAndMouse touch)
    {
        // Moving the finger up by 1.5 raises the scroll by 1.5, so the rows follow the finger. The
        // clamp in SetScroll then caps the value.
        SetScroll(_dragStartScroll + TouchYInList(touch) - _dragStartY);
    }

    private void ItemDragEnd(ITouchable sender, TouchAndMouse touch)
    {
        if (touch.touchWasReal)
            ItemDragMove(sender, touch);
        _draggedItem = null;
        // Positioning again now shows or hides the row that was dragged.
        PositionItems();
    }
}
