/*
 * Wraps an NGUI UILabel: each setting is kept in a serialized field and pushed to the label by its
 * property setter, and UpdateParam reapplies them all at Start. Text can come from
 * GarbezaSystemText in the Toolbox, looked up by SystemID unless the ID is "default". When
 * m_enableScrollDisp is on, PlayScroll starts a typewriter reveal that Update steps through In,
 * Disp, Finish and Idle. It shows one more character every m_scrollWaitTime milliseconds, jumps
 * over bracketed tags, and calls ScrollFinished at the end.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(UILabel))]
public class GarbezaUIText : MonoBehaviour {
	private enum ScrollState {
		In,
		Disp,
		Finish,
		Idle,
	}

	public const string DefaultSystemID = "default";

	/* ------------------------------------------------------------ */
	/* SerializeField
	 ------------------------------------------------------------ */
	[SerializeField]
	private string m_systemID = DefaultSystemID;

	[SerializeField]
	private Font m_truetypeFont = null;
	/// <summary>
	/// Hidden in the Inspector; UpdateParam clears it whenever a TrueType font is set.
	/// </summary>
	[SerializeField][HideInInspector]
	private UIFont m_bitmapFont = null;
	[SerializeField]
	private FontStyle m_fontStyle = default(FontStyle);
	[SerializeField]
	private UILabel.Effect m_effectType = default(UILabel.Effect);
	[SerializeField]
	private Vector2 m_effectDistance = default(Vector2);
	[SerializeField]
	private Color m_color = Color.white;
	[SerializeField]
	private int m_size = 26;
	[SerializeField]
	private Vector2 m_dimensions = new Vector2(100.0f, 100.0f);
	[SerializeField]
	private UIWidget.Pivot m_pivot = UIWidget.Pivot.Center;
	[SerializeField]
	private NGUIText.Alignment m_alignment = NGUIText.Alignment.Center;
	[SerializeField]
	private UILabel.Overflow m_overflow = UILabel.Overflow.ClampContent;
	[SerializeField]
	private Color m_effectColor = Color.black;
	[SerializeField]
	private bool m_enableScrollDisp = false;

	/// <summary>
	/// Assigned in Awake; until then every setter only stores its value.
	/// </summary>
	private UILabel m_label = null;
	private ScrollState m_scrollState = ScrollState.Idle;
	/// <summary>
	/// Start time of the reveal; the time elapsed since it sets the visible length.
	/// </summary>
	private DateTime m_scrollTime = default(DateTime);
	/// <summary>
	/// Start of the current pause, compared against m_scrollWaitCurrent.
	/// </summary>
	private DateTime m_scrollWaitDateTime = default(DateTime);
	/// <summary>
	/// Full text, saved when the reveal starts and restored at Finish.
	/// </summary>
	private string m_targetText = null;
	/// <summary>
	/// Extra characters added to the length to get past open tags, so later frames stay beyond
	/// them.
	/// </summary>
	private int m_scrollSkip = 0;
	/// <summary>
	/// Milliseconds per character; 50 reveals 20 characters a second.
	/// </summary>
	private int m_scrollWaitTime = 50;
	/// <summary>
	/// While a pause of m_scrollWaitCurrent milliseconds runs, the label holds this many
	/// characters; when the pause ends, its length moves into m_scrollWaitOffset, which is
	/// subtracted from the elapsed time.
	/// </summary>
	private int m_scrollWaitPosition = 0;
	private float m_scrollWaitCurrent = 0.0f;
	private float m_scrollWaitOffset = 0.0f;

	/* ------------------------------------------------------------ */
	/* パブリックアクセサ
	 ------------------------------------------------------------ */
	public UILabel Label {
		get { return this.m_label; }
	}

	public string Text {
		get { return Label != null ? Label.text : string.Empty; }
		set {
			if(Label != null)
				Label.text = value;
		}
	}

	public string SystemID {
		get { return this.m_systemID; }
		set {
			this.m_systemID = value;
			// Looks the text up only for a non-empty, non-default ID with GarbezaSystemText
			// registered; otherwise it just stores the ID and keeps the current text.
			if(string.IsNullOrEmpty(this.m_systemID) == false && IsDefaultLabel == false && Toolbox.IsExist<GarbezaSystemText>()) {
				Text = Toolbox.Get<GarbezaSystemText>().GetText(this.m_systemID);
			}
		}
	}

	public Font TruetypeFont {
		get { return this.m_truetypeFont; }
		set {
			this.m_truetypeFont = value;
			if(Label != null)
				Label.trueTypeFont = this.m_truetypeFont;
		}
	}

	public UIFont BitmapFont {
		get { return this.m_bitmapFont; }
		set {
			this.m_bitmapFont = value;
			if(Label != null)
				Label.bitmapFont = this.m_bitmapFont;
		}
	}

	public Color TextColor {
		get { return this.m_color; }
		set {
			this.m_color = value;
			if(Label != null)
				Label.color = this.m_color;
		}
	}

	public float TextAlpha {
		get { return this.m_color.a; }
		set {
			// Only the alpha changes, but the whole color is pushed to the label.
			this.m_color.a = value;
			if(Label != null)
				Label.color = this.m_color;
		}
	}

	public int Size {
		get { return this.m_size; }
		set {
			this.m_size = value;
			if(Label != null)
				Label.fontSize = this.m_size;
		}
	}

	public Vector2 Dimentions {
		get { return this.m_dimensions; }
		set {
			this.m_dimensions = value;
			// Sizes are truncated to int, so 100.7 becomes 100.
			if(Label != null)
				Label.SetDimensions((int)this.m_dimensions.x, (int)this.m_dimensions.y);
		}
	}

	public float Width {
		get { return this.m_dimensions.x; }
		set {
			this.m_dimensions.x = value;
			if(Label != null)
				Label.SetDimensions((int)this.m_dimensions.x, (int)this.m_dimensions.y);
		}
	}

	public float Height {
		get { return this.m_dimensions.y; }
		set {
			this.m_dimensions.y = value;
			if(Label != null)
				Label.SetDimensions((int)this.m_dimensions.x, (int)this.m_dimensions.y);
		}
	}

	public FontStyle FontStyle {
		get { return this.m_fontStyle; }
		set {
			this.m_fontStyle = value;
			if(Label != null)
				Label.fontStyle = this.m_fontStyle;
		}
	}

	public UIWidget.Pivot Pivot {
		get { return this.m_pivot; }
		set {
			this.m_pivot = value;
			if(Label != null)
				Label.pivot = this.m_pivot;
		}
	}

	public NGUIText.Alignment Alignment {
		get { return this.m_alignment; }
		set {
			this.m_alignment = value;
			if(Label != null)
				Label.alignment = this.m_alignment;
		}
	}

	public UILabel.Overflow Overflow {
		get { return this.m_overflow; }
		set {
			this.m_overflow = value;
			if(Label != null)
				Label.overflowMethod = this.m_overflow;
		}
	}

	public UILabel.Effect EffectType {
		get { return this.m_effectType; }
		set {
			this.m_effectType = value;
			if(Label != null)
				Label.effectStyle = this.m_effectType;
		}
	}

	public Color EffectColor {
		get { return this.m_effectColor; }
		set {
			this.m_effectColor = value;
			if(Label != null)
				Label.effectColor = this.m_effectColor;
		}
	}

	public float EffectAlpha {
		get { return this.m_effectColor.a; }
		set {
			this.m_effectColor.a = value;
			if(Label != null)
				Label.effectColor = this.m_effectColor;
		}
	}

	public Vector2 EffectDistance {
		get { return this.m_effectDistance; }
		set {
			this.m_effectDistance = value;
			if(Label != null)
				Label.effectDistance = this.m_effectDistance;
		}
	}

	public int Depth {
		get { return Label != null ? Label.depth : 0; }
		set {
			if(Label != null)
				Label.depth = value;
		}
	}

	public Action ScrollFinished {
		get; set;
	}

	private bool IsDefaultLabel {
		get { return this.SystemID == GarbezaUIText.DefaultSystemID; }
	}

	/* ------------------------------------------------------------ */
	/* 初期化処理
	 ------------------------------------------------------------ */
	void Awake() {
		this.m_label = GetComponent<UILabel>();
		// Pushes the serialized color now that the label is known.
		TextColor = this.m_color;

		if(this.m_systemID != string.Empty && IsDefaultLabel == false) {
			if(Toolbox.IsExist<GarbezaSystemText>() == true) {
				Text = Toolbox.Get<GarbezaSystemText>().GetText(this.m_systemID);
			}
		}
	}

	/* ------------------------------------------------------------ */
	/* 各コンポーネントが有効化された時に処理を開始する
	 ------------------------------------------------------------ */
	void Start() {
		// Runs after Awake has found the label, so every serialized setting reaches it.
		UpdateParam();
	}

	/* ------------------------------------------------------------ */
	/* 動的更新
	 ------------------------------------------------------------ */
	void Update() {
		if(this.m_enableScrollDisp == true)
			DispScroll();
	}

	/* ------------------------------------------------------------ */
	/* スクロールを再生する
	 ------------------------------------------------------------ */
	public void PlayScroll() {
		if(this.m_enableScrollDisp == false)
			return;

		// The next Update starts the reveal from the label's current text.
		this.m_scrollState = ScrollState.In;
	}

	/* ------------------------------------------------------------ */
	/* スクロールを停止する
	 ------------------------------------------------------------ */
	public void StopScroll() {
		if(this.m_enableScrollDisp == false)
			return;

		// The next Update shows the full text and calls ScrollFinished.
		this.m_scrollState = ScrollState.Finish;
	}

	/* ------------------------------------------------------------ */
	/* スクロール中かどうかを返す
	 ------------------------------------------------------------ */
	public bool IsScrollPlay() {
		if(this.m_enableScrollDisp == false)
			return false;

		return this.m_scrollState != ScrollState.Idle ? true : false;
	}

	/* ------------------------------------------------------------ */
	/* パラメータを更新する
	 ------------------------------------------------------------ */
	public void UpdateParam(bool makePixelPerfect = false) {
		if(Label == null)
			return;

		/* フォント更新
		 ----------------------------------------------------- */
		if(this.m_truetypeFont != null) {
			// A TrueType font wins: when both fonts are set, the bitmap one is dropped.
			this.m_bitmapFont = null;
		} else {
			if(this.m_bitmapFont != null) {
				this.m_truetypeFont = null;
			}
		}

		/* ステータス更新
		 ----------------------------------------------------- */
		TextColor = this.m_color;
		// Reassigning SystemID repeats the text lookup.
		SystemID = this.m_systemID;
		TruetypeFont = this.m_truetypeFont;
		BitmapFont = this.m_bitmapFont;
		FontStyle = this.m_fontStyle;
		Overflow = this.m_overflow;
		Alignment = this.m_alignment;
		Size = this.m_size;
		Pivot = this.m_pivot;
		EffectType = this.m_effectType;
		EffectColor = this.m_effectColor;
		EffectDistance = this.m_effectDistance;

		if(makePixelPerfect == true) {
			// MakePixelPerfect resizes the label, and that size is copied back into m_dimensions.
			Label.MakePixelPerfect();
			Dimentions = new Vector2(Label.width, Label.height);
		} else {
			Dimentions = this.m_dimensions;
		}
	}

	/* ------------------------------------------------------------ */
	/* スクロール表示
	 ------------------------------------------------------------ */
	private void DispScroll() {
		switch(this.m_scrollState) {
			// Saves the full text, empties the label, then resets the timers and the tag skip.
			case ScrollState.In				:	this.m_targetText = Text;
												Text = string.Empty;

												this.m_scrollWaitDateTime = DateTime.Now;
												this.m_scrollTime = DateTime.Now;
												this.m_scrollSkip = 0;
												this.m_scrollState = ScrollState.Disp;
												break;

			// Once the pause is over its length moves into the offset; during the pause the label
			// stays at m_scrollWaitPosition characters.
			case ScrollState.Disp			:	if((DateTime.Now - this.m_scrollWaitDateTime).TotalMilliseconds > this.m_scrollWaitCurrent) {
													this.m_scrollWaitOffset += this.m_scrollWaitCurrent;
													this.m_scrollWaitCurrent = 0.0f;
												} else {
													Text = this.m_targetText.Substring(0, this.m_scrollWaitPosition);
													break;
												}

												// The cast applies before the division, which is
												// integer: 230 ms, an offset of 0 and 50 ms per
												// character give 4, plus m_scrollSkip.
												int length = (int)((DateTime.Now - this.m_scrollTime).TotalMilliseconds - this.m_scrollWaitOffset) / this.m_scrollWaitTime + this.m_scrollSkip;
												if(length >= this.m_targetText.Length) {
													this.m_scrollState = ScrollState.Finish;
												} else {
													while(true) {
														Text = this.m_targetText.Substring(0, length);

														// Trailing backslashes are trimmed so the label
														// never ends in a backslash.
														if(Text.EndsWith("\\") == true) {
															string trimChars = @"\";
															Text = Text.TrimEnd(trimChars.ToCharArray());
														}

														// If the last '[' comes after the last ']', a tag is
														// open, so one more character is revealed and the
														// skip grows: for "ab[ff0000]c" at length 3 the loop
														// stops at "ab[ff0000]" with a skip of 7.
														int indexStart = Text.LastIndexOf('[');
														int indexEnd = Text.LastIndexOf(']');
														if(indexStart != -1) {
															if((indexEnd == -1 || indexStart > indexEnd) && length < this.m_targetText.Length) {
																this.m_scrollSkip++;
																length++;
																continue;
															}
														}
														break;
													}
												}
												break;

			// Shows the full text, notifies ScrollFinished and goes idle.
			case ScrollState.Finish			:	Text = this.m_targetText;

												if(this.ScrollFinished != null)
													this.ScrollFinished();
												this.m_scrollState = ScrollState.Idle;
												break;

			case ScrollState.Idle			:	break;
		}
	}
}
