/*
 * Drives a row of character icon buttons found among the children, each slot matched to the id at
 * the same index of StaticGameVarbs.UniqueCharaSortOrder. SetCharaIconAll wires each button's
 * click and finish callbacks and disables buttons whose character id is absent from the list.
 * UpdateCharaIconAll then shows the selected slot in color with flashing and the others in sepia.
 * A press turns the screen manager's event receiver off, and the finish callback works out the
 * slot index from the button name and passes it to the caller. DestroyMaterialAll releases each
 * icon's material.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CharaIconAllUI : MonoBehaviour {
	
	#region 定数
	private const string SEPIA_PATH = "2D/2DEffect/Sepia/SepiaMat";		//セピア用
	private const string NORMAL_COLOR_STR = "_ColorNormal";		//通常色変数名
	#endregion
	
	/// <summary>
	/// アイコンUI配列
	/// </summary>
	private DetailSelectCharaIconUI[] m_selectCharaIconsUI;
	
	/// <summary>
	/// ボタン押下時のデリゲートを保管 KEY-ボタン名 Value-デリゲート
	/// </summary>
	private Dictionary<string,Action> BtnActionDictAll = new Dictionary<string, Action>();
	
	/// <summary>
	/// Resolved through Toolbox on every access instead of being cached in a field.
	/// </summary>
	protected GarbezaScreenManager ScreenManager
	{
		get{ return Toolbox.Get<GarbezaScreenManager>(); }
	}
	
	// Use this for initialization
	void Awake () 
	{
	
		//  アイコンUIをキャッシュ
		m_selectCharaIconsUI = gameObject.GetComponentsInChildren<DetailSelectCharaIconUI>();
		if( m_selectCharaIconsUI == null ) 
		{
			Console.LogError("CharaIconAllUI Awake GetComponentsInChildren DetailSelectCharaIconUI null", true);
		}
	}
	
	// Update is called once per frame
	void Update()
	{
	}
	
	
	/// <summary>
	/// キャラクターのアイコンをセット
	/// </summary>
	/// <param name="charaDataList">Chara.Count = 6のこと</param>
	public void SetCharaIconAll( List<CharaDataSet> charaDataList, Action<int> BtnFinishCallback = null  )
	{
		for( int count = 0; count < m_selectCharaIconsUI.Length; count++ )
		{
			//ボタン処理をセットする
			m_selectCharaIconsUI[count].Btn.ClickCallback = (GarbezaUIButton btton)=>{
				// Input stays off after a press. Within this class, only the out-of-range branch
				// of the finish callback turns it back on.
				ScreenManager.SetEventReceiver( false );
			};
			
			m_selectCharaIconsUI[count].Btn.FinishCallback = (GarbezaUIButton btton)=>
			{
				// The button name must have exactly two '_'-separated parts, the second a
				// one-based number. For example "name_3" gives 3 and then slot index 2. Any other
				// shape returns without calling back.
				string[] nameSplitted = btton.name.Split( new char[]{ '_' } );
				if(nameSplitted.Length != 2)
				{
					return;
				}
				
				int selectIndex = -1;
				if(!int.TryParse(nameSplitted[1], out selectIndex))
				{
					Console.LogError("SetCharaIconAll Btn.FinishCallback TryParse Error",true);
				}
				selectIndex--;
				
				if(m_selectCharaIconsUI.Length <= selectIndex)
				{
					// イベント受付をON
					ScreenManager.SetEventReceiver( true );
					return;
				}
					
				if(BtnFinishCallback != null)
				{
					BtnFinishCallback( selectIndex );
				}
				
			};
			
			// Becomes true when an entry with a Status carries this slot's character id, so
			// despite its name it means the character is present.
			bool isNotHave = false;
			for( int charaCount = 0; charaCount < charaDataList.Count; charaCount++ )
			{
				if( charaDataList[charaCount].Status == null )
				{
					continue;
				}
				
				if( charaDataList[charaCount].Status.Chara.Id == StaticGameVarbs.UniqueCharaSortOrder[count] )
				{
					isNotHave = true;
					break;
				}
			}
			
			//ないのでタッチ無効
			if( !isNotHave )
			{
				m_selectCharaIconsUI[count].Btn.SetEnable( false, false );
			}
		}
	}

	/// <summary>
	/// 選択しているキャラクターをセピアorカラーにする
	/// </summary>
	/// <param name="selectIndex"></param>
	/// <param name="charaDataList"></param>
	public void UpdateCharaIconAll( List<CharaDataSet> charaDataList, int selectIndex )
	{
		for( int i = 0; i < m_selectCharaIconsUI.Length; i++ )
		{
			bool isNotHave = false;
			for( int charaCount = 0; charaCount < charaDataList.Count; charaCount++ )
			{
				if( charaDataList[charaCount].Status == null )
				{
					continue;
				}
				
				if( StaticGameVarbs.UniqueCharaSortOrder[i] == charaDataList[charaCount].Status.Chara.Id )
				{
					isNotHave = true;
				}
			}
			
			m_selectCharaIconsUI[i].SetFlashEnabled(false);
			
			//ないのでスキップ
			if( !isNotHave )
			{
				continue;
			}
			
			m_selectCharaIconsUI[i].SetBlankActive(false);

			
			bool isNormal = false;
			if( selectIndex == i )
			{
				isNormal = true;
			}
			
			m_selectCharaIconsUI[i].SetSepiaActive(!isNormal);
			m_selectCharaIconsUI[i].SetFlashEnabled(isNormal);
			m_selectCharaIconsUI[i].SetCharaIcon( charaDataList[i].Status.Chara.IconName );			
		}
	}
	
	/// <summary>
	/// マテリアルを削除
	/// </summary>
	public void DestroyMaterialAll()
	{
		for( int count = 0; count < m_selectCharaIconsUI.Length; count++ )
		{
			m_selectCharaIconsUI[count].DestroyMaterial();
		}
	}
}
