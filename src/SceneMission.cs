/*
 * Shows the mission board. Creation counts a page view, and initialization requests the mission
 * screen and reports done at once. Reward claims post a server request with input disabled until
 * the response refreshes the board.
 */
using UnityEngine;

public class SceneMission : SceneBase
{
	private ScreenMission m_currentScreen = null;

	protected override void OnCreate()
		{
			PvCountSetter.SetIncrement( PvCountTypes.HomeMission );
		}

	protected override bool OnInitialize()
		{
			// Initialization returns true without waiting, so m_currentScreen stays null until
			// this callback runs.
			Toolbox.Get<GarbezaScreenManager>().SetScreen("ScreenMission", null, () => {
				m_currentScreen = ScreenManager.CurrentScreen as ScreenMission;
			});

		return true;
		}

	protected override bool OnStart()
		{
		return true;
		}

	protected override void OnUpdate()
		{
		}

	protected override bool OnTerminate()
		{
			Toolbox.Get<GarbezaScreenManager>().ClearScreen();
		return true;
		}


	public void ConnectMissionGetReward( MissionData mission )
		{
			if ( mission == null ) { Console.LogError("MissionData null" ); return; }
			// The mission IDs go into shared game variables before the request is posted with an
			// empty string.
			StaticGameVarbs.SendMissionGetRewardId = mission.Id;
			StaticGameVarbs.SendMissionGetRewardUniqueId = mission.UniqueId;
			ScreenManager.SetEventReceiver( false );
			Toolbox.Get<ServerConnectManager>().PostRequest( ReqID.MissionGetReward, string.Empty );
		}

		public void ResponsedGetReward( bool isSuccess )
		{
			ScreenManager.SetEventReceiver( true );
			if ( isSuccess )
			{
				m_currentScreen.ConnectFinishUpdateMissionBoard();
			}else
			{
				
			}
		}

		public void ResponsedChallengeToMission(bool isSuccess)
		{
			m_currentScreen.ResponsedChallengeToMission( isSuccess );
		}
}
