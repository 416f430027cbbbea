/*
 * Drives a draggable 2D map texture. Awake downloads four map-area bundles, loads one Texture2D
 * from each into a dictionary, then releases the bundles. Init must run to find the input, texture
 * and shield children and to compute the pan bounds. Update does nothing until the textures are
 * loaded; after that it eases the local position toward TargetPos and clamps it into those bounds.
 * Dragging and the Focus methods only change TargetPos, so every move goes through that easing and
 * clamp, while PlayForward and PlayReverse hold IsAnimation true until the alpha tween ends.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class Map2DAnimation : MonoBehaviour
{
	const	int				StageNumMax		= 4;
	const	string			MapBundleName	= "map_area_";
	InputPartsUI			m_input			= null;
	UITexture				m_2DMap			= null;
	TimeManager				m_timeManager	= null;

			/// <summary>
			/// Pan limits for the local position. Init sets them from the texture size, and
			/// MapCollision clamps against them.
			/// </summary>
			Vector3			m_moveMaxPos	= new Vector3();
			Vector3			m_moveMinPos	= new Vector3();

	/// <summary>
	/// Keyed by bundle name, such as map_area_01. It is filled once the downloads complete and is
	/// read by SetMapTex.
	/// </summary>
	Dictionary<string, Texture2D> MapTexDict = new Dictionary<string, Texture2D>();

	[SerializeField]
			float			m_chaseSpeed	= 6.0f;
	[SerializeField]
			float			m_dragSpeed		= 2.5f;

	List<string>			m_bundleList	= new List<string>();

	protected AssetBundleManager AssetBundleManager
	{
		get { return Toolbox.Get<AssetBundleManager>(); }
	}

	protected ModelCreator Creator
	{
		get { return Toolbox.Get<ModelCreator>(); }
	}

	protected TimeManager TiManager
	{
		get
		{
			if( m_timeManager == null )
			{
				m_timeManager	= Toolbox.Get<TimeManager>();
			}

			return m_timeManager;
		}
	}

	///	<summary>2Dアニメーション中？</summary>
	public bool IsAnimation					{ get; private set; }
	///	<summary>Mapが初期化完了してるかどうか？</summary>
	public bool IsMapInitialize				{ get; private set; }

	///	<summary>入力を遮断するやつ</summary>
	public GameObject	Shield				{ get; private set; }
	///	<summary>アルファアニメーションの参照用</summary>
	public TweenAlpha	TwAlpha				{ get; set; }

	///	<summary>移動先</summary>
	public Vector3		TargetPos			{ get; private set; }
	///	<summary>ひとつ前の移動先</summary>
	public Vector3		TargetOldPos		{ get; private set; }

	///	<summary>カメラのFocusPointを基準に移動</summary>
	public Vector3		FocusPoint			{ get; set; }

	void Awake()
	{
		string mapBundleName = MapBundleName;

		for( int stageCounter = 0; stageCounter < StageNumMax; stageCounter++ )
		{
			// Pads the one-based index to two digits, so the names run from map_area_01 to
			// map_area_04. SetMapTex rebuilds the same keys from an AgeType value.
			m_bundleList.Add( mapBundleName + (stageCounter + 1).ToString().PadLeft(2, '0') );
		}

		AssetBundleManager.Download
		(
			m_bundleList.ToArray(),
			(AssetBundle[] bundles) =>
			{
				// Textures are loaded only when the manager's download count reaches its maximum;
				// otherwise this call does nothing.
				if( AssetBundleManager.DownloadCount == AssetBundleManager.DownloadCountMax )
				{
					for( int bundleCounter = 0; bundleCounter < m_bundleList.Count; bundleCounter++ )
					{
						Texture2D texture2D = Creator.GetAssetBundleLoader().LoadBundle<Texture2D>( m_bundleList[bundleCounter] );
						MapTexDict[m_bundleList[bundleCounter]] = texture2D;
					}

					IsMapInitialize = true;

					// Runs after IsMapInitialize is set, because ReleaseBundle refuses to run
					// before that, and only after every texture is stored.
					ReleaseBundle();
				}
			},
			() =>
			{
				Console.LogError( "Error Map Tex Load", true );
			},
			".bndl"
		);

		IsAnimation = false;
	}

	public void FocusForward( Vector3 pos )
	{
		// The previous target is kept for FocusReverse. With FocusPoint at (0,0,0) and pos at
		// (100,50,0), the new target is (-100,-50,0), which brings pos under the focus point.
		TargetOldPos	= TargetPos;
		Vector3	deltaPos = FocusPoint - pos;
		TargetPos		= deltaPos;
	}

	public void FocusSetPos( Vector3 pos )
	{
		Vector3	deltaPos = FocusPoint - pos;
		TargetPos = deltaPos;
		// Unlike FocusForward, this jumps there at once without easing; MapCollision still clamps
		// the position on the next Update.
		this.gameObject.transform.localPosition = TargetPos;
	}

	public void FocusReverse()
	{
		// Only one step back is kept, so calling this twice leaves the same target.
		TargetPos = TargetOldPos;
	}

	public void SetMapTex( AgeType type )
	{
		if( IsMapInitialize == false )
		{
			Console.LogWarning( "Not MapInitialize", true );
			return;
		}

		string mapBundleName = string.Empty;
		// Only AgeType values 1 to 4 produce a loaded key; any other value reaches the error
		// below.
		mapBundleName = MapBundleName + ((int)type).ToString().PadLeft( 2, '0' );

		if( MapTexDict.ContainsKey(mapBundleName) == false )
		{
			Console.LogError( "Not MapTexName!!", true );
			return;
		}

		m_2DMap.mainTexture = MapTexDict[mapBundleName];
	}

	void Update()
	{
		if( IsMapInitialize == false )
		{
			return;
		}

		float dt = TiManager.Dt();

		// The lerp factor is speed times frame time. For example, 6 × 0.016 gives about 0.096, so
		// roughly a tenth of the remaining distance is covered per frame. Lerp clamps the factor
		// to 1, so a long frame snaps straight to the target.
		gameObject.transform.localPosition = Vector3.Lerp( gameObject.transform.localPosition, TargetPos, m_chaseSpeed * dt );

		MapCollision();
	}

	/// <summary>
	/// クラスの初期化
	/// </summary>
	/// <returns></returns>
	public bool Init()
	{
		GameObject child = null;

		if( Utility.ComponentNullCheck<InputPartsUI>( gameObject, out m_input ) == false )													return false;
		// Sets the target to the current position plus the drag scaled by m_dragSpeed; a drag of
		// (10,-4) adds (25,-10).
		m_input.DragCallback = (InputPartsUI inp, Vector2 vec2) => {
																		Vector3 vec = gameObject.transform.localPosition;
																		vec.x += vec2.x * m_dragSpeed;
																		vec.y += vec2.y * m_dragSpeed;
																		TargetPos = vec;
																	};
		if( Utility.FindChildAndComponentNullCheck<UITexture>(gameObject, "MapBG", out m_2DMap) == false )										return false;

		//	基準解像度と座標の差
		m_moveMaxPos.x = (m_2DMap.width -  GarbezaUIResolution.BaseSize.x) * 0.5f;
		// Each limit is half the amount the texture exceeds the base resolution on that axis. A
		// 2000-wide texture on a 1280 base lets x range from -360 to 360. If the texture is
		// smaller than the base, max falls below min and MapCollision ends at min.
		m_moveMinPos.x = -(m_2DMap.width -  GarbezaUIResolution.BaseSize.x) * 0.5f;
		m_moveMaxPos.y = (m_2DMap.height - GarbezaUIResolution.BaseSize.y) * 0.5f;
		m_moveMinPos.y = -(m_2DMap.height - GarbezaUIResolution.BaseSize.y) * 0.5f;

		if( Utility.FindChildNullCheck(gameObject.transform, "Shield", out child) == false )													return false;
		Shield = child;
		// The shield starts hidden.
		Shield.SetActive( false );


		return true;
	}

	void MapCollision()
	{
		// Clamps the actual position, not TargetPos, so a target beyond the bounds is pulled back
		// every frame.
		Vector3 pos = gameObject.transform.localPosition;

		//	最大位置判定
		if( pos.x > m_moveMaxPos.x )
		{
			pos.x = m_moveMaxPos.x;
		}
		//	最小位置判定
		if( pos.x < m_moveMinPos.x )
		{
			pos.x = m_moveMinPos.x;
		}

		//	最大位置判定
		if( pos.y > m_moveMaxPos.y )
		{
			pos.y = m_moveMaxPos.y;
		}
		//	最小位置判定
		if( pos.y < m_moveMinPos.y )
		{
			pos.y = m_moveMinPos.y;
		}

		gameObject.transform.localPosition = pos;
	}

	public void ReleaseTexDict()
	{
		foreach( Texture2D texture in MapTexDict.Values )
		{
			// Destroys each loaded texture; the dictionary entries remain.
			UnityEngine.Object.Destroy( texture );
		}
	}

	public void ReleaseBundle()
	{
		if( IsMapInitialize == false )
		{
			Console.LogError( "Not Initialize", true );
			return;
		}
		
		// Clearing the list makes later calls do nothing.
		if( m_bundleList.Count > 0 )
		{
			AssetBundleManager.Release( m_bundleList.ToArray() );
			m_bundleList.Clear();
		}
	}

	public void PlayForward( Action FinishCallback = null )
	{
		IsAnimation = true;

		EventDelegate	get = new EventDelegate( () =>
			{
				if( FinishCallback != null )
				{
					FinishCallback();
				}

				// IsAnimation is cleared only after the caller's callback returns.
				IsAnimation = false;
			} );

		// Fires once, then is removed from the tween's finish handlers.
		get.oneShot = true;
		TwAlpha.SetOnFinished( get );
		TwAlpha.PlayForward();	
	}

	public void PlayReverse( Action FinishCallback = null )
	{
		IsAnimation = true;

		EventDelegate get = new EventDelegate( () =>
			{
				if( FinishCallback != null )
				{
					FinishCallback();
				}

				IsAnimation = false;
			} );

		get.oneShot = true;
		TwAlpha.SetOnFinished( get );
		TwAlpha.PlayReverse();	
	}
}
