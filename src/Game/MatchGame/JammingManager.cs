/*
 * Tracks the jamming score pending against a player, turns it into rows of jamming blocks and
 * draws a notice of how much is pending above the block pool. The score counts in hundreds, one
 * row per 100. CalcJammingScore turns a clear into score and offsets it against what is pending.
 * Whenever the score changes, the JammingScore setter adjusts a grace counter and the notice
 * counts. CreateJammingBlocks releases rows only once grace has run down to zero through
 * DecrementGraceCount or UpdateGraceTimeLimit. Hole positions and colours are drawn ten rows ahead
 * into queues, and each newly drawn value is also recorded in the stock lists for replay data; in
 * replay mode nothing is drawn and the queues are filled from outside.
 */
using Kowaris_ex.DxUtility;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Kowaris_ex.Game.MatchGame
{
    /// <summary>
    /// 邪魔を管理する
    /// </summary>
    class JammingManager
    {
        /// <summary>
        /// スコアを置くフィールド
        /// </summary>
        private long _JammingScore;

        /// <summary>
        /// 猶予を最大延長できる回数
        /// </summary>
        public int MaxExtendCount { get; set; } = 2;

        /// <summary> 1の位の + 1の数 </summary>
        private long SmallNoticeCount;

        /// <summary> 5の位の 5以上の数 </summary>
        private long MiddleNoticeCount;

        /// <summary> 10の位の + 1の数 </summary>
        private long LargeNoticeCount;

        /// <summary> 50の数 </summary>
        private long VeryLargeNoticeCount;

        /// <summary> 1を表示する画像 </summary>
        private readonly DxImage JammingNotice1Image = DxResources.JammingNotice1Image.Clone();

        /// <summary> 5を表示する画像 </summary>
        private readonly DxImage JammingNotice5Image = DxResources.JammingNotice5Image.Clone();

        /// <summary> 10を表示する画像 </summary>
        private readonly DxImage JammingNotice10Image = DxResources.JammingNotice10Image.Clone();

        /// <summary> 50を表示する画像 </summary>
        private readonly DxImage JammingNotice50Image = DxResources.JammingNotice50Image.Clone();

        /// <summary> 50を表示した際の数字の背景 </summary>
        private readonly DxRectangle JammingNotice50CountBack = new DxRectangle();

        /// <summary> 50を表示した際の数字 </summary>
        private readonly DxString JammingNotice50CountText = new DxString(DxStringSize.Small);

        /// <summary>
        /// 猶予時間の延長最大スコアの定数
        /// </summary>
        public const int MaxGraceCount = 8;

        /// <summary>
        /// 猶予時間の延長制限時間
        /// </summary>
        public const int GraceTimeLimit = 600;

        /// <summary> ブロック数のカウントで1に戻るためのフラグ </summary>
        private long ChaseCount;

        /// <summary> ブロック表示エリア左上座標 </summary>
        private readonly Point BlockPoolOrigin;

        /// <summary>
        /// 実際のゲームで計算されたスコアを取得または設定する
        /// </summary>
        public long JammingScore
        {
            get { return _JammingScore; }

            set
            {
                // リプレイ時は猶予を計算しない
                if (!IsReplayMode)
                {
                    // While CalcJammingScore is offsetting (IsJammingCalc is true), each change of
                    // score adds one grace step, but only while GraceCount is still below
                    // MaxExtendCount.
                    if (IsJammingCalc)
                    {
                        if (GraceCount < MaxExtendCount)
                        {
                            // 相殺計算中は猶予を延長できる回数まで増やす
                            GraceCount++;
                        }
                    }
                    else
                    {
                        // Grace follows the hundreds, which is the number of pending rows: it
                        // changes only when that row count changes, and stops following once
                        // ChaseCount has passed 8.
                        long current = _JammingScore / 100;
                        long after = value / 100;

                        if (ChaseCount <= 8 && current != after)
                        {
                            // 100の位が変動した分だけ猶予を増減させる
                            if (current == 0)
                            {
                                // The first time rows become pending, grace starts at the row
                                // count plus 3: going from 0 to 250 gives rows 0 to 2, so
                                // ChaseCount and GraceCount both become 5; a later rise to 480
                                // adds 4 - 2 = 2, giving 7.
                                ChaseCount = after + 3;
                                GraceCount = after + 3;
                            }
                            else
                            {
                                // A falling row count lowers both values by the difference in the
                                // same way.
                                ChaseCount += after - current;
                                GraceCount += after - current;
                            }

                            // Only GraceCount is capped at MaxGraceCount (8); ChaseCount can grow
                            // past 8, after which later row changes leave grace alone.
                            if (MaxGraceCount < GraceCount)
                            {
                                GraceCount = MaxGraceCount;
                            }
                        }
                    }

                    // スコアがなくなったら残った記録を破棄する
                    if (value < 100)
                    {
                        // Below one row nothing is pending, so grace, its timer and ChaseCount are
                        // cleared; this runs after the branches above and overrides any grace they
                        // just set.
                        ChaseCount = 0;
                        GraceCount = 0;

                        GraceTimeLimitFrame = 0;
                    }
                }

                _JammingScore = value;

                // ノーティスの設定
                long calcValue = (value / 100) % 10;
                // The notice splits the score into symbols worth 5000 (50), 1000 (10), 500 (5) and
                // 100 (1). For 7300 the hundreds digit 3 gives three 1s and no 5, and the
                // thousands digit 7 gives 7 - 5 = 2 tens, because 7300 / 5000 = 1 fifty already
                // counts that five thousand. Anything below 100 is not shown.
                SmallNoticeCount = calcValue < 5 ? calcValue : calcValue - 5;
                MiddleNoticeCount = 5 <= calcValue ? 1 : 0;

                calcValue = (value / 1000) % 10;
                LargeNoticeCount = calcValue < 5 ? calcValue : calcValue - 5;

                VeryLargeNoticeCount = value / 5000;
                // The count text is set on every change but drawn only when there is more than one
                // 50 symbol.
                JammingNotice50CountText.DrawingString = string.Format("×{0}", VeryLargeNoticeCount);
            }
        }

        /// <summary>
        /// 猶予時間
        /// </summary>
        public long GraceCount { get; set; }

        /// <summary>
        /// 猶予時間の延長制限時間のフレーム数
        /// </summary>
        public int GraceTimeLimitFrame { get; set; }

        /// <summary>
        /// ハンデのレート
        /// (0で無効、10で等倍、50で最大)
        /// </summary>
        public int HandicapRate { get; set; } = 10;

        /// <summary> 邪魔ブロック乱数 </summary>
        private readonly RandAdjustment HoleRand = new RandAdjustment(8);

        /// <summary>
        /// 邪魔ブロック穴作成位置を取得する
        /// </summary>
        public Queue<int> HolePositions { get; private set; } = new Queue<int>();

        /// <summary> ブロック色乱数 </summary>
        private RandAdjustment ColorRand = new RandAdjustment(5);

        /// <summary>
        /// 邪魔ブロック作成色を取得する
        /// </summary>
        public Queue<BlockColor> Colors { get; private set; } = new Queue<BlockColor>();

        /// <summary>
        /// 全消しできない邪魔ブロックかを取得または設定する
        /// </summary>
        public bool IsExtreme { get; set; }

        /// <summary>
        /// ダメージダウンキャラかを取得または設定する
        /// </summary>
        public bool IsDamageCut { get; set; }

        /// <summary>
        /// リプレイかを取得または設定する
        /// </summary>
        public bool IsReplayMode { get; set; }

        /// <summary>
        /// 通常時のたまったおじゃまを計算しているかを取得または設定する
        /// </summary>
        public bool IsJammingCalc { get; set; }

        /// <summary>
        /// 経過時間に応じて倍率を上げるかを取得または設定する
        /// </summary>
        public bool IsTimeElapsedUp { get; set; } = true;

        /// <summary> 邪魔ブロック穴作成位置(1...8)を入れるリスト </summary>
        private readonly List<int> StockHolePositions = new List<int>();

        /// <summary> 邪魔ブロック作成色(1...5)を入れるリスト </summary>
        private readonly List<BlockColor> StockColors = new List<BlockColor>();

        /// <summary> その他ブロックになる空ブロック </summary>
        private readonly BlockData NoneBlock = new BlockData();

        /// <summary>
        /// <see cref="JammingManager"/> クラスの新しいインスタンスを初期化する
        /// </summary>
        /// <param name="blockPoolOrigin">ブロック表示エリア左上座標</param>
        public JammingManager(Point blockPoolOrigin)
        {
            BlockPoolOrigin = blockPoolOrigin;

            // The 1 and 5 symbols sit 2 pixels above the pool and the 10 and 50 symbols 10 pixels
            // above it, so they form two rows; DrawNotice sets only X and relies on these Y
            // values.
            JammingNotice1Image.Y = blockPoolOrigin.Y - JammingNotice1Image.Height - 2;
            JammingNotice5Image.Y = blockPoolOrigin.Y - JammingNotice5Image.Height - 2;
            JammingNotice10Image.Y = blockPoolOrigin.Y - JammingNotice10Image.Height - 10;
            JammingNotice50Image.Y = blockPoolOrigin.Y - JammingNotice50Image.Height - 10;

            // The count for several 50 symbols is drawn in red on a white box, both at alpha 204,
            // with the box 4 pixels above the text.
            JammingNotice50CountBack.RectangleColor = DxColor.White;
            JammingNotice50CountBack.Alpha = 204;
            JammingNotice50CountBack.Y = JammingNotice50Image.Y - 4;

            JammingNotice50CountText.StringColor = DxColor.DefaultRedBlock;
            JammingNotice50CountText.Alpha = 204;
            JammingNotice50CountText.Y = JammingNotice50Image.Y;
        }

        /// <summary>
        /// 邪魔ブロック作成用カラー乱数範囲を設定する
        /// </summary>
        /// <param name="count">乱数範囲カラー数</param>
        public void SetBlockColorCount(int count)
        {
            // The new generator is seeded only when Init calls ColorRand.Init; its values 0 to
            // count - 1 become colours 1 to count.
            ColorRand = new RandAdjustment(count);
        }

        /// <summary>
        /// 初期化する
        /// </summary>
        public void Init()
        {
            // Assigning through the setter also resets the notice counts; the explicit resets
            // below matter in replay mode, where the setter skips clearing grace.
            JammingScore = 0;
            GraceCount = 0;
            GraceTimeLimitFrame = 0;
            ChaseCount = 0;

            // Both generators restart and both queues are emptied, so values drawn ahead in a
            // previous game are dropped.
            HoleRand.Init();
            HolePositions.Clear();
            ColorRand.Init();
            Colors.Clear();

            // プレイヤーが手動操作の場合
            if (!IsReplayMode)
            {
                // 先読みの用意
                for (int i = 0; i < 10; i++)
                {
                    // 空白位置の確定
                    int value = 1 + HoleRand.GetRandValue();
                    // Ten rows are drawn ahead. Holes run from 1 to 8 (HoleRand gives 0 to 7), so
                    // the first and last of the ten columns are never a hole. Colours run from 1
                    // to the colour count. CreateJammingBlocks enqueues one value and dequeues one
                    // per row, so in normal play the queues stay ten long.
                    HolePositions.Enqueue(value);

                    // 色の確定
                    BlockColor blockColor = (BlockColor)(ColorRand.GetRandValue() + 1);
                    Colors.Enqueue(blockColor);
                }
            }
        }

        /// <summary>
        /// 猶予時間を更新する
        /// </summary>
        public void DecrementGraceCount()
        {
            // One grace step is used up and the timer for the next timed step restarts; nothing
            // happens at zero grace or in replay mode.
            if (!IsReplayMode && 0 < GraceCount)
            {
                GraceCount--;
                GraceTimeLimitFrame = 0;
            }
        }

        /// <summary>
        /// 猶予時間を更新する
        /// </summary>
        public void UpdateGraceTimeLimit()
        {
            // 時間制限の場合
            if (!IsReplayMode && 0 < GraceCount)
            {
                // Each call counts one frame; after GraceTimeLimit (600) calls without a reset,
                // grace drops by one and the count starts over, so grace also runs down with time
                // alone.
                if (GraceTimeLimit <= ++GraceTimeLimitFrame)
                {
                    GraceCount--;
                    GraceTimeLimitFrame = 0;
                }
            }
        }

        /// <summary>
        /// 猶予時間のタイマーをリセットする
        /// </summary>
        public void ResetGraceTimeLimit()
        {
            // Restarts the count toward the next timed grace step without changing GraceCount.
            GraceTimeLimitFrame = 0;
        }

        /// <summary>
        /// 邪魔ブロック更新に必要なスコアを計算する
        /// </summary>
        /// <param name="combo">連鎖数</param>
        /// <param name="lineInclude">同時消しライン数</param>
        /// <param name="jamBlock">通常邪魔ブロック</param>
        /// <param name="isBoost">ボスが撃つ邪魔ブロックか</param>
        /// <param name="frame">ゲーム開始からのフレーム数</param>
        /// <returns>計算結果</returns>
        public long CalcJammingScore(int combo, int lineInclude, int jamBlock, bool isBoost, long frame)
        {
            // 計算中
            IsJammingCalc = true;

            // 追加ブロック数を求める
            int comboBonus = combo < 10 ? 10 + combo * 4 : 50;
            // Combo adds 10 + 4 per combo below 10 and 50 from 10 on; jamBlock times combo is
            // capped at 50, and exactly 10 combo adds 100 more. With combo 3, two lines and 4
            // jamming blocks this gives 22 + 2 + 12 + 0 = 36.
            int lineBonus = lineInclude;
            int jamBlockBonus = (jamBlock * combo < 50) ? jamBlock * combo : 50;
            int perfectBonus = combo == 10 ? 100 : 0;

            int jamBlockCount = comboBonus + lineBonus + jamBlockBonus + perfectBonus;

            // 時間ボーナス(×1e-6)
            long frameRate = GetFrameRate(frame);

            // スコア消費量を求める
            int rate;

            // The rate rises once a full row or more is already pending, judged before the offset
            // below: from 10 to 12 normally, or from 5 to 10 with IsDamageCut.
            if (IsDamageCut)
            {
                rate = JammingScore < 100 ? 5 : 10;
            }
            else
            {
                rate = JammingScore < 100 ? 10 : 12;
            }

            // A boss shot multiplies by 5. With the example above at frame 3600 or earlier: 36 ×
            // 10000 × 10 × 1 × 10 / 1000000 = 36, about a third of a row. The division truncates,
            // and HandicapRate 0 gives 0.
            int boostRate = isBoost ? 5 : 1;

            // ハンデを考慮する
            long jammingScore = jamBlockCount * frameRate * rate * boostRate * HandicapRate / 1000000;

            // 留まっているスコアがあれば上の値から減らして計算する
            if (JammingScore > 0)
            {
                // Pending score is cancelled first. With 50 pending and 36 computed, 14 stays
                // pending and 0 is returned; with 50 pending and 120 computed, pending becomes 0
                // and 70 is returned. Both assignments go through the setter with IsJammingCalc
                // true, so they can add a grace step, and a remaining score below 100 clears
                // grace.
                if (jammingScore < JammingScore)
                {
                    JammingScore -= jammingScore;
                    jammingScore = 0;
                }
                else
                {
                    jammingScore -= JammingScore;
                    JammingScore = 0;
                }
            }

            // The flag is cleared before returning, so later score changes follow the row-based
            // grace rules again.
            IsJammingCalc = false;
            return jammingScore;
        }

        /// <summary>
        /// ゲームが開始してからの時間を
        /// 自分のカウンターを使って計算した際の
        /// フレームレート倍率を取得する
        /// </summary>
        /// <param name="frame">ゲーム開始からのフレーム数</param>
        /// <returns>フレームレート倍率</returns>
        private long GetFrameRate(long frame)
        {
            // エクストリームは無条件で100%
            if (IsExtreme)
                return 1000000;

            // プレイ開始時点の係数
            long rate = 10000;

            // 3600フレーム経過後は時間に応じて倍率を上げる
            if (IsTimeElapsedUp && 3600 < frame)
            {
                // The result is in millionths. Each 3600-frame segment after the first adds 5 ×
                // recover per frame, and recover doubles per segment (1, 2, 4, 8, 16, 32), so a
                // full segment adds 18000 × recover. At frame 9000: 10000 + 18000 = 28000 after
                // the segment ending at 7200, then (9000 - 7200) × 5 × 2 = 18000, giving 46000.
                int recover = 1;

                for (int i = 2; i < 8; i++)
                {
                    int recoverTime = i * 3600;
                    if (recoverTime < frame)
                    {
                        rate += 18000 * recover;
                    }
                    else
                    {
                        // frame - recoverTime + 3600 is the number of frames elapsed inside the
                        // current segment; the loop stops there, while a frame past 25200 runs
                        // through every segment.
                        rate += (frame - recoverTime + 3600) * 5 * recover;
                        break;
                    }

                    recover *= 2;
                }

                // 上限100%
                if (1000000 < rate)
                {
                    // After the segments up to frame 21600 the rate is 568000, and the last
                    // segment adds 160 per frame, so the cap is reached at frame 24300.
                    rate = 1000000;
                }
            }

            return rate;
        }

        /// <summary>
        /// 邪魔ブロックを作成し
        /// 更新に必要な分の邪魔ブロックを取得する
        /// </summary>
        /// <returns>邪魔ブロック</returns>
        public BlockData[][] CreateJammingBlocks()
        {
            // 邪魔できる行数を取得する
            long lineCount = GetJammingLineCount();

            // 邪魔により更新を行う盤面サイズを確保する
            List<BlockData[]> jammingBlocks = new List<BlockData[]>();

            // 邪魔ブロック作成位置をBlockPoolの左上に持つ
            int startX = BlockPoolOrigin.X;
            // Rows start one block above the pool, and each further row sits one block higher
            // still.
            int startY = BlockPoolOrigin.Y - BlockData.BlockSize.Height;

            // 邪魔ブロック再生成用に邪魔ブロックの情報を記録する
            StockHolePositions.Clear();
            // Cleared on every call, so the stock lists hold only the values drawn for this call's
            // rows.
            StockColors.Clear();

            for (int lineIndex = 0; lineIndex < lineCount; lineIndex++)
            {
                jammingBlocks.Add(new BlockData[10]);
                BlockData[] lineItems = jammingBlocks.Last();

                int holePosition;
                BlockColor blockColor;

                // プレイヤーが手動操作の場合
                if (!IsReplayMode)
                {
                    // 空白位置の確定
                    holePosition = 1 + HoleRand.GetRandValue();
                    // A fresh value is drawn and recorded for the replay, but the row uses the
                    // value dequeued below, which was drawn ten rows earlier (at first by Init).
                    // In replay mode nothing is drawn and the rows use values placed in the queues
                    // from outside; Dequeue on an empty queue throws.
                    StockHolePositions.Add(holePosition);
                    HolePositions.Enqueue(holePosition);

                    // 色の確定
                    blockColor = (BlockColor)(ColorRand.GetRandValue() + 1);
                    StockColors.Add(blockColor);
                    Colors.Enqueue(blockColor);
                }

                // 先読みされた値を使用する
                holePosition = HolePositions.Dequeue();
                blockColor = Colors.Dequeue();

                // 邪魔ブロックを作る
                for (int j = 0; j < lineItems.Length; j++)
                {
                    // 穴の位置に空白ブロックを入れる
                    if (j == holePosition)
                    {
                        // Every hole in every row refers to the same NoneBlock instance.
                        lineItems[j] = NoneBlock;
                    }
                    else
                    {
                        // Jamming blocks start invisible (Alpha 0) with BlockHP 3000, placed by
                        // column and row above the pool.
                        lineItems[j] = new BlockData()
                        {
                            // 落下演出の関係で邪魔ブロックは一つ上から生成する
                            Location = new PointF(startX + BlockData.BlockSize.Width * j, startY - BlockData.BlockSize.Height * lineIndex),
                            BlockColor = blockColor,

                            Alpha = 0,
                            IsJamming = true,
                            BlockHP = 3000
                        };
                    }
                }
            }

            // An empty array is returned when no rows are due.
            return jammingBlocks.ToArray();
        }

        /// <summary>
        /// 邪魔できる行数を取得する
        /// </summary>
        /// <returns>邪魔できる行数</returns>
        private long GetJammingLineCount()
        {
            // 猶予が0ではない場合、スコアが足りていない場合
            if (GraceCount != 0 || JammingScore < 100)
            {
                // Rows are held back while any grace remains or while less than one row is
                // pending.
                return 0;
            }

            // 10行を超える分は次回に持ち越す
            if (1000 < JammingScore)
            {
                // At most ten rows are released at a time: 1530 gives 10 rows and leaves 530. The
                // resets come after the assignment, so they override the grace the setter just
                // recomputed. Exactly 1000 falls to the branch below and releases all ten.
                JammingScore -= 1000;
                GraceCount = 0;
                GraceTimeLimitFrame = 0;
                ChaseCount = 0;

                return 10;
            }
            else
            {
                GraceCount = 0;
                GraceTimeLimitFrame = 0;
                ChaseCount = 0;

                // Whole rows are released and the remainder below 100 stays: 730 gives 7 rows and
                // leaves 30, which the setter treats as nothing pending.
                long lineCount = JammingScore / 100;
                JammingScore %= 100;
                return lineCount;
            }
        }

        /// <summary>
        /// すぐに邪魔したい場合などに使用し保存された
        /// 邪魔ブロック穴をリプレイデータに保存するための値を取得する
        /// </summary>
        /// <returns>邪魔ブロックの穴(1-8)を返す</returns>
        public int[] GetStockHolePositions()
        {
            // Each recorded value is handed out once: the list is copied and then cleared, so a
            // second call before the next CreateJammingBlocks returns an empty array.
            var copyArray = StockHolePositions.ToArray();
            StockHolePositions.Clear();

            return copyArray;
        }

        /// <summary>
        /// すぐに邪魔したい場合などに使用し保存された
        /// 邪魔ブロック色をリプレイデータに保存するための値を取得する
        /// </summary>
        /// <returns>邪魔ブロックの色(1-5)を返す</returns>
        public BlockColor[] GetStockColors()
        {
            // Same copy-and-clear as GetStockHolePositions, for the colours.
            var copyArray = StockColors.ToArray();
            StockColors.Clear();

            return copyArray;
        }

        /// <summary>
        /// 通知を描画する
        /// </summary>
        public void DrawNotice()
        {
            // One image object per symbol is moved and redrawn for each copy, with 3 pixels
            // between copies. The 50 and 10 symbols share the upper row, 50 first; the 5 and 1
            // symbols start again at the pool's left edge on the lower row.
            int defX = BlockPoolOrigin.X;
            int originX = defX;

            if (0 < VeryLargeNoticeCount)
            {
                JammingNotice50Image.X = originX;
                JammingNotice50Image.Draw();
                originX = defX + JammingNotice50Image.Width + 3;
            }

            int originX10 = originX;
            for (int i = 0; i < LargeNoticeCount; i++)
            {
                JammingNotice10Image.X = originX;
                JammingNotice10Image.Draw();
                originX = originX10 + (i + 1) * (JammingNotice10Image.Width + 3);
            }

            // A single 50 symbol has no count. From two on, the ×n text is drawn on a box sized to
            // the text, overlapping the 50 image from 10 pixels left of its right edge.
            if (1 < VeryLargeNoticeCount)
            {
                JammingNotice50CountBack.X = defX + JammingNotice50Image.Width - 10;
                JammingNotice50CountBack.Size = JammingNotice50CountText.Size;
                JammingNotice50CountBack.DrawAlpha();

                JammingNotice50CountText.X = JammingNotice50CountBack.X;
                JammingNotice50CountText.DrawAlpha();
            }

            originX = defX;
            for (int i = 0; i < MiddleNoticeCount; i++)
            {
                JammingNotice5Image.X = originX;
                JammingNotice5Image.Draw();
                originX = defX + (i + 1) * (JammingNotice5Image.Width + 3);
            }

            int originX1 = originX;
            for (int i = 0; i < SmallNoticeCount; i++)
            {
                JammingNotice1Image.X = originX;
                JammingNotice1Image.Draw();
                originX = originX1 + (i + 1) * (JammingNotice1Image.Width + 3);
            }
        }
    }
}
