using System.Collections.Generic;

/// <summary>
/// Stand-in for the ad-tracking service: SetUserID and SendEvent only record what they are given
/// and send nothing anywhere.
/// </summary>
public class PartytrackManager : IToolboxSingleton
{
	public string UserID { get; private set; }
	public List<int> SentEvents { get; private set; }

	protected override void Awake()
	{
		base.Awake();
		SentEvents = new List<int>();
		Toolbox.Set(this);
	}

	public void SetUserID(string userId)
	{
		UserID = userId;
	}

	public void SendEvent(int eventId)
	{
		SentEvents.Add(eventId);
	}
}
