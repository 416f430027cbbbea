/// <summary>
/// Builds service-wide limits and prices from server JSON through the static SetDataFormat factory,
/// and the private setters mean only that factory fills them. Every number is read as a long and
/// cast to int, which in the default unchecked context wraps values beyond int range. Each flag is
/// true for any nonzero value. RubyCapacity and GoldCapacity both read "goldRubyCapacity", so they
/// always hold the same value, and CampaignCodeEnabled comes from "androidCpCode".
/// </summary>
public class ServiceStatusData
{
  public int  RarityMax { get; private set; }
  public int  EvoRankMax { get; private set; }
  public int  HomeBgType { get; private set; }
  public int  RubyCapacity { get; private set; }
  public int  GoldCapacity { get; private set; }
  public int  EvoMatCapacity { get; private set; }
  public bool RubyPriority { get; private set; }
  public int  BattleRankMax { get; private set; }
  public int  WarehouseMax { get; private set; }
  public int  StaminaRubyPrice { get; private set; }
  public int  ContinueRubyPrice { get; private set; }
  public bool CampaignCodeEnabled { get; private set; }

  public static ServiceStatusData SetDataFormat(JsonNode jsonParams)
  {
    var data = new ServiceStatusData();
    data.RarityMax = (int)jsonParams["rarityMax"].Get<long>();
    data.EvoRankMax = (int)jsonParams["evoRankMax"].Get<long>();
    data.HomeBgType = (int)jsonParams["bgType"].Get<long>();
    data.RubyCapacity = (int)jsonParams["goldRubyCapacity"].Get<long>();
    data.GoldCapacity = (int)jsonParams["goldRubyCapacity"].Get<long>();
    data.EvoMatCapacity = (int)jsonParams["evoMaterialCapacity"].Get<long>();
    data.RubyPriority = jsonParams["rubyPriority"].Get<long>() != 0;
    data.BattleRankMax = (int)jsonParams["pvpRankMax"].Get<long>();
    data.WarehouseMax = (int)jsonParams["warehouseMax"].Get<long>();
    data.StaminaRubyPrice = (int)jsonParams["staminaRubyPrice"].Get<long>();
    data.ContinueRubyPrice = (int)jsonParams["continueRubyPrice"].Get<long>();
    bool enabled = false;
    enabled = jsonParams["androidCpCode"].Get<long>() != 0;
    data.CampaignCodeEnabled = enabled;
    return data;
  }
}
