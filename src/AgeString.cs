/*
 * Maps the current quest to a lowercase string, either for a finished battle's result or for a
 * battle in progress, reading shared static game state. Both getters check in the same order. An
 * event-battle flag returns a fixed string, and a tutorial uses the tutorial's age. A quest id in
 * the chaos range resolves to one of three chapter strings through the id lists, and anything else
 * uses the quest's own age. The id lists are filled once, when the lazily created single instance
 * is built.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class AgeString {
  public enum QuestChaosChapter {
    Chapter11,
    Chapter12,
    Chapter13,
  }

  /// <summary>
  /// Inclusive bounds for IsChaosStage; the chapter lists hold only a few ids inside this range.
  /// </summary>
  private const int ChaosQuestStartId = 30000;
  private const int ChaosQuestEndId = 39999;
  private static AgeString instance;
  private List<int> Chapter11List = new List<int>();
  private List<int> Chapter12List = new List<int>();
  private List<int> Chapter13List = new List<int>();

  private AgeString() {
    Init();
  }

  /// <summary>
  /// Created on first access; the constructor fills the chapter lists, so GetChapter works from the
  /// first call.
  /// </summary>
  public static AgeString Instance {
    get {
      if (instance == null) {
        instance = new AgeString();
      }
      return instance;
    }
  }

  private void Init() {
    MakeQuestChaosIdList();
  }

  private void MakeQuestChaosIdList() {
    //Chapter 11
    Chapter11List.Add(30002);
    Chapter11List.Add(30003);
    Chapter11List.Add(30004);
    Chapter11List.Add(31002);
    Chapter11List.Add(31003);
    Chapter11List.Add(31004);
    Chapter11List.Add(32002);
    Chapter11List.Add(32003);
    Chapter11List.Add(32004);

    //Chapter 12
    Chapter12List.Add(30007);
    Chapter12List.Add(30008);
    Chapter12List.Add(30009);
    Chapter12List.Add(31007);
    Chapter12List.Add(31008);
    Chapter12List.Add(31009);
    Chapter12List.Add(32007);
    Chapter12List.Add(32008);
    Chapter12List.Add(32009);

    //Chapter 13
    Chapter13List.Add(30012);
    Chapter13List.Add(30013);
    Chapter13List.Add(30014);
    Chapter13List.Add(31012);
    Chapter13List.Add(31013);
    Chapter13List.Add(31014);
    Chapter13List.Add(32012);
    Chapter13List.Add(32013);
    Chapter13List.Add(32014);
  }

  /// <summary>
  /// Lists are checked in chapter order; an id found in none of them still yields Chapter13, so
  /// 30000 gives Chapter13 just like 30012.
  /// </summary>
  public QuestChaosChapter GetChapter(int questId) {
    if (Chapter11List.Contains(questId)) {
      return QuestChaosChapter.Chapter11;
    }
    if (Chapter12List.Contains(questId)) {
      return QuestChaosChapter.Chapter12;
    }
    if (Chapter13List.Contains(questId)) {
      return QuestChaosChapter.Chapter13;
    }
    return QuestChaosChapter.Chapter13;
  }

  public bool IsChaosStage(int questId) {
    if (questId >= ChaosQuestStartId && questId <= ChaosQuestEndId) {
      return true;
    }
    return false;
  }

  public string GetAgeStringForResult() {
    //기간한정 퀘스트에서만 체크
    if (StaticGameVarbs.SelectStageData != null && StaticGameVarbs.SelectStageData.fEvent == true) {
      return "eventbattle";
    }

    // Tutorial takes priority over the chaos check, so a tutorial quest whose id is in the chaos
    // range still yields the tutorial age.
    string ret = string.Empty;
    if (Tutorial.isInProgress || Tutorial.isViewer) {
      ret = Tutorial.age.ToString().ToLower();
    }
    else if (IsChaosStage(StaticGameVarbs.ResultsInfo.ClearInfo.QuestId)) {
      QuestChaosChapter chapter = GetChapter(StaticGameVarbs.ResultsInfo.ClearInfo.QuestId);
      switch (chapter) {
        case QuestChaosChapter.Chapter11: { //Chapter1.1 카오스 몬스터
            ret = "boss_11";
          }
          break;
        case QuestChaosChapter.Chapter12: { //Chapter1.2 카오스 몬스터
            ret = "boss_12";
          }
          break;
        case QuestChaosChapter.Chapter13: //Chapter1.3 카오스 몬스터
        default: {
            ret = "boss_13";
          }
          break;
      }
    }
    else {
      ret = StaticGameVarbs.ResultsInfo.ClearInfo.Age.ToString().ToLower();
    }
    return ret;
  }

  public string GetAgeStringForBattle() {
    //기간한정 퀘스트에서만 체크
    if (StaticGameVarbs.BattleInObjects != null && StaticGameVarbs.BattleInObjects.Quest.Type == QuestType.EventBattle) {
      return "eventbattle";
    }

    string ret = string.Empty;
    if (Tutorial.isInTutorialBattle) {
      ret = Tutorial.age.ToString().ToLower();
    }
    else if (IsChaosStage(StaticGameVarbs.BattleInObjects.Quest.Id)) {
      QuestChaosChapter chapter = GetChapter(StaticGameVarbs.BattleInObjects.Quest.Id);
      switch (chapter) {
        case QuestChaosChapter.Chapter11: { //Chapter1.1 카오스 몬스터
            ret = "boss_11";
          }
          break;
        case QuestChaosChapter.Chapter12: { //Chapter1.2 카오스 몬스터
            ret = "boss_12";
          }
          break;
        case QuestChaosChapter.Chapter13: //Chapter1.3 카오스 몬스터
        default: {
            ret = "boss_13";
          }
          break;
      }
    }
    else {
      ret = StaticGameVarbs.BattleInObjects.Quest.Age.ToString().ToLower();
    }
    return ret;
  }
}
