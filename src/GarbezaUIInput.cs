/*
 * Wraps an NGUI UIInput and a GarbezaUIText label on the same object, keeping every setting in
 * serialized fields and pushing them into those two components. Each property setter stores the
 * value first and then forwards it to whichever of m_input and m_label already exists, so values
 * assigned before Awake are only stored until Start calls Apply. Awake clears child objects and
 * finds or adds both components, and Start hooks the input's submit and change events before
 * applying settings. Typed text comes back through InputUpdate and InputSubmit, which run it
 * through FontChecker.Check, write it back through String and then notify the callbacks.
 */
using System;
using UnityEngine;

/// <summary>
/// UIのインプットクラス
/// </summary>
[RequireComponent(typeof(BoxCollider))]
[RequireComponent(typeof(UIInput))]
[RequireComponent(typeof(GarbezaUIText))]
public class GarbezaUIInput : MonoBehaviour
{
	/// <summary>
	/// インプットで使用するUIInputコンポーネント
	/// </summary>
	public UIInput Input { get { return m_input; } }
	
	/// <summary>
	/// 自身のテキストとして使用するUILabelコンポーネントの参照
	/// </summary>
	public GarbezaUIText Label { get { return m_label; } }
	
	/// <summary>
	/// アップデートコールバック変数
	/// </summary>
	public Action<string> UpdateCallback { get; set; }
	
	/// <summary>
	/// サブミットコールバック変数
	/// </summary>
	public Action<string> SubmitCallback { get; set; }
	
	/// <summary>
	/// インプットタイプのプロパティ（実時間反映）
	/// </summary>
	public UIInput.InputType InputType
	{
		get { return m_inputType; }
		set
		{
			m_inputType = value;
			if ( m_input != null ) 
			{
				m_input.inputType = value;
			}
		}
	}
	
	/// <summary>
	/// キーボードタイプのプロパティ（実時間反映）
	/// </summary>
	public UIInput.KeyboardType KeyboardType
	{
		get { return m_keyboardType; }
		set
		{
			m_keyboardType = value;
			if ( m_input != null ) 
			{
				m_input.keyboardType = value;
			}
		}
	}
	
	/// <summary>
	/// 入力タイプのプロパティ（実時間反映）
	/// </summary>
	public UIInput.Validation Validation
	{
		get { return m_validation; }
		set
		{
			m_validation = value;
			if ( m_input != null ) 
			{
				m_input.validation = value;
			}
		}
	}
	
	/// <summary>
	/// 入力された文字列のプロパティ（実時間反映）
	/// </summary>
	public string String
	{
		get { return m_string; }
		set
		{
			// The field is set before the components, so the getter returns the new text even when
			// neither component exists yet.
			m_string = value;
			if ( m_input != null ) 
			{
				m_input.value = value;
			}
			if ( m_label != null ) 
			{
				// The label is updated here as well as the input, so both show the same string.
				m_label.Text = value;
			}
		}
	}
	
	/// <summary>
	/// 許可文字数のプロパティ（実時間反映）
	/// </summary>
	public int CharacterLimit
	{
		get { return m_characterLimit; }
		set
		{
			m_characterLimit = value;
			if ( m_input != null ) 
			{
				m_input.characterLimit = value;
			}
		}
	}
	
	public Color TextColor
	{
		get { return m_activeTextColor; }
		set
		{
			// One color drives both the input's active text color and the label's text color.
			m_activeTextColor = value;
			if ( m_input != null ) 
			{
				m_input.activeTextColor = value;
			}
			if ( m_label != null ) 
			{
				m_label.TextColor = value;
			}
		}
	}
	public Color CaretColor
	{
		get { return m_caretColor; }
		set
		{
			m_caretColor = value;
			if ( m_input != null ) 
			{
				m_input.caretColor = value;
			}
		}
	}
	/// <summary>
	/// This property has no getter, and it maps to the input's selectionColor.
	/// </summary>
	public Color HighlightColor
	{
		set
		{
			m_highlightColor = value;
			if ( m_input != null ) 
			{
				m_input.selectionColor = value;
			}
		}
	}
	
	public Vector2 Dimentions
	{
		get { return m_dimensions; }
		set
		{
			m_dimensions = value;
			if ( m_label != null ) 
			{
				m_label.Dimentions = value;
			}
		}
	}
	public Font Font
	{
		get { return m_font; }
		set
		{
			m_font = value;
			if ( m_label != null ) 
			{
				m_label.TruetypeFont = value;
			}
		}
	}
	
	public int FontSize
	{
		get { return m_fontSize; }
		set
		{
			m_fontSize = value;
			if ( m_label != null ) 
			{
				m_label.Size = value;
			}
		}
	}
	/// <summary>
	/// This property has no access modifier, so it is private and is set only from Apply within
	/// this class.
	/// </summary>
	FontStyle FontStyle
	{
		get { return m_fontStyle; }
		set
		{
			m_fontStyle = value;
			if ( m_label != null ) 
			{
				m_label.FontStyle = value;
			}
		}
	}
	public NGUIText.Alignment FontAlignment
	{
		get { return m_fontAlignment; }
		set
		{
			m_fontAlignment = value;
			if ( m_label != null ) 
			{
				m_label.Alignment = value;
			}
		}
	}
	public UILabel.Overflow FontOverflow
	{
		get { return m_fontOverflow; }
		set
		{
			m_fontOverflow = value;
			if ( m_label != null ) 
			{
				m_label.Overflow = value;
			}
		}
	}
	public UILabel.Effect FontEffectType
	{
		set
		{
			m_fontEffectType = value;
			if ( m_label != null ) 
			{
				m_label.EffectType = value;
			}
		}
	}
	public Color FontEffectColor
	{
		get { return m_fontEffectColor; }
		set
		{
			m_fontEffectColor = value;
			if ( m_label != null ) 
			{
				m_label.EffectColor = value;
			}
		}
	}
	public Vector2 FontEffectDistance
	{
		get { return m_fontEffectDistance; }
		set
		{
			m_fontEffectDistance = value;
			if ( m_label != null ) 
			{
				m_label.EffectDistance = value;
			}
		}
	}
	
	/// <summary>
	/// 入力される文字列
	/// </summary>
	[SerializeField] string m_string = string.Empty;
	
	/// <summary>
	/// 入力の許可文字数
	/// </summary>
	[SerializeField] int m_characterLimit = 0;
	
	/// <summary>
	/// 入力タイプ
	/// </summary>
	[SerializeField] UIInput.InputType m_inputType = UIInput.InputType.Standard;
	
	/// <summary>
	/// キーボードタイプ
	/// </summary>
	[SerializeField] UIInput.KeyboardType m_keyboardType = UIInput.KeyboardType.Default;
	
	/// <summary>
	/// 入力値チェックタイプ
	/// </summary>
	[SerializeField] UIInput.Validation m_validation = UIInput.Validation.None;
	
	/// <summary>
	/// アクティブ入力時のテキスト色
	/// </summary>
	[SerializeField] Color m_activeTextColor = Color.white;
	
	/// <summary>
	/// キャレットの色
	/// </summary>
	[SerializeField] Color m_caretColor = Color.white;
	
	/// <summary>
	/// 選択時の色
	/// </summary>
	[SerializeField] Color m_highlightColor = new Color32( 255, 223, 141, 128 );
	
	/// <summary>
	/// フォントサイズ
	/// </summary>
	[SerializeField] int m_fontSize = 26;
	
	/// <summary>
	/// レイアウトの幅
	/// </summary>
	[SerializeField] Vector2 m_dimensions = new Vector2( 100, 100 );
	
	/// <summary>
	/// フォント
	/// </summary>
	[SerializeField] Font m_font = null;
	
	/// <summary>
	/// フォントスタイル
	/// </summary>
	[SerializeField] FontStyle m_fontStyle = FontStyle.Normal;
	
	/// <summary>
	/// フォントアライメント
	/// </summary>
	[SerializeField] NGUIText.Alignment m_fontAlignment = NGUIText.Alignment.Center;
	
	/// <summary>
	/// オーバーフロー挙動
	/// </summary>
	[SerializeField] UILabel.Overflow m_fontOverflow = UILabel.Overflow.ClampContent;
	
	/// <summary>
	/// フォントエフェクトの種類
	/// </summary>
	[SerializeField] UILabel.Effect m_fontEffectType = UILabel.Effect.None;
	
	/// <summary>
	/// フォントエフェクトの色
	/// </summary>
	[SerializeField] Color m_fontEffectColor = Color.black;
	
	/// <summary>
	/// フォントエフェクトの描画位置
	/// </summary>
	[SerializeField] Vector2 m_fontEffectDistance = Vector2.zero;
	
	/// <summary>
	/// UIInputコンポーネントの参照
	/// </summary>
	UIInput m_input = null;
	
	/// <summary>
	/// テキストを表示するPaonUITextコンポーネントの参照
	/// </summary>
	GarbezaUIText m_label = null;
	

    /// <summary>
    /// Unity::Awake
    /// </summary>
	void Awake()
	{
		// 子オブジェクトを全て削除
		for ( int i = 0; i < transform.childCount; i++ ) 
		{
            // Destroy takes effect at the end of the frame, so childCount does not shrink during
            // the loop and i reaches every child.
            Destroy( transform.GetChild( i ).gameObject );
		}
		
		// テキストの表示コンポーネントを取得
        // 無ければ自身に追加する
		m_label = GetComponent<GarbezaUIText>();
		// This is a fallback in case the component is missing; RequireComponent normally adds it
		// along with this script.
		if ( m_label == null ) 
		{
            m_label = gameObject.AddComponent<GarbezaUIText>();
		}
		
		// UIInputコンポーネントを取得
        // 無ければ自身に追加する
		m_input = GetComponent<UIInput>();
		if ( m_input == null )
		{
			// Both references are assigned here, so the property setters reach the components from
			// this point on.
			m_input = gameObject.AddComponent<UIInput>();
		}
	}

    /// <summary>
    /// Unity::Start
    /// </summary>
	void Start()
	{
		// UIInput SubmitCallback
		// 入力完了時のコールバック登録
		m_input.onSubmit.Clear();
		// The list is cleared first so that InputSubmit is the only submit handler, replacing any
		// that were set in the inspector.
		m_input.onSubmit.Add( new EventDelegate( InputSubmit ) );
		
		// UIInput UpdateCallback
		// テキスト変更時のコールバック登録
		m_input.onChange.Clear();
		// Clearing the list first leaves InputUpdate as the only change handler.
		m_input.onChange.Add( new EventDelegate( InputUpdate ) );
		
		// UIInputにテキスト登録
		m_input.defaultText = m_string;
		// The input renders through the GarbezaUIText's UILabel, so m_label must already be set by
		// Awake.
		m_input.label = m_label.Label;
		
		// パラメータ設定
		Apply();
	}

    /// <summary>
    /// Unity::Update
    /// </summary>
	void Update()
	{
	}
	
	/// <summary>
	/// 個々のプロパティを反映
	/// </summary>
	public void Apply()
	{
		// Apply assigns each property its own stored field, so each setter runs once and pushes
		// the serialized value into the components. Call it again after changing fields directly.
		InputType       = m_inputType;
		KeyboardType    = m_keyboardType;
		Validation      = m_validation;
		String          = m_string;
		CharacterLimit  = m_characterLimit;
		TextColor       = m_activeTextColor;
		CaretColor      = m_caretColor;
		HighlightColor  = m_highlightColor;
		Font            = m_font;
		FontSize        = m_fontSize;
		FontStyle       = m_fontStyle;
		FontAlignment   = m_fontAlignment;
		FontOverflow    = m_fontOverflow;
		FontEffectType  = m_fontEffectType;
		FontEffectColor = m_fontEffectColor;
		FontEffectDistance = m_fontEffectDistance;
		Dimentions      = m_dimensions;
	}
	
	void InputSubmit()
	{
		// This logs a warning on every submit.
		Console.LogWarning( "InputSubmit", true );
		// 文字チェック
        this.String = FontChecker.Check( m_input.value );
		// The callback gets the checked string held in m_string, not the raw input value.
		if ( SubmitCallback != null )
		{
			SubmitCallback( String );
		}
	}
	
	/// <summary>
	/// Runs on each input change. When the input already holds m_string, the method returns without
	/// checking or notifying, so an unchanged value never fires UpdateCallback.
	/// </summary>
	void InputUpdate()
	{
        // 変更無ければ抜ける
        if( this.m_input.value == this.m_string )
            return;

		// 文字チェック
		this.String = FontChecker.Check( m_input.value );

        // コールバック通知
        if ( UpdateCallback != null )
		{
			// The callback gets the string after FontChecker.Check has processed it.
			UpdateCallback( String );
		}
	}
}
