/*
 * Shows a class-rank icon texture looked up by name in IconCacheLoader.AllCacheDict. CreateUI
 * instantiates the prefab under a parent, attaches this component and flattens its z to depth;
 * SetClassRankData or SetCacheIconTex then sets the texture.
 */
using UnityEngine;

public class ClassRankIconUI : MonoBehaviour
{
	public UITexture Icon { get; private set; }

	public UILabel Text { get; private set; }

	protected virtual void Awake()
	{
		GameObject target;
		// A missing child just leaves its property null, but a child without the expected
		// component ends Awake and skips the later lookups.
		if (Utility.FindChildNullCheck(base.gameObject.transform, "Icon", out target))
		{
			if (!Utility.ComponentNullCheck(target, out UITexture target2))
			{
				return;
			}
			Icon = target2;
		}
		if (Utility.FindChildNullCheck(base.gameObject.transform, "Text", out target))
		{
			if (!Utility.ComponentNullCheck(target, out UILabel target3))
			{
				return;
			}
			Text = target3;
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
		string iconId = rankData.TexName;
		SetCacheIconTex(iconId);
	}

	public void SetCacheIconTex(string iconId)
	{
		if (IconCacheLoader.AllCacheDict != null)
		{
			if (IconCacheLoader.AllCacheDict.TryGetValue(iconId, out Texture2D value))
			{
				SetIconTex(value);
			}
			else
			{
				// A missing key only logs a warning and leaves the previously shown texture in
				// place.
				Console.LogWarning("!!!Not Get Value IconCacheLoader.AllCacheDict\nIconName = " + iconId + "!!!");
			}
		}
		else
		{
			Console.LogError("null IconCacheLoader.AllCacheDict");
		}
	}

	public void ResetIcon()
	{
		if (!(Icon == null))
		{
			Icon.mainTexture = null;
		}
	}

	private void SetIconTex(Texture2D Tex)
	{
		// Assigns only when the texture name differs, so repeated calls with the same icon leave
		// the texture untouched.
		if (!(Icon == null) && !(Tex == null) && (Icon.mainTexture == null || Icon.mainTexture.name != Tex.name))
		{
			Icon.mainTexture = Tex;
		}
	}

	public void ZtoDepth(float depth = 0f)
	{
		GarbezaUIUtility.ZtoDepth(base.gameObject, depth);
	}

	public static ClassRankIconUI CreateUI(GameObject parentObj, string name = null)
	{
		ClassRankIconUI result = null;
		// A null or empty name falls back to the prefab's name.
		if (string.IsNullOrEmpty(name))
		{
			name = "ClassRankIconUI";
		}
		GameObject gameObject = GarbezaUIUtility.CreateGameObject(name, parentObj, GameConst.CLASSRANK_RESOURCE_PATH + "ClassRankIconUI");
		if (gameObject == null)
		{
			Console.LogError("Miss ClassRankIconUiObj Create");
			return null;
		}
		result = Utility.SetComponent<ClassRankIconUI>(gameObject);
		result.ZtoDepth();
		return result;
	}
}
