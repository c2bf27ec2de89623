/*
 * Builds a localized one-line text that describes what a castable does in a fight. GetDescription
 * renders up to four actions through GenerateAction: the first and second action, each in its
 * instant and delayed part. GenerateAction routes each action by its stat name to the HP damage,
 * HP heal, ATK/DEF/LCK or CLD builder. Each builder picks a translation key from the action's
 * sign, percent flag, current-versus-max flag, duration and timing. It fills the key with strings
 * from the helpers for amount, damage type, target and stat. An action that matches no branch
 * yields an empty string, which GetDescription drops before joining the rest with " + ".
 */
using System.Collections.Generic;
using UnityEngine;
using ixreLia.UI;
using System.Text.RegularExpressions;
using System.Globalization;

namespace PersistentDataStructures {
	public static class CastableDescription  {

		/// <summary>
		/// The order is fixed: the first action's instant and then delayed part, then the same for
		/// the second action. For example, pieces "a", "", "b", "" join to "a + b", and the first
		/// letter is then upper-cased to give "A + b".
		/// </summary>
		public static string GetDescription(ICastableInFight castable) {
			List<string> res = new List<string>();

			res.Add(GenerateAction(castable, castable.action1_instant, true));
			res.Add(GenerateAction(castable, castable.action1_delayed, false));
			res.Add(GenerateAction(castable, castable.action2_instant, true));
			res.Add(GenerateAction(castable, castable.action2_delayed, false));

			string returnString = string.Empty;

			foreach (string possiblyEmptyString in res) {
				string nextString = possiblyEmptyString;
				// Pulls a sign up against a preceding closing image tag, so "</img> +5" becomes
				// "</img>+5". Empty pieces pass through unchanged.
				nextString = nextString.Replace("</img> +", "</img>+");
				nextString = nextString.Replace("</img> -", "</img>-");
				// Empty pieces are skipped so that no stray " + " separators appear. If all four
				// pieces are empty, the result is an empty string.
				if (!nextString.Equals(string.Empty)) {
					if (returnString.Equals(string.Empty)) {
						returnString += nextString;
					} else {
						returnString += " + " + nextString;
					}
				}
			}

			// Collapses any run of two or more spaces into one, such as a run left where a
			// template argument was empty.
			returnString = Regex.Replace(returnString, @"[ ]{2,}", @" ");

			// Only the first character is upper-cased, using the current culture. Strings of
			// length 0 or 1 are returned unchanged.
			if (returnString.Length > 1) {
				returnString = returnString.Substring(0, 1).ToUpper() + returnString.Substring(1, returnString.Length - 1);
			}

			return returnString;
		}

		/// <summary>
		/// Negative HP magnitude is treated as damage and positive as healing. An HP action with
		/// magnitude zero, or an unknown stat, gives an empty string.
		/// </summary>
		private static string GenerateAction(ICastableInFight castable, FightAction fightAction, bool isInstant) {
			switch (fightAction.stat) {
				case "HP":
					if (fightAction.magnitude < 0) {
						return GenerateHPDmg(castable, fightAction, isInstant);
					} else if (fightAction.magnitude > 0) {
						return GenerateHPHeal(castable, fightAction, isInstant);
					} else {
						return string.Empty;
					}
				case "ATK":
				case "DEF":
				case "LCK":
					return GenerateATKorDEForLCK(castable, fightAction, isInstant);
				case "CLD":
					return GenerateCLD(castable, fightAction, isInstant);
				default:
					return string.Empty;

			}
		}


		/// <summary>
		/// The key family is chosen by isPercent and isFromCurrent: flat (DMG), percent of current
		/// (PERCC) or percent of max (PERCM). Duration 1 selects SHORT; a duration above 1 selects
		/// LONG and passes the duration as the last argument. A duration of 0 or below leaves res
		/// empty. The amount is shown as an absolute value because the key already implies the
		/// sign.
		/// </summary>
		private static string GenerateHPDmg(ICastableInFight castable, FightAction fightAction, bool isInstant) {
			string res = string.Empty;
			string magnitudeAmount = GetMagnitudeAmount(fightAction, true);
			string castableDamageType = GetCastableDamageType(castable);
			string target = GetTarget(fightAction);
			string stat = GetStat(fightAction);

			// Flat damage templates take no stat argument; the percent templates add the stat name
			// as an extra argument.
			if (fightAction.isPercent == false) {
				if (fightAction.duration == 1) {
					if (isInstant) {
						res = TranslationManager.instance.GetTranslationStringFormated("ABIL_DESC_DMG_INSTANT_SHORT", magnitudeAmount, castableDamageType, target);
					} else {
						res = TranslationManager.instance.GetTranslationStringFormated("ABIL_DESC_DMG_DELAYED_SHORT", magnitudeAmount, castableDamageType, target);
					}
				} else if (fightAction.duration > 1) {
					if (isInstant) {
						res = TranslationManager.instance.GetTranslationStringFormated("ABIL_DESC_DMG_INSTANT_LONG", magnitudeAmount, castableDamageType, target, fightAction.duration);
					} else {
						res = TranslationManager.instance.GetTranslationStringFormated("ABIL_DESC_DMG_DELAYED_LONG", magnitudeAmount, castableDamageType, target, fightAction.duration);
					}
				}
			} else {
				if (fightAction.isFromCurrent) {
					if (fightAction.duration == 1) {
						if (isInstant) {
							res = TranslationManager.instance.GetTranslationStringFormated("ABIL_DESC_PERCC_DMG_INSTANT_SHORT", magnitudeAmount, castableDamageType, target, stat);
						} else {
							res = TranslationManager.instance.GetTranslationStringFormated("ABIL_DESC_PERCC_DMG_DELAYED_SHORT", magnitudeAmount, castableDamageType, target, stat);
						}
					} else if (fightAction.duration > 1) {
						if (isInstant) {
							res = TranslationManager.instance.GetTranslationStringFormated("ABIL_DESC_PERCC_DMG_INSTANT_LONG", magnitudeAmount, castableDamageType, target, stat, fightAction.duration);
						} else {
							res = TranslationManager.instance.GetTranslationStringFormated("ABIL_DESC_PERCC_DMG_DELAYED_LONG", magnitudeAmount, castableDamageType, target, stat, fightAction.duration);
						}
					}
				} else {
					if (fightAction.duration == 1) {
						if (isInstant) {
							res = TranslationManager.instance.GetTranslationStringFormated("ABIL_DESC_PERCM_DMG_INSTANT_SHORT", magnitudeAmount, castableDamageType, target, stat);
						} else {
							res = TranslationManager.instance.GetTranslationStringFormated("ABIL_DESC_PERCM_DMG_DELAYED_SHORT", magnitudeAmount, castableDamageType, target, stat);
						}
					} else if (fightAction.duration > 1) {
						if (isInstant) {
							res = TranslationManager.instance.GetTranslationStringFormated("ABIL_DESC_PERCM_DMG_INSTANT_LONG", magnitudeAmount, castableDamageType, target, stat, fightAction.duration);
						} else {
							res = TranslationManager.instance.GetTranslationStringFormated("ABIL_DESC_PERCM_DMG_DELAYED_LONG", magnitudeAmount, castableDamageType, target, stat, fightAction.duration);
						}
					}
				}
			}

			return res;
		}

		/// <summary>
		/// Uses the same key selection as GenerateHPDmg, across the HEAL, PERCC and PERCM families
		/// with INSTANT/DELAYED and SHORT/LONG. Here the arguments come in the order target,
		/// amount, stat, and there is no damage type.
		/// </summary>
		private static string GenerateHPHeal(ICastableInFight castable, FightAction fightAction, bool isInstant) {
			string res = string.Empty;
			string magnitudeAmount = GetMagnitudeAmount(fightAction, true);
			string target = GetTarget(fightAction);
			string stat = GetStat(fightAction);

			if (fightAction.isPercent == false) {
				if (fightAction.duration == 1) {
					if (isInstant) {
						res = TranslationManager.instance.GetTranslationStringFormated("ABIL_DESC_HEAL_INSTANT_SHORT", target, magnitudeAmount, stat);
					} else {
						res = TranslationManager.instance.GetTranslationStringFormated("ABIL_DESC_HEAL_DELAYED_SHORT", target, magnitudeAmount, stat);
					}
				} else if (fightAction.duration > 1) {
					if (isInstant) {
						res = TranslationManager.instance.GetTranslationStringFormated("ABIL_DESC_HEAL_INSTANT_LONG", target, magnitudeAmount, stat, fightAction.duration);
					} else {
						res = TranslationManager.instance.GetTranslationStringFormated("ABIL_DESC_HEAL_DELAYED_LONG", target, magnitudeAmount, stat, fightAction.duration);
					}
				}
			} else {
				// res is still empty at this point, so += gives the same result as plain
				// assignment.
				if (fightAction.isFromCurrent) {
					if (fightAction.duration == 1) {
						if (isInstant) {
							res += TranslationManager.instance.GetTranslationStringFormated("ABIL_DESC_PERCC_HEAL_INSTANT_SHORT", target, magnitudeAmount, stat);
						} else {
							res += TranslationManager.instance.GetTranslationStringFormated("ABIL_DESC_PERCC_HEAL_DELAYED_SHORT", target, magnitudeAmount, stat);
						}
					} else if (fightAction.duration > 1) {
						if (isInstant) {
							res += TranslationManager.instance.GetTranslationStringFormated("ABIL_DESC_PERCC_HEAL_INSTANT_LONG", target, magnitudeAmount, stat, fightAction.duration);
						} else {
							res += TranslationManager.instance.GetTranslationStringFormated("ABIL_DESC_PERCC_HEAL_DELAYED_LONG", target, magnitudeAmount, stat, fightAction.duration);
						}
					}
				} else {
					if (fightAction.duration == 1) {
						if (isInstant) {
							res += TranslationManager.instance.GetTranslationStringFormated("ABIL_DESC_PERCM_HEAL_INSTANT_SHORT", target, magnitudeAmount, stat);
						} else {
							res += TranslationManager.instance.GetTranslationStringFormated("ABIL_DESC_PERCM_HEAL_DELAYED_SHORT", target, magnitudeAmount, stat);
						}
					} else if (fightAction.duration > 1) {
						if (isInstant) {
							res += TranslationManager.instance.GetTranslationStringFormated("ABIL_DESC_PERCM_HEAL_INSTANT_LONG", target, magnitudeAmount, stat, fightAction.duration);
						} else {
							res += TranslationManager.instance.GetTranslationStringFormated("ABIL_DESC_PERCM_HEAL_DELAYED_LONG", target, magnitudeAmount, stat, fightAction.duration);
						}
					}
				}
			}

			return res;
		}

		/// <summary>
		/// The magnitude keeps its sign here, for example "+3" or "-2". Percent actions wrap the
		/// amount in the NUMBER_WITH_PERCENT template.
		/// </summary>
		private static string GenerateATKorDEForLCK(ICastableInFight castable, FightAction fightAction, bool isInstant) {
			string res = string.Empty;
			string target = GetTarget(fightAction);
			string stat = GetStat(fightAction);
			string magnitudeAmount = GetMagnitudeAmount(fightAction, false);
			if (fightAction.isPercent) {
				magnitudeAmount = TranslationManager.instance.GetTranslationStringFormated("NUMBER_WITH_PERCENT", magnitudeAmount);
			}

			// A flat LCK gain whose product with luckPointImpact reaches about 1 is described as
			// maximum luck, with no amount shown. The 0.9999 threshold absorbs float rounding. For
			// example, magnitude 5 with an impact of 0.2 gives 1.0 and takes this branch.
			if (fightAction.isPercent == false && fightAction.stat.Equals("LCK") && (fightAction.magnitude * AllPersistentInfo.instance.luckPointImpact) >= 0.9999f) {
				if (fightAction.duration == 1) {
					if (isInstant) {
						res = TranslationManager.instance.GetTranslationStringFormated("ABIL_DESC_MAXLCK_INSTANT_SHORT");
					} else {
						res = TranslationManager.instance.GetTranslationStringFormated("ABIL_DESC_MAXLCK_DELAYED_SHORT");
					}
				} else if (fightAction.duration > 1) {
					if (isInstant) {
						res = TranslationManager.instance.GetTranslationStringFormated("ABIL_DESC_MAXLCK_INSTANT_LONG", fightAction.duration);
					} else {
						res = TranslationManager.instance.GetTranslationStringFormated("ABIL_DESC_MAXLCK_DELAYED_LONG", fightAction.duration);
					}
				}
			} else {
				if (fightAction.duration == 1) {
					if (isInstant) {
						res = TranslationManager.instance.GetTranslationStringFormated("ABIL_DESC_ADL_INSTANT_SHORT", target, stat, magnitudeAmount);
					} else {
						res = TranslationManager.instance.GetTranslationStringFormated("ABIL_DESC_ADL_DELAYED_SHORT", target, stat, magnitudeAmount);
					}
				} else if (fightAction.duration > 1) {
					if (isInstant) {
						res = TranslationManager.instance.GetTranslationStringFormated("ABIL_DESC_ADL_INSTANT_LONG", target, stat, magnitudeAmount, fightAction.duration);
					} else {
						res = TranslationManager.instance.GetTranslationStringFormated("ABIL_DESC_ADL_DELAYED_LONG", target, stat, magnitudeAmount, fightAction.duration);
					}
				}
			}

			return res;
		}

		/// <summary>
		/// Only the sign of the magnitude picks increase or decrease, and the amount is shown as an
		/// absolute value. Duration, timing and isPercent are ignored, and a magnitude of zero
		/// gives an empty string.
		/// </summary>
		private static string GenerateCLD(ICastableInFight castable, FightAction fightAction, bool isInstant) {
			string res = string.Empty;
			string target = GetTarget(fightAction);
			string magnitudeAmount = GetMagnitudeAmount(fightAction, true);

			if (fightAction.magnitude > 0) {
				res = TranslationManager.instance.GetTranslationStringFormated("ABIL_DESC_CLD_INCREASE", target, magnitudeAmount);
			} else if (fightAction.magnitude < 0) {
				res = TranslationManager.instance.GetTranslationStringFormated("ABIL_DESC_CLD_DECREASE", target, magnitudeAmount);
			}

			return res;
		}

		/// <summary>
		/// Maps castable.type values 1 to 4 to a translated damage-type word. Any other value gives
		/// an empty string, which the double-space collapse in GetDescription later tidies up.
		/// </summary>
		private static string GetCastableDamageType(ICastableInFight castable) {
			switch (castable.type) {
				case 1: return TranslationManager.instance.GetTranslationString("ABIL_DESC_ELECTRIC");
				case 2: return TranslationManager.instance.GetTranslationString("ABIL_DESC_FEAR");
				case 3: return TranslationManager.instance.GetTranslationString("ABIL_DESC_FORCE");
				case 4: return TranslationManager.instance.GetTranslationString("ABIL_DESC_TOXIC");
				default: return string.Empty;
			}
		}

		/// <summary>
		/// With no range, the amount is signed when takeAbsValue is false ("+5", "-5", or "+0" for
		/// zero) and absolute otherwise ("5"). With a range r, the text spans magnitude minus r to
		/// magnitude plus r, joined by an en dash.
		/// </summary>
		private static string GetMagnitudeAmount(FightAction fightAction, bool takeAbsValue) {
			if (Mathf.Approximately(fightAction.magnitudeRange, 0.0f)) {
				if (takeAbsValue == false) {
					if (fightAction.magnitude >= 0) {
						return "+" + fightAction.magnitude.ToString();
					} else {
						return fightAction.magnitude.ToString();
					}
				} else {
					return Mathf.Abs(fightAction.magnitude).ToString();
				}
			} else {
				if (takeAbsValue == false) {
					// Example: magnitude -5 with range 2 gives start -7 and end -3, formatted as
					// "-7–-3". The custom format always prints a sign, rounds to whole numbers and
					// uses the invariant culture.
					float start = fightAction.magnitude - fightAction.magnitudeRange;
					float end = fightAction.magnitude + fightAction.magnitudeRange;
					return string.Format(CultureInfo.InvariantCulture, "{0:+0;-0;+0}–{1:+0;-0;+0}", start, end);
				} else {
					// Example: magnitude -5 with range 2 gives "3–7". Unlike the signed branch,
					// these values use the current culture's float ToString and are not rounded.
					return (Mathf.Abs(fightAction.magnitude) - fightAction.magnitudeRange).ToString() + '–' + (Mathf.Abs(fightAction.magnitude) + fightAction.magnitudeRange).ToString();
				}
			}
		}

		/// <summary>
		/// Chooses the target phrase from the stat and the target code 1, 2 or 3. For HP damage
		/// only codes 1 and 3 have text; code 2 and any unknown code give an empty string.
		/// </summary>
		private static string GetTarget(FightAction fightAction) {
			switch (fightAction.stat) {
				case "HP":
					if (fightAction.magnitude < 0) {
						switch (fightAction.target) {
							case 1: return TranslationManager.instance.GetTranslationString("ABIL_DESC_DMG_TARGET_ATTACKER");
							case 3: return TranslationManager.instance.GetTranslationString("ABIL_DESC_DMG_TARGET_BOTH");
							default: return string.Empty;
						}
					} else if (fightAction.magnitude > 0) {
						switch (fightAction.target) {
							case 1: return TranslationManager.instance.GetTranslationString("ABIL_DESC_HEAL_TARGET_ATTACKER");
							case 2: return TranslationManager.instance.GetTranslationString("ABIL_DESC_HEAL_TARGET_DEFENDER");
							case 3: return TranslationManager.instance.GetTranslationString("ABIL_DESC_HEAL_TARGET_BOTH");
							default: return string.Empty;
						}
					} else {
						return string.Empty;
					}
				case "ATK":
				case "DEF":
				case "LCK":
				case "CLD":
					switch (fightAction.target) {
						case 1: return TranslationManager.instance.GetTranslationString("ABIL_DESC_ADLC_TARGET_ATTACKER");
						case 2: return TranslationManager.instance.GetTranslationString("ABIL_DESC_ADLC_TARGET_DEFENDER");
						case 3: return TranslationManager.instance.GetTranslationString("ABIL_DESC_ADLC_TARGET_BOTH");
						default: return string.Empty;
					}
				default:
					return string.Empty;
			}
		}

		/// <summary>
		/// Returns the translated name of the stat for use inside templates. Unknown stats give an
		/// empty string.
		/// </summary>
		private static string GetStat(FightAction fightAction) {
			switch (fightAction.stat) {
				case "HP":
					return TranslationManager.instance.GetTranslationString("ABIL_DESC_HP_STAT");
				case "ATK":
					return TranslationManager.instance.GetTranslationString("ABIL_DESC_ATK_STAT");
				case "DEF":
					return TranslationManager.instance.GetTranslationString("ABIL_DESC_DEF_STAT");
				case "LCK":
					return TranslationManager.instance.GetTranslationString("ABIL_DESC_LCK_STAT");
				case "CLD":
					return TranslationManager.instance.GetTranslationString("ABIL_DESC_CLD_STAT");
				default:
					return string.Empty;
			}
		}

	}
}
