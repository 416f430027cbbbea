/*
 * Keeps pools of effect instances, one pool per effect name, under a single root object and hands
 * them out for playback. InitEffect or AddEffect fills the pools from name and count pairs.
 * PrepareEffects builds one template, either from ModelCreator or by cloning an existing member,
 * clones it up to the requested count as inactive children of the root, and then destroys the
 * template. Each start method takes an instance from GetEffect, places it and calls Play, then
 * returns the instance's list index. That index, together with the name, is what StopEffect and
 * UpdateEffectChild take. Stop moves an instance back under the root and deactivates it only when
 * forced.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public class EffectManager : IToolboxSingleton
{
    /// <summary>
    /// Holds a name and a target pool size for one effect. isLoop is worked out from the name once,
    /// in the constructor.
    /// </summary>
    public class InitData
    {
        /// <summary>
        /// Four characters after "eff_", then "_" and a variant character, then an optional "_l"
        /// group; names like "eff_0101_0" match without the group, so only names carrying "_l"
        /// right after the variant are treated as looping.
        /// </summary>
        private const string EFFECT_RGXP="eff_...._.(_l)?";

        /// <summary>
        /// a_num is the total pool size wanted for this name, not an increment; PrepareEffects
        /// subtracts whatever is already pooled.
        /// </summary>
        public InitData( string a_name , int a_num )
        {
            modelId = a_name;
            isLoop = GetIsLoopFromString( a_name );
            num = a_num;
        }

        /// <summary>
        /// This property can be set, but setting it later does not recompute isLoop.
        /// </summary>
        public string modelId{get;set;}
        public int num{get; private set; }
        public bool isLoop{ get; private set; }

        /// <summary>
        /// Regex.Match is not anchored, so the pattern can be found inside a longer name.
        /// Groups[1].Length is 0 when the optional group took no part in the match, which is how a
        /// plain match returns false.
        /// </summary>
        private static bool GetIsLoopFromString(string a_string )
        {
            Match match = Regex.Match( a_string , EFFECT_RGXP );
            if( !match.Success )
                return false;
            return match.Groups[1].Length > 0;
        }
        
    }
	/// <summary>
	/// エフェクトのリスト.
	/// </summary>
    private Dictionary<string, List<EffectController>> m_effects;

	/// <summary>
	/// ルート.
	/// </summary>
    private GameObject m_root;
    /// <summary>
    /// Added to the start position when a_isFront is true: 3 units straight up in world terms, so
    /// (1,0,2) becomes (1,3,2).
    /// </summary>
    private static Vector3 offsetFront { get { return Vector3.up * 3f; } }

    private static Quaternion rotation2D{ get{ return Quaternion.Euler( Vector3.zero ); } }
    /// <summary>
    /// rotation2D is the identity rotation. rotation3D comes from GameConst.ROTATE_EULER and is the
    /// default for the StartEffect overloads that take no rotation.
    /// </summary>
    private static Quaternion rotation3D{ get{ return Quaternion.Euler( GameConst.ROTATE_EULER ); } }

    /// <summary>
    /// 指定レイヤー
    /// </summary>
    public bool isSpecifiedLayer { get; set; }

    /// <summary>
    /// 指定レイヤー
    /// </summary>
	public int specifiedLayer { get; set; }

	/// <summary>
	/// EffectManagerをインスタンスを取得
	/// </summary>
	public static EffectManager instance
	{
		// Resolves through Toolbox on every access, so it depends on Start having called
		// Toolbox.Set.
		get{ return Toolbox.Get<EffectManager>(); }
	}

    /// <summary>
    /// ルート
    /// </summary>
    public Transform root { get { return m_root.transform; } }

	/// <summary>
	/// Layer chosen by InitEffect. PrepareEffects changes the layer of new clones only when this
	/// value is not DebugGUI; with DebugGUI, clones keep the prefab's own layers.
	/// </summary>
	GarbezaScreenManager.Layer m_Layer = GarbezaScreenManager.Layer.DebugGUI;

	// Use this for initialization
	void Start () 
	{
		// Registers this component with Toolbox, which backs the static instance property.
		Toolbox.Set(this);
	}

    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="layer">レイヤー</param>
    public void InitEffect(GarbezaScreenManager.Layer layer = GarbezaScreenManager.Layer.DebugGUI)
    {
        // Clear destroys every pooled instance and the root and sets the dictionary to null. Until
        // something is added again, GetEffect finds nothing and every start method returns -1.
        Clear();
        m_Layer = layer;
    }

    /// <summary>
    /// リストから初期化
    /// </summary>
    /// <param name="a_list">リスト</param>
    /// <param name="layer">レイヤー</param>
    public void InitEffect( List<InitData> a_list , GarbezaScreenManager.Layer layer = GarbezaScreenManager.Layer.DebugGUI )
    {
        InitEffect( layer );
        // With a null list this only clears the pool and sets the layer.
        if( a_list != null )
        {
            AddEffect(a_list);
        }
    }

    /// <summary>
    /// リストから追加
    /// </summary>
    /// <param name="a_list">リスト</param>
    public void AddEffect(List<InitData> a_list)
    {
        // CheckRoot must run first, because PrepareEffects indexes m_effects and parents clones
        // under m_root.
        CheckRoot();
        foreach (InitData a in a_list)
        {  
            PrepareEffects(a);
        }
    }

	/// <summary>
	/// データから追加
	/// </summary>
	/// <param name="a_initData">データ</param>
	public void AddEffect(InitData a_initData)
	{
        CheckRoot();
        PrepareEffects(a_initData);
    }

    /// <summary>
    /// 名前と数から追加
    /// </summary>
    /// <param name="a_effectName">名前</param>
    /// <param name="a_num">数</param>
    public void AddEffect(string a_effectName,int a_num)
    {
        AddEffect(new InitData(a_effectName,a_num));
    }

    /// <summary>
    /// ルートオブジェクトの確認
    /// </summary>
    private void CheckRoot()
    {
        if (m_root == null)
        {
            m_root = (new GameObject("EffectRoot"));
            // The root is parented under this manager's transform, so destroying the manager's
            // GameObject also destroys the root and every pooled instance under it.
            m_root.transform.parent = transform;
        }
        if (m_effects == null)
        {
            m_effects = new Dictionary<string, List<EffectController>>();
        }
    }

    /// <summary>
    /// エフェクト毎の用意
    /// </summary>
    /// <param name="a_initData">データ</param>
    private void PrepareEffects(InitData a_initData)
    {
        string a_name = a_initData.modelId;
        // Null or empty names are skipped without any message.
        if (a_name == null || a_name.Length == 0)
        {
            return;
        }

        // IsEnough returns the requested count minus the count already pooled. For example, num 4
        // with 3 pooled gives 1 new clone. Zero or less means nothing is built, so this path never
        // shrinks a pool.
        int remainder = IsEnough(a_initData.modelId, a_initData.num);
        if (remainder <= 0)
        {
            return;
        }

		EffectController controller;
		// When instances already exist, the template is a copy of the whole GameObject of the
		// first one. ModelCreator is not called again, and the copy keeps that instance's isLoop
		// and added components.
		if (m_effects.ContainsKey (a_name) && m_effects[a_name].Count>0) 
		{
			controller =
				GameObject.Instantiate (m_effects[a_name][0]) as EffectController;
		} 
		else 
		{
	        // ModelCreator first makes a prefab asset and then an effect object from it. A null at
	        // either step returns with the pool for this name unchanged.
	        GameObject asset = Toolbox.Get<ModelCreator>().CreateEffectPrefab(a_name) as GameObject;
	        if (asset == null)
	        {
	            return;
	        }

	        GameObject result = Toolbox.Get<ModelCreator>().CreateEffect(a_name, asset);
	        if (result == null)
	        {
	            return;
	        }
	        
	        // The new template gets an EffectController with isLoop taken from the name, plus a
	        // MotionEvent; every clone made below inherits both.
	        controller = result.AddComponent<EffectController>();
			controller.isLoop = a_initData.isLoop;
	        result.AddComponent<MotionEvent>();

	        // The key is added only after the template has been built, so a failed load never
	        // leaves an empty entry and IsEnable stays false for that name.
	        if (!m_effects.ContainsKey(a_name))
	        {
	            m_effects.Add(a_name, new List<EffectController>());
	        }
		}

        
        // Each clone is renamed to the bare effect name, which drops Unity's clone suffix, and
        // parked inactive under the root with ROTATE_EULER.
        for (int i = 0; i < remainder; i++)
        {
            EffectController a2 = GameObject.Instantiate(controller) as EffectController;
            
            if( m_Layer != GarbezaScreenManager.Layer.DebugGUI ) 
            {
                GarbezaUIUtility.SetLayerRecursively(a2.gameObject, m_Layer.ToString());
            }

            a2.name = a_name;
            a2.transform.parent = m_root.transform;
            a2.transform.eulerAngles = GameConst.ROTATE_EULER;
            a2.gameObject.SetActive(false);
            
            // The index equals the clone's list position at the moment it is added, so indices run
            // 0 to n-1 in creation order. They stay stable because lists only grow until Clear.
            a2.index = m_effects[a_name].Count;
            m_effects[a_name].Add(a2);
            
        }

        // The template was only a source for cloning. Destroying it leaves exactly the counted
        // clones; Unity carries out the destroy at the end of the frame.
        GameObject.Destroy(controller.gameObject);
    }
    
	/// <summary>
	/// エフェクトのクリア
	/// </summary>
    private void Clear()
    {
        // The null checks skip entries already destroyed elsewhere, since Unity's == operator
        // reports destroyed objects as null. Afterwards the dictionary and root are both set to
        // null, so the next add rebuilds them through CheckRoot.
        if (m_effects != null)
        {
            foreach (List<EffectController> iter in m_effects.Values)
            {
                foreach (EffectController effect in iter)
                {
                    if (effect == null)
                    {
                        continue;
                    }
                    if (effect.gameObject == null)
                    {
                        continue;
                    }
                    GameObject.Destroy(effect.gameObject);
                }
                iter.Clear();
            }
            m_effects.Clear();
        }
        m_effects = null;
        if (m_root != null)
        {
            GameObject.Destroy(m_root);
        }
        m_root = null;
    }
    
    /// <summary>
    /// 好きな場所でエフェクト開始
    /// </summary>
    /// <param name="a_id">モデルに対するID</param>
    /// <param name="a_position">開始地点座標</param>
    /// <param name="a_isFront">前面表示</param>
    /// <returns></returns>
    public int StartEffect(string a_id, Vector3 a_position, bool a_isFront = true)
    {
        // Position-only overload: no target, no callback and the 3D rotation, with the front
        // offset on by default.
        return StartEffect(a_id, a_position, rotation3D, Vector3.one, null, float.MaxValue, null, a_isFront );
    }

	/// <summary>
	/// ターゲットのトランスフォームにアタッチされる形でエフェクトを開始
	/// </summary>
	/// <param name="a_id">モデルに対するID</param>
	/// <param name="a_target">ターゲットの位置</param>
	/// <param name="a_isFront">前面表示</param>
	/// <returns>エフェクトのインスタンスID</returns>
	public int StartEffect(string a_id, Transform a_target, bool a_isFront = false)
	{
        // The target overloads default a_isFront to false, unlike the position-only ones, and pass
        // Vector3.zero as the position alongside the target.
        return StartEffect(a_id, Vector3.zero, rotation3D, Vector3.one, a_target, float.MaxValue, null, a_isFront);
    }

    /// <summary>
    /// 好きな場所でエフェクト開始
    /// </summary>
    /// <param name="a_id">モデルに対するID</param>
    /// <param name="position">開始地点座標</param> 
    /// <param name="a_target">ターゲット</param>
    /// <returns></returns>
    public int StartEffect(string a_id, Vector3 a_position, Transform a_target)
    {
        return StartEffect(a_id, a_position, rotation3D, Vector3.one, a_target, float.MaxValue, null, false);
    }

    /// <summary>
    /// 好きな場所でエフェクト開始
    /// </summary>
    /// <param name="a_id">モデルに対するID</param>
    /// <param name="a_position">開始地点座標</param>
    /// <param name="a_target">ターゲット</param>
    /// <param name="a_isFront">前面表示</param>
    /// <returns></returns>
    public int StartEffect(string a_id, Vector3 a_position, Transform a_target, bool a_isFront)
    {
        return StartEffect(a_id, a_position, rotation3D, Vector3.one, a_target, float.MaxValue, null, a_isFront);
    }

    /// <summary>
    /// 好きな場所でエフェクト開始
    /// </summary>
    /// <param name="a_id">モデルに対するID</param>
    /// <param name="a_position">開始地点座標</param>
    /// <param name="a_target">ターゲット</param>
    /// <param name="callbackTime">コールバック呼び出し時間</param> 
    /// <param name="a_callBack">コールバック</param>
    /// <param name="a_isFront">前面表示</param>
    /// <returns></returns>
    public int StartEffect(string a_id, Vector3 a_position, Transform a_target, float a_callbackTime, Action a_callBack,bool a_isFront = false)
    {
        return StartEffect(a_id, a_position, rotation3D, Vector3.one, a_target, a_callbackTime, a_callBack, a_isFront);
    }

    /// <summary>
    /// 好きな場所でエフェクト開始
    /// </summary>
    /// <param name="a_id">モデルに対するID</param>
    /// <param name="a_position">開始地点座標</param> 
    /// <param name="a_rotation">回転</param>
    /// <param name="a_isFront">前面表示</param>
    /// <returns></returns>
    public int StartEffect(string a_id, Vector3 a_position, Quaternion a_rotation, bool a_isFront = true)
    {
        return StartEffect(a_id, a_position, a_rotation, Vector3.one, null, float.MaxValue, null, a_isFront);
    }

    /// <summary>
    /// Full-parameter start that the shorter overloads forward to. Overloads without a callback
    /// pass float.MaxValue as the callback time. The method returns the pool index of the instance,
    /// or -1 when the name is not pooled.
    /// </summary>
    public int StartEffect(string a_id, Vector3 a_position, Quaternion a_rotation, Vector3 a_scale, Transform a_target, float a_callbackTime, Action a_callBack, bool a_isFront)
    {
        EffectController effect = GetEffect(a_id);
        if (effect == null)
        {
            return -1;
        }
        // A reused instance may still hold the callback from its previous run, so the callback is
        // cleared before the new one is added.
        effect.ClearCallback();
        if (a_callBack != null)
        {
            effect.AddCallback(a_callbackTime, a_callBack);
        }

        Vector3 position = a_position;
        if (a_isFront)
        {
            position += offsetFront;
        }

        effect.SetTarget(position, a_target);

        // Rotation and scale are set as local values, so on a parented instance they combine with
        // the parent's transform.
        effect.transform.localRotation = a_rotation;
        effect.transform.localScale = a_scale;
        
        Play(effect);
        
        return effect.index;
    }

    /// <summary>
    /// 好きな場所でエフェクト開始
    /// </summary>
    /// <param name="a_id"></param>
    /// <param name="a_position">開始地点座標</param>
    /// <param name="a_forward">前方向</param>
    /// <param name="a_offset">オフセット</param>
    /// <param name="a_selfRotateAngle">ローテーション量</param>
    /// <param name="a_isFront">前面表示</param>
    /// <returns></returns>
    public int StartEffectToForward(string a_id, Vector3 a_position, Vector3 a_forward, Vector3 a_offset, Vector3 a_selfRotateAngle, bool a_isFront)
    {
        // Unlike StartEffect, this also adds a_offset after the front offset. Orientation is built
        // in three steps: face a_forward, rotate by ROTATE_EULER in world space, then rotate by
        // a_selfRotateAngle in local space if it is not zero. Each Rotate works on the result of
        // the step before it, so changing the order changes the final facing.
        EffectController effect = GetEffect(a_id);
        if (effect == null)
        {
            return -1;
        }
        Vector3 position = a_position;
        if (a_isFront)
        {
            position += offsetFront;
        }
        position += a_offset;
        effect.SetTarget(position, null);

        // スケールはとりあえず１に固定
        effect.transform.localScale = Vector3.one;

        effect.transform.forward = a_forward;
        effect.transform.Rotate(GameConst.ROTATE_EULER, Space.World);
        if (a_selfRotateAngle != Vector3.zero)
        {
            effect.transform.Rotate(a_selfRotateAngle, Space.Self);
        }

        Play(effect);

        return effect.index;
    }

    /// <summary>
    /// シンプルにエフェクトを場所指定で開始する
    /// </summary>
    /// <param name="a_id">エフェクトのID</param>
    /// <param name="position">指定する場所</param>
    /// <returns></returns>
    public int SimpleStartEffect(string a_id, Vector3 position)
    {
        return SimpleStartEffect(a_id, position, Quaternion.identity);
    }

    public int SimpleStartEffect(string a_id, Vector3 a_position, Quaternion a_rotation)
    {
        EffectController effect = GetEffect(a_id);
        if (effect == null)
        {
            return -1;
        }

        effect.SetTarget(a_position, null);
        // Rotation is applied only when it is not identity. Passing identity therefore keeps
        // whatever rotation the reused instance already has, which starts as ROTATE_EULER from
        // PrepareEffects.
        if (a_rotation != Quaternion.identity)
        {
            effect.transform.localRotation = a_rotation;
        }

		// Scale is reset on every start because a reused instance may still carry a scale set by
		// an earlier start.
		effect.transform.localScale = Vector3.one;

        Play(effect);

        return effect.index;
    }

	/// <summary>
	/// GUIレイヤーでエフェクトを開始
	/// </summary>
	/// <param name="a_id">エフェクトのID</param>
	/// <param name="position">指定する場所</param>
	/// <returns></returns>
	public int StartEffectOnGUILayer(string a_id, Vector3 a_position)
	{
		EffectController effect = GetEffect(a_id);
		if (effect == null)
		{
			return -1;
		}

		// 表示対象にする
		effect.enabled = true;

		effect.SetTarget(a_position, null);
		effect.transform.localScale = Vector3.one;
		// Forces the GUI layer. Play runs afterwards and replaces it with specifiedLayer whenever
		// isSpecifiedLayer is set.
		effect.SetLayer(LayerMask.NameToLayer (GarbezaScreenManager.Layer.GUI.ToString ()));

		Play(effect);

		return effect.index;
	}
	
	/// <summary>
	/// ターゲットのトランスフォームにアタッチされる形でエフェクトを開始
	/// </summary>
	/// <param name="a_id">モデルに対するID</param>
	/// <param name="position">開始地点座標</param> 
	/// <param name="a_target">ターゲット</param>
	/// <returns></returns>
	public int StartEffect2D(string a_id, Vector3 a_position, Transform a_target ) 
	{
        return StartEffect(a_id, a_position, rotation2D, Vector3.one, a_target, float.MaxValue, null, false);
    }

    /// <summary>
    /// ターゲットのトランスフォームにアタッチされる形でエフェクトを開始
    /// </summary>
    /// <param name="a_id">モデルに対するID</param>
    /// <param name="position">開始地点座標</param>
    /// <param name="a_target">ターゲット</param>
    /// <returns></returns>
    public int StartEffect2D(string a_id, Vector3 a_position, Quaternion a_rotation, Vector3 a_scale, Transform a_target)
    {
        return StartEffect(a_id, a_position, a_rotation, a_scale, a_target, float.MaxValue, null, false);
    }

    /// <summary>
    /// エフェクト２Ｄ開始
    /// </summary>
    /// <param name="a_id">エフェクトのID</param>
    /// <param name="a_parent">親オブジェクト</param>
    /// <returns></returns>
    public int StartEffect2DChild(string a_id, Transform a_parent)
    {
        return StartEffect2DChild(a_id, Vector3.zero, Quaternion.identity, Vector3.one, a_parent);
    }

    /// <summary>
    /// エフェクト２Ｄ開始
    /// </summary>
    /// <param name="a_id">エフェクトのID</param>
    /// <param name="a_position">座標</param>
    /// <param name="a_rotation">角度</param>
    /// <param name="a_scale">スケール</param>
    /// <param name="a_parent">親オブジェクト</param>
    /// <returns></returns>
    public int StartEffect2DChild(string a_id, Vector3 a_position, Quaternion a_rotation, Vector3 a_scale, Transform a_parent)
    {
        EffectController effect = GetEffect(a_id);
        if (effect == null)
        {
            return -1;
        }

        // The instance is moved under a_parent before rotation and scale are set, so both are
        // relative to that parent. It stays there until Stop moves it back under the root.
        effect.transform.parent = a_parent;

        // 表示対象にする
        effect.enabled = true;

        effect.SetTarget(a_position, null);
        effect.transform.localRotation = a_rotation;
        effect.transform.localScale = a_scale;
        Play(effect);

        return effect.index;
    }

    /// <summary>
    /// ターゲットのトランスフォームにアタッチされる形でエフェクトを開始
    /// </summary>
    /// <param name="a_id">エフェクトのID</param>
    /// <param name="a_parent">親オブジェクト</param>
    /// <returns></returns>
    public int StartEffectChild(string a_id, Transform a_parent)
    {
        // Quaternion.Euler(Vector3.zero) is the identity rotation, so these overloads start with
        // no rotation relative to the parent.
        return StartEffectChild(a_id, Vector3.zero, Quaternion.Euler(Vector3.zero), Vector3.one, a_parent);
    }

    /// <summary>
    /// ターゲットのトランスフォームにアタッチされる形でエフェクトを開始
    /// </summary>
    /// <param name="a_id">エフェクトのID</param>
    /// <param name="a_scale">スケール</param>
    /// <param name="a_parent">親オブジェクト</param>
    /// <returns></returns>
    public int StartEffectChild(string a_id, Vector3 a_scale, Transform a_parent)
    {
        return StartEffectChild(a_id, Vector3.zero, Quaternion.Euler(Vector3.zero), a_scale, a_parent);
    }

    /// <summary>
    /// ターゲットのトランスフォームにアタッチされる形でエフェクトを開始
    /// </summary>
    /// <param name="a_id">エフェクトのID</param>
    /// <param name="a_rotation">角度</param>
    /// <param name="a_parent">親オブジェクト</param>
    /// <returns></returns>
    public int StartEffectChild(string a_id, Quaternion a_rotation, Transform a_parent)
    {
		return StartEffectChild(a_id, Vector3.zero, a_rotation, Vector3.one, a_parent);
    }

    /// <summary>
    /// ターゲットのトランスフォームにアタッチされる形でエフェクトを開始
    /// </summary>
    /// <param name="a_id">エフェクトのID</param>
    /// <param name="a_position">位置</param>
    /// <param name="a_rotation">角度</param>
    /// <param name="a_parent">親オブジェクト</param>
    /// <returns></returns>
    public int StartEffectChild(string a_id, Vector3 a_position, Quaternion a_rotation, Transform a_parent)
    {
		return StartEffectChild(a_id, a_position, a_rotation, Vector3.one, a_parent);
    }

    /// <summary>
    /// ターゲットのトランスフォームにアタッチされる形でエフェクトを開始
    /// </summary>
    /// <param name="a_id">エフェクトのID</param>
    /// <param name="a_position">位置</param>
    /// <param name="a_rotation">角度</param>
    /// <param name="a_scale">スケール</param>
    /// <param name="a_parent">親オブジェクト</param>
    /// <returns></returns>
    public int StartEffectChild(string a_id, Vector3 a_position, Quaternion a_rotation, Vector3 a_scale, Transform a_parent)
    {
        EffectController effect = GetEffect(a_id);
        if (effect == null)
        {
            return -1;
        }

        // The scale percent combines the parent's world scale with the requested scale, each
        // averaged over x and y by GetScale, then floored. A parent lossyScale of (2,2,1) and an
        // a_scale of (0.5,0.5,1) give floor(100*2*0.5) = 100. A null parent counts as 1.
        float parentScale = a_parent != null ? GetScale(a_parent.lossyScale) : 1f;
        effect.SetScalePercent(Mathf.FloorToInt(100 * parentScale * GetScale(a_scale)));
        effect.transform.parent = a_parent;

        // 表示対象にする
        effect.enabled = true;

        effect.SetTarget(a_position, null);
        effect.transform.localRotation = a_rotation;
        effect.transform.localScale = a_scale;
        Play(effect);

        return effect.index;
    }

    /// <summary>
    /// エフェクトの更新
    /// </summary>
    /// <param name="a_id">エフェクトのID</param>
    /// <param name="a_index">エフェクトのインデックス</param>
    public void UpdateEffectChild(string a_id, int a_index)
    {
        // Recomputes the same percent from the instance's current parent and local scale, so
        // calling it after a parent changes scale brings the percent in line. An unknown id or an
        // out-of-range index does nothing.
        EffectController effect = GetEffect(a_id, a_index);
        if (effect == null)
        {
            return;
        }

        Transform parent = effect.transform.parent;
        float parentScale = parent != null ? GetScale(parent.lossyScale) : 1f;
        effect.SetScalePercent(Mathf.FloorToInt(100f * parentScale * GetScale(effect.transform.localScale)));
    }
    
    /// <summary>
	/// エフェクト停止
	/// </summary>
	/// <param name="a_id">エフェクトのID</param>
	/// <param name="a_index">エフェクトのインデックス番号</param>
    public void StopEffect(string a_id, int a_index)
    {
        // Not forced by default: the instance is stopped and moved back under the root but stays
        // active, so GetEffect does not treat it as free.
        StopEffect(a_id, a_index, false);
    }

	/// <summary>
	/// エフェクト停止
	/// </summary>
	/// <param name="a_id">エフェクトのID</param>
	/// <param name="a_index">エフェクトのインデックス番号</param>
    /// <param name="a_force">強制的に停止するか</param>
    public void StopEffect(string a_id, int a_index, bool a_force )
    {

        EffectController controller = GetEffect(a_id, a_index);
        if (controller == null)
        {
            return;
        }
        Stop(controller, a_force);
    }


    /// <summary>
    /// IDを指定してエフェクトを停止する
    /// </summary>
    /// <param name="a_id">エフェクトのID</param>
    public void StopEffect( string a_id )
    {
       // Stopping by name defaults to forced, the opposite of the by-index overload, so every
       // matching active instance is freed for reuse.
       StopEffect( a_id, true );
    }
    /// <summary>
    /// IDを指定してエフェクトを停止する
    /// </summary>
    /// <param name="a_id">エフェクトのID</param>
    /// <param name="a_force">強制的に停止するか</param>
    public void StopEffect( string a_id , bool a_force )
    {
        if( a_id == null || m_effects == null || !m_effects.ContainsKey( a_id ) )
        {
            return;
        }

        List<EffectController> list = m_effects[ a_id ];
        foreach( EffectController controller in list )
        {
            // Only active instances are stopped; inactive ones are already free.
            if( controller.gameObject.activeSelf )
            {
                Stop(controller, a_force );
            }
        }
    }

	/// <summary>
	/// 全エフェクトを停止.
	/// </summary>
	public void StopEffect()
	{
		// Calls EffectController.Stop directly instead of the manager's Stop, so callbacks stay in
		// place and instances are neither moved under the root nor deactivated. Unlike the by-name
		// loop, it does not check whether an instance is active.
		if (m_effects == null) 
		{
			return;
		}
		foreach (List<EffectController> ControllerList in m_effects.Values) 
		{
			foreach (EffectController EffectController in ControllerList) 
			{
				EffectController.Stop ();
			}
		}
	}

    /// <summary>
    /// Activation happens before SetLayer and Play. noErase copies isLoop on every play, and Stop
    /// sets it back to false.
    /// </summary>
    private void Play(EffectController a_controller)
    {
		// 表示対象にする
		a_controller.gameObject.SetActive(true);
        if (isSpecifiedLayer)
        {
            a_controller.SetLayer( specifiedLayer );
        }
		a_controller.noErase = a_controller.isLoop;

        a_controller.Play( 0f );
    }

    /// <summary>
    /// Moving the instance under the root undoes the parenting done by the child and target starts.
    /// Both this and the forced deactivation need m_root to be set.
    /// </summary>
    private void Stop(EffectController a_controller , bool a_force )
    {
        a_controller.ClearCallback();
        a_controller.Stop();
		a_controller.noErase = false;
		a_controller.transform.parent = m_root.transform;

        if( a_force )
        {
			// 非表示対象にする
			a_controller.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 使用可能なエフェクトを取得する
    /// </summary>
    /// <param name="a_id"></param>
    /// <returns></returns>
    private EffectController GetEffect(string a_id)
    {
        // Returns the first inactive instance in list order. If all are active, it returns the one
        // with the largest playingTime, which the caller then plays again. For example, three
        // active instances at 0.5, 2.0 and 1.2 give the second one. An empty list returns null.
        if (a_id == null || m_effects == null || !m_effects.ContainsKey(a_id))
        {
            return null;
        }

        EffectController longestEffect = null;
        foreach (EffectController controller in m_effects[a_id])
        {
            // activeSelf reads the instance's own flag, so an instance parented under an inactive
            // object still counts as in use.
            if (!controller.gameObject.activeSelf)
            {
                return controller;
            }
            else if( longestEffect == null || controller.playingTime > longestEffect.playingTime)
            {
                longestEffect = controller;
            }
        }
        return longestEffect;
    }

    private EffectController GetEffect(string a_id, int a_index)
    {
        // Bounds-checked lookup by the index handed out at start; any invalid id or index returns
        // null.
        if (a_index < 0)
        {
            return null;
        }
        if (a_id == null || m_effects == null || !m_effects.ContainsKey(a_id))
        {
            return null;
        }
        List<EffectController> effects = m_effects[a_id];
        if (a_index >= effects.Count)
        {
            return null;
        }
        return effects[a_index];
    }

    /// <summary>
    /// 列挙子を取得
    /// </summary>
    public IEnumerable<string> GetEnumerable()
    {
        // This is a lazy iterator: the null check runs on the first MoveNext, not at the call.
        // Adding to the pool while enumerating makes the Dictionary enumerator throw.
        if (m_effects == null)
        {
            yield break;
        }

        foreach (var pair in m_effects)
        {
            yield return pair.Key;
        }
    }

    /// <summary>
    /// 有効かどうか
    /// </summary>
    /// <param name="a_id"></param>
    /// <returns></returns>
    public bool IsEnable(string a_id)
    {
        if (m_effects == null)
        {
            return false;
        }
        // Becomes true once a name has a key, which PrepareEffects adds only after a template has
        // been built.
        return m_effects.ContainsKey(a_id);
    }

    /// <summary>
    /// 残りか不足数を返す
    /// </summary>
    /// <param name="a_id"></param>
    /// <param name="a_number"></param>
    /// <returns></returns>
    public int IsEnough(string a_id, int a_number)
    {
        // A positive result is how many instances are missing. Zero or less means the pool already
        // meets or exceeds a_number; asking for 2 with 5 pooled gives -3.
        if (m_effects == null)
        {
            return a_number;
        }
        if (!m_effects.ContainsKey(a_id))
        {
            return a_number;
        }
        return a_number - m_effects[a_id].Count;
    }

    private float GetScale(Vector3 a_scale)
    {
        // Averages x and y only and ignores z, so (2,4,9) gives 3.
        return (a_scale.x + a_scale.y) / 2f;
    }

    /// <summary>
    /// エフェクトを一時停止する
    /// </summary>
    public void PauseEffect()
    {
        // Pause and Resume touch only active instances, so freed ones are left alone.
        foreach (List<EffectController> ControllerList in m_effects.Values)
        {
            foreach (EffectController EffectController in ControllerList)
            {
                if (EffectController.gameObject.activeSelf)
                {
                    EffectController.Pause();
                }
            }
        }
    }

    /// <summary>
    /// 再びエフェクトを再生する
    /// </summary>
    public void ResumeEffect()
    {
        foreach (List<EffectController> ControllerList in m_effects.Values)
        {
            foreach (EffectController EffectController in ControllerList)
            {
                if (EffectController.gameObject.activeSelf)
                {
                    EffectController.Resume();
                }
            }
        }
    }


	/// <summary>
	/// デフォルトリストの取得
	/// </summary>
	/// <returns>The default list in battle.</returns>
	/// <param name="effList">Eff list.</param>
	public List<InitData> GetDefaultListInBattle(List<EffectFormat> effList)
	{
		List<InitData> list = new List<InitData> ();

        // Each EffectFormat becomes an entry whose ModelId is the name and whose Carry is the
        // target pool size.
        for (int i=0,l=effList.Count;i<l;i++)
        {
            EffectFormat ef = effList[i];
			list.Add(new InitData(ef.ModelId, ef.Carry));
		}
		return list;
	}

	/// <summary>
	/// 追加リストの取得
	/// </summary>
	/// <returns>The default list in battle.</returns>
	/// <param name="effList">Eff list.</param>
	public List<InitData> GetAddListInBattle(Dictionary<string,int> effDict)
	{
		List<InitData> list = new List<InitData> ();

		// The order follows Dictionary enumeration, and each value becomes the target pool size
		// for its key.
		foreach (var key in effDict.Keys) 
		{
			list.Add(new InitData(key, effDict[key]));
		}
		return list;
	}

	/// <summary>
	/// 初期化
	/// </summary>
	public void InitBattleEffectDefault()
	{
        // Rebuilds the pool from scratch from the static default list, because InitEffect clears
        // first. It keeps the DebugGUI layer, so instances keep their prefab layers.
        InitEffect(GetDefaultListInBattle(StaticGameVarbs.DefEffectList), GarbezaScreenManager.Layer.DebugGUI);
    }

	/// <summary>
	/// 初期化
	/// </summary>
	public void AddGachaEffectDefault()
	{
		// The name ends in _l, so this single instance is flagged as looping.
		AddEffect("eff_1203_0_l",1);
	}

	/// <summary>
	/// 初期化
	/// </summary>
	public List<InitData> GetTestListInBattle()
	{
        // eff_4621_0 and eff_5001_0 each appear twice. Once the first entry has been pooled with
        // 10, the later entry asking for 1 gives a negative IsEnough and adds nothing.
        List<InitData> list = new List<InitData>();
        list.Add(new InitData( "eff_2101_0", 10));
        list.Add(new InitData( "eff_2201_0", 10));
		list.Add(new InitData("eff_3001_0", 10));
		list.Add(new InitData("eff_4001_0", 10));
        list.Add(new InitData("eff_4101_0", 10));
        list.Add(new InitData("eff_4201_0", 10));
        list.Add(new InitData("eff_4301_0", 10));
        list.Add(new InitData("eff_4302_0", 10));
        list.Add(new InitData("eff_4303_0", 10));
        list.Add(new InitData("eff_4501_0", 10));
        list.Add(new InitData("eff_5001_0",    10));
		list.Add(new InitData("eff_4621_0",10));

		list.Add(new InitData("eff_7003_1",  1));
		list.Add(new InitData("eff_2623_0",  6));
        list.Add(new InitData("eff_4601_0",  1));
        list.Add(new InitData("eff_2601_0",  1));
        list.Add(new InitData("eff_2602_0",  1));
        list.Add(new InitData("eff_2603_0",  1));
		list.Add(new InitData("eff_2611_0",  1));
		list.Add(new InitData("eff_2612_0",  1));
		list.Add(new InitData("eff_2621_0",  1));
		list.Add(new InitData("eff_2622_0",  1));

        list.Add(new InitData("eff_3002_0",  1));
        list.Add(new InitData("eff_4611_0",  1));
        list.Add(new InitData("eff_4621_0",  1));
        list.Add(new InitData("eff_4631_0",  1));
        list.Add(new InitData("eff_4701_0",  1));
        list.Add(new InitData("eff_4702_0",  1));
        list.Add(new InitData("eff_4711_0",  1));
        list.Add(new InitData("eff_4712_0",  1));
        list.Add(new InitData("eff_4721_0",  1));
        list.Add(new InitData("eff_4722_0",  1));
        list.Add(new InitData("eff_4731_0",  1));
        list.Add(new InitData("eff_4741_0",  1));
        list.Add(new InitData("eff_5001_0",  1));
        list.Add(new InitData("eff_5002_0",  1));
		list.Add(new InitData("eff_5003_0",		1));
		list.Add(new InitData("eff_5011_0",    1));
		list.Add(new InitData("eff_5012_0",    1));

		list.Add(new InitData("eff_5021_0",    1));
		list.Add(new InitData("eff_5022_0",    1));
        list.Add(new InitData("eff_5023_0",    1));
        list.Add(new InitData("eff_6001_0",    1));
        list.Add(new InitData("eff_6002_0",    1));
        list.Add(new InitData("eff_6011_0",    1));
        list.Add(new InitData("eff_6012_0",    1));
        list.Add(new InitData("eff_6021_0",    1));
        list.Add(new InitData("eff_6022_0",    1));
        list.Add(new InitData("eff_6031_0",    1));
        list.Add(new InitData("eff_6041_0",    1));
        list.Add(new InitData("eff_6051_0",    1));
        list.Add(new InitData("eff_7001_0",    1));
        list.Add(new InitData("eff_7101_0",    1));
        list.Add(new InitData("eff_7102_0",    1));

        return list;
	}

    public void InitEffectDefaultForTest()
    {
        List<InitData> list = new List<InitData>();

        list.Add(new InitData("eff_0001_0", 4));
        list.Add(new InitData("eff_0002_0", 20));
        list.Add(new InitData("eff_0101_0_l", 1));
        list.Add(new InitData("eff_0102_0", 1));
        list.Add(new InitData("eff_0103_0", 1));
        list.Add(new InitData("eff_0104_0", 1));
        list.Add(new InitData("eff_0105_0_l", 1));
        list.Add(new InitData("eff_0106_0_l", 1));
        list.Add(new InitData("eff_0201_0_l", 3));
        list.Add(new InitData("eff_0901_0", 20));
        list.Add(new InitData("eff_1001_0_l", 2));
        list.Add(new InitData("eff_1002_0_l", 4));
        list.Add(new InitData("eff_1003_0_l", 4));
        list.Add(new InitData("eff_1101_0", 4));
        list.Add(new InitData("eff_1102_0_l",6));
        list.Add(new InitData("eff_1103_0", 2));
        list.Add(new InitData("eff_1104_0",    3));
        list.Add(new InitData("eff_1105_0_l", 1));
        list.Add(new InitData("eff_1203_0_l",  4));

        // InitEffect clears the existing pool first. AddEffect then tops it up without clearing,
        // so the two lists end up merged.
        InitEffect(list, GarbezaScreenManager.Layer.DebugGUI);

        AddEffect(GetTestListInBattle());
    }

    /// <summary>
    /// プレイヤーキャラクターエフェクト追加
    /// </summary>
    public void AddPlayerCharacterEffects()
    {
        // Adds to the existing pool without clearing it; names already pooled grow only up to
        // their new target count.
        AddEffect(GetAddListInBattle(StaticGameVarbs.AddEffectList));
    }
    
    public void AddEffectVeiwer(string a_effectId)
    {
        List<InitData> list = new List<InitData>();
        // With a target size of 1, this adds an instance only when the name has none yet.
        list.Add(new InitData(a_effectId, 1));
        AddEffect(list);
    }
}
