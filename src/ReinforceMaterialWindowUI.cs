/*
 * Holds ten material slots, fills them with icons for the selected reinforcement materials, and
 * flies those icons to a target with staggered starts. Awake must find every slot before
 * Initialize or ReInitialize will do anything. PlayAnimation and SkipAnimation act only on the
 * icons Initialize built.
 */
using UnityEngine;
using System.Collections.Generic;

public class ReinforceMaterialWindowUI : MonoBehaviour
{
	private const int     MaxMaterial     = 10;
	private const float   AddAnimDelaySec = 0.2f;

	private bool m_isCanInitialize = false;

	private GameObject[] m_iconRootObjList = new GameObject[ MaxMaterial ];
	private List<ReinforceMaterialIconUI> m_iconList = new List<ReinforceMaterialIconUI>();

	private static readonly Vector3 StartVec = new Vector3( 0f, 300f,  0f );
	private static readonly Vector3 EndVec   = new Vector3( 0f, -700f, 0f );

	public System.Action WindowClickCallback { private get; set; }

	void Awake()
	{
		GameObject iconAll = null;
		if( !Utility.FindChildNullCheck( this.transform, "IconAll", out iconAll ) ) return;
		for( int i = 0; i < MaxMaterial; i++ )
		{
			string childName = string.Format( "Material_{0:D2}", i + 1 );
			// Slot names run Material_01 to Material_10; one missing slot aborts Awake and leaves
			// the window uninitialized.
			if( !Utility.FindChildNullCheck( iconAll.transform, childName, out m_iconRootObjList[ i ] ) ) return;
		}

		m_isCanInitialize = true;
	}

	protected void OnClick()
	{
		if( WindowClickCallback != null ) WindowClickCallback();
		
		// SE再生
		Toolbox.Get<SoundManager>().PlaySe( "Play_se_0001" );
	}

	#region -------------------- public
	/// <summary>
	/// 初期化
	/// </summary>
	public void Initialize()
	{
		if( !m_isCanInitialize )
		{
			Console.LogError("Not Start Initialize");
			return;
		}

		// アイコン生成
		for( int i = 0; i < MaxMaterial; i++ )
		{
			bool isExist = false;
			if ( StaticGameVarbs.SelectMaterialItemList != null && i < StaticGameVarbs.SelectMaterialItemList.Count )
			{
				isExist = true;
			}

			if( isExist )
			{
				ItemData item = StaticGameVarbs.SelectMaterialItemList[ i ];

				ReinforceMaterialIconUI script = ReinforceMaterialIconUI.Create( m_iconRootObjList[ i ] );
				script.Initialize( item );

				m_iconList.Add( script );
			}

			// depthの設定
			GarbezaUIUtility.ZtoDepth( m_iconRootObjList[ i ], 0.0f );
		}
	}
	/// <summary>
	/// 再初期化
	/// </summary>
	public void ReInitialize()
	{
		if( !m_isCanInitialize )
		{
			Console.LogError("Not Initialize");
			return;
		}

		// 消す
		foreach( ReinforceMaterialIconUI script in m_iconList ) DestroyObject( script.gameObject );
		m_iconList.Clear();

		Initialize();
	}

	/// <summary>
	/// アニメーション再生
	/// </summary>
	/// <param name="finishCallback"></param>
	public void PlayAnimation( GameObject root, Vector3 targetLocalPos, System.Action<bool> finishCallback )
	{
		if( root == null )
		{
			Console.LogError("root = null");
			return;
		}

		float delayTime = 0.0f;

		// Shared by all callbacks: it counts up to the icon count in the loop, then each finished
		// icon counts it down and the one reaching zero reports true, so three icons report false,
		// false, true. With no icons, finishCallback is never called.
		int counter = 0;
		for( int i= 0; i < m_iconList.Count; i++ )
		{
			counter++;
			// Reparented so targetLocalPos and the curve are in root's local space.
			m_iconList[ i ].transform.parent = root.transform;
			m_iconList[ i ].PlayAnim( targetLocalPos, StartVec, EndVec, delayTime, () =>
			{
				bool isLastIcon = false;
				counter--;
				if( counter <= 0 ) isLastIcon = true;

				if( finishCallback != null ) finishCallback( isLastIcon );
			});

			// Start delays step by 0.2 s: 0, 0.2, 0.4 and so on.
			delayTime += AddAnimDelaySec;
		}
	}

	/// <summary>
	/// スキップ
	/// </summary>
	public void SkipAnimation()
	{
		for( int i= 0; i < m_iconList.Count; i++ )
		{
			m_iconList[ i ].Skip();
		}
	}
	#endregion
}
