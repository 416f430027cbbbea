/*
 * One row of the class-rank list. Awake binds its icon, name label, rank number label and flash
 * sprite by child path. SetClassRankData fills them from a BattleRankData and lights the flash
 * only on the player's own rank. CreateUI instantiates the ClassRank_Org prefab under a parent.
 */
using UnityEngine;

public class ClassRankPartsUI : MonoBehaviour
{
	public ClassRankIconUI IconUI { get; private set; }

	public UILabel Name { get; private set; }

	public UILabel Num { get; private set; }

	public UISprite Flash { get; private set; }

	protected virtual void Awake()
	{
		GameObject target;
		// A missing child leaves its property null, but a found child without the component ends
		// Awake early.
		if (Utility.FindChildNullCheck(base.gameObject.transform, "ClassRankIconUI", out target))
		{
			IconUI = Utility.SetComponent<ClassRankIconUI>(target);
			if (!IconUI)
			{
				return;
			}
		}
		if (Utility.FindChildNullCheck(base.gameObject.transform, "ClassName", out target))
		{
			if (!Utility.ComponentNullCheck(target, out UILabel target2))
			{
				return;
			}
			Name = target2;
		}
		if (Utility.FindChildNullCheck(base.gameObject.transform, "ClassRankNumAll/Num", out target))
		{
			if (!Utility.ComponentNullCheck(target, out UILabel target2))
			{
				return;
			}
			Num = target2;
		}
		if (Utility.FindChildNullCheck(base.gameObject.transform, "Flash", out target))
		{
			if (!Utility.ComponentNullCheck(target, out UISprite target3))
			{
				return;
			}
			Flash = target3;
		}
	}

	private void Start()
	{
	}

	private void Update()
	{
	}

	public void SetClassRankData(PvP.BattleRankData rankData)
	{
		IconUI.SetClassRankData(rankData);
		Name.text = rankData.Title;
		Num.text = rankData.RankText;
		// Compares against the player's current rank id, so only a row matching it shows the
		// flash.
		if (StaticGameVarbs.PlayerUserStatus.MyBpRank.RankId == rankData.RankId)
		{
			Flash.enabled = true;
		}
		else
		{
			Flash.enabled = false;
		}
	}

	public static ClassRankPartsUI CreateUI(GameObject parentObj, string name = null)
	{
		ClassRankPartsUI result = null;
		// A null or empty name falls back to the default name.
		if (string.IsNullOrEmpty(name))
		{
			name = "ClassRankPartsUI";
		}
		GameObject gameObject = GarbezaUIUtility.CreateGameObject(name, parentObj, GameConst.CLASSRANK_RESOURCE_PATH + "ClassRank_Org");
		if (gameObject == null)
		{
			Console.LogError("Miss classRankPartsUiObj Create");
			return null;
		}
		result = Utility.SetComponent<ClassRankPartsUI>(gameObject);
		return result;
	}
}
