/*
 * Drives one multiplayer room entry: a prefab instance whose child widgets show a room's user,
 * character, quest, member count and era. CreateUI instantiates the prefab and attaches this
 * component. Awake then resolves each widget by a child path under the UserData button, and
 * InitClassRank finds or creates the rank icon. SetMultiRoomPrm fills the widgets from a
 * MultiSendData, so it needs Awake's references and a prior InitClassRank call. The map image and
 * the indicator are set separately.
 */
using UnityEngine;

public class MultiUserDataUI : MonoBehaviour {
    /// <summary>
    /// Root of every other lookup in Awake: all widget paths below are resolved under this button's
    /// object, so it must be found first.
    /// </summary>
    public GarbezaUIButton Btn { get; private set; }               //UI全体を押すためのボタン

    public GarbezaUIText UserName { get; private set; }            //ユーザー名のテキスト
    public GarbezaUIText UserLevel { get; private set; }           //ユーザーレベルのテキスト
    public GarbezaUIText UserNiceCount { get; private set; }       //ナイス数テキスト
    /// <summary>
    /// Assigned by InitClassRank, not by Awake; it stays null until that method has run.
    /// </summary>
    public ClassRankIconUI RankIcon { get; private set; }       //ランク表示Texture
    
    public GarbezaUIText CharaGrade { get; private set; }          //キャラ成長力
    public UISprite GradeMaxIcon{ get; private set;}            //キャラ成長力最大時に表示するアイコン

    public GarbezaUIText CharaLevel { get; private set; }          //キャラレベルのテキスト
    public GarbezaUIText CharaName { get; private set; }           //キャラ名が存在するテキスト

    public GarbezaUIText QuestTitle { get; private set; }          //クエストタイトルのテキスト
    public GarbezaUIText StageName { get; private set; }           //ステージ名のテキスト
    public GarbezaUIText Difficulty { get; private set; }          //難易度のテキスト

    public GarbezaUIText AgeName { get; private set; }             //コラボ名(nullなら通常)のテキスト
    public UISprite AgeIcon { get; private set; }               //コラボテクスチャ(イベント内でコラボする可能性がある場合はこっちを使用する)

    public UITexture Landscape { get; private set; }            //マップの写っている画像
    public GarbezaUIText JoinUserNum { get; private set; }         //参加者人数のテキスト

    /// <summary>
    /// Kept as a plain GameObject rather than a component, so SetIndicatorObjActive can toggle it
    /// as a whole.
    /// </summary>
    public GameObject IndicatorObj { get; private set; }        //リストUIインジケータ

    /// <summary>
    /// 初期化(UIパーツのアタッチ)
    /// </summary>
    void Awake(){
        // One local per component kind is reused for every lookup. A path that is not found leaves
        // its property null and the method moves on. A path that is found but lacks the expected
        // component returns at once, so every property after that point also stays null.
        GameObject childObj = null;
        GarbezaUIButton btn = null;
        UISprite sprpart = null;
        UITexture texpart = null;
        GarbezaUIText textpart = null;

        //Btn
        if (Utility.FindChildNullCheck(gameObject.transform, "UserData", out childObj)){
            if (!Utility.ComponentNullCheck<GarbezaUIButton>(childObj, out btn)){
                return;
            }
            Btn = btn;
        }

        //ユーザー名
        if (Utility.FindChildNullCheck(Btn.gameObject.transform, "Root/UserNameAll/UserName", out childObj)){
            if (!Utility.ComponentNullCheck<GarbezaUIText>(childObj, out textpart)){
                return;
            }
            UserName = textpart;
        }

        //ユーザーレベル
        if (Utility.FindChildNullCheck(Btn.gameObject.transform, "Root/UserNameAll/RankNum", out childObj)){
            if (!Utility.ComponentNullCheck<GarbezaUIText>(childObj, out textpart)){
                return;
            }
            UserLevel = textpart;
        }

        //キャラレベル
        if (Utility.FindChildNullCheck(Btn.gameObject.transform, "Root/ParameterAll/LevelAll/LevelNum", out childObj)){
            if (!Utility.ComponentNullCheck<GarbezaUIText>(childObj, out textpart)){
                return;
            }
            CharaLevel = textpart;
        }

        //キャラ名
        if (Utility.FindChildNullCheck(Btn.gameObject.transform, "Root/ParameterAll/CharaName", out childObj)){
            if (!Utility.ComponentNullCheck<GarbezaUIText>(childObj, out textpart)){
                return;
            }
            CharaName = textpart;
        }

        //キャラ成長力
        if (Utility.FindChildNullCheck(Btn.gameObject.transform, "Root/ParameterAll/GradeAll/GradeNum", out childObj)){
            if (!Utility.ComponentNullCheck<GarbezaUIText>(childObj, out textpart)){
                return;
            }
            CharaGrade = textpart;
        }
        
        if (Utility.FindChildNullCheck(Btn.gameObject.transform, "Root/ParameterAll/GradeAll/GradeMax", out childObj)){
            if(!Utility.ComponentNullCheck<UISprite>(childObj, out sprpart)){
                return;
            }
            GradeMaxIcon = sprpart;
        }

        //ナイス数
        if (Utility.FindChildNullCheck(Btn.gameObject.transform, "Root/ParameterAll/NiceAll/NiceNum", out childObj)){
            if (!Utility.ComponentNullCheck<GarbezaUIText>(childObj, out textpart)){
                return;
            }
            UserNiceCount = textpart;
        }

        //ステージ名
        if (Utility.FindChildNullCheck(Btn.gameObject.transform, "Root/StageName", out childObj)){
            if (!Utility.ComponentNullCheck<GarbezaUIText>(childObj, out textpart)){
                return;
            }
            StageName = textpart;
        }

        //クエストタイトル
        if (Utility.FindChildNullCheck(Btn.gameObject.transform, "Root/QuestName", out childObj)){
            if (!Utility.ComponentNullCheck<GarbezaUIText>(childObj, out textpart)){
                return;
            }
            QuestTitle = textpart;
        }

        //難易度
        if (Utility.FindChildNullCheck(Btn.gameObject.transform, "Root/Difficulty", out childObj)){
            if (!Utility.ComponentNullCheck<GarbezaUIText>(childObj, out textpart)){
                return;
            }
            Difficulty = textpart;
        }

        //エイジ名
        if (Utility.FindChildNullCheck(Btn.gameObject.transform, "Root/AgeAll/AgeName", out childObj)){
            if (!Utility.ComponentNullCheck<GarbezaUIText>(childObj, out textpart)){
                return;
            }
            AgeName = textpart;
        }

        //エイジアイコン
        if (Utility.FindChildNullCheck(Btn.gameObject.transform, "Root/AgeAll/Icon", out childObj)){
            if (!Utility.ComponentNullCheck<UISprite>(childObj, out sprpart)){
                return;
            }
            AgeIcon = sprpart;
        }
		
        //ステージ背景
        if (Utility.FindChildNullCheck(Btn.gameObject.transform, "Root/Landscape", out childObj)){
            if (!Utility.ComponentNullCheck<UITexture>(childObj, out texpart)){
                return;
            }
            Landscape = texpart;
        }

        //参加人数
        if (Utility.FindChildNullCheck(Btn.gameObject.transform, "Root/MemberAll/MemberNumber", out childObj)){
            if (!Utility.ComponentNullCheck<GarbezaUIText>(childObj, out textpart)){
                return;
            }
            JoinUserNum = textpart;
        }

        //リストUIインジケータ
        if (Utility.FindChildNullCheck(Btn.gameObject.transform, "Root/IndicatorSprite", out childObj)){
            IndicatorObj = childObj;
        }

    }

    // Use this for initialization
    void Start () {

	}

    // Update is called once per frame
    void Update () {

	}

    /// <summary>
    /// ランクアイコン作成
    /// </summary>
    public void InitClassRank() {
        // Reuses the first child of ClassRankPosition when one exists, so repeated calls do not
        // stack icons; only an empty position gets a new icon from ClassRankIconUI.CreateUI. If
        // that child lacks a ClassRankIconUI, the method returns and RankIcon keeps its previous
        // value.
        GameObject position;
        if (Utility.FindChildNullCheck(Btn.gameObject.transform, "Root/ClassRankPosition", out position)) {
            bool flag = false;
            if (position.transform.childCount == 0) {
                RankIcon = ClassRankIconUI.CreateUI(position);
            } else {
                ClassRankIconUI icon;
                Transform iconPosition = position.transform.GetChild(0);
                flag = Utility.ComponentNullCheck<ClassRankIconUI>(iconPosition.gameObject, out icon);
                if (!flag) { return; }
                RankIcon = icon;
            }
            // Runs for both the created and the reused icon, turning the position's local z into
            // the icon's depth.
            RankIcon.ZtoDepth(position.transform.localPosition.z);
        }
    }

    /// <summary>
    /// マルチルームデータセット
    /// </summary>
    /// <param name="mData">マルチデータ</param>
	public void SetMultiRoomPrm(MultiSendData mData) {
		// Needs Awake's widgets and a prior InitClassRank, since RankIcon is dereferenced below.
		// Only the first entry of Characters is shown, so the list must hold at least one
		// character.
		UserLevel.Text = mData.UserLevel.ToString();			//ユーザレベル
		UserName.Text = mData.UserName;							//ユーザ名
        UserNiceCount.Text = mData.UserNiceCount.ToString();    //ナイス数

        //ランクアイコン
        PvP.BattleRankData clsrank = PvP.BattleRankMaster.GetRankData(mData.ClassRank);
        RankIcon.SetCacheIconTex(clsrank.TexName);
		
		CharaName.Text = mData.Characters[0].Name;				//キャラ名
		CharaLevel.Text = mData.Characters[0].Level.ToString();	//キャラレベル
		// 幸運(成長力):最大の場合はアイコンを表示
		if(mData.Characters[0].Luck >= 200){
			GradeMaxIcon.enabled = true;
			CharaGrade.Text = string.Empty;
		}else{
			GradeMaxIcon.enabled = false;
			CharaGrade.Text = string.Format("{0}",mData.Characters[0].Luck);
			//現在は使用していないが、今後を考えて成長力上限と成長力が同じなら色を変更しておく
			if(mData.Characters[0].Luck >= mData.Characters[0].LuckMax){
				CharaGrade.TextColor = GameConst.LEVEL_MAX_COLOR;
			}else{
				CharaGrade.TextColor = Color.white;
			}
		}
		
		QuestTitle.Text = mData.QuestInfo.Title;				//クエストタイトル
		StageName.Text = mData.QuestInfo.StageName;				//ステージ名
		// The difficulty is printed as its ToString form in upper case.
		Difficulty.Text = mData.QuestInfo.Difficulty.ToString().ToUpper();	//難易度
		
        // The MultiSelect01 system text acts as a format string: the joined count fills {0} and
        // the maximum fills {1}, so 3 of 4 joined fills in 3 and 4.
        string joinNum = Toolbox.Get<GarbezaSystemText>().GetText("MultiSelect01");
		JoinUserNum.Text = string.Format(joinNum,mData.JoinUserNum,mData.MaxJoinUserNum);
		
		// Event quests use one fixed icon. Other quests pick the era sprite by the age code padded
		// to two digits, so age 3 gives userdata_era_03.
		if(!mData.QuestInfo.fEvent){
			//エイジコード00スルー
			int ageCode = (int)mData.QuestInfo.Age;
			AgeIcon.spriteName = string.Format("userdata_era_{0:D2}",ageCode);
		}else{
			AgeIcon.spriteName = "userdata_event_01";
		}
    }

	/// <summary>
	/// ステージ画像設定
	/// </summary>
	/// <param name="tex2d">画像</param>
    public void SetFrameMapImage(Texture2D tex2d) {
        // Only swaps the texture on the Landscape widget; loading the image is left to the caller.
        Landscape.mainTexture = tex2d;
    }

	/// <summary>
	/// インジケーター表示切り替え
	/// </summary>
	/// <param name="tf">表示切替(true:表示 false:非表示)</param>
	public void SetIndicatorObjActive(bool tf){
		// Depends on Awake having found Root/IndicatorSprite, since IndicatorObj is used without a
		// check.
		IndicatorObj.SetActive(tf);
	}

    /// <summary>
    /// 生成
    /// </summary>
	public static MultiUserDataUI CreateUI(GameObject parentObj, string name = null) {
        // A null or empty name falls back to MultiUserDataUI. The MultiUserData_Org prefab is
        // loaded from the participation resource path under parentObj. On failure an error is
        // logged and null is returned, so callers must check the result and still call
        // InitClassRank before SetMultiRoomPrm.
        MultiUserDataUI data = null;
        if (string.IsNullOrEmpty(name)) {
            name = "MultiUserDataUI";
        }
        GameObject rt = GarbezaUIUtility.CreateGameObject(
            name, parentObj,  GameConst.PARTICIPATION_RESOURCE_PATH + "MultiUserData_Org");

        if (rt == null) {
            Console.LogError("Miss MultiUserDataUI Create", true);
            return null;
        }
        data = rt.SetComponent<MultiUserDataUI>();
        return data;
    }
    
}//End Of Class MultiUserDataUI
