using UnityEngine;

/// <summary>
/// One step of the result screen (ScreenResult runs them in turn). The screen gives each step its
/// anchors, itself and the scene, then calls OnInit once, OnResourceUpdate when the models are
/// loaded, OnStateInit when the step starts, OnUpdate each frame while it runs and OnTerminate when
/// it ends.
/// </summary>
public abstract class ResultStateBase
{
	/// <summary>この段階のアンカー (GUI)</summary>
	public GameObject AnchorObject { get; set; }

	/// <summary>この段階のアンカー (FrontGUI)</summary>
	public GameObject AnchorFrontObject { get; set; }

	public ScreenResult currentScreen { get; set; }

	public SceneResult currentScene { get; set; }

	public TimeManager timeManager
	{
		get { return Toolbox.Get<TimeManager>(); }
	}

	protected GarbezaScreenManager screenManager
	{
		get { return Toolbox.Get<GarbezaScreenManager>(); }
	}

	/// <summary>ロード後１度だけ</summary>
	public virtual void OnInit()
	{
	}

	/// <summary>ステート開始時</summary>
	public virtual void OnStateInit()
	{
	}

	/// <summary>毎フレーム</summary>
	public virtual void OnUpdate()
	{
	}

	/// <summary>ステート終了時</summary>
	public virtual void OnTerminate()
	{
	}

	/// <summary>リソース(モデル)の読み込み完了時</summary>
	public virtual void OnResourceUpdate()
	{
	}

	public void PlaySe(string seId)
	{
		SoundManager soundManager = Toolbox.Get<SoundManager>();
		if (soundManager != null)
		{
			soundManager.PlaySe(seId);
		}
	}
}
