/*
 * Finds and caches the text, sprite and texture components of a costume status panel by walking
 * its child objects. SetPrmInit strips "All" from each child's name and stores the result in
 * m_prmName. It binds the name, ability and rarity parts itself and hands every other child to
 * CaseState. StatusState and EquipState fit that slot and switch on the m_prmName just set, so
 * they only bind the right field when invoked from inside that loop.
 */
using System;
using UnityEngine;

public class CostumeStatusDisplayData
{
  public GarbezaUIText Level;
  public GarbezaUIText Name;
  public GarbezaUIText Exp;
  public UISprite ExpGage;
  public ItemRarityUI ItemRarity;
  public GarbezaUIText Hp;
  public GarbezaUIText Defense;
  public GarbezaUIText Grade;
  public UISprite GradeMax;
  public GarbezaUIText AbilityName;
  public GarbezaUIText AbilityDescription;
  public GameObject AbilityBlankAll;
  public UITexture CostumeIcon;
  public UITexture AbilityIcon;

  private string m_prmName = string.Empty;

  public Action<Transform> CaseState { get; set; }

  public void SetPrmInit(Transform Parent)
  {
    // Only direct children are visited, and ones with no children of their own are skipped.
    foreach (Transform child in Parent)
    {
      if (child.transform.childCount == 0)
        continue;

      var firstChild = child.transform.GetChild(0);
      // The first child's parent is the child itself, so this is the child's own name; e.g.
      // "HPAll" becomes "HP" and is later bound to Hp by StatusState.
      string parentName = firstChild.parent.name;
      m_prmName = parentName.Replace("All", string.Empty);
      switch (m_prmName)
      {
      case "CostumeName":
        if (!Utility.FindChildAndComponentNullCheck<GarbezaUIText>(child.gameObject, m_prmName, out Name))
          return;
        continue;
      case "Ability":
        if (!Utility.FindChildAndComponentNullCheck<GarbezaUIText>(child.gameObject, "Name", out AbilityName)
          || !Utility.FindChildAndComponentNullCheck<UITexture>(child.gameObject, "Icon", out AbilityIcon)
          || !Utility.FindChildNullCheck(child.transform, "BlankAll", out AbilityBlankAll))
          return;
        continue;
      case "ItemRarityUI":
        ItemRarity = Utility.SetComponent<ItemRarityUI>(child.gameObject);
        continue;
      }
      if (CaseState != null)
        CaseState(child);
    }
  }

  public void StatusState(Transform child)
  {
    GarbezaUIText num = null;
    if (!Utility.FindChildAndComponentNullCheck<GarbezaUIText>(child.gameObject, "Num", out num))
      return;

    switch (m_prmName)
    {
    case "Defense":
      Defense = num;
      break;
    case "HP":
      Hp = num;
      break;
    case "Level":
      Level = num;
      break;
    case "Grade":
      Grade = num;
      if (!Utility.FindChildAndComponentNullCheck<UISprite>(child.gameObject, "MAX", out GradeMax))
        return;
      break;
    case "EXP":
      Exp = num;
      if (!Utility.FindChildAndComponentNullCheck<UISprite>(child.gameObject, "EXPBar", out ExpGage))
        return;
      break;
    }
  }

  public void EquipState(Transform child)
  {
    GarbezaUIText num = null;
    if (!Utility.FindChildAndComponentNullCheck<GarbezaUIText>(child.gameObject, "Num", out num))
      return;

    // Only HP, Defense and Grade are bound here; Level and EXP children are ignored in this
    // layout.
    switch (m_prmName)
    {
    case "HP":
      Hp = num;
      break;
    case "Defense":
      Defense = num;
      break;
    case "Grade":
      Grade = num;
      if (!Utility.FindChildAndComponentNullCheck<UISprite>(child.gameObject, "MAX", out GradeMax))
        return;
      break;
    }
  }
}
