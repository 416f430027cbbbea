/*
 * Builds and drives an on-screen story event. A state delegate run from Update first instantiates
 * the story layout under a screen-manager panel, then wires its background, message, name, cursor,
 * skip and indicator parts, then idles until ClearScreen sends it through stop to teardown. Taps,
 * long taps and skip presses are forwarded to the assigned StoryEventManager, which calls the
 * public methods here to show text, backgrounds and character faces and to load bundles. Character
 * faces live under CharaBase and are matched by the first 14 characters of their id, so ids
 * sharing that prefix share one slot.
 */
using UnityEngine;
using System.Collections.Generic;

public class StoryEventUI : MonoBehaviour
{
	/// <summary>
	/// Attached during initialization. IsDownload, DownloadStoryBundle and ReleaseBundle need it,
	/// while GetStoryEventBundle returns null without it.
	/// </summary>
	GarbezaAssetBundleLoader	m_loader;
	GameObject				m_storyScreenRoot;
	
	InputPartsUI			m_input;
	GarbezaScreenManager		m_screenManager;
	StoryEventMessage		m_name;
	StoryEventMessage		m_message;
	GarbezaUIParts				m_cursor;
	GarbezaUIButton			m_skipButton;
	GameObject				m_Indicator;
	
	/// <summary>
	/// Bundle names queued by AddBundleLoadList. The whole list is downloaded and later removed as
	/// one batch, then cleared on release.
	/// </summary>
	List<string>			m_resourceList = new List<string>();
	/// <summary>
	/// Panel layer the layout is parented to. It is read only in OnCreate, which runs on the first
	/// Update, so CreateStoryEvent can still change it after adding the component.
	/// </summary>
	GarbezaScreenManager.Layer	m_layer = GarbezaScreenManager.Layer.FrontGUI;
	
	// PROPATY --------------------
    public StoryEventManager StoryEventManager { get; set; }
	public string StoryEventId { get; set; }
	public float DT 		{ get; set; }
	public bool IsFast		{ get; set; }
	/// <summary>
	/// Reads the background input part, so it works only once OnInitialize has assigned m_input.
	/// </summary>
	public bool IsPressed	{ get { return UICamera.IsPressed(m_input.gameObject); } }
	public bool IsAction    { get; set; }
	public bool IsSkipValid { get; set; }
	public bool IsTalkTapSkip { get; set; }
	/// <summary>
	/// Current step of the state machine. Update calls it each frame, and a null value stops all
	/// work.
	/// </summary>
	private System.Action State  { get; set; }
	/// <summary>
	/// Static, so it is shared by every instance: the latest CreateStoryEvent call decides what any
	/// later initialization invokes, and it is not cleared after being called.
	/// </summary>
	private static System.Action FinishCallback  { get; set; }
	
	void Awake()
	{
	}
	
	// Use this for initialization
	void Start()
	{
        State = OnCreate;
	}
	
	// Update is called once per frame
	void Update()
	{
		if( State != null ){
			State();
		}
	}
	
	void OnCreate()
	{
		// Every later child lookup (BackGround, Message, CharaBase and so on) searches the root
		// created here.
		GameObject originalObj=Resources.Load("2D/Parts/StoryEvent/AnchorStoryEvent") as GameObject;
        GameObject parentObj = Toolbox.Get<GarbezaScreenManager>().GetPanel( m_layer );
		m_storyScreenRoot = GarbezaUIUtility.AddChild(parentObj,originalObj);
		m_storyScreenRoot.name = "AnchorStoryEvent";
        m_screenManager = Toolbox.Get<GarbezaScreenManager>();

        State = OnInitialize;
	}
	
	void OnInitialize()
	{
		GameObject bgObj;
		GameObject messageObj;
		GameObject nameObj;
		GameObject cursorObj;
		GameObject skipObj;
			
		// タップ判定Parts背景画像.
		bgObj = Utility.FindGameObjectInChildren(m_storyScreenRoot,"BackGround");
		InputPartsUI inputUI = bgObj.AddComponent<InputPartsUI>();
		m_input = inputUI;
		
		// A release after a long tap sends Hold(false) before Press(false), closing the Hold(true)
		// sent from LongTapCallback.
		inputUI.PressCallback = ( InputPartsUI pressedUI, bool isPressed ) =>{
			if( this.StoryEventManager == null ){
	            return ;
	        }
			
			if( isPressed == true )
			{
				this.StoryEventManager.Press(true);
			}
			else{
				if( pressedUI.IsLongTap == true )
				{
					this.StoryEventManager.Hold(false);					
				}
				
				this.StoryEventManager.Press(false);
			}
		};
		
		inputUI.LongTapCallback = ( InputPartsUI longTapedUI ) => {
			if( this.StoryEventManager == null ){
	            return ;
	        }
			
			this.StoryEventManager.Hold(true);
		};
		
		// メッセージ用UI.
		messageObj = Utility.FindGameObjectInChildren(m_storyScreenRoot,"Message");
		m_message = messageObj.GetComponent<StoryEventMessage>();
		m_message.StoryEvent = this;	
		m_message.SetMessageAlpha( 0.0f );
		
		// 名前用UI.
		nameObj = Utility.FindGameObjectInChildren(m_storyScreenRoot,"Name");
		m_name = nameObj.GetComponent<StoryEventMessage>();
		m_name.StoryEvent = this;
		m_name.SetMessageAlpha( 0.0f );
		
		// カーソル用UI.
		cursorObj = Utility.FindGameObjectInChildren(m_storyScreenRoot,"Cursor");
		m_cursor = cursorObj.GetComponent<GarbezaUIParts>();
		m_cursor.gameObject.SetActive(false);
		
		// Skip用Button.
		skipObj = Utility.FindGameObjectInChildren(m_storyScreenRoot,"SkipButton");
		m_skipButton = skipObj.GetComponent<GarbezaUIButton>();
		m_skipButton.Action = GarbezaUIButton.ActionType.Always;
		
		// Event reception on the screen manager is switched off even when no manager is assigned,
		// and only then is the skip forwarded.
		m_skipButton.FinishCallback = ( GarbezaUIButton clickedButton ) =>{
			m_screenManager.SetEventReceiver(false);
			
			if( this.StoryEventManager == null ){
	            return ;
	        }
			this.StoryEventManager.Skip();
		};
		
		m_Indicator = Utility.FindGameObjectInChildren(m_storyScreenRoot,"IndicatorSprite");
		m_Indicator.SetActive(true);
	
		// Loader.	
		m_loader = Utility.SetComponent<GarbezaAssetBundleLoader>(this.gameObject);
		
		m_resourceList.Clear();
		
		IsAction = false;
		
		// The skip button starts disabled; only EnabelButton(true) turns it on again.
		EnabelButton(false);
		
		// State moves to OnStart before FinishCallback runs, so a callback that calls ClearScreen
		// is not overwritten by this method.
		State = OnStart;
		
		if( FinishCallback != null )
		{
			FinishCallback();
		}
	}
	
	void OnStart()
	{
		State = OnUpdate;
	}
	
	/// <summary>
	/// Idle state: all work is driven from outside through the public methods until ClearScreen is
	/// called.
	/// </summary>
	void OnUpdate()
	{
	}
	
	void OnStop()
	{
		State = OnTerminate;
	}
	
	/// <summary>
	/// Destroys the layout root and this component's own object, then clears State so Update does
	/// nothing further.
	/// </summary>
	void OnTerminate()
	{
		if( m_storyScreenRoot != null ){
			Destroy(m_storyScreenRoot);
			m_storyScreenRoot=null;
		}
		
		Destroy(this.gameObject);
		
		State = null;
	}
	
	/// <summary>
	/// Adds this component to targetObj and sets its layer and the shared finish callback. Setup
	/// then happens over the next Updates, and the callback runs at the end of OnInitialize.
	/// </summary>
	public static void CreateStoryEvent( GameObject targetObj, GarbezaScreenManager.Layer targetLayer, System.Action finishCallback ){
		StoryEventUI _SEUI = Utility.SetComponent(targetObj, "StoryEventUI") as StoryEventUI;
		_SEUI.m_layer = targetLayer;
		FinishCallback = finishCallback;
	}
	
	/**
	* ダウンロード中かどうか返す.
	*/
	public bool IsDownload()
	{
		return m_loader.IsLoading;
	}
	
	/**
	*  StoryEvent用のバンドルを追加する.
	*/
	public void AddBundleLoadList( string bundleName )
	{
		m_resourceList.Add(bundleName);
	}
	
	/**
	* StoryEvent用のバンドルをダウンロードする.
	*/
	public void DownloadStoryBundle()
	{	
		// Passes every queued name, null for the second argument and the ".bndl" string to the
		// loader; progress can be polled with IsDownload.
		m_loader.DownloadBundleFromList(m_resourceList.ToArray(), null, ".bndl");
	}
	
	/**
	* StoryEvent用のバンドルを削除する.
	*/
	public void ReleaseBundle()
	{
		// Removes the same queued names from the loader and empties the queue, so a later download
		// starts from a fresh list.
		m_loader.RemoveBundleFromList(m_resourceList.ToArray());
		m_resourceList.Clear();
	}
	
	/**
	* StoryEvent用のバンドルを返す.
	*/
	public AssetBundle GetStoryEventBundle( string bundleName )
	{
		if (m_loader == null)
			return null;
		GarbezaAssetBundleHandle handle = m_loader.GetBundleHandle(bundleName);
		if ( handle == null)
			return null;
		return handle.AssetBundle;
	}
	
	public void ClearScreen()
	{
		State = OnStop;
	}
	
	/// <summary>
	/// If BG has no UITexture it is left untouched; a null texture tints it magenta instead of
	/// changing the image.
	/// </summary>
	public void SetBg( Texture2D tex ){
		// ノベルのポートレートが見つからない場合は無視しておく.
		GameObject bgObj = Utility.FindGameObjectInChildren(m_storyScreenRoot,"BG");
		UITexture texture = bgObj.GetComponent<UITexture>();
		if( texture != null ){
			if( tex != null ){
				texture.mainTexture = tex;
			}
			else{
				texture.color = Color.magenta;
			}
		}
	}
	
	public void DispCursor ( bool flag ){
		if( m_cursor == null ){
			return ;
		}
		
		m_cursor.gameObject.SetActive(flag);
	}
	
	public void DispIndicator( bool isShow )
	{
		if( m_Indicator == null ){
			return ;
		}
		m_Indicator.SetActive( isShow );
	}
	
	public void SetMessageText( string textId, string nameId ){
		m_message.SetMessageText( textId );
		m_name.SetMessageText( nameId );
	}
	
	public void PlayMessageText( string targetId, float alpha, float time, System.Action finishCallback ){
		
		// The name appears at the target alpha at once, while the message fades over time. A time
		// of zero or less sets the message alpha at once and calls finishCallback synchronously.
		// Finally, faces whose names start with targetId's prefix turn white and the rest gray.
		m_name.SetMessageAlpha( alpha );
		
		if( time <= 0f ){
			m_message.SetMessageAlpha( alpha );
			if( finishCallback != null ){
				finishCallback();
			}
		}
		else{
			m_message.PlayMessageText( alpha, time, finishCallback );
		}
		
		SetTalkCharaColor( targetId, false );
		
	}
	
	public void ClearMessageText(){
		m_message.SetMessageText(string.Empty);
		m_name.SetMessageText(string.Empty);
		// An empty id matches every face name, so all faces turn white.
		SetTalkCharaColor(string.Empty, true);
	}
	
	public void PlayCharaFace( string charaId, int targetPos, float time, bool remove, System.Action finishCallback ){
		// If no face matches, or it has no StoryEventChara, finishCallback runs at once so the
		// caller's sequence still advances.
		GameObject goFace = GetSameCharaFace( charaId );
		if( goFace != null ){
			StoryEventChara face = goFace.GetComponent<StoryEventChara>();
			if( face != null ){
				// 自信を削除の場合はcallbackにDestroyを追加.
				if( remove == true ){
					// Combining delegates: when finishCallback is null the result is just the
					// Destroy, so the removal still happens.
					finishCallback += () => { Destroy(goFace); };
				}
				
				face.PlayPos( targetPos, time, finishCallback );
			}
			else{
				if( finishCallback != null ){
					finishCallback();
				}
			}
		}
		else{
			if( finishCallback != null ){
				finishCallback();
			}
		}
	}
	
	public void PlayCharaShake( string charaId, System.Action finishCallback ){
		
		GameObject goFace = GetSameCharaFace( charaId );
		if( goFace != null ){
			StoryEventChara face = goFace.GetComponent<StoryEventChara>();
			if( face != null ){
				face.PlayShake( finishCallback );
			}
			else{
				if( finishCallback != null ){
					finishCallback();
				}
			}
		}
		else{
			if( finishCallback != null ){
				finishCallback();
			}
		}
		
	}
	
	public void CreateCharaFace( string charaId, bool flip, int pos, bool fade ){
		
		StoryEventChara face;
		GameObject parentObj = Utility.FindGameObjectInChildren(m_storyScreenRoot,"CharaBase");
		// An exact name match means this face is already shown, so only a skip is logged.
		GameObject goFace = Utility.FindGameObjectInChildren(parentObj,charaId);
		
		if( goFace == null ){
			
			// A face with the same 14-character prefix is replaced. The new face takes its
			// position and flip, the old one fades out, and it is destroyed in the new face's
			// callback; IsAction stays true until then.
			GameObject targetObj = GetSameCharaFace( charaId );
			Vector3 targetPos;
			if( targetObj != null ){
				targetPos = targetObj.transform.localPosition;

				IsAction = true;
				face = targetObj.GetComponent<StoryEventChara>();
				flip = face.Flip;
			}
			else{
				// With no face to replace, the new face sits at x = pos and y = CharaPosY.
				// StoryEventManager must be set on both paths, since CharaFadeSpeed is read below.
				targetPos = new Vector3(pos, this.StoryEventManager.CharaPosY, 0.0f );
				
				IsAction = false;
			}
			
			if( targetObj != null ){
                StoryEventChara _SEC = targetObj.GetComponent<StoryEventChara>();
                // Twice CharaFadeSpeed is passed here, while the new face gets CharaFadeSpeed
                // itself.
                _SEC.PlayAlpha( 0.0f, this.StoryEventManager.CharaFadeSpeed * 2.0f, null );
			}
			
            face = StoryEventChara.Create( charaId, parentObj, fade, this.StoryEventManager.CharaFadeSpeed, targetPos, flip, () => {
					if( targetObj != null ){
						IsAction = false;
						Destroy(targetObj);
					}
				});
            face.StoryEvent = this;
		}
		else{
			face = goFace.GetComponent<StoryEventChara>();
			
			Console.Log("** skip ** " + charaId, true);
		}
			
	}
	
	public void SetCharaPos( string charaId, bool flip, int pos ){
		StoryEventChara face;
		
		GameObject targetObj = GetSameCharaFace( charaId );
		if( targetObj != null ){
			Vector3 targetPos = targetObj.transform.localPosition;
			// Only x moves to pos; y and z keep their current values. Nothing happens when no face
			// shares the id's prefix.
			targetPos.x = pos;
			targetObj.transform.localPosition = targetPos;
			
			face = targetObj.GetComponent<StoryEventChara>();
			face.SetFlip(flip);
		}
	}
	
	/// <summary>
	/// IsSkipValid follows flag even when the skip button has not been found yet.
	/// </summary>
	public void EnabelButton( bool flag ){
		IsSkipValid = flag;
		if( m_skipButton != null ){
			m_skipButton.SetEnable( flag, false );
		}
	}
	
	GameObject GetSameCharaFace( string targetId ){
		GameObject targetObj = null;
		
		// targetId needs at least 14 characters, or Substring throws. Two ids that differ only
		// after their 14th character find the same face.
		string targetStr =  targetId.Substring(0,14);
		
		GameObject parentObj = Utility.FindGameObjectInChildren(m_storyScreenRoot,"CharaBase");
		// Only direct children of CharaBase are searched, and the first whose name starts with the
		// prefix wins.
		foreach(Transform t in parentObj.transform)
		{
			string str = t.name;
			
			if( str.StartsWith( targetStr ) ){
				targetObj = t.gameObject;
				break;
			}
		}
		
		return targetObj;
	}
	
	void SetTalkCharaColor( string targetId, bool reset ){
		Color targetColor = Color.white;
		// With reset every face ends white; otherwise the matching speaker is white and the rest
		// gray.
		Color defaultColor = reset ? Color.white : Color.gray;
		
		// A null or empty id gives an empty prefix, which every face name starts with.
		string targetStr =  string.IsNullOrEmpty(targetId) ? string.Empty : targetId.Substring(0,14);
		
		// This covers every StoryEventChara below the root, not only the direct children of
		// CharaBase.
		StoryEventChara[] faceArray = m_storyScreenRoot.GetComponentsInChildren<StoryEventChara>();
		for( int i = 0 ; i < faceArray.Length ; i++ ){
			if( faceArray[i].name.StartsWith( targetStr ) ){
				faceArray[i].SetColor( targetColor );
			}
			else{
				faceArray[i].SetColor( defaultColor );
			}
		}
	}
}
