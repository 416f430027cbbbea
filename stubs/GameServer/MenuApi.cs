// Stand-in for the game server's menu answers: campaign codes (sendCampaignCode), device transfer (codeIssue, deviceMove)
// and the device's push token (userPushNotifyToken).
using System;
using System.Collections.Generic;

namespace GameServer
{
	public partial class GameApi
	{
		partial void RegisterMenu()
		{
			handlers["sendCampaignCode"] = SendCampaignCode;
			handlers["codeIssue"] = CodeIssue;
			handlers["deviceMove"] = DeviceMove;
			handlers["userPushNotifyToken"] = UserPushNotifyToken;
		}

		// {notifyToken}: the device's push registration id is kept ("" once the device stops push).
		void UserPushNotifyToken(Request req, string operate, Dictionary<string, object> param, List<object> reply)
		{
			req.User.PushToken = param.GetValueOrDefault("notifyToken") as string ?? "";
			Section(reply, operate, new Dictionary<string, object>());
		}

		// A code of campaignCodes.json gives its reward once a user; the game shows the message either way (a001-0011 on a refusal).
		void SendCampaignCode(Request req, string operate, Dictionary<string, object> param, List<object> reply)
		{
			User u = req.User;
			Dictionary<string, object> data = masters.Get("campaignCodes");
			string code = (param.GetValueOrDefault("code") as string ?? "").Trim();
			Dictionary<string, object> reward = MasterData.Dict(MasterData.Dict(data.GetValueOrDefault("codes")).GetValueOrDefault(code));
			if (reward.Count == 0)
			{
				Section(reply, operate, Error("a001-0011", (string)data["unknownMessage"]));
				return;
			}
			if (u.CampaignCodes.Contains(code))
			{
				Section(reply, operate, Error("a001-0011", (string)data["usedMessage"]));
				return;
			}
			u.CampaignCodes.Add(code);
			Give(u, reward);
			Section(reply, operate, new Dictionary<string, object> { { "message", (string)reward["message"] } });
		}

		// The user's transfer code: kept until a new one is asked for ("new" 1) or it is used.
		void CodeIssue(Request req, string operate, Dictionary<string, object> param, List<object> reply)
		{
			User u = req.User;
			if (string.IsNullOrEmpty(u.DeviceMoveCode) || MasterData.Long(param.GetValueOrDefault("new")) == 1)
			{
				u.DeviceMoveCode = users.NewToken().Substring(0, 10).ToUpperInvariant();
				u.DeviceMoveDate = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");
			}
			Section(reply, operate, new Dictionary<string, object> { { "code", u.DeviceMoveCode }, { "date", u.DeviceMoveDate } });
		}

		// Moving with another user's code hands this device that user's account (a new token); the code is used up.
		void DeviceMove(Request req, string operate, Dictionary<string, object> param, List<object> reply)
		{
			string code = (param.GetValueOrDefault("code") as string ?? "").Trim().ToUpperInvariant();
			User owner = code.Length == 0 ? null : users.FindByDeviceMoveCode(code);
			if (owner == null || owner == req.User)
			{
				Section(reply, operate, Error("a001-0011", "This transfer code is not valid."));
				return;
			}
			owner.DeviceMoveCode = "";
			owner.DeviceMoveDate = "";
			owner.PrevToken = "";
			owner.Token = users.NewToken();
			Section(reply, operate, new Dictionary<string, object> { { "wosid", owner.WoSID }, { "token", owner.Token }, { "userid", owner.UserId } });
		}
	}
}
