/*
 * Holds references to the menu's screen objects and exposes itself through a static field that
 * Awake sets and OnDestroy clears.
 */
using UnityEngine;

public class MenuScreenToGameObjectLinker : MonoBehaviour
{
    public static MenuScreenToGameObjectLinker instance;

    public GameObject screenTopRow;
    public GameObject screenTopCurrency;
    public GameObject screenUserMonsterSelector;
    public GameObject screenBackground;
    public GameObject screenMain;
    public GameObject screenTitle;
    public GameObject screenChallenges;
    public GameObject screenMonstropedia;
    public GameObject screenCrafting;
    public GameObject screenInventory;
    public GameObject screenScanner;
    public GameObject screenCamera;
    public GameObject screenTutorialSelectMonster;
    public GameObject screenFightTypeSelect;
    public GameObject screenMonster3D;
    public GameObject screenManageMonster;
    public GameObject screenMonsterNameAndHP;
    public GameObject screenManageMonsterAbilities;
    public GameObject screenAccountInfo;

    public void Awake()
    {
        // A second Awake only logs a warning, and the newer component still replaces the earlier
        // one as the static instance.
        if (instance != null)
        {
            Debug.LogWarning("ScreenToGameObjectLinker.instance != null !!!!!!!!!!!");
        }
        instance = this;
    }

    public void Start()
    {
    }

    public void OnDestroy()
    {
        // Clears the static field whichever copy is destroyed, so destroying an older copy also
        // leaves the field null for the current one.
        instance = null;
    }
}
