/// <summary>
/// Stand-in for the ad-tracking service: SetUserID and SendEvent send nothing anywhere.
/// </summary>
public class PartytrackManager : IToolboxSingleton
{
	protected override void Awake()
	{
		base.Awake();
		Toolbox.Set(this);
	}

	public void SetUserID(string userId)
	{
	}

	public void SendEvent(int eventId)
	{
	}
}
