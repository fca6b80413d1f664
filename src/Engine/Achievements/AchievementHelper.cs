/*
 * Serves the achievements screen and platform sync from one fixed set of 32 achievement codes,
 * each starting with "aq3_". GetAchievementsList builds one display item per code, taking title
 * and description from Achievement and the unlocked flag from AchievementContext, then moves
 * unlocked items to the front. Progress comes from GetAchievementValues, which pairs a live
 * counter in AchievementContext.Stats with a hard-coded target. The description text and the
 * percentage both read that pair. Points, icon resource names and external platform ids are
 * separate lookups by code. A code added to the list therefore gets only the default 5 points, no
 * icon and no id until it is added to each lookup.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Zenvodor.XQuest1.Common;
using Zenvodor.XQuest1.Engine.Language;

namespace Zenvodor.XQuest1.Engine.Achievements
{
	public class AchievementHelper
	{
		/// <summary>
		/// Returns a new list on every call, built in the fixed order below and then reordered so
		/// unlocked achievements come first. The reorder is stable: unlocked items keep their
		/// relative order, and so do locked ones.
		/// </summary>
		public static List<AchievementListItem> GetAchievementsList()
		{
			List<AchievementListItem> list = new List<AchievementListItem>();
			list.Add(AchievementHelper.GetAchievementListItem("aq3_killedevoked"));
			list.Add(AchievementHelper.GetAchievementListItem("aq3_killedcreatlow"));
			list.Add(AchievementHelper.GetAchievementListItem("aq3_killedcreatmed"));
			list.Add(AchievementHelper.GetAchievementListItem("aq3_killedcreathigh"));
			list.Add(AchievementHelper.GetAchievementListItem("aq3_diceroll"));
			list.Add(AchievementHelper.GetAchievementListItem("aq3_goldspent"));
			list.Add(AchievementHelper.GetAchievementListItem("aq3_goldfromsales"));
			list.Add(AchievementHelper.GetAchievementListItem("aq3_trapsdiscovered"));
			list.Add(AchievementHelper.GetAchievementListItem("aq3_trapsarmed"));
			list.Add(AchievementHelper.GetAchievementListItem("aq3_trapsdisarmed"));
			list.Add(AchievementHelper.GetAchievementListItem("aq3_spellscasted"));
			list.Add(AchievementHelper.GetAchievementListItem("aq3_goldfound"));
			list.Add(AchievementHelper.GetAchievementListItem("aq3_itemsearched"));
			list.Add(AchievementHelper.GetAchievementListItem("aq3_itemsempty"));
			list.Add(AchievementHelper.GetAchievementListItem("aq3_dungeoncompleted"));
			list.Add(AchievementHelper.GetAchievementListItem("aq3_purchequiptypes"));
			list.Add(AchievementHelper.GetAchievementListItem("aq3_purchiapitem"));
			list.Add(AchievementHelper.GetAchievementListItem("aq3_rcherolvl2"));
			list.Add(AchievementHelper.GetAchievementListItem("aq3_rcherolvl10"));
			list.Add(AchievementHelper.GetAchievementListItem("aq3_rcherolvl15"));
			list.Add(AchievementHelper.GetAchievementListItem("aq3_questprim"));
			list.Add(AchievementHelper.GetAchievementListItem("aq3_questside"));
			list.Add(AchievementHelper.GetAchievementListItem("aq3_questmulti"));
			list.Add(AchievementHelper.GetAchievementListItem("aq3_questprimhc"));
			list.Add(AchievementHelper.GetAchievementListItem("aq3_questsidehc"));
			list.Add(AchievementHelper.GetAchievementListItem("aq3_arcanelow"));
			list.Add(AchievementHelper.GetAchievementListItem("aq3_arcanehigh"));
			list.Add(AchievementHelper.GetAchievementListItem("aq3_klboss1"));
			list.Add(AchievementHelper.GetAchievementListItem("aq3_klboss2"));
			list.Add(AchievementHelper.GetAchievementListItem("aq3_klboss3"));
			list.Add(AchievementHelper.GetAchievementListItem("aq3_klboss4"));
			list.Add(AchievementHelper.GetAchievementListItem("aq3_klboss5"));
			// num is the next front slot for an unlocked item. Moving item i to num only shifts
			// the items from num to i-1 right by one, so index i+1 still holds the next unvisited
			// item and the loop index needs no adjustment. Example: [A, B*, C, D*] (* unlocked)
			// becomes [B*, A, C, D*] at i=1 and then [B*, D*, A, C] at i=3.
			int num = 0;
			for (int i = 0; i < list.Count; i++)
			{
				if (list[i].IsAchieved)
				{
					AchievementListItem item = list[i];
					list.RemoveAt(i);
					list.Insert(num, item);
					num++;
					// This is reached only when every item is unlocked, and only at the last
					// index, so the break just ends the loop early.
					if (num >= list.Count)
					{
						break;
					}
				}
			}
			return list;
		}

		/// <summary>
		/// Builds one display item. The text comes from a new Achievement for the code, and
		/// IsAchieved stays false unless AchievementContext reports the code unlocked.
		/// </summary>
		private static AchievementListItem GetAchievementListItem(string code)
		{
			AchievementListItem achievementListItem = new AchievementListItem();
			Achievement achievement = new Achievement(code);
			achievementListItem.Code = achievement.Code;
			achievementListItem.Title = achievement.Title;
			achievementListItem.Description = achievement.Description;
			if (AchievementContext.IsAchievementUnlocked(code))
			{
				achievementListItem.IsAchieved = true;
			}
			return achievementListItem;
		}

		/// <summary>
		/// Looks up the localized title under "ach_&lt;code without aq3_&gt;_title", so
		/// "aq3_klboss1" reads "ach_klboss1_title". Any exception during the lookup is swallowed,
		/// including the one a null code causes. A null or empty result then falls back to the code
		/// wrapped in asterisks, e.g. "*aq3_klboss1*", so the caller always gets some visible text.
		/// </summary>
		public static string GetAchievementTitle(string code)
		{
			string text = string.Empty;
			try
			{
				string key = code;
				// Replace removes every occurrence of "aq3_", not only the leading one; each
				// listed code contains it once.
				if (key.StartsWith("aq3_"))
				{
					key = key.Replace("aq3_", string.Empty);
				}
				text = XAchievRes.GetString("ach_" + key + "_title");
			}
			catch
			{
			}
			if (text == null || text.Length == 0)
			{
				text = "*" + code + "*";
			}
			return text;
		}

		/// <summary>
		/// Reads the localized description under "ach_&lt;code without aq3_&gt;_description". When
		/// the achievement has a numeric target, it substitutes that target into the text's {0}
		/// placeholder. Unlike the title there is no fallback: a failed lookup returns the empty
		/// string, and an empty or null resource value is returned as it is.
		/// </summary>
		public static string GetAchievementDescription(string code)
		{
			string text = string.Empty;
			try
			{
				string key = code;
				if (key.StartsWith("aq3_"))
				{
					key = key.Replace("aq3_", string.Empty);
				}
				text = XAchievRes.GetString("ach_" + key + "_description");
			}
			catch
			{
			}
			// Only non-empty text is formatted. Codes whose target is 0 in GetAchievementValues,
			// such as the klboss and rcherolvl codes, return the stored text unchanged.
			if (text != null && text.Length > 0)
			{
				try
				{
					long[] achievementValues = AchievementHelper.GetAchievementValues(code);
					// Example: "aq3_goldspent" has target 100000, which "#,##0" renders as
					// "100,000" under a culture that groups with commas. If string.Format throws,
					// the assignment is skipped and the unformatted text is returned.
					if (achievementValues[1] > 0L)
					{
						text = string.Format(text, achievementValues[1].ToString("#,##0"));
					}
				}
				catch
				{
				}
			}
			return text;
		}

		/// <summary>
		/// Returns a two-element array: [0] is the current counter from AchievementContext.Stats
		/// and [1] is the target. Codes not matched here, such as the klboss, rcherolvl, questprim
		/// and questmulti codes, get {0, 0}. GetAchievementDescription and
		/// GetAchievementPercentComplete treat that pair as having no target. Some counters feed
		/// several codes with rising targets: creaturesKilled is measured against 50, 200 and 500,
		/// and maxArcaneItemsFound against 5 and 20.
		/// </summary>
		public static long[] GetAchievementValues(string code)
		{
			long num = 0L;
			int num2 = 0;
			if ("aq3_killedevoked".Equals(code))
			{
				num = AchievementContext.Stats.evokedCreaturesKilled;
				num2 = 25;
			}
			else if ("aq3_killedcreatlow".Equals(code))
			{
				num = AchievementContext.Stats.creaturesKilled;
				num2 = 50;
			}
			else if ("aq3_killedcreatmed".Equals(code))
			{
				num = AchievementContext.Stats.creaturesKilled;
				num2 = 200;
			}
			else if ("aq3_killedcreathigh".Equals(code))
			{
				num = AchievementContext.Stats.creaturesKilled;
				num2 = 500;
			}
			else if ("aq3_diceroll".Equals(code))
			{
				num = AchievementContext.Stats.diceRolled;
				num2 = 1000;
			}
			else if ("aq3_goldspent".Equals(code))
			{
				num = AchievementContext.Stats.totalGoldSpent;
				num2 = 100000;
			}
			else if ("aq3_goldfromsales".Equals(code))
			{
				num = AchievementContext.Stats.totalGoldFromSales;
				num2 = 50000;
			}
			else if ("aq3_trapsdiscovered".Equals(code))
			{
				num = AchievementContext.Stats.trapsDiscovered;
				num2 = 50;
			}
			else if ("aq3_trapsarmed".Equals(code))
			{
				num = AchievementContext.Stats.trapsArmed;
				num2 = 25;
			}
			else if ("aq3_trapsdisarmed".Equals(code))
			{
				num = AchievementContext.Stats.trapsDisarmed;
				num2 = 25;
			}
			else if ("aq3_spellscasted".Equals(code))
			{
				num = AchievementContext.Stats.spellsCasted;
				num2 = 200;
			}
			else if ("aq3_goldfound".Equals(code))
			{
				num = AchievementContext.Stats.totalGoldFromSearch;
				num2 = 20000;
			}
			else if ("aq3_itemsearched".Equals(code))
			{
				num = AchievementContext.Stats.itemsSearched;
				num2 = 100;
			}
			else if ("aq3_itemsempty".Equals(code))
			{
				num = AchievementContext.Stats.itemsEmptyFound;
				num2 = 50;
			}
			else if ("aq3_purchequiptypes".Equals(code))
			{
				// Progress is the number of entries in purchasedEquipments, and a null list counts
				// as 0.
				num = (long)((AchievementContext.Stats.purchasedEquipments != null) ? AchievementContext.Stats.purchasedEquipments.Count : 0);
				num2 = 25;
			}
			else if ("aq3_questside".Equals(code))
			{
				num = AchievementContext.Stats.questSideCompleted;
				num2 = 5;
			}
			else if ("aq3_questsidehc".Equals(code))
			{
				num = AchievementContext.Stats.questSideHardcoreCompleted;
				num2 = 5;
			}
			else if ("aq3_arcanelow".Equals(code))
			{
				num = AchievementContext.Stats.maxArcaneItemsFound;
				num2 = 5;
			}
			else if ("aq3_arcanehigh".Equals(code))
			{
				num = AchievementContext.Stats.maxArcaneItemsFound;
				num2 = 20;
			}
			// The int target is widened to long so both values fit in one array.
			return new long[]
			{
				num,
				(long)num2
			};
		}

		/// <summary>
		/// Computes progress as a percentage, current*100/target in float, capped at 100. Example:
		/// with creaturesKilled = 120, aq3_killedcreatmed (target 200) gives 60, and
		/// aq3_killedcreatlow (target 50) gives 240, clamped to 100. It returns 0 when either value
		/// is 0, so codes without a target always report 0.
		/// </summary>
		public static float GetAchievementPercentComplete(string code)
		{
			long[] achievementValues = AchievementHelper.GetAchievementValues(code);
			if (achievementValues[0] > 0L && achievementValues[1] > 0L)
			{
				float num = (float)achievementValues[0] * 100f / (float)achievementValues[1];
				if (num > 100f)
				{
					num = 100f;
				}
				return num;
			}
			return 0f;
		}

		/// <summary>
		/// Gives a fixed point value per code, compared by string value. Every code in
		/// GetAchievementsList has an entry here. Any other code, including null, earns the default
		/// 5 at the end.
		/// </summary>
		public static int GetPointsForAchievement(string code)
		{
			if (code == "aq3_killedevoked")
			{
				return 10;
			}
			if (code == "aq3_killedcreatlow")
			{
				return 10;
			}
			if (code == "aq3_killedcreatmed")
			{
				return 25;
			}
			if (code == "aq3_killedcreathigh")
			{
				return 50;
			}
			if (code == "aq3_diceroll")
			{
				return 20;
			}
			if (code == "aq3_goldspent")
			{
				return 20;
			}
			if (code == "aq3_goldfromsales")
			{
				return 20;
			}
			if (code == "aq3_trapsdiscovered")
			{
				return 20;
			}
			if (code == "aq3_trapsarmed")
			{
				return 20;
			}
			if (code == "aq3_trapsdisarmed")
			{
				return 20;
			}
			if (code == "aq3_spellscasted")
			{
				return 20;
			}
			if (code == "aq3_goldfound")
			{
				return 20;
			}
			if (code == "aq3_itemsearched")
			{
				return 20;
			}
			if (code == "aq3_itemsempty")
			{
				return 20;
			}
			if (code == "aq3_dungeoncompleted")
			{
				return 10;
			}
			if (code == "aq3_purchequiptypes")
			{
				return 20;
			}
			if (code == "aq3_purchiapitem")
			{
				return 100;
			}
			if (code == "aq3_rcherolvl2")
			{
				return 20;
			}
			if (code == "aq3_rcherolvl10")
			{
				return 50;
			}
			if (code == "aq3_rcherolvl15")
			{
				return 100;
			}
			if (code == "aq3_klboss1")
			{
				return 20;
			}
			if (code == "aq3_klboss2")
			{
				return 40;
			}
			if (code == "aq3_klboss3")
			{
				return 60;
			}
			if (code == "aq3_klboss4")
			{
				return 80;
			}
			if (code == "aq3_klboss5")
			{
				return 100;
			}
			if (code == "aq3_questprim")
			{
				return 15;
			}
			if (code == "aq3_questside")
			{
				return 15;
			}
			if (code == "aq3_questmulti")
			{
				return 15;
			}
			if (code == "aq3_questprimhc")
			{
				return 15;
			}
			if (code == "aq3_questsidehc")
			{
				return 15;
			}
			if (code == "aq3_arcanelow")
			{
				return 10;
			}
			if (code == "aq3_arcanehigh")
			{
				return 20;
			}
			return 5;
		}

		/// <summary>
		/// Maps each of the 32 listed codes to an icon resource name. Any other code, including
		/// null, gets null, which the caller has to handle.
		/// </summary>
		public static string GetAchievementIcon(string code)
		{
			if (code == "aq3_killedevoked")
			{
				return "char-enemy-skeleton_wizard-icon";
			}
			if (code == "aq3_killedcreatlow")
			{
				return "char-enemy-goblin_warrior-icon";
			}
			if (code == "aq3_killedcreatmed")
			{
				return "char-enemy-evo_troll-icon";
			}
			if (code == "aq3_killedcreathigh")
			{
				return "char-enemy-destroyer-icon";
			}
			if (code == "aq3_diceroll")
			{
				return "char-enemy-evo_golem-icon";
			}
			if (code == "aq3_goldspent")
			{
				return "char-enemy-orc_warrior-icon";
			}
			if (code == "aq3_goldfromsales")
			{
				return "char-enemy-pighead-icon";
			}
			if (code == "aq3_trapsdiscovered")
			{
				return "char-enemy-troll_warrior-icon";
			}
			if (code == "aq3_trapsarmed")
			{
				return "char-enemy-troll_wizard-icon";
			}
			if (code == "aq3_trapsdisarmed")
			{
				return "char-enemy-evo_minotaur-icon";
			}
			if (code == "aq3_spellscasted")
			{
				return "char-enemy-sorceress-icon";
			}
			if (code == "aq3_goldfound")
			{
				return "char-enemy-demon-icon";
			}
			if (code == "aq3_itemsearched")
			{
				return "char-enemy-cyclops-icon";
			}
			if (code == "aq3_itemsempty")
			{
				return "char-enemy-demonfit1-icon";
			}
			if (code == "aq3_dungeoncompleted")
			{
				return "char-enemy-ghoul-icon";
			}
			if (code == "aq3_purchequiptypes")
			{
				return "char-enemy-ogre-icon";
			}
			if (code == "aq3_purchiapitem")
			{
				return "char-enemy-icegolem-icon";
			}
			if (code == "aq3_rcherolvl2")
			{
				return "char-enemy-spider-icon";
			}
			if (code == "aq3_rcherolvl10")
			{
				return "char-enemy-skeleton_warrior-icon";
			}
			if (code == "aq3_rcherolvl15")
			{
				return "char-enemy-transf_lizard-icon";
			}
			if (code == "aq3_klboss1")
			{
				return "char-enemy-boss_warchief-icon";
			}
			if (code == "aq3_klboss2")
			{
				return "char-enemy-boss_savage-icon";
			}
			if (code == "aq3_klboss3")
			{
				return "char-enemy-boss_necromancer-icon";
			}
			if (code == "aq3_klboss4")
			{
				return "char-enemy-boss_dark_lord-icon";
			}
			if (code == "aq3_klboss5")
			{
				return "char-enemy-boss_death-icon";
			}
			if (code == "aq3_questprim")
			{
				return "char-enemy-demolisher-icon";
			}
			if (code == "aq3_questside")
			{
				return "char-enemy-witch-icon";
			}
			if (code == "aq3_questmulti")
			{
				return "char-enemy-deadwarrior-icon";
			}
			if (code == "aq3_questprimhc")
			{
				return "char-enemy-transf_wolf-icon";
			}
			if (code == "aq3_questsidehc")
			{
				return "char-enemy-transf_leopard-icon";
			}
			if (code == "aq3_arcanelow")
			{
				return "char-enemy-ifrit-icon";
			}
			if (code == "aq3_arcanehigh")
			{
				return "char-enemy-darkknight-icon";
			}
			return null;
		}

		/// <summary>
		/// Maps each listed code to its achievement identifier for Android, and returns null for
		/// any other code. The numbering follows this method's order, not the display order of
		/// GetAchievementsList. For example, aq3_klboss1 is 21 here, while the quest and arcane
		/// codes come before it in the list.
		/// </summary>
		public static string GetAndroidAchievementId(string achievementCode)
		{
			if (achievementCode == "aq3_killedevoked")
			{
				return "PLAY_GAMES_ACHIEVEMENT_ID_01";
			}
			if (achievementCode == "aq3_killedcreatlow")
			{
				return "PLAY_GAMES_ACHIEVEMENT_ID_02";
			}
			if (achievementCode == "aq3_killedcreatmed")
			{
				return "PLAY_GAMES_ACHIEVEMENT_ID_03";
			}
			if (achievementCode == "aq3_killedcreathigh")
			{
				return "PLAY_GAMES_ACHIEVEMENT_ID_04";
			}
			if (achievementCode == "aq3_diceroll")
			{
				return "PLAY_GAMES_ACHIEVEMENT_ID_05";
			}
			if (achievementCode == "aq3_goldspent")
			{
				return "PLAY_GAMES_ACHIEVEMENT_ID_06";
			}
			if (achievementCode == "aq3_goldfromsales")
			{
				return "PLAY_GAMES_ACHIEVEMENT_ID_07";
			}
			if (achievementCode == "aq3_trapsdiscovered")
			{
				return "PLAY_GAMES_ACHIEVEMENT_ID_08";
			}
			if (achievementCode == "aq3_trapsarmed")
			{
				return "PLAY_GAMES_ACHIEVEMENT_ID_09";
			}
			if (achievementCode == "aq3_trapsdisarmed")
			{
				return "PLAY_GAMES_ACHIEVEMENT_ID_10";
			}
			if (achievementCode == "aq3_spellscasted")
			{
				return "PLAY_GAMES_ACHIEVEMENT_ID_11";
			}
			if (achievementCode == "aq3_goldfound")
			{
				return "PLAY_GAMES_ACHIEVEMENT_ID_12";
			}
			if (achievementCode == "aq3_itemsearched")
			{
				return "PLAY_GAMES_ACHIEVEMENT_ID_13";
			}
			if (achievementCode == "aq3_itemsempty")
			{
				return "PLAY_GAMES_ACHIEVEMENT_ID_14";
			}
			if (achievementCode == "aq3_dungeoncompleted")
			{
				return "PLAY_GAMES_ACHIEVEMENT_ID_15";
			}
			if (achievementCode == "aq3_purchequiptypes")
			{
				return "PLAY_GAMES_ACHIEVEMENT_ID_16";
			}
			if (achievementCode == "aq3_purchiapitem")
			{
				return "PLAY_GAMES_ACHIEVEMENT_ID_17";
			}
			if (achievementCode == "aq3_rcherolvl2")
			{
				return "PLAY_GAMES_ACHIEVEMENT_ID_18";
			}
			if (achievementCode == "aq3_rcherolvl10")
			{
				return "PLAY_GAMES_ACHIEVEMENT_ID_19";
			}
			if (achievementCode == "aq3_rcherolvl15")
			{
				return "PLAY_GAMES_ACHIEVEMENT_ID_20";
			}
			if (achievementCode == "aq3_klboss1")
			{
				return "PLAY_GAMES_ACHIEVEMENT_ID_21";
			}
			if (achievementCode == "aq3_klboss2")
			{
				return "PLAY_GAMES_ACHIEVEMENT_ID_22";
			}
			if (achievementCode == "aq3_klboss3")
			{
				return "PLAY_GAMES_ACHIEVEMENT_ID_23";
			}
			if (achievementCode == "aq3_klboss4")
			{
				return "PLAY_GAMES_ACHIEVEMENT_ID_24";
			}
			if (achievementCode == "aq3_klboss5")
			{
				return "PLAY_GAMES_ACHIEVEMENT_ID_25";
			}
			if (achievementCode == "aq3_questprim")
			{
				return "PLAY_GAMES_ACHIEVEMENT_ID_26";
			}
			if (achievementCode == "aq3_questside")
			{
				return "PLAY_GAMES_ACHIEVEMENT_ID_27";
			}
			if (achievementCode == "aq3_questmulti")
			{
				return "PLAY_GAMES_ACHIEVEMENT_ID_28";
			}
			if (achievementCode == "aq3_questprimhc")
			{
				return "PLAY_GAMES_ACHIEVEMENT_ID_29";
			}
			if (achievementCode == "aq3_questsidehc")
			{
				return "PLAY_GAMES_ACHIEVEMENT_ID_30";
			}
			if (achievementCode == "aq3_arcanelow")
			{
				return "PLAY_GAMES_ACHIEVEMENT_ID_31";
			}
			if (achievementCode == "aq3_arcanehigh")
			{
				return "PLAY_GAMES_ACHIEVEMENT_ID_32";
			}
			return null;
		}
	}
}
