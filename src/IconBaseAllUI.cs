/*
 * Controls one item icon: a button, a dim overlay and optional badge groups. Every part is looked
 * up once in Awake by child path, mostly under the button's Root. Callers then switch each badge
 * on or off through its own setter. The rarity group, the parameter number and the grade icon
 * share one spot, so the setters for those (and for size and ability) hide the others. One costume
 * or weapon sub-icon can be spawned under the icon position; it must be removed before another of
 * either kind is created.
 */
using UnityEngine;

public class IconBaseAllUI : MonoBehaviour
{
	public GarbezaUIButton Btn { get; private set; }
	/// <summary>
	/// Assigned from outside after creation; SetScrllEnabled does nothing while it is null.
	/// </summary>
	public UIScrollView ScrollView { private get; set; }

	private UISprite m_dim = null;
	private UISprite m_gradeIcon = null;
	public GameObject EquipObj { get; private set; }
	private UISprite m_equipIcon = null;
	private GameObject m_rarityObj = null;
	private GarbezaUIText m_rarityStNum = null;
	private GarbezaUIText m_rarityEvNum = null;
	private GameObject m_sizeObj = null;
	private UISprite m_size = null;
	public GameObject MatObj { get; private set; }
	private GarbezaUIText m_matNum = null;
	private GameObject m_prmNumObj = null;
	private GarbezaUIText m_prmNum = null;
	private GarbezaUIText m_levelNum = null;
	private GarbezaUIText m_levelText = null;
	private GameObject m_newObj = null;
	private UISprite m_newSprite = null;
	private GameObject m_lockObj = null;
	private GameObject m_libraryIdObj = null;
	private GameObject m_iconPos = null;

	private UITexture m_abilityIcon = null;
	private GameObject m_abilityIconObj = null;

	public InputPartsUI UiInput { get; private set; }
	public InputPartsUI DimInput { get; private set; }
	public CostumeIconUI CostumeUi { get; private set; }
	public WeaponIconUI WeaponUi { get; private set; }
	public GameObject LevelNumObj { get; private set; }

	void Awake()
	{
		GameObject visitor = null;

		GarbezaUIButton uiButton;
		InputPartsUI inputParts;

		// Lookups run in a fixed order, and the first one that fails returns from Awake. Every
		// member assigned after that point stays null, and the setters that use it cannot run. The
		// same inputParts local is reused for the dim lookup below.
		if (!Utility.FindChildAndComponentNullCheck<GarbezaUIButton>(gameObject, "Btn", out uiButton) ||
			!Utility.ComponentNullCheck<InputPartsUI>(uiButton.gameObject, out inputParts))
			return;
		Btn = uiButton;
		UiInput = inputParts;

		// Parent object for the costume and weapon icons that CreateCostumeUI and CreateWeaponUI
		// instantiate.
		if (!Utility.FindChildNullCheck(Btn.gameObject.transform, "Root/IconPosition", out m_iconPos))
			return;

		// Dim is searched under this object, not under Btn, and needs its own InputPartsUI so its
		// collider can be toggled separately.
		if (!Utility.FindChildAndComponentNullCheck<UISprite>(gameObject, "Dim", out m_dim) ||
			!Utility.ComponentNullCheck<InputPartsUI>(m_dim.gameObject, out inputParts))
			return;
		DimInput = inputParts;
		
		if (!Utility.FindChildAndComponentNullCheck<UISprite>(Btn.gameObject, "Root/MAXAll/MAX", out m_gradeIcon) ||
			!Utility.FindChildNullCheck(Btn.gameObject.transform, "Root/RarityAll", out m_rarityObj))
		return;
		// Properties with private setters cannot be passed as out arguments, so each one is filled
		// through the visitor temporary first.
		if (!Utility.FindChildNullCheck(Btn.gameObject.transform, "Root/EquipAll", out visitor))
			return;
		EquipObj = visitor;

		if (!Utility.FindChildAndComponentNullCheck<UISprite>(EquipObj, "CharacterFace", out m_equipIcon))
			return;
		if (!Utility.FindChildAndComponentNullCheck<GarbezaUIText>(Btn.gameObject, "Root/RarityAll/Rarity2a", out m_rarityStNum) ||
			!Utility.FindChildAndComponentNullCheck<GarbezaUIText>(Btn.gameObject, "Root/RarityAll/Rarity2b", out m_rarityEvNum) ||
			!Utility.FindChildNullCheck(Btn.gameObject.transform, "Root/SizeAll", out m_sizeObj) ||
			!Utility.FindChildAndComponentNullCheck<UISprite>(Btn.gameObject, "Root/SizeAll/Size", out m_size))
			return;
		if (!Utility.FindChildNullCheck(Btn.gameObject.transform, "Root/MatSelectAll", out visitor))
			return;
		MatObj = visitor;

		if (!Utility.FindChildAndComponentNullCheck<GarbezaUIText>(Btn.gameObject, "Root/MatSelectAll/Num", out m_matNum))
			return;

		if (!Utility.FindChildNullCheck(Btn.gameObject.transform, "Root/NumAll", out m_prmNumObj) ||
			!Utility.FindChildAndComponentNullCheck<GarbezaUIText>(m_prmNumObj, "Num", out m_prmNum) || 
			!Utility.FindChildNullCheck(Btn.gameObject.transform, "Root/NewAll", out m_newObj) ||
			!Utility.FindChildAndComponentNullCheck<UISprite>(m_newObj, "New", out m_newSprite) ||
			!Utility.FindChildNullCheck(Btn.gameObject.transform, "Root/LockAll", out m_lockObj) || 
			!Utility.FindChildNullCheck(Btn.gameObject.transform, "Root/IDAll", out m_libraryIdObj) || 
			!Utility.FindChildNullCheck(Btn.gameObject.transform, "Root/AbilityAll", out m_abilityIconObj) ||
			!Utility.FindChildAndComponentNullCheck<UITexture>(m_abilityIconObj, "AbilityIcon", out m_abilityIcon))
			return;

		if (!Utility.FindChildNullCheck(Btn.gameObject.transform, "Root/LevelAll", out visitor))
			return;
		LevelNumObj = visitor;

		if (!Utility.FindChildAndComponentNullCheck<GarbezaUIText>(LevelNumObj, "Num", out m_levelNum) ||
			!Utility.FindChildAndComponentNullCheck<GarbezaUIText>(LevelNumObj, "Lv", out m_levelText))
			return;
	}

	/// <summary>
	/// Turning the icon off only deactivates an active group. Turning it on always refreshes the
	/// face sprite. Only when the group was inactive is it activated and the lock badge hidden as
	/// well, so the two badges do not overlap.
	/// </summary>
	public void SetEquipActive(bool active, int equipId = 0)
	{
		if (!active)
		{
			if (EquipObj.activeInHierarchy == true)
				EquipObj.SetActive(active);
			return;
		}

		var charaIcon = string.Empty;
		if (EquipObj.activeInHierarchy == true)
		{
			// The character table is keyed by the id as text, e.g. equipId 12 looks up "12".
			charaIcon = StaticGameVarbs.UniqueCharacterList[equipId.ToString()].IconName;
			m_equipIcon.spriteName = charaIcon;
		}
		else
		{
			EquipObj.SetActive(active);
			charaIcon = StaticGameVarbs.UniqueCharacterList[equipId.ToString()].IconName;
			m_equipIcon.spriteName = charaIcon;
			m_lockObj.SetActive(false);
		}
	}
	
	/// <summary>
	/// Deactivation is skipped when the lock group is already inactive in the hierarchy.
	/// </summary>
	public void SetLockActive(bool active)
	{
		if (!active)
		{
			if (m_lockObj.activeInHierarchy == true)
				m_lockObj.SetActive(active);
			return;
		}
		m_lockObj.SetActive(active);
	}
	/// <summary>
	/// The base number shown is Rarity minus EvoRarity, and the bonus is shown separately. Rarity 5
	/// with EvoRarity 2 displays "3" and "+2". EvoRarity 0 displays the full rarity and leaves the
	/// bonus text empty.
	/// </summary>
	public void SetRarityActive(bool active, int Rarity = 1, int EvoRarity = 0)
	{
		if (!active)
		{
			if (m_rarityObj.activeInHierarchy == true)
				m_rarityObj.SetActive(active);
			return;
		}
		m_rarityObj.SetActive(active);
		m_rarityStNum.Text = (Rarity - EvoRarity).ToString();
		if (EvoRarity != 0)
			m_rarityEvNum.Text = '+' + EvoRarity.ToString();
		else
			m_rarityEvNum.Text = string.Empty;
		// Rarity takes the shared spot, so the parameter number and grade icon are hidden.
		m_prmNumObj.SetActive(false);
		m_gradeIcon.enabled = false;
	}
	/// <summary>
	/// Size "M" becomes sprite "unit_M_common".
	/// </summary>
	public void SetSizeActive(bool active, string sizeStr = null)
	{
		if (!active)
		{
			if (m_sizeObj.activeInHierarchy == true)
				m_sizeObj.SetActive(active);
			return;
		}
		// With a null or empty size and active true, the size group is left as it is, but the
		// rarity group and grade icon below are still hidden.
		if (!string.IsNullOrEmpty(sizeStr))
		{
			if (m_sizeObj.activeInHierarchy == false)
				m_sizeObj.SetActive(active);
			string spriteName = "unit_" + sizeStr + "_common";
			m_size.spriteName = spriteName;
		}
		m_rarityObj.SetActive(false);
		m_gradeIcon.enabled = false;
	}
	
	/// <summary>
	/// The count text is refreshed even when the group is already visible, and SetActive is skipped
	/// in that case.
	/// </summary>
	public void SetMatSelectActive(bool active, int Number = 0)
	{
		if (!active)
		{
			if (MatObj.activeInHierarchy == true)
				MatObj.SetActive(active);
			return;
		}
		m_matNum.Text = Number.ToString();
		if (MatObj.activeInHierarchy == true)
			return;

		MatObj.SetActive(active);
	}
	public void SetActiveLibrary(bool active)
	{
		if (!active)
		{
			if (m_libraryIdObj.activeInHierarchy == true)
				m_libraryIdObj.SetActive(active);
			return;
		}
		if (m_libraryIdObj.activeInHierarchy == true)
			return;

		m_libraryIdObj.SetActive(active);
	}

	/// <summary>
	/// Shows Number in the shared spot with the given colour and hides rarity and the grade icon.
	/// With Tr false it only hides the number group.
	/// </summary>
	public void SetPrmNum(int Number, Color color, bool Tr = true)
	{
		if (!Tr)
		{
			if (m_prmNumObj.activeInHierarchy == true)
				m_prmNumObj.SetActive(false);
			return;
		}
		m_prmNumObj.SetActive(true);
		m_prmNum.Text = Number.ToString();
		m_prmNum.TextColor = color;
		m_rarityObj.SetActive(false);
		m_gradeIcon.enabled = false;
	}
	/// <summary>
	/// Tr false hides both the grade icon and the number. From 100 up, the grade icon replaces the
	/// number and the text is cleared. Below 100 the number is shown, coloured LEVEL_MAX_COLOR once
	/// it reaches NumberMax and white otherwise. For example, 50 of 50 uses the max colour and 30
	/// of 50 uses white.
	/// </summary>
	public void SetGradeNum(int Number, int NumberMax, bool Tr = true)
	{
		if (!Tr)	{
			m_gradeIcon.enabled = false;
			if (m_prmNumObj.activeInHierarchy == true) {
				m_prmNumObj.SetActive(false);
			}

			return;
		}
		if (Number >= 100) {
			m_gradeIcon.enabled = true;
			m_prmNum.Text = string.Empty;
		}else{
			m_gradeIcon.enabled = false;
			m_prmNumObj.SetActive(true);
			m_prmNum.Text = string.Format("{0}", Number);
			if (Number >= NumberMax) {
				m_prmNum.TextColor = GameConst.LEVEL_MAX_COLOR;
			}else{
				m_prmNum.TextColor = Color.white;
			}
		}
		m_rarityObj.SetActive(false);
	}

	/// <summary>
	/// Text overload of SetPrmNum; it behaves the same but shows the string as given.
	/// </summary>
	public void SetPrmNum(string String, Color color, bool Tr = true)
	{
		if (!Tr)
		{
			if (m_prmNumObj.activeInHierarchy == true)
				m_prmNumObj.SetActive(false);
			return;
		}
		m_prmNumObj.SetActive(true);
		m_prmNum.Text = String;
		m_prmNum.TextColor = color;
		m_rarityObj.SetActive(false);
		m_gradeIcon.enabled = false;
	}
	
	/// <summary>
	/// Always shows the level group. The number and its "Lv" label both take the same colour.
	/// </summary>
	public void SetLevelNum(int Level, Color color)
	{
		if (LevelNumObj.activeInHierarchy == false)
			LevelNumObj.SetActive(true);
		m_levelNum.Text = Level.ToString();
		m_levelNum.TextColor = color;
		m_levelText.TextColor = color;
	}

	/// <summary>
	/// The New group is always activated. Its sprite is visible for any nonzero NewGet and hidden
	/// for 0.
	/// </summary>
	public void SetNewSprite(int NewGet)
	{
		if (m_newObj.activeInHierarchy == false)
			m_newObj.SetActive(true);

		if (NewGet == 0)
			m_newSprite.enabled = false;
		else
			m_newSprite.enabled = true;
	}

	/// <summary>
	/// The texture is read from the icon cache by name. A null or empty name leaves the ability
	/// group unchanged but still hides rarity and the grade icon.
	/// </summary>
	public void SetAbilityActive(bool active, string abilityIconName = null)
	{
		if (!active)
		{
			if (m_abilityIconObj.activeInHierarchy == true)
				m_abilityIconObj.SetActive(active);
			return;
		}

		if (!string.IsNullOrEmpty(abilityIconName))
		{
			if (m_abilityIconObj.activeInHierarchy == false)
				m_abilityIconObj.SetActive(active);
			m_abilityIcon.mainTexture = IconCacheLoader.AllCacheDict[abilityIconName];
		}
		m_rarityObj.SetActive(false);
		m_gradeIcon.enabled = false;
	}
	
	/// <summary>
	/// Returns early when Awake stopped before the dim input was found. It writes only when the
	/// value changes.
	/// </summary>
	public void SetDimColliderEnabled(bool tf) {
		if (DimInput == null)
			return;
		if (DimInput.IsColliderEnable == tf)
			return;
		DimInput.IsColliderEnable = tf;
	}
	
	public void SetDimEnabled(bool tf) {
		if (m_dim == null)
			return;
		if (m_dim.enabled == tf)
			return;
		m_dim.enabled = tf;
	}

	/// <summary>
	/// Reports false when the dim sprite was never found.
	/// </summary>
	public bool GetDimEnabled() 
	{
		if (m_dim == null)
			return false;		
		return m_dim.enabled;
	}

	/// <summary>
	/// Does nothing while either a costume or a weapon sub-icon exists. The callback runs only
	/// after the new object has a CostumeIconUI and CostumeUi is set.
	/// </summary>
	public void CreateCostumeUI(string cosname, string path, System.Action CreateCallback = null) {
		if (CostumeUi != null || WeaponUi != null)
			return;

		var successed = false;
		CostumeIconUI costumeIcon = null;

		var obj = GarbezaUIUtility.CreateGameObject(cosname, m_iconPos, path);
		successed = Utility.ComponentNullCheck<CostumeIconUI>(obj, out costumeIcon);
		if (!successed)
			return;
		CostumeUi = costumeIcon;
		if (CreateCallback != null)
			CreateCallback();
	}
	
	/// <summary>
	/// DestroyIcon is called before the reference is cleared, so the next CreateCostumeUI or
	/// CreateWeaponUI call is allowed to run.
	/// </summary>
	public void RemoveCostumeUI() {
		if (CostumeUi == null)
			return;
		CostumeUi.DestroyIcon();
		CostumeUi = null;
	}

	/// <summary>
	/// Same rules as CreateCostumeUI: only one sub-icon of either kind at a time, and the callback
	/// runs only on success.
	/// </summary>
	public void CreateWeaponUI(string wepname, string path, System.Action CreateCallback = null) {
		if (CostumeUi != null || WeaponUi != null)
			return;

		var successed = false;
		WeaponIconUI weaponIcon = null;
		
		var obj = GarbezaUIUtility.CreateGameObject(wepname, m_iconPos, path);
		successed = Utility.ComponentNullCheck<WeaponIconUI>(obj, out weaponIcon);
		if (!successed)
			return;
		WeaponUi = weaponIcon;
		if (CreateCallback != null)
			CreateCallback();
	}

	public void RemoveWeaponUI() {
		if (WeaponUi == null)
			return;
		WeaponUi.DestroyIcon();
		WeaponUi = null;
	}
	
	public void SetScrllEnabled(bool tf) {
		if (ScrollView == null)
			return;
		ScrollView.enabled = tf;
	}
	
	/// <summary>
	/// Acts only when the root's state differs. The dim sprite and dim collider then follow the
	/// root, so a shown window is also dimmed and blocks input behind it.
	/// </summary>
	public void SetWindowActive(bool tf) {
		if (Btn.Root.activeInHierarchy != tf) {
			Btn.Root.SetActive(tf);
			SetDimEnabled(tf);
			DimInput.IsColliderEnable = tf;
		}
	}
}
