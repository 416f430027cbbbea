/*
 * Icon for gold and ruby items that shows a texture from the IconCacheLoader cache and the item's
 * face value in a label. The three SetGoldRubyData overloads all reduce to SetData with an icon id
 * and face value; the ItemData overload dispatches on Type. Awake finds Icon and Num under IconAll
 * after base.Awake and stops at the first one missing.
 */
using UnityEngine;

public class GoldRubyIconUI : BaseIconUI
{
	public UITexture IconTex { get; private set; }
	public UILabel Num { get; private set; }

	protected override void Awake()
	{
		GameObject obj;
		UILabel num;
		UITexture iconTex;
		bool hasChild = false, hasComponent = false;

		base.Awake();

		hasChild = Utility.FindChildNullCheck(gameObject.transform, "IconAll/Icon", out obj);
		hasComponent = Utility.ComponentNullCheck<UITexture>(obj, out iconTex);
		if (!hasChild || !hasComponent)
			return;
		IconTex = iconTex;

		hasChild = Utility.FindChildNullCheck(gameObject.transform, "IconAll/Num", out obj);
		hasComponent = Utility.ComponentNullCheck<UILabel>(obj, out num);
		if (!hasChild || !hasComponent)
			return;
		Num = num;
	}

	void Start()
	{
	}

	void Update()
	{
	}
	public void SetGoldRubyData(RubyItemData rubyData)
	{
		if (rubyData == null)
		{
			Console.LogError("rubyData null");
			return;
		}
		SetData(rubyData.IconId, rubyData.FaceValue);
	}
	/// <summary>
	/// Types other than Ruby or Gold are logged and leave the icon unchanged.
	/// </summary>
	public void SetGoldRubyData(ItemData itemData)
	{
		if (itemData == null)
		{
			Console.LogError("itemData null");
			return;
		}

		switch (itemData.Type)
		{
			case ItemType.Ruby:
				SetGoldRubyData(itemData.Ruby);
				break;
			case ItemType.Gold:
				SetGoldRubyData(itemData.Gold);
				break;
			default:
				Console.LogError("Not ItemType.Ruby or Gold");
				break;
		}
	}
	public void SetGoldRubyData(GoldItemData goldData)
	{
		if (goldData == null)
		{
			Console.LogError("goldData null");
			return;
		}
		SetData(goldData.IconId,goldData.FaceValue);
	}


	/// <summary>
	/// Makes the label visible on every call, so a previously hidden count reappears, then writes
	/// the value. For example, FaceValue 1500 shows "1500".
	/// </summary>
	public void SetData(string IconId , int FaceValue)
	{
		SetIconTex(IconId);
		Num.gameObject.SetActive(true);
		SetNum(FaceValue);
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
	/// Does nothing when the label was not found in Awake.
	/// </summary>
	public void SetNum(int num)
	{
		if (Num == null)
			return;
		Num.text = num.ToString();
	}
	public void DestroyIcon()
	{
		IconTex.mainTexture = null;
		Destroy(gameObject);
	}
	/// <summary>
	/// Always builds the prefab with ItemType.Gold; GetItemCategory gives the same "GoldRubyIcon"
	/// name for Ruby, so one prefab serves both. A null or empty name becomes "GoldRubyIcon".
	/// </summary>
	static public GoldRubyIconUI CreateUI(GameObject parentObj, ICON_TYPE categoryType, string name = null)
	{
		GoldRubyIconUI GoldRubyUi = null;
		if (string.IsNullOrEmpty(name))
			name = "GoldRubyIcon";
		GameObject obj = GarbezaUIUtility.CreateGameObject(name, parentObj, GoldRubyIconUI.GetCategory(categoryType, ItemType.Gold));
		if (obj == null)
		{
			Console.LogError("Miss GoldRubyUiObj Create");
			return null;
		}
		GoldRubyUi = Utility.SetComponent<GoldRubyIconUI>(obj);
		return GoldRubyUi;
	}
}
