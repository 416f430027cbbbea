/*
 * Plays home-screen idle animations for one character, alternating a looping idle1 with an idle2
 * that returns to idle1 once it stops playing. Two playback paths exist: with the programmer debug
 * flag set it uses Unity's Animation component with clip names built from gender and position,
 * otherwise animationPlayer with enum clips. Set must run before the first animation is chosen.
 */
using UnityEngine;

public class HomeCharacterController : BaseController
{
	private string modelId;
	private AnimState state;
	private Animation myAnimation;
	private int positionNo;
	private IdleAnimType m_idleType;
	private GenderType m_genderType;

	/// <summary>
	/// Unset or unknown idle types fall back to ExIdle, as in idle2.
	/// </summary>
	private AnimationType idle1
	{
		get
		{
			switch(m_idleType)
			{
				case IdleAnimType.Pos1:
					return AnimationType.HomeIdle1_1;
				case IdleAnimType.Pos2:
					return AnimationType.HomeIdle1_2;
				case IdleAnimType.Pos3:
					return AnimationType.HomeIdle1_3;
			}
			return AnimationType.ExIdle;
		}
	}

	private AnimationType idle2
	{
		get
		{
			switch(m_idleType)
			{
				case IdleAnimType.Pos1:
					return AnimationType.HomeIdle2_1;
				case IdleAnimType.Pos2:
					return AnimationType.HomeIdle2_2;
				case IdleAnimType.Pos3:
					return AnimationType.HomeIdle2_3;
			}
			return AnimationType.ExIdle;
		}
	}

	// ステート
	enum AnimState
	{
		None,
		PlayingIdle,
		PlayingIdle2,
	}

	// Use this for initialization
	void Start () 
	{
		state = AnimState.PlayingIdle;

		//デバッグプレイヤーだけが見るFlagが立っている
		//リソースのパッチをあてていない場合はこちらを参照
		if( Toolbox.Get<DebugManager>().Programer["debug_programmer"].Flag == true
			&& StaticGameVarbs.CharacterList.Count == 6 )
		{
			// Start also needs exactly 6 entries in the character list for this path; later calls
			// check only the debug flag.
			myAnimation = GetComponent<Animation>();
			myAnimation.Play( GetIdleAnim1() );
		}
		else
		{
			animationPlayer.Play(idle1);
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		// 見送っているがwaitを使わない
		if( IsExitIdle2() )
		{
			// PlayIdle2Anim is the public entry; this poll switches back to idle1 once idle2 is no
			// longer playing.
			PlayIdle1Anim();
		}
	}

	// Idle2を再生中かです
	public bool IsPlayingIdle2()
	{
		return ( state == AnimState.PlayingIdle2);
	}

	// Idle2が終わっているか
	private bool IsExitIdle2()
	{
		if( state != AnimState.PlayingIdle2 )
		{	
			return false;
		}

		if( Toolbox.Get<DebugManager>().Programer["debug_programmer"].Flag == true )
		{
			return ( false == myAnimation.IsPlaying( GetIdleAnim2() ) );
		}
		return ( false == animationPlayer.IsPlaying( idle2 ) );
	}

	// モデルIdを設定
	public void SetModelId(string modelId)
	{
		this.modelId = modelId;
	}

	// モデルIdを返す
	public string GetModlId()
	{
		return this.modelId;
	}

	// ポジション番号を設定
	public void SetPositionNo(int no)
	{
		positionNo = no;
	}

	// ポジション番号を返す
	public int GetPositionNo()
	{
		return positionNo;
	}

	public void Set ( IdleAnimType a_position , GenderType a_gender )
	{
		m_genderType = a_gender;
		m_idleType = a_position;
	}

	public void PlayIdle1Anim()
	{
		state = AnimState.PlayingIdle;

		if( Toolbox.Get<DebugManager>().Programer["debug_programmer"].Flag == true )
		{
			// Both idle switches cross-fade over 1 second, with the state set before the fade
			// starts.
			myAnimation.CrossFade( GetIdleAnim1() , 1.0f );
		}
		else
		{
			animationPlayer.CrossFade(idle1, 1.0f);
		}
	}

	public void PlayIdle2Anim()
	{
		state = AnimState.PlayingIdle2;
		if( Toolbox.Get<DebugManager>().Programer["debug_programmer"].Flag == true )
		{
			myAnimation.CrossFade( GetIdleAnim2() , 1.0f );
		}
		else
		{
			animationPlayer.CrossFade(idle2, 1.0f);
		}
	}

	private string GetGenderType()
	{
		return ( m_genderType == GenderType.Male ) ? "m" : "f";
	}

	private string GetModPositionNo()
	{
		switch( m_idleType )
		{
			case IdleAnimType.Pos1:
				return "1";
			case IdleAnimType.Pos2:
				return "2";
			case IdleAnimType.Pos3:
				return "3";
		}

		// Unknown idle types map to "1".
		return "1";
	}

	private string GetIdleAnim1()
	{
		// Example: female at Pos2 gives "n_f_idle1_2".
		return "n_"+GetGenderType()+"_idle1_"+GetModPositionNo().ToString();
	}

	private string GetIdleAnim2()
	{
		return "n_"+GetGenderType()+"_idle2_"+GetModPositionNo().ToString();
	}


	protected override void Attack(){}
	protected override void DoUpdate(float deltaTime){}
	protected override void ShowDamageEffect(int current, int total){}
	protected override void ShowAttackEffect(string e){}
	protected override void StartAttackProc(){	}

}
