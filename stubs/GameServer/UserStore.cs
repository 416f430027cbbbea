// Stand-in for the game server's user records: kept in memory and in one small JSON file (users.json) in the data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace GameServer
{
	public class CarryItem
	{
		public int TypeId { get; set; }		// 0 weapon, 1 costume
		public int CarryId { get; set; }
		public int Id { get; set; }
		public int Lv { get; set; } = 1;
		public int Exp { get; set; }
		public int Luck { get; set; }
		public int Lock { get; set; }
		public int Equip { get; set; }		// the id of the character wearing it, 0 for none
		public int NewFlag { get; set; }
		public string ReceivedDate { get; set; } = "";
	}

	public class User
	{
		public string WoSID { get; set; }
		public string UserId { get; set; }
		public string Token { get; set; }
		public string PrevToken { get; set; } = "";
		public string LastAid { get; set; } = "";
		public string Name { get; set; } = "";
		public int Level { get; set; } = 1;
		public int Exp { get; set; }
		public int Gold { get; set; }
		public int FreeRuby { get; set; }
		public int ChargeRuby { get; set; }
		public int Stamina { get; set; }
		public long StaminaAt { get; set; }
		public int MyAge { get; set; }
		public int LoginDays { get; set; }
		public string LastLoginDate { get; set; } = "";
		public int DoneGachaTutorial { get; set; }		// 1 once the tutorial draw is done (GachaShopApi.cs)
		public bool GachaTutorial { get; set; }		// the gacha was last asked for in the tutorial: the next draw is the free one
		public int CoopUnLock { get; set; }		// co-op and PvP on the home menu: 0 locked, 1 open (once the tutorial's era is chosen)
		public int PvpUnLock { get; set; }
		public int Bp { get; set; }		// PvP battle points (MultiApi.cs)
		public int Nice { get; set; }		// "nice"s from PvP opponents (MultiApi.cs)
		public List<string> RematchLog { get; set; } = new List<string>();		// "winlose:yesno" of each PvP result's rematch choice
		public int PlaySec { get; set; }
		public Dictionary<string, int> PageViews { get; set; } = new Dictionary<string, int>();		// screen id -> views (pvCounter)
		public int NextCarryId { get; set; } = 1;
		public List<int> Characters { get; set; } = new List<int>();
		public List<CarryItem> Items { get; set; } = new List<CarryItem>();
		public Dictionary<string, int> EvoMaterials { get; set; } = new Dictionary<string, int>();		// evolution material id -> count (EquipApi.cs)
		public List<string> Library { get; set; } = new List<string>();		// "typeId:Id" of every item the user has owned (EquipApi.cs)
		public List<string> ReadStories { get; set; } = new List<string>();		// tutorial stories skipped (GameApi.cs: skipTutorialStoryIds)
		public List<int> ClearedQuests { get; set; } = new List<int>();		// quest ids cleared (StageApi.cs: stage and quest states)
		public string LoginBonusDate { get; set; } = "";
		public int LoginBonusCount { get; set; }
		public int SoloWins { get; set; }
		public int SoloBattles { get; set; }
		public int MultiWins { get; set; }
		public int MultiBattles { get; set; }
		public int PvpWins { get; set; }
		public int PvpBattles { get; set; }
		public Dictionary<string, int> MissionStates { get; set; } = new Dictionary<string, int>();		// mission Id -> the game's mission state
		public List<Mail> Mails { get; set; } = new List<Mail>();		// the mailbox: gifts and their history (PostApi.cs)
		public int NextMailId { get; set; } = 1;
		public int MailSent { get; set; }		// 1 once the welcome gifts are in the mailbox
		public Dictionary<string, int> CharaSkills { get; set; } = new Dictionary<string, int>();		// character Id -> its chosen skill (CharacterApi.cs)
		public List<string> CampaignCodes { get; set; } = new List<string>();		// campaign codes used (MenuApi.cs)
		public string DeviceMoveCode { get; set; } = "";		// the issued transfer code and its date (MenuApi.cs)
		public string DeviceMoveDate { get; set; } = "";
		public SavedBattle Battle { get; set; }		// the battle begun and not yet ended (BattleApi.cs)
		public List<string> Lessons { get; set; } = new List<string>();		// the in-battle lessons given: ability, pandora, sight (BattleApi.cs)
		public Dictionary<string, int> CharaExp { get; set; } = new Dictionary<string, int>();		// character Id -> its experience from battles
		public string PushToken { get; set; } = "";		// the device's push registration id (MenuApi.cs)
		public int ChanceTimeRight { get; set; }		// 1 while the user holds a chance time (ChanceTimeApi.cs)
		public Dictionary<string, int> ChanceTimeCounts { get; set; } = new Dictionary<string, int>();		// lost battles, reinforces counted toward it
		public int WarehouseAdded { get; set; }		// warehouse extensions bought (RubyApi.cs)
		public int BirthYear { get; set; }		// the birth month the ruby store asks for (RubyApi.cs)
		public int BirthMonth { get; set; }
		// The last request's serial and encrypted reply: a resend under the same serial gets the same reply.
		[System.Text.Json.Serialization.JsonIgnore] public string ReplyAid { get; set; }
		[System.Text.Json.Serialization.JsonIgnore] public byte[] Reply { get; set; }
	}

	public class UserStore
	{
		readonly string file;
		readonly object gate = new object();
		readonly Dictionary<string, User> byWoSID = new Dictionary<string, User>();
		readonly Random random = new Random();

		public UserStore(string folder)
		{
			Directory.CreateDirectory(folder);
			file = Path.Combine(folder, "users.json");
			if (File.Exists(file))
			{
				foreach (User u in JsonSerializer.Deserialize<List<User>>(File.ReadAllText(file)))
				{
					byWoSID[u.WoSID] = u;
				}
			}
		}

		public object Gate { get { return gate; } }

		public User Find(string wosid)
		{
			if (string.IsNullOrEmpty(wosid)) return null;
			User u;
			return byWoSID.TryGetValue(wosid, out u) ? u : null;
		}

		public User FindByUserId(string userId)
		{
			foreach (User u in byWoSID.Values) if (u.UserId == userId) return u;
			return null;
		}

		public User FindByDeviceMoveCode(string code)
		{
			foreach (User u in byWoSID.Values) if (u.DeviceMoveCode == code) return u;
			return null;
		}

		public User Create()
		{
			User u = new User();
			do
			{
				u.WoSID = RandomText("0123456789abcdef", 32);
			}
			while (byWoSID.ContainsKey(u.WoSID));
			u.UserId = (100000000 + byWoSID.Count * 7919 + random.Next(1000)).ToString();
			u.Token = NewToken();
			byWoSID[u.WoSID] = u;
			return u;
		}

		public string NewToken()
		{
			return RandomText("ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789", 32);
		}

		string RandomText(string chars, int length)
		{
			char[] c = new char[length];
			for (int i = 0; i < length; i++) c[i] = chars[random.Next(chars.Length)];
			return new string(c);
		}

		public void Save()
		{
			List<User> all = new List<User>(byWoSID.Values);
			string tmp = file + ".tmp";
			File.WriteAllText(tmp, JsonSerializer.Serialize(all, new JsonSerializerOptions { WriteIndented = true }));
			File.Move(tmp, file, true);
		}
	}
}
