/*
 * Holds one chance-time offer parsed from a server JSON response: its kind, a banner URL, sales
 * text and, for the gacha kind, a gacha with one button. SetJsonData fills the fields, and the
 * read-only properties serve them afterwards. Before any call the kind is Gacha with a null gacha
 * and empty strings, so SalesText returns empty. IsResume is a flag set by the constructor or the
 * property, and the parsing does not use it.
 */
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// チャンスタイムのデータ
/// </summary>
public class ChanceTimeData
{
	public enum ChanceType
	{
		Gacha,
		RubyDiscountSale,
		WarehouseExtension,
		/// <summary>
		/// Not a real offer. SetJsonData stores it when no known key is present, and SalesText then
		/// takes its error branch.
		/// </summary>
		NumOfType,
	}

	ChanceType m_chanceType = ChanceType.Gacha;
	GachaData  m_gachaData  = null;
	string     m_bannerURL  = string.Empty;
	string     m_salesText  = string.Empty;
	bool       m_isResume   = false;

	/// <summary>
	/// コンストラクタ
	/// </summary>
	/// <param name="isResume">アプリを再開させた後に取得したデータかどうか</param>
	public ChanceTimeData(bool isResume = false)
	{
		m_isResume = isResume;
	}

	/// <summary>
	/// 現在開催中のチャンスタイムのタイプ
	/// </summary>
	public ChanceType CurrentChanceType
	{
		get{ return m_chanceType; }
	}

	/// <summary>
	/// 現在開催中のチャンスタイムのガチャ
	/// CurrentChanceType == ChanceType.Gacha以外ではnull
	/// </summary>
	public GachaData Gacha
	{
		get{ return m_gachaData; }
	}

	/// <summary>
	/// 現在開催中のチャンスタイムのバナーURL
	/// </summary>
	public string BannerURL
	{
		get{ return m_bannerURL; }
	}

	/// <summary>
	/// 現在開催中のチャンスタイムのセールス文
	/// </summary>
	public string SalesText
	{
		get
		{
			switch( m_chanceType )
			{
			case ChanceType.Gacha:
				// Checks every link of the chain, so a missing gacha or an empty button list
				// yields an empty string instead of an exception.
				if( Gacha == null || Gacha.Buttons == null || Gacha.Buttons.Count == 0 )
				{
					return string.Empty;
				}
				return Gacha.Buttons[0].Text;

			case ChanceType.RubyDiscountSale:
			case ChanceType.WarehouseExtension:
				return m_salesText;

			default:
				Console.LogError( "Illegal ChanceType " + m_chanceType, true );
				return string.Empty;
			}
		}
	}

	/// <summary>
	/// アプリを再開させた後に取得したデータかどうか
	/// </summary>
	public bool IsResume
	{
		get{ return m_isResume; }
		set{ m_isResume = value; }
	}

	/// <summary>
	/// チャンスタイムデータを設定する。
	/// </summary>
	/// <param name="chanceTimeJson">チャンスタイムAPIの結果</param>
	public void SetJsonData( JsonNode chanceTimeJson )
	{
		IDictionary dic = chanceTimeJson.Get<IDictionary>();
		// Keys are tested in the order gachaType, rubyType, boxAddType, and the first one present
		// wins. A response carrying two of them is read as the earlier kind.
		if( dic.Contains( "gachaType" ) == true )
		{
			m_chanceType = ChanceType.Gacha;
			JsonNode gachaTypeNode = chanceTimeJson["gachaType"];
			m_gachaData = new GachaData();
			// Numbers arrive as long and are cast to int outside a checked context, so values
			// beyond the int range wrap instead of throwing.
			m_gachaData.Id          = (int)gachaTypeNode["id"].Get<long>();
			m_gachaData.Name        = gachaTypeNode["name"].Get<string>();
			m_bannerURL             = gachaTypeNode["pickUpBannerUrl"].Get<string>();
			JsonNode buttonNode     = chanceTimeJson["gachaType"]["button"];
			m_gachaData.Buttons     = new List<GachaButtonData>();
			// Only the single "button" object is read, giving a Buttons list of exactly one entry,
			// which SalesText reads at index 0.
			GachaButtonData button  = new GachaButtonData();
			button.Id               = (int)buttonNode["id"].Get<long>();
			button.Type             = (GachaCostType)(int)buttonNode["type"].Get<long>();
			button.Count            = (int)buttonNode["count"].Get<long>();
			button.Price            = (int)buttonNode["price"].Get<long>();
			button.Text             = buttonNode["text"].Get<string>();
			m_gachaData.Buttons.Add( button );
		}
		else if( dic.Contains( "rubyType" ) == true )
		{	
			m_chanceType = ChanceType.RubyDiscountSale;
			JsonNode rubyTypeNode = chanceTimeJson["rubyType"];
			m_bannerURL = rubyTypeNode["pickUpBannerUrl"].Get<string>();
			m_salesText = rubyTypeNode["description"].Get<string>();
		}
		else if( dic.Contains( "boxAddType" ) )
		{
			m_chanceType = ChanceType.WarehouseExtension;
			JsonNode boxAddTypeNode = chanceTimeJson["boxAddType"];
			m_bannerURL = boxAddTypeNode["pickUpBannerUrl"].Get<string>();
			m_salesText = boxAddTypeNode["description"].Get<string>();
		}
		else
		{
			m_chanceType = ChanceType.NumOfType;
			Console.LogError( "Unanalyzable ChanceType", true );
		}
	}
}
