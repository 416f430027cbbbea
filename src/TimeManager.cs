using UnityEngine;

/// <summary>
/// Class to unify the Unity time interfaces.
/// </summary>
public class TimeManager : IToolboxSingleton
{	
	/// <summary>
	/// Time from game startup to now (s).
	/// </summary>
	/// <value>The since startup.</value>
	public float SinceStartup { get { return Time.realtimeSinceStartup; } }
	
	
	//-------------------------------------
	// Public

	/// <summary>
	/// スタミナ回復更新時刻
	/// </summary>
	public float LastStaminaRecovered{ get; set; }
	
	
	//-------------------------------------
	// Protected
	
	private bool m_isPause = false;
	/// <summary>
	/// While paused, Dt returns zero so gameplay using it stops, while SinceStartup keeps running.
	/// </summary>
	public bool isPause {
		get { return m_isPause;  }
		set { m_isPause = value; }
	}


	//-------------------------------------
	// Unity Interface
	/// <summary>
	/// 初期化、Awakeタイミングで登録処理.
	/// </summary>
	protected override void Awake() {
		base.Awake();
		Toolbox.Set( this );
		// Stamina timing starts from the moment this is created.
		LastStaminaRecovered = SinceStartup;
	}

	/// <summary>
	/// Frame time in seconds, scaled by Unity's time scale unless paused.
	/// </summary>
	public virtual float Dt()
	{
		if( m_isPause )
		{
			return 0.0f;
		}
		
		return Time.deltaTime;
	}
}
