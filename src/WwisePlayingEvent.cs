/*
 * Tracks the playing ids of one sound category, grouped by event id, so an id can be removed when
 * its event finishes and all of them can be cancelled at shutdown.
 */
using System.Collections.Generic;

public class WwisePlayingEvent
{
    Dictionary<uint, List<uint>> m_playingEvents = new Dictionary<uint, List<uint>>();

    public void AddPlayingId(uint eventId, uint playingId)
    {
        if (m_playingEvents.ContainsKey(eventId))
        {
            m_playingEvents[eventId].Add(playingId);
        }
        else
        {
            m_playingEvents.Add(eventId, new List<uint>(){ playingId });
        }
    }

    /// <summary>
    /// Removes the first matching id. An emptied list stays under its event id.
    /// </summary>
    public void RemovePlayingId(uint eventId, uint playingId)
    {
        if (m_playingEvents.ContainsKey(eventId))
        {
            m_playingEvents[eventId].Remove(playingId);
        }
    }

    public void Clear()
    {
        m_playingEvents.Clear();
    }

    /// <summary>
    /// Returns the stored list itself when present, or a new empty list otherwise.
    /// </summary>
    public List<uint> GetPlayingIds(uint eventId)
    {
        if (m_playingEvents.ContainsKey(eventId))
        {
            return m_playingEvents[eventId];
        }
        var ids = new List<uint>();
        return ids;
    }

    public List<uint> GetAllPlayingIds()
    {
        var ids = new List<uint>();

        foreach (var playingId in m_playingEvents)
        {
            ids.AddRange(playingId.Value);
        }

        return ids;
    }
}
