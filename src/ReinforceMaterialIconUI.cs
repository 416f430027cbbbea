/*
 * Animates one reinforcement material icon flying to a target position. Create puts the component
 * on a new child object, and Initialize places a costume or weapon icon under it. PlayAnim waits
 * out an optional delay and then plays a flash. When the flash ends, the icon is hidden and a
 * Hermite-curve move to the end position starts together with a move effect, shrinking near the
 * end. The caller's callback fires partway through the move, and Skip cuts the sequence short,
 * which is why the effect players are kept in fields.
 */
using UnityEngine;

public class ReinforceMaterialIconUI : MonoBehaviour
{
	const string FlashSsaFilePath = "2D/SSAnim/AnimData/strg_12_anime_ssa";
	const string FlashAttachSsaFilePath = "2D/SSAnim/AnimData/strg_14_anime_ssa";
	const string MoveEffectSsaFilePath = "2D/SSAnim/AnimData/strg_13_anime_ssa";

	/// <summary>
	/// Timeline of the move in seconds: the shrink starts at 0.2, the caller's callback runs at
	/// 0.25 and the move ends at 0.3, so the shrink tween lasts 0.3 - 0.2 = 0.1 s.
	/// </summary>
	const float AnimPlaySec = 0.3f;
	const float BeginReductionSec = 0.2f;
	const float CallbackSec = 0.25f;
	static readonly Vector3 ReductionScale = new Vector3(0.25f, 0.25f);

	/// <summary>
	/// Non-null only while PlayAnim is waiting out its delay; it is cleared once the sequence
	/// starts or Skip runs.
	/// </summary>
	System.Action m_playDelayAction = null;
	float m_playDelay = 0.0f;

	GameObject m_goIcon                       = null;
	GarbezaSsSpritePlayer m_flashEffectPlayer    = null;
	GarbezaSsSpritePlayer m_flashAttachPlayer    = null;
	GarbezaSsSpritePlayer m_moveEfeectPlayer     = null;
	HermiteAnimationController m_hermiteController = null;

	System.Action m_callback = null;

	/// <summary>
	/// True from PlayAnim until the move ends or Skip runs; Skip does nothing while this is false.
	/// </summary>
	bool m_isPlay = false;
	Vector3 m_endPos = Vector3.zero;

	void Update()
	{
		if( m_playDelayAction != null )
		{
			// The delay is reduced before the check runs, so with delayTime 0.5 and 0.2 s frames
			// the delay goes 0.3, 0.1, -0.1 and the sequence starts on the third Update.
			m_playDelay -= Time.deltaTime;
			m_playDelayAction();
		}
	}

	void OnDestroy()
	{
		// The attach flash is parented to this object's parent rather than to this object, so it
		// would not go away with this object unless destroyed here.
		if( m_flashEffectPlayer != null )
		{
			GameObject.Destroy( m_flashEffectPlayer.gameObject );
			m_flashEffectPlayer = null;
		}
		if( m_flashAttachPlayer != null )
		{
			GameObject.Destroy( m_flashAttachPlayer.gameObject );
			m_flashAttachPlayer = null;
		}
		if( m_moveEfeectPlayer != null )
		{
			GameObject.Destroy( m_moveEfeectPlayer.gameObject );
			m_moveEfeectPlayer = null;
		}
	}


	/// <summary>
	/// 生成
	/// </summary>
	public static ReinforceMaterialIconUI Create( GameObject parent, string objName = "ReinforceMaterialIcon" )
	{
		ReinforceMaterialIconUI retScript = null;

		GameObject obj = GarbezaUIUtility.CreateGameObject( objName, parent );
		retScript = Utility.SetComponent<ReinforceMaterialIconUI>( obj );

		return retScript;
	}


	/// <summary>
	/// アイコン生成
	/// </summary>
	public void Initialize( ItemData item )
	{
		switch( item.Type )
		{
		// Only costumes and weapons produce an icon; any other type logs an error and leaves
		// m_goIcon null, which the flash callback and Skip both check for.
		default:
			Console.LogError( string.Format( "Illegal type" ) );
			return;
		case ItemType.Costume:
			{
				CostumeIconUI script = CostumeIconUI.CreateUI( this.gameObject, BaseIconUI.ICON_TYPE.M );
				script.transform.localPosition = new Vector3( 0f, 0f, -1f );
				script.SetCostumeData( item.Costume );
				m_goIcon = script.gameObject;
			}
			break;
		case ItemType.Weapon:
			{
				WeaponIconUI script = WeaponIconUI.CreateUI( this.gameObject, BaseIconUI.ICON_TYPE.M );
				script.transform.localPosition = new Vector3( 0f, 0f, -1f );
				script.SetWeaponData( item.Weapon, item.Unit );
				m_goIcon = script.gameObject;
			}
			break;
		}
	}

	/// <summary>
	/// アニメーション再生
	/// </summary>
	public void PlayAnim( Vector3 endPos, Vector3 startVec, Vector3 endVec, float delayTime, System.Action callback )
	{
		m_isPlay = true;

		// 終了位置
		m_endPos = endPos;

		// コールバック
		m_callback = () =>
		{
			if( callback != null ) callback();
			m_callback = null;
		};

		m_playDelay = delayTime;
		// Runs once right away and then on every Update; it returns until the delay has run out,
		// then starts the flash and clears itself so the sequence starts only once.
		m_playDelayAction = () => 
		{
			if( 0.0f < m_playDelay ) return;

			PlayFlashEffect( () => 
			{
				// エルミート曲線再生
				m_hermiteController = Utility.SetComponent<HermiteAnimationController>( this.gameObject );
				// The curve starts from wherever the icon sits when the flash ends, because
				// localPosition is read at that moment.
				Vector3 basePos = this.transform.localPosition;
				m_hermiteController.Play( basePos, startVec, endPos, endVec, AnimPlaySec );
				m_hermiteController.AddCallback( BeginReductionSec, () =>
				{
					// 小さくして消したいのでスケール変更
					TweenScale script = Utility.SetComponent<TweenScale>( this.gameObject );
					script.duration = AnimPlaySec - BeginReductionSec;
					script.from = Vector3.one;
					script.to = ReductionScale;
					script.enabled = true;
					script.PlayForward();
				});
				m_hermiteController.AddCallback( CallbackSec, () =>
				{
					if( m_callback != null ) m_callback();
				});
				m_hermiteController.AddCallback( AnimPlaySec, () =>
				{
					// Snaps to the exact end position after the curve, then stops the move effect
					// that PlayMoveEffect started.
					m_isPlay = false;
					// 終了位置
					this.transform.localPosition = m_endPos;
					m_moveEfeectPlayer.Stop();
				});

				// 移動エフェクト
				PlayMoveEffect();
			});
			
			m_playDelayAction = null;
		};
		m_playDelayAction();
	}

	/// <summary>
	/// スキップ
	/// </summary>
	public void Skip()
	{
		if( m_isPlay )
		{
			// アニメーション終了

			m_playDelayAction = null;

			if( m_goIcon != null ) m_goIcon.SetActive( false );
			if( m_flashEffectPlayer != null ) m_flashEffectPlayer.Stop();
			if( m_flashAttachPlayer != null ) m_flashAttachPlayer.Stop();
			if( m_moveEfeectPlayer  != null ) m_moveEfeectPlayer.Stop();
			// When no curve exists yet (still delayed or flashing), the icon is snapped to the end
			// and the callback is fired here; once the curve has started, only its Stop is called
			// and this method neither moves the icon nor fires the callback.
			if( m_hermiteController != null ) m_hermiteController.Stop();
			else
			{
				this.transform.localPosition = m_endPos;
				if( m_callback != null ) m_callback();
			}

			m_isPlay = false;
		}
	}


	/// <summary>
	/// エフェクト再生
	/// </summary>
	private void PlayFlashEffect( System.Action finishCallback )
	{

		// 発光
		m_flashEffectPlayer = GarbezaSsSpritePlayer.Create( FlashSsaFilePath, this.gameObject );
		// Render queue 100 for the flash and move effects, 95 for the attach effect.
		m_flashEffectPlayer.UIParts.IsSpecialRenderQueue = true;
		m_flashEffectPlayer.UIParts.SpecialRenderQueue = 100;
		// Plays once without looping; its end hides the icon and hands over to the move stage that
		// PlayAnim passed in.
		m_flashEffectPlayer.Play(false, () => 
		{
			// 非表示にする
			if( m_goIcon != null ) m_goIcon.SetActive( false );
			m_flashEffectPlayer.Stop();

			if( finishCallback != null ) finishCallback();
		});

		// 発光付属
		if( this.transform.parent != null )
		{
			// Created under the parent at this object's position, so it stays where the flash
			// happened while the icon moves away.
			m_flashAttachPlayer = GarbezaSsSpritePlayer.Create( FlashAttachSsaFilePath, this.transform.parent.gameObject );
			m_flashAttachPlayer.transform.localPosition = this.transform.localPosition;
			m_flashAttachPlayer.UIParts.IsSpecialRenderQueue = true;
			m_flashAttachPlayer.UIParts.SpecialRenderQueue = 95;
			m_flashAttachPlayer.Play(false, () => 
			{
				m_flashAttachPlayer.Stop();
			});
		}

		// 移動エフェクト
		m_moveEfeectPlayer = GarbezaSsSpritePlayer.Create( MoveEffectSsaFilePath, this.gameObject );
		m_moveEfeectPlayer.UIParts.IsSpecialRenderQueue = true;
		m_moveEfeectPlayer.UIParts.SpecialRenderQueue = 100;
		m_moveEfeectPlayer.Stop();

		PlaySe( "Play_se_0101" );
	}

	/// <summary>
	/// エフェクト再生_移動
	/// </summary>
	private void PlayMoveEffect()
	{
		m_moveEfeectPlayer.Play(false, () => 
		{
			m_moveEfeectPlayer.Stop();
		});
	}

	/// <summary>
	/// 効果音再生
	/// </summary>
	protected void PlaySe( string seId )
	{
		Toolbox.Get<SoundManager>().PlaySe( seId );
	}
}
