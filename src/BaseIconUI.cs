/*
 * Base behaviour for item icons. On Awake it caches the "IconAll" child's InputPartsUI and the
 * "Blank" sprite, hiding Blank, and subclasses extend that lookup. Static helpers map an ItemType
 * to the matching subclass's CreateUI and build the prefab path from an item-type name plus a size
 * suffix. SetItemData sends an ItemData to the subclass-specific setter by downcasting this
 * instance, so the icon must have been created for the same item type as the data. Gold and Ruby
 * share one icon class and one resource name.
 */
using System;
using UnityEngine;

public class BaseIconUI : MonoBehaviour
{
	public InputPartsUI InputUI { get; private set; }
	public UISprite Blank { get; private set; }

	/// <summary>
	/// Both properties fetch the shared instance from Toolbox on every access instead of caching
	/// it.
	/// </summary>
	protected ModelCreator modelCreator
	{
		get { return Toolbox.Get<ModelCreator>(); }
	}

	protected GarbezaSystemText SystemText
	{
		get { return Toolbox.Get<GarbezaSystemText>(); }
	}

	/// <summary>
	/// Size variant of an icon; GetIconCategory turns each value into the suffix of the resource
	/// name.
	/// </summary>
	public enum ICON_TYPE
	{
		S,
		M,
		M2,
		L
	}

	/// <summary>
	/// Lookups run in order and stop at the first missing child or component. If "IconAll" is
	/// absent, neither InputUI nor Blank is set. Subclasses call this first and build on InputUI.
	/// </summary>
	protected virtual void Awake()
	{
		GameObject obj;
		InputPartsUI inputParts;
		UISprite blank;
		bool hasChild = false, hasComponent = false;

		hasChild = Utility.FindChildNullCheck(gameObject.transform, "IconAll", out obj);
		hasComponent = Utility.ComponentNullCheck<InputPartsUI>(obj, out inputParts);
		if (!hasChild || !hasComponent)
			return;
		InputUI = inputParts;

		hasChild = Utility.FindChildNullCheck(gameObject.transform, "Blank", out obj);
		hasComponent = Utility.ComponentNullCheck<UISprite>(obj, out blank);
		if (!hasChild || !hasComponent)
			return;
		Blank = blank;
		// Blank starts hidden, and nothing in this class shows it again.
		Blank.gameObject.SetActive(false);
	}

	void Start()
	{
	}

	void Update()
	{
	}
	/// <summary>
	/// Returns true once the type-specific setter has run. It logs and returns false when the item
	/// type is not handled, or when this instance is not the subclass for that type, for example a
	/// CostumeIconUI given a Weapon item.
	/// </summary>
	public bool SetItemData(ItemData itemData)
	{
		//アイテムの種類別にデータ設定を行う
		switch (itemData.Type)
		{
			//Weapon
			case ItemType.Weapon:
				var weaponUI = this as WeaponIconUI;
				if (weaponUI == null)
				{
					Console.LogError("WeaponIconUI as Error");
					return false;
				}
				weaponUI.SetWeaponData(itemData.Weapon, itemData.Unit);
				break;
			case ItemType.Costume:
				var costUI = this as CostumeIconUI;
				if (costUI == null)
				{
					Console.LogError("CostumeIconUI as Error");
					return false;
				}
				costUI.SetCostumeData(itemData.Costume);
				break;
			// Gold and Ruby both need a GoldRubyIconUI; the overload chosen follows the type of
			// the data passed.
			case ItemType.Gold:
				var goldUi = this as GoldRubyIconUI;
				if (goldUi == null)
				{
					Console.LogError("GoldRubyIconUI as Error");
					return false;
				}
				goldUi.SetGoldRubyData(itemData.Gold);
				break;
			case ItemType.Ruby:
				var ruby = this as GoldRubyIconUI;
				if (ruby == null)
				{
					Console.LogError("GoldRubyIconUI as Error");
					return false;
				}
				ruby.SetGoldRubyData(itemData.Ruby);
				break;
			case ItemType.EvoMaterial:
				var evo = this as EvolutionItemIconUI;
				if (evo == null)
				{
					Console.LogError("EvoMaterial as Error");
					return false;
				}
				evo.SetEvolutuionItemData(itemData.EvoMaterial);
				break;
			default:
				Console.LogError("Not itemType");
				return false;
		}
		return true;
	}
	/// <summary>
	/// Logs and returns null for an item type outside the five handled; Gold and Ruby yield the
	/// same component type.
	/// </summary>
	static public BaseIconUI CreateUI(GameObject parentObj, ICON_TYPE categoryType, ItemType itemType, string name = null)
	{
		switch (itemType)
		{
			case ItemType.Weapon:
				return WeaponIconUI.CreateUI(parentObj, categoryType, name);
			case ItemType.Costume:
				return CostumeIconUI.CreateUI(parentObj, categoryType, name);
			case ItemType.Gold:
				return GoldRubyIconUI.CreateUI(parentObj, categoryType, name);
			case ItemType.Ruby:
				return GoldRubyIconUI.CreateUI(parentObj, categoryType, name);
			case ItemType.EvoMaterial:
				return EvolutionItemIconUI.CreateUI(parentObj, categoryType, name);
			default:
				Console.LogError("Not itemType");
				break;
		}
		return null;
	}
	/// <summary>
	/// Example: Costume with M2 gives CATEGORYICON_RESOURCE_PATH + "CostumeIcon" + "_M2". An
	/// unhandled value adds an empty piece after logging.
	/// </summary>
	static public string GetCategory(ICON_TYPE categoryType, ItemType itemType)
	{
		return GameConst.CATEGORYICON_RESOURCE_PATH + GetItemCategory(itemType) + GetIconCategory(categoryType);
	}
	static public string GetItemCategory(ItemType itemType)
	{
		switch (itemType)
		{
			case ItemType.Weapon:
				return "WeaponIcon";
			case ItemType.Costume:
				return "CostumeIcon";
			case ItemType.Gold:
				return "GoldRubyIcon";
			case ItemType.Ruby:
				return "GoldRubyIcon";
			case ItemType.EvoMaterial:
				return "EvolutionItemIcon";
			default:
				Console.LogError("Not itemType");
				break;
		}
		return string.Empty;
	}
	static public string GetIconCategory(ICON_TYPE categoryType)
	{
		switch (categoryType)
		{
			case ICON_TYPE.S:
				return "_S";
			case ICON_TYPE.M:
				return "_M";
			case ICON_TYPE.M2:
				return "_M2";
			case ICON_TYPE.L:
				return "_L";
			default:
				Console.LogError("Not ICON_TYPE");
				break;
		}
		return string.Empty;
	}
}
