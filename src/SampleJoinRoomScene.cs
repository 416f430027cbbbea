using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;



/// <summary>
/// ルーム参加シーン sample.
/// </summary>
public class SampleJoinRoomScene : SceneBase, SceneRoom
{
	/// <summary>
	/// PhotonManager.
	/// </summary>
	private PhotonManager photonManager;

	/// <summary>
	/// GUI style.
	/// </summary>
	private GUIStyle style;
	
	/// <summary>
	/// GUI style state.
	/// </summary>
	private GUIStyleState styleState;

	/// <summary>
	/// ランダム名称生成可変.
	/// </summary>
	private int randomNameSuf;
	
	/// <summary>
	/// ネームを更新するフレーム.
	/// </summary>
	private int updateNameFrame = 30;
	
	/// <summary>
	/// 生成可変frame
	/// </summary>
	private int updateNameCounter;

	/// <summary>
	/// 表示中の参加プレイヤー名.
	/// </summary>
	private Dictionary<int, string> joinedPlayerNames;


	/// <summary>
	/// 入れるルームの名前.
	/// </summary>
	private string joinRoomName;

	/// <summary>
	/// MyName.
	/// </summary>
	private string myName;
	
	/// <summary>
	/// ルームボタンを押したフラグ
	/// </summary>
	private bool pushedJoinOrCreateButton;

	/// <summary>
	/// ルーム送信側push.
	/// </summary>
	private bool sendMyProperties;

	/// <summary>
	/// ping計測フレーム数.
	/// </summary>
	private int calcPingFrame = 90;
	
	/// <summary>
	/// ping保存用.
	/// </summary>
	private List<int> pingList;

	/// <summary>
	/// GUI基準画面サイズ.
	/// </summary>
	private Vector2 guiScreenSize = new Vector2(1280f, 720f);
	
	#region Public methods

	/// <summary>
	/// 初期化.
	/// </summary>
	protected override void OnCreate()
	{
		// Keeps the device screen awake so the connection and ping measurement are not cut off by
		// sleep.
		Screen.sleepTimeout = (int)SleepTimeout.NeverSleep;

		styleState = new GUIStyleState();
		styleState.textColor = Color.yellow;
		style = new GUIStyle();
		style.fontSize = 15;
		style.normal = styleState;

		// Range's int form excludes the upper bound, so the suffix is 1 to 99; it seeds both the
		// default name and the user ID.
		randomNameSuf = UnityEngine.Random.Range(1, 100);
	}

	/// <summary>
	/// 初期化処理
	/// </summary>
	/// <returns><c>true</c>, if initialize was oned, <c>false</c> otherwise.</returns>
	protected override bool OnInitialize()
	{
		photonManager = PhotonManager.Instance;
		return true;
	}
	
	/// <summary>
	/// 接続開始処理
	/// </summary>
	/// <returns><c>true</c>, if start was oned, <c>false</c> otherwise.</returns>
	protected override bool OnStart()
	{
		// Connect is called before the send data is built, so the data must not be needed by
		// anything Connect triggers synchronously.
		photonManager.Connect();
		
		MultiSendData myMultiSendData = new MultiSendData();
		myMultiSendData.UserID = randomNameSuf.ToString();
		myMultiSendData.UserLevel = 10;
		// With suffix 42 this gives UserID "42" and UserName "b42".
		myMultiSendData.UserName = "b" + myMultiSendData.UserID;
		myMultiSendData.UserNiceCount = 3;
		StaticGameVarbs.MyMultiSendData = myMultiSendData;
		
		return true;
	}
	
	/// <summary>
	/// ユーザーIDを対戦相手のスロットに入れるメソッド
	/// PhotonIDをもってUserIDを取ってくる
	/// </summary>
	/// <param name="photonId">Photon identifier.</param>
	public void SetUserIdToSlot(int photonId)
	{
		StartCoroutine(this.SetUserIdToSlotCoroutine(photonId));
	}
	
	/// <summary>
	/// UserIDが取得できるまで待ってからスロットに入れる.
	/// </summary>
	/// <param name="photonId">Photon identifier.</param>
	private IEnumerator SetUserIdToSlotCoroutine(int photonId)
	{
		string userId = null;
		// Polls every half second until the manager maps the Photon ID to a user ID; with no
		// mapping this loop never ends.
		while (userId == null)
		{
			userId = this.photonManager.GetUserIdFromPhotonId(photonId);
			yield return new WaitForSeconds(0.5f);
		}
		this.photonManager.SetUserIdToMinBlankSlot(userId);
	}

	//　----------------------------------- gui　--------------------------//
	/// <summary>
	/// Raises the GU event.
	/// </summary>
	void OnGUI()
	{
		if (photonManager == null)
		{
			return;
		}				
		
		// Scales all IMGUI rects from a 1280x720 layout to the real screen; for 1920x1080 both
		// factors are 1.5.
		GUIUtility.ScaleAroundPivot(new Vector2(Screen.width / guiScreenSize.x, Screen.height / guiScreenSize.y), Vector2.zero);
		
		GUI.Label(new Rect(50, 200, 100, 25), "Name:",style);
		// The field is rebuilt from the suffix every frame, so typed text is overwritten and
		// myName always reads "Boy" plus the suffix.
		myName = GUI.TextField(new Rect(110, 200, 200, 25), "Boy" + randomNameSuf.ToString());
		
		GUI.Label(new Rect(50, 240, 100, 25), "State:", style);
		GUI.TextField(new Rect(110, 240, 200, 25), photonManager.GetStateString());

		if (photonManager.IsJoinedRoom())
		{
			GUI.Label(new Rect(50, 280, 100, 25), "Num:", style);
			GUI.TextField(new Rect(110, 280, 200, 25), photonManager.GetPlayerNum().ToString());
			
			// The names are fetched again when the counter reaches 30 and the list is drawn on
			// every pass.
			if (updateNameCounter >= updateNameFrame || joinedPlayerNames == null)
			{
				updateNameCounter = 0;
				joinedPlayerNames = photonManager.GetJoinedPlayerNames();
			}
			else
			{
				updateNameCounter++;
			}

			if (joinedPlayerNames != null)
			{
				GUI.Label(new Rect(50, 320, 100, 25), "List:", style);
				int count = 0;
				foreach (KeyValuePair<int, string> player in joinedPlayerNames)
				{
					GUI.TextField(new Rect(110, 320 + count * 40, 200, 25), player.Value);
					count++;
				}
			}
		}

		// ------　match 開始前　------- //
		if (photonManager.IsJoinedLobby())
		{
			// The button is drawn first and the guards are checked only on a click, so one press
			// starts one ping run and the flag blocks the other two rooms.
			if (GUI.Button(new Rect(350, 200, 150, 50), "JoinRoom1") && !photonManager.IsJoinedRoom() && !photonManager.IsJoiningRoom() && !pushedJoinOrCreateButton)
			{
				pushedJoinOrCreateButton = true;
				joinRoomName = "SummonRoom1";
				StartCoroutine(CalcPing());
			}
			
			if (GUI.Button(new Rect(510, 200, 150, 50), "JoinRoom2") && !photonManager.IsJoinedRoom() && !photonManager.IsJoiningRoom() && !pushedJoinOrCreateButton)
			{
				pushedJoinOrCreateButton = true;
				joinRoomName = "SummonRoom2";
				StartCoroutine(CalcPing());
			}
			
			if (GUI.Button(new Rect(670, 200, 150, 50), "JoinRoom3") && !photonManager.IsJoinedRoom() && !photonManager.IsJoiningRoom() && !pushedJoinOrCreateButton)
			{
				pushedJoinOrCreateButton = true;
				joinRoomName = "SummonRoom3";
				StartCoroutine(CalcPing());
			}
		}
		
		if (photonManager.IsJoinedRoom())
		{
			if (photonManager.IsMeMasterClient()) {
				if(GUI.Button (new Rect (350, 260, 150, 50), "GameStart")) {
					photonManager.SendBattleStartEvent(100);
				}
			}	
		}
		
		//　ルーム参加したらMasterにナイスカウント送信。
		if (!sendMyProperties && photonManager.IsJoinedRoom())
		{
			sendMyProperties = true;
			photonManager.SetMyPropertiesToRoom();
		}

		// Resets the scaling so it does not build up or leak into later GUI drawing.
		GUI.matrix = Matrix4x4.identity;
	}
	
	/// <summary>
	/// ルーム参加前にPING値を測定
	/// 参加する前に距離感を測る.
	/// </summary>
	private IEnumerator CalcPing()
	{
		pingList = new List<int>();
		
		int count = 0;
		// Samples once per frame for 90 frames, about 1.5 seconds at 60 fps, before joining.
		while (count < calcPingFrame)
		{
			int ping = photonManager.GetPing();
			// Only distinct values are kept, so the average weighs each ping value once, however
			// often it occurs.
			if (!pingList.Contains(ping))
			{
				pingList.Add(ping);
			}
			count++;
			yield return 0;
		}
		
		// Stores the average as the delay before joining the room.
		photonManager.SetDelayMilliSec(CalcPingAverage());
		
		Console.Log("### Your PING Average is " + CalcPingAverage() + "ms!", true);
		
		photonManager.MyName = myName;  
		photonManager.JoinOrCreateRoom(joinRoomName);
	}
	
	/// <summary>
	/// Pingの平均を取る
	/// </summary>
	/// <returns>The ping average.</returns>
	private int CalcPingAverage()
	{
		// The list always holds at least one value after the 90-frame loop, so Count is never zero
		// here.
		if (pingList.Count == 1)
		{
			return pingList[0];
		}
		int sum = 0;
		foreach (int ping in pingList)
		{
			sum += ping;
		}
		// Pings 40, 50 and 55 give 145/3 = 48.33, floored to 48.
		float ave = (float)sum / (float)pingList.Count;
		
		return (int)Mathf.Floor(ave);
	}
	
	/// <summary>
	/// シーンをバトルシーンに変更.
	/// </summary>
	public void ChangeSceneToBattleWithFade()
	{
		// 画面のリセット.
		Toolbox.Get<GarbezaScreenManager>().ClearScreen();
		
		ScreenMaskFade.Run(
			FadeType.LeftWave,
			Color.black,
			0.0f,
			0.1f,
			1.2f,
			1.0f,
			false
			, new System.Action(() => { 
				Toolbox.Get<SceneManager>().SetScene(new SceneManager.SceneParameter("SceneMultiBattle"));
			}));
	}
	#endregion
	
	#region Protected methods
	
	/// <summary>
	/// 継続処理.
	/// </summary>
	protected override void OnUpdate()
	{
	}
	
	/// <summary>
	/// 終了処理.
	/// </summary>
	/// <returns><c>true</c>, if terminate was oned, <c>false</c> otherwise.</returns>
	protected override bool OnTerminate()
	{
		return true;
	}
	#endregion
}
