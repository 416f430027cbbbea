/*
 * Draws a three-digit count with one sprite per digit, each sprite named from a two-digit format
 * of the digit value. Awake must find the "One", "Ten" and "Hundred" child sprites for the
 * component to count as initialized; otherwise every public method logs and returns. SetNumber
 * clamps the value to 100–999 and splits it into digits. The layout methods take a Digit mask to
 * choose which sprites change. SetPosition places sprites relative to fixed per-digit offsets, and
 * AddPosition shifts them from wherever they are.
 */
using UnityEngine;

/// <summary>
/// ガチャカウント表示用UI（自動開催）
/// 自動開催に必要となる数値を管理し、見た目に関する処理はクラス外に委譲する。
/// </summary>
public class GrowthGachaNumberUI : MonoBehaviour
{
	/// <summary>
	///  ガチャ回数最大値（表示用）
	/// </summary>
	public const int GachaCountMax = 999;

	/// <summary>
	///  ガチャ回数最小値（表示用）
	/// </summary>
	public const int GachaCountMin = 100;

	/// <summary>
	///  桁
	/// </summary>
	[System.Flags]
	public enum Digit
	{
		/// <summary>
		/// Bit flags so digits can be combined, e.g. Hundred | One is 5; All is 7.
		/// </summary>
		One = 0x00000001,
		Ten = 0x00000002,
		Hundred = 0x00000004,
		All = One | Ten | Hundred
	}

	/// <summary>
	///  ガチャ回数の数字スプライト名フォーマット
	/// </summary>
	private const string NumberSpriteNameFormat = "gcy_grow_{0:D2}";

	/// <summary>
	///  各桁ごとのポジション
	/// </summary>
	private static readonly Vector3[] DigitPositions = new Vector3[]
	{
		new Vector3(-300.0f, 0.0f,0.0f), // 100桁目
		 new Vector3(0.0f, 0.0f),	 // 10桁目
		new Vector3(300.0f,0.0f),	// 1桁目
	};

	/// <summary>
	///  現在の数値
	/// </summary>
	private int m_currentNumber = 0;

	/// <summary>
	///  1桁目
	/// </summary>
	private UISprite m_oneDigitSprite = null;

	/// <summary>
	///  10桁目
	/// </summary>
	private UISprite m_tenDigitSprite = null;

	/// <summary>
	///  100桁目
	/// </summary>
	private UISprite m_hundredDigitSprite = null;

	/// <summary>
	///  初期化済みか
	/// </summary>
	private bool m_isInitialize = false;

	/// <summary>
	///  100桁目の数値
	/// </summary>
	public int HundredDigitNumber
	{
		// With the number clamped to 100–999 this is 1–9, so the hundreds sprite never shows zero;
		// GachaCountMin serves as the divisor 100. Example: 357 gives 3.
		get { return (this.m_currentNumber / GachaCountMin); }
	}

	/// <summary>
	///  10桁目の数値
	/// </summary>
	public int TenDigitNumber
	{
		// Example: 357 % 100 = 57, and 57 / 10 = 5.
		get { return ((this.m_currentNumber % GachaCountMin) / 10); }
	}

	/// <summary>
	///  1桁目の数値
	/// </summary>
	public int OneDigitNumber
	{
		// Example: 357 % 10 = 7.
		get { return (this.m_currentNumber % 10); }
	}

	/// <summary>
	///  起動処理。
	/// </summary>
	private void Awake()
	{
		// Short-circuits at the first child not found, leaving later sprites unset and the flag
		// false.
		if (!Utility.FindChildAndComponentNullCheck<UISprite>(this.gameObject, "One", out this.m_oneDigitSprite)
			|| !Utility.FindChildAndComponentNullCheck<UISprite>(this.gameObject, "Ten", out this.m_tenDigitSprite)
			|| !Utility.FindChildAndComponentNullCheck<UISprite>(this.gameObject, "Hundred", out this.m_hundredDigitSprite))
		{
			return;
		}

		this.m_isInitialize = true;
	}

	/// <summary>
	///  数字を設定する。
	///  処理は自動開催表示用に100-999で動作する。
	/// </summary>
	/// <param name="number"></param>
	public void SetNumber(int number)
	{
		if (!this.m_isInitialize)
		{
			Console.LogError("Not Initialize");
			return;
		}

		// Example: 42 becomes 100 and 1500 becomes 999. 357 gives sprite names formatted from 3, 5
		// and 7 padded to two digits, such as "gcy_grow_03".
		this.m_currentNumber = Mathf.Clamp(number, GachaCountMin, GachaCountMax);
		this.m_hundredDigitSprite.spriteName = string.Format(NumberSpriteNameFormat, this.HundredDigitNumber);
		this.m_tenDigitSprite.spriteName = string.Format(NumberSpriteNameFormat, this.TenDigitNumber);
		this.m_oneDigitSprite.spriteName = string.Format(NumberSpriteNameFormat, this.OneDigitNumber);
	}

	/// <summary>
	///  表示を設定する。
	/// </summary>
	/// <param name="isVisible"></param>
	public void SetVisible(bool isVisible)
	{
		if (!this.m_isInitialize)
		{
			Console.LogError("Not Initialize");
			return;
		}

		// Toggles the sprite components only; positions, scale and alpha are kept.
		this.m_oneDigitSprite.enabled = isVisible;
		this.m_tenDigitSprite.enabled = isVisible;
		this.m_hundredDigitSprite.enabled = isVisible;
	}

	/// <summary>
	///  ポジションを設定する。
	/// </summary>
	/// <param name="position"></param>
	/// <param name="setDigits"></param>
	public void SetPosition(Vector3 position, Digit setDigits = Digit.All)
	{
		if (!this.m_isInitialize)
		{
			Console.LogError("Not Initialize");
			return;
		}

		if ((setDigits & Digit.Hundred) != 0)
		{
			// Replaces any earlier position: the sprite goes to its fixed offset plus the
			// argument. Example: (10,0,0) with All puts the hundreds at (-290,0,0), the tens at
			// (10,0,0) and the ones at (310,0,0).
			this.m_hundredDigitSprite.transform.localPosition = DigitPositions[0] + position;
		}

		if ((setDigits & Digit.Ten) != 0)
		{
			this.m_tenDigitSprite.transform.localPosition = DigitPositions[1] + position;
		}

		if ((setDigits & Digit.One) != 0)
		{
			this.m_oneDigitSprite.transform.localPosition = DigitPositions[2] + position;
		}
	}

	/// <summary>
	/// 現在のポジションに加算する。
	/// </summary>
	/// <param name="position"></param>
	public void AddPosition(Vector3 position, Digit setDigits = Digit.All)
	{
		if (!this.m_isInitialize)
		{
			Console.LogError("Not Initialize");
			return;
		}

		if ((setDigits & Digit.Hundred) != 0)
		{
			// Adds to the current local position, so repeated calls accumulate; SetPosition
			// returns the sprites to the base layout.
			this.m_hundredDigitSprite.transform.localPosition = this.m_hundredDigitSprite.transform.localPosition + position;
		}

		if ((setDigits & Digit.Ten) != 0)
		{
			this.m_tenDigitSprite.transform.localPosition = this.m_tenDigitSprite.transform.localPosition + position;
		}

		if ((setDigits & Digit.One) != 0)
		{
			this.m_oneDigitSprite.transform.localPosition = this.m_oneDigitSprite.transform.localPosition + position;
		}
	}

	/// <summary>
	/// スケールを設定する。
	/// </summary>
	/// <param name="scale"></param>
	public void SetScale(Vector3 scale, Digit setDigits = Digit.All)
	{
		if (!this.m_isInitialize)
		{
			Console.LogError("Not Initialize");
			return;
		}

		if ((setDigits & Digit.Hundred) != 0)
		{
			// Scale is assigned as given, not multiplied with the current one.
			this.m_hundredDigitSprite.transform.localScale = scale;
		}

		if ((setDigits & Digit.Ten) != 0)
		{
			this.m_tenDigitSprite.transform.localScale = scale;
		}

		if ((setDigits & Digit.One) != 0)
		{
			this.m_oneDigitSprite.transform.localScale = scale;
		}
	}

	/// <summary>
	///  アルファ値を設定する。
	/// </summary>
	/// <param name="alpha"></param>
	public void SetAlpha(float alpha, Digit setDigits = Digit.All)
	{
		if (!this.m_isInitialize)
		{
			Console.LogError("Not Initialize");
			return;
		}

		if ((setDigits & Digit.Hundred) != 0)
		{
			// Alpha is passed through unchanged to each selected sprite.
			this.m_hundredDigitSprite.alpha = alpha;
		}

		if ((setDigits & Digit.Ten) != 0)
		{
			this.m_tenDigitSprite.alpha = alpha;
		}

		if ((setDigits & Digit.One) != 0)
		{
			this.m_oneDigitSprite.alpha = alpha;
		}
	}
}
