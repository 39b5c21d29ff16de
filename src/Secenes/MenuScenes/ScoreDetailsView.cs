/*
 * Shows a full-window overlay with one game record's details on two pages: page 0 lists fourteen
 * raw statistics, and any other PageIndex lists seven rate figures. The constructor fixes every
 * position that doesn't depend on text. Init fills the value strings from a GameData, or only
 * marks that there is no record when it gets null. DrawWait then draws whichever page PageIndex
 * selects, and the owning code sets PageIndex and HasScore.
 */
using System;
using System.Drawing;
using Kowaris_ex.DxUtility;
using Kowaris_ex.PlayData;

namespace Kowaris_ex.Secenes.MenuScenes
{
    class ScoreDetailsView
    {
        public bool HasScore { get; set; }

        public int PageIndex { get; set; }

        /// <summary>
        /// Window-sized black rectangle with alpha 191, drawn in DrawWait before any text.
        /// </summary>
        readonly DxRectangle FilterRect = new DxRectangle();

        /// <summary>
        /// 項目名の配列
        /// </summary>
        readonly DxString[] PropertyNames = new DxString[]
        {
            new DxString("ゲーム開始日時", DxStringSize.Default),
            new DxString("プレイ時間", DxStringSize.Default),
            new DxString("クリア時間", DxStringSize.Default),
            new DxString("スコア", DxStringSize.Default),
            new DxString("ライン数", DxStringSize.Default),
            new DxString("最大コンボ数", DxStringSize.Default),
            new DxString("10コンボ以上した回数", DxStringSize.Default),
            new DxString("20コンボ以上した回数", DxStringSize.Default),
            new DxString("30コンボ以上した回数", DxStringSize.Default),
            new DxString("合計連鎖数", DxStringSize.Default),
            new DxString("最大連鎖数", DxStringSize.Default),
            new DxString("ミノ消費数", DxStringSize.Default),
            new DxString("破壊ブロック数", DxStringSize.Default),
            new DxString("ライン巻き込みブロック数", DxStringSize.Default)
        };

        /// <summary>
        /// スコアデータ値の配列
        /// </summary>
        readonly DxString[] PropertyValues;

        /// <summary>
        /// 評価内容の配列
        /// </summary>
        readonly DxString[] EvaluationNames = new DxString[]
        {
            new DxString("スコア／分", DxStringSize.Default),
            new DxString("スコア／ミノ", DxStringSize.Default),
            new DxString("Line／分", DxStringSize.Default),
            new DxString("Line／ミノ", DxStringSize.Default),
            new DxString("ミノ／分", DxStringSize.Default),
            new DxString("破壊ブロック／ミノ", DxStringSize.Default),
            new DxString("ライン巻き込み／Line", DxStringSize.Default)
        };

        /// <summary>
        /// 評価データ値の配列
        /// </summary>
        readonly DxString[] EvaluationValues;

        /// <summary>
        /// 記録なしのテキスト
        /// </summary>
        readonly DxString NoScoreText = new DxString("記録なし", DxStringSize.Large);

        /// <summary>
        /// 左矢印
        /// </summary>
        readonly DxImage LeftArrow = DxResources.LeftArrow.Clone();

        /// <summary>
        /// 閉じるテキスト
        /// </summary>
        readonly DxString CloseText = new DxString("閉じる", DxStringSize.Default);

        /// <summary>
        /// 前へテキスト
        /// </summary>
        readonly DxString BeforeText = new DxString("前へ", DxStringSize.Default);

        /// <summary>
        /// 右矢印
        /// </summary>
        readonly DxImage RightArrow = DxResources.RightArrow.Clone();

        /// <summary>
        /// 次へテキスト
        /// </summary>
        readonly DxString NextText = new DxString("次へ", DxStringSize.Default);

        public ScoreDetailsView()
        {
            FilterRect.Size = Program.WindowSize;
            FilterRect.RectangleColor = DxColor.Black;
            FilterRect.Alpha = 191;

            /** 項目＆評価内容 **/
            const int ItemHeight = 23;
            // Both pages share one layout, where a name and its value meet at the window's
            // horizontal centre with a 5-pixel gap on each side.
            int ValueX = Program.WindowSize.Width / 2;

            /** スコアデータ項目配列の初期化 **/
            PropertyValues = new DxString[PropertyNames.Length];
            for (int i = 0; i < PropertyNames.Length; i++)
            {
                // Rows are 1.3 item heights apart. For i = 0, y is 20; for i = 1, y is (int)29.9 +
                // 20 = 49; the last of the fourteen rows, i = 13, gets (int)388.7 + 20 = 408.
                int topY = (int)(ItemHeight * 1.3f * i) + 20;

                // Names are right-aligned against the centre, so each name's own width sets its X.
                // Values start just right of the centre and need no width.
                PropertyNames[i].Location = new Point(ValueX - PropertyNames[i].Width - 5, topY);
                PropertyValues[i] = new DxString(DxStringSize.Default) { Location = new Point(ValueX + 5, topY) };
            }

            /** 評価データ項目配列の初期化 **/
            EvaluationValues = new DxString[EvaluationNames.Length];
            for (int i = 0; i < EvaluationNames.Length; i++)
            {
                int topY = (int)(ItemHeight * 1.3f * i) + 20;

                // On the rate page the sides swap: names start right of centre. The values' X is
                // set in Init, because their width is only known once their text is filled.
                EvaluationNames[i].Location = new Point(ValueX + 5, topY);
                EvaluationValues[i] = new DxString(DxStringSize.Default);
            }

            // 記録なしは中央に
            NoScoreText.SetMiddleCenter();

            /** 左下のボタン **/
            LeftArrow.Location = new Point(10, Program.WindowSize.Height - LeftArrow.Height - 10);
            // Close and Before share one spot beside the left arrow, 2 pixels below its top, and
            // DrawWait draws at most one of them per state.
            CloseText.Location = new Point(LeftArrow.Location.X + LeftArrow.Width + 5, LeftArrow.Location.Y + 2);
            BeforeText.Location = CloseText.Location;

            /** 右下のボタン **/
            RightArrow.Location = new Point(Program.WindowSize.Width - RightArrow.Width - 10, LeftArrow.Location.Y);
            // The Next text sits to the left of the right arrow, on the same line as Close.
            NextText.Location = new Point(RightArrow.Location.X - NextText.Width - 5, CloseText.Location.Y);
        }

        /// <summary>
        /// <para>スコア詳細ビューの初期化</para>
        /// </summary>
        /// <param name="data">スコアデータ</param>
        public void Init(GameData data)
        {
            // A null record only clears HasScore. Value strings from an earlier Init stay in
            // place, but DrawWait doesn't draw them while HasScore is false.
            HasScore = data != null;
            if (HasScore)
            {
                // The assignment order must match PropertyNames, since the index pairs each value
                // with the name on the same row. A new statistic needs both a name entry and an
                // assignment here.
                int i = 0;
                PropertyValues[i++].DrawingString = data.GameStartDateTime.ToString("yyyy/MM/dd HH:mm:ss");
                PropertyValues[i++].DrawingString = data.PlayTimeString;
                PropertyValues[i++].DrawingString = data.ClearTimeString;
                PropertyValues[i++].DrawingString = $"{data.Score} pt";
                PropertyValues[i++].DrawingString = $"{data.Lines} Lines";
                PropertyValues[i++].DrawingString = $"{data.MaxCombos} Combos";
                PropertyValues[i++].DrawingString = $"{data.Combo10Count} 回";
                PropertyValues[i++].DrawingString = $"{data.Combo20Count} 回";
                PropertyValues[i++].DrawingString = $"{data.Combo30Count} 回";
                PropertyValues[i++].DrawingString = $"{data.TotalChain} Chains";
                PropertyValues[i++].DrawingString = $"{data.MaxChain} Chains";
                PropertyValues[i++].DrawingString = $"{data.TotalMino} 個";
                PropertyValues[i++].DrawingString = $"{data.CrushBlock} 個";
                PropertyValues[i++].DrawingString = $"{data.LineIncludeBlock} 個";

                // The seven rate strings are used as GameData gives them, in the same order as
                // EvaluationNames.
                i = 0;
                EvaluationValues[i++].DrawingString = data.ScorePerMinute;
                EvaluationValues[i++].DrawingString = data.ScorePerMino;
                EvaluationValues[i++].DrawingString = data.LinePerMinute;
                EvaluationValues[i++].DrawingString = data.LinePerMino;
                EvaluationValues[i++].DrawingString = data.MinoPerMinute;
                EvaluationValues[i++].DrawingString = data.CrushPerMino;
                EvaluationValues[i++].DrawingString = data.LineIncludePerLine;

                // Repeats the constructor's row formula so that each rate value ends 5 pixels left
                // of the centre, which needs its text to be set first. For example, row 6 gets y =
                // (int)179.4 + 20 = 199.
                const int ItemHeight = 23;
                int ValueX = Program.WindowSize.Width / 2;
                for (int j = 0; j < EvaluationNames.Length; j++)
                {
                    int topY = (int)(ItemHeight * 1.3f * j) + 20;
                    EvaluationValues[j].Location = new Point(ValueX - EvaluationValues[j].Width - 5, topY);
                }
            }
        }

        /// <summary>
        /// スコア詳細ビューの描画
        /// </summary>
        public void DrawWait()
        {
            // The overlay is drawn before any text so the text stays on top.
            FilterRect.DrawAlpha();
            if (HasScore)
            {
                // Only 0 selects the statistics page; every other value, negatives included, shows
                // the rate page.
                if (PageIndex == 0)
                {
                    Array.ForEach(PropertyNames, name => name.Draw());
                    Array.ForEach(PropertyValues, value => value.Draw());

                    CloseText.Draw();
                    NextText.Draw();
                    RightArrow.Draw();
                }
                else
                {
                    Array.ForEach(EvaluationNames, name => name.Draw());
                    Array.ForEach(EvaluationValues, value => value.Draw());

                    // The rate page only offers going back, so neither Next nor the right arrow is
                    // drawn.
                    BeforeText.Draw();
                }
            }
            else
            {
                NoScoreText.Draw();
                CloseText.Draw();
            }
            // The left arrow appears in every state, beside whichever of Close or Before was
            // drawn.
            LeftArrow.Draw();
        }
    }
}
