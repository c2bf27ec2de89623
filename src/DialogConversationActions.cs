/*
 * Shows a monster model beside a speech bubble and steps through one configured conversation, one
 * line at a time. SetDialogParams reads the monster id, importance flag and conversation index
 * from the parameters. It then loads and parents the model, shows the first line and wires the
 * action button so each tap advances through onAction1. When the lines run out,
 * NextConversationLine invokes onAction2 and asks DialogsManager to hide the dialog. The dialog
 * keeps a base Y in defaultPosY and re-applies it minus Camera2DPositioner.deltaY whenever the
 * positioner raises onReposition.
 */
using List;
using System;
using ixreLia.Audio;
using ixreLia.UI;
using UnityEngine;
using UnityEngine.Assertions;

// <summary>
// Active when dialog is displayed on screen.
// Has buttons which the user clicks to close the dialog.
// </summary>
public class DialogConversationActions : MonoBehaviour, IDialogActions
{
    /// <summary>
    /// One conversation; its lines are shown in array order, starting at index 0.
    /// </summary>
    [Serializable]
    public class Conversation
    {
        public string[] conversationLines;
    }

    #region FIELDS_SETUP
    public GameObject actionButton;
    public Transform monsterHolder;
    public SpeechBubble speechBubble;
    public Conversation[] conversations;
    #endregion

    #region IDialogActions_INTERFACE
    public bool isImportant { get; set; }

    public Func<bool> onCancel { get; set; }

    public Func<bool> onAction1 { get; set; }

    public Func<bool> onAction2 { get; set; }

    public Vector3 localPosition
    {
        get
        {
            return transform.localPosition;
        }
        set
        {
            transform.localPosition = value;
        }
    }
    #endregion

    #region BUTTON_CLICK_CALLBACKS
    /// <summary>
    /// The button runs onAction1, not onCancel, and closes the dialog only if that callback returns
    /// true. SetDialogParams installs an onAction1 that returns false, so taps only advance lines
    /// and the closing happens inside NextConversationLine.
    /// </summary>
    void OnCancelClick(ITouchable sender, TouchAndMouse touch)
    {
        bool allow = false;
        if (((IDialog)this).onAction1 != null)
        {
            allow = ((IDialog)this).onAction1();
        }

        if (allow == true)
        {
            DialogsManager.instance.HideDialog(this);
        }
    }
    #endregion

    #region METHODS_REALIZING_IDialogActions_INTERFACE
    public void SetDialogParams(object dialogParameters = null)
    {
        int monsterId = DialogHelper.GetParameter<int>(dialogParameters, "monsterId");
        ((IDialog)this).isImportant = DialogHelper.GetParameter<bool>(dialogParameters, "isImportant");
        int conversationIndex = DialogHelper.GetParameter<int>(dialogParameters, "conversationIndex");

        // The model is placed under monsterHolder with a zero position, no rotation and unit
        // scale, so it sits at the holder's origin however it was loaded.
        currentMonsterVisual = VisualItemsLoader.LoadMonster3DVisual(monsterId, out monsterAnimator);
        monsterAnimator.Play("idle");
        currentMonsterVisual.transform.parent = monsterHolder;
        currentMonsterVisual.transform.localPosition = Vector3.zero;
        currentMonsterVisual.transform.localRotation = Quaternion.identity;
        currentMonsterVisual.transform.localScale = Vector3.one;

        this.conversationIndex = conversationIndex;

        // An index outside conversations, or a conversation with no lines, throws here.
        speechBubble.ShowSpeech(conversations[this.conversationIndex].conversationLines[0]);

        ((IDialog)this).onAction1 = () =>
        {
            NextConversationLine();
            return false;
        };
        actionButton.GetComponent<TouchableGameObject>().onClick = OnCancelClick;

        // Replaces the base Y taken in Awake: with a height of 9 the dialog sits at y 4.5 and x
        // -8, and OnReposition then shifts it by the camera delta.
        var height = 9.0f;
        defaultPosY = height / 2.0f;
        transform.localPosition = new Vector3(-8f, (height / 2.0f), transform.localPosition.z);
        
        OnReposition();
    }
    #endregion

    #region UNITY_METHODS
    public void Awake()
    {
        defaultPosY = transform.localPosition.y;
        Camera2DPositioner.onReposition += OnReposition;
    }

    public void OnDestroy()
    {
        Camera2DPositioner.onReposition -= OnReposition;
    }

    void OnReposition()
    {
        // Only Y changes; for example, a defaultPosY of 4.5 with a deltaY of 1 puts the dialog at
        // y 3.5.
        transform.localPosition = new Vector3(transform.localPosition.x, defaultPosY - Camera2DPositioner.deltaY, transform.localPosition.z);
    }
    #endregion

    #region PRIVATE_METHODS
    void NextConversationLine()
    {
        conversationLineIndex++;
        if (conversationLineIndex < conversations[conversationIndex].conversationLines.Length)
        {
            // About one advance in three also crossfades the monster to its "self" state over 0.1
            // seconds.
            if(UnityEngine.Random.Range(0.0f, 1.0f) > 0.66f)
            {
                monsterAnimator.CrossFade("self", 0.1f);
            }
            speechBubble.ShowSpeech(conversations[conversationIndex].conversationLines[conversationLineIndex]);
        } else
        {
            ((IDialog)this).onAction2?.Invoke();
            DialogsManager.instance.HideDialog(this);
        }
    }
    #endregion

    #region HELPERS
    int conversationLineIndex = 0;
    GameObject currentMonsterVisual = null;
    Animator monsterAnimator = null;
    int conversationIndex = 0;
    float defaultPosY = 0.0f;
    #endregion
}
