using UnityEngine;
using System;

/// <summary>
/// ストーリーイベントシーンで使用するキャラを管理するクラス.
/// </summary>
public class StoryEventChara : MonoBehaviour
{
	private StoryEventCharaAnim m_charaAnim;
	
	private UITexture m_tex;
	
	/// <summary>
	/// 現在の再生時間.
	/// </summary>
	private float m_currentTime = 0.0f;
	
	/// <summary>
	/// 再生用ターゲット時間.
	/// </summary>
	private float m_targetTime = 0.0f;
	
	/// <summary>
	/// α値変更処理の開始値.
	/// </summary>
	private float m_startAlpha = 0.0f;
	
	/// <summary>
	/// α値変更処理のターゲット値.
	/// </summary>
	private float m_targetAlpha = 0.0f;
	
	/// <summary>
	/// 完了時のコールバック.
	/// </summary>
	private System.Action m_finishCallback;
	
	/// <summary>
	/// 二次曲線を使用して補間する際のパラメータ.
	/// </summary>
	private const float CurveParam = 3f;
	
	/// <summary>
	/// 使用するキャラセット.
	/// </summary>
	private string m_charaId = string.Empty;
	
	/// <summary>
	/// Gets or sets the create callback.
	/// </summary>
	/// <value>The create callback.</value>
	public System.Action CreateCallback
	{
		private get;
		set;
	}
	
	/// <summary>
	/// Gets or sets the story event.
	/// </summary>
	/// <value>The story event.</value>
	public StoryEventUI StoryEvent
	{
		get;
		set;
	}
	
	/// <summary>
	/// 左右反転するか.
	/// </summary>
	public bool Flip
	{
		get;
		set;
	}
	
	#region mono
	/// <summary>
	/// 開始処理.
	/// </summary>
	void Start ()
	{
		// UITexture を設定
		m_tex = this.gameObject.AddComponent<UITexture>();

		// Starts null so a missing bundle leaves the texture empty instead of stopping setup.
		UnityEngine.Texture2D bg_texture = null;
		
		AssetBundle bundle = StoryEvent.GetStoryEventBundle( m_charaId );
		
		if (bundle != null)
		{
			bg_texture = bundle.LoadAsset(m_charaId) as UnityEngine.Texture2D;
		}
		
		m_tex.mainTexture = bg_texture;
		// The size is fixed at 512 by 512 whatever the loaded texture measures.
		m_tex.SetDimensions(512, 512);
		m_tex.depth = 3;
		// Starts at the target alpha, which Create sets to 1, so a fade-in still begins from full
		// alpha for one frame until Update applies the curve from 0.
		m_tex.color = new Color(1f, 1f, 1f, m_targetAlpha);
		
		// Applied here rather than in Create because m_tex only exists once Start has run.
		SetFlip(this.Flip);
		
		if ( m_targetTime <= 0.0f && CreateCallback != null )
		{
			CreateCallback();
			CreateCallback = null;
		}
	}
	
	/// <summary>
	/// 更新.
	/// </summary>
	void Update()
	{
		// A target time of zero means no fade is running; it doubles as the idle flag.
		if ( m_targetTime > 0.0f )
		{
			m_currentTime += StoryEvent.DT;

			if ( m_currentTime >= m_targetTime )
			{
				// Clamped so the curve input m_currentTime / m_targetTime never goes past 1.
				m_currentTime = m_targetTime;
			}

			// CurrentTime の数値を元に α値を 変化
			UpdateAlpha();
			
			if ( m_currentTime >= m_targetTime )
			{
				// Reset before the callbacks run, so a callback that starts a new fade is not
				// cleared by this pass.
				m_targetTime = 0;
				
				// 処理が完了した
				if ( m_finishCallback != null )
				{
					System.Action finishCallback = m_finishCallback;
					m_finishCallback = null;
					finishCallback();
				}
				
				// CreateCallback runs only once, at the end of the first fade to finish, or in
				// Start when no fade is set up; after that it is null.
				if( CreateCallback != null )
				{
					CreateCallback();
					CreateCallback = null;
				}
			}
		}
	}
	#endregion
	
	/// <summary>
	/// Creates a character under the specified parent.
	/// </summary>
	/// <param name="chara">Character id.</param>
	/// <param name="parent">Parent object.</param>
	public static StoryEventChara Create( string chara, GameObject parent, bool fade, float fadeTime, Vector3 pos, bool flip, Action callback )
	{
		GameObject child = GarbezaUIUtility.AddChild( parent );
		child.name = chara;
		
		var newChara = child.AddComponent<StoryEventChara>();
		
		newChara.transform.localPosition = pos;
		newChara.m_charaId = chara;
		newChara.CreateCallback = callback;
		newChara.m_charaAnim = child.AddComponent<StoryEventCharaAnim>();
		newChara.m_charaAnim.StoryChara = newChara;
		newChara.Flip = flip;
		
		if ( fade )
		{
			newChara.m_currentTime = 0.0f;
			newChara.m_targetTime = fadeTime;
			newChara.m_startAlpha = 0.0f;
			newChara.m_targetAlpha = 1f;
		}
		else
		{
			newChara.m_currentTime = 0;
			newChara.m_targetTime = 0;
			newChara.m_startAlpha = 1f;
			newChara.m_targetAlpha = 1f;
		}
		
		return newChara;
	}
	
	/// <summary>
	/// 色を設定する.
	/// </summary>
	public void SetColor( Color col )
	{
		m_tex.color = col;
	}

	/// <summary>
	/// Sets the alpha.
	/// </summary>
	/// <param name="alpha">Alpha.</param>
	public void SetAlpha( float alpha )
	{
		m_tex.color = new Color(1, 1, 1, alpha);
		
		// Stops any running fade and drops its finish callback without calling it.
		m_targetTime = 0;
		m_startAlpha = alpha;
		m_targetAlpha = alpha;
		m_finishCallback = null;
	}

	/// <summary>
	/// Plaies the alpha.
	/// </summary>
	/// <param name="alpha">Alpha.</param>
	public void PlayAlpha( float alpha, float time, System.Action finishCallback )
	{
		m_currentTime = 0;
		m_targetTime = time;
		
		// The fade starts from the alpha on screen, so a fade that is cut off carries on smoothly.
		// A time of 0 leaves Update idle and the callback is never called.
		m_startAlpha = m_tex.color.a;
		
		m_targetAlpha = alpha;
		m_finishCallback = finishCallback;
	}
	
	/// <summary>
	/// 左右反転するか.
	/// </summary>
	/// <param name="flip">If set to <c>true</c> flip.</param>
	public void SetFlip( bool flip )
	{
		Flip = flip;
		m_tex.flip = Flip ? UIBasicSprite.Flip.Horizontally : UIBasicSprite.Flip.Nothing;
	}
	
	/// <summary>
	/// Plaies the position.
	/// </summary>
	/// <param name="targetPos">Target position.</param>
	/// <param name="time">Time.</param>
	/// <param name="finishCallback">Finish callback.</param>
	public void PlayPos( int targetPos, float time, System.Action finishCallback )
	{
		m_charaAnim.PlayPos( targetPos, time, finishCallback );
	}
	
	/// <summary>
	/// Plaies the shake.
	/// </summary>
	/// <param name="finishCallback">Finish callback.</param>
	public void PlayShake( System.Action finishCallback )
	{
		m_charaAnim.BeginShakeEffect( finishCallback );	
	}
	
	void UpdateAlpha()
	{
		// Equal start and end alpha means nothing changes, and this also avoids work when no fade
		// is set up.
		if ( Utility.IsFloatEqual(m_startAlpha, m_targetAlpha, 0.0001f) )
		{
			return;
		}
		
		// Eases from start to target alpha as the time ratio goes from 0 to 1, using curve
		// parameter 3.
		float alpha = Utility.QuadraticCurveInv( m_startAlpha, m_targetAlpha, m_currentTime / m_targetTime, CurveParam );
		
		m_tex.color = new Color(1, 1, 1, alpha);
	}
}
