/*
 * Holds one skill's text, icon, effect and sound IDs, combat numbers and learning requirements,
 * with a copy constructor for duplicating it.
 */
using System.Collections.Generic;

public class SkillData
{
  public enum LearningType
  {
    New     = 0,
    Upgrade = 1,
  }

  public SkillData() { }
  /// <summary>
  /// Copies every property; all of them are ints, strings or enums except UnlockIds, which gets its
  /// own list.
  /// </summary>
  public SkillData(SkillData target)
  {
    Id              = target.Id;
    Name            = target.Name;
    Detail          = target.Detail;
    Icon            = target.Icon;
    WaitEffectId    = target.WaitEffectId;
    AttackEffectId  = target.AttackEffectId;
    DamageEffectId  = target.DamageEffectId;
    WaitSeId        = target.WaitSeId;
    AttackSeId      = target.AttackSeId;
    DamageSeId      = target.DamageSeId;
    AnimeId         = target.AnimeId;
    Power           = target.Power;
    Timer           = target.Timer;
    Absolute        = target.Absolute;
    Type            = target.Type;
    Range           = target.Range;
    Target          = target.Target;
    // A null UnlockIds on the source is replaced with an empty list on the source itself, so
    // copying changes the argument, and afterwards the two objects hold separate empty lists.
    if(target.UnlockIds == null)
      target.UnlockIds = new List<int>();
    // A new list is built, so adding or removing IDs on the copy leaves the source's list
    // unchanged.
    UnlockIds       = new List<int>(target.UnlockIds);
    BeforeSkillId   = target.BeforeSkillId;
  }

  public int Id { get; set; }                       // スキルID
  public string Name { get; set; }                  // スキル名
  public string Detail { get; set; }                // 説明
  public string Icon { get; set; }                  // アイコン名
  public string WaitEffectId { get; set; }          // 待機エフェクト
  public string AttackEffectId { get; set; }        // 攻撃エフェクト
  public string DamageEffectId { get; set; }        // ダメージエフェクト
  public string WaitSeId { get; set; }              // 待機SE
  public string AttackSeId { get; set; }            // 攻撃SE
  public string DamageSeId { get; set; }            // ダメージSE
  public string AnimeId { get; set; }               // スキルボタン中央の絵の指定（2Do新絵には未使用）
  public int Power { get; set; }                    // 威力
  public int Timer { get; set; }                    // ゲージ溜め時間
  public int Absolute { get; set; }                 // 固定ダメージ
  public SkillType Type { get; set; }               // スキルタイプ
  public SkillRange Range { get; set; }             // 射程範囲
  public SkillTarget Target { get; set; }           // 対象タイプ

  // 習得
  public List<int> UnlockIds { get; set; }          // 習得に必要なレベル別のアイテムデータ
  public int BeforeSkillId { get; set; }            // 習得に必要なスキルID
}
