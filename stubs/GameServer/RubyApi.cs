// Stand-in for the game server's ruby store: the store's page, the ruby products, the warehouse extensions and the
// stamina recovery (data/ruby.json), paid from the stored user's rubies. A ruby purchase is never accepted: the server
// cannot verify an app store's purchase data here, so it answers the game's "receipt not verified" error.
using System;
using System.Collections.Generic;

namespace GameServer
{
	public partial class GameApi
	{
		partial void RegisterRuby()
		{
			handlers["myRubyUpdate"] = MyRubyUpdate;
			handlers["rubyShopUpdate"] = RubyShopUpdate;
			handlers["rubyAndroidProduct"] = RubyProducts;
			handlers["rubyiOSProduct"] = RubyProducts;
			handlers["updateUserBirth"] = UpdateUserBirth;
			handlers["purchaseAndroidDeveloperPayload"] = DeveloperPayload;
			handlers["purchaseAndroidProduct"] = PurchaseProduct;
			handlers["purchaseiOSProduct"] = PurchaseProduct;
			handlers["warehouseUpdate"] = WarehouseUpdate;
			handlers["warehouseProduct"] = WarehouseProduct;
			handlers["extendWarehouse"] = ExtendWarehouse;
			handlers["staminaRuby"] = StaminaRuby;
		}

		static Dictionary<string, object> Rubies(User u)
		{
			return new Dictionary<string, object> { { "ruby", (long)(u.FreeRuby + u.ChargeRuby) }, { "freeRuby", (long)u.FreeRuby },
				{ "chargeRuby", (long)u.ChargeRuby } };
		}

		// The user's warehouse size: the new user's, plus the extensions bought.
		int CarryMax(User u)
		{
			return (int)MasterData.Long(config["carryItemMax"], 100) + u.WarehouseAdded;
		}

		void MyRubyUpdate(Request req, string operate, Dictionary<string, object> param, List<object> reply)
		{
			Section(reply, operate, Rubies(req.User));
		}

		void RubyShopUpdate(Request req, string operate, Dictionary<string, object> param, List<object> reply)
		{
			Dictionary<string, object> ruby = masters.Get("ruby");
			Dictionary<string, object> p = Rubies(req.User);
			p["rubySaleFlag"] = MasterData.Long(ruby.GetValueOrDefault("rubySaleFlag"));
			p["warehouseSaleFlag"] = MasterData.Long(ruby.GetValueOrDefault("warehouseSaleFlag"));
			if (ruby.ContainsKey("rubyShopBanner")) p["rubyShopBanner"] = ruby["rubyShopBanner"];
			Section(reply, operate, p);
		}

		// The products keyed "1".."n"; this month's billing is 0, as no purchase is ever accepted.
		void RubyProducts(Request req, string operate, Dictionary<string, object> param, List<object> reply)
		{
			Dictionary<string, object> ruby = masters.Get("ruby");
			Dictionary<string, object> list = new Dictionary<string, object>();
			foreach (object o in MasterData.List(ruby.GetValueOrDefault("products")))
			{
				Dictionary<string, object> product = MasterData.Dict(o);
				product["tier"] = (long)(list.Count + 1);
				list[(list.Count + 1).ToString()] = product;
			}
			Section(reply, operate, new Dictionary<string, object> { { "monthBillingAmount", 0L },
				{ "billingAmountRankLow", MasterData.Long(ruby.GetValueOrDefault("billingAmountRankLow")) },
				{ "billingAmountRankMdl", MasterData.Long(ruby.GetValueOrDefault("billingAmountRankMdl")) },
				{ "birthYear", (long)req.User.BirthYear }, { "birthMonth", (long)req.User.BirthMonth },
				{ "publicKey", ruby.GetValueOrDefault("publicKey") as string ?? "" }, { "list", list } });
		}

		void UpdateUserBirth(Request req, string operate, Dictionary<string, object> param, List<object> reply)
		{
			req.User.BirthYear = (int)MasterData.Long(param.GetValueOrDefault("birthYear"));
			req.User.BirthMonth = (int)MasterData.Long(param.GetValueOrDefault("birthMonth"));
			Section(reply, operate, new Dictionary<string, object>());
		}

		// {productId}: a payload naming this user and the product, for the app store to hand back with the purchase.
		void DeveloperPayload(Request req, string operate, Dictionary<string, object> param, List<object> reply)
		{
			string productId = param.GetValueOrDefault("productId") as string ?? "";
			Section(reply, operate, new Dictionary<string, object> { { "developerPayload", req.User.UserId + ":" + productId + ":" + Now() } });
		}

		void PurchaseProduct(Request req, string operate, Dictionary<string, object> param, List<object> reply)
		{
			Section(reply, operate, Error("a001-0014", "The purchase could not be verified. No rubies were added."));
		}

		Dictionary<string, object> Warehouse(User u)
		{
			Dictionary<string, object> p = Rubies(u);
			p["warehouseAmount"] = (long)CarryMax(u);
			p["warehouseAmountMax"] = MasterData.Long(masters.Get("serviceStatus").GetValueOrDefault("warehouseMax"), 300);
			return p;
		}

		void WarehouseUpdate(Request req, string operate, Dictionary<string, object> param, List<object> reply)
		{
			Section(reply, operate, Warehouse(req.User));
		}

		// The extensions on sale, keyed "0".."n-1".
		void WarehouseProduct(Request req, string operate, Dictionary<string, object> param, List<object> reply)
		{
			Dictionary<string, object> list = new Dictionary<string, object>();
			foreach (object o in MasterData.List(masters.Get("ruby").GetValueOrDefault("warehouse"))) list[list.Count.ToString()] = o;
			Dictionary<string, object> p = Warehouse(req.User);
			p["list"] = list;
			Section(reply, operate, p);
		}

		// {amount, ruby}: the extension of that amount, at its price here, while the warehouse stays within its maximum.
		void ExtendWarehouse(Request req, string operate, Dictionary<string, object> param, List<object> reply)
		{
			User u = req.User;
			long amount = MasterData.Long(param.GetValueOrDefault("amount"));
			Dictionary<string, object> product = null;
			foreach (object o in MasterData.List(masters.Get("ruby").GetValueOrDefault("warehouse")))
			{
				if (MasterData.Long(MasterData.Dict(o).GetValueOrDefault("amount")) == amount) product = MasterData.Dict(o);
			}
			Dictionary<string, object> p = Warehouse(u);
			if (product == null || CarryMax(u) + amount > MasterData.Long(p["warehouseAmountMax"]))
			{
				Section(reply, operate, Error("a007-0001", "The warehouse cannot be extended by this much."));
				return;
			}
			if (!Pay(u, true, (int)MasterData.Long(product.GetValueOrDefault("ruby"))))
			{
				Section(reply, operate, Error("a007-0002", "Not enough rubies."));
				return;
			}
			u.WarehouseAdded += (int)amount;
			Section(reply, operate, Warehouse(u));
		}

		// Stamina refilled to its maximum for the service's price in rubies.
		void StaminaRuby(Request req, string operate, Dictionary<string, object> param, List<object> reply)
		{
			User u = req.User;
			int recoverSec;
			Recover(u, out recoverSec);
			if (!Pay(u, true, (int)MasterData.Long(masters.Get("serviceStatus").GetValueOrDefault("staminaRubyPrice"))))
			{
				Section(reply, operate, Error("a007-0002", "Not enough rubies."));
				return;
			}
			u.Stamina = Math.Max(u.Stamina, MaxStamina(u));
			u.StaminaAt = Now();
			Section(reply, operate, new Dictionary<string, object> { { "stamina", (long)u.Stamina }, { "staminaMax", (long)MaxStamina(u) },
				{ "ruby", (long)(u.FreeRuby + u.ChargeRuby) } });
		}
	}
}
