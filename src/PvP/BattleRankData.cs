/*
    対人戦バトルランクシステム
    データフォーマット
*/
using System;

namespace PvP
{
    /// <summary>
    /// 対人戦バトルランクのデータ
    /// </summary>
    public class BattleRankData
    {
        #region プロパティ

        public int RankId { get; set; }                             //ランクID

        public string RankText { get; set; }                        //ランクテキスト

        public string Title { get; set; }                           //称号(Mあなた@ランクを表示する画面で使用)

        public string TexName { get; set; }                         //テクスチャ名(Mあなた@ランクを表示する画面で使用)

        public int PrevBp { get; set; }                             //前のランクの目標BP値

        public int NowBp { get; set; }                              //現在のBp値(Uで使用)

        public int TargetBp { get; set; }                           //ランク1づつ上がれる目標値(Uで使用)

        /// <summary>
        /// Per-rank target points that replace the normal targets for top guild contributors.
        /// </summary>
        public int[] ArrayTargetBp { get; set; }                    //特定のランク上位者のみランクあげるのに必要なポイントが違う処理があるので(ギルド貢献ランク上位者対応)

        #endregion プロパティ
        //========================================================
        #region コンストラクタ

        /// <summary>コンストラクタ</summary>
        public BattleRankData()
        {
        }

        /// <summary>コンストラクタ</summary>
        /// <param name="target">コピー元</param>
        public BattleRankData(BattleRankData target)
        {
            RankId = target.RankId;
            RankText = target.RankText;
            Title = target.Title;
            TexName = target.TexName;
            PrevBp = target.PrevBp;
            NowBp = target.NowBp;
            TargetBp = target.TargetBp;

            // The array is shared with target, not duplicated. A null or empty source array leaves
            // this one null.
            if (target.ArrayTargetBp != null && target.ArrayTargetBp.Length > 0)
                ArrayTargetBp = target.ArrayTargetBp;
        }
        #endregion コンストラクタ

        //========================================================
        #region パブリック関数
        //====データフォーマット
        /// <summary>マスタデータからセット</summary>
        /// <param name="json"></param>
        public void SetMasterDataFormat(JsonNode json)
        {
            // Reads the master fields "Id", "rankTxt", "title", "modelId" and "targetBp". TexName
            // comes from "modelId", and PrevBp and NowBp are not touched.
            RankId = (int)json["Id"].Get<long>();

            RankText = json["rankTxt"].Get<string>();

            Title = json["title"].Get<string>();

            TexName = json["modelId"].Get<string>();

            TargetBp = (int)json["targetBp"].Get<long>();
        }



        /// <summary>対人戦ユーザー情報で必要なランクデータを作成する</summary>
        /// <param name="nowBp">ユーザーの現在Bp</param>
        public void SetUserRankDataFormat(int nowBp)
        {
            // Reads BattleRankMaster, so master data must already be loaded.
            NowBp = nowBp;
            // When RankId is 0 or less, PrevBp and TargetBp keep their current values. Only NowBp
            // changes.
            if (RankId > 0)
            {
                //現在のランクのtargetBp値を代入
                int rankId = RankId;
                // PrevBp becomes the target of the current rank and TargetBp that of the next. For
                // example, rank 3 with target 1000 and rank 4 with 1500 give PrevBp 1000 and
                // TargetBp 1500.
                PrevBp = BattleRankMaster.GetRankTargetBp(rankId);

                //次のランクのtargetBp値を代入
                int id = RankId + 1;
                TargetBp = BattleRankMaster.GetRankTargetBp(id);

                // If the lookup for the next rank gives 0, TargetBp falls back to the current
                // rank's target, so it then equals PrevBp.
                if (TargetBp == 0) TargetBp = BattleRankMaster.GetRankTargetBp(RankId);
            }


            // Writes the final rank id, text, title, texture and point values to the log.
            Console.Log(string.Format("PvPBattleRank Id={0}, Rank={1}. Title={2}, TexName={3}, Bp=({4}){5}/{6}",
                RankId, RankText, Title, TexName, PrevBp, NowBp, TargetBp),true );
        }

        #endregion パブリック関数
    }
}
