/*
 * Tracks the item boxes spawned in the current scene, keyed by the caller's ID, and keeps a
 * running count of items dropped, capped at 9999. Start clears that state and hands this manager
 * to the current scene through Toolbox. CreateItemBoxObject builds a box model, positions it,
 * raises the count and gives the box's ItemBoxController its ID, item count and the running total.
 * RemoveItemBox destroys a box and drops it from the table.
 */
using UnityEngine;
using System.Collections.Generic;

//全てのアイテムボックスを監視し管理するクラス
//個別のスクリプトに持たせる情報にIDを記録し、このスクリプトでもIDを管理する
//シーン(マップ)ごとに持つためマスターでは管理しない
public class ItemBoxManager : MonoBehaviour 
{
    private int _ItemGetsTotalNum;//出た総数
    public int DiffItemTotalNum; //桁の問題で取得総数があるんで、アイテムBOX毎に表示用の差分を持つように修正 
    public int TargetTotalNum;
    public int ItemGetsTotalNum { 
           set{ _ItemGetsTotalNum = value; }
           get{ return _ItemGetsTotalNum; }

    }

    public float AnimSpeed = 1.0f; //アニメーションスピード

    private Dictionary<int, GameObject> itemBoxObjectDict; //生成されたアイテムboxオブジェクトを保管しているテーブル

    void Start()
    {        
        _ItemGetsTotalNum = 0;
        itemBoxObjectDict = new Dictionary<int, GameObject>();
        Toolbox.Get<SceneManager>().CurrentScene.Set(this);
    }

    //使われていないIDを探して返す
    private int getItemBoxID()
    {
        // Among IDs 0..Count one is always free, since the table holds only Count keys, so this
        // loop returns before the final line.
        for(int id = 0; id <= itemBoxObjectDict.Count; id++)
        {
            if(!itemBoxObjectDict.ContainsKey(id)) return id;
        }
        return itemBoxObjectDict.Count;
    }

    private void AddItemBoxNum(int num)
    {
        if(num <= 0) return;

        _ItemGetsTotalNum += num;

        //9999以上になったら補正
        if(_ItemGetsTotalNum > 9999)
        {
            _ItemGetsTotalNum = 9999;
        }
    }

    public static int IsDropType(int typeId) {
        if(typeId == 0) return 0;

        string tmpStr = typeId.ToString();
        if(tmpStr.Length < 2) return 0;
        // Drop type is the second decimal digit, e.g. 1234 gives 2; a single-digit typeId
        // gives 0.
        int dropType = int.Parse(tmpStr.Substring(1,1));
        return dropType;
    }

    //アイテムBOXを生成
    public void CreateItemBoxObject(Vector3 position, int Id, int typeId, int num = 1, bool playSe = true)
    {
        string iconStr = StaticGameVarbs.BattleInObjects.Map.ItemBoxModelId;
        GameObject obj = Toolbox.Get<ModelCreator>().CreateItemBoxModel(iconStr, Id, IsDropType(typeId));
        // If no model is made, the count and the table stay as they were.
        if (obj == null) return;

        obj.transform.position = position;

        //数の更新
        AddItemBoxNum(num);

        ItemBoxController itemBoxController = obj.GetComponent<ItemBoxController>();
        if(itemBoxController == null) itemBoxController = obj.AddComponent<ItemBoxController>();
        itemBoxController.ItemBoxId = Id;
        itemBoxController.GetsNum = num;
        // The total passed here already includes this box's num.
        itemBoxController.TargetTotalNum = _ItemGetsTotalNum;
        if(!playSe) itemBoxController.PlaySpawnSe = false;

        // Id must not already be in the table, because Dictionary.Add throws on a duplicate key.
        itemBoxObjectDict.Add(Id, obj);
    }

    //アイテムBOXを削除
    public void RemoveItemBox(int id)
    {
        //引数のIDに対応するオブジェクトを削除
        Object.Destroy(itemBoxObjectDict[id]);

        //KeyValuePairの削除
        itemBoxObjectDict.Remove(id);
    }

}
