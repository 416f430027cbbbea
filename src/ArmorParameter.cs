using UnityEngine;

/// <summary>
/// 
/// アーマー画面に表示するプレイヤーのパラメータ
/// 
/// </summary>
public class ArmorParameter : MonoBehaviour {


	// Use this for initialization
	void Start () {

    }
	
	// Update is called once per frame
	void Update () {
	
	}
}
