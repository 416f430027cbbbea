/*
 * Builds colored debug text with one line per entry of the shared character resource dictionary.
 * Each line shows the id, the name from the matching character status entry, and the names of the
 * head, body and right-weapon model parts. A line stops at the first missing piece, which is
 * printed as null. If the dictionary is null, only the header and a blank line are returned.
 */
using UnityEngine;
using System.Linq;

/// <summary>
/// キャラリソースデータ
/// </summary>
public class DebugCharaResourceDataInfo : MonoBehaviour
{
	public DebugCharaResourceDataInfo()
	{}

    /// <summary>
    /// 関連の文字列を返す.
    /// </summary>
    /// <returns></returns>
    public string GetString()
	{
        string str = "[FFFF00]CharaResourceData[FFFFFF]\n";
        str += "\n";

        if (StaticGameVarbs.CharacterResourceDict == null)
        { return str; }

        
        int[] keys = StaticGameVarbs.CharacterResourceDict.Keys.ToArray();

        for (int i = 0; i < keys.Length; i++)
        {
            CharaResourceData cData = StaticGameVarbs.CharacterResourceDict[keys[i]];
            
            CharaStatusData sData = null;
            // This is a linear search over CharacterList with no break, so when several entries
            // share the id, the last one wins.
            for (int index = 0; index < StaticGameVarbs.CharacterList.Count; index++)
            {
                if (StaticGameVarbs.CharacterList[index].Chara.Id == keys[i])
                {
                    sData = StaticGameVarbs.CharacterList[index];
                }
            }

            // Each entry opens with a color tag here, and every exit path below, including the
            // early continues, closes it with [-].
            str += "[00FFFF]";
            if (cData == null)
            {
                str += string.Format("Id = {0} null \n", keys[i]);
                str += "[-]";
                continue;
            }
            
            str += string.Format("Id = {0} ", keys[i]);
            if (sData == null)
            {
                str += string.Format("Name = null \n");
                str += "[-]";
                continue;
            }
            str += string.Format("Name = {0} ", sData.Chara.Name);
            
            
            // Each null check here appends the missing part's name with null and a newline, closes
            // the color and moves to the next key. For example, a model without a Body prints Id,
            // Name and Head, then Body = null.
            if (cData.Model == null)
            {
                str += string.Format("Model = null \n");
                str += "[-]";
                continue;
            }

            
            if (cData.Model.Head == null)
            {
                str += string.Format("Head = null \n");
                str += "[-]";
                continue;
            }
            str += string.Format("Head = {0} ", cData.Model.Head.name);
            
            if (cData.Model.Body == null)
            {
                str += string.Format("Body = null \n");
                str += "[-]";
                continue;
            }
            str += string.Format("Body = {0}", cData.Model.Body.name);
            
            if (cData.Model.WeaponR == null)
            {
                str += string.Format("WeaponR = null \n");
                str += "[-]";
                continue;
            }
            str += string.Format("WeaponR = {0} \n", cData.Model.WeaponR.name);
            
            str += "[-]";
        }

        return str;
    }
}
