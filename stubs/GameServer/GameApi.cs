// Stand-in for the game's API server: decodes a request as the game's RequestClient sends it and answers each section
// with the section the game's handler reads, from the user it keeps and the master data files. A request it has no
// handler for is answered with the game's error section ("unknown", errorCode a001-0001), which the game shows.
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using BlowFishCS;
using Microsoft.AspNetCore.Http;
using MiniJSON;

namespace GameServer
{
	public partial class GameApi
	{
		delegate void Handler(Request req, string operate, Dictionary<string, object> param, List<object> reply);

		class Request
		{
			public User User;
			public string Aid;
			public List<object> Sections;
		}

		readonly MasterData masters;
		readonly UserStore users;
		readonly Dictionary<string, object> config;
		readonly string firstKey;
		readonly Dictionary<string, Handler> handlers = new Dictionary<string, Handler>();

		// Masters whose reply carries new entries under "addList" (the game stores addList on first load and merges it later).
		static readonly string[] AddListMasters = { "weaponMasterList", "unitMasterList", "costumeMasterList" };
		// Masters the game saves whole: the reply is the file as it is.
		static readonly string[] WholeMasters = { "skillList", "evoMaterials", "enhancementLvTable", "enhancementCostTable",
			"growthFormulaTable", "missionMasterList", "pvpAllRankList", "mapList", "gachaDescription" };

		public GameApi(MasterData masters, UserStore users)
		{
			this.masters = masters;
			this.users = users;
			config = masters.Get("config");
			firstKey = (string)config["firstKey"];

			handlers["firstRun"] = FirstRun;
			handlers["signingRun"] = SigningRun;
			handlers["checkSerial"] = SigningRun;		// the game has no checkSerial handler: a signingRun section finishes start-up
			handlers["cacheClear"] = CacheClear;
			handlers["playTimeCounter"] = PlayTimeCounter;
			handlers["pvCounter"] = PvCounter;
			handlers["skipTutorialStoryIds"] = SkipTutorialStoryIds;
			handlers["serviceStatus"] = ServiceStatus;
			handlers["userStatus"] = UserStatus;
			// A master without a data file gets the plain empty answer.
			foreach (string m in AddListMasters) if (masters.Has(m)) handlers[m] = AddListMaster;
			foreach (string m in WholeMasters) if (masters.Has(m)) handlers[m] = WholeMaster;
			// The requests of the tutorial and the home, in their own files.
			RegisterTutorial();
			RegisterHome();
			RegisterStages();
			RegisterGachaShop();
			RegisterPost();
			RegisterMission();
			RegisterParty();
			RegisterMenu();
			RegisterCharacter();
			RegisterBattle();
			RegisterRuby();
			RegisterChanceTime();
			RegisterEquip();
			RegisterMulti();
		}

		partial void RegisterTutorial();
		partial void RegisterHome();
		partial void RegisterStages();
		partial void RegisterGachaShop();
		partial void RegisterPost();
		partial void RegisterMission();
		partial void RegisterParty();
		partial void RegisterMenu();
		partial void RegisterCharacter();
		partial void RegisterBattle();
		partial void RegisterRuby();
		partial void RegisterChanceTime();
		partial void RegisterEquip();
		partial void RegisterMulti();

		public async Task Handle(HttpContext ctx)
		{
			string data = null;
			if (ctx.Request.HasFormContentType)
			{
				IFormCollection form = await ctx.Request.ReadFormAsync();
				data = form["JsonData"];
			}
			string ktype = ctx.Request.Headers["ktype"];
			string wosid = ctx.Request.Headers["wosid"];
			byte[] body;
			bool encrypted;
			lock (users.Gate)
			{
				body = Answer(data, ktype, wosid, out encrypted);
			}
			ctx.Response.StatusCode = 200;
			ctx.Response.Headers["ENCRYPTED"] = encrypted ? "1" : "0";
			ctx.Response.ContentType = encrypted ? "application/octet-stream" : "application/json";
			await ctx.Response.Body.WriteAsync(body, 0, body.Length);
		}

		byte[] Answer(string data, string ktype, string wosid, out bool encrypted)
		{
			encrypted = false;
			if (string.IsNullOrEmpty(data))
			{
				return Plain("a001-0001", "no JsonData");
			}
			byte[] cipher;
			try
			{
				cipher = Convert.FromBase64String(SafeUrlBase64Decode(data));
			}
			catch (FormatException)
			{
				return Plain("a001-0001", "JsonData is not base64");
			}

			// The reply is encrypted with the key that opened the request (the game decrypts with the key it sent with).
			User user = users.Find(wosid);
			List<string> keys = new List<string>();
			if (ktype != "0" && user != null)
			{
				keys.Add(user.Token);
				if (!string.IsNullOrEmpty(user.PrevToken)) keys.Add(user.PrevToken);
			}
			keys.Add(firstKey);
			string key = null;
			List<object> sections = null;
			foreach (string k in keys)
			{
				sections = Json.Deserialize(Encoding.UTF8.GetString(new BlowFish(k).Decrypt_ECB(cipher))) as List<object>;
				if (sections != null && sections.Count > 0 && sections[0] is Dictionary<string, object>)
				{
					key = k;
					break;
				}
				sections = null;
			}
			if (key == null)
			{
				return Plain("a001-0002", "The request could not be read. Reset the data to play again.");
			}

			Request req = new Request { User = user, Sections = sections };
			Dictionary<string, object> head = (Dictionary<string, object>)sections[0];
			req.Aid = head.ContainsKey("aid") ? head["aid"] as string : null;
			if (user != null && req.Aid != null && req.Aid == user.ReplyAid && user.Reply != null)
			{
				encrypted = true;
				return user.Reply;		// a resend under the same serial
			}

			List<object> reply = new List<object>();
			reply.Add(new Dictionary<string, object> { { "bundle", (string)config["bundleStamp"] } });
			// firstRun is answered first: the common sections (pvCounter, …) come before it and need its new user.
			List<object> order = sections.GetRange(1, sections.Count - 1);
			int first = order.FindIndex(o => o is Dictionary<string, object> d && d.GetValueOrDefault("operate") as string == "firstRun");
			if (first > 0)
			{
				object firstRun = order[first];
				order.RemoveAt(first);
				order.Insert(0, firstRun);
			}
			foreach (object o in order)
			{
				Dictionary<string, object> section = o as Dictionary<string, object>;
				if (section == null || !(section.GetValueOrDefault("operate") is string)) continue;
				string operate = (string)section["operate"];
				Dictionary<string, object> param = MasterData.Dict(section.GetValueOrDefault("params"));
				Handler h;
				if (operate != "firstRun" && req.User == null)
				{
					Section(reply, "unknown", Error("a001-0002", "This user is not known here. Reset the data to play again."));
					break;
				}
				if (handlers.TryGetValue(operate, out h))
				{
					h(req, operate, param, reply);
				}
				else
				{
					Section(reply, "unknown", Error("a001-0001", "The server does not handle " + operate + "."));
					break;
				}
			}
			if (req.User != null) users.Save();

			byte[] body = new BlowFish(key).Encrypt_ECB(Encoding.UTF8.GetBytes(Json.Serialize(reply)));
			if (req.User != null && req.Aid != null)
			{
				req.User.ReplyAid = req.Aid;
				req.User.Reply = body;
			}
			encrypted = true;
			return body;
		}

		static string SafeUrlBase64Decode(string s)
		{
			string t = s.Trim().Replace('-', '+').Replace('_', '/').Replace(' ', '+');
			if (t.Length % 4 != 0) t = t.PadRight(t.Length + 4 - t.Length % 4, '=');
			return t;
		}

		static byte[] Plain(string code, string message)
		{
			List<object> reply = new List<object> {
				new Dictionary<string, object> { { "response", "unknown" }, { "params", Error(code, message) } } };
			return Encoding.UTF8.GetBytes(Json.Serialize(reply));
		}

		static Dictionary<string, object> Error(string code, string message)
		{
			return new Dictionary<string, object> { { "errorCode", code }, { "message", message } };
		}

		static void Section(List<object> reply, string name, Dictionary<string, object> param)
		{
			reply.Add(new Dictionary<string, object> { { "response", name }, { "params", param } });
		}

		static long Now()
		{
			return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		}

		// --- user -------------------------------------------------------------------------------------------------

		void FirstRun(Request req, string operate, Dictionary<string, object> param, List<object> reply)
		{
			Dictionary<string, object> fresh = MasterData.Dict(config["newUser"]);
			User u = users.Create();
			u.Name = (string)fresh["name"];
			u.Level = (int)MasterData.Long(fresh["level"], 1);
			u.Gold = (int)MasterData.Long(fresh["gold"]);
			u.FreeRuby = (int)MasterData.Long(fresh["freeRuby"]);
			u.ChargeRuby = 0;
			u.Stamina = MaxStamina(u);
			u.StaminaAt = Now();
			u.LastLoginDate = DateTime.UtcNow.ToString("yyyy-MM-dd");		// the first day counts as a login day
			u.LoginDays = 1;
			foreach (object id in MasterData.List(fresh["characters"])) u.Characters.Add((int)MasterData.Long(id));
			foreach (object o in MasterData.List(fresh["items"]))
			{
				Dictionary<string, object> it = MasterData.Dict(o);
				u.Items.Add(new CarryItem { TypeId = (int)MasterData.Long(it["typeId"]), Id = (int)MasterData.Long(it["Id"]),
					CarryId = u.NextCarryId++, Equip = (int)MasterData.Long(it.GetValueOrDefault("equip")), Lv = (int)MasterData.Long(it.GetValueOrDefault("lv"), 1),
					ReceivedDate = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss") });
			}
			foreach (KeyValuePair<string, object> m in MasterData.Dict(fresh.GetValueOrDefault("evoMaterials"))) u.EvoMaterials[m.Key] = (int)MasterData.Long(m.Value);
			req.User = u;
			Section(reply, "firstRun", new Dictionary<string, object> {
				{ "fReset", MasterData.Long(param.GetValueOrDefault("fReset")) },
				{ "wosid", u.WoSID }, { "token", u.Token }, { "userid", u.UserId }, { "name", u.Name } });
		}

		// Also the answer to checkSerial: a new token, handed out under the old key.
		void SigningRun(Request req, string operate, Dictionary<string, object> param, List<object> reply)
		{
			User u = req.User;
			u.PrevToken = u.Token;
			u.Token = users.NewToken();
			u.LastAid = req.Aid ?? "";
			string today = DateTime.UtcNow.ToString("yyyy-MM-dd");
			if (u.LastLoginDate != today)
			{
				u.LastLoginDate = today;
				u.LoginDays++;
			}
			Section(reply, "signingRun", new Dictionary<string, object> {
				{ "token", u.Token }, { "userid", u.UserId }, { "name", u.Name } });
		}

		void CacheClear(Request req, string operate, Dictionary<string, object> param, List<object> reply)
		{
			Section(reply, "cacheClear", new Dictionary<string, object> { { "lastDate", (string)config["cacheClearDate"] } });
		}

		void PlayTimeCounter(Request req, string operate, Dictionary<string, object> param, List<object> reply)
		{
			req.User.PlaySec += (int)MasterData.Long(param.GetValueOrDefault("SecCount"));
			Section(reply, "playTimeCounter", new Dictionary<string, object>());
		}

		// The screens' view counts (screen id -> views since the last report), added to the user's.
		void PvCounter(Request req, string operate, Dictionary<string, object> param, List<object> reply)
		{
			foreach (KeyValuePair<string, object> v in param)
			{
				req.User.PageViews[v.Key] = req.User.PageViews.GetValueOrDefault(v.Key) + (int)MasterData.Long(v.Value);
			}
			Section(reply, operate, new Dictionary<string, object>());
		}

		// The tutorial's stories the user skipped (a skipped story counts as read).
		void SkipTutorialStoryIds(Request req, string operate, Dictionary<string, object> param, List<object> reply)
		{
			foreach (object id in MasterData.List(param.GetValueOrDefault("skipStoryIds")))
			{
				if (id is string story && !req.User.ReadStories.Contains(story)) req.User.ReadStories.Add(story);
			}
			Section(reply, operate, new Dictionary<string, object>());
		}

		void ServiceStatus(Request req, string operate, Dictionary<string, object> param, List<object> reply)
		{
			Dictionary<string, object> p = masters.Get("serviceStatus");
			List<object> charaList = new List<object>();
			foreach (KeyValuePair<string, object> c in masters.Get("characters"))
			{
				Dictionary<string, object> d = MasterData.Dict(c.Value);
				charaList.Add(new Dictionary<string, object> { { "Id", MasterData.Long(d["Id"]) }, { "name", d["name"] }, { "modelId", d["modelId"] } });
			}
			p["charaList"] = charaList;
			Section(reply, "serviceStatus", p);
		}

		int MaxStamina(User u)
		{
			return (int)MasterData.Long(config["staminaBase"]) + u.Level;
		}

		// Stamina recovered since it was last counted (one point every recoverPerSec seconds).
		void Recover(User u, out int recoverStaminaSec)
		{
			int per = (int)MasterData.Long(config["recoverPerSec"], 180);
			int max = MaxStamina(u);
			long now = Now();
			if (u.Stamina >= max)
			{
				u.StaminaAt = now;
				recoverStaminaSec = 0;
				return;
			}
			int gained = (int)((now - u.StaminaAt) / per);
			u.Stamina = Math.Min(max, u.Stamina + gained);
			u.StaminaAt += (long)gained * per;
			recoverStaminaSec = u.Stamina >= max ? 0 : (int)(per * (max - u.Stamina) - (now - u.StaminaAt));
		}

		void UserStatus(Request req, string operate, Dictionary<string, object> param, List<object> reply)
		{
			User u = req.User;
			List<object> levels = MasterData.List(config["levelExp"]);
			int maxLevel = levels.Count;
			long prevExp = MasterData.Long(levels[Math.Min(u.Level, maxLevel) - 1]);
			long targetExp = u.Level < maxLevel ? MasterData.Long(levels[u.Level]) : prevExp;
			int recoverSec;
			Recover(u, out recoverSec);
			Dictionary<string, object> castle = MasterData.Dict(config["castle"]);
			Section(reply, "userStatus", new Dictionary<string, object> {
				{ "userId", u.UserId }, { "name", u.Name }, { "loginDayCnt", (long)u.LoginDays }, { "nice", (long)u.Nice },
				{ "myAge", (long)u.MyAge }, { "level", (long)u.Level }, { "maxLevel", (long)maxLevel },
				{ "prevExp", prevExp }, { "nowExp", (long)u.Exp }, { "targetExp", targetExp },
				{ "nowStamina", (long)u.Stamina }, { "maxStamina", (long)MaxStamina(u) }, { "recoverStaminaSec", (long)recoverSec },
				{ "recoverPerSec", MasterData.Long(config["recoverPerSec"], 180) }, { "recoverPerStamina", 1L },
				{ "ruby", (long)(u.FreeRuby + u.ChargeRuby) }, { "freeRuby", (long)u.FreeRuby }, { "chargeRuby", (long)u.ChargeRuby },
				{ "gold", (long)u.Gold }, { "carryItemNow", (long)u.Items.Count }, { "carryItemMax", (long)CarryMax(u) },
				{ "coopUnLock", (long)u.CoopUnLock }, { "pvpUnLock", (long)u.PvpUnLock }, { "gvgUnLock", 0L }, { "doneGachaTutorial", (long)u.DoneGachaTutorial },
				{ "pvpRankId", MasterData.Long(config["pvpRankId"], 1) }, { "nowBp", (long)u.Bp },
				{ "castle", new Dictionary<string, object> { { "modelId", castle["modelId"] }, { "lv", MasterData.Long(castle["lv"]) },
					{ "hp", MasterData.Long(castle["hp"]) }, { "def", MasterData.Long(castle["def"]) } } } });
		}

		// --- masters (version-gated) ------------------------------------------------------------------------------

		// {version, addList:{…}, list:{}}: every entry goes out while the game's copy is older, nothing once it is current.
		void AddListMaster(Request req, string operate, Dictionary<string, object> param, List<object> reply)
		{
			string name = operate;
			Dictionary<string, object> file = masters.Get(name);
			long version = MasterData.Long(file.GetValueOrDefault("version"), 1);
			bool older = MasterData.Long(param.GetValueOrDefault("version")) < version;
			Section(reply, name, new Dictionary<string, object> {
				{ "version", version },
				{ "addList", older ? MasterData.Dict(file.GetValueOrDefault("list")) : new Dictionary<string, object>() },
				{ "list", new Dictionary<string, object>() } });
		}

		// The file as it is (with its version): the game saves these whole.
		void WholeMaster(Request req, string operate, Dictionary<string, object> param, List<object> reply)
		{
			string name = operate;
			Dictionary<string, object> file = masters.Get(name);
			if (!file.ContainsKey("version")) file["version"] = 1L;
			Section(reply, name, file);
		}
	}
}
