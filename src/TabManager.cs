/*
 * Keeps at most one of a set of GUIButton2D tabs selected and raises onTabChange with the new
 * index when the selection changes. Awake routes every tab's click to TabClick, which maps the
 * clicked button to its index.
 */
using ixreLia.UI;
using UnityEngine;

public class TabManager : MonoBehaviour
{
    public GUIButton2D[] tabs;

    [Action(typeof(void), typeof(int))]
    public ActionAssigner onTabChangeAssigner;
    public System.Action<int> onTabChange;

    void Awake()
    {
        if (onTabChangeAssigner != null) onTabChangeAssigner.MyAwake();
        for (int i = 0; i < tabs.Length; ++i)
        {
            tabs[i].onClick = TabClick;
        }
    }

    void TabClick(ITouchable sender, TouchAndMouse touch)
    {
        ActivateTab((GUIButton2D)sender);
    }

    public int currentTabId
    {
        get
        {
            for (int i = 0; i < tabs.Length; ++i)
            {
                // Returns the first selected index, or -1 when none is selected, for example after
                // DeactivateTabs.
                if (tabs[i].selected) return i;
            }
            return -1;
        }
    }

    public void ActivateTab(int tabId)
    {
        // Activating the tab that is already selected does nothing and fires no event.
        if (!tabs[tabId].selected)
        {
            for (int i = 0; i < tabs.Length; ++i)
            {
                tabs[i].selected = false;
            }
            tabs[tabId].selected = true;
            if (onTabChange != null) onTabChange(tabId);
        }
    }

    public void DeactivateTabs()
    {
        for (int i = 0; i < tabs.Length; ++i)
        {
            tabs[i].selected = false;
        }
    }

    /// <summary>
    /// A button that is not in tabs is ignored.
    /// </summary>
    public void ActivateTab(GUIButton2D tab)
    {
        for (int i = 0; i < tabs.Length; ++i)
        {
            if (tabs[i] == tab)
            {
                ActivateTab(i);
                return;
            }
        }
    }

}
