/*
 * Evolution-material icon that, besides the icon texture, switches between two frame groups: a
 * normal frame and base pair tinted by material grade, and a separate super-ball group. Awake
 * caches the pieces in order and stops at the first one missing, so later fields can stay null.
 * SetEvolutuionItemData passes the icon id to SetIconTex. SetIconTex loads the texture from
 * IconCacheLoader's cache and then calls SetFrame with the same id, so the frame is updated even
 * when the texture lookup fails.
 */
using UnityEngine;

public class EvolutionItemIconUI : BaseIconUI
{
	public UITexture IconTex { get; private set; }

	public UISprite NormalFrame { get; private set; }
	public UISprite NormalBase { get; private set; }

	public GameObject NormalAllObj { get; private set; }
	public GameObject SuperBallAllObj { get; private set; }

	/// <summary>
	/// Icon id that selects the super-ball frame group instead of the tinted normal one.
	/// </summary>
	const string SUPER_BALL_SPRITENAME = "evo_5_se_icn";

	protected override void Awake()
	{
		GameObject obj;
		UITexture iconTex;
		UISprite normalFrame;
		bool hasChild = false;
		bool hasComponent = false;
		base.Awake();
		// Searches from this object's root with paths under IconAll, not from InputUI.
		hasChild = Utility.FindChildNullCheck(gameObject.transform, "IconAll/Icon", out obj);
		hasComponent = Utility.ComponentNullCheck<UITexture>(obj, out iconTex);
		if (!hasChild || !hasComponent)
			return;
		IconTex = iconTex;


		hasChild = Utility.FindChildNullCheck(gameObject.transform, "IconAll/NormalAll", out obj);
		if (!hasChild)
			return;
		NormalAllObj = obj;

		hasChild = Utility.FindChildNullCheck(NormalAllObj.transform, "Frame", out obj);
		hasComponent = Utility.ComponentNullCheck<UISprite>(obj, out normalFrame);
		if (!hasChild || !hasComponent)
			return;
		NormalFrame = normalFrame;

		hasChild = Utility.FindChildNullCheck(NormalAllObj.transform, "Base", out obj);
		hasComponent = Utility.ComponentNullCheck<UISprite>(obj, out normalFrame);
		if (!hasChild || !hasComponent)
			return;
		NormalBase = normalFrame;

		hasChild = Utility.FindChildNullCheck(gameObject.transform, "IconAll/SuperBallAll", out obj);
		if (!hasChild)
			return;
		SuperBallAllObj = obj;
	}

	void Start()
	{
	}

	void Update()
	{
	}

	/// <summary>
	/// The id is split on '_' and its third part chooses the tint for both frame and base: "s"
	/// copper, "m" silver, "l" gold. Any other value keeps the current colors. Example: "a_b_l_c"
	/// splits into four parts and str[2] is "l", so the tint is gold.
	/// </summary>
	void SetFrame(string IconId)
	{
		if (IconId == SUPER_BALL_SPRITENAME)
		{
			NormalAllObj.SetActive(false);
			SuperBallAllObj.SetActive(true);
		}
		else
		{
			NormalAllObj.SetActive(true);
			SuperBallAllObj.SetActive(false);
			var str = IconId.Split('_');
			if (str.Length != 4)
			{
				Console.LogError("EvolutionItemIconUI IconId Length Error");
			}
			switch (str[2])
			{
				case "s": // 青銅
					NormalFrame.color = GameConst.EVO_ITEM_FRAME_COPPER;
					NormalBase.color = GameConst.EVO_ITEM_FRAME_COPPER;
					break;
				case "m": // 白銀
					NormalFrame.color =  GameConst.EVO_ITEM_FRAME_SILVER;
					NormalBase.color = GameConst.EVO_ITEM_FRAME_SILVER;
					break;
				case "l": // 黄金
					NormalFrame.color =  GameConst.EVO_ITEM_FRAME_GOLD;
					NormalBase.color = GameConst.EVO_ITEM_FRAME_GOLD;
					break;
			}
		}
	}
	public void SetEvolutuionItemData(EvoMaterialData evoData)
	{
		if (evoData == null)
		{
			Console.LogError("evoData null");
			return;
		}
		SetIconTex(evoData.IconId);
	}
	public void SetIconTex(string IconId)
	{
		if (IconCacheLoader.AllCacheDict != null)
		{
			Texture2D tex = null;
			if (IconCacheLoader.AllCacheDict.TryGetValue(IconId, out tex))
			{
				SetIconTex(tex);
			}
			else
			{
				Console.LogWarning("!!!Not Get Value IconCacheLoader.AllCacheDict" + "\nIconName = " + IconId + "!!!");
			}
		}
		else
		{
			Console.LogError("null IconCacheLoader.AllCacheDict");
		}
		// Runs whether or not the texture was found.
		SetFrame(IconId);
	}
	public void SetIconTex(Texture2D Tex)
	{
		if (IconTex == null)
			return;
		if (Tex == null)
			return;

		// Assigns only when no texture is set or the names differ.
		if (IconTex.mainTexture == null || IconTex.mainTexture.name != Tex.name)
			IconTex.mainTexture = Tex;

	}
	/// <summary>
	/// Applies the same state to both groups, unlike SetFrame, which shows exactly one.
	/// </summary>
	public void SetFrameVisible(bool tf)
	{
		if (NormalAllObj == null)
			return;
		if (SuperBallAllObj == null)
			return;

		NormalAllObj.SetActive(tf);
		SuperBallAllObj.SetActive(tf);
	}
	public void DestroyIcon()
	{
		IconTex.mainTexture = null;
		Destroy(gameObject);
	}
	/// <summary>
	/// A null or empty name becomes "EvolutuionItemIconUI"; returns null if the object could not be
	/// created.
	/// </summary>
	static public EvolutionItemIconUI CreateUI(GameObject parentObj, ICON_TYPE categoryType, string name = null)
	{
		EvolutionItemIconUI EvolutuionItemUi = null;
		if (string.IsNullOrEmpty(name))
			name = "EvolutuionItemIconUI";
		GameObject obj = GarbezaUIUtility.CreateGameObject(name, parentObj, EvolutionItemIconUI.GetCategory(categoryType, ItemType.EvoMaterial));
		if (obj == null)
		{
			Console.LogError("Miss EvoUiObj Create");
			return null;
		}
		EvolutuionItemUi = Utility.SetComponent<EvolutionItemIconUI>(obj);
		return EvolutuionItemUi;


	}
}
