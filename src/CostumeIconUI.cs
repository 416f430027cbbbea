/*
 * Costume icon that finds its Icon texture under the InputUI object located by BaseIconUI.Awake.
 * It then fills that texture from the shared IconCacheLoader cache, keyed by the costume's icon
 * id. Instances come from CreateUI, which builds the costume prefab for the requested size and
 * attaches this component.
 */
using UnityEngine;

public class CostumeIconUI : BaseIconUI
{
	public UITexture IconTex { get; private set; }
	/// <summary>
	/// base.Awake must run first because the Icon lookup starts from InputUI.
	/// </summary>
	protected override void Awake()
	{
		GameObject obj;
		UITexture iconTex;
		bool hasChild = false, hasComponent = false;

		base.Awake();

		hasChild = Utility.FindChildNullCheck(InputUI.gameObject.transform, "Icon", out obj);
		hasComponent = Utility.ComponentNullCheck<UITexture>(obj, out iconTex);
		if (!hasChild || !hasComponent)
			return;
		IconTex = iconTex;
	}

	void Start()
	{
	}

	void Update()
	{
	}
	public void SetCostumeData(CostumeData costumeData)
	{
		if (costumeData == null)
		{
			Console.LogError("costumeData null");
			return;
		}
		if (IconCacheLoader.AllCacheDict != null)
		{
			Texture2D tex = null;
			if (IconCacheLoader.AllCacheDict.TryGetValue(costumeData.IconId, out tex))
			{
				SetIconTex(tex);
			}
			else
			{
				Console.LogWarning("!!!Not Get Value IconCacheLoader.AllCacheDict" + "\nIconName = " + costumeData.IconId + "!!!");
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

		// Assigns only when no texture is set or the names differ, so setting a texture with the
		// same name again is skipped.
		if (IconTex.mainTexture == null || IconTex.mainTexture.name != Tex.name)
			IconTex.mainTexture = Tex;
	}
	/// <summary>
	/// Unlike SetCostumeData, an id missing from the cache is ignored without a log.
	/// </summary>
	public void SetIconTex(string TexName)
	{
		Texture2D tex = null;
		if (IconCacheLoader.AllCacheDict.TryGetValue(TexName, out tex))
		{
			SetIconTex(tex);
		}
	}
	public void DestroyIcon()
	{
		IconTex.mainTexture = null;
		Destroy(gameObject);
	}
	/// <summary>
	/// A null or empty name falls back to "CostumeIconUI"; returns null when the object could not
	/// be created.
	/// </summary>
	static public CostumeIconUI CreateUI(GameObject parentObj, ICON_TYPE categoryType, string name = null)
	{
		CostumeIconUI CostumeUi = null;
		if (string.IsNullOrEmpty(name))
			name = "CostumeIconUI";
		GameObject obj = GarbezaUIUtility.CreateGameObject(name, parentObj, CostumeIconUI.GetCategory(categoryType, ItemType.Costume));
		if (obj == null)
		{
			Console.LogError("Miss CostumeUi Create");
			return null;
		}
		CostumeUi = Utility.SetComponent<CostumeIconUI>(obj);
		return CostumeUi;
	}
}
