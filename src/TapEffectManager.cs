/*
 * Shows a tap effect wherever Fire1 is pressed, cycling through a pool of five sprite players
 * built at start so taps reuse objects. Awake keeps the object across scene loads. Start registers
 * it, builds the pool, then disables it until isValid is set true. Each tap takes the next slot,
 * may mirror it, plays one of two frame ranges and hides the slot when playback finishes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class TapEffectManager : IToolboxSingleton
{
    #region Constants
    const string PrefabName = "2D/Parts/Common/TapEffect";
    const int EffectNumber = 5;
    #endregion // Constants


    #region Variables
    List<GarbezaSsSpritePlayer> m_effects;
    /// <summary>
    /// Starts at 1, so the first Play advances to slot (1+1)%5 = 2.
    /// </summary>
    int m_currentEffect = 1;
    int m_baseZPos = -1;
    /// <summary>
    /// StartFrame and EndFrame pair by index: pattern 0 plays frames 0 to 12, pattern 1 plays 30 to
    /// 42.
    /// </summary>
    int[] StartFrame = new int[] { 0, 30 };
    int[] EndFrame = new int[] { 12, 42 };
    #endregion // Variables

    #region Properties
    bool m_isValid = true;
    public bool isValid
    {
        set { m_isValid = value; }
        get { return m_isValid; }
    }
    #endregion // Properties

    #region From Monobehaviour
    protected override void Awake()
    {
        //デフォルトのオブジェクトに移して、DontDestroyをしてから戻さないと親に付いているDontDestroyが描画されたり
        //インゲームシーンに行くと２個に増えたりする
        var buf = transform.parent;//トランスフォームの親を上げて
        transform.parent = null;//デフォルトのオブジェクトにあげて
        DontDestroyOnLoad(gameObject);//デフォルトのオブジェクトにDontDestroyをして
        transform.parent = buf;//その後にトランスフォームの親を元に戻す
    }


    void Start()
    {
        Toolbox.Set(this);

        m_effects = new List<GarbezaSsSpritePlayer>();
        var baseEffect = Resources.Load<GarbezaSsSpritePlayer>(PrefabName);

        for (int i = 0; i < EffectNumber; ++i)
        {
            var clone = Instantiate(baseEffect) as GarbezaSsSpritePlayer;
            clone.name = "TapEffect" + i;
            clone.transform.parent = transform;
            clone.gameObject.SetActive(false);

            m_effects.Add(clone);
        }

        isValid = false;
    }

    // Update is called once per frame
    void Update()
    {
        if (!isValid)
        {
            return;
        }

        if (Input.GetButtonDown("Fire1"))
        {
            // Subtracting half of GarbezaUIResolution.ScreenSize moves the origin from the
            // bottom-left corner to the screen center.
            Play(Input.mousePosition - (Vector3)GarbezaUIResolution.ScreenSize * 0.5f);
        }
    }
    #endregion // From Monobehaviour

    void Play(Vector3 a_point)
    {
        if (m_effects == null)
        {
            return;
        }

        m_currentEffect = (m_currentEffect + 1) % EffectNumber;
        var effect = m_effects[m_currentEffect];
        effect.gameObject.SetActive(true);
        // Each slot gets its own depth; slot 2 gets z = -1 - 0.2 = -1.2.
        effect.transform.localPosition = a_point + new Vector3(0, 0, m_baseZPos - m_currentEffect * 0.1f);

        if (UnityEngine.Random.Range(0, 2) == 0)
        {
            // The flip negates the current scale, which a reused slot keeps, so each flip toggles
            // that slot's mirroring.
            var scale = effect.transform.localScale;
            scale.x *= -1;
            effect.transform.localScale = scale;
        }

        int pattern = UnityEngine.Random.Range(0, 2);
        effect.Play(StartFrame[pattern], EndFrame[pattern], false, () =>
        {
            effect.gameObject.SetActive(false);
        });
    }
}
