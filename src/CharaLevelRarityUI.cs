/*
 * Writes a character's level and its weapon and costume rarity into three labels. Awake binds
 * LevelNum, WepRarityNum and CosRarityNum by child path, and each setter writes its own label,
 * treating zero input as blank.
 */
using System;
using UnityEngine;

public class CharaLevelRarityUI : MonoBehaviour
{
	protected GarbezaSystemText sysText => Toolbox.Get<GarbezaSystemText>();

	public UILabel LevelNum { get; set; }

	public UILabel WepRarityNum { get; set; }

	public UILabel CosRarityNum { get; set; }

	private void Awake()
	{
		GameObject gameObject = null;
		UILabel label = null;
		bool childFound = Utility.FindChildNullCheck(base.gameObject.transform, "LevelAll/LevelNum", out gameObject);
		bool componentFound = Utility.ComponentNullCheck(gameObject, out label);
		// Lookups stop at the first miss, so later labels stay null and their setters silently
		// skip.
		if (!childFound || !componentFound)
		{
			return;
		}
		LevelNum = label;
		childFound = Utility.FindChildNullCheck(base.gameObject.transform, "WeaponRarityAll/WeaponRankNum1", out gameObject);
		componentFound = Utility.ComponentNullCheck(gameObject, out label);
		if (!childFound || !componentFound)
		{
			return;
		}
		WepRarityNum = label;
		childFound = Utility.FindChildNullCheck(base.gameObject.transform, "CostumeRarityAll/CostumeRankNum1", out gameObject);
		componentFound = Utility.ComponentNullCheck(gameObject, out label);
		if (childFound && componentFound)
		{
			CosRarityNum = label;
		}
	}

	private void Start()
	{
	}

	private void Update()
	{
	}

	public void SetLevel(int Level)
	{
		if (!(LevelNum == null))
		{
			// SelectCharaUI.ResetPrmDisplay passes 0 here to clear the label.
			if (Level == 0)
			{
				LevelNum.text = String.Empty;
			}
			else
			{
				LevelNum.text = Level.ToString();
			}
		}
	}

	public void SetWeaponRarity(int Rarity, int EvoRank)
	{
		if (!(WepRarityNum == null))
		{
			// Both values zero, as passed on reset, clears the label instead of formatting.
			if (Rarity == 0 && EvoRank == 0)
			{
				WepRarityNum.text = String.Empty;
				return;
			}
			string format = sysText.GetText("Rarity_001");
			string arg = String.Empty;
			if (EvoRank != 0)
			{
				arg = "+" + EvoRank;
			}
			// The first format argument is the rarity minus the evolution rank, and the second is
			// a suffix. Rarity 5 with EvoRank 2 gives 3 and "+2"; EvoRank 0 leaves the suffix
			// empty.
			WepRarityNum.text = string.Format(format, Rarity - EvoRank, arg);
		}
	}

	public void SetCostumeRarity(int Rarity, int EvoRank)
	{
		if (!(CosRarityNum == null))
		{
			if (Rarity == 0 && EvoRank == 0)
			{
				CosRarityNum.text = String.Empty;
				return;
			}
			string format = sysText.GetText("Rarity_001");
			string arg = String.Empty;
			if (EvoRank != 0)
			{
				arg = "+" + EvoRank;
			}
			// Uses the same formatting as SetWeaponRarity, applied to the costume label.
			CosRarityNum.text = string.Format(format, Rarity - EvoRank, arg);
		}
	}
}
