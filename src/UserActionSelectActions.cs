using UnityEngine;
using System.Collections.Generic;
#if !NETFX_CORE
using Newtonsoft.Json;				// Newtonsoft.Json
#else
using Windows.Data.Json;
#endif
using ixreLia.UI;
using GameAnalyticsSDK;

public class UserActionSelectActions : MonoBehaviour {

    public GameObject abilityButtons;

    public GUIButton2D_SecondLayer ability1Button;
    public GUIButton2D_SecondLayer ability2Button;
    public GUIButton2D_SecondLayer ability3Button;
    public GUIButton2D_SecondLayer skipTurnButton;
    public GUIButton2D_SecondLayer cookieBoxButton;

    public TouchableGameObject secondClickCatcher;

    public PowerBarController powerBar;
    public CookieBoxController cookieBox;

    public CooldownVisualEffects ability1CooldownMarker;
    public CooldownVisualEffects ability2CooldownMarker;
    public CooldownVisualEffects ability3CooldownMarker;

    public TurnTimeVisualEffects turnTimer;

    PersistentDataStructures.Ability ability1 = null;
    PersistentDataStructures.Ability ability2 = null;
    PersistentDataStructures.Ability ability3 = null;

    [System.NonSerialized]
    public int userActionType;          // 1 - ability, 2 - cookie, 3 - skip turn
    [System.NonSerialized]
    public int userAction = 0;         // if userActionType == 1 => ability id, if == 2 => cookie id, if == 3 => -1
    [System.NonSerialized]
    public float userPower = 0;
    [System.NonSerialized]
    bool powerBarActive;
    
    IPlayer player;

    #region init

    public void InitializeScreen(IPlayer user)
    {
        player = user;

        if (player.ability1_id > 0)
            ability1 = AllPersistentInfo.instance.allAbilities[player.ability1_id];
        else
            ability1 = null;

        if (player.ability2_id > 0)
            ability2 = AllPersistentInfo.instance.allAbilities[player.ability2_id];
        else
            ability2 = null;

        if (player.ability3_id > 0)
            ability3 = AllPersistentInfo.instance.allAbilities[player.ability3_id];
        else
            ability3 = null;

        if (ability1 != null)
        {
            ability1Button.secondLayer.sprite = VisualItemsLoader.LoadAbilityIcon(ability1.icon);
        }
        else
        {
            ability1Button.secondLayer.sprite = VisualItemsLoader.LoadAbilityIcon("none");
        }
        ability1Button.secondLayerUpSprite = ability1Button.secondLayer.sprite;
        ability1Button.secondLayerDownSprite = ability1Button.secondLayer.sprite;

        if (ability2 != null)
        {
            ability2Button.secondLayer.sprite = VisualItemsLoader.LoadAbilityIcon(ability2.icon);
        }
        else
        {
            ability2Button.secondLayer.sprite = VisualItemsLoader.LoadAbilityIcon("none");
        }
        ability2Button.secondLayerUpSprite = ability2Button.secondLayer.sprite;
        ability2Button.secondLayerDownSprite = ability2Button.secondLayer.sprite;

        if (ability3 != null)
        {
            ability3Button.secondLayer.sprite = VisualItemsLoader.LoadAbilityIcon(ability3.icon);
        }
        else
        {
            ability3Button.secondLayer.sprite = VisualItemsLoader.LoadAbilityIcon("none");
        }
        ability3Button.secondLayerUpSprite = ability3Button.secondLayer.sprite;
        ability3Button.secondLayerDownSprite = ability3Button.secondLayer.sprite;

        EnableAbilityButton(ability1Button, EnableType.Disabled);
        UpdateCooldownMarker1();
        EnableAbilityButton(ability2Button, EnableType.Disabled);
        UpdateCooldownMarker2();
        EnableAbilityButton(ability3Button, EnableType.Disabled);
        UpdateCooldownMarker3();
        EnableAbilityButton(cookieBoxButton, EnableType.Disabled);

        cookieBox.InitializeCookies(CookieUsageHandler);

        skipTurnButton.gameObject.SetActive(false);
        powerBar.gameObject.SetActive(false);
        secondClickCatcher.gameObject.SetActive(false);
    }

    enum EnableType
    {
        Enabled = 0,
        DisabledClickable = 1,
        Disabled = 2
    }
    void EnableAbilityButton(GUIButton2D_SecondLayer button, EnableType enable)
    {
        switch (enable)
        {
            case EnableType.Enabled:
                {
                    button.GetComponent<BoxCollider>().enabled = true;
                    button.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
                    button.secondLayer.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
                    return;
                }
            case EnableType.DisabledClickable:
                {
                    button.GetComponent<BoxCollider>().enabled = (enable == EnableType.Disabled) ? false : true;
                    button.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0.5f);
                    button.secondLayer.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0.25f);
                    return;
                }
            case EnableType.Disabled:
                {
                    button.GetComponent<BoxCollider>().enabled = (enable == EnableType.Disabled) ? false : true;
                    button.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0.5f);
                    button.secondLayer.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0.25f);
                    return;
                }
        }
    }

    public void UpdateCooldownMarkers()
    {
        UpdateCooldownMarker1();
        UpdateCooldownMarker2();
        UpdateCooldownMarker3();
    }

    void UpdateCooldownMarker1()
    {
        ability1CooldownMarker.cooldownText.text = player.ability1_cd.ToString();
        if (player.ability1_cd == 0)
        {
            ability1CooldownMarker.PlayPopOut();
        }
        else
        {
            ability1CooldownMarker.transform.gameObject.SetActive(true);
        }
    }

    void UpdateCooldownMarker2()
    {
        ability2CooldownMarker.cooldownText.text = player.ability2_cd.ToString();
        if (player.ability2_cd == 0)
        {
            ability2CooldownMarker.PlayPopOut();
        }
        else
        {
            ability2CooldownMarker.transform.gameObject.SetActive(true);
        }
    }

    void UpdateCooldownMarker3()
    {
        ability3CooldownMarker.cooldownText.text = player.ability3_cd.ToString();
        if (player.ability3_cd == 0)
        {
            ability3CooldownMarker.PlayPopOut();
        }
        else
        {
            ability3CooldownMarker.transform.gameObject.SetActive(true);
        }
    }

    #endregion

    #region turn handling

    public void StartUserTurn()
    {
    }

    public void EndUserTurn()
    {
    }

    public void StartEnemyTurn()
    {
    }

    public void EndEnemyTurn()
    {
    }

    // user action section
    public void StartUserActionSelect()
    {
        userActionType = 0;
        userAction = 0;
        userPower = 0;
        powerBarActive = false;


        List<TouchableGameObject> abilityButtons = new List<TouchableGameObject>();

        // set up ability 1
        if (ability1 != null)
        {
            EnableAbilityButton(ability1Button, player.ability1_cd == 0 ? EnableType.Enabled : EnableType.DisabledClickable);

            if (player.ability1_cd == 0)
                if (TutorialManager.instance.NextState<TutorialManager.TutorialStates>(ref AllPersistentInfo.instance.userInfo.tutorialProgress, TutorialManager.TutorialStates.Fight1) &&
                    (   TutorialManager.instance.NextState<TutorialManager.TutorialStates_Fight1>(ref TutorialManager.instance.tutorialStep, TutorialManager.TutorialStates_Fight1.Ability) ||
                        TutorialManager.instance.NextState<TutorialManager.TutorialStates_Fight1>(ref TutorialManager.instance.tutorialStep, TutorialManager.TutorialStates_Fight1.AllAbilities1) ||
                        TutorialManager.instance.NextState<TutorialManager.TutorialStates_Fight1>(ref TutorialManager.instance.tutorialStep, TutorialManager.TutorialStates_Fight1.AllAbilities2) ))
                    abilityButtons.Add(ability1Button);
        }
        else
        {
            EnableAbilityButton(ability1Button, EnableType.DisabledClickable);
        }

        // set up ability 2
        if (ability2 != null)
        {
            EnableAbilityButton(ability2Button, player.ability2_cd == 0 ? EnableType.Enabled : EnableType.DisabledClickable);

            if (player.ability2_cd == 0)
                if (TutorialManager.instance.NextState<TutorialManager.TutorialStates>(ref AllPersistentInfo.instance.userInfo.tutorialProgress, TutorialManager.TutorialStates.Fight1) &&
                    (TutorialManager.instance.NextState<TutorialManager.TutorialStates_Fight1>(ref TutorialManager.instance.tutorialStep, TutorialManager.TutorialStates_Fight1.Ability) ||
                        TutorialManager.instance.NextState<TutorialManager.TutorialStates_Fight1>(ref TutorialManager.instance.tutorialStep, TutorialManager.TutorialStates_Fight1.AllAbilities1) ||
                        TutorialManager.instance.NextState<TutorialManager.TutorialStates_Fight1>(ref TutorialManager.instance.tutorialStep, TutorialManager.TutorialStates_Fight1.AllAbilities2)))
                    abilityButtons.Add(ability2Button);
        }
        else
        {
            EnableAbilityButton(ability2Button, EnableType.DisabledClickable);
        }

        // set up ability 3
        if (ability3 != null)
        {
            EnableAbilityButton(ability3Button, player.ability3_cd == 0 ? EnableType.Enabled : EnableType.DisabledClickable);

            if (player.ability3_cd == 0)
                if (TutorialManager.instance.NextState<TutorialManager.TutorialStates>(ref AllPersistentInfo.instance.userInfo.tutorialProgress, TutorialManager.TutorialStates.Fight1) &&
                    (TutorialManager.instance.NextState<TutorialManager.TutorialStates_Fight1>(ref TutorialManager.instance.tutorialStep, TutorialManager.TutorialStates_Fight1.Ability) ||
                        TutorialManager.instance.NextState<TutorialManager.TutorialStates_Fight1>(ref TutorialManager.instance.tutorialStep, TutorialManager.TutorialStates_Fight1.AllAbilities1) ||
                        TutorialManager.instance.NextState<TutorialManager.TutorialStates_Fight1>(ref TutorialManager.instance.tutorialStep, TutorialManager.TutorialStates_Fight1.AllAbilities2)))
                    abilityButtons.Add(ability3Button);
        }
        else
        {
            EnableAbilityButton(ability3Button, EnableType.DisabledClickable);
        }

        // set cookies
        EnableAbilityButton(cookieBoxButton, EnableType.Enabled);

        // set up skip turn
        skipTurnButton.gameObject.SetActive(true);

        secondClickCatcher.gameObject.SetActive(false);


        if (abilityButtons.Count > 0)
        {
            if (TutorialManager.instance.NextState<TutorialManager.TutorialStates>(ref AllPersistentInfo.instance.userInfo.tutorialProgress, TutorialManager.TutorialStates.Fight1) &&
                TutorialManager.instance.NextState<TutorialManager.TutorialStates_Fight1>(ref TutorialManager.instance.tutorialStep, TutorialManager.TutorialStates_Fight1.Ability))
            {
                TutorialManager.instance.ShowTutorialForButtons(
                    new List<TouchableGameObject> { abilityButtons[0] },
                    new Vector3(1.4f, 1.4f, 1.4f),
                    TutorialPopup.PointerAxis.Up,
                    0.4f,
                    TranslationManager.instance.GetTranslationString("TUTORIAL_FIGHT1_ABILITY"),
                    3.15f,
                    false,
                    (clickedObject) =>
                    {
                        FlagsHelper.Set<TutorialManager.TutorialStates_Fight1>(ref TutorialManager.instance.tutorialStep, TutorialManager.TutorialStates_Fight1.Ability);
                    },
                    true, 0.0f
                );
            }
            else if (TutorialManager.instance.NextState<TutorialManager.TutorialStates>(ref AllPersistentInfo.instance.userInfo.tutorialProgress, TutorialManager.TutorialStates.Fight1) &&
                TutorialManager.instance.NextState<TutorialManager.TutorialStates_Fight1>(ref TutorialManager.instance.tutorialStep, TutorialManager.TutorialStates_Fight1.AllAbilities1))
            {
                TutorialManager.instance.ShowTutorialForButtons(
                    abilityButtons,
                    new Vector3(1.15f, 1.4f, 1.4f),
                    TutorialPopup.PointerAxis.Up,
                    1.0f,
                    TranslationManager.instance.GetTranslationString("TUTORIAL_FIGHT1_ALLABILITIES1"),
                    3.75f,
                    false,
                    (clickedObject) =>
                    {
                        GameAnalytics.NewDesignEvent("Tutorial:" + TutorialManager.TutorialStates.Fight1 + ":" + TutorialManager.TutorialStates_Fight1.AllAbilities1 + ":" + clickedObject.name);
                        FlagsHelper.Set<TutorialManager.TutorialStates_Fight1>(ref TutorialManager.instance.tutorialStep, TutorialManager.TutorialStates_Fight1.AllAbilities1);
                    },
                    true, 0.0f
                );
            }
            else if (TutorialManager.instance.NextState<TutorialManager.TutorialStates>(ref AllPersistentInfo.instance.userInfo.tutorialProgress, TutorialManager.TutorialStates.Fight1) &&
                TutorialManager.instance.NextState<TutorialManager.TutorialStates_Fight1>(ref TutorialManager.instance.tutorialStep, TutorialManager.TutorialStates_Fight1.AllAbilities2))
            {
                TutorialManager.instance.ShowTutorialForButtons(
                    abilityButtons,
                    new Vector3(1.15f, 1.4f, 1.4f),
                    TutorialPopup.PointerAxis.Up,
                    1.0f,
                    TranslationManager.instance.GetTranslationString("TUTORIAL_FIGHT1_ALLABILITIES2"),
                    3.75f,
                    false,
                    (clickedObject) =>
                    {
                        GameAnalytics.NewDesignEvent("Tutorial:" + TutorialManager.TutorialStates.Fight1 + ":" + TutorialManager.TutorialStates_Fight1.AllAbilities2 + ":" + clickedObject.name);
                        FlagsHelper.Set<TutorialManager.TutorialStates_Fight1>(ref TutorialManager.instance.tutorialStep, TutorialManager.TutorialStates_Fight1.AllAbilities2);
                    },
                    true, 0.0f
                );
            }
        }

        if (TutorialManager.instance.NextState<TutorialManager.TutorialStates>(ref AllPersistentInfo.instance.userInfo.tutorialProgress, TutorialManager.TutorialStates.Fight2) &&
                    TutorialManager.instance.NextState<TutorialManager.TutorialStates_Fight2>(ref TutorialManager.instance.tutorialStep, TutorialManager.TutorialStates_Fight2.OpenCookieBox))
        {
            TutorialManager.instance.ShowTutorialForButtons(
                new List<TouchableGameObject> { cookieBoxButton },
                new Vector3(1.4f, 1.4f, 1.4f),
                TutorialPopup.PointerAxis.UpLeft,
                0.45f,
                TranslationManager.instance.GetTranslationString("TUTORIAL_FIGHT2_OPEN_COOKIE_BOX"),
                4.5f,
                false,
                (clickedObject) =>
                {
                    FlagsHelper.Set<TutorialManager.TutorialStates_Fight2>(ref TutorialManager.instance.tutorialStep, TutorialManager.TutorialStates_Fight2.OpenCookieBox);
                },
                true, 0.0f
            );
        }

        if (TutorialManager.instance.NextState<TutorialManager.TutorialStates>(ref AllPersistentInfo.instance.userInfo.tutorialProgress, TutorialManager.TutorialStates.Fight2) &&
                    !FlagsHelper.IsSet<TutorialManager.TutorialStates_Fight2>(ref TutorialManager.instance.tutorialStep, TutorialManager.TutorialStates_Fight2.OvertimeEffects))
            if (FightScreenToGameObjectLinker.instance.screenGeneralUI.GetComponent<GeneralUIActions>().player1_ActiveEffects.attackIndicator.visible ||
                FightScreenToGameObjectLinker.instance.screenGeneralUI.GetComponent<GeneralUIActions>().player1_ActiveEffects.damageIndicator.visible ||
                FightScreenToGameObjectLinker.instance.screenGeneralUI.GetComponent<GeneralUIActions>().player1_ActiveEffects.defenceIndicator.visible ||
                FightScreenToGameObjectLinker.instance.screenGeneralUI.GetComponent<GeneralUIActions>().player1_ActiveEffects.healIndicator.visible ||
                FightScreenToGameObjectLinker.instance.screenGeneralUI.GetComponent<GeneralUIActions>().player1_ActiveEffects.luckIndicator.visible)
            {
                TutorialManager.instance.ShowTutorialForArea(
                    FightScreenToGameObjectLinker.instance.screenGeneralUI.GetComponent<GeneralUIActions>().player1_ActiveEffects.transform.position + new Vector3(0.6f, 0, 0),
                    new Vector3(1.7f, 1.3f, 0),
                    TutorialPopup.PointerAxis.DownRight,
                    0.5f,
                    TranslationManager.instance.GetTranslationString("TUTORIAL_FIGHT2_OVERTIME_EFFECTS"),
                    4f,
                    false,
                    (clickedObject) =>
                    {
                        GameAnalytics.NewDesignEvent("Tutorial:" + TutorialManager.TutorialStates.Fight2 + ":" + TutorialManager.TutorialStates_Fight2.OvertimeEffects + ":" + clickedObject.name);
                        FlagsHelper.Set<TutorialManager.TutorialStates_Fight2>(ref TutorialManager.instance.tutorialStep, TutorialManager.TutorialStates_Fight2.OvertimeEffects);
                    },
                    true, 0.0f);
            }
    }
    
    public void EndUserActionSelect()
    {
        // set up ability 1
        EnableAbilityButton(ability1Button, EnableType.Disabled);

        // set up ability 2
        EnableAbilityButton(ability2Button, EnableType.Disabled);

        // set up ability 3
        EnableAbilityButton(ability3Button, EnableType.Disabled);

        // set cookies
        EnableAbilityButton(cookieBoxButton, EnableType.Disabled);

        // set up skip turn
        skipTurnButton.gameObject.SetActive(false);

        secondClickCatcher.gameObject.SetActive(false);
    }

    public void ShowFightEnd(bool win)
    {
    }

    void AbilityStrengthChosen(int abilityId)
    {
        float power = 0;
        if (powerBarActive)
        {
            power = powerBar.StopPointer(-1);
            powerBar.Hide(0.5f);
        }

        AbilityStrengthChosen(abilityId, power);
    }

    void AbilityStrengthChosen(int abilityId, float userPower)
    {
        if (powerBarActive)
        {
            userActionType = 1;
            userAction = abilityId;
            this.userPower = userPower;
            secondClickCatcher.onTouchDown = null;
        }
    }
    #endregion

    #region local variables for UI events


    #endregion
    
    #region UI events

    #region Ability buttons

    void GenericAbilityClickHandler(int abilityId, GUIButton2D_SecondLayer button)
    {
        if (AllPersistentInfo.instance.allAbilities[abilityId].action1_instant.magnitudeRange > 0.001f ||
            AllPersistentInfo.instance.allAbilities[abilityId].action1_delayed.magnitudeRange > 0.001f ||
            AllPersistentInfo.instance.allAbilities[abilityId].action2_instant.magnitudeRange > 0.001f ||
            AllPersistentInfo.instance.allAbilities[abilityId].action2_delayed.magnitudeRange > 0.001f)
        {   // show PowerBar
            if (!powerBarActive)
            {
                EnableAbilityButton(ability1Button, EnableType.Disabled);
                EnableAbilityButton(ability2Button, EnableType.Disabled);
                EnableAbilityButton(ability3Button, EnableType.Disabled);
                EnableAbilityButton(cookieBoxButton, EnableType.Disabled);

                if (ability1Button == button)
                {
                    EnableAbilityButton(button, EnableType.Enabled);
                }
                else if(ability2Button == button)
                {
                    EnableAbilityButton(button, EnableType.Enabled);
                }
                else
                {
                    EnableAbilityButton(button, EnableType.Enabled);
                }

                skipTurnButton.gameObject.SetActive(false);
                secondClickCatcher.gameObject.SetActive(true);
                secondClickCatcher.onTouchDown = (sender, touch) => { AbilityStrengthChosen(abilityId); };
                powerBar.gameObject.SetActive(true);

                powerBar.Show();
                powerBar.StartPointer(AbilityStrengthChosen, abilityId);

                powerBarActive = true;

                if (TutorialManager.instance.NextState<TutorialManager.TutorialStates>(ref AllPersistentInfo.instance.userInfo.tutorialProgress, TutorialManager.TutorialStates.Fight1) &&
                    TutorialManager.instance.NextState<TutorialManager.TutorialStates_Fight1>(ref TutorialManager.instance.tutorialStep, TutorialManager.TutorialStates_Fight1.PowerBar))
                {
                    TutorialManager.instance.ShowTutorialForPowerBar(powerBar, secondClickCatcher, TranslationManager.instance.GetTranslationString("TUTORIAL_FIGHT1_POWER_BAR"),
                        (clickedObject) =>
                        {
                            FlagsHelper.Set<TutorialManager.TutorialStates_Fight1>(ref TutorialManager.instance.tutorialStep, TutorialManager.TutorialStates_Fight1.PowerBar);
                        }
                    );
                }

            }
        }
        else
        {   // go without PowerBar
            userActionType = 1;
            userAction = abilityId;
        }
        return;
    }

    void CookieUsageHandler(int id)
    {
        BackendCalls.instance.UseConsumableItem(id, PersistentDataStructures.ItemType.Cookie, 1, null, null);

        userActionType = 2;
        userAction = id;
    }

    public void ShowCooldownInfoDialog(int abilityId, int cooldownLeft)
    {
        DialogsManager.instance.ShowDialog(() => { return true; }, null, (abilityId > 0) ? VisualItemsLoader.LoadAbilityIcon(AllPersistentInfo.instance.allAbilities[abilityId].icon) : VisualItemsLoader.LoadAbilityIcon("none"),
            TranslationManager.instance.GetTranslationString("DIALOG_FIGH_COOLDOWN_SUBJECT"), TranslationManager.instance.GetTranslationStringFormated("DIALOG_FIGH_COOLDOWN_TEXT", cooldownLeft), string.Empty, string.Empty,
            TranslationManager.instance.GetTranslationString("OK"), string.Empty);
        return;
    }

    public void ShowAbilityInfoDialog(int abilityId)
    {
        DialogsManager.instance.ShowDialog(() => { return true; }, null, (abilityId > 0) ? VisualItemsLoader.LoadAbilityIcon(AllPersistentInfo.instance.allAbilities[abilityId].icon) : VisualItemsLoader.LoadAbilityIcon("none"),
            AllPersistentInfo.instance.allAbilities[abilityId].name, string.Empty, TranslationManager.instance.GetTranslationString("DIALOG_ABILITY_INFO"), AllPersistentInfo.instance.allAbilities[abilityId].description,
            TranslationManager.instance.GetTranslationString("OK"), string.Empty);
        return;
    }

    public void ShowDetailedAbilityInfoDialog(PersistentDataStructures.Ability ability)
    {
        if (ability != null)
            DialogsManager.instance.ShowDialogAbilitySwap(() => { return true; }, null, TranslationManager.instance.GetTranslationString("DIALOG_ABILITY_INFO_CAPTION"), ability, null,
                TranslationManager.instance.GetTranslationString("OK"), string.Empty);
        return;
    }

    public void ShowEmptyAbilityInfoDialog()
    {
        DialogsManager.instance.ShowDialog(() => { return true; }, null, VisualItemsLoader.LoadAbilityIcon("none"),
            TranslationManager.instance.GetTranslationString("EMPTY_ABILITY_CAPTION"), string.Empty, TranslationManager.instance.GetTranslationString("DIALOG_ABILITY_INFO"),
            TranslationManager.instance.GetTranslationString("ABILITY_DESCRIPTION_EMPTY"), TranslationManager.instance.GetTranslationString("OK"), string.Empty);
        return;
    }

    public void AbilityButton1Click(ITouchable sender, TouchAndMouse touch)
    {
        if (ability1 != null)
        {
            if (player.ability1_cd > 0)
            {
                ShowCooldownInfoDialog(ability1.id, player.ability1_cd);
                return;
            }
            else
            {
                GenericAbilityClickHandler(ability1.id, ability1Button);
                return;
            }
        }
        else
        {
            ShowEmptyAbilityInfoDialog();
            return;
        }
    }

    public void InfoButton1Click(ITouchable sender, TouchAndMouse touch)
    {
        if (ability1 != null)
        {
            ShowDetailedAbilityInfoDialog(ability1);
            return;
        }
        else
        {
            ShowEmptyAbilityInfoDialog();
            return;
        }
    }

    public void AbilityButton2Click(ITouchable sender, TouchAndMouse touch)
    {
        if (ability2 != null)
        {
            if (player.ability2_cd > 0)
            {
                ShowCooldownInfoDialog(ability2.id, player.ability2_cd);
                return;
            }
            else
            {
                GenericAbilityClickHandler(ability2.id, ability2Button);
                return;
            }
        }
        else
        {
            ShowEmptyAbilityInfoDialog();
            return;
        }
    }

    public void InfoButton2Click(ITouchable sender, TouchAndMouse touch)
    {
        if (ability2 != null)
        {
            ShowDetailedAbilityInfoDialog(ability2);
            return;
        }
        else
        {
            ShowEmptyAbilityInfoDialog();
            return;
        }
    }

    public void AbilityButton3Click(ITouchable sender, TouchAndMouse touch)
    {
        if (ability3 != null)
        {
            if (player.ability3_cd > 0)
            {
                ShowCooldownInfoDialog(ability3.id, player.ability3_cd);
                return;
            }
            else
            {
                GenericAbilityClickHandler(ability3.id, ability3Button);
                return;
            }
        }
        else
        {
            ShowEmptyAbilityInfoDialog();
            return;
        }
    }

    public void InfoButton3Click(ITouchable sender, TouchAndMouse touch)
    {
        if (ability3 != null)
        {
            ShowDetailedAbilityInfoDialog(ability3);
            return;
        }
        else
        {
            ShowEmptyAbilityInfoDialog();
            return;
        }
    }

    public void CookieBoxClick(ITouchable sender, TouchAndMouse touch)
    {
        if (cookieBox.gameObject.activeInHierarchy == false)
        {
            cookieBox.gameObject.SetActive(true);
            return;
        }
        else
        {
            cookieBox.gameObject.SetActive(false);
            return;
        }
    }

    public void CookieBoxInfoClick(ITouchable sender, TouchAndMouse touch)
    {
        DialogsManager.instance.ShowDialog(() => { return true; }, null,
            VisualItemsLoader.LoadIcon("about"), TranslationManager.instance.GetTranslationString("COOKIE_BOX"),
            string.Empty, string.Empty, TranslationManager.instance.GetTranslationString("COOKIE_BOX_INFO"),
            TranslationManager.instance.GetTranslationString("OK"), string.Empty);
        return;
    }

    #endregion

    #region Skip turn button

    public void SkipTurnClick(ITouchable sender, TouchAndMouse touch)
    {
        userActionType = 3;
        userAction = -1;
    }

    #endregion

    #endregion

}
