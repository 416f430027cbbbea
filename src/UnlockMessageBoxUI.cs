/*
 * Caches the parts of a character-unlock message box so that other code can fill and animate it.
 * Awake finds the Shield sprite and the CharaUnlock window. Under that window it then finds the
 * title, the detail text, the OK button and two name labels and icons, storing each in a property
 * with a private setter. A missing child leaves its property null, while a child found without the
 * expected component ends Awake early and leaves every later property unset.
 */
using UnityEngine;

/// <summary>
/// 解除確認メッセージボックスUIクラス.
/// </summary>
public class UnlockMessageBoxUI : MonoBehaviour
{
/// <summary>Shield.</summary>
public UISprite Shield{ get; private set; }

/// <summary>CharaUnlock.</summary>
public CommonOpenClose TwOpenClose{ get; private set; }

/// <summary>TitleText.</summary>
public UILabel Title{ get; private set; }

/// <summary>Text.</summary>
public UILabel DetailText{ get; private set; }

/// <summary>OKボタン.</summary>
public GarbezaUIButton OkBtn{ get; private set; }

/// <summary>名称.</summary>
public UILabel[] Names{ get; private set; }

/// <summary>Icon.</summary>
public UISprite[] Icons{ get; private set; }

/// <summary>
/// メッセージボックスタイプ.
/// </summary>
public enum MesType
{
    ///<summary>キャラ解除 .</summary>
    CharaUnlock = 0,

    ///<summary>長さ.</summary>
    Length,
}

	/// <summary>
	/// 初期化処理.
	/// </summary>
	protected virtual void Awake()
	{
		// Subclasses that override Awake must call base.Awake for these properties to be filled.
		GameObject obj = null;

		if (Utility.FindChildNullCheck(this.gameObject.transform, "Shield", out obj))
		{
			UISprite sprite;

			if (!Utility.ComponentNullCheck<UISprite>(obj, out sprite))
			{
				return;
			}

			this.Shield = sprite;
		}

		// All remaining lookups are relative to the CharaUnlock object, whose CommonOpenClose
		// becomes TwOpenClose.
		if (Utility.FindChildNullCheck(this.gameObject.transform, "CharaUnlock", out obj))
		{
			CommonOpenClose openClose;
            UILabel label;
			GarbezaUIButton button;
			UISprite sprite;

			if (!Utility.ComponentNullCheck<CommonOpenClose>(obj, out openClose))
			{
				return;
			}

			this.TwOpenClose = openClose;

			if (Utility.FindChildNullCheck(this.TwOpenClose.gameObject.transform, "TitleAll/TitleText", out obj))
			{
				if (!Utility.ComponentNullCheck<UILabel>(obj, out label))
				{
					return;
				}
				this.Title = label;
			}

			if (Utility.FindChildNullCheck(this.TwOpenClose.gameObject.transform, "Text", out obj))
			{
				if (!Utility.ComponentNullCheck<UILabel>(obj, out label))
				{
					return;
				}

				this.DetailText = label;
			}

			if (Utility.FindChildNullCheck(this.TwOpenClose.gameObject.transform, "Btn1", out obj))
			{
				if (!Utility.ComponentNullCheck<GarbezaUIButton>(obj, out button))
				{
					return;
				}

				this.OkBtn = button;
			}

			// Once Awake gets this far, both arrays have two slots before their lookups run, so a
			// missing child leaves a null slot rather than a null array; index 0 comes from CharaF
			// and index 1 from CharaM.
			this.Names = new UILabel[2];

			if (Utility.FindChildNullCheck(this.TwOpenClose.gameObject.transform, "CharaAll/CharaF/Name", out obj))
			{
				if (!Utility.ComponentNullCheck<UILabel>(obj, out label))
				{
					return;
				}

				this.Names[0] = label;
			}

			if (Utility.FindChildNullCheck(this.TwOpenClose.gameObject.transform, "CharaAll/CharaM/Name", out obj))
			{
				if (!Utility.ComponentNullCheck<UILabel>(obj, out label))
				{
					return;
				}

				this.Names[1] = label;
			}

			this.Icons = new UISprite[2];

			if (Utility.FindChildNullCheck(this.TwOpenClose.gameObject.transform, "CharaAll/CharaF/Icon", out obj))
			{
				if (!Utility.ComponentNullCheck<UISprite>(obj, out sprite))
				{
					return;
				}

				this.Icons[0] = sprite;
			}

			if (Utility.FindChildNullCheck(this.TwOpenClose.gameObject.transform, "CharaAll/CharaM/Icon", out obj))
			{
				if (!Utility.ComponentNullCheck<UISprite>(obj, out sprite))
				{
					return;
				}

				this.Icons[1] = sprite;
			}
		}
	}

    void Start()
    {
    
    }
}
