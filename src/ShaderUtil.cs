/*
 * Gathers the materials of scene GameObject hierarchies and applies bulk property and shader
 * changes to them. Collection either returns plain Material lists or wraps each renderer's
 * material in a MaterialShaderSet that records the object name and keeps the material's current
 * shader in slot 0, skipping objects whose names contain an exclude substring. AttachShader and
 * AttachShaderDictionary fill further slots without touching the material, and SetShader with a
 * slot index later switches the material to that slot, so index 0 brings back the collected shader
 * as long as slot 0 is left alone. BaseRimInfoList captures rim values in list order so that
 * SetRimInfo can write them back entry by entry.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShaderUtil
{
	#region Utility

	/// <summary>
	/// Logs the count and then each material name; a null list logs nothing.
	/// </summary>
	public static void Print(List<Material> aCon)
	{
		if(aCon==null)
			return;

		Console.Log("NumMat: " + aCon.Count);
		foreach(Material mat in aCon)
			Console.Log( mat.name );
	}

	public static void Print(List<MaterialShaderSet> aCon)
	{
		if(aCon==null)
			return;

		Console.Log("NumMat: " + aCon.Count);
		foreach(MaterialShaderSet set in aCon)
		{
			if(set.mMat==null)
				continue;

			string name = set.mMat.name;
			// Appends every non-null shader among slots 0 to 4 to the material name, giving lines
			// such as "Body m0: A m1: B".
			for(int i=0; i!=5; ++i)
			{
				if(set.mShader[i]!=null)
					name = name + " m" + i + ": " + set.mShader[i].name;
			}
			Console.Log(name);
		}
	}
	public static void PrintMaterialName(string aName)
	{
		// Goes through CollectMaterials, so an empty name covers every root hierarchy and any
		// other name only the first object with exactly that name; shader names are logged, not
		// material names.
		List<Material> mat = CollectMaterials(aName);
		foreach(Material each in mat)
		{
			if(each.shader!=null)
				Console.Log(each.shader.name);
		}
	}

	/// <summary>
	/// Switches each material to its stored shader in slot aIndex. Sets with no material, no shader
	/// array, an index at or past Count, or an empty slot are logged and left unchanged. Example:
	/// with Count 2, index 1 applies mShader[1], while index 2 logs "Shader Count Over2/2".
	/// </summary>
	public static void SetShader(List<MaterialShaderSet> aCon, int aIndex)
	{
		if(aCon==null)
			return;

		foreach(MaterialShaderSet set in aCon)
		{
			if(set.mMat==null)
				Console.Log("Material == null");
			else if(set.mShader==null)
				Console.Log("Shader[] == null");
			else if(aIndex>=set.Count)
				Console.Log("Shader Count Over" + aIndex + "/" + set.Count);
			else
			{			
				Shader shader = set.mShader[aIndex];

				if(shader==null)
					Console.Log("Shader == null index = " + aIndex + " shName = " + 
						            set.mShader[0].name + " MatName = " + 
						            set.mMat.name);
				else
					set.mMat.shader = shader;
			}
		}
	}

	/// <summary>
	/// Writes one named color to every set's material; the null checks made in SetRimInfo are not
	/// made here or in SetFloat, SetVector and SetTexture for sets.
	/// </summary>
	public static void SetColor(string aName, List<MaterialShaderSet> aList, Color aColor)
	{
		if(aList==null)
			return;

		foreach(MaterialShaderSet set in aList)
		{
			set.mMat.SetColor( aName, aColor );
		}
	}
	public static void SetColor(string aName, List<Material> aList, Color aColor)
	{
		if(aList==null)
			return;
		
		foreach(Material mat in aList)
		{
			mat.SetColor( aName, aColor );
		}
	}

	public static void SetFloat(string aName, List<MaterialShaderSet> aList, float aValue)
	{
		if(aList==null)
			return;

		foreach(MaterialShaderSet set in aList)
		{
			set.mMat.SetFloat( aName, aValue );
		}
	}

	/// <summary>
	/// Writes one color, power and offset through _RimColor, _RimPower and _RimOffset to every
	/// material, as returned by BaseRimInfo. A null list or info changes nothing, and sets without
	/// a material are skipped.
	/// </summary>
	public static void SetRimInfo(List<MaterialShaderSet> aList, ref MaterialRimInfo aInfo)
	{
		if(aList==null)
			return;

		if(aInfo==null)
			return;

		foreach(MaterialShaderSet set in aList)
		{
			if(set.mMat==null) continue;

			Material mat = set.mMat;
			mat.SetColor ("_RimColor", aInfo.mColor);
			mat.SetFloat ("_RimPower", aInfo.mPower);
			mat.SetFloat ("_RimOffset", aInfo.mOffset);
		}
	}

	/// <summary>
	/// Paired form: entry i of aInfo goes to the material of set i, the layout that BaseRimInfoList
	/// returns.
	/// </summary>
	public static void SetRimInfo(List<MaterialShaderSet> aList, ref List<MaterialRimInfo> aInfo)
	{
		if(aList==null)
			return;

		if(aInfo==null)
			return;

		// On a count mismatch the entries can't be paired by index, so nothing at all is written.
		if(aList.Count!=aInfo.Count)
			return;

		int max = aList.Count;
		for(int i=0; i!=max; ++i)
		{
			MaterialShaderSet set = aList[i];
			if(set.mMat==null)
				continue;

			MaterialRimInfo inInfo = aInfo[i];
			// Null entries stand for materials that had no rim values when captured, so those
			// materials keep their current values.
			if(inInfo==null)
				continue;

			Material mat = set.mMat;
			mat.SetColor ("_RimColor", inInfo.mColor);
			mat.SetFloat ("_RimPower", inInfo.mPower);
			mat.SetFloat ("_RimOffset", inInfo.mOffset);
		}
	}	
	public static void SetFloat(string aName, List<Material> aList, float aValue)
	{
		if(aList==null)
			return;
		
		foreach(Material mat in aList)
		{
			mat.SetFloat( aName, aValue );
		}
	}


	public static void SetVector(string aName, List<MaterialShaderSet> aList, Vector4 aValue)
	{
		if(aList==null)
			return;

		foreach(MaterialShaderSet set in aList)
		{
			set.mMat.SetVector( aName, aValue );
		}
	}

	public static void SetTexture(string aName, List<MaterialShaderSet> aList, Texture aValue)
	{
		if(aList==null)
			return;
		
		foreach(MaterialShaderSet set in aList)
		{
			set.mMat.SetTexture( aName, aValue );
		}
	}

	public static void SetTexture(string aName, List<Material> aList, Texture aValue)
	{
		if(aList==null)
			return;
		
		foreach(Material mat in aList)
		{
			mat.SetTexture( aName, aValue );
		}
	}

	public static void SetShader(List<Material> aList, Shader aShader)
	{
		if(aList==null)
			return;

		foreach(Material mat in aList)
		{
			mat.shader = aShader;
		}
	}

	/// <summary>
	/// Looks up each material's current shader name in aMap. Materials with no shader, with a name
	/// absent from the map, or with a name mapped to null keep their shader. Example: a map holding
	/// only "A" changes only materials whose shader is named "A".
	/// </summary>
	public static void ChangeShader(List<Material> aList, Dictionary<string, Shader> aMap)
	{
		if(aList==null)
			return;
		
		if(aMap==null)
			return;
		
		foreach(Material mat in aList)
		{
			string name = mat.shader==null? null : mat.shader.name;
			if(name==null)
				continue;
			
			Shader newShader = null;
			if(aMap.TryGetValue(name, out newShader)==false)
				continue;
			
			if(newShader!=null)
				mat.shader = newShader;
		}	
	}

	#endregion Utility

	#region Functions

	public static List< Material > CollectAllMaterials()
	{
		// Starts only from root objects (no parent), since the recursion reaches their
		// descendants.
		GameObject[] gameObjects = Object.FindObjectsOfType(typeof(GameObject)) as GameObject[];
		List< Material > mat = new List< Material >();
		
		foreach(var gameObject in gameObjects)
		{
			if(gameObject.transform.parent == null)
			{
				_CollectMaterials( gameObject, ref mat );
			}
		}
		
		return mat;
	}
	
	public static List< Material > CollectMaterials(string aName)
	{
		GameObject[] gameObjects = Object.FindObjectsOfType(typeof(GameObject)) as GameObject[];
		List< Material > mat = new List< Material >();
		
		// Only the empty string selects the whole scene; a null name goes to the name search and
		// matches no object.
		if(aName==string.Empty)
		{
			foreach(var gameObject in gameObjects)
			{
				if(gameObject.transform.parent == null)
				{
					_CollectMaterials( gameObject, ref mat );
				}
			}
		}
		else
		{
			foreach(var gameObject in gameObjects)
			{
				if(IsSameName(gameObject, aName))
				{
					_CollectMaterials( gameObject, ref mat );
					// Only the first match in FindObjectsOfType order is collected.
					break;
				}
			}
		}
			
		return mat;
	}
	
	public static void CollectMaterials(GameObject aObj, ref List< Material > aList)
	{
		// Adds this object's material, then for each child either recurses when it has children or
		// adds a leaf child's material directly. Null materials are not added, and reading
		// .material gives each renderer its own instance.
		if(aObj.GetComponent<Renderer>() != null)
		{
			Material mat = aObj.GetComponent<Renderer>().material;
			if(mat!=null)
				aList.Add( mat );
		}
		
		foreach (Transform child in aObj.transform)
		{
			// Recurse
			if(child.childCount > 0)
				CollectMaterials(child.gameObject, ref aList);
			else if(child.gameObject.GetComponent<Renderer>() != null)
			{
				Material mat = child.gameObject.GetComponent<Renderer>().material;
				if(mat!=null)
					aList.Add( mat );
			}

		}		
	}

	// 예외적으로 셰이더 교체하지 않아야 하는 머테리얼 예외 처리.
	public static void CollectMaterials(GameObject aObj, ref List<MaterialShaderSet> aList, string aExcludeName)
	{
		// Wraps the single name in an array so both overloads share _CollectMaterials.
		string[] names = new string[1];
		names[0] = aExcludeName;

		_CollectMaterials(aObj, ref aList, names);
	}	
	public static void CollectMaterials(GameObject aObj, ref List<MaterialShaderSet> aList, string[] aExcludeNames = null)
	{
		_CollectMaterials(aObj, ref aList, aExcludeNames);
	}

	// 셰이더 정보를 포함한 게임 오브젝트에서 재질 정보를 모두 가져옴.
	public static List<MaterialShaderSet> CollectAllMaterials2()
	{
		// Same root walk as CollectAllMaterials, but it builds MaterialShaderSet entries and
		// excludes nothing.
		GameObject[] gameObjects = Object.FindObjectsOfType(typeof(GameObject)) as GameObject[];
		List< MaterialShaderSet > mat = new List< MaterialShaderSet >();
		
		foreach(var gameObject in gameObjects)
		{
			if(gameObject.transform.parent == null)
			{
				_CollectMaterials( gameObject, ref mat, null );
			}
		}
		
		return mat;
	}
	
	public static List<MaterialShaderSet> CollectMaterials2(string aName)
	{
		GameObject[] gameObjects = Object.FindObjectsOfType(typeof(GameObject)) as GameObject[];
		List< MaterialShaderSet > mat = new List< MaterialShaderSet >();
		
		if(aName==string.Empty)
		{
			foreach(var gameObject in gameObjects)
			{
				if(gameObject.transform.parent == null)
				{
					_CollectMaterials( gameObject, ref mat, null );
				}
			}
		}
		else
		{
			foreach(var gameObject in gameObjects)
			{
				if(IsSameName(gameObject, aName))
				{
					_CollectMaterials( gameObject, ref mat, null );
					break;
				}
			}
		}
		
		return mat;
	}

	public static void ChangeShader(List<MaterialShaderSet> aList, Dictionary<string, Shader> aMap)
	{
		if(aList==null)
			return;
		
		if(aMap==null)
			return;
		
		foreach(MaterialShaderSet set in aList)
		{
			if(set.mMat==null)
				continue;
			
			string name = set.mMat.shader==null? null : set.mMat.shader.name;
			if(name==null)
				continue;
			
			Shader newShader = null;
			if(aMap.TryGetValue(name, out newShader)==false)
				continue;
			
			if(newShader!=null)
				set.mMat.shader = newShader;
		}	
	}

	/// <summary>
	/// Stores the shader mapped from each material's current shader name into slot aShaderIndex
	/// without changing the material; SetShader(list, aShaderIndex) applies it later. The index
	/// must lie within each set's mShader array.
	/// </summary>
	public static void AttachShaderDictionary(List<MaterialShaderSet> aList, Dictionary<string, Shader> aMap, int aShaderIndex)
	{
		if(aList==null)
			return;
		
		if(aMap==null)
			return;
		
		foreach(MaterialShaderSet set in aList)
		{
			if(set.mMat==null)
				continue;
			
			string name = set.mMat.shader==null? null : set.mMat.shader.name;
			if(name==null)
				continue;
			
			Shader newShader = null;
			if(aMap.TryGetValue(name, out newShader)==false)
				continue;
			
			if(newShader!=null)
				set.mShader[aShaderIndex] = newShader;
		}	
	}

	// 쉐이더를 교체하지 않고 보관만 한다.
	public static void AttachShader(List<MaterialShaderSet> aList, Shader aShader, int aShaderIndex)
	{
		// Puts the same shader into slot aShaderIndex of every set, leaving the material's active
		// shader as it is.
		if(aList==null)
			return;
		
		if(aShader==null)
			return;
		
		foreach(MaterialShaderSet set in aList)
		{
			if(set.mMat==null)
				continue;
			
			// Sets whose material has no shader are skipped and receive nothing in the slot.
			string name = set.mMat.shader==null? null : set.mMat.shader.name;
			if(name==null)
				continue;

			set.mShader[aShaderIndex] = aShader;		
		}	
	}

	public static void UpdateExclude( List<MaterialShaderSet> aList, string[] aExcludes)
	{
		Console.Log("UpdateExclude : " + aExcludes);

		// Walks from the end, so removing an entry doesn't shift the entries not yet visited.
		if(aList==null || aExcludes==null)
			return;

		for(int i=aList.Count-1; i>=0; --i)
		{
			MaterialShaderSet set = aList[i];
			if(_IsExistIndexOfName(set.mName, ref aExcludes))
			{
				Console.Log("** EXCLUDE ** : " + set.mName);
				aList.Remove(set);
			}
		}
	}

	#endregion Functions

	#region Cached Recursive Process (Local)

	private static bool IsSameName(GameObject aGameObject, string aSameName)
	{
		// Exact, case-sensitive comparison of the whole name.
		return aGameObject.name == aSameName;
	}
	
	// @WARNING!!! Material를 인스턴스화 시킴 
	private static void _CollectMaterials(GameObject aGameObject, ref List<Material> rOut)
	{
		if(aGameObject.GetComponent<Renderer>() != null)
		{
			Material mat = aGameObject.GetComponent<Renderer>().material;
			rOut.Add( mat );
		}
		
		foreach (Transform child in aGameObject.transform)
		{
			// Recurse
			if(child.childCount > 0)
				_CollectMaterials(child.gameObject, ref rOut);
			
			if(child.gameObject.GetComponent<Renderer>() != null)
			{
				Material mat = child.gameObject.GetComponent<Renderer>().material;
				rOut.Add( mat );
			}			
		}		
	}

	/// <summary>
	/// True when any non-empty entry occurs as a substring of aObjName, e.g. "Eye" matches
	/// "Head_EyeL". A null array or one holding only null or empty entries gives false, so nothing
	/// is excluded.
	/// </summary>
	private static bool _IsExistIndexOfName(string aObjName, ref string[] aNames)
	{
		if(aNames==null)
			return false;

		foreach(string name in aNames)
		{
			if(name == null || name == string.Empty) continue;

			if( aObjName.IndexOf(name) >= 0)
				return true;
		}


		return false;
	}

	// @WARNING!!! Material를 인스턴스화 시킴 
	private static void _CollectMaterials(GameObject aGameObject, ref List<MaterialShaderSet> rOut, string[] aExcludeNames = null)
	{
		// 예외 처리
		if(aGameObject.GetComponent<Renderer>() != null && !_IsExistIndexOfName(aGameObject.name, ref aExcludeNames))
		{
			Material mat = aGameObject.GetComponent<Renderer>().material;

			MaterialShaderSet set = new MaterialShaderSet();
			set.mMat = mat;
			set.mName = aGameObject.name;
			// Slot 0 keeps the shader the material had when collected, which SetShader(list, 0)
			// switches back to.
			set.mShader[0] = mat.shader;
			rOut.Add( set );
		}

		foreach (Transform child in aGameObject.transform)
		{
			// An excluded child is skipped together with its whole subtree.
			if(_IsExistIndexOfName(child.gameObject.name, ref aExcludeNames))
				continue;

			// Recurse
			if(child.childCount > 0)
				_CollectMaterials(child.gameObject, ref rOut, aExcludeNames);
			
			if(child.gameObject.GetComponent<Renderer>() != null)
			{
				Material mat = child.gameObject.GetComponent<Renderer>().material;

				MaterialShaderSet set = new MaterialShaderSet();
				set.mMat = mat;
				set.mName = child.gameObject.name;
				set.mShader[0] = mat.shader;
				rOut.Add( set );
			}			
		}		

	}

	// Base rim infomation
	public static MaterialRimInfo BaseRimInfo(ref List<MaterialShaderSet> aList)
	{
		if(aList==null)
			return null;

		// Returns the values of the first material that has either property; later materials are
		// ignored, and null comes back when none has them.
		foreach(MaterialShaderSet set in aList)
		{
			if(set.mMat==null) continue;
			
			Material mat = set.mMat;

			// _RimColor is tested first, so a material with both property sets reports its rim
			// values.
			if(mat.HasProperty("_RimColor")==true)
			{
				return new MaterialRimInfo () 
				{ 
					mColor = mat.GetColor ("_RimColor"),
					mPower = mat.GetFloat ("_RimPower"),
					mOffset = mat.GetFloat ("_RimOffset"),
				};		
			}
			// 기존 리멤버에서 사용하던 쉐이더로 변환 지원해줌
			else if(mat.HasProperty("_Color")==true)
			{
				return new MaterialRimInfo () 
				{ 
					mColor = mat.GetColor ("_Color"),
					mPower = mat.GetFloat ("_Power"),
					mOffset = mat.GetFloat ("_Offset"),
				};		
			}
		}
		return null;
	}

	// Base rim info각각의 재질별로 대응하는 림정보 목록을 리턴
	public static List<MaterialRimInfo> BaseRimInfoList(ref List<MaterialShaderSet> aList)
	{
		if(aList==null)
			return null;

		// Entries stay aligned with aList by index, which SetRimInfo(list, list) relies on.
		List<MaterialRimInfo> ret = new List<MaterialRimInfo>();
		int cnt = 0;
		foreach(MaterialShaderSet set in aList)
		{
			if(set.mMat==null)
			{
				// The null placeholder keeps later entries at the same index as their sets.
				ret.Add(null);
				continue;
			}
			
			Material mat = set.mMat;
			
			if(mat.HasProperty("_RimColor")==true)
			{
				MaterialRimInfo info = new MaterialRimInfo () ;
				info.mColor = mat.GetColor ("_RimColor");
				info.mPower = mat.GetFloat ("_RimPower");
				info.mOffset = mat.GetFloat ("_RimOffset");
				ret.Add(info);
				cnt++;
			}
			// 기존 리멤버에서 사용하던 쉐이더로 변환 지원해줌
			else if(mat.HasProperty("_Color")==true)
			{
				MaterialRimInfo info = new MaterialRimInfo () ;
				info.mColor = mat.GetColor ("_Color");
				info.mPower = mat.GetFloat ("_Power");
				info.mOffset = mat.GetFloat ("_Offset");
				ret.Add(info);
				cnt++;
			}
			else
			{
				ret.Add(null);
			}
		}
		// cnt counts real entries, so a list of only nulls becomes null. Example: three sets where
		// the middle material has neither property give [info, null, info] with cnt 2.
		return cnt==0? null : ret;
	}

	#endregion Cached Recursive Process (Local)
}
