/*
 * Holds NGUI object, sprite and label references for an abbreviated character status display,
 * including arrays for rarity and icon sprites; it has no logic, so other code fills and reads
 * every field.
 */
using UnityEngine;

public class CharaAbbreviationStatusDisplayData
{
  public GameObject RarityCostumeObj;
  public GameObject RarityWeaponObj;
  public GameObject AbilityObj;
  public GameObject SpecialAttackObj;
  public UISprite NumberIcon;
  public UISprite[] SpecialAttackIcon;
  public UISprite[] AbilityIcon;
  public UISprite[] WeaponRarity;
  public UISprite[] CostumeRarity;
  public UILabel UserName;
  public UILabel UserRank;
  public UILabel Name;
  public UILabel Level;
  public UILabel WeaponLevel;
  public UILabel CostumeLevel;
  public UILabel LuckLevel;
}
