/*
 * Holds fixed data for skill 009: three lists of range offsets, each paired by index with a shake
 * time. The data is built at start and then registered with the current scene.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkillManager : MonoBehaviour {
	
	/// <summary>
	/// Each inner list holds offsets on the X/Z plane with Y always 0, and entry i pairs with
	/// skill009_shakeTimeList[i].
	/// </summary>
	List<List<Vector3>> skill009_rangeList;
	List<float> skill009_shakeTimeList;
	
	// Use this for initialization
	void Start () {
		Init ();
		Toolbox.Get<SceneManager>().CurrentScene.Set(this);
	}
	void Init(){
		InitSkill009 ();
	}
	
	void InitSkill009(){
		skill009_rangeList = new List< List<Vector3> >();
		skill009_shakeTimeList = new List<float> ();
		List<Vector3> rangeList1 = new List<Vector3>();
		rangeList1.Add (new Vector3 (-4, 0, 2));
		rangeList1.Add (new Vector3 (-3, 0, -2));
		rangeList1.Add (new Vector3 (3, 0, -1));
		List<Vector3> rangeList2 = new List<Vector3>();
		rangeList2.Add (new Vector3 (2, 0, 3));
		rangeList2.Add (new Vector3 (-5, 0, 2));
		rangeList2.Add (new Vector3 (-3, 0, -1));
		List<Vector3> rangeList3 = new List<Vector3> ();
		rangeList3.Add (new Vector3 (-2, 0, 2));
		rangeList3.Add (new Vector3 (-1, 0, 2));
		rangeList3.Add (new Vector3 (2, 0, 0));
		
		
		
		// Add order sets the index, so the third range pairs with the longer 0.4 shake.
		skill009_rangeList.Add (rangeList1);
		skill009_rangeList.Add (rangeList2);
		skill009_rangeList.Add (rangeList3);
		skill009_shakeTimeList.Add(0.15f);
		skill009_shakeTimeList.Add(0.15f);
		skill009_shakeTimeList.Add(0.4f);
	}

	/// <summary>
	/// Index must be below GetSkill009RangeCount, which is 3, or the list indexer throws.
	/// </summary>
	public float GetSkill009ShakeTime(int index){
		return skill009_shakeTimeList[index];
	}

	public int GetSkill009RangeCount(){
		return skill009_rangeList.Count;
	}

	public List<Vector3> GetSkill009RangeList(int index){
		return skill009_rangeList [index];
	}
}
