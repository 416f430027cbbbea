/*
 * Parses the PvP map selection list from server JSON into a static dictionary of map groups keyed
 * by age. SetDataFormat replaces AgeByGroupDict on each call and reads groups and their maps in
 * JSON order. It copies each group's ID and name, plus the age, into every map, so a MapData
 * carries that context without its group.
 */
using System.Collections.Generic;

namespace PvP
{
  public static class SelectMapList
  {
    public static Dictionary<AgeType, List<MapGroupData>> AgeByGroupDict { get; set; }

    public static void SetDataFormat(JsonNode json)
    {
      AgeByGroupDict = new Dictionary<AgeType, List<MapGroupData>>();
      var ageListJson = json["ageList"];
      // Only ages 1 to 4 are read, from the keys "1" to "4"; e.g. age 2 reads ageList["2"] and is
      // stored under (AgeType)2.
      for (int age = 1; age < 5; ++age)
      {
        var groupListJson = ageListJson[age.ToString()]["groupList"];
        var groupDatas = new List<MapGroupData>();
        for (int groupIndex = 0; groupIndex < groupListJson.Count; ++groupIndex)
        {
          var groupJson = groupListJson[groupIndex];
          var group = new MapGroupData();
          group.Id = (int)groupJson["groupId"].Get<long>();
          group.Name = groupJson["groupName"].Get<string>();

          var mapListJson = groupJson["mapList"];
          group.Maps = new List<MapData>();
          for (int mapIndex = 0; mapIndex < mapListJson.Count; ++mapIndex)
          {
            var mapJson = mapListJson[mapIndex];
            var map = new MapData();
            // The map ID is read from the capitalised key "Id", unlike the other keys.
            map.Id = (int)mapJson["Id"].Get<long>();
            map.ModelId = mapJson["mapModelId"].Get<string>();
            map.Name = mapJson["name"].Get<string>();
            map.DiffName = mapJson["diffName"].Get<string>();
            map.SizeText = mapJson["sizeText"].Get<string>();
            // Any nonzero value counts as unlocked.
            map.UnlockState = mapJson["unlocked"].Get<long>() != 0;
            map.GroupId = group.Id;
            map.GroupName = group.Name;
            map.Age = (AgeType)age;
            group.Maps.Add(map);
          }
          groupDatas.Add(group);
        }
        AgeByGroupDict[(AgeType)age] = groupDatas;
      }
    }
  }

  public class MapGroupData
  {
    public int Id { get; set; }
    public string Name { get; set; }
    public List<MapData> Maps { get; set; }
  }

  public class MapData
  {
    public MapData() { }
    /// <summary>
    /// Copies all nine properties; strings are immutable, so changing the copy never affects the
    /// source.
    /// </summary>
    public MapData(MapData target)
    {
      Id = target.Id;
      ModelId = target.ModelId;
      Name = target.Name;
      DiffName = target.DiffName;
      SizeText = target.SizeText;
      UnlockState = target.UnlockState;
      GroupId = target.GroupId;
      GroupName = target.GroupName;
      Age = target.Age;
    }

    public int Id { get; set; }
    public string ModelId { get; set; }
    public string Name { get; set; }
    public string DiffName { get; set; }
    public string SizeText { get; set; }
    public bool UnlockState { get; set; }
    public int GroupId { get; set; }
    public string GroupName { get; set; }
    public AgeType Age { get; set; }
  }
}
