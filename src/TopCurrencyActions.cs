/*
 * Drives the top bar: two currency counters with icons placed left of their text, a boost icon and
 * the player portrait. Start subscribes to both currencies' textChanged events and OnDestroy
 * unsubscribes; each change sets the text and moves its icon. Update polls the active drink
 * timestamp every frame to show or hide the boost icon. OnEnable loads the portrait once.
 */
using System;
using ixreLia.UI;
using UnityEngine;

public class TopCurrencyActions : MonoBehaviour
{
    public Text2D currency1Text;
    public Text2D currency2Text;
    public GameObject currency1Icon;
    public GameObject currency2Icon;

    public GameObject iconBoost;
    
    public SpriteRenderer portraitSpriteRenderer;

    private bool firstTimeProfilePictureLoad = false;

    public void CurrencyAddClick(ITouchable sender, TouchAndMouse touch)
    {
        // Opens the store on the stored previousStoreTab, cast to a tab type.
        DialogsManager.instance.ShowDialogStore((PersistentDataStructures.StoreOffersListType)AllPersistentInfo.instance.previousStoreTab);
    }

    public void Currency1AddClick(ITouchable sender, TouchAndMouse touch)
    {
        DialogsManager.instance.ShowDialogStore(PersistentDataStructures.StoreOffersListType.SoftCurency);
    }

    public void Currency2AddClick(ITouchable sender, TouchAndMouse touch)
    {
        DialogsManager.instance.ShowDialogStore(PersistentDataStructures.StoreOffersListType.HardCurrency);
    }

    public void Currency1Changed(string newValue)
    {
        currency1Text.text = newValue;
        // The icon sits 0.35 units past the measured text width: a width of 1.2 puts it at x =
        // -1.55.
        currency1Icon.transform.localPosition =
            new Vector3(-currency1Text.MeasureStringWidth() - 0.35f, currency1Icon.transform.localPosition.y, currency1Icon.transform.localPosition.z);
    }

    public void Currency2Changed(string newValue)
    {
        currency2Text.text = newValue;
        currency2Icon.transform.localPosition =
            new Vector3(-currency2Text.MeasureStringWidth() - 0.35f, currency2Icon.transform.localPosition.y, currency2Icon.transform.localPosition.z);
    }

    public void Start()
    {
        AllPersistentInfo.instance.currency1.textChanged += Currency1Changed;
        AllPersistentInfo.instance.currency2.textChanged += Currency2Changed;
    }

    public void OnDestroy()
    {
        AllPersistentInfo.instance.currency1.textChanged -= Currency1Changed;
        AllPersistentInfo.instance.currency2.textChanged -= Currency2Changed;
    }

    public void UpdateProfilePicture(Texture2D userPortraitTex)
    {
        float originalPortraitSize = portraitSpriteRenderer.sprite.bounds.size.x;
        // Pixels per unit of texture width divided by the old sprite width keeps the portrait's
        // size: a 256-pixel texture replacing a 2-unit sprite gives 128, so the new sprite is also
        // 2 units wide, pivoted at its centre.
        Sprite newSprite = Sprite.Create(userPortraitTex, new Rect(0f, 0f, userPortraitTex.width, userPortraitTex.height), new Vector2(0.5f, 0.5f), userPortraitTex.width / originalPortraitSize);
        portraitSpriteRenderer.sprite = newSprite;
    }

    public void PortraitClick(ITouchable sender, TouchAndMouse touch)
    {
        GlobalGameStateManager.instance.stateMessage = TStateMessage.ShowAccountInfoScreen;
    }

    private void OnEnable()
    {
        // Only the first enable loads the portrait; later changes need a direct
        // UpdateProfilePicture call.
        if (!firstTimeProfilePictureLoad)
        {
            firstTimeProfilePictureLoad = true;
            UpdateProfilePicture(ManageAccountInfoScreenActions.userPortraitTex);
        }
    }

    public void Update()
    {
        // The icon is shown while the stored drink timestamp minus timeDelta lies after the
        // current UTC ticks. Checking activeSelf first means SetActive is only called on a change.
        if (!iconBoost.activeSelf)
        {
            if ((AllPersistentInfo.instance.userInfo.activeDrinkTimestamp- PersistentDataStructures.TimeDelta.timeDelta) > DateTime.UtcNow.Ticks)
            {
                iconBoost.SetActive(true);
            }
        }
        else
        {
            if ((AllPersistentInfo.instance.userInfo.activeDrinkTimestamp - PersistentDataStructures.TimeDelta.timeDelta) <= DateTime.UtcNow.Ticks)
            {
                iconBoost.SetActive(false);
            }
        }
    }
}
