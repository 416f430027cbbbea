using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// These are the mission lists behind the board's tabs. Each list must be non-null before
/// MissionBoard reads it.
/// </summary>
public class MissionList
{
    /// <summary> スペシャルオファー </summary>
    public List<MissionData> LimitedList
    {
        get; set;
    }

    /// <summary> 通常ミッション </summary>
    public List<MissionData> NormalList
    {
        get; set;
    }

    /// <summary> 報酬受取済み </summary>
    public List<MissionData> ReceivedList
    {
        get; set;
    }
}
