/*
 * Loads assets from asset bundles fetched through the AssetBundleManager held by Toolbox, where
 * each asset is looked up under the same name as its bundle. Most methods also instantiate that
 * asset at a given position and rotation. The three-argument LoadBundleObject is the shared base:
 * the texture methods call it first, then find a named child in the new instance and assign a
 * Texture2D as the main texture of its renderer's material, usually loaded from a second bundle
 * named texName plus the texture suffix. The effect method instead instantiates a supplied prefab
 * and writes a shared effect texture into a child's shared materials.
 */
using UnityEngine;

public class AssetBundleObjLoader : MonoBehaviour {
	/// <summary>
	/// These are suffixes appended to names, not prefixes: a texture bundle and its asset are both
	/// named texName + "_tex", and a model's textured child is named bundleName + "_mdl".
	/// </summary>
	public const string texturePrefix = "_tex";
	public const string modelPrefix = "_mdl";
	const string materialPrefix = "_mat";
	const string effectTexture = "eff";

	/// <summary>
	/// Resolved through Toolbox on every access rather than kept in a field.
	/// </summary>
	AssetBundleManager ABManager { get { return Toolbox.Get<AssetBundleManager>(); } }
	/// <summary>
	/// Loads the asset named like its bundle as type T without instantiating it, and returns null
	/// with a logged error when the manager has no bundle of that name.
	/// </summary>
	public T		LoadBundle<T>				(string bundleName) where T : Object
	{
		AssetBundle _bundle = null;

		_bundle = ABManager.GetBundle(bundleName);

		if(_bundle != null)
		{
			Console.Log(string.Format("LoadBundlePrefab: [{0}] bundleName = {1}",_bundle, bundleName),true);
			return _bundle.LoadAsset<T>(bundleName);
		}
		Console.LogError(bundleName + " LoadBundle Error!! ",true);
		return null;	
	}
	
	/// <summary>
	/// Returns the un-instantiated asset named like its bundle, typed only as Object.
	/// </summary>
	public Object	LoadBundleObject			(string bundleName)
	{
		Object 							_object = null;
		
		AssetBundle _bundle = ABManager.GetBundle(bundleName);
		Console.Log(string.Format("LoadBundlePrefab: [{0}] bundleName = {1}",_bundle, bundleName),true);
		_object = _bundle.LoadAsset(bundleName);	
		
		return _object;
	}

	/// <summary>
	/// Instantiates the bundle's same-named asset at vector and identity, then renames the clone to
	/// bundleName, which drops Unity's "(Clone)" suffix so that later lookups by the model's name
	/// match. Returns null silently when the bundle is missing, and with a warning when the asset
	/// is missing.
	/// </summary>
	public Object	LoadBundleObject			(string bundleName, Vector3 vector, Quaternion identity)
	{
		Object 							_object = null;
		Object							_tempObject = null;

		AssetBundle _bundle = ABManager.GetBundle(bundleName);
		if(_bundle != null)
		{
			_tempObject	= _bundle.LoadAsset(bundleName);

			if (_tempObject != null)
			{
				_object = Instantiate(_tempObject, vector, identity);
				_object.name = bundleName;
			}
			else
			{
				Console.LogWarning("LoadBundleObject: " + bundleName + " = Null !!!",true);
			}
		}
		
		return _object;
	}

	/// <summary>
	/// テクスチャを貼ったGameObjectを返却します
	/// </summary>
	/// <returns>The <see cref="UnityEngine.GameObject"/>.</returns>
	/// <param name="bundleName">Bundle name.</param>
	/// <param name="texName">Tex name.</param>
	/// <param name="vector">Vector.</param>
	/// <param name="identity">Identity.</param>
	public GameObject LoadBundleGameObjectWithTex(string bundleName,string texName, Vector3 vector, Quaternion identity)
	{
		// The as-cast yields null when the instantiated asset is not a GameObject, which skips the
		// texturing step.
		GameObject _model = LoadBundleObject(bundleName,vector,identity) as GameObject;
		if(_model != null)
		{
			AssetBundle _texBundle = ABManager.GetBundle(texName + texturePrefix);
			// The textured child is looked up by the name bundleName + "_mdl", so bundle "abc"
			// needs a child "abc_mdl".
			GameObject target = _model.transform.FindChild(bundleName + modelPrefix).gameObject;
			// Reading .material gives this renderer its own material instance, so other objects
			// that share the original material keep their texture.
			target.GetComponent<Renderer>().material.mainTexture = _texBundle.LoadAsset<Texture2D> (texName + texturePrefix);
		}
		return _model;
	}

	/// <summary>
	/// テクスチャを貼ったGameObjectを返却します
	/// </summary>
	/// <returns>The <see cref="UnityEngine.GameObject"/>.</returns>
	/// <param name="bundleName">Bundle name.</param>
	/// <param name="tex">Tex.</param>
	/// <param name="vector">Vector.</param>
	/// <param name="identity">Identity.</param>
	public GameObject LoadBundleGameObjectWithTex(string bundleName,Texture tex, Vector3 vector, Quaternion identity)
	{
		GameObject _model = LoadBundleObject(bundleName,vector,identity) as GameObject;
		if(_model != null)
		{
			// Same child lookup as the string overload, but the caller supplies the texture, so no
			// texture bundle is fetched.
			GameObject target = _model.transform.FindChild(bundleName + modelPrefix).gameObject;
			target.GetComponent<Renderer>().material.mainTexture = tex;
		}
		return _model;
	}

	/// <summary>
	/// テクスチャを貼ったGameObjectを返却します
	/// </summary>
	/// <returns>The <see cref="UnityEngine.GameObject"/>.</returns>
	/// <param name="bundleName">Bundle name.</param>
	/// <param name="texName">Tex name.</param>
	/// <param name="vector">Vector.</param>
	/// <param name="identity">Identity.</param>
	public GameObject LoadBundleUnitObjectWithTex(string bundleName, string texName, Vector3 vector, Quaternion identity)
	{
		GameObject _model = LoadBundleObject(bundleName, vector, identity) as GameObject;
		if (_model != null)
		{
			// UnitSetChildrenTex returns the same instance it is given, after texturing the
			// matching children.
			_model = UnitSetChildrenTex(_model, texName);
		}
		return _model;
	}
	/// <summary>
	/// Applies one texture, from the bundle texName + "_tex", to each direct child whose name
	/// contains the model's own name and is exactly 19 characters long; other children keep their
	/// material. Models from the three-argument LoadBundleObject already carry bundleName as their
	/// name.
	/// </summary>
	public GameObject UnitSetChildrenTex(GameObject UnitModel, string texName)
	{
		var UnitTexBundle = ABManager.GetBundle(texName + texturePrefix);
		Texture2D UnitTexture = UnitTexBundle.LoadAsset<Texture2D>(texName + texturePrefix);
		// Enumerating a Transform visits only direct children, not deeper descendants.
		foreach (Transform child in UnitModel.transform)
		{
			if (child.name.IndexOf(UnitModel.name) > -1 && child.name.Length == 19)
			{
				GameObject Target = child.gameObject;
				if (Target != null)
				{
					Target.GetComponent<Renderer>().material.mainTexture = UnitTexture;
				}
			}
		}
		return UnitModel;
	}

	


	/// <summary>
	/// テクスチャを貼ったGameObjectを返却します
	/// </summary>
	/// <returns>The <see cref="UnityEngine.GameObject"/>.</returns>
	/// <param name="bundleName">Bundle name.</param>
	/// <param name="texName">Tex name.</param>
	/// <param name="vector">Vector.</param>
	/// <param name="identity">Identity.</param>
	public GameObject LoadBundleCastleObjectWithTex(string bundleName, string texName, Vector3 vector, Quaternion identity)
	{
		// Works like LoadBundleGameObjectWithTex, but also handles a "_mdl" child that has
		// sub-objects and textures a separate shadow child.
		GameObject _model = LoadBundleObject(bundleName, vector, identity) as GameObject;
		if (_model != null)
		{
			AssetBundle _texBundle = ABManager.GetBundle(texName + texturePrefix);
			GameObject target = _model.transform.FindChild(bundleName + modelPrefix).gameObject;
			if (target != null)
			{
				// With sub-objects, every material of every renderer under the child, the child
				// included, gets the texture through renderer.materials, which hands back
				// per-renderer copies; without sub-objects only the child's own first material is
				// set.
				if (target.transform.childCount > 0)
				{
					//複数テクスチャで訪れている場合有ｗ
					Texture2D _texBundle2 = _texBundle.LoadAsset<Texture2D>(texName + texturePrefix);

					Renderer[] renderers = target.GetComponentsInChildren<Renderer>();

					foreach (Renderer renderer in renderers)
					{
						foreach (Material material in renderer.materials)
						{
							if (material == null)
							{
								Console.LogWarning("Not Mat!! " + renderer.name,true);
							}
							else
							{
								material.mainTexture = _texBundle2;
							}
						}
					}
				}
				else
				{
					target.GetComponent<Renderer>().material.mainTexture = _texBundle.LoadAsset<Texture2D>(texName + texturePrefix);
				}

				//影テクスチャを張る
				string shadowBundleName = bundleName + "_shdw_tex";
				// The shadow bundle and asset use the full bundle name plus "_shdw_tex", but the
				// shadow child uses only its first seven characters, so "abcdefgh12" looks for the
				// child "abcdefg_shdw_mdl".
				string shadowModelName = bundleName.Substring(0, 7) + "_shdw_mdl";
				AssetBundle _shdwBundle = ABManager.GetBundle(shadowBundleName);
				GameObject shadowTarget = _model.transform.FindChild(shadowModelName).gameObject;
				shadowTarget.GetComponent<Renderer>().material.mainTexture = _shdwBundle.LoadAsset<Texture2D>(shadowBundleName);
			}
		}
		return _model;
	}

	/// <summary>
	/// エフェクトの貼るテクスチャを指定
	/// </summary>
	public GameObject LoadBundleEffectWithTex(string bundleName, Object prefab)
	{
		// Instantiates the given prefab at the prefab's own stored position and rotation;
		// bundleName here only selects the texture type and the child name, and no bundle is
		// loaded under it.
		GameObject _gameObject = Instantiate(prefab) as GameObject;

		if (_gameObject != null)
		{
			int _texType = ModelStaticData.GetEffectTexType(bundleName);

			// Only effects whose type from ModelStaticData is below 2 get the shared "eff_tex"
			// texture; the others are returned just as instantiated.
			if (_texType < 2)
			{
				var split = bundleName.Split('_');
				// The child name is the first two underscore-separated parts of bundleName
				// followed by "atlas", so "eff_fire_01" gives "eff_fire_atlas".
				string child_name = string.Format("{0}_{1}_{2}", split[0], split[1], "atlas");

				AssetBundle _texBundle = ABManager.GetBundle("eff_tex");

				GameObject target = _gameObject.transform.FindChild(child_name).gameObject;

				if (target != null)
				{
					Texture2D eff_base = _texBundle.LoadAsset<Texture2D>("eff_tex");
					Renderer[] renderers = target.GetComponentsInChildren<Renderer>();
					foreach (Renderer renderer in renderers)
					{
						// sharedMaterials are the material assets themselves, so this texture
						// change reaches every object that uses those materials, not just this
						// instance.
						foreach (Material material in renderer.sharedMaterials)
						{
							if (material == null)
							{
								Console.LogWarning("Not Mat!! " + renderer.name,true);
							}
							else
							{
								material.mainTexture = eff_base;
							}
						}
					}
				}
			}
		}

		return _gameObject;
	}

	/// <summary>
	/// ガチャアイテム用テクスチャを返却します
	/// </summary>
	/// <returns>The <see cref="UnityEngine.GameObject"/>.</returns>
	/// <param name="bundleName">Bundle name.</param>
	/// <param name="texName">Tex name.</param>
	/// <param name="vector">Vector.</param>
	/// <param name="identity">Identity.</param>
	public GameObject LoadBundleItemBoxObjectWithTex(string bundleName, string texName, Vector3 vector, Quaternion identity)
	{
		GameObject _model = LoadBundleObject(bundleName, vector, identity) as GameObject;
		if (_model != null)
		{
			AssetBundle _texBundle = ABManager.GetBundle(texName + texturePrefix);
			Texture2D _tex = _texBundle.LoadAsset<Texture2D>(texName + texturePrefix);

			// For the item box, "_1" is inserted before the model suffix, so bundle "box" looks
			// for the child "box_1_mdl".
			GameObject target = _model.transform.FindChild(bundleName + "_1" + modelPrefix).gameObject;
			if (target != null)
			{
				target.GetComponent<Renderer>().material.mainTexture = _tex;
			}
		}
		return _model;
	}

}
