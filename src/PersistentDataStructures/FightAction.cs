/*
 * Applies one fight effect, loaded from JSON, to an attacker and a defender in two phases.
 * ApplyStats changes health, cooldowns, buff lists or pending actions. For each side it records
 * which stat it touched and that stat's value before and after. The ApplyVisual coroutine then
 * reads those records to play animations, projectiles, area effects, colour flashes and floating
 * numbers, and reports each change through a callback. It clears the records as it goes, so
 * ApplyStats must run before ApplyVisual on the same instance. Private helpers spawn effects
 * through VisualItemsLoader and measure how much animator time is left on layer 0.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using ixreLia.Audio;
using UnityEngine;

namespace PersistentDataStructures
{
	/// <summary>
	/// One effect of an ability: which stat it changes, which side it targets, how strong it is and
	/// for how many more applications it stays active.
	/// </summary>
	public class FightAction
	{
		/// <summary>
		/// Stat that ApplyStats last changed on each side, or empty when nothing changed.
		/// ApplyVisual uses it to choose the effect to play and resets it to empty afterwards.
		/// </summary>
		private string attackerStat = string.Empty;
		private string defenderStat = string.Empty;

		/// <summary>
		/// Stat values before and after the last ApplyStats, per side. ApplyVisual rounds their
		/// difference into the number it displays; for CLD they hold 0 and the cooldown delta
		/// instead.
		/// </summary>
		private float attackerFrom;
		private float attackerTo;
		private float defenderFrom;
		private float defenderTo;

		[JsonIgnore]
		private string _stat;

		public FightAction ()
		{
		}

		/// <summary>
		/// Every other method compares stat against exact codes such as "HP" or "-", so the setter
		/// trims the padded forms the data can carry: "HP " becomes "HP", "-  " becomes "-" and
		/// three spaces become empty.
		/// </summary>
		[JsonProperty(PropertyName = "stat")]
		public string stat
		{
			get { return _stat; }
			set
			{
				_stat = value;

				if (_stat == "HP ")
					_stat = "HP";
				else if (_stat == "-  ")
					_stat = "-";
				else if (_stat == "   ")
					_stat = string.Empty;
			}
		}
		/// <summary>
		/// Side to affect, going by the comments in ApplyStats: 1 is the attacker, 2 the defender
		/// and 3 both. No branch handles any other value, and hasAction reports false for it.
		/// </summary>
		[JsonProperty(PropertyName = "target")]
		public int target{ get; set; }
		[JsonProperty(PropertyName = "magnitude")]
		public float magnitude{ get; set; }
		/// <summary>
		/// Extra amount scaled by userAchievedRange in ApplyStats. With magnitude 10,
		/// magnitudeRange 4 and userAchievedRange 0.5, the flat amount is 10 + 0.5*4 = 12 before
		/// crit scaling.
		/// </summary>
		[JsonProperty(PropertyName = "magnitudeRange")]
		public float magnitudeRange{ get; set; }
		/// <summary>
		/// Remaining applications. ApplyStats decrements it on every call and does nothing once it
		/// is zero or below.
		/// </summary>
		[JsonProperty(PropertyName = "duration")]
		public int duration{ get; set; }
		/// <summary>
		/// When true, HP amounts skip the range and crit terms, and the flag is forwarded to
		/// ReceiveDamage or ReceiveHealth. The number effect also never marks a crit.
		/// </summary>
		[JsonProperty(PropertyName = "isPercent")]
		public bool isPercent{ get; set; }
		/// <summary>
		/// Forwarded unchanged to ReceiveDamage and ReceiveHealth together with isPercent.
		/// </summary>
		[JsonProperty(PropertyName = "isFromCurrent")]
		public bool isFromCurrent{ get; set; }

		/// <summary>
		/// Short "stat,magnitude" form, for example "ATK,5".
		/// </summary>
		public override string ToString ()
		{
			return stat + "," + magnitude;
		}

		/// <summary>
		/// Copies only the JSON-mapped properties. The private per-side records of the last
		/// ApplyStats are not copied, so a clone starts with nothing to display. ApplyStats uses
		/// this to put a separate copy of the effect into a player's activeBuffs.
		/// </summary>
		public FightAction Clone()
		{
			return new FightAction()
			{
				stat = this.stat,
				target = this.target,
				magnitude = this.magnitude,
				magnitudeRange = this.magnitudeRange,
				duration = this.duration,
				isPercent = this.isPercent,
				isFromCurrent = this.isFromCurrent,
			};
		}

		/// <summary>
		/// True only when stat is set and is not the "-" placeholder, target is 1, 2 or 3, and at
		/// least one application remains.
		/// </summary>
		[JsonIgnore]
		public bool hasAction{ get { return !string.IsNullOrEmpty(stat) && stat != "-" && (target == 1 || target == 2 || target == 3) && duration > 0; } }

		/// <summary>
		/// Applies one step of the effect and returns whether it should be applied again. Only HP
		/// can return true, meaning duration is still above zero after this step. ATK, DEF, LCK,
		/// CLD and DSP always return false, and any unrecognised stat returns the duration result
		/// with no side changed. Running totals go into gatherAttackerData for both sides: self
		/// fields for the attacker, enemy fields for the defender.
		/// </summary>
		public bool ApplyStats(
			IPlayer attacker,
			IPlayer defender,
			float critRate,
			float userAchievedRange,
			ICastableInFight ability,
			ChallengeFightInfo.ChallengePlayerActionInfo gatherAttackerData,
			ChallengeFightInfo.ChallengePlayerActionInfo gatherDefenderData
		)
		{
			// Clear the previous step's records first, so a side this step does not touch shows
			// nothing in ApplyVisual.
			attackerStat = string.Empty;
			defenderStat = string.Empty;

			// An exhausted action changes nothing and leaves both records empty.
			if (duration <= 0)
				return false;

			// Decrement before working out the result: duration 3 gives true, true, then false on
			// the third call. A fourth call returns false at the guard above.
			--duration;
			bool result = (duration > 0);

			// For HP the sign of magnitude picks the operation: below zero is damage of size
			// -magnitude, and zero or above is healing.
			if (stat == "HP")
			{
				if(target == 1 || target == 3) // 1|3 - Attacker | Both
				{
					// Damage to the attacker's own health.
					if (magnitude < 0f)
					{
						float theValue = 0f;

						// Flat damage: (-magnitude + userAchievedRange*magnitudeRange) * critRate.
						// For magnitude -10, magnitudeRange 4, userAchievedRange 0.5 and critRate
						// 1.5 that is (10 + 2) * 1.5 = 18. Any critRate above 1 counts as one
						// critical hit.
						if (!isPercent)
						{
							theValue = (-1f*magnitude + userAchievedRange*magnitudeRange) * critRate;

							if (critRate > 1)
								++gatherAttackerData.criticalHitCount_self;
						}
						else
						{
							// Percent damage ignores both the range term and the crit multiplier.
							theValue = -1f*magnitude;
						}

						attackerStat = "HP";
						// Health is read just before and just after the call, so the recorded
						// change is what the player actually lost, not theValue.
						attackerFrom = attacker.currentHealth;
						// The return value of ReceiveDamage is added to the running total. The
						// attacker's own currentAttack is passed even when the attacker is the one
						// hurt.
						gatherAttackerData.damageDone_self += attacker.ReceiveDamage(theValue, isPercent, isFromCurrent, attacker.currentAttack);
						attackerTo = attacker.currentHealth;
					}
					else
					{
						// Healing uses the same formula without negating magnitude, and includes
						// magnitude 0. Critical hits are not counted here.
						float theValue = 0f;

						if (!isPercent)
							theValue = (magnitude + userAchievedRange*magnitudeRange) * critRate;
						else
							theValue = magnitude;

						attackerStat = "HP";
						attackerFrom = attacker.currentHealth;
						gatherAttackerData.healAmount_self += attacker.ReceiveHealth(theValue, isPercent, isFromCurrent);
						attackerTo = attacker.currentHealth;
					}
				}

				// Runs on its own after the attacker block, so target 3 changes both sides in one
				// call.
				if(target == 2 || target == 3) // 2|3 - Defender | Both
				{
					if (magnitude < 0f)
					{
						float theValue = 0f;

						if (!isPercent)
						{
							theValue = (-1f*magnitude + userAchievedRange*magnitudeRange) * critRate;

							// Crits on the defender are tallied in the attacker's statistics,
							// under the enemy field.
							if (critRate > 1)
								++gatherAttackerData.criticalHitCount_enemy;
						}
						else
						{
							theValue = -1f*magnitude;
						}

						defenderStat = "HP";
						defenderFrom = defender.currentHealth;
						// Damage is again scaled by the attacker's currentAttack, because the
						// attacker is the one applying it.
						gatherAttackerData.damageDone_enemy += defender.ReceiveDamage(theValue, isPercent, isFromCurrent, attacker.currentAttack);
						defenderTo = defender.currentHealth;
					}
					else
					{
						float theValue = 0f;

						if (!isPercent)
							theValue = (magnitude + userAchievedRange*magnitudeRange) * critRate;
						else
							theValue = magnitude;

						defenderStat = "HP";
						defenderFrom = defender.currentHealth;
						// Healing given to the defender is still recorded in the attacker's
						// statistics, under healAmount_enemy.
						gatherAttackerData.healAmount_enemy += defender.ReceiveHealth(theValue, isPercent, isFromCurrent);
						defenderTo = defender.currentHealth;
					}
				}
			}
			else if (stat == "ATK")
			{
				// ATK, DEF and LCK change nothing directly. They add a buff entry to the target's
				// activeBuffs, and that entry carries the effect from then on.
				if(target == 1 || target == 3) // 1|3 - Attacker | Both
				{
					attackerStat = "ATK";
					// attackerTo is read after the buff is added. ApplyVisual compares From and To
					// to choose a buff effect or a debuff effect and to size the number it shows.
					attackerFrom = attacker.currentAttack;

					FightAction clonedAction = Clone();
					// The clone copies the already decremented duration, so adding 1 restores the
					// value from before this call. For example, 3 becomes 2 here and the buff
					// starts at 3.
					clonedAction.duration += 1;
					attacker.activeBuffs.Add(new FightActionAndCastable(clonedAction, ability, userAchievedRange, TPlayer.Attacker));

					attackerTo = attacker.currentAttack;
				}

				if(target == 2 || target == 3) // 2|3 - Defender | Both
				{
					defenderStat = "ATK";
					defenderFrom = defender.currentAttack;

					FightAction clonedAction = Clone();
					clonedAction.duration += 1;
					defender.activeBuffs.Add(new FightActionAndCastable(clonedAction, ability, userAchievedRange, TPlayer.Defender));

					defenderTo = defender.currentAttack;
				}

				// The action itself stops after this step; only the buff copy stays active.
				result = false;
			}
			else if (stat == "DEF")
			{
				if(target == 1 || target == 3) // 1|3 - Attacker | Both
				{
					attackerStat = "DEF";
					attackerFrom = attacker.currentDefence;

					FightAction clonedAction = Clone();
					clonedAction.duration += 1;
					attacker.activeBuffs.Add(new FightActionAndCastable(clonedAction, ability, userAchievedRange, TPlayer.Attacker));

					attackerTo = attacker.currentDefence;
				}

				if(target == 2 || target == 3) // 2|3 - Defender | Both
				{
					defenderStat = "DEF";
					defenderFrom = defender.currentDefence;

					FightAction clonedAction = Clone();
					clonedAction.duration += 1;
					defender.activeBuffs.Add(new FightActionAndCastable(clonedAction, ability, userAchievedRange, TPlayer.Defender));

					defenderTo = defender.currentDefence;
				}

				result = false;
			}
			else if (stat == "LCK")
			{
				if(target == 1 || target == 3) // 1|3 - Attacker | Both
				{
					attackerStat = "LCK";
					attackerFrom = attacker.currentLuck;

					FightAction clonedAction = Clone();
					clonedAction.duration += 1;
					attacker.activeBuffs.Add(new FightActionAndCastable(clonedAction, ability, userAchievedRange, TPlayer.Attacker));

					attackerTo = attacker.currentLuck;
				}

				if(target == 2 || target == 3) // 2|3 - Defender | Both
				{
					defenderStat = "LCK";
					defenderFrom = defender.currentLuck;

					FightAction clonedAction = Clone();
					clonedAction.duration += 1;
					defender.activeBuffs.Add(new FightActionAndCastable(clonedAction, ability, userAchievedRange, TPlayer.Defender));

					defenderTo = defender.currentLuck;
				}

				result = false;
			}
			//cooldown
			else if (stat == "CLD")
			{
				// CLD shifts all three ability cooldowns by the same whole number of turns.
				if(target == 1 || target == 3) // 1|3 - Attacker | Both
				{
					attackerStat = "CLD";

					// The int cast truncates toward zero. magnitude -2 with range 1 and
					// userAchievedRange 0.5 gives (int)(-1.5) = -1, so each cooldown drops by one
					// turn.
					attacker.ability1_cd = attacker.ability1_cd + ((int)(magnitude + userAchievedRange*magnitudeRange));
					// A cooldown never goes below zero. A cooldown of 0 shifted by -1 stays 0.
					if(attacker.ability1_cd < 0)
						attacker.ability1_cd = 0;

					attacker.ability2_cd = attacker.ability2_cd + ((int)(magnitude + userAchievedRange*magnitudeRange));
					if(attacker.ability2_cd < 0)
						attacker.ability2_cd = 0;

					attacker.ability3_cd = attacker.ability3_cd + ((int)(magnitude + userAchievedRange*magnitudeRange));
					if(attacker.ability3_cd < 0)
						attacker.ability3_cd = 0;

					// From is 0 and To is the delta, so ApplyVisual displays the change itself:
					// positive when cooldowns grow, negative when they shrink.
					attackerFrom = 0;
					attackerTo = ((int)(magnitude + userAchievedRange*magnitudeRange));
				}

				if(target == 2 || target == 3) // 2|3 - Defender | Both
				{
					defenderStat = "CLD";

					defender.ability1_cd = defender.ability1_cd + ((int)(magnitude + userAchievedRange*magnitudeRange));
					if(defender.ability1_cd < 0)
						defender.ability1_cd = 0;

					defender.ability2_cd = defender.ability2_cd + ((int)(magnitude + userAchievedRange*magnitudeRange));
					if(defender.ability2_cd < 0)
						defender.ability2_cd = 0;

					defender.ability3_cd = defender.ability3_cd + ((int)(magnitude + userAchievedRange*magnitudeRange));
					if(defender.ability3_cd < 0)
						defender.ability3_cd = 0;

					defenderFrom = 0;
					defenderTo = ((int)(magnitude + userAchievedRange*magnitudeRange));
				}

				result = false;
			}
			//Dispel and Amplifying
			else if (stat == "DSP")
			{
				// DSP removes every buff from the targeted side. It also removes pending delayed
				// actions that affect that side and turns "both" actions into actions on the other
				// side only. Both lists are walked backwards so that RemoveAt does not shift an
				// unvisited entry.
				if(target == 1 || target == 3) // 1|3 - Attacker | Both
				{
					attackerStat = "DSP";
					attackerFrom = 0;
					attackerTo = 0;

					// Every active buff on the attacker is dropped, whether it raised or lowered a
					// stat.
					attacker.activeBuffs.Clear();

					// Applied to attacker
					for (int i = attacker.delayedActions.Count-1; i >= 0; --i)
					{
						// Applied to attacker and currently attacker has action
						if (attacker.delayedActions[i].action.target == 1)
							attacker.delayedActions.RemoveAt(i);
						// Applied to both attacker and defender and currently attacker has action
						else if (attacker.delayedActions[i].action.target == 3)
							attacker.delayedActions[i].action.target = 2;
					}

					// Applied to defender
					for (int i = defender.delayedActions.Count-1; i >= 0; --i)
					{
						// Applied to defender and currently defender has action
						if (defender.delayedActions[i].action.target == 2)
							defender.delayedActions.RemoveAt(i);
						// Applied to both attacker and defender and currently defender has action
						else if (defender.delayedActions[i].action.target == 3)
							defender.delayedActions[i].action.target = 1;
					}
				}

				// With target 3 both blocks run one after the other. The first block turns 3 into
				// 2 in the attacker's list, and this block then removes those 2s. The first block
				// likewise turns 3 into 1 in the defender's list, and this block removes those 1s.
				// Every delayed action targeting 1, 2 or 3 ends up removed.
				if(target == 2 || target == 3) // 2|3 - Defender | Both
				{
					defenderStat = "DSP";
					defenderFrom = 0;
					defenderTo = 0;

					defender.activeBuffs.Clear();

					// Applied to attacker
					for (int i = attacker.delayedActions.Count-1; i >= 0; --i)
					{
						// Applied to attacker and currently defender has action
						if (attacker.delayedActions[i].action.target == 2)
							attacker.delayedActions.RemoveAt(i);
						// Applied to both attacker and defender and currently defender has action
						else if (attacker.delayedActions[i].action.target == 3)
							attacker.delayedActions[i].action.target = 1;
					}

					// Applied to defender
					for (int i = defender.delayedActions.Count-1; i >= 0; --i)
					{
						// Applied to defender and currently attacker has action
						if (defender.delayedActions[i].action.target == 1)
							defender.delayedActions.RemoveAt(i);
						// Applied to both attacker and defender and currently attacker has action
						else if (defender.delayedActions[i].action.target == 3)
							defender.delayedActions[i].action.target = 2;
					}
				}

				// Dispel acts once and never repeats.
				result = false;
			}

			// HP returns the duration check from above; every other recognised stat has set this
			// to false.
			return result;
		}

		/// <summary>
		/// Coroutine that plays what the last ApplyStats recorded, first for the defender and then
		/// for the attacker. The damage path follows the attack animation; the other paths play a
		/// "self" animation with an area effect. It ends by waiting for the longest effect or
		/// animation it started. onStatChanged receives the player, the stat, the displayed
		/// difference, isInstant, and true when that player is the attacker.
		/// </summary>
		public IEnumerator ApplyVisual(
			IPlayer attacker,
			IPlayer defender,
			float critRate,
			ICastableInFight ability,
			bool isInstant,
			Action<IPlayer, string, int, bool, bool> onStatChanged,
			MonoBehaviour fightManager)
		{
			// Longest duration seen among everything this call started. Each branch merges its own
			// time in with Mathf.Max, and the wait at the end uses the result.
			float waitForEffectToEndInSeconds = 0;

			string abilityTypeName = Enum.GetName(typeof(TAbilityType), ability.type);

			// The displayed number is the rounded difference, so a drop from 100 to 82.4 health
			// shows as -18.
			int defenderStatDiffForDisplay = Mathf.RoundToInt(defenderTo - defenderFrom);
			if(defenderStat == "LCK")
			{
				// Luck is shown as a percentage: the point difference times luckPointImpact times
				// 100, rounded up and capped at 100. For example, 5 points with luckPointImpact
				// 0.02 show as 10. Only the top is capped, so a luck loss is not limited.
				defenderStatDiffForDisplay = Mathf.Min(100, Mathf.CeilToInt(defenderStatDiffForDisplay*(AllPersistentInfo.instance.luckPointImpact*100f)));
			}
			int attackerStatDiffForDisplay = Mathf.RoundToInt(attackerTo - attackerFrom);
			if(attackerStat == "LCK")
			{
				attackerStatDiffForDisplay = Mathf.Min(100, Mathf.CeilToInt(attackerStatDiffForDisplay*(AllPersistentInfo.instance.luckPointImpact*100f)));
			}

			// Colliders on both monsters are turned off for the whole sequence.
			foreach (Collider attackerCollider in attacker.monsterVisual.GetComponents<Collider>()) {
				attackerCollider.enabled = false;
			}

			foreach (Collider defenderCollider in defender.monsterVisual.GetComponents<Collider>()) {
				defenderCollider.enabled = false;
			}

			// An empty record means ApplyStats did not touch this side, or this instance has
			// already been shown.
			if (this.defenderStat != string.Empty)
			{
				#region DEFENDER's
				// For HP, health going down plays an attack and a hit; health staying level or
				// going up plays a heal.
				if (this.defenderStat == "HP")
				{
					if (this.defenderFrom > this.defenderTo)
					{
						if(isInstant)
						{
							// Ranged instant damage: play the ranged attack and fire a projectile
							// once the attack indicator has grown to half scale. Then wait for the
							// projectile to land, apply the hit, and wait for the attack animation
							// to finish.
							if (ability.isRanged)
							{
								// "Receive instant effects within the character's animation"
								// "  Range: at 50% of attacker.attackEffectIndicator's animation"

								foreach (Collider collider in defender.monsterVisual.GetComponents<Collider>()) {
									// The defender's colliders are re-enabled only on this branch,
									// just before a projectile is launched at it.
									collider.enabled = true;
								}

								// The crossfade only takes effect in the animator's next update,
								// so one frame is yielded before HowLongTillEnd is asked about
								// "attack_range". Without that frame it could return 0 and skip
								// the loop.
								attacker.monsterAnimator.CrossFade("attack_range", 0.1f);

								bool hasInstantiatedProjectile = false;
								GameObject projectile = null;

								// Wait until the attack indicator animation is instantiated
								yield return null;

								// Get the animation's timestamp and calculate how long will the end be
								float animationTime = HowLongTillEnd(attacker, "attack_range");
								float animationTimer = 0;
								// The loop ends when the projectile is fired or when the remaining
								// animation time has passed, whichever comes first.
								while (animationTimer < animationTime) {
									if (attacker.attackEffectIndicator != null) {
										// Half of the indicator's x scale is the moment the
										// projectile fires. The flag stops a second spawn.
										if (attacker.attackEffectIndicator.localScale.x >= 0.5f && !hasInstantiatedProjectile) {
											hasInstantiatedProjectile = true;
											projectile = InstantiateRangeParticleEffect(attacker.attackEffectIndicator, abilityTypeName);

											break;
										}
									}
									animationTimer += Time.deltaTime;
									yield return null;
								}

								// Wait until projectile hits
								while (projectile != null && !projectile.GetComponent<ParticleEffectController>().hasProjectileFinished) {
									yield return null;
								}

								// The number, the callback, the hit flash and the camera shake
								// happen only after the projectile has landed.
								InstantiateNumberEffect(defender.statNumberEffectSpot, this.stat, defenderStatDiffForDisplay, isInstant, critRate);
								onStatChanged(defender, this.stat, defenderStatDiffForDisplay, isInstant, false);

								float timeForColorizeEffectToFinish = PlayHitOrDeathWithColorize(defender, defenderTo, (TAbilityType)ability.type, fightManager);
								waitForEffectToEndInSeconds = Mathf.Max(timeForColorizeEffectToFinish, waitForEffectToEndInSeconds);

								FightScreenToGameObjectLinker.instance.fight3D.GetComponent<FightCamerasController>().ShakeCameras();
								// Wait until full animation ends
								yield return null;

								// Get the animation's timestamp and calculate how long will the end be
								animationTime = HowLongTillEnd(attacker, "attack_range");
								animationTimer = 0;
								while (animationTimer < animationTime) {
									animationTimer += Time.deltaTime;
									yield return null;
								}

								// If the indicator never reached half scale in time, the
								// projectile is spawned now, after the hit has already been shown.
								if (!hasInstantiatedProjectile && attacker.attackEffectIndicator != null) {
									projectile = InstantiateRangeParticleEffect(attacker.attackEffectIndicator, abilityTypeName);
								}

								// A projectile with a splash effect extends the final wait to that
								// splash's lifetime when the splash is longer.
								if (projectile != null && projectile.GetComponent<ParticleEffectController>().projectileSplash != null) {
									ParticleEffectController particleEffectController = projectile.GetComponent<ParticleEffectController>().projectileSplash.GetComponent<ParticleEffectController>();
									waitForEffectToEndInSeconds = Mathf.Max(particleEffectController.lifetime, waitForEffectToEndInSeconds);
								}

								// Also wait out whatever remains of the defender's hit or death
								// animation.
								waitForEffectToEndInSeconds = Mathf.Max(HowLongTillHitOrDeathEnd(defender), waitForEffectToEndInSeconds);
							} // "Receive instant effects within the character's animation"
							// "  Melee: at 50% of hitEffect"
							else
							{
								// Melee instant damage: the hit, camera shake, number, callback
								// and impact particles all fire at the moment the indicator
								// reaches half scale. Unlike the ranged loop, this loop keeps
								// running to the end of the attack animation after the hit.
								attacker.monsterAnimator.CrossFade("attack_melee", 0.1f);

								bool hasPlayedHit = false;
								GameObject particleEffect = null;

								// Wait until the attack indicator animation is instantiated
								yield return null;

								// Get the animation's timestamp and calculate how long will the end be
								float animationTime = HowLongTillEnd(attacker, "attack_melee");
								float animationTimer = 0;
								while (animationTimer < animationTime) {
									if (attacker.attackEffectIndicator != null) {
										if (attacker.attackEffectIndicator.localScale.x >= 0.5f && !hasPlayedHit) {
											hasPlayedHit = true;
											float timeForColorizeEffectToFinish = PlayHitOrDeathWithColorize(defender, defenderTo, (TAbilityType)ability.type, fightManager);
											waitForEffectToEndInSeconds = Mathf.Max(timeForColorizeEffectToFinish, waitForEffectToEndInSeconds);

											FightScreenToGameObjectLinker.instance.fight3D.GetComponent<FightCamerasController>().ShakeCameras();

											InstantiateNumberEffect(defender.statNumberEffectSpot, this.stat, defenderStatDiffForDisplay, isInstant, critRate);
											onStatChanged(defender, this.stat, defenderStatDiffForDisplay, isInstant, false);

											particleEffect = InstantiateMeleeParticleEffect(attacker.attackMeleeEffectSpot);
										}
									}
									animationTimer += Time.deltaTime;
									yield return null;
								}

								// Fallback when the indicator never reached half scale during the
								// animation: everything is shown once the animation has ended.
								if (!hasPlayedHit) {
									float timeForColorizeEffectToFinish = PlayHitOrDeathWithColorize(defender, defenderTo, (TAbilityType)ability.type, fightManager);
									waitForEffectToEndInSeconds = Mathf.Max(timeForColorizeEffectToFinish, waitForEffectToEndInSeconds);

									FightScreenToGameObjectLinker.instance.fight3D.GetComponent<FightCamerasController>().ShakeCameras();

									InstantiateNumberEffect(defender.statNumberEffectSpot, this.stat, defenderStatDiffForDisplay, isInstant, critRate);
									onStatChanged(defender, this.stat, defenderStatDiffForDisplay, isInstant, false);

									// The impact particles appear one frame after the hit and
									// number in this fallback.
									yield return null;
									particleEffect = InstantiateMeleeParticleEffect(attacker.attackMeleeEffectSpot);
								}

								if (particleEffect != null) {
									ParticleEffectController particleEffectController = particleEffect.GetComponent<ParticleEffectController>();
									waitForEffectToEndInSeconds = Mathf.Max(particleEffectController.lifetime, waitForEffectToEndInSeconds);
								}

								waitForEffectToEndInSeconds = Mathf.Max(HowLongTillHitOrDeathEnd(defender), waitForEffectToEndInSeconds);
							}
						}
						else
						{
							// Damage that is not instant plays only the hit flash on the defender,
							// with no attack animation.
							float timeForColorizeEffectToFinish = PlayHitOrDeathWithColorize(defender, defenderTo, (TAbilityType)ability.type, fightManager);
							waitForEffectToEndInSeconds = Mathf.Max(timeForColorizeEffectToFinish, waitForEffectToEndInSeconds);

							// One frame lets the hit or death crossfade register, so
							// HowLongTillHitOrDeathEnd can measure it.
							yield return null;
							waitForEffectToEndInSeconds = Mathf.Max(HowLongTillHitOrDeathEnd(defender), waitForEffectToEndInSeconds);

							InstantiateNumberEffect(defender.statNumberEffectSpot, this.stat, defenderStatDiffForDisplay, isInstant, critRate);
							onStatChanged(defender, this.stat, defenderStatDiffForDisplay, isInstant, false);

							// Damage and stat changes on this path always hold the sequence for at
							// least one second.
							waitForEffectToEndInSeconds = Mathf.Max(1, waitForEffectToEndInSeconds);
						}
					}
					else
					{
						// Health went up or stayed the same: the attacker plays "self" and a Heal
						// area effect is spawned on the defender.
						float timeForEffectOrAnimationToFinish = 0f;
						// Yielding the started coroutine suspends this one until the inner one
						// finishes. By then the lambda has stored its duration in the local
						// variable.
						yield return fightManager.StartCoroutine(PlaySelfAnimationWithAreaEffect(attacker, defender, "Heal", (value) => timeForEffectOrAnimationToFinish = value));
						waitForEffectToEndInSeconds = Mathf.Max(timeForEffectOrAnimationToFinish, waitForEffectToEndInSeconds);

						InstantiateNumberEffect(defender.statNumberEffectSpot, this.stat, defenderStatDiffForDisplay, isInstant, critRate);
						waitForEffectToEndInSeconds = Mathf.Max(1, waitForEffectToEndInSeconds);
						onStatChanged(defender, this.stat, defenderStatDiffForDisplay, isInstant, false);
					}
				}
				else if (this.defenderStat == "ATK")
				{
					// A raised stat plays the shared "Buff" effect. A lowered or unchanged one
					// plays the effect named after the ability's type, such as "Toxic".
					if (this.defenderFrom < this.defenderTo)
					{
						float timeForEffectOrAnimationToFinish = 0f;
						yield return fightManager.StartCoroutine(PlaySelfAnimationWithAreaEffect(attacker, defender, "Buff", (value) => timeForEffectOrAnimationToFinish = value));
						waitForEffectToEndInSeconds = Mathf.Max(timeForEffectOrAnimationToFinish, waitForEffectToEndInSeconds);

						InstantiateNumberEffect(defender.statNumberEffectSpot, this.stat, defenderStatDiffForDisplay, isInstant, critRate);
						waitForEffectToEndInSeconds = Mathf.Max(1, waitForEffectToEndInSeconds);
						onStatChanged(defender, this.stat, defenderStatDiffForDisplay, isInstant, false);
					}
					else
					{
						//debuff effect
						float timeForEffectOrAnimationToFinish = 0f;
						yield return fightManager.StartCoroutine(PlaySelfAnimationWithAreaEffect(attacker, defender, abilityTypeName, (value) => timeForEffectOrAnimationToFinish = value));
						waitForEffectToEndInSeconds = Mathf.Max(timeForEffectOrAnimationToFinish, waitForEffectToEndInSeconds);

						InstantiateNumberEffect(defender.statNumberEffectSpot, this.stat, defenderStatDiffForDisplay, isInstant, critRate);
						waitForEffectToEndInSeconds = Mathf.Max(1, waitForEffectToEndInSeconds);
						onStatChanged(defender, this.stat, defenderStatDiffForDisplay, isInstant, false);
					}
				}
				else if (this.defenderStat == "DEF")
				{
					if (this.defenderFrom < this.defenderTo)
					{
						float timeForEffectOrAnimationToFinish = 0f;
						yield return fightManager.StartCoroutine(PlaySelfAnimationWithAreaEffect(attacker, defender, "Buff", (value) => timeForEffectOrAnimationToFinish = value));
						waitForEffectToEndInSeconds = Mathf.Max(timeForEffectOrAnimationToFinish, waitForEffectToEndInSeconds);

						InstantiateNumberEffect(defender.statNumberEffectSpot, this.stat, defenderStatDiffForDisplay, isInstant, critRate);
						waitForEffectToEndInSeconds = Mathf.Max(1, waitForEffectToEndInSeconds);
						onStatChanged(defender, this.stat, defenderStatDiffForDisplay, isInstant, false);
					}
					else
					{
						//debuff effect
						float timeForEffectOrAnimationToFinish = 0f;
						yield return fightManager.StartCoroutine(PlaySelfAnimationWithAreaEffect(attacker, defender, abilityTypeName, (value) => timeForEffectOrAnimationToFinish = value));
						waitForEffectToEndInSeconds = Mathf.Max(timeForEffectOrAnimationToFinish, waitForEffectToEndInSeconds);

						InstantiateNumberEffect(defender.statNumberEffectSpot, this.stat, defenderStatDiffForDisplay, isInstant, critRate);
						waitForEffectToEndInSeconds = Mathf.Max(1, waitForEffectToEndInSeconds);
						onStatChanged(defender, this.stat, defenderStatDiffForDisplay, isInstant, false);
					}
				}
				else if (this.defenderStat == "LCK")
				{
					if (this.defenderFrom < this.defenderTo)
					{
						float timeForEffectOrAnimationToFinish = 0f;
						yield return fightManager.StartCoroutine(PlaySelfAnimationWithAreaEffect(attacker, defender, "Buff", (value) => timeForEffectOrAnimationToFinish = value));
						waitForEffectToEndInSeconds = Mathf.Max(timeForEffectOrAnimationToFinish, waitForEffectToEndInSeconds);

						// The last argument marks the luck number as a percentage, matching the
						// conversion at the top of this method.
						InstantiateNumberEffect(defender.statNumberEffectSpot, this.stat, defenderStatDiffForDisplay, isInstant, critRate, true);
						waitForEffectToEndInSeconds = Mathf.Max(1, waitForEffectToEndInSeconds);
						onStatChanged(defender, this.stat, defenderStatDiffForDisplay, isInstant, false);
					}
					else
					{
						//debuff effect
						float timeForEffectOrAnimationToFinish = 0f;
						yield return fightManager.StartCoroutine(PlaySelfAnimationWithAreaEffect(attacker, defender, abilityTypeName, (value) => timeForEffectOrAnimationToFinish = value));
						waitForEffectToEndInSeconds = Mathf.Max(timeForEffectOrAnimationToFinish, waitForEffectToEndInSeconds);

						InstantiateNumberEffect(defender.statNumberEffectSpot, this.stat, defenderStatDiffForDisplay, isInstant, critRate, true);
						waitForEffectToEndInSeconds = Mathf.Max(1, waitForEffectToEndInSeconds);
						onStatChanged(defender, this.stat, defenderStatDiffForDisplay, isInstant, false);
					}
				}
				else if (this.defenderStat == "CLD")
				{
					// For cooldowns the logic is reversed: a growing cooldown (positive delta)
					// counts as harmful and plays the ability-type effect, while a shrinking one
					// plays "Buff".
					if (this.defenderFrom < this.defenderTo)
					{
						float timeForEffectOrAnimationToFinish = 0f;
						yield return fightManager.StartCoroutine(PlaySelfAnimationWithAreaEffect(attacker, defender, abilityTypeName, (value) => timeForEffectOrAnimationToFinish = value));
						waitForEffectToEndInSeconds = Mathf.Max(timeForEffectOrAnimationToFinish, waitForEffectToEndInSeconds);

						InstantiateNumberEffect(defender.statNumberEffectSpot, this.stat, defenderStatDiffForDisplay, isInstant, critRate);
						waitForEffectToEndInSeconds = Mathf.Max(1, waitForEffectToEndInSeconds);
						onStatChanged(defender, this.stat, defenderStatDiffForDisplay, isInstant, false);
					}
					else
					{
						float timeForEffectOrAnimationToFinish = 0f;
						yield return fightManager.StartCoroutine(PlaySelfAnimationWithAreaEffect(attacker, defender, "Buff", (value) => timeForEffectOrAnimationToFinish = value));
						waitForEffectToEndInSeconds = Mathf.Max(timeForEffectOrAnimationToFinish, waitForEffectToEndInSeconds);

						InstantiateNumberEffect(defender.statNumberEffectSpot, this.stat, defenderStatDiffForDisplay, isInstant, critRate);
						waitForEffectToEndInSeconds = Mathf.Max(1, waitForEffectToEndInSeconds);
						onStatChanged(defender, this.stat, defenderStatDiffForDisplay, isInstant, false);
					}
				}
				else if (this.defenderStat == "DSP")
				{
					// Dispel plays the Heal area effect and fires the callback, but spawns no
					// number effect.
					float timeForEffectOrAnimationToFinish = 0f;
					yield return fightManager.StartCoroutine(PlaySelfAnimationWithAreaEffect(attacker, defender, "Heal", (value) => timeForEffectOrAnimationToFinish = value));
					waitForEffectToEndInSeconds = Mathf.Max(timeForEffectOrAnimationToFinish, waitForEffectToEndInSeconds);

					onStatChanged(defender, this.stat, defenderStatDiffForDisplay, isInstant, false);
				}

				// Clearing the record makes a second ApplyVisual without a new ApplyStats skip
				// this side.
				this.defenderStat = string.Empty;
				#endregion
			}

			// The attacker's own changes are shown after the defender's, using the same stat
			// codes. Here the attacker is passed as both animator and effect target.
			if (this.attackerStat != string.Empty)
			{
				#region ATTACKER's
				if (this.attackerStat == "HP")
				{
					// Self-damage has no attack animation: only the flash, the hit or death
					// animation and the number are shown, and the sequence lasts at least one
					// second.
					if (this.attackerFrom > this.attackerTo)
					{
						float timeForColorizeEffectToFinish = PlayHitOrDeathWithColorize(attacker, attackerTo, (TAbilityType)ability.type, fightManager);
						waitForEffectToEndInSeconds = Mathf.Max(timeForColorizeEffectToFinish, waitForEffectToEndInSeconds);
						yield return null;
						waitForEffectToEndInSeconds = Mathf.Max(HowLongTillHitOrDeathEnd(attacker), waitForEffectToEndInSeconds);

						InstantiateNumberEffect(attacker.statNumberEffectSpot, this.stat, attackerStatDiffForDisplay, isInstant, critRate);
						onStatChanged(attacker, this.stat, attackerStatDiffForDisplay, isInstant, true);

						waitForEffectToEndInSeconds = Mathf.Max(1, waitForEffectToEndInSeconds);
					}
					else
					{
						float timeForEffectOrAnimationToFinish = 0f;
						// The attacker animates and also receives the Heal area effect.
						yield return fightManager.StartCoroutine(PlaySelfAnimationWithAreaEffect(attacker, attacker, "Heal", (value) => timeForEffectOrAnimationToFinish = value));
						waitForEffectToEndInSeconds = Mathf.Max(timeForEffectOrAnimationToFinish, waitForEffectToEndInSeconds);

						InstantiateNumberEffect(attacker.statNumberEffectSpot, this.stat, attackerStatDiffForDisplay, isInstant, critRate);
						onStatChanged(attacker, this.stat, attackerStatDiffForDisplay, isInstant, true);

						waitForEffectToEndInSeconds = Mathf.Max(1, waitForEffectToEndInSeconds);
					}
				}
				else if (this.attackerStat == "ATK")
				{
					if (this.attackerFrom < this.attackerTo)
					{
						float timeForEffectOrAnimationToFinish = 0f;
						yield return fightManager.StartCoroutine(PlaySelfAnimationWithAreaEffect(attacker, attacker, "Buff", (value) => timeForEffectOrAnimationToFinish = value));
						waitForEffectToEndInSeconds = Mathf.Max(timeForEffectOrAnimationToFinish, waitForEffectToEndInSeconds);

						InstantiateNumberEffect(attacker.statNumberEffectSpot, this.stat, attackerStatDiffForDisplay, isInstant, critRate);
						onStatChanged(attacker, this.stat, attackerStatDiffForDisplay, isInstant, true);

						waitForEffectToEndInSeconds = Mathf.Max(1, waitForEffectToEndInSeconds);
					}
					else
					{
						//debuff effect
						float timeForEffectOrAnimationToFinish = 0f;
						yield return fightManager.StartCoroutine(PlaySelfAnimationWithAreaEffect(attacker, attacker, abilityTypeName, (value) => timeForEffectOrAnimationToFinish = value));
						waitForEffectToEndInSeconds = Mathf.Max(timeForEffectOrAnimationToFinish, waitForEffectToEndInSeconds);

						InstantiateNumberEffect(attacker.statNumberEffectSpot, this.stat, attackerStatDiffForDisplay, isInstant, critRate);
						onStatChanged(attacker, this.stat, attackerStatDiffForDisplay, isInstant, true);

						waitForEffectToEndInSeconds = Mathf.Max(1, waitForEffectToEndInSeconds);
					}
				}
				else if (this.attackerStat == "DEF")
				{
					if (this.attackerFrom < this.attackerTo)
					{
						float timeForEffectOrAnimationToFinish = 0f;
						yield return fightManager.StartCoroutine(PlaySelfAnimationWithAreaEffect(attacker, attacker, "Buff", (value) => timeForEffectOrAnimationToFinish = value));
						waitForEffectToEndInSeconds = Mathf.Max(timeForEffectOrAnimationToFinish, waitForEffectToEndInSeconds);

						InstantiateNumberEffect(attacker.statNumberEffectSpot, this.stat, attackerStatDiffForDisplay, isInstant, critRate);
						onStatChanged(attacker, this.stat, attackerStatDiffForDisplay, isInstant, true);

						waitForEffectToEndInSeconds = Mathf.Max(1, waitForEffectToEndInSeconds);
					}
					else
					{
						//debuff effect
						float timeForEffectOrAnimationToFinish = 0f;
						yield return fightManager.StartCoroutine(PlaySelfAnimationWithAreaEffect(attacker, attacker, abilityTypeName, (value) => timeForEffectOrAnimationToFinish = value));
						waitForEffectToEndInSeconds = Mathf.Max(timeForEffectOrAnimationToFinish, waitForEffectToEndInSeconds);

						InstantiateNumberEffect(attacker.statNumberEffectSpot, this.stat, attackerStatDiffForDisplay, isInstant, critRate);
						onStatChanged(attacker, this.stat, attackerStatDiffForDisplay, isInstant, true);

						waitForEffectToEndInSeconds = Mathf.Max(1, waitForEffectToEndInSeconds);
					}
				}
				else if (this.attackerStat == "LCK")
				{
					if (this.attackerFrom < this.attackerTo)
					{
						float timeForEffectOrAnimationToFinish = 0f;
						yield return fightManager.StartCoroutine(PlaySelfAnimationWithAreaEffect(attacker, attacker, "Buff", (value) => timeForEffectOrAnimationToFinish = value));
						waitForEffectToEndInSeconds = Mathf.Max(timeForEffectOrAnimationToFinish, waitForEffectToEndInSeconds);

						InstantiateNumberEffect(attacker.statNumberEffectSpot, this.stat, attackerStatDiffForDisplay, isInstant, critRate, true);
						onStatChanged(attacker, this.stat, attackerStatDiffForDisplay, isInstant, true);

						waitForEffectToEndInSeconds = Mathf.Max(1, waitForEffectToEndInSeconds);
					}
					else
					{
						//debuff effect
						float timeForEffectOrAnimationToFinish = 0f;
						yield return fightManager.StartCoroutine(PlaySelfAnimationWithAreaEffect(attacker, attacker, abilityTypeName, (value) => timeForEffectOrAnimationToFinish = value));
						waitForEffectToEndInSeconds = Mathf.Max(timeForEffectOrAnimationToFinish, waitForEffectToEndInSeconds);

						InstantiateNumberEffect(attacker.statNumberEffectSpot, this.stat, attackerStatDiffForDisplay, isInstant, critRate, true);
						onStatChanged(attacker, this.stat, attackerStatDiffForDisplay, isInstant, true);

						waitForEffectToEndInSeconds = Mathf.Max(1, waitForEffectToEndInSeconds);
					}
				}				
				else if (this.attackerStat == "CLD")
				{
					if (this.attackerFrom < this.attackerTo)
					{
						float timeForEffectOrAnimationToFinish = 0f;
						yield return fightManager.StartCoroutine(PlaySelfAnimationWithAreaEffect(attacker, attacker, abilityTypeName, (value) => timeForEffectOrAnimationToFinish = value));
						waitForEffectToEndInSeconds = Mathf.Max(timeForEffectOrAnimationToFinish, waitForEffectToEndInSeconds);

						InstantiateNumberEffect(attacker.statNumberEffectSpot, this.stat, attackerStatDiffForDisplay, isInstant, critRate);
						onStatChanged(attacker, this.stat, attackerStatDiffForDisplay, isInstant, true);

						waitForEffectToEndInSeconds = Mathf.Max(1, waitForEffectToEndInSeconds);
					}
					else
					{
						float timeForEffectOrAnimationToFinish = 0f;
						yield return fightManager.StartCoroutine(PlaySelfAnimationWithAreaEffect(attacker, attacker, "Buff", (value) => timeForEffectOrAnimationToFinish = value));
						waitForEffectToEndInSeconds = Mathf.Max(timeForEffectOrAnimationToFinish, waitForEffectToEndInSeconds);

						InstantiateNumberEffect(attacker.statNumberEffectSpot, this.stat, attackerStatDiffForDisplay, isInstant, critRate);
						onStatChanged(attacker, this.stat, attackerStatDiffForDisplay, isInstant, true);

						waitForEffectToEndInSeconds = Mathf.Max(1, waitForEffectToEndInSeconds);
					}
				}
				else if (this.attackerStat == "DSP")
				{
					float timeForEffectOrAnimationToFinish = 0f;
					yield return fightManager.StartCoroutine(PlaySelfAnimationWithAreaEffect(attacker, attacker, "Heal", (value) => timeForEffectOrAnimationToFinish = value));
					waitForEffectToEndInSeconds = Mathf.Max(timeForEffectOrAnimationToFinish, waitForEffectToEndInSeconds);

					onStatChanged(attacker, this.stat, attackerStatDiffForDisplay, isInstant, true);
				}

				this.attackerStat = string.Empty;
				#endregion
			}

			// If nothing set a duration worth waiting for (for example, both records empty), yield
			// one frame so the coroutine still spans a frame.
			if (waitForEffectToEndInSeconds > 0.0001f) {
				yield return new WaitForSeconds(waitForEffectToEndInSeconds);
			}
			else {
				yield return null;
			}
		}

		/// <summary>
		/// Plays the attacker's "self" animation and waits until it ends, without changing any stat
		/// or spawning any effect. The defender, ability and fightManager parameters are not read.
		/// </summary>
		public IEnumerator ApplyVisualWithNoEffect(
			IPlayer attacker,
			IPlayer defender,
			ICastableInFight ability,
			MonoBehaviour fightManager) 
		{
			attacker.monsterAnimator.CrossFade("self", 0.1f);

			// Lets the crossfade register before HowLongTillEnd measures "self". Without it the
			// measured wait could be 0.
			yield return null;

			// Get the animation's timestamp and calculate how long will the end be
			yield return new WaitForSeconds(HowLongTillEnd(attacker, "self"));
		}

		/// <summary>
		/// Crossfades the player into "death" when HPTo is effectively zero or below, and into
		/// "hit" otherwise.
		/// </summary>
		private void PlayHitOrDeath(IPlayer player, float HPTo)
		{
			AudioPlayer audioPlayer = FightScreenToGameObjectLinker.instance.fight3D.GetComponent<Fight3DActions>().audioPlayer;

			// Any health below 1e-10 counts as dead, including exactly 0 or a negative value. The
			// death sound plays only if an AudioPlayer is present.
			if (HPTo < 1e-10f) {
				// At zero health, play death audio
				if (audioPlayer != null) {
					audioPlayer.PlaySound("Death");
				}
				player.monsterAnimator.CrossFade ("death", 0.1f);
			}
			else {
				player.monsterAnimator.CrossFade ("hit", 0.1f);
			}
		}

		// Colorize and play hit or death effect
		private float PlayHitOrDeathWithColorize(IPlayer player, float HPTo, TAbilityType abilityType, MonoBehaviour fightManager) {
			// StartCoroutine runs TemporaryColorizeCharacter synchronously up to its first yield.
			// That coroutine calls its callback before yielding, so this value is already 0.33
			// when it is returned.
			float timeForEffectToFinish = 0f;
			fightManager.StartCoroutine(TemporaryColorizeCharacter(player, abilityType, (value) => timeForEffectToFinish = value));

			// The flash and the hit or death animation start together, and neither waits for the
			// other.
			PlayHitOrDeath (player, HPTo);
			return timeForEffectToFinish;
		}

		// Number Effect Instantiation
		private GameObject InstantiateNumberEffect(Transform numberEffectSpot, string stat, int value, bool isInstant, float critRate, bool isPercentage = false) {
			// A fresh number effect is spawned at the given spot and turned toward the main 3D
			// camera.
			GameObject numberEffect = VisualItemsLoader.LoadNumberEffect (numberEffectSpot.position, new Quaternion());
			numberEffect.transform.LookAt (FightScreenToGameObjectLinker.instance.fight3D.GetComponent<Fight3DActions>().main3DCamera);
			// Crit styling requires critRate above 1 (with a small tolerance), a flat rather than
			// percent action, and the HP stat. It reads this action's isPercent field, not the
			// isPercentage parameter.
			bool isCrit = (critRate > 1.00001f && !isPercent && stat == "HP");
			numberEffect.GetComponent<NumberEffect> ().SetAndStartNumberEffect (stat, value, isInstant, isCrit, isPercentage);
			return numberEffect;
		}

		// Particle Effect Instantiation
		private GameObject InstantiateMeleeParticleEffect(Transform meleeParticleSpot) {
			// Melee impacts always use the "Force" particle effect and sound, whatever the ability
			// type.
			GameObject particleEffect = VisualItemsLoader.LoadParticleEffect ("Melee", "Force", meleeParticleSpot.position, meleeParticleSpot.rotation);
			particleEffect.GetComponent<ParticleEffectController> ().effectSoundName = "Force";
			return particleEffect;
		}

		/// <summary>
		/// Spawns a projectile at the indicator and launches it along its forward axis at 5 units
		/// per second. The effect name is reused to derive the splash and sound names. For "Toxic"
		/// those are "ToxicProjectile" for flight and "ToxicMelee" for the splash.
		/// </summary>
		private GameObject InstantiateRangeParticleEffect(Transform rangeParticleSpot, string effectName) {
			GameObject particleEffect = VisualItemsLoader.LoadParticleEffect("Range", effectName, rangeParticleSpot.position, rangeParticleSpot.rotation);
			// Pitches the projectile 90 degrees about its local x axis before the velocity is
			// taken from its forward vector.
			particleEffect.transform.Rotate(new Vector3(90.0f, 0.0f, 0.0f));
			particleEffect.GetComponent<Rigidbody>().velocity = particleEffect.transform.forward * 5;
			ParticleEffectController particleEffectController = particleEffect.GetComponent<ParticleEffectController>();
			particleEffectController.projectileSplashEffectName = effectName;
			particleEffectController.effectSoundName = effectName + "Projectile";
			particleEffectController.projectileSplashEffectSoundName = effectName + "Melee";
			return particleEffect;
		}

		/// <summary>
		/// Spawns an area effect at the given transform, with the sound name built from the effect
		/// name plus "Area".
		/// </summary>
		private GameObject InstantiateAreaParticleEffect(Transform areaParticleSpot, string effectName)
		{
			GameObject particleEffect = VisualItemsLoader.LoadParticleEffect ("Area", effectName, areaParticleSpot.position, areaParticleSpot.rotation);
			particleEffect.GetComponent<ParticleEffectController> ().effectSoundName = effectName + "Area";
			return particleEffect;
		}

		/// <summary>
		/// Remaining seconds of a "hit" or "death" state on layer 0, or 0 if neither is current or
		/// next.
		/// </summary>
		private float HowLongTillHitOrDeathEnd(IPlayer player) {
			AnimatorStateInfo nextState = player.monsterAnimator.GetNextAnimatorStateInfo (0);
			AnimatorStateInfo currentState = player.monsterAnimator.GetCurrentAnimatorStateInfo (0);

			// A state being transitioned into takes priority over the current one, because right
			// after a crossfade the current state is still the old animation.
			if (nextState.IsName ("hit") || nextState.IsName ("death")) {
				// Remaining time is length times the unplayed fraction, with normalizedTime
				// clamped to 0..1. A 2-second clip at normalizedTime 0.25 leaves 1.5 seconds, and
				// a finished or looping clip gives 0.
				return (nextState.length * (1f - Mathf.Clamp01(nextState.normalizedTime)));
			}
			else if (currentState.IsName ("hit") || currentState.IsName ("death")) {
				return (currentState.length * (1f - Mathf.Clamp01(currentState.normalizedTime)));
			}

			return 0f;
		}

		/// <summary>
		/// Same measurement as HowLongTillHitOrDeathEnd, for any named state. It returns 0 when the
		/// state is neither next nor current, so callers yield a frame after CrossFade before
		/// calling it.
		/// </summary>
		private float HowLongTillEnd(IPlayer player, string animationName) {
			AnimatorStateInfo nextState = player.monsterAnimator.GetNextAnimatorStateInfo (0);
			AnimatorStateInfo currentState = player.monsterAnimator.GetCurrentAnimatorStateInfo (0);

			if (nextState.IsName (animationName)) {
				return (nextState.length * (1f - Mathf.Clamp01(nextState.normalizedTime)));
			}
			else if (currentState.IsName (animationName)) {
				return (currentState.length * (1f - Mathf.Clamp01(currentState.normalizedTime)));
			}

			return 0f;
		}

		/// <summary>
		/// Plays "self" on the first player and, once that player's attack indicator reaches half
		/// scale, spawns the named area effect on the second player's visual. It then reports
		/// through the callback the longer of the effect's lifetime and the remaining "self" time.
		/// The callback runs only when the coroutine ends, after the caller has waited for it.
		/// </summary>
		private IEnumerator PlaySelfAnimationWithAreaEffect(IPlayer attacker, IPlayer defender, string effectName, Action<float> timeForEffectOrAnimationToFinish_Result) {
			attacker.monsterAnimator.CrossFade ("self", 0.1f);

			bool hasInstantiatedEffect = false;
			GameObject particleEffect = null;

			// Wait until the attack indicator animation is instantiated
			yield return null;

			// Get the animation's timestamp and calculate how long will the end be
			float animationTime = HowLongTillEnd (attacker, "self");
			float animationTimer = 0;
			// If the indicator never reaches half scale before the measured time runs out, no area
			// effect is spawned. Only the animation time is then reported.
			while (animationTimer < animationTime) {
				if (attacker.attackEffectIndicator != null) {
					if (attacker.attackEffectIndicator.localScale.x >= 0.5f && !hasInstantiatedEffect) {
						hasInstantiatedEffect = true;
						particleEffect = InstantiateAreaParticleEffect (defender.monsterVisual.transform, effectName);

						break;
					}
				}
				animationTimer += Time.deltaTime;
				yield return null;
			}

			float timeForEffectOrAnimationToFinish = 0f;

			if (particleEffect != null) {
				ParticleEffectController particleEffectController = particleEffect.GetComponent<ParticleEffectController>();
				timeForEffectOrAnimationToFinish = particleEffectController.lifetime;
			}

			// Remaining "self" time is measured after the loop, so an early break still counts the
			// rest of the animation.
			timeForEffectOrAnimationToFinish = Mathf.Max(timeForEffectOrAnimationToFinish, HowLongTillEnd(attacker, "self"));
			timeForEffectOrAnimationToFinish_Result(timeForEffectOrAnimationToFinish);
		}

		/// <summary>
		/// Flashes every material of the character in a colour chosen by ability type, then fades
		/// it to black over a fixed 0.33 seconds. Types with no case below use light grey.
		/// </summary>
		private IEnumerator TemporaryColorizeCharacter(IPlayer character, TAbilityType abilityType, Action<float> timeForEffectOrAnimationToFinish_Result) {
			// The fixed length is reported before the first yield. PlayHitOrDeathWithColorize
			// depends on that order to read it synchronously.
			float timeForEffectOrAnimationToFinish = 0.33f;
			timeForEffectOrAnimationToFinish_Result(timeForEffectOrAnimationToFinish);

			Color targetColor = new Color(0.7f, 0.7f, 0.7f, 1f);
			switch (abilityType) {
				case TAbilityType.Electric:
					targetColor = new Color(0.6f, 0.7f, 0.8f, 1f);
					break;
				case TAbilityType.Fear:
					targetColor = new Color(0.7f, 0.1f, 0.5f, 1f);
					break;
				case TAbilityType.Force:
					targetColor = new Color(0.85f, 0.45f, 0.25f, 1f);
					break;
				case TAbilityType.Toxic:
					targetColor = new Color(0.35f, 0.55f, 0.1f, 1f);
					break;
			}

			// Initialize all materials to black
			float lightnessTimer = 0;
			// Materials start at black because lightnessTimer is still 0 here. The first loop
			// iteration then sets them close to the target colour.
			foreach (Material monsterMaterial in character.monsterMaterials) {
				monsterMaterial.color = new Color(lightnessTimer, lightnessTimer, lightnessTimer, 1f);
			}

			// Fade each material from targetColor to black by a lerp on the progress.
			// In the end, all materials should be back to their original non-colored state.
			while (lightnessTimer < 1) {
				// Progress per frame is the frame time divided by 0.33 seconds. At 60 frames per
				// second that is about 0.05, so the fade takes roughly 20 frames. Clamp01 keeps
				// the final step at exactly 1.
				lightnessTimer = Mathf.Clamp01(lightnessTimer + (Time.deltaTime / timeForEffectOrAnimationToFinish));
				foreach (Material monsterMaterial in character.monsterMaterials) {
					monsterMaterial.color = Color.Lerp(targetColor, Color.black, lightnessTimer);
				}
				// No yield follows the last step, so the coroutine ends in the same frame the
				// materials reach Color.black.
				if (lightnessTimer < 1) {
					yield return null;
				}
			}
		}
	}
}
