/*
 * Name plate that shows a character name label and a number sprite. The sprite name is
 * NUMBER_SPRITE_NAME followed by NumberIndex.
 */
using UnityEngine;

public class NamePlateUI : MonoBehaviour
{
	public UILabel CharaName { get; set; }

	public UISprite NumberUI { get; set; }

	public int NumberIndex { get; set; }

	private void Awake()
	{
		GameObject gameObject = null;
		UILabel label = null;
		UISprite sprite = null;
		bool childFound = Utility.FindChildNullCheck(base.gameObject.transform, "Number", out gameObject);
		bool componentFound = Utility.ComponentNullCheck(gameObject, out sprite);
		if (!childFound || !componentFound)
		{
			return;
		}
		NumberUI = sprite;
		childFound = Utility.FindChildNullCheck(base.gameObject.transform, "Name", out gameObject);
		componentFound = Utility.ComponentNullCheck(gameObject, out label);
		if (!childFound || !componentFound)
		{
			return;
		}
		CharaName = label;
		// A NumberIndex set before Awake is applied now that NumberUI exists; zero is treated as
		// unset.
		if (NumberIndex != 0)
		{
			SetNumberUI(NumberIndex);
		}
	}

	private void Start()
	{
	}

	private void Update()
	{
	}

	public void UpdatePrmDisplay(string Name)
	{
		// Null or empty names are ignored, so the previous text stays.
		if (!string.IsNullOrEmpty(Name))
		{
			CharaName.text = Name;
		}
	}

	public void SetNumberUI(int Index)
	{
		if (!(NumberUI == null))
		{
			// Without NumberUI, the index is not stored either.
			NumberIndex = Index;
			NumberUI.spriteName = GameConst.NUMBER_SPRITE_NAME + NumberIndex;
		}
	}

	public void ResetPrmDisplay()
	{
		string text = (CharaName.text = string.Empty);
	}
}
