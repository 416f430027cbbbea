/*
 * Freezes and unfreezes a battle in two ways that share one paused flag. The time-scale mode sets
 * Unity's Time.timeScale to 0. The animation mode leaves time running but stops the player, enemy,
 * castle and pandora box animations and the effects. Start caches the scene managers and registers
 * this component with the current scene, so every pause call needs Start to have run first. Either
 * resume clears the shared flag, so a pause should be ended by the resume of the same mode.
 */
using UnityEngine;
using System.Collections.Generic;

public class BattlePauseManager : MonoBehaviour {
	private	bool			paused;
	private Transform			waterTrans;
	/// <summary>
	/// Maps shader property names to the values that ResumeWater writes back; PauseWater writes 0
	/// to each of these properties instead.
	/// </summary>
	private Dictionary<string, float>	waterShaderParams;

	TimeManager	timeManager;
	PlayerManager	playerManager;
	EnemyManager	enemyManager;
	CastleManager	castleManager;
	PandoraBoxManager	pandoraManager;

	void Start() {
		waterShaderParams = new Dictionary<string, float>();
		waterShaderParams.Add("_ScrollX", 1.0f);
		waterShaderParams.Add("_ScrollY", -0.03f);
		waterShaderParams.Add("_Scroll2X", 1.0f);
		waterShaderParams.Add("_Scroll2Y", -0.01f);
		waterShaderParams.Add("_SineAmplX", 1.0f);
		waterShaderParams.Add("_SineAmplY", 0.3f);
		waterShaderParams.Add("_SineFreqX", -0.003f);
		waterShaderParams.Add("_SineFreqY", 0.0f);
		waterShaderParams.Add("_SineAmplX2", 0.0f);
		waterShaderParams.Add("_SineAmplY2", -0.47f);
		waterShaderParams.Add("_SineFreqX2", 2.0f);
		waterShaderParams.Add("_SineFreqY2", 6.0f);

		timeManager		= Toolbox.Get<TimeManager>();
		playerManager	= Toolbox.Get<SceneManager>().CurrentScene.Get<PlayerManager>();
		enemyManager	= Toolbox.Get<SceneManager>().CurrentScene.Get<EnemyManager>();
		castleManager	= Toolbox.Get<SceneManager>().CurrentScene.Get<CastleManager>();
		pandoraManager	= Toolbox.Get<SceneManager>().CurrentScene.Get<PandoraBoxManager>();
		Toolbox.Get<SceneManager>().CurrentScene.Set(this);
	}

	public bool IsPaused {
		get { return paused; }
	}

	// 時間を止める
	public void PauseBattleByTimeScale() {
		// Toggle: resumes when already paused and pauses otherwise, both through the time-scale
		// pair.
		if (paused) {
			ResumeByTimeScale();
		} else {
			PauseByTimeScale();
		}
	}

	// 時間を止める
	public void PauseBattle() {
		// Same toggle, but through the animation-level Pause and Resume.
		if (paused) {
            Resume();
		} else {
			Pause();
		}
	}

	// 時間を止める
	public void PauseByTimeScale() {
		if (!paused) {
			Time.timeScale = 0.0f;
			Toolbox.Get<TimeManager>().isPause = true;

			paused = true;
		}
	}

	// 時間を止める
	public void Pause() {
		// Guarded by the flag, so a second call does nothing; Time.timeScale is left as it is, so
		// only the listed managers and effects stop.
		if (!paused) {
			timeManager.isPause = true;

			playerManager.PauseAnimation();
			enemyManager.PauseAnimation();
			castleManager.PauseAnimation();
			pandoraManager.PauseAnimation();

			EffectManager.instance.PauseEffect();

			paused = true;
		}
	}

	// 再開
	public void ResumeByTimeScale() {
		if (paused) {
			Time.timeScale = 1.0f;
			timeManager.isPause = false;

			paused = false;
		}
	}

	// 再開
	public void Resume() {
		// Undoes Pause in the same order; if the flag was set by PauseByTimeScale, this restarts
		// animations but leaves Time.timeScale at 0.
		if (paused) {
			timeManager.isPause = false;

			playerManager.ResumeAnimation();
			enemyManager.ResumeAnimation();
			castleManager.ResumeAnimation();
			pandoraManager.ResumeAnimation();

			EffectManager.instance.ResumeEffect();

			paused = false;
		}
	}

	private Transform GetWaterTransform() {
		// The found transform is cached; while no child named proto_water exists, each call
		// searches again.
		if (waterTrans == null) {
			waterTrans = Toolbox.Get<SceneManager>().CurrentScene.transform.Find("proto_water");
		}

		return waterTrans;
	}

	private void PauseWater() {
		Transform trans = GetWaterTransform();

		if (trans != null) {
			Renderer render = trans.GetComponent<Renderer>();

			foreach (KeyValuePair<string, float> pair in waterShaderParams) {
				render.material.SetFloat(pair.Key, 0.0f);
			}
		}
	}

	private void ResumeWater() {
		Transform trans = GetWaterTransform();

		if (trans != null) {
			Renderer render = trans.GetComponent<Renderer>();

			foreach (KeyValuePair<string, float> pair in waterShaderParams) {
				render.material.SetFloat(pair.Key, pair.Value);
			}
		}
	}
}
