// Stand-in for the game server's chance time: the right a user is granted (a lost battle or a reinforce: their handlers
// count them, and every grantEvery-th of data/chanceTime.json gives it, answered in the same reply), the offer it opens (data/chanceTime.json: a gacha, a ruby sale or a warehouse
// extension), its draw (gachaSend with the chance gacha's button, GachaShopApi.cs) and its end.
using System.Collections.Generic;

namespace GameServer
{
	public partial class GameApi
	{
		static readonly string[] ChanceTypes = { "gachaType", "rubyType", "boxAddType" };

		partial void RegisterChanceTime()
		{
			handlers["chanceTimeInfo"] = ChanceTimeInfo;
			handlers["endChanceTime"] = EndChanceTime;
		}

		// Counts this request of the user's (battleLose, enhancementSend); every grantEvery[operate]-th one gives the right.
		// Call it before the request's own section: the game reads the offer before it goes on from its answer.
		void CountForChanceTime(User u, string operate, List<object> reply)
		{
			long every = MasterData.Long(MasterData.Dict(masters.Get("chanceTime").GetValueOrDefault("grantEvery")).GetValueOrDefault(operate));
			int n;
			u.ChanceTimeCounts.TryGetValue(operate, out n);
			u.ChanceTimeCounts[operate] = ++n;
			if (every > 0 && n % every == 0)
			{
				GrantChanceTime(u, reply);
			}
		}

		// Gives the user the right and adds the offer to the reply (the game opens the chance time on it).
		void GrantChanceTime(User u, List<object> reply)
		{
			u.ChanceTimeRight = 1;
			Section(reply, "chanceTimeInfo", ChanceTimeOffer(u));
		}

		// The chance gacha: the gachaType of chanceTime.json, with its buttons and lines as gacha.json has them.
		Dictionary<string, object> ChanceGacha()
		{
			return MasterData.Dict(masters.Get("chanceTime").GetValueOrDefault("gachaType"));
		}

		// The user's wallet and the offer; a gacha offers its first button.
		Dictionary<string, object> ChanceTimeOffer(User u)
		{
			Dictionary<string, object> p = new Dictionary<string, object>();
			Wallet(u, p);
			Dictionary<string, object> data = masters.Get("chanceTime");
			foreach (string type in ChanceTypes)
			{
				if (!data.ContainsKey(type)) continue;
				Dictionary<string, object> offer = MasterData.Dict(data[type]);
				if (type == "gachaType")
				{
					offer["button"] = MasterData.List(offer.GetValueOrDefault("buttons"))[0];
					offer.Remove("buttons");
					offer.Remove("lines");
				}
				p[type] = offer;
				break;
			}
			return p;
		}

		// The offer of the right the user holds (asked from the home); with no right, the game's "chance time over" error.
		void ChanceTimeInfo(Request req, string operate, Dictionary<string, object> param, List<object> reply)
		{
			if (req.User.ChanceTimeRight == 0)
			{
				Section(reply, operate, Error("a301-0032", "The chance time is over."));
				return;
			}
			Section(reply, operate, ChanceTimeOffer(req.User));
		}

		void EndChanceTime(Request req, string operate, Dictionary<string, object> param, List<object> reply)
		{
			req.User.ChanceTimeRight = 0;
			Section(reply, operate, new Dictionary<string, object>());
		}
	}
}
