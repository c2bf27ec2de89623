using UnityEngine;

/// <summary>
/// Base of a ListController row. The list sets idInList (the data index), then calls
/// InitializeItem once, and UpdateItemContent, UpdateItemHeight and ItemHeight on every refresh.
/// </summary>
public class ListItemInfo : MonoBehaviour
{
    public int idInList = -1;

    [SerializeField] protected float _minimumItemHeight = 1.0f;

    public virtual void InitializeItem()
    {
    }

    public virtual void UpdateItemContent()
    {
    }

    public virtual void UpdateItemHeight()
    {
    }

    public virtual float ItemHeight()
    {
        return _minimumItemHeight;
    }
}
