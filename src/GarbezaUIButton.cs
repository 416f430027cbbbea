/*
 * A button component that finds its "Root", "Sprite" and "Label" children, copies its serialized
 * settings onto them, and runs a small state machine driven by press events. Awake locates the
 * children, loads a default animation, adds the animation player and tracer, then calls Apply to
 * push the settings and Reset to arm the button. OnPress switches the State handler that Update
 * runs each frame, and a hold of 0.35 s turns a press into a long tap. On release, OnClick calls
 * Click only if the button was still in the plain press state. Click disables the button, notifies
 * callbacks and the current screen object, and can play an animation whose tracer drives Root's
 * transform and alpha.
 */
using System;
using UnityEngine;

/// <summary>
/// ボタンUI.
/// </summary>
[RequireComponent(typeof(BoxCollider))]
public class GarbezaUIButton : MonoBehaviour {

#region Define

	/// <summary>
	/// デフォルトのアニメーションデータ.
	/// </summary>
	public const string DefaultAnimationPath = "SSAnim/assets/common_button_ssa";

	/// <summary>
	/// アクションタイプ.
	/// </summary>
	public enum ActionType {
		/// <summary>
		/// Once leaves the button disabled after a click; Always calls Reset when the click
		/// finishes, so the button can be pressed again.
		/// </summary>
		Once = 0,
		Always,
	}

#endregion

#region Callback

	/// <summary>
	/// 各ステートから呼ばれるコールバック(押している時).
	/// </summary>
	public System.Action<GarbezaUIButton, bool>	PressCallback	{get; set;}

	/// <summary>
	/// 各ステートから呼ばれるコールバック(クリック時).
	/// </summary>
	public System.Action<GarbezaUIButton>	ClickCallback	{get; set;}

	/// <summary>
	/// 各ステートから呼ばれるコールバック(終了時).
	/// </summary>
	public System.Action<GarbezaUIButton>	FinishCallback	{get; set;}

	/// <summary>
	/// 各ステートから呼ばれるコールバック(長押し時).
	/// </summary>
	public System.Action<GarbezaUIButton>	LongTapCallback	{get; set;}

#endregion

	/// <summary>
	/// 動作.
	/// </summary>
	[SerializeField]
	private ActionType	m_actionType	= ActionType.Always;
	public ActionType Action {
		get { return m_actionType; }
		set { m_actionType	= value; }
	}

	/// <summary>
	/// 色.
	/// </summary>
	[SerializeField]
	private Color	m_color =  Color.white;
	public Color Color {
		get { return m_color; }
		// Writes through to the sprite at once; SetEnable(x, false) reapplies this colour, which
		// undoes a disabled tint on the sprite.
		set {
			m_color	= value;
			if (m_sprite != null) {
				m_sprite.color	= value;
			}
		}
	}

	/// <summary>
	/// 無効色.
	/// </summary>
	[SerializeField]
	private Color	m_disableColor	=  new Color(0.25f, 0.25f, 0.25f, 1.0f);
	public Color DisableColor {
		get { return m_disableColor; }
		set { m_disableColor	= value; }
	}

	/// <summary>
	/// テクスチャサイズ(幅).
	/// </summary>
	[SerializeField]
	private int	m_width;
	public int Width {
		get { return m_width; }
		set {
			m_width	= value;
			if (m_sprite != null) {
				m_sprite.width	= value;
			}
		}
	}

	/// <summary>
	/// テクスチャサイズ(高さ).
	/// </summary>
	[SerializeField]
	private int	m_height;
	public int Height {
		get { return m_height; }
		set {
			m_height	= value;
			if (m_sprite != null) {
				m_sprite.height	= value;
			}
		}
	}

	/// <summary>
	/// テクスチャサイズ(幅と高さ).
	/// </summary>
	public Vector2 Dimensions {
		get { return new Vector2(m_width, m_height); }
		set {
			// Floats are truncated by the int cast, e.g. (12.9, 7.5) becomes 12 x 7, and the
			// sprite gets both sizes in one SetDimensions call.
			m_width		= (int)value.x;
			m_height	= (int)value.y;
			if (m_sprite != null) {
				m_sprite.SetDimensions(m_width, m_height);
			}
		}
	}

	/// <summary>
	/// UI画像が含まれているファイル名.
	/// </summary>
	[SerializeField]
	private UIAtlas	m_atlas;
	public UIAtlas Atlas {
		get { return m_atlas; }
		set {
			m_atlas	= value;
			if (m_sprite != null) {
				m_sprite.atlas	= value;
			}
		}
	}

	/// <summary>
	/// 画像ファイル名.
	/// </summary>
	[SerializeField]
	private string	m_spriteName	= string.Empty;
	public string SpriteName {
		get { return m_spriteName; }
		set {
			m_spriteName	= value;
			if (m_sprite != null) {
				m_sprite.spriteName	= value;
			}
		}
	}

	/// <summary>
	/// 表示タイプ.
	/// </summary>
	[SerializeField]
	private UIBasicSprite.Type	m_spriteType	= UIBasicSprite.Type.Sliced;
	public UIBasicSprite.Type SpriteType {
		// Reads the sprite's live type, not m_spriteType, so the two can differ if the sprite's
		// type is changed directly.
		get { return m_sprite.type; }
		set {
			m_spriteType	= value;
			if (m_sprite != null) {
				m_sprite.type	= value;
			}
		}
	}

	/// <summary>
	/// アニメーションを使用するかどうか.
	/// </summary>
	[SerializeField]
	private bool	m_isEnableAnimation	= true;
	public bool IsEnableAnimation {
		get { return m_isEnableAnimation; }
		set {
			m_isEnableAnimation	 = value;
		}
	}

	/// <summary>
	/// ボタンが有効になっているかどうか.
	/// </summary>
	public bool IsEnableBtn {
		// Cleared by Click and set again by Reset or SetEnable.
		get { return m_isEnable; }
	}

#region Text

	/// <summary>
	/// テキストを表示するかどうか.
	/// </summary>
	[SerializeField]
	private bool	m_isEnableLabel	= true;
	public bool IsEnableLabel {
		get { return m_isEnableLabel; }
		set {
			m_isEnableLabel	= value;
			if (m_label != null) {
				m_label.gameObject.SetActive(value);
			}
		}
	}

	/// <summary>
	/// テキストのSystemID.
	/// </summary>
	[SerializeField]
	private string	m_systemId	= "default";
	public string SystemID {
		get { return m_systemId; }
		set {
			m_systemId	= value;
			if (m_label != null) {
				m_label.SystemID	= value;
			}
		}
	}

	/// <summary>
	/// フォントに表示されるテキスト.
	/// </summary>
	public String Text {
		// Returns an empty string when no Label child was found.
		get { return (m_label != null) ? m_label.Text : string.Empty; }
		set {
			// Resets the stored SystemID to "default" but does not send that ID to the label; the
			// label only receives the new text.
			m_systemId	= "default";
			if (m_label != null) {
				m_label.Text	= value; 
			}
		}
	}				

	/// <summary>
	/// フォント.
	/// </summary>
	[SerializeField]
	private Font	m_font;
	public Font Font {
		get { return m_font; }
		set {
			m_font		= value;
			if (m_label != null) {
				m_label.TruetypeFont	= value;
			}
		}
	}

	/// <summary>
	/// フォント色(カラー深さが8ビットのRGBA）
	/// </summary>
	[SerializeField]
	private Color	m_fontColor	= Color.white;
	public Color FontColor {
		get { return m_fontColor; }
		set {
			m_fontColor	= value;
			if (m_label != null) {
				m_label.TextColor	= value;
			}
		}
	}

	/// <summary>
	/// フォントサイズ.
	/// </summary>
	[SerializeField]
	private int		m_fontSize	= 26;
	public int FontSize {
		get { return m_fontSize; }
		set {
			m_fontSize	= value;
			if (m_label != null) {
				m_label.Size	= value;
			}
		}
	}

	/// <summary>
	/// ラベルの位置.
	/// </summary>
	[SerializeField]
	private Vector2	m_labelPosition	= Vector2.zero;
	public Vector2 LabelPosition {
		get { return m_labelPosition; }
		set {
			m_labelPosition	= value;
			if (m_label != null) {
				// The label sits at the sprite's local position plus this offset, with z set back
				// by one unit; e.g. a sprite at (10,0,0) and offset (0,5) gives (10,5,-1). This
				// reads m_sprite whenever a label exists.
				m_label.transform.localPosition	= m_sprite.transform.localPosition + (Vector3)m_labelPosition + new Vector3(0.0f, 0.0f, -1.0f);
			}
		}
	}

	/// <summary>
	/// ラベルの回転.
	/// </summary>
	[SerializeField]
	private Vector3	m_labelRotation	= Vector3.zero;
	public Vector3 LabelRotation {
		get { return m_labelRotation; }
		set {
			m_labelRotation	= value;
			if (m_label != null) {
				m_label.transform.localRotation	= Quaternion.Euler(m_labelRotation);
			}
		}
	}

	/// <summary>
	/// ラベル幅と高さ.
	/// </summary>
	[SerializeField]
	private Vector2	m_labelDimensions	= new Vector2(100.0f, 100.0f);
	public Vector2 LabelDimensions {
		get { return m_labelDimensions; }
		set { 
			m_labelDimensions	= value;
			if (m_label != null) {
				m_label.Dimentions	= value;
			}
		}
	}

	/// <summary>
	/// ラベルの幅.
	/// </summary>
	public float LabelWidth {
		get { return m_labelDimensions.x; }
		set {
			// Only the x of the stored dimensions changes, and the label is sent just the width.
			m_labelDimensions.x	= value;
			if (m_label != null) {
				m_label.Width	= value;
			}
		}
	}

	/// <summary>
	/// ラベルの高さ.
	/// </summary>
	public float LabelHeight {
		get { return m_labelDimensions.y; }
		set {
			m_labelDimensions.y	= value;
			if (m_label != null) {
				m_label.Height	= value;
			}
		}
	}

	/// <summary>
	/// フォントがラベル領域に納まらないとき描画をどうするか.
	/// </summary>
	[SerializeField]
	private UILabel.Overflow	m_fontOverflow	= UILabel.Overflow.ShrinkContent;
	public UILabel.Overflow FontOverflow {
		get { return m_fontOverflow; }
		set {
			m_fontOverflow	= value;
			if (m_label != null) {
				m_label.Overflow	= value;
			}
		}
	}

	/// <summary>
	/// 文字の縁取り、影を描画するか.
	/// </summary>
	[SerializeField]
	private UILabel.Effect	m_fontEffectType	= UILabel.Effect.None;
	public UILabel.Effect FontEffectType {
		get { return m_fontEffectType; }
		set {
			m_fontEffectType	= value;
			if (m_label != null) {
				m_label.EffectType	= value;
			}
		}
	}

	/// <summary>
	/// 縁取り、影の色（カラー深さが8ビットのRGBA）.
	/// </summary>
	[SerializeField]
	private Color	m_fontEffectColor	= Color.black;
	public Color FontEffectColor {
		get { return m_fontEffectColor; }
		set {
			m_fontEffectColor	= value;
			if (m_label != null) {
				m_label.EffectColor	= value;
			}
		}
	}

	/// <summary>
	/// 縁取り、影の距離（横、縦）.
	/// </summary>
	[SerializeField]
	private Vector2	m_fontEffectDistance	= Vector2.one;
	public Vector2 FontEffectDistance {
		get { return m_fontEffectDistance; }
		set {
			m_fontEffectDistance	= value;
			if (m_label != null) {
				m_label.EffectDistance	= value;
			}
		}
	}

#endregion

#region SE

	/// <summary>
	/// ボタン音を押すかどうか.
	/// </summary>
	[SerializeField]
	private bool	m_isEnableSE	= true;
	public bool IsEnableSE {
		get { return m_isEnableSE; }
		set { m_isEnableSE	= value; }
	}

	/// <summary>
	/// タップ時のSE名.
	/// </summary>
	[SerializeField]
	private string	m_se			= string.Empty;
	public string TapSE {
		get { return m_se; }
		set { m_se	= value; }
	}

	/// <summary>
	/// 長押し時のSE名.
	/// </summary>
	[SerializeField]
	private string	m_se2			= string.Empty;
	public string LongTapSE {
		get { return m_se2; }
		set { m_se2	= value; }
	}

	/// <summary>
	/// SEを再生するためのコールバック.
	/// </summary>
	public static System.Action<string>	PlaySeDelegate	= null;

#endregion

	/// <summary>
	/// ルート.
	/// </summary>
	private GameObject		m_root;
	public GameObject Root {
		get { return m_root; }
	}

	/// <summary>
	/// ボタンスプライト.
	/// </summary>
	private UISprite		m_sprite;
	public UISprite Sprite {
		get { return m_sprite; }
	}

	/// <summary>
	/// テキスト.
	/// </summary>
	private GarbezaUIText		m_label;
	public GarbezaUIText Label {
		get { return m_label; }
	}

	/// <summary>
	/// ボタンアニメーション.
	/// </summary>
	private GarbezaSsSpritePlayer		m_animation;

	/// <summary>
	/// ボタンアニメーショントレーサー.
	/// </summary>
	private	GarbezaSsSpriteTracer	m_tracer;


	/// <summary>
	/// アニメーションバイナリ.
	/// </summary>
	[SerializeField]
	private SsAnimation	m_animationAsset;
	public SsAnimation AnimationAsset {
		get { return m_animationAsset; }
		set {
			m_animationAsset	= value;
			if (m_animation != null) {
				m_animation.SetAnimation(value);
				if (m_tracer != null) {
					// The tracer follows the animation's second part (index 1), so it is only
					// re-bound when the animation has at least two parts.
					if (m_animation.Sprite.PartResList.Length > 1) {
						m_tracer.SetSprite(m_animation.Sprite, m_animation.Sprite.PartResList[1].Name);
					}
				}
			}
		}
	}

#region Properties

	/// <summary>
	/// ボタン有効フラグ.
	/// </summary>
	private bool	m_isEnable;

	/// <summary>
	/// GarbezaScreenManager.
	/// </summary>
	private GarbezaScreenManager Manager {
		// Looked up through Toolbox on every access; Click checks the result for null before use.
		get { return Toolbox.Get<GarbezaScreenManager>(); }
	}

	/// <summary>
	/// ボタンの状態.
	/// </summary>
	private System.Action State {get; set;}

	/// <summary>
	/// ボタンの状態.
	/// </summary>
	private System.Action OldState {get; set;}

#endregion

#region Param

	/// <summary>
	/// 長押し時間.
	/// </summary>
	private float	m_longTapTime;

#endregion

#region Initialize

	/// <summary>
	/// 生成タイミングで呼ばれます.
	/// </summary>
	protected virtual void Awake() {

		// ルート.
		{
			// All other parts are searched under Root, so without it the sprite, animation, tracer
			// and label stay null and the property setters only store values.
			Transform root	= transform.Find("Root");
			if (root != null) {
				m_root	= root.gameObject;
			}
		}

		// スプライト.
		if (m_root != null) {
			Transform sprite	= m_root.transform.Find("Sprite");
			if (sprite != null) {
				GameObject	sprite_obj	= sprite.gameObject;
				m_sprite	= sprite_obj.GetComponent<UISprite>();

				// アニメーションバイナリ.
				if (m_animationAsset == null) {
					// Falls back to the default animation from Resources when none is set in the
					// inspector; the cast yields null if the loaded asset is not an SsAnimation.
					m_animationAsset	= Resources.Load(DefaultAnimationPath) as SsAnimation;
				}

				// アニメーション.
				m_animation	= sprite_obj.GetComponent<GarbezaSsSpritePlayer>();
				if (m_animation == null) {
					m_animation	= sprite_obj.AddComponent<GarbezaSsSpritePlayer>();	// SSプレイヤーはAwake時.
				}

				// アニメーション初期化.
				m_animation.Initialize();
				// The animation starts hidden.
				m_animation.SetVisible(false);

				// トレーサー.
				m_tracer	= sprite_obj.GetComponent<GarbezaSsSpriteTracer>();
				if (m_tracer == null) {
					m_tracer	= sprite_obj.AddComponent<GarbezaSsSpriteTracer>();
				}
			}

			// テキス.
			Transform label	= m_root.transform.Find("Label");
			if (label != null) {
				m_label	= label.GetComponent<GarbezaUIText>();
			}
		}

		// Apply must come after the children are found so the setters reach the sprite and label;
		// Reset then stops the animation, clears the states and enables the button.
		Apply();
		Reset();
	}

	/// <summary>
	/// 描画直前に呼ばれます.
	/// </summary>
	protected virtual void Start() {

	}

#endregion

#region Update

	/// <summary>
	/// 毎フレーム呼ばれます.
	/// </summary>
	protected virtual void Update() {

		// While the animation plays, the tracer's values are copied onto Root each frame so the
		// whole button follows it.
		if (m_animation.IsPlaying) {
			SetTracerParameter();
		}

		if (State != null) {
			State();
		}
	}

	/// <summary>
	/// 押された.
	/// </summary>
	/// <param name="isPressed">If set to <c>true</c> is pressed.</param>
	protected virtual void OnPress(bool isPressed) {
		if (m_isEnable) {
			if (isPressed) {

				// 押された.
				m_longTapTime	= 0.0f;
				State	= StatePress;

			} else {

				// 離された.
				OldState	= State;
				State	= StateIdle;
			}

			// プレスコールバック.
			if (PressCallback != null) {
				PressCallback(this, isPressed);
			}

		} else {
			// A disabled button drops its tracked state, so a following OnClick finds OldState
			// null and does nothing; PressCallback is not called in this case.
			OldState	= null;
			State		= StateIdle;
		}
	}

	/// <summary>
	/// タップした時.
	/// </summary>
	protected virtual void OnClick() {

		if (!m_isEnable) {
			return;
		}

		// After a 0.35 s hold the state has become StateLongTap, so releasing a long tap does not
		// click.
		if (OldState == StatePress) {
			Click();
			PlayTapSE();
		}
	}

#endregion

#region Interface

	/// <summary>
	/// 再々度タップできるようにする.
	/// </summary>
	public void Reset() {

		m_longTapTime	= 0.0f;

		State		= null;
		OldState	= null;
		// SetEnable(true) without colour change reapplies m_color to the sprite through the Color
		// setter.
		SetEnable(true);
		m_animation.Stop();

		if (m_root != null) {
			// Root returns to an identity transform, undoing any offset the tracer wrote while the
			// animation played.
			m_root.transform.localPosition	= Vector3.zero;
			m_root.transform.localRotation	= Quaternion.identity;
			m_root.transform.localScale		= Vector3.one;
		}

		if (m_sprite != null) {
			m_sprite.color	= Color;
		}

		// The label's text and effect colours are restored from the stored values, undoing a
		// disabled tint.
		if (m_label != null) {
			m_label.TextColor	= FontColor;
			m_label.EffectColor	= FontEffectColor;
		}
	}

	/// <summary>
	/// ボタンを有効化する.
	/// </summary>
	/// <param name="flg">If set to <c>true</c> flg.</param>
	/// <param name="isChangeColor">現在の色から変えるかどうか.</param>
	public void SetEnable(bool flg, bool isChangeColor = false) {

		m_isEnable	= flg;

		// With isChangeColor false only the sprite colour is reapplied, and the label keeps
		// whatever colour it had.
		if (isChangeColor) {
			SetEnableColor(flg);

		} else {
			Color	= m_color;
		}
	}

	/// <summary>
	/// ボタンの有効によって色を変える.
	/// </summary>
	/// <param name="flg">If set to <c>true</c> flg.</param>
	public void SetEnableColor(bool flg) {
		if (m_sprite != null) {
			if (flg) {
				m_sprite.color = m_color;
			} else {
				m_sprite.color = m_disableColor;
			}
		}

		if (m_label != null) {
			if (flg) {
				// The label text returns to the configured font color when enabled.
				m_label.TextColor	= m_fontColor;
			} else {
				// The label text takes the same disabled colour as the sprite, by default dark
				// grey (0.25, 0.25, 0.25).
				m_label.TextColor	= m_disableColor;
			}
		}
	}

	/// <summary>
	/// SEを再生しクリックする.
	/// </summary>
	public void PlaySeClick() {
		// The tap SE is played even when Click does nothing because the button is disabled.
		Click();
		PlayTapSE();
	}

	/// <summary>
	/// クリックする.
	/// </summary>
	public void Click() {

		if (m_isEnable) {

			// Disabling first makes Click one-shot: further Click, OnPress or OnClick calls are
			// ignored until Reset, and ClickCallback already sees the button disabled.
			m_isEnable	= false;

			// クリックコールバック.
			if (ClickCallback != null) {
				ClickCallback(this);
			}

			// 画面クラスにボタンのイベントを教える.
			if (Manager != null) {
				GameObject screen	= Manager.CurrentScreenObject;
				if (screen != null) {
					// The message name is "OnTap" plus this GameObject's name, e.g. a button named
					// "Close" calls OnTapClose on the current screen object; a missing receiver is
					// allowed.
					screen.SendMessage("OnTap" + name, SendMessageOptions.DontRequireReceiver);
				}
			}

			if (m_isEnableAnimation) {

				// アニメあり.
				m_animation.Play(false, () => {

					// アニメ終了.
					SetTracerParameter();

					if (Manager != null) {
						GameObject screen	= Manager.CurrentScreenObject;
						if (screen != null) {
							screen.SendMessage("OnFinish" + name, SendMessageOptions.DontRequireReceiver);
						}
					}

					if (m_actionType == ActionType.Always) {
						Reset();
					}

					if (FinishCallback != null) {
						FinishCallback(this);
					}
				});

			} else {

				// アニメなし.
				if (m_actionType == ActionType.Always) {
					Reset();
				}

				if (FinishCallback != null) {
					FinishCallback(this);
				}
			}
		}
	}

	/// <summary>
	/// パラメータを適応する.
	/// </summary>
	public void Apply() {

		// Each serialized field is assigned through its own property so the setters push the value
		// into the sprite and label that Awake found.
		Action				= m_actionType;
		Color				= m_color;
		DisableColor		= m_disableColor;
		SpriteType			= m_spriteType;
		Width				= m_width;
		Height				= m_height;
		Atlas				= m_atlas;
		SpriteName			= m_spriteName;
		AnimationAsset		= m_animationAsset;
		IsEnableAnimation	= m_isEnableAnimation;

		SystemID			= m_systemId;
		Font				= m_font;
		FontColor			= m_fontColor;
		FontSize			= m_fontSize;
		LabelPosition		= m_labelPosition;
		LabelRotation		= m_labelRotation;
		LabelDimensions		= m_labelDimensions;
		FontOverflow		= m_fontOverflow;
		FontEffectType		= m_fontEffectType;
		FontEffectColor		= m_fontEffectColor;
		FontEffectDistance	= m_fontEffectDistance;
		// Last, the label object is shown or hidden.
		IsEnableLabel		= m_isEnableLabel;
	}

	/// <summary>
	/// ピクセルパーフェクトインスペクタ処理を行います.
	/// インスペクタでやると子要素に影響が出ないので選択にしました.
	/// </summary>
	public void MakePixelPerfect() {

		// Needs a sprite with an atlas and a sprite name; otherwise nothing changes.
		if (m_sprite == null) {
			return;
		}

		if (m_sprite.atlas == null) {
			return;
		}

		if (string.IsNullOrEmpty(m_sprite.spriteName)) {
			return;
		}

		UIBasicSprite.Type	t	= m_sprite.type;
		// The pixel-perfect pass runs with the type set to Simple, and the original type is
		// restored afterwards.
		m_sprite.type	= UIBasicSprite.Type.Simple;
		m_sprite.MakePixelPerfect();
		m_sprite.type	= t;

		// Label area, collider and stored size then all match the new sprite size, e.g. a 120 x 48
		// sprite gives a 120 x 48 x 1 collider.
		LabelDimensions	= new Vector2(m_sprite.width, m_sprite.height);

		// RequireComponent makes sure a BoxCollider exists on this object.
		BoxCollider	col	= GetComponent<Collider>() as BoxCollider;
		col.size	= new Vector3(m_sprite.width, m_sprite.height, 1.0f);

		Width	= m_sprite.width;
		Height	= m_sprite.height;
	}

#endregion

#region PrivateMethod

	/// <summary>
	/// トレーサーのパラメーターを反映する.
	/// </summary>
	private void SetTracerParameter() {

		// With animation turned off, Root is not driven by the tracer.
		if (!m_isEnableAnimation) {
			return;
		}

		if (m_root != null) {
			m_root.transform.localPosition	= m_tracer.Position;
			m_root.transform.localRotation	= m_tracer.RotationQuaternion;
			m_root.transform.localScale		= m_tracer.Scale;

			if (m_sprite != null) {
				// One alpha is applied to the sprite, the label text and the label effect so the
				// button fades as a whole.
				m_sprite.alpha	= m_tracer.Alpha;
			}

			if (m_label != null) {
				m_label.TextAlpha	= m_tracer.Alpha;
				m_label.EffectAlpha	= m_tracer.Alpha;
			}
		}
	}

	/// <summary>
	/// タップSEを再生
	/// </summary>
	private void PlayTapSE() {
		if (CanPlaySE(TapSE)) {
			PlaySeDelegate(TapSE);
		}
	}

	/// <summary>
	/// 長押しSEを再生
	/// </summary>
	private void PlayLongTapSE() {
		if (CanPlaySE(LongTapSE)) {
			PlaySeDelegate(LongTapSE);
		}
	}

	/// <summary>
	/// ボタンのSEが再生できるかどうかを返す。
	/// </summary>
	/// <returns>再生できるかどうか。</returns>
	private bool CanPlaySE(string se) {
		// An SE plays only when sounds are on, the name is non-empty and the shared PlaySeDelegate
		// is set.
		if (!IsEnableSE) {
			return false;
		}
		if (string.IsNullOrEmpty(se)) {
			return false;
		}
		if (PlaySeDelegate == null) {
			return false;
		}

		return true;
	}

	/// <summary>
	/// 通常時
	/// </summary>
	private void StateIdle() {
	}

	/// <summary>
	/// 押されているとき.
	/// </summary>
	private void StatePress() {
		m_longTapTime	+= Time.deltaTime;

		// At 60 fps the 0.35 s limit is reached after about 21 frames.
		if (m_longTapTime >= 0.35f) {
			if (LongTapCallback != null) {
				LongTapCallback(this);
			}
			// Moving to StateLongTap makes the callback and SE fire once per press and makes
			// OnClick skip the click on release.
			State	= StateLongTap;
			PlayLongTapSE();
		}
	}

	/// <summary>
	/// 長押し.
	/// </summary>
	private void StateLongTap() {}

#endregion
}
