/*
 * Holds the parts of one character model, its head, body and optional right and left weapons,
 * together with the gender, weapon and idle types that animation names are built from. Renderers
 * are fetched once in the constructors so callers can reach them without a component lookup. The
 * animation players read these values on every call, so the setters and SetWeaponActive change
 * which clips are chosen next.
 */
using UnityEngine;

/// <summary>
/// キャラクターモデルのデータ管理クラス
/// アニメーションプレイヤークラスに渡すためのデータ保持
/// </summary>
public class ModelBean
{
	// Idle種類
	private	IdleAnimType	idleType;

	// 性別
	private GenderType	genderType;
	
	// 武器種類
	private WeaponType	weaponType;

	// Head
	private	GameObject	head;
	
	// Body
	private GameObject	body;
	
	// 武器R/L
	private	GameObject	weapon_r;
	private	GameObject	weapon_l;

	// レンダラー
	private	Renderer	headRenderer;
	private	Renderer	bodyRenderer;
	private	Renderer	weaponRRenderer;
	private	Renderer	weaponLRenderer;


	/// コンストラクタ
	/// <param name="genderType">性別</param>
	/// <param name="head">頭</param>
	/// <param name="body">体</param>
	/// <param name="weaponType">武器種類</param>
	/// <param name="idleType">Idleでモーションタイプ</param>
	public ModelBean( GenderType genderType, WeaponType weaponType, GameObject head, GameObject body, IdleAnimType idleType = 0 )
	{
		this.idleType	=	idleType;
		this.genderType	=	genderType;
		this.weaponType	=	weaponType;
		this.head		=	head;
		this.body		=	body;
		
		// Rendererをキープ
		headRenderer = head.transform.GetComponent<Renderer>();
		// head and body must be non-null here; this constructor leaves both weapons and their
		// renderers null.
		bodyRenderer = body.transform.GetComponent<Renderer>();	
	}
	
	/// コンストラクタ
	/// <param name="genderType">性別</param>
	/// <param name="head">頭</param>
	/// <param name="body">体</param>
	/// <param name="weaponType">武器種類</param>
	/// <param name="weaponR">武器右</param>
	/// <param name="weaponL">武器左</param>
	/// <param name="idleType">Idleでモーションタイプ</param>
	public ModelBean( GenderType genderType, WeaponType weaponType, GameObject head, GameObject body, GameObject weaponR, GameObject weaponL, IdleAnimType idleType = 0 )
	{
		this.idleType	=	idleType;
		this.genderType		=	genderType;
		this.weaponType		=	weaponType;
		this.head		=	head;
		this.body		=	body;
		this.weapon_r		=	weaponR;
		this.weapon_l		=	weaponL;
		// Rendererをキープ
		this.headRenderer = head.transform.GetComponent<Renderer>();
		this.bodyRenderer = body.transform.GetComponent<Renderer>();
		
		// Each weapon is optional, and a null weapon leaves its renderer null.
		if( weaponR != null )
		{
			weaponRRenderer = weaponR.transform.GetComponent<Renderer>();
		}

		if( weaponL != null )
		{
			weaponLRenderer = weaponL.transform.GetComponent<Renderer>();
		}
	}
	
	// 武器の表示/非表示
	public void SetWeaponActive( bool tf )
	{
		// Only the right weapon's name is kept for the type lookup below; the left weapon is shown
		// or hidden but never affects the type.
		string	weaponName = string.Empty;
		
		if( weapon_r != null )
		{
			weaponName = weapon_r.name;
			// activeSelf is the object's own flag, so SetActive is called only when that flag
			// differs, even under an inactive parent.
			if( weapon_r.activeSelf != tf )
			{
				weapon_r.SetActive( tf );
			}
		}
		
		if( weapon_l != null )
		{
			if( weapon_l.activeSelf != tf )
			{
				weapon_l.SetActive( tf );
			}
		}
		
		// Hiding sets WeaponType.None so later animation names are built without a weapon; showing
		// re-derives the type from the right weapon's name, replacing whatever the constructor was
		// given.
		if( tf == false ) 
		{
			weaponType = WeaponType.None;
		}
		else
		{
			// 武器名から、検索
			weaponType = ModelStaticData.GetWeaponType(weaponName);
		}
	}
	
	
	//******************************************************
	// アクセサ
	//******************************************************
	// Idleタイプ
	public IdleAnimType IdleType
	{
		get{ return idleType; }
		set{ idleType = value; }
	}

	// 性別タイプ
	public GenderType GenderType
	{
		get{ return genderType; }
		set{ genderType = value; }
	}

	// 武器タイプ
	public WeaponType WeaponType
	{
		get{ return weaponType; }
		set{ weaponType = value; }
	}
	
	// BodyGameObject
	public GameObject Body
	{
		get{ return body; }
		set{ body = value; }
	}
	
	// HeadGameObject
	public GameObject Head
	{
		get{ return head; }
		set{ head = value; }
	}

	// BodyRenderer
	public Renderer BodyRenderer
	{
        get { return bodyRenderer; }
        set { bodyRenderer = value; }
	}

	// HeadRenderer
	public Renderer HeadRenderer
	{
        get { return headRenderer; }
        set { headRenderer = value; }
	}
	
	// 武器右
	public GameObject WeaponR
	{
		get{ return weapon_r; }
		set{ weapon_r = value; }
	}

	// 武器左
	public GameObject WeaponL
	{
		get{ return weapon_l; }
		set{ weapon_l = value; }
	}
	
	// 武器右レンダラー
	public Renderer WeaponRRenderer
	{
		get{ return weaponRRenderer; }
		set{ weaponRRenderer = value; }
	}

	// 武器左レンダラー
	public Renderer WeaponLRenderer
	{
		get{ return weaponLRenderer; }
		set{ weaponLRenderer = value; }
	}
}
