using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;


public class SpriteStudioAnimUtility {
	/// <summary>
	/// change spriteStudio animation
	/// </summary>
	/// <param name="name">
	/// spriteStudio gameObject name.
	/// </param>
	/// <param name="animDataPath">
	/// spriteStudio animation path.
	/// </param>
	/// <param name="parent">
	/// spriteStudio gameObject parent object.
	/// </param>
	public static SsSprite CreateSSAnimObject(string name, string animDataPath, GameObject parent=null) {
		GameObject res = (GameObject)Resources.Load(animDataPath);
		if(res == null) {
			return null;
		}
		
		GameObject obj = GarbezaUIUtility.CreateGameObject (name, parent, res);
		SsSprite sprite = obj.GetComponent<SsSprite>();
		return sprite;
	}

	/// <summary>
	/// change SpritStudio animation from ssa.
	/// </summary>
	/// <param name="name">
	/// spriteStudio gameObject name.
	/// </param>
	/// <param name="animDataPath">
	/// spriteStudio ssa target file path.  (:target="resources:ssaPath")
	/// </param>
	/// <param name="parent">
	/// spriteStudio gameObject parent object.
	/// </param>
	public static SsSprite CreateSSAnimObjectFromSsa(string name, string animDataPath, GameObject parent=null) {
		//ssa取得
		SsAnimation animData = Resources.Load(animDataPath, typeof(SsAnimation)) as SsAnimation;			
	
		GameObject newObj = null;
		SsSprite sprite = null;
		
		newObj = GarbezaUIUtility.CreateGameObject(name,  parent, (GameObject)null);
		
		if(newObj != null)
		{
			sprite = newObj.AddComponent<SsSprite>();
			sprite.Animation = animData;
		}

		return sprite;

	}

	/// <summary>
	/// Craete SpriteStudio gameObject and play one animation
	/// </summary>
	/// <returns>
	/// The object once anim.
	/// </returns>
	/// <param name='name'>
	/// Name.
	/// </param>
	/// <param name='animDataPath'>
	/// Anim data path.
	/// </param>
	/// <param name='parent'>
	/// Parent.
	/// </param>
	public static bool CreateSSAnimObjectOnceAnim(string name, string animDataPath, GameObject parent=null) {
		SsSprite sprite = CreateSSAnimObject(name, animDataPath, parent);
		if( sprite ){
			sprite.PlayCount = 1;
			sprite.DestroyAtEnd = true;
			sprite.Play();
		}else{
			return false;
		}
		
		return true;
	}

	/// <summary>
	/// SpriteStudioアニメーションのテクスチャData切り替え
	/// </summary>
	/// <returns>
	/// 置き換えられたマテリアル
	/// </returns>
	/// <param name='spriteObject'>
	/// Ss sprite.
	/// </param>
	/// <param name='tex'>
	/// Tex.
	/// </param>
	/// <param name='duplicatesMatName'>
	/// 置き換え対象のマテリアル名
	/// </param>
	public static List<Material> ReplaceDuplicatesSSAnimMatListTexture2D(SsSprite spriteObject, Texture2D tex, string duplicatesMatName){
		var retList = new List<Material>();
		retList.Clear ();

		if (spriteObject == null) {
			return retList;
		}
		if( tex == null ){
			return retList;
		}
		if( String.IsNullOrEmpty(duplicatesMatName) ){
			return retList;
		}
		
		Dictionary<string, Material> reClon = new Dictionary<string, Material>();
		reClon.Clear ();
		
		for( int i = 0; i < spriteObject._materials.Length; ++i ){
			if( spriteObject._materials[i] != null ){
				
				var tmpMatName = spriteObject._materials[i].name;
				// One clone per distinct source material name. Parts sharing a material share the
				// clone.
				if (reClon.ContainsKey (tmpMatName)) {
					continue;
				}

				// Matching is by name prefix, so "Mat" also catches "MatB" and Unity's "Mat
				// (Instance)" names.
				if(tmpMatName.StartsWith(duplicatesMatName)){
					//初めてデータを追加
					Material newAnimMat = new Material(spriteObject._materials[i]);
					newAnimMat.mainTexture = tex;
					reClon.Add(tmpMatName, newAnimMat);
				}
			}
		}
		
		// マテリアルリストの差し替え
		if( reClon.Count > 0 ){
			// Starts at 1, skipping the part at index 0, the same way the other part loops do.
			for( int i = 1; i < spriteObject.PartResList.Length; ++i ){						
				SsPart sspart = spriteObject.GetPart( i );
				if( sspart != null ){
					
					var orgMat = sspart.GetMaterial();
					if(orgMat == null) continue;
					
					Material getMat = null;
					reClon.TryGetValue(orgMat.name, out getMat);
					
					if (getMat != null) {
						sspart.ChangeMaterial( getMat );
						// UVs are recomputed against the new texture size. They stay stretched to
						// the old atlas if that size is not updated.
						sspart.SetImageSize(tex.width, tex.height);
						sspart._res.CalcUVs(0, 0, 0, 0, false, 0, 0);
					} else {
						continue;
					}
				}
			}
			
			// The clones are handed back to the caller, who owns them and has to destroy them.
			retList.AddRange (reClon.Values);

		}
		
		return retList;

	}


	/// <summary>
	/// SpriteStudioアニメーションのテクスチャData切り替え
	/// </summary>
	/// <param name='spriteObject'>
	/// Ss sprite.
	/// </param>
	/// <param name='tex'>
	/// Tex.
	/// </param>
	/// <param name='orgTextureName'>
	/// Org texture name.
	/// </param>
	public static bool SetSSAnimTexture2D(SsSprite spriteObject, Texture2D tex, string orgTextureName=""){
		//nullチェック
		if (spriteObject == null) {
			return false;
		}
		if( tex == null ){
			return false;
		}

		//クローンしてマテリアルを置き換える
		Dictionary<string, Material> reClon = new Dictionary<string, Material>();
		reClon.Clear ();

		foreach( Material mat in spriteObject._materials ){
			if( mat != null ){
				// With no texture name given, every material is retargeted, keyed by shader name.
				// Two materials with the same shader collapse into one clone.
				if(orgTextureName == string.Empty){
					//置き換え対象が未指定なら、未作成のShaderを作成
					if( !reClon.ContainsKey (mat.shader.name) ) {
						Material newAnimMat = new Material(mat);
						newAnimMat.mainTexture = tex;
						reClon.Add( mat.shader.name, newAnimMat );
					}
				}else{
					//もしも置き換え対象のテクスチャで、なおか他のシェーダーが登録されていないなら作成
					if( !reClon.ContainsKey (mat.shader.name) && mat.mainTexture != null && mat.mainTexture.name.Equals( orgTextureName ) ) {
						Material newAnimMat = new Material(mat);
						newAnimMat.mainTexture = tex;
						reClon.Add( mat.shader.name, newAnimMat );
					}
				}
			}
		}
		
		// マテリアルリストの差し替え
		for( int i = 1; i < spriteObject.PartResList.Length; ++i ) {
			SsPart sspart = spriteObject.GetPart( i );
			if( sspart ){
			
				var orgMat = sspart.GetMaterial();
				if(orgMat == null) continue;

				if(orgTextureName.Length > 0){
					// Parts whose texture has no name-bearing texture (null) are not filtered out
					// and still receive the clone.
					if( orgMat.mainTexture != null 
					   && orgTextureName.CompareTo( orgMat.mainTexture.name ) != 0 ) {
						continue;
					}
				}
			
				Material getMat = null;
				reClon.TryGetValue(orgMat.shader.name, out getMat);
				
				if (getMat != null) {
					sspart.ChangeMaterial( getMat );
					sspart.SetImageSize(tex.width, tex.height);
					sspart._res.CalcUVs(0, 0, 0, 0, false, 0, 0);
				} else {
					continue;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// SpriteStudioアニメーションのテクスチャData切り替え
	/// </summary>
	/// <param name='spriteObject'>
	/// Ss sprite.
	/// </param>
	/// <param name='atlasName'>
	/// atlasName.
	/// </param>
	/// <param name='orgTextureName'>
	/// Org texture name.
	/// </param>
	public static bool SetSSAnimTexture(SsSprite spriteObject, string atlasName, string orgTextureName=""){
		Console.LogError ("SpriteStudioAnimUtility : underconstruction", true);
		return false;
	}
	
	/// <summary>
	/// SpriteStudioパーツの切り替え(アトラスno利用用)
	/// </summary>
	/// <returns>
	/// 新しく生成したマテリアル
	/// </returns>
	/// <param name='sspart'>
	/// Ss part.
	/// </param>
	/// <param name='texData'>
	/// Tex data.
	/// </param>
	public static Material SetSSAnimPartTexture(SsPart sspart, Texture2D texData) {
		if (sspart == null) {
			return null;
		}
		
		//Textureチェック
		if( texData == null ){
			return null;
		}
		
		// マネージャがなければ処理を中断
		if( sspart._mgr == null ) {
			return null;
		}
		
		// パーツのChangeMaterialListがヌル場合生成
		if( sspart._mgr.mChangeMaterialList == null ) {
			sspart._mgr.mChangeMaterialList = new Dictionary<string, Material>();
		}
		
		//パーツのクローンされた材質を取得 or 生成
		Material mateClone;
		// The cache is keyed by the renderer's material name. Reading Renderer.material creates a
		// per-renderer instance in Unity.
		if(sspart._mgr.mChangeMaterialList.ContainsKey (sspart._mgr.GetComponent<Renderer>().material.name))
		{
			sspart._mgr.mChangeMaterialList.TryGetValue( sspart._mgr.GetComponent<Renderer>().material.name, out mateClone );
			if( mateClone == null || mateClone.mainTexture != texData ) {
				mateClone = new Material(sspart._mgr.GetComponent<Renderer>().material);
			}
		}else{
			mateClone = new Material(sspart._mgr.GetComponent<Renderer>().material);
		}
		
		//テクスチャをセット
		mateClone.mainTexture = texData;
		
		//新たなクローンした材質を登録
		bool res = sspart._mgr.mChangeMaterialList.ContainsKey(mateClone.name);
		if( !res ) {											// 存在しない
			sspart._mgr.mChangeMaterialList.Add(mateClone.name, mateClone );
		}
		sspart.ChangeMaterial( mateClone );
		
		sspart.SetImageSize(texData.width, texData.height);
		sspart._res.CalcUVs( 0, 0, 0, 0, false, 0, 0 );

		return mateClone;
	}
	
	/// <summary>
	/// SpriteStudioパーツの切り替え(アトラスno利用用)
	/// </summary>
	/// <param name='sspart'>
	/// Ss part.
	/// </param>
	/// <param name='atlasName'>
	/// atlasName.
	/// </param>
	public static Material SetSSAnimPartTexture(SsPart sspart, string atlasName) {
		Console.LogError ("SpriteStudioAnimUtility : underconstruction", true);
		return null;
	}
	
	/// <summary>
	/// remove sspart texture.
	/// </summary>
	/// <param name="sspart"></param>
	public static bool RemoveSSAnimTexture(SsPart sspart){
		if (sspart == null) {
			return false;
		}
		
		var mat = sspart.GetMaterial();
		if( mat != null ) {
			// Unloads only the texture asset. The material itself stays in place.
			Resources.UnloadAsset( mat.mainTexture );
		}

		return true;
	}
	
	
	///<summary>
	/// SpriteStudioアニメーションに彩度変更処理
	/// </summary>
	/// <returns>
	/// 新しく生成したMaterialのリスト
	/// </returns>
	/// <param name='spriteObject'>
	/// スプライトスタジオのアニメーション
	/// </param>
	/// <param name='targetCol'>
	/// 割り当てたい色
	/// </param>
	/// <param name='strParts'>
	/// 除外したいパーツの名前
	/// </param>
	public static Dictionary<string, Material> SetSSAnimColor(SsSprite spriteObject, Color targetCol, string[] strParts=null){
		if( spriteObject == null ){
			return null;
		}
		
		// マテリアルリストの解放
		spriteObject.DestroyMaterialList ();
		
		// ChangeMaterialしたパーツのマテリアルに新しい彩度のマテリアルをセットする
		{
			//変更用のマテリアル(先
			Material newMat;
			Material node;
			Color col;
			//指定の彩度は本来の彩度 * 2
			SsShaderType newShaderType = SsShaderManager.EnumToType(
				/* カラーブレンド */SsColorBlendOperation.Non, 
				/* アルファブレンド */SsAlphaBlendOperation.Mix, 
				/* マテリアルカラー */SsMaterialColorBlendOperation.Mul );
			
			//元のリストからデータ参照して新規生成
			foreach( Material mateOrigin in spriteObject._materials ){
				if( mateOrigin == null ){
					continue;
				}
				//生成ずみならskip
				if( spriteObject.mChangeMaterialList.Count > 0 ){
					// Two source materials with the same name share one colour clone. The second
					// one is skipped.
					spriteObject.mChangeMaterialList.TryGetValue(mateOrigin.name, out node );
					if( node != null ) {
						continue;
					}
				}
				
				//新規
				newMat = new Material( mateOrigin );
				newMat.shader = SsShaderManager.Get( newShaderType, false );
				// RGB is halved because the Mul material blend doubles it. For example, a target
				// of 1.0 is stored as 0.5 and renders at about 1.0. Alpha is passed through
				// unchanged.
				col.r = targetCol.r / 2.0f;
				col.g = targetCol.g / 2.0f;
				col.b = targetCol.b / 2.0f;
				col.a = targetCol.a;
				newMat.color = col;
				
				spriteObject.mChangeMaterialList.Add( mateOrigin.name, newMat );
			}
		}
		
		// マテリアルリストの差し替え
		for( int i = 1; i < spriteObject.PartResList.Length; ++i ) {
			SsPart sspart = spriteObject.GetPart( i );
			if( sspart ){
				//マテリアルがないなら除外
				if(sspart.GetMaterial() == null) continue;
				
				//除外リストが指定されていて、かつ一致するパーツなら除外
				if(strParts != null){
					bool findEq = false;
					foreach(string targetName in strParts){
						// Exclusion uses exact part names, and every entry in the list is checked.
						if( targetName.CompareTo( sspart._res.Name ) == 0 ){
							findEq = true;
						}
					}
					if( findEq ){
						continue;
					}
				}
				
				//変更後の材質取得
				Material getMat;
				spriteObject.mChangeMaterialList.TryGetValue(sspart.GetMaterial().name, out getMat);
				
				if (getMat != null) {
					sspart.ChangeMaterial( getMat );
				} else {
					continue;
				}
			}
		}
		
		//変更結果は次回Updateまたは下記関数を直接呼ぶと更新される
		spriteObject.UpdateAlways (true);
		
		return spriteObject.mChangeMaterialList;
	}
	
	/// <summary>
	/// Destroies the material list.
	/// </summary>
	/// <param name='materialList'>
	/// Material list.
	/// </param>
	public static void DestroyMaterialList(Dictionary<string, Material> materialList)
	{
		if( materialList != null ){
			foreach (Material mat in materialList.Values) {
				if( mat != null ){
					// Uses deferred Destroy, so the materials stay valid until the end of the
					// frame.
					UnityEngine.Object.Destroy( mat );
				}
			}
			materialList.Clear();
		}
	}
	
	/// <summary>
	/// SetSSUVRect
	/// </summary>
	/// <param name="part"></param>
	/// <param name="iX"></param>
	/// <param name="iY"></param>
	/// <param name="iW"></param>
	/// <param name="iH"></param>
	public static void SetSSUVRect( SsPart part, int iX, int iY, int iW, int iH, bool  autoUpdate=true ){
		if( part == null ) {
			return;
		}
		// UV 値を直接変更する ( 1.9.7 追加 )
		part.SetUVDirectly( iX, iY, iW, iH, autoUpdate );
	}
	
	/// <summary>
	/// SetSSUVRect
	/// </summary>
	/// <param name="part"></param>
	/// <param name="spriteName"></param>
	/// <param name="autoUpdate"></param>
	public static bool SetSSUVRect( SsPart part, string spriteName, bool autoUpdate = true ){
		Console.LogError("SpriteStudioAnimUtility : underconstruction", true);
		return false;
	}
	
	/// <summary>
	/// Sets the SS part offset X.
	/// </summary>
	/// <param name="part">ssアニメ上のパーツ名</param>
	/// <param name="spriteName">sprite名</param>
	/// <param name="offsetX">設定したいX</param>
	/// <param name="offsetY">設定したいY</param>
	public static bool SetSSPartOffsetXY( SsPart part , string spriteName, int offsetX, int offsetY){
		Console.LogError("SpriteStudioAnimUtility : underconstruction", true);
		return false;
	}


	public static bool SetSSPartSize(SsPart part, string spriteName, int orgW, int orgH){
		Console.LogError ("SpriteStudioAnimUtility : underconstruction", true);
		return false;
	}
	
	public static bool SetSSPartSize(SsPart part, Rect newRect, int orgW, int orgH){
		Console.LogError ("SpriteStudioAnimUtility : underconstruction", true);
		return false;
	}

	/// <summary>
	/// Changes the texture.
	/// </summary>
	/// <param name='ssSprite'>
	/// spriteStudioObject.
	/// </param>
	/// <param name='texture'>
	/// Texture. 切り替えたい画像
	/// </param>
	public static void ChangeTexture(SsSprite ssSprite, Texture2D texture)
	{
		foreach (SsImageFile image in ssSprite.Animation.ImageList) {
			if (image == null)
				continue;
			
			string filename = Path.GetFileNameWithoutExtension(image.path);
			// Every image in the animation gets the same texture. Its size is copied so UV math
			// uses the new dimensions.
			image.texture = texture;
			image.width = image.texture.width;
			image.height = image.texture.height;
			
			//マテリアル自体も置き換える
			SetSSAnimTexture2D(ssSprite, texture, filename);
			
		}
	}
}
