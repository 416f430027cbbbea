/*
 * Shows a weapon icon texture with an optional unit badge (unit texture plus size sprite), found
 * by child path under the base class's InputUI. SetWeaponData fills all three from the icon cache.
 * The texture setters assign only when the texture name changes, and the sub setters hide the unit
 * badge when no texture is available. CreateUI builds and attaches an instance, and DestroyIcon
 * clears both textures before destroying it.
 */
using UnityEngine;

public class WeaponIconUI : BaseIconUI
{
	public UISprite Size { get; private set; }
	public UITexture MainIconTex { get; private set; }
	public UITexture SubIconTex { get; private set; }
	public GameObject UnitIconObj { get; private set; }

	protected override void Awake() {
		GameObject visitor = null;
		UISprite sprite = null;
		UITexture tex = null;

		var visitorChk = false;
		var componentChk = false;
		// The base Awake runs first because InputUI, used in every lookup below, comes from it. As
		// each lookup fails, Awake returns and the later members stay null.
		base.Awake();
		
		visitorChk = Utility.FindChildNullCheck(InputUI.gameObject.transform, "WeaponAll/Icon", out visitor);
		componentChk = Utility.ComponentNullCheck<UITexture>(visitor, out tex);
		if (!visitorChk || !componentChk)
			return;
		MainIconTex = tex;
		
		visitorChk = Utility.FindChildNullCheck(InputUI.gameObject.transform, "UnitAll", out visitor);
		if (!visitorChk)
			return;
		UnitIconObj = visitor;
		visitorChk = Utility.FindChildNullCheck(InputUI.gameObject.transform, "UnitAll/Icon", out visitor);
		componentChk = Utility.ComponentNullCheck<UITexture>(visitor, out tex);
		if (!visitorChk || !componentChk)
			return;
		SubIconTex = tex;
		
		visitorChk = Utility.FindChildNullCheck(InputUI.gameObject.transform, "UnitAll/Size", out visitor);
		componentChk = Utility.ComponentNullCheck<UISprite>(visitor, out sprite);
		if (!visitorChk || !componentChk)
			return;
		Size = sprite;
	}
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	
	public void SetWeaponData(WeaponData weaponData, UnitData unitData) {
		
		// Each null argument is logged and stops the method before anything is changed.
		if (weaponData == null) {
			Console.LogError("weaponData null");
			return;
		}
		
		if (unitData == null) {
			Console.LogError("unitData null");
			return;
		}
		
		SetSizeIcon(unitData.Size);
		if (IconCacheLoader.AllCacheDict != null) {
			Texture2D tex = null;
			// Each icon id is looked up on its own, so a missing weapon icon still lets the unit
			// icon be set.
			if (IconCacheLoader.AllCacheDict.TryGetValue(weaponData.IconId, out tex)) {
				SetMainIconTex (tex);
			} else {
				Console.LogWarning ("!!!Not Get Value IconCacheLoader.AllCacheDict\nIconName = " + weaponData.IconId + "!!!");
			}
			if (IconCacheLoader.AllCacheDict.TryGetValue(unitData.IconId, out tex)) {
				SetSubIconTex (tex);
			} else {
				Console.LogWarning ("!!!Not Get Value IconCacheLoader.AllCacheDict\nIconName = " + unitData.IconId + "!!!");
			}
		} else {
			Console.LogError("null IconCacheLoader.AllCacheDict");
		}
	}
	
	public void SetSizeIcon(UnitData.SIZE size) {
		if (Size == null)
			return;
		// The size name is lowered and wrapped, e.g. "unit_<size>_common".
		Size.spriteName = "unit_" + UnitData.GetSizeStringLower(size) + "_common";
	}

	/// <summary>
	/// Clears the size sprite by setting an empty sprite name.
	/// </summary>
	public void SetSizeIcon() {
		if (Size == null)
			return;
		Size.spriteName = string.Empty;
	}
	
	public void SetMainIconTex(Texture2D Tex) {
		if (MainIconTex == null)
			return;
		if (Tex == null)
			return;
		// Skips the assignment when the current texture already has the same name.
		if (MainIconTex.mainTexture == null ||
		    MainIconTex.mainTexture.name != Tex.name)
			MainIconTex.mainTexture = Tex;
	}
	
	public void SetMainIconTex(string TexName) {
		Texture2D tex = null;
		if (IconCacheLoader.AllCacheDict.TryGetValue(TexName, out tex))		
			SetMainIconTex(tex);
	}
	
	public void SetSubIconTex(Texture2D Tex) {
		if (SubIconTex == null)
			return;
		// A null texture hides the whole unit badge instead of showing an empty one.
		if (Tex == null)
		{
			if (UnitIconObj.activeInHierarchy == true)
				UnitIconObj.SetActive(false);
			return;
		}
		if (SubIconTex.mainTexture == null || 
		    SubIconTex.mainTexture.name != Tex.name)
			SubIconTex.mainTexture = Tex;
		if (UnitIconObj.activeInHierarchy == false)
			UnitIconObj.SetActive(true);
	}
	
	/// <summary>
	/// A name missing from the cache hides the unit badge. A found name sets the texture and makes
	/// sure the badge is visible.
	/// </summary>
	public void SetSubIconTex(string TexName) {
		if (UnitIconObj == null)
			return;
		Texture2D tex = null;
		if (IconCacheLoader.AllCacheDict.TryGetValue(TexName, out tex)) {
			SetSubIconTex(tex);
			if (UnitIconObj.activeInHierarchy == false)
				UnitIconObj.SetActive(true);
		}else{
			if (UnitIconObj.activeInHierarchy == true)
				UnitIconObj.SetActive(false);
		}
	}
	
	/// <summary>
	/// Either texture may be missing. Those present are cleared before the object is destroyed.
	/// </summary>
	public void DestroyIcon() {
		if (MainIconTex != null)
			MainIconTex.mainTexture = null;
		if (SubIconTex != null)
			SubIconTex.mainTexture = null;
		GameObject.Destroy(gameObject);
	}

	/// <summary>
	/// Uses "WeaponIcon" when no name is given, and returns null after logging if the object cannot
	/// be created.
	/// </summary>
	public static WeaponIconUI CreateUI(
		GameObject parentObj,
		ICON_TYPE categoryType,
		string name = null
		)
	{
		WeaponIconUI icon = null;
		if (string.IsNullOrEmpty(name))
			name = "WeaponIcon";
		var WeaponUi = GarbezaUIUtility.CreateGameObject(name, parentObj, GetCategory(categoryType, ItemType.Weapon));
		if (WeaponUi == null)
		{
			Console.LogError ("Miss WeaponUi Create");
			return null;
		}
		icon = Utility.SetComponent<WeaponIconUI>(WeaponUi);
		return icon;
	}
}
