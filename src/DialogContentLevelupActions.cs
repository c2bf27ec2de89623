/*
 * Level-up dialog content that shows the new level, the health gain and the current attack,
 * defence and luck totals. The player spends skill points through three add handlers. Each click
 * adds one point to a stat and refreshes the totals shown. Once the points run out, the
 * accumulated increments are reported through onAllAssigned. The size is fixed at 8 by 3.12.
 */
using UnityEngine;
using ixreLia.UI;
using PersistentDataStructures;

public class DialogContentLevelupActions : DialogContentActionsBase
{
	public Text2D levelText;
	public Text2D healthIncreaseText;
	public Text2D attackText;
	public Text2D defenceText;
	public Text2D luckText;

    private float _width;
	private float _height;

    /// <summary>
    /// The increment counters start at their default of 0 and are not reset in SetContentParams.
    /// </summary>
    private int skillPointsLeft;
    private int attackInc;
    private int defenseInc;
    private int luckInc;

    /// <summary>
    /// The callback receives the attack, defense and luck increments in that order.
    /// </summary>
    private System.Action<int, int, int> _onAllAssigned;
    private OwnedMonster monster;

    public override void SetContentParams(System.Object contentParameters)
    {
        base.SetContentParams(contentParameters);

        monster = GetParameter<OwnedMonster>(contentParameters, "monster");
        var level = GetParameter<int>(contentParameters, "level");
        var skillPoints = GetParameter<int>(contentParameters, "skillPoints");
        _onAllAssigned = GetParameter<System.Action<int, int, int>>(contentParameters, "onAllAssigned");

		levelText.text = level.ToString();
		healthIncreaseText.text = "+" + monster.baseMonster.healthIncrease.ToString();
		
		// The stat shown is the base monster's stat plus this monster's own bonus.
		attackText.text = (monster.baseMonster.baseAttack + monster.attack).ToString();
		defenceText.text = (monster.baseMonster.baseDefence + monster.defence).ToString();
		luckText.text = (monster.baseMonster.baseLuck + monster.luck).ToString();

        skillPointsLeft = skillPoints;
    }

    public override float GetContentWidth()
    {
        return 8.00f;
    }

    public override float GetContentHeight(float maxContentWidth)
    {
        return 3.12f;
    }

    public void AttackAddClick(ITouchable sender, TouchAndMouse touch)
    {
        SkillPointApplied(1, 0, 0);
    }
	
	
	public void DefenseAddClick(ITouchable sender, TouchAndMouse touch)
	{
        SkillPointApplied(0, 1, 0);
    }

    public void LuckAddClick(ITouchable sender, TouchAndMouse touch)
    {
        SkillPointApplied(0, 0, 1);
    }

    private void SkillPointApplied(int attackInc, int defenseInc, int luckInc)
    {
        // A click when no points are left changes nothing and reports the current increments
        // again. With zero skill points, every click does this, so the callback can fire more than
        // once.
        if (skillPointsLeft <= 0)
        {
            _onAllAssigned(this.attackInc, this.defenseInc, this.luckInc);
            return;
        }

        this.attackInc += attackInc;
        this.defenseInc += defenseInc;
        this.luckInc += luckInc;

        // For example, 3 points and one attack click leave 2 points and raise the attack shown by
        // 1.
        skillPointsLeft -= (attackInc + defenseInc + luckInc);

        attackText.text = (monster.baseMonster.baseAttack + monster.attack + this.attackInc).ToString();
        defenceText.text = (monster.baseMonster.baseDefence + monster.defence + this.defenseInc).ToString();
        luckText.text = (monster.baseMonster.baseLuck + monster.luck + this.luckInc).ToString();

        // The click that spends the last point triggers the callback immediately.
        if (skillPointsLeft <= 0)
        {
            _onAllAssigned(this.attackInc, this.defenseInc, this.luckInc);
            return;
        }
    }
}
