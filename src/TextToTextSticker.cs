/*
 * Places this object's Text2D just after another Text2D and keeps it there as that text changes.
 * Start and every textChanged event of stickTo run Stick, then SetMaxTextWidth, then
 * SetColliderWidth. That order matters because the width limit depends on the new position, and
 * the collider depends on the new width.
 */
using UnityEngine;
using ixreLia.UI;

public class TextToTextSticker : MonoBehaviour
{
    public bool horizontalStick;
    public Text2D stickTo;
    public float padding;
    
    public bool setMaxTextWidth;
    public float maxEndPosition;
    
    public bool setColliderWidth;

    private Text2D stickerObject;
    private BoxCollider boxCollider;
    /// <summary>
    /// Extra collider width beyond the text frame, measured once in Awake and kept whenever the
    /// frame is resized.
    /// </summary>
    private float expandColliderBy;

    void Awake()
    {
        if (stickerObject == null ) stickerObject = GetComponent<Text2D>();
        if (boxCollider == null && setColliderWidth)
        {
            boxCollider = GetComponent<BoxCollider>();
            expandColliderBy = boxCollider.size.x - stickerObject.frame.width;
        }
        // Re-lays out this text on every change of stickTo's text.
        stickTo.textChanged += (string newString) =>
        {   
            Stick();
            SetMaxTextWidth();
            SetColliderWidth();
        };
    }

    // Use this for initialization
    void Start()
    {
        Stick();
        SetMaxTextWidth();
        SetColliderWidth();
    }
    
    private void Stick()
    {
        if (horizontalStick)
        {
            Vector3 myPosition = stickerObject.transform.position;
            // Example: stickTo at x=1 with a measured width of 2.5 and padding 0.2 puts this text
            // at x=3.7.
            myPosition.x = stickTo.transform.position.x + stickTo.MeasureStringWidth() + padding;
            stickerObject.transform.position = myPosition;
        }

    }
    
    private void SetMaxTextWidth()
    {
        if (setMaxTextWidth)
        {
            // Abs gives a positive width on either side: maxEndPosition 6 with the text at 3.7
            // gives a frame width of 2.3.
            float maxTextWidth = Mathf.Abs(maxEndPosition - stickerObject.transform.position.x);

            Rect tempRect = stickerObject.frame;
            tempRect.width = maxTextWidth;
            stickerObject.frame = tempRect;
        }
    }

    private void SetColliderWidth()
    {
        if (setColliderWidth)
        {
            Vector3 newColliderSize = boxCollider.size;
            newColliderSize.x = stickerObject.frame.width + expandColliderBy;
            boxCollider.size = newColliderSize;

            Vector3 newColliderCenter = boxCollider.center;
            // Frame width 2 plus an extra 0.4 gives size 2.4 centred at 1, so the collider reaches
            // 0.2 past each end of the frame.
            newColliderCenter.x = stickerObject.frame.width / 2f;
            boxCollider.center = newColliderCenter;
        }
    }

}
