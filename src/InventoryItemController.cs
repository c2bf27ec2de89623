/*
 * Binds one inventory slot button to an item. InitializeItem either fills the slot with an owned
 * item's id, count and icon, or empties it; emptying stashes the button's click sound and pressed
 * sprite so a later fill can restore them. ItemSlotPosition lays slots out in two rows between two
 * anchor transforms.
 */
using PersistentDataStructures;
using UnityEngine;
using ixreLia.UI;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Utils;

public class InventoryItemController : MonoBehaviour
{
    public GameObject quantityFrame;
    public GameObject infoIcon;

    private string _sound;
    private Sprite _downSprite;

    /// <summary>
    /// -1 marks an empty slot; InitializeItem resets it whenever the item is null or has no owned
    /// count.
    /// </summary>
    private int _id = -1;
    public int id
    {
        get { return _id; }
    }

    public int quantity
    {
        get { return quantityFrame.GetComponent<QuantityFrameController>().quantity; }
        set { quantityFrame.GetComponent<QuantityFrameController>().quantity = value; }
    }

    public static Vector3 ItemSlotPosition(int itemPositionNumber, Transform itemButtonStart, Transform itemButtonEnd, float positionZ = 0, int maxItemCount = 14)
    {
        // Integer division pairs slots into columns. With the default of 14 slots, slot 5 is
        // column 2 of 0..6, giving t = 2/6.
        var x = Mathf.Lerp(itemButtonStart.position.x, itemButtonEnd.position.x, (float)(itemPositionNumber / 2) / (float)(maxItemCount / 2 - 1));
        // Even slots use the start anchor's row and odd slots use the end anchor's row.
        var y = itemPositionNumber % 2 == 0 ? itemButtonStart.position.y : itemButtonEnd.position.y;
        return new Vector3(x, y, positionZ);
    }

    public void InitializeItem(Item item = null)
    {
        GUIButton2D_SecondLayer button = GetComponent<GUIButton2D_SecondLayer>();
        if (item != null && item.GetOwnedItemCount() > 0)
        {
            _id = item.id;
            quantity = item.GetOwnedItemCount();
            Sprite icon = VisualItemsLoader.LoadItemIcon(item);
            // This and the sprite check below restore only what the empty branch removed.
            if (button.clickSound == null)
                button.clickSound = _sound;
            if (button.downSprite == button.upSprite)
                button.downSprite = _downSprite;
            button.secondLayer.sprite = icon;
            button.secondLayerDownSprite = icon;
            button.secondLayerUpSprite = icon;
        }
        else
        {
            _id = -1;
            quantity = 0;
            // The inequality guard stops a second empty call from overwriting the saved pressed
            // sprite with the up sprite.
            if (button.downSprite != button.upSprite)
            {
                _downSprite = button.downSprite;
                button.downSprite = button.upSprite;
            }
            if (button.clickSound != null)
            {
                _sound = button.clickSound;
                button.clickSound = null;
            }
            button.secondLayer.sprite = null;
            button.secondLayerDownSprite = null;
            button.secondLayerUpSprite = null;
        }
    }
}
