// Stand-in for the game server's mailbox answers: updatePost (the user's gifts and their history) and postChangeMailState
// (read, receive, protect, remove); a new user's first look finds the welcome gifts of mail.json.
using System;
using System.Collections.Generic;

namespace GameServer
{
	public class MailGift
	{
		public int Type { get; set; }		// 0 weapon, 1 costume, 2 ruby, 3 gold
		public int Id { get; set; }
		public int Num { get; set; } = 1;
		public int Price { get; set; }
	}

	public class Mail
	{
		public int Id { get; set; }
		public int State { get; set; }		// 0 unread, 1 read, 2 received
		public int Protect { get; set; }
		public string Title { get; set; } = "";
		public string Detail { get; set; } = "";
		public string DeliveryDate { get; set; } = "";
		public string Limit { get; set; } = "";
		public MailGift Gift { get; set; }
	}

	public partial class GameApi
	{
		const string MailDateFormat = "yyyy/MM/dd HH:mm:ss";

		partial void RegisterPost()
		{
			handlers["updatePost"] = UpdatePost;
			handlers["postChangeMailState"] = PostChangeMailState;
		}

		void SendWelcomeMail(User u)
		{
			if (u.MailSent == 1) return;
			u.MailSent = 1;
			DateTime now = DateTime.Now;
			foreach (object o in MasterData.List(masters.Get("mail").GetValueOrDefault("welcome")))
			{
				Dictionary<string, object> w = MasterData.Dict(o);
				Dictionary<string, object> g = MasterData.Dict(w.GetValueOrDefault("gift"));
				u.Mails.Add(new Mail { Id = u.NextMailId++, Title = w["title"] as string ?? "", Detail = w["detail"] as string ?? "",
					DeliveryDate = now.ToString(MailDateFormat), Limit = now.AddDays(MasterData.Long(w.GetValueOrDefault("days"), 30)).ToString(MailDateFormat),
					Gift = g.Count == 0 ? null : new MailGift { Type = (int)MasterData.Long(g["type"]), Id = (int)MasterData.Long(g["Id"]),
						Num = (int)MasterData.Long(g.GetValueOrDefault("num"), 1), Price = (int)MasterData.Long(g.GetValueOrDefault("price")) } });
			}
		}

		static Dictionary<string, object> MailNode(Mail m)
		{
			Dictionary<string, object> gift = new Dictionary<string, object>();
			if (m.Gift != null)
			{
				gift["Id"] = (long)m.Gift.Id;
				gift["type"] = (long)m.Gift.Type;
				gift["num"] = (long)m.Gift.Num;
				gift["price"] = (long)m.Gift.Price;
			}
			return new Dictionary<string, object> { { "Id", (long)m.Id }, { "state", (long)m.State }, { "protect", (long)m.Protect },
				{ "title", m.Title }, { "detail", m.Detail }, { "deliveryDate", m.DeliveryDate }, { "limit", m.Limit }, { "gift", gift } };
		}

		// getType 0: every unreceived gift and the newest page of the history; 2: the page of history older than mail Id.
		void UpdatePost(Request req, string operate, Dictionary<string, object> param, List<object> reply)
		{
			User u = req.User;
			SendWelcomeMail(u);
			Dictionary<string, object> box = masters.Get("mail");
			int pageSize = (int)MasterData.Long(box.GetValueOrDefault("pageSize"), 10);
			long getType = MasterData.Long(param.GetValueOrDefault("getType"));
			long before = MasterData.Long(param.GetValueOrDefault("Id"));
			List<object> unReceive = new List<object>();
			List<Mail> history = new List<Mail>();
			foreach (Mail m in u.Mails)
			{
				if (m.State < 2)
				{
					if (getType != 2) unReceive.Add(MailNode(m));
				}
				else history.Add(m);
			}
			history.Sort((a, b) => b.Id - a.Id);
			List<object> received = new List<object>();
			foreach (Mail m in history)
			{
				if (received.Count >= pageSize) break;
				if (getType == 2 && before > 0 && m.Id >= before) continue;
				received.Add(MailNode(m));
			}
			Section(reply, "updatePost", new Dictionary<string, object> {
				{ "mailCapacity", MasterData.Long(box.GetValueOrDefault("mailCapacity"), 100) },
				{ "protectMax", MasterData.Long(box.GetValueOrDefault("protectMax"), 20) },
				{ "unreceiveLimit", MasterData.Long(box.GetValueOrDefault("unreceiveLimit"), 100) },
				{ "responsedReceiveCnt", (long)pageSize }, { "receivedEnd", (long)history.Count },
				{ "unReceive", unReceive }, { "received", received } });
		}

		// Each order "0" read, "1" receive, "2" protect (a toggle), "3" remove answers with the ids it applied to;
		// a receive gives the gift to the user (a weapon or costume only while the carry limit allows).
		void PostChangeMailState(Request req, string operate, Dictionary<string, object> param, List<object> reply)
		{
			User u = req.User;
			int carryMax = CarryMax(u);
			Dictionary<string, object> answer = new Dictionary<string, object>();
			for (int order = 0; order <= 3; order++)
			{
				if (!param.ContainsKey(order.ToString())) continue;
				List<object> done = new List<object>();
				foreach (object o in MasterData.List(param[order.ToString()]))
				{
					int id = (int)MasterData.Long(o);
					Mail m = u.Mails.Find(x => x.Id == id);
					if (m == null) continue;
					if (order == 0)
					{
						if (m.State != 0) continue;
						m.State = 1;
					}
					else if (order == 1)
					{
						if (m.State == 2) continue;
						if (m.Gift != null)
						{
							if ((m.Gift.Type == 0 || m.Gift.Type == 1) && u.Items.Count + m.Gift.Num > carryMax) continue;
							Give(u, new Dictionary<string, object> { { "type", (long)m.Gift.Type }, { "Id", (long)m.Gift.Id },
								{ "num", (long)m.Gift.Num }, { "price", (long)m.Gift.Price * m.Gift.Num } });
						}
						m.State = 2;
					}
					else if (order == 2)
					{
						if (m.State != 2) continue;
						m.Protect ^= 1;
					}
					else
					{
						if (m.State != 2 || m.Protect == 1) continue;
						u.Mails.Remove(m);
					}
					done.Add((long)id);
				}
				answer[order.ToString()] = done;
			}
			Section(reply, "postChangeMailState", answer);
		}
	}
}
