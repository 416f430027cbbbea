/// <summary>
/// Turns a particle system into a one-shot generator of positions for a coin burst. Awake finds the
/// ParticleSystem on this object and leaves it cleared and stopped. Create instantiates the prefab
/// under a parent. Play fast-forwards the system and reads one particle per icon. It then clones
/// the given sprite once per particle and sends each clone along a Hermite curve from that
/// particle's point to the sprite. The per-icon callback receives a shared countdown that reaches 0
/// on the last arrival.
/// </summary>
public class CommonRubyCoinSplash : UnityEngine.MonoBehaviour
{
	private const float AnimIconMaxScale = 0.8f;
	private const float AnimIconMinScale = 0.2f;

	private UnityEngine.ParticleSystem m_particleSystem;
	[UnityEngine.SerializeField]
	private UnityEngine.Vector2	m_animUpVec 	= new UnityEngine.Vector2(-200,900);
	[UnityEngine.SerializeField]
	private UnityEngine.Vector2	m_animDownVec 	= new UnityEngine.Vector2(0,100);

	// =========================================================================
	// Monobehaviour methods
	// =========================================================================
	/// <summary>コンポーネント初期化</summary>
	private void Awake()
	{
		// If no ParticleSystem is found, m_particleSystem stays null and Play returns without
		// doing anything.
		if (Utility.ComponentNullCheck<UnityEngine.ParticleSystem>(this.gameObject, out m_particleSystem))
		{
			m_particleSystem.Clear();
			m_particleSystem.Stop();
		}
	}
	// =========================================================================
	// static関数
	// =========================================================================
	public static CommonRubyCoinSplash Create(UnityEngine.GameObject parent, string objName="CommonRubyCoinSplash")
	{
		// Returns null after logging when the prefab can't be created, so callers have to check
		// the result.
		UnityEngine.GameObject animRoot = GarbezaUIUtility.CreateGameObject(objName, parent, "2D/Parts/Common/CommonRubyCoinSplash");
		if (animRoot == null)
		{
			Console.LogError("Miss CommonRubyCoinSplash Create", useDisplay: true);
			return null;
		}
		CommonRubyCoinSplash splash = Utility.SetComponent<CommonRubyCoinSplash>(animRoot);
		return splash;
	}

	// =========================================================================
	// public関数
	// =========================================================================
	// - 再生
	public void Play(UISprite icon, int numOfIcon, UnityEngine.Vector3 startPos, System.Action<int> oneIconFinishCallback)
	{
		if (null == m_particleSystem)
		{
			return;
		}

		// ParticleSystemを基に複数アイテムのパーティクルを動かす
		m_particleSystem.maxParticles = numOfIcon;
		// maxParticles is set to numOfIcon before the simulation, so GetParticles below fills at
		// most one slot per icon.
		m_particleSystem.Play();
		m_particleSystem.Simulate(m_particleSystem.duration); // Simulateにパーティクル全体の実行時間を渡してスクリプトから呼ぶと終端まで再生される
		UnityEngine.ParticleSystem.Particle[] particles = new UnityEngine.ParticleSystem.Particle[numOfIcon];
		m_particleSystem.GetParticles(particles);
		// パーティクルワールドからこのオブジェクトのローカルへの座標系のズレを補正するための行列を作成
		UnityEngine.Matrix4x4 mtx = new UnityEngine.Matrix4x4();
		// The matrix holds only the inverse of the world scale. With a lossyScale of 0.0025, a
		// particle offset of 1 becomes 400 local units.
		mtx.SetTRS(UnityEngine.Vector3.zero, UnityEngine.Quaternion.identity, transform.lossyScale);
		mtx = mtx.inverse;
		// The object is moved to startPos before the loop, so each icon's target from
		// InverseTransformPoint is measured relative to the start point.
		transform.localPosition = startPos;

		int counter = 0;
		for(int i = 0 ; i < numOfIcon ; ++i)
		{
			// After the loop, counter equals numOfIcon. Each arrival callback decrements this one
			// captured variable, so with 3 icons the callbacks receive 2, 1 and 0.
			++counter;
			UnityEngine.GameObject animIcon = GarbezaUIUtility.CreateGameObject("AnimIcon" + (i+1).ToString(), this.gameObject, icon.gameObject);
			// Iconのローカル座標だけでなくUIWidgetに設定している初期スケールサイズが合わせられるように初期スケールを掛ける
			animIcon.transform.localScale *= AnimIconMinScale;
			UIWidget widget = animIcon.GetComponent<UIWidget>();
			// One below the source icon's depth, so the flying coins draw behind the icon they
			// land on.
			if(widget != null) widget.depth = icon.depth - 1;
			HermiteAnimationController hac = animIcon.AddComponent<HermiteAnimationController>();
			// Earlier indices wait longer. With 5 icons, index 0 waits 0.25s and index 4 waits
			// 0.05s.
			float delayTime = (numOfIcon-i)*0.05f;
			// Scales the upward tangent by (i+1)/numOfIcon. With 5 icons, index 0 uses (-40,180)
			// and index 4 the full (-200,900).
			float halfDuration = (float)(i+1)/numOfIcon;
			UnityEngine.Vector2	thisUpVec		= m_animUpVec*halfDuration;
			UnityEngine.Vector2	thisDonwVec		= m_animDownVec;
			// The start point is the particle's position pushed along its velocity by its lifetime
			// value.
			UnityEngine.Vector3 pos = particles[i].position + particles[i].velocity*particles[i].lifetime;
			// パーティクルワールドの座標系からこのオブジェクトのローカルの座標系に変換
			pos = mtx.MultiplyPoint3x4(pos);
			// Iconをワールド座標からこのオブジェクトのローカル座標に変換
			UnityEngine.Vector3 localTargetPos = this.transform.InverseTransformPoint(icon.transform.position);
			hac.PlayQuadraticCurve(pos, thisUpVec, localTargetPos, thisDonwVec, 0.5f, delayTime, 3f);
			hac.AddCallback(hac.EndTime, ()=>  
			{
				--counter;
				Toolbox.Get<SoundManager>().PlaySe("Play_se_0003", null);
				if(null != oneIconFinishCallback) oneIconFinishCallback(counter);
			});
			// スケールアニメ開始
			float scale = AnimIconMaxScale;
			// The first icon grows to exactly 0.8. Each later one grows to 0.8 times a random
			// factor in [0.8,1], so between 0.64 and 0.8.
			if(i > 0) scale *= UnityEngine.Random.Range(AnimIconMaxScale, 1.0f);
			TweenScale ts = TweenScale.Begin(animIcon, 0.3f, new UnityEngine.Vector3(scale, scale, scale));
			ts.delay = delayTime;
		}

		// いったんParticleSystem停止
		m_particleSystem.Clear();
		// Leaves the system stopped and empty again, as after Awake, so only the sampled positions
		// are used.
		m_particleSystem.Stop();
	}
}
