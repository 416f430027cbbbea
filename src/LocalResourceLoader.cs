/*
 * Loads prefabs from Resources by joining a fixed folder path with a name and instantiating the
 * result at a given position and rotation, with Load choosing the folder and loader by
 * ResourceType. Player, Enemy, Unit and Stage loads create a new renamed instance on every call.
 * Animation and Unit_Anim loads keep their first instance in animCache and hand that same object
 * back afterwards. Stage picks one of two folders from GameSettings.isShow3DModel.
 */
using UnityEngine;
using System.Collections.Generic;

public class LocalResourceLoader : MonoBehaviour {
	/// <summary>
	/// ローカル読み込みリソースタイプ
	/// </summary>
	public enum ResourceType
	{
		//プレイヤーキャラクター
		Player,
		//敵キャラクター
		Enemy,
		//アニメーション
		Animation,
		//ステージ
		Stage,
		Unit,
		Unit_Anim

	};
	
	/// <summary>
	/// プレイヤーロード先パス
	/// </summary>
	const string PATH_PLAYER = "TorleZa/Resources/Character/Prefabs/";
	
	const string PATH_ANIMATION = "TorleZa/Resources/Character/Animation/";
	
	const string PATH_STAGE_1 = "TorleZa/Resources/Stage/Prefabs/05/FldB0500/";
	const string PATH_STAGE_2 = "Texture/";

	/// <summary>
	/// Unlike the player, animation and first stage paths, these two have no "TorleZa/Resources/"
	/// prefix.
	/// </summary>
	const string PATH_UNIT = "Character/Prefabs/";
	const string PATH_UNIT_ANIMATION = "Character/Animation/";

	/// <summary>
	/// Shared by Animation and Unit_Anim; Animation entries are keyed by name and Unit_Anim entries
	/// by their full path, so the two types stay apart. Start must run before any animation load, or this is
	/// still null.
	/// </summary>
	private Dictionary<string, Object> animCache;
	
	void Start()
	{
		animCache = new Dictionary<string, Object>();
	}
	
	/// <summary>
	/// Returns null for a type with no case or when the resource is not found; the Enemy case loads
	/// from the player folder through LoadPlayer.
	/// </summary>
	public Object Load(ResourceType type, string name, Vector3 vector, Quaternion identity)
	{
		Object resource = null;

		switch (type)
		{
			case ResourceType.Player:
				resource = LoadPlayer(name, vector, identity);
				break;
			case ResourceType.Enemy:
				resource = LoadPlayer(name, vector, identity);
				break;
			case ResourceType.Animation:
				resource = LoadAnimation(name, vector, identity);
				break;
			case ResourceType.Stage:
				if(GameSettings.isShow3DModel)
				{
					resource = LoadStage(PATH_STAGE_1, name, vector, identity);
				}
				else
				{
					resource = LoadStage(PATH_STAGE_2, name, vector, identity);
				}
				break;
			case ResourceType.Unit:
				resource = LoadUnit(name, vector, identity);
				break;
			case ResourceType.Unit_Anim:
				resource = LoadUnitAnimation(name, vector, identity);
				break;
		}
		
		return resource;
	}
	
	/// <summary>
	/// The caller passes the full Resources path, and the clone is named after name rather than the
	/// path, so path "Character/Prefabs/a" with name "hero" gives an object called "hero".
	/// </summary>
	public Object LoadObject(string path, string name, Vector3 vector, Quaternion identity)
	{
		
		Object 							_object = null;
		Object							_tempObject = null;

		_tempObject	= Resources.Load(path);
		
		if (_tempObject != null)
		{
			_object = Instantiate(_tempObject, vector, identity);
			// Renaming drops Unity's "(Clone)" suffix, so the object carries the plain name.
			_object.name = name;
		}
		return _object;
	}
	
	/// <summary>
	/// プレイヤーを返却します
	/// この時点でオブジェクトを生成します
	/// </summary>
	/// <returns>The player.</returns>
	/// <param name="name">Player name.</param>
	private Object LoadPlayer(string name, Vector3 vector, Quaternion identity)
	{
		Object 							_player = null;
		Object							_resource = null;

		_resource	= Resources.Load(PATH_PLAYER + name);

		if (_resource != null)
		{
			_player = Instantiate(_resource, vector, identity);
			_player.name = name;
		}

		return _player;
	}

	private Object LoadUnit(string name, Vector3 vector, Quaternion identity)
	{
		Object 							_player = null;
		Object							_resource = null;

		// Follows the same steps as LoadPlayer, against the unit folder.
		_resource	= Resources.Load(PATH_UNIT + name);

		if (_resource != null)
		{
			_player = Instantiate(_resource, vector, identity);
			_player.name = name;
		}

		return _player;
	}
	
	private Object LoadUnitAnimation(string name, Vector3 vector, Quaternion identity)
	{
		// A cache hit returns the instance created on the first call, ignoring the vector and
		// identity of later calls; that cached object keeps its "(Clone)" name because it is never
		// renamed.
		if (animCache.ContainsKey(PATH_UNIT_ANIMATION + name))
		{
			return animCache[PATH_UNIT_ANIMATION + name];
		}
		
		Object _player = null;
		Object _resource = null;
		
		_resource = Resources.Load(PATH_UNIT_ANIMATION + name);
		
		if (_resource != null)
		{
			_player = Instantiate(_resource, vector, identity);
			// Only successful loads are cached, so a missing resource goes back to Resources.Load
			// on every call.
			animCache[PATH_UNIT_ANIMATION + name] = _player;
		}
		
		return _player;
	}
	
	
	private Object LoadAnimation(string name, Vector3 vector, Quaternion identity)
	{
		// Keyed by the bare name, with the same cache-hit behaviour as LoadUnitAnimation.
		if (animCache.ContainsKey(name))
		{
			return animCache[name];
		}
		
		Object _player = null;
		Object _resource = null;
		
		_resource = Resources.Load(PATH_ANIMATION + name);
		
		if (_resource != null)
		{
			_player = Instantiate(_resource, vector, identity);
			animCache[name] = _player;
		}
		
		return _player;
	}
	
	//stage=========
	private Object LoadStage(string path, string name, Vector3 vector, Quaternion identity)
	{
		Object 							_stage = null;
		Object							_resource = null;

		// path is one of the two stage folders chosen in Load, so the same name resolves under
		// whichever folder the 3D-model setting picks.
		_resource	= Resources.Load(path + name);

		if (_resource != null)
		{
			_stage = Instantiate(_resource, vector, identity);
			_stage.name = name;
		}
		return _stage;
	}
	
}
