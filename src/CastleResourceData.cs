using System;
using UnityEngine;

//城の読み込み
public class CastleResourceData
{
	//インスタンス変数
	/// <summary> キャッスルアニメ </summary>
	public Animation CastleAnim { get; set; }
	
	/// <summary> モデルコントロール </summary>
	public GameObject CastleModel { get; set; }
	
	/// <summary> シャドウ </summary>
	public GameObject ShadowModel { get; set; }

	// ゲームオブジェ
	public static GameObject CacheGameObj { get; private set; }

	/// <summary>
	/// Works like the character cache: a single shared holder, created lazily by the first
	/// constructor, for castle and shadow models.
	/// </summary>
	public CastleResourceData(){
		if (CacheGameObj == null) {
			CacheGameObj = new GameObject();
			CacheGameObj.name = "CastleCacheManager";
		}
	}

	/// <summary>
	/// シーン切り替え時に破棄されるリソースを隠し、破棄されないように移動やアニメの破棄を行う。
	/// </summary>
	public void SceneReleaseResource(){
		if(CastleModel == null){
			Console.LogWarning("CastleResourceData CastleModel  = null ");
			return;
		}
		//モデルを隠して、シーンが破棄されないようにヒエラルキー変更
		CastleModel.SetActive(false);
		CastleModel.transform.SetParent(CacheGameObj.transform, false);

		if(ShadowModel == null){
			return;
		}
		ShadowModel.SetActive(false);
		ShadowModel.transform.SetParent(CacheGameObj.transform, false);
	}

	/// <summary>
	/// 全リソース破棄
	/// </summary>
	public void DestroyResource()
	{
		UnityEngine.Object.Destroy(ShadowModel);
		UnityEngine.Object.Destroy(CastleModel);
		CastleModel = null;
		ShadowModel = null;
		CastleAnim = null;
	}

	//=================================================
	//キャッシュ配置用GameObjの破棄処理
	//=================================================
	/// <summary>
	///  キャッシュ配置用GameObjの破棄処理
	/// </summary>
	public static void CacheGameObjDestroy()
	{
		// The castle entry is destroyed first so its models are gone before the holder.
		if(StaticGameVarbs.CastleResource != null){
			StaticGameVarbs.CastleResource.DestroyResource();
		}
		// CastleResource is cleared, then the castle holder is destroyed if it exists.
		StaticGameVarbs.CastleResource = null;
		if (CacheGameObj == null) {
			return;
		}
		UnityEngine.Object.Destroy(CacheGameObj);
	}
}
