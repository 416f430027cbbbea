/*
 * Parses the server's event list into EventBaseData objects held in one static list, and answers
 * lookups over that list. CreateEventInfo must run first, and it replaces the list on each call.
 * It turns each event's optional campaign and its normal, hard and extreme quest arrays into
 * QuestData, halving stamina cost for the difficulties a StaminaHalf campaign names. The other
 * methods read the list and return null or -1 when no events were loaded.
 */
using System.Collections.Generic;

// ｲﾍﾞﾝﾄ情報
public class EventBaseData
{
	// ｲﾍﾞﾝﾄID
	public int Id { get; set; }
	
	// ｲﾍﾞﾝﾄ名
	public string Name { get; set; }
	
	// バナーURL
	public string BannerUrl { get; set; }

	// ｲﾍﾞﾝﾄ説明
	public string Detail { get; set; }
	
	// 詳細のURL
	public string DetailUrl { get; set; }
	
	// 開始日
	public string StartDate { get; set; }
	
	// 終了日
	public string EndDate { get; set; }
	
	// 残り時間
	public int LeftTime { get; set; }

	// ｸｴｽﾄCP
	public QuestCampaignData CpData { get; set; }

	// 難易度別ｸｴｽﾄﾃﾞｰﾀ 
	public Dictionary<QuestDifficulty, List<QuestData>> Quest { get; set; }
}

public static class EventInfo
{
	// 強制的に次のクエストCP扱いにする
	public static bool IsEventCp = false;

	// このゲームで開催されているｲﾍﾞﾝﾄのﾘｽﾄ
	private static List<EventBaseData> m_List = null;

	// 取得
	public static void CreateEventInfo(JsonNode jsonParams)
	{
		// When the list is null the method clears m_List and returns early.
		if (jsonParams["list"].Get<object>() == null)
		{
			// 開催しているｲﾍﾞﾝﾄはなし
			// 処理を中断する
			m_List = null;
			return;
		}
		m_List = new List<EventBaseData>();
		// Events keep the server's order, so positions from GetEventIndex match the array.
		for (int i = 0, max = jsonParams["list"].Count; i < max; i++)
		{
			JsonNode apiOneParams = jsonParams["list"][i];
			EventBaseData tmpEvent = new EventBaseData();
			tmpEvent.Id = (int)apiOneParams["eventId"].Get<long>();
			tmpEvent.Name = apiOneParams["name"].Get<string>();
			tmpEvent.BannerUrl = apiOneParams["bannerUrl"].Get<string>();
			tmpEvent.DetailUrl = apiOneParams["linkUrl"].Get<string>();
			tmpEvent.StartDate = apiOneParams["startDate"].Get<string>();
			tmpEvent.EndDate = apiOneParams["endDate"].Get<string>();
			tmpEvent.LeftTime = (int)apiOneParams["leftTime"].Get<long>();
			// cpEvent is optional, and CpData stays null without it. DifficultyList stays null
			// when cpDifficultyType is empty, which CreateQuestList treats as no halving.
			if (apiOneParams["cpEvent"].Get<object>() != null)
			{
				JsonNode cpParams = apiOneParams["cpEvent"];
				tmpEvent.CpData = new QuestCampaignData();
				tmpEvent.CpData.Type = (CampaignType)(int)cpParams["cpType"].Get<long>();
				tmpEvent.CpData.Title = cpParams["cpTitle"].Get<string>();
				tmpEvent.CpData.LeftSecCount = (int)cpParams["cpLimit"].Get<long>();
				int cpDifficultyCount = cpParams["cpDifficultyType"].Count;
				if (cpDifficultyCount > 0)
				{
					tmpEvent.CpData.DifficultyList = new List<QuestDifficulty>();
					for (int num = 0; num < cpDifficultyCount; num++)
					{
						tmpEvent.CpData.DifficultyList.Add((QuestDifficulty)(int)cpParams["cpDifficultyType"][num].Get<long>());
					}
				}
			}
			tmpEvent.Quest = new Dictionary<QuestDifficulty, List<QuestData>>();
			// The key names are indexed by difficulty values 0, 1 and 2, so QuestDifficulty.MAX
			// must be at most 3 or the array index goes out of range.
			string[] paramArr = {"normal", "hard", "extreme"};
			for (int difficulty = 0; difficulty < (int)QuestDifficulty.MAX; difficulty++)
			{
				if (apiOneParams[paramArr[difficulty]].Get<object>() == null)
				{
					// クエスト配列がnullなのでこのﾃﾞｨﾌｨｶﾙﾃｨは中止する
					continue;
				}
				// Only difficulties with a non-null array get a key, so readers must use
				// ContainsKey or TryGetValue.
				tmpEvent.Quest[(QuestDifficulty)difficulty] = CreateQuestList(apiOneParams[paramArr[difficulty]],
				                                                              tmpEvent.CpData,
				                                                              (QuestDifficulty)difficulty);
			}
			m_List.Add(tmpEvent);
		}
	}

	// クエスト情報を作成
	private static List<QuestData> CreateQuestList(JsonNode questParams, QuestCampaignData cpData, QuestDifficulty difficulty)
	{
		List<QuestData> questList = new List<QuestData>();

		for (int i = 0, max = questParams.Count; i < max; i++)
		{
			JsonNode questOnceParams = questParams[i];
			QuestData quest = new QuestData();
			// クエストの基本情報
			quest.Id = (int)questOnceParams["id"].Get<long>();
			quest.Type = (QuestType)(int)questOnceParams["type"].Get<long>();
			quest.State = (QuestState)(int)questOnceParams["state"].Get<long>();
			quest.IsGestClear = questOnceParams["IsGestClear"].Get<long>() != 0;
			quest.LockTitle = questOnceParams["lockTitle"].Get<string>();
			quest.Title = questOnceParams["title"].Get<string>();
			quest.StaminaCost = (int)questOnceParams["cost"].Get<long>();

			if (cpData != null && cpData.Type == CampaignType.StaminaHalf && cpData.DifficultyList != null)
			{
				// The half is taken from the saved original, so a difficulty listed twice is still
				// halved only once. Integer division rounds down, e.g. a cost of 15 becomes 7.
				int originalStamina = quest.StaminaCost;
				List<QuestDifficulty> questDifficulityList = cpData.DifficultyList;
				for (int num = 0; num < questDifficulityList.Count; num++)
				{
					if (difficulty == questDifficulityList[num])
					{
						// クエスト難易度が対象で一致した場合は半減する
						quest.StaminaCost = (int)(originalStamina / 2);
					}
				}
			}

			quest.MapId = questOnceParams["mapId"].Get<string>();
			quest.StoryId = questOnceParams["storyId"].Get<string>();
			// クエストクリアの報酬アイテム
			quest.ItemList = new List<ItemData>();
			for (int itemIndex = 0; itemIndex < questOnceParams["items"].Count; itemIndex++)
			{
				JsonNode itemOnceParams = questOnceParams["items"][itemIndex];
				ItemData item = new ItemData();
				item.Id = (int)itemOnceParams["Id"].Get<long>();
				item.Type = (ItemType)(int)itemOnceParams["type"].Get<long>();
				item.QuestRewardState = (ItemData.QuestItemState)(int)itemOnceParams["state"].Get<long>();
				// Id, type and reward state are set before CreateItemFormat runs on the same node,
				// with null as its second argument.
				item.CreateItemFormat(itemOnceParams, null);
				quest.ItemList.Add(item);
			}
			// 次のクエストとのリンク
			quest.NextQuestIds = new List<int>();
			for (int nextQuestIndex = 0; nextQuestIndex < questOnceParams["nextQuestId"].Count; nextQuestIndex++)
			{
				int questId = (int)questOnceParams["nextQuestId"][nextQuestIndex].Get<long>();
				quest.NextQuestIds.Add(questId);
			}
			// 限定条件
			quest.OnlyPlayType = (LimitedPlayType)(int)questOnceParams["onlyPlayType"].Get<long>();
			// クエスト説明文
			quest.Description = questOnceParams["detail"].Get<string>();
			quest.TargetBannerUrl = questOnceParams["targetBannerUrl"].Get<string>();
			quest.DetailLinkUrl = questOnceParams["linkUrl"].Get<string>();

			questList.Add(quest);
		}
		return questList;
	}

	// ﾘｽﾄ取得
	public static List<EventBaseData> GetList()
	{
		// An empty list is also reported as null, so callers only need a null check.
		if (m_List == null || m_List.Count < 1)
		{
			return null;
		}
		return m_List;
	}
	
	// 指定したｲﾍﾞﾝﾄIDのﾘｽﾄ番号を取得する
	public static int GetEventIndex(int eventId)
	{
		int result = -1;
		// An id of 0 counts as no event and returns -1; otherwise the first matching position is
		// returned.
		if (eventId == 0 || m_List == null)
		{
			return result;
		}

		for (int i = 0; i < m_List.Count; i++)
		{
			if (eventId == m_List[i].Id)
			{
				result = i;
				break;
			}
		}
				
		return result;
	}

	// URLのリストを取得する
	public static HashSet<string> GetBannerUrlList(int withQuestBannerIndex = 0)
	{
		// A negative index is treated as 0, so the first event's quest banners are then included.
		// An index past the end adds only the event banners. The HashSet drops duplicate URLs;
		// e.g. with three events and index 1, the result holds all three event banners plus the
		// second event's quest banners.
		if (withQuestBannerIndex < 0)
		{
			withQuestBannerIndex = 0;
		}
		if (m_List == null || m_List.Count < 1)
		{
			return null;
		}
		
		HashSet<string> bannerUrlList = new HashSet<string>();
		for (int i = 0; i < m_List.Count; i++)
		{
			bannerUrlList.Add(m_List[i].BannerUrl);
			if (withQuestBannerIndex == i)
			{
				// ｲﾍﾞﾝﾄのｸｴｽﾄ情報を取得する
				for (int j = 0; j < (int)QuestDifficulty.MAX; j++)
				{
					// A difficulty skipped during parsing has no key and is passed over.
					if (!m_List[i].Quest.ContainsKey((QuestDifficulty)j))
					{
						continue;
					}
					int questMax = m_List[i].Quest[(QuestDifficulty)j].Count;
					for (int k = 0; k < questMax; k++)
					{
						bannerUrlList.Add(m_List[i].Quest[(QuestDifficulty)j][k].TargetBannerUrl);
					}
				}
			}
		}

		return bannerUrlList;
	}

	// ﾄﾞﾛｯﾌﾟ報酬、ｸﾞﾗﾌｨｯｸ情報のみ
	// 条件に合致したｲﾍﾞﾝﾄﾃﾞｰﾀを取得する
	public static Dictionary<string, int> GetEventQuestBundleList(int eventId, QuestDifficulty difficulty)
	{
		if (GetList() == null)
		{
			return null;
		}

		Dictionary<string, int> bundleList = new Dictionary<string, int>();
		int index = GetEventIndex(eventId);
		if (index == -1)
		{
			// ｲﾍﾞﾝﾄが見つからなかった
			return null;
		}

		List<QuestData> questList;
		if (!GetList()[index].Quest.TryGetValue(difficulty, out questList))
		{
			return bundleList;
		}
		for (int i = 0; i < questList.Count; i++)
		{
			// 報酬ｱｲﾃﾑ
			for (int questItemIndex = 0; questItemIndex < questList[i].ItemList.Count; questItemIndex++)
			{
				// ﾄﾞﾛｯﾌﾟアイコン
				string bundle = questList[i].ItemList[questItemIndex].IconId;
				// Indexer assignment rather than Add, so an icon shared by several rewards is
				// stored once without throwing; a weapon reward also adds its Unit's icon id.
				bundleList[bundle] = 1;
				if (questList[i].ItemList[questItemIndex].Type == ItemType.Weapon)
				{
					// Unitの場合は顔画像も必要
					bundle = questList[i].ItemList[questItemIndex].Unit.IconId;
					bundleList[bundle] = 1;
				}
			}
		}

		return bundleList;
	}
}
