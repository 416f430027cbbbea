/*
 * Gacha slot wrapper that caches its "New" and lock sprites and an "IconPosition" anchor in Awake,
 * then hosts one item icon under that anchor. CreateCostumeUI and CreateWeaponUI create an M2-size
 * icon through BaseIconUI.CreateUI. Each does nothing, callback included, while either icon
 * already exists, so the matching Remove method must run before a different icon can be created.
 */
using UnityEngine;

public class GachaIconBaseAllUI : MonoBehaviour
{
	private const string NEW_NAME = "other_009";

	public UIScrollView ScrollView { private get; set; }
	public UISprite NewSprite { get; private set; }
	public UISprite LockSprite { get; private set; }

	public CostumeIconUI CostumeUi { get; private set; }
	public WeaponIconUI WeaponUi { get; private set; }

	/// <summary>
	/// Parent for created icons; it is set only if the sprite lookups before it succeeded.
	/// </summary>
	GameObject m_IconPos;

	void Awake()
	{
		GameObject obj;
		UISprite sp;
		bool hasChild = false, hasComponent = false;
		hasChild = Utility.FindChildNullCheck(gameObject.transform, "New", out obj);
		hasComponent = Utility.ComponentNullCheck<UISprite>(obj, out sp);
		if (!hasChild || !hasComponent)
			return;
		NewSprite = sp;
		hasChild = Utility.FindChildNullCheck(gameObject.transform, "LockAll/LockIcon", out obj);
		hasComponent = Utility.ComponentNullCheck<UISprite>(obj, out sp);
		if (!hasChild || !hasComponent)
			return;
		LockSprite = sp;
		hasChild = Utility.FindChildNullCheck(gameObject.transform, "IconPosition", out m_IconPos);
		if (!hasChild)
			return;
	}

	void Start()
	{
	}

	void Update()
	{
	}
	/// <summary>
	/// Toggles the sprite component, not its GameObject.
	/// </summary>
	public void SetNewActive(bool active)
	{
		NewSprite.enabled = active;
	}
	public void SetLockActive(bool active)
	{
		LockSprite.enabled = active;
	}
	public void CreateCostumeUI(string name, string path, System.Action CreateCallback = null)
	{
		if (CostumeUi != null || WeaponUi != null)
			return;
		// Null if creation failed or the created component is not a CostumeIconUI; the callback
		// still runs.
		CostumeUi = BaseIconUI.CreateUI(m_IconPos, BaseIconUI.ICON_TYPE.M2, ItemType.Costume, name) as CostumeIconUI;

		if (CreateCallback != null)
			CreateCallback();
	}
	public void RemoveCostumeUI()
	{
		if (CostumeUi == null)
			return;
		// Destroys the icon's object, and clearing the reference lets a new icon be created.
		CostumeUi.DestroyIcon();
		CostumeUi = null;
	}
	public void CreateWeaponUI(string name, string path, System.Action CreateCallback = null)
	{
		if (CostumeUi != null || WeaponUi != null)
			return;
		WeaponUi = BaseIconUI.CreateUI(m_IconPos, BaseIconUI.ICON_TYPE.M2, ItemType.Weapon, name) as WeaponIconUI;

		if (CreateCallback != null)
			CreateCallback();
	}
	public void RemoveWeaponUI()
	{
		if (WeaponUi == null)
			return;
		WeaponUi.DestroyIcon();
		WeaponUi = null;
	}

	/// <summary>
	/// Has no effect until ScrollView has been assigned from outside.
	/// </summary>
	public void SetScrllEnabled(bool tf)
	{
		if (ScrollView == null)
			return;

		ScrollView.enabled = tf;
	}
}
