/*
 * Fills in the two-sided battle header. InitializeScreen activates the object, cuts each monster's
 * display name to a fixed width, and lays out the names and health labels around those widths. It
 * then calls the per-player health setters and loads the type icon and color from each monster's
 * type. The setters can also be called alone later to refresh a label and bar. Player 1's row
 * grows rightward from its name, while player 2's row is laid out leftward from the name position
 * that InitializeScreen sets first.
 */
using UnityEngine;


using ixreLia;
using ixreLia.UI;

public class GeneralUIActions : MonoBehaviour
{
    /// <summary>
    /// Local x offset used when player 1's bar is fully empty; SetPlayer1Health shifts the bar by
    /// this value times the missing fraction of health.
    /// </summary>
    public static readonly float healthBarWidthWhenMax = 6.8125f;
    /// <summary>
    /// Width limit passed to SubstringWithReplacedEnd; longer names are cut and end in "...".
    /// </summary>
    public static readonly float maxDisplayNameWidth = 4.04f;

    public TextMesh player1_NameTextMesh;
    /// <summary>
    /// Created in InitializeScreen; its width after truncation decides where the health label goes.
    /// </summary>
    private TextMeshWrapper player1_textWrapper;
    public Text2D player1_HealthText;
    public Text2D player1_HealthText_shadow;
    public GameObject player1_HealthProgressBar;
    public ActiveEffectsController player1_ActiveEffects;
    public SpriteRenderer player1_MonsterTypeIconBackground;
    public SpriteRenderer player1_MonsterTypeIcon;

    public TextMesh player2_NameTextMesh;
    private TextMeshWrapper player2_textWrapper;
    public Text2D player2_HealthText;
    public Text2D player2_HealthText_shadow;
    public GameObject player2_HealthProgressBar;
    public ActiveEffectsController player2_ActiveEffects;
    public SpriteRenderer player2_MonsterTypeIconBackground;
    public SpriteRenderer player2_MonsterTypeIcon;

    public CoinDropController coinDropController;

    /// <summary>
    /// Shows the rounded current value over max, scales the bar's x to current/max, then shifts the
    /// bar right by the missing share of healthBarWidthWhenMax. Example: 25 of 100 gives scale 0.25
    /// and offset 6.8125 × 0.75 ≈ 5.11. max is expected to be nonzero.
    /// </summary>
    public void SetPlayer1Health(float current, float max) {
        player1_HealthText.text = Mathf.RoundToInt(current).ToString() + "/" + max.ToString();
        player1_HealthProgressBar.transform.localScale = new Vector3(current/max, player1_HealthProgressBar.transform.localScale.y, player1_HealthProgressBar.transform.localScale.z);
        player1_HealthProgressBar.transform.localPosition = new Vector3(healthBarWidthWhenMax * (1-player1_HealthProgressBar.transform.localScale.x), player1_HealthProgressBar.transform.localPosition.y, player1_HealthProgressBar.transform.localPosition.z);
    }
    public void SetPlayer2Health(float current, float max) {
        player2_HealthText.text = Mathf.RoundToInt(current).ToString() + "/" + max.ToString();
        // Right-aligns the label so its right edge ends 0.2 left of the name's x. It reads the
        // name position that InitializeScreen sets before calling here.
        player2_HealthText.transform.localPosition = new Vector3(player2_NameTextMesh.transform.localPosition.x - 0.2f - player2_HealthText.MeasureStringWidth(), player2_HealthText.transform.localPosition.y, player2_HealthText.transform.localPosition.z);
        // The shadow follows only the label's x and keeps its own y and z.
        player2_HealthText_shadow.transform.localPosition = new Vector3(player2_HealthText.transform.localPosition.x, player2_HealthText_shadow.transform.localPosition.y, player2_HealthText_shadow.transform.localPosition.z);
        // Unlike player 1's bar, this one is scaled without a position shift.
        player2_HealthProgressBar.transform.localScale = new Vector3(current/max, player2_HealthProgressBar.transform.localScale.y, player2_HealthProgressBar.transform.localScale.z);
    }

    // Use this for initialization
    public void InitializeScreen (IPlayer player1, IPlayer player2) {
        // Activates the object before any of the layout below.
        gameObject.SetActive(true);
        player1_textWrapper = new TextMeshWrapper(player1_NameTextMesh);
        string displayName = player1.monster.displayName;
        displayName = player1_textWrapper.SubstringWithReplacedEnd(displayName, maxDisplayNameWidth, "...");
        player1_NameTextMesh.text = displayName;
        // The health label starts 0.2 to the right of the truncated name's measured width.
        player1_HealthText.transform.localPosition = new Vector3(player1_textWrapper.width + 0.2f, player1_HealthText.transform.localPosition.y, player1_HealthText.transform.localPosition.z);
        // The shadow takes the label's x and y but keeps its own z.
        player1_HealthText_shadow.transform.localPosition = new Vector3(player1_HealthText.transform.localPosition.x, player1_HealthText.transform.localPosition.y, player1_HealthText_shadow.transform.localPosition.z);
        SetPlayer1Health(player1.currentHealth, player1.monster.maxHealth);
        // The type comes from the persistent monster table indexed by monsterId and is cast to
        // TMonsterType; the same type picks both the icon and the background color.
        player1_MonsterTypeIcon.sprite = VisualItemsLoader.LoadMonsterTypeIcon((PersistentDataStructures.TMonsterType)AllPersistentInfo.instance.allMonsters[player1.monster.monsterId].type);
        player1_MonsterTypeIconBackground.color = VisualItemsLoader.LoadMonsterTypeColor((PersistentDataStructures.TMonsterType)AllPersistentInfo.instance.allMonsters[player1.monster.monsterId].type);

        player2_textWrapper = new TextMeshWrapper(player2_NameTextMesh);
        displayName = player2.monster.displayName;
        displayName = player2_textWrapper.SubstringWithReplacedEnd(displayName, maxDisplayNameWidth, "...");
        player2_NameTextMesh.text = displayName;
        // Moves the name left by its own width so its right end sits at x = 0; SetPlayer2Health on
        // the next line relies on this position.
        player2_NameTextMesh.transform.localPosition = new Vector3(-player2_textWrapper.width, player2_NameTextMesh.transform.localPosition.y, player2_NameTextMesh.transform.localPosition.z);
        SetPlayer2Health(player2.currentHealth, player2.monster.maxHealth);
        player2_MonsterTypeIcon.sprite = VisualItemsLoader.LoadMonsterTypeIcon((PersistentDataStructures.TMonsterType)AllPersistentInfo.instance.allMonsters[player2.monster.monsterId].type);
        player2_MonsterTypeIconBackground.color = VisualItemsLoader.LoadMonsterTypeColor((PersistentDataStructures.TMonsterType)AllPersistentInfo.instance.allMonsters[player2.monster.monsterId].type);

    }
	
	// Update is called once per frame
	void Update () {
	
	}
}
