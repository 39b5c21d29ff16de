/*
 * Generates and sequences the pieces for one game. Init rebuilds the enabled shape pools and
 * random pickers, fills the next queue and promotes its head to the controlled piece. Later pieces
 * are either picked at random, with one-shot boost, bomb and special flags applied, and logged to
 * MinoHistory, or read back in order from ReplayingMinos when that list is non-empty. UpdateNext
 * and HoldNext hand over the controlled piece and lay out the queue in the next panel. FallMino
 * advances the controlled piece and DrawNext renders the queue.
 */
using DxLibDLL;
using Kowaris_ex.PlayData;
using Kowaris_ex.PlayData.Missions;
using Kowaris_ex.PlayData.ReplayData;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Kowaris_ex.Game
{
    /// <summary>
    /// ミノ（ブロック）を管理するクラス
    /// </summary>
    internal class MinoManager
    {
        /// <summary>
        /// These shape switches are read only in Init, so changes apply from the next Init.
        /// </summary>
        public bool MinoI { get; set; } = true;
        public bool MinoO { get; set; } = true;
        public bool MinoL { get; set; } = true;
        public bool MinoJ { get; set; } = true;
        public bool MinoS { get; set; } = true;
        public bool MinoZ { get; set; } = true;
        public bool MinoT { get; set; } = true;

        /// <summary>
        /// 有効化されているテトリミノのリスト
        /// </summary>
        private readonly List<MinoType> EnabledMinoTypes = new List<MinoType>();

        /// <summary>
        /// 有効化されているテトリミノのランダム
        /// </summary>
        private RandAdjustment MinoTypeRand;

        /// <summary>
        /// 有効化されているペントミノのランダム
        /// </summary>
        private RandAdjustment PentoMinoTypeRand;

        /// <summary>
        /// 有効化されているヘキソミノのランダム
        /// </summary>
        private RandAdjustment HexoMinoTypeRand;

        /// <summary>
        /// 有効化されているEXミノのランダム
        /// </summary>
        private RandAdjustment ExMinoTypeRand;

        /// <summary>
        /// 有効化されているレアミノのランダム
        /// </summary>
        private RandAdjustment RareMinoTypeRand;

        /// <summary>
        /// 有効化されているスーぺレアミノのランダム
        /// </summary>
        private RandAdjustment SRareMinoTypeRand;

        /// <summary>
        /// 有効化されているウルトラレアミノのランダム
        /// </summary>
        private RandAdjustment URareMinoTypeRand;

        /// <summary>
        /// 有効化されているミノ種類グループのランダム
        /// </summary>
        private RandAdjustment MinoTypeGroupRand;

        /// <summary>
        /// 有効化されているペントミノ
        /// </summary>
        public bool Pentomino { get; set; }

        /// <summary>
        /// 有効化されているヘキソミノ
        /// </summary>
        public bool Hexomino { get; set; }

        /// <summary>
        /// 有効化されているレアミノ
        /// </summary>
        public bool RareMino { get; set; }

        /// <summary>
        /// 有効化されているスーパーレアミノ
        /// </summary>
        public bool SRareMino { get; set; }

        /// <summary>
        /// 有効化されているウルトラレアミノ
        /// </summary>
        public bool URareMino { get; set; }

        /// <summary>
        /// レアミノ選出済みか
        /// </summary>
        private bool IsRareMinoSelected;

        /// <summary>
        /// スーパーレアミノ選出済みか
        /// </summary>
        private bool IsSRareMinoSelected;

        /// <summary>
        /// ウルトラレアミノ選出済みか
        /// </summary>
        private bool IsURareMinoSelected;

        /// <summary>
        /// ボムブロックを出現させるか
        /// </summary>
        public bool Bomb { get; set; }

        /// <summary>
        /// ブーストブロックを出現させるか
        /// </summary>
        public bool Boost { get; set; }

        /// <summary>
        /// EX特殊ミノを出現させるか
        /// </summary>
        public bool ExSkillMino { get; set; }

        /// <summary>
        /// 色の抽選の設定
        /// </summary>
        private RandAdjustment ColorRand = new RandAdjustment(5);

        /// <summary>
        /// ネクストストックのキュー
        /// </summary>
        private readonly Queue<MinoData> Minos = new Queue<MinoData>();

        /// <summary>
        /// 操作対象ミノ
        /// </summary>
        public MinoData ControlMino { get; private set; }

        /// <summary>
        /// ミノ開始位置
        /// </summary>
        public Point ControlMinoStartLocation { get; set; }

        /// <summary>
        /// 加速度
        /// </summary>
        public float Acceleration { get; set; }

        /// <summary>
        /// ミノの落下で進んだピクセル数
        /// </summary>
        public float ControlMinoY { get; set; }

        /// <summary>
        /// 記録されたミノ
        /// </summary>
        public List<MinoHistory> MinoHistory { get; private set; } = new List<MinoHistory>();

        /// <summary>
        /// リプレイ中のミノ
        /// </summary>
        public List<MinoHistory> ReplayingMinos { get; private set; } = new List<MinoHistory>();

        /// <summary>
        /// リプレイ再生中か
        /// </summary>
        private bool IsReplayMode => 0 < ReplayingMinos.Count;

        /// <summary>
        /// リプレイ中のミノのインデックス
        /// </summary>
        public int ReplayIndex { get; private set; }

        /// <summary>
        /// ネクストパネル表示範囲
        /// </summary>
        public Rectangle NextPanelRect { get; set; }

        /// <summary>
        /// ネクストストックの表示数
        /// </summary>
        public int NextShowingCount { get; set; } = 5;

        /// <summary>
        /// ネクストストックの透明表示数
        /// </summary>
        public int NextTransparentShowingCount { get; set; }

        /// <summary>
        /// ネクストストックに入っているミノの数
        /// </summary>
        public const int NextStockCount = 5;

        /// <summary>
        /// ブロックの色数を設定する
        /// </summary>
        /// <param name="count"></param>
        public void SetBlockColorCount(int count) => ColorRand = new RandAdjustment(count);

        /// <summary>
        /// 初期化する
        /// </summary>
        public void Init()
        {
            // Rebuilt from the switches on every call, in the fixed order I, O, L, J, S, Z, T that
            // MinoTypeRand indexes into.
            EnabledMinoTypes.Clear();
            if (MinoI)
            {
                EnabledMinoTypes.Add(MinoType.I);
            }
            if (MinoO)
            {
                EnabledMinoTypes.Add(MinoType.O);
            }
            if (MinoL)
            {
                EnabledMinoTypes.Add(MinoType.L);
            }
            if (MinoJ)
            {
                EnabledMinoTypes.Add(MinoType.J);
            }
            if (MinoS)
            {
                EnabledMinoTypes.Add(MinoType.S);
            }
            if (MinoZ)
            {
                EnabledMinoTypes.Add(MinoType.Z);
            }
            if (MinoT)
            {
                EnabledMinoTypes.Add(MinoType.T);
            }

            // With every tetromino off, the old picker is kept; GetMinoType then never reaches
            // GetTetromino, so it is not consulted.
            if (0 < EnabledMinoTypes.Count)
            {
                MinoTypeRand = new RandAdjustment(EnabledMinoTypes.Count);
                MinoTypeRand.Init();
            }

            PentoMinoTypeRand = new RandAdjustment(MinoShape.Pentominos.Length);
            PentoMinoTypeRand.Init();

            HexoMinoTypeRand = new RandAdjustment(MinoShape.Hexominos.Length);
            HexoMinoTypeRand.Init();

            ExMinoTypeRand = new RandAdjustment(MinoShape.ExMinos.Length);
            ExMinoTypeRand.Init();

            RareMinoTypeRand = new RandAdjustment(MinoShape.RareMinos.Length);
            RareMinoTypeRand.Init();

            SRareMinoTypeRand = new RandAdjustment(MinoShape.SRareMinos.Length);
            SRareMinoTypeRand.Init();

            URareMinoTypeRand = new RandAdjustment(MinoShape.URareMinos.Length);
            URareMinoTypeRand.Init();

            var enabledTypes = GetEnabledMinoTypeGroups();
            MinoTypeGroupRand = new RandAdjustment(enabledTypes.Length);
            MinoTypeGroupRand.Init();

            // Clearing these restores the 3-in-10 rare chance for the first pick of each group;
            // the one-shot boost, bomb and special requests are dropped as well.
            IsRareMinoSelected = false;
            IsSRareMinoSelected = false;
            IsURareMinoSelected = false;
            Bomb = false;
            Boost = false;
            ExSkillMino = false;

            // History is cleared before the queue is refilled, so the log starts with the pieces
            // generated below; ReplayingMinos is kept, so a loaded replay stays in effect and
            // restarts from index 0.
            ColorRand.Init();
            Minos.Clear();
            MinoHistory.Clear();
            ReplayIndex = 0;

            // Five pieces are queued, then UpdateNext takes the first as the controlled piece and
            // enqueues one more, leaving five waiting.
            for (int i = 0; i < NextStockCount; i++)
            {
                EnqueueMino();
            }
            Acceleration = 0;

            // Cleared so UpdateNext below takes the queue head instead of discarding it.
            IsHolding = false;

            UpdateNext();
        }

        /// <summary>
        /// 有効化されているミノの種類グループを取得する
        /// </summary>
        /// <returns></returns>
        private MinoTypeGroup[] GetEnabledMinoTypeGroups()
        {
            // Tetrominoes form a group whenever at least one shape is on; every other group
            // follows its own switch.
            List<MinoTypeGroup> groups = new List<MinoTypeGroup>();
            if (0 < EnabledMinoTypes.Count)
            {
                groups.Add(MinoTypeGroup.Tetromino);
            }
            if (Pentomino)
            {
                groups.Add(MinoTypeGroup.Pentomino);
            }
            if (Hexomino)
            {
                groups.Add(MinoTypeGroup.Hexomino);
            }
            if (RareMino)
            {
                groups.Add(MinoTypeGroup.RareMino);
            }
            if (SRareMino)
            {
                groups.Add(MinoTypeGroup.SRareMino);
            }
            if (URareMino)
            {
                groups.Add(MinoTypeGroup.URareMino);
            }
            return groups.ToArray();
        }

        private bool IsHolding;

        /// <summary>
        /// ホールド開放する
        /// </summary>
        public void HoldNext()
        {
            // The head is cloned, not dequeued, so the queued piece stays; the clone starts
            // unrotated at the spawn point.
            if (0 < Minos.Count)
            {
                ControlMino = Minos.Peek().Clone();
                ControlMino.Location = ControlMinoStartLocation;
            }
            ControlMinoY = 0;
            Acceleration = 0;
            // Tells the next UpdateNext to throw away that queued head, since its clone is already
            // in play.
            IsHolding = true;
        }

        /// <summary>
        /// 操作対象ミノを更新する
        /// </summary>
        public void UpdateNext()
        {
            if (IsHolding)
            {
                if (0 < Minos.Count)
                {
                    // Drops the head the hold already cloned; the controlled piece stays the
                    // clone.
                    Minos.Dequeue();
                }
                else
                {
                    // With nothing to drop, the controlled piece is cleared and IsHolding stays
                    // set; this happens once a replay has run out.
                    ControlMino = null;
                    return;
                }
            }
            else
            {
                // Queue<T>.Dequeue throws InvalidOperationException on an empty queue, so this
                // path needs at least one queued piece.
                ControlMino = Minos.Dequeue();
            }
            // One piece in for each piece out; in replay mode nothing is added once the recording
            // is used up, so the queue then shrinks.
            EnqueueMino();

            // Pieces are stacked from the head down at the panel's centre X, the first 65 below
            // the panel top and each next one 75 lower; with X=100 and Width=200, a piece with
            // CenterToAxis 16 sits at X 184.
            int cx = NextPanelRect.X + NextPanelRect.Width / 2;
            int cy = NextPanelRect.Y + 65;
            foreach (var mino in Minos)
            {
                if (mino == null) break;
                mino.Location = new PointF(cx - mino.CenterToAxis, cy);
                cy += 75;
            }
            // A held piece was already placed and reset by HoldNext, so only a newly promoted
            // piece is moved to the start.
            if (!IsHolding)
            {
                ControlMino.Location = ControlMinoStartLocation;
                ControlMinoY = 0;
                Acceleration = 0;
            }
            IsHolding = false;
        }

        /// <summary>
        /// ネクストストックに次のミノを入れる
        /// </summary>
        private void EnqueueMino()
        {
            MinoType minoType;
            BlockColor color;
            Point[] locationOverride = null;

            if (IsReplayMode)
            {
                // Past the end of the recording, nothing is queued.
                if (ReplayingMinos.Count <= ReplayIndex) return;

                minoType = ReplayingMinos[ReplayIndex].Type;
                color = ReplayingMinos[ReplayIndex].Color;
                // Only mission entries carry a placement, which is passed on as GuideLocation.
                if (ReplayingMinos[ReplayIndex] is MissionMinoHistory missionMino)
                {
                    locationOverride = missionMino.Location;
                }
                // Replayed pieces are not added to MinoHistory.
                ReplayIndex++;
            }
            else
            {
                // The type is picked before the colour, and GetMinoType reads MinoHistory.Count
                // before this piece is logged.
                minoType = GetMinoType();
                // Boost wins over Bomb, and each flag is spent on one piece; with both set, Bomb
                // waits for the following piece.
                if (Boost)
                {
                    color = BlockColor.Boost;
                    Boost = false;
                }
                else if (Bomb)
                {
                    color = BlockColor.Bomb;
                    Bomb = false;
                }
                else
                {
                    // Picker values start at 0, so +1 maps them onto BlockColor values from 1
                    // upward.
                    color = (BlockColor)(ColorRand.GetRandValue() + 1);
                }
                MinoHistory.Add(new MinoHistory(minoType, color));
            }

            var newMino = new MinoData(minoType, color) { GuideLocation = locationOverride };
            Minos.Enqueue(newMino);
        }

        /// <summary>
        /// テトリミノの種類を取得する
        /// </summary>
        /// <returns></returns>
        private MinoType GetTetromino()
        {
            // DX.GetRand(9) yields 0 to 9, so the chance is 3 in 10; the flag prevents two rare
            // picks in a row, because any ordinary pick clears it again.
            if (RareMino && !IsRareMinoSelected && DX.GetRand(9) < 3)
            {
                IsRareMinoSelected = true;
                return MinoShape.RareMinos[RareMinoTypeRand.GetRandValue()];
            }
            else
            {
                IsRareMinoSelected = false;
                return EnabledMinoTypes[MinoTypeRand.GetRandValue()];
            }
        }

        /// <summary>
        /// ペントミノの種類を取得する
        /// </summary>
        /// <returns></returns>
        private MinoType GetPentomino()
        {
            // The same 3-in-10 rule applies to the super-rare pool in pentomino slots.
            if (SRareMino && !IsSRareMinoSelected && DX.GetRand(9) < 3)
            {
                IsSRareMinoSelected = true;
                return MinoShape.SRareMinos[SRareMinoTypeRand.GetRandValue()];
            }
            else
            {
                IsSRareMinoSelected = false;
                return MinoShape.Pentominos[PentoMinoTypeRand.GetRandValue()];
            }
        }

        /// <summary>
        /// ヘキソミノの種類を取得する
        /// </summary>
        /// <returns></returns>
        private MinoType GetHexomino()
        {
            // The same rule applies to the ultra-rare pool in hexomino slots.
            if (URareMino && !IsURareMinoSelected && DX.GetRand(9) < 3)
            {
                IsURareMinoSelected = true;
                return MinoShape.URareMinos[URareMinoTypeRand.GetRandValue()];
            }
            else
            {
                IsURareMinoSelected = false;
                return MinoShape.Hexominos[HexoMinoTypeRand.GetRandValue()];
            }
        }

        /// <summary>
        /// EX特殊ミノの種類を取得する
        /// </summary>
        /// <returns></returns>
        private MinoType GetExMino()
        {
            // GetRand(3) yields 0 to 3, so one pick in four comes from the ultra-rare pool,
            // whether or not URareMino is on.
            if (DX.GetRand(3) < 1)
            {
                return MinoShape.URareMinos[URareMinoTypeRand.GetRandValue()];
            }
            else
            {
                return MinoShape.ExMinos[ExMinoTypeRand.GetRandValue()];
            }
        }

        /// <summary>
        /// ミノの種類を取得する
        /// </summary>
        private MinoType GetMinoType()
        {
            // A pending special request overrides the slot pattern once and is then cleared.
            if (ExSkillMino)
            {
                ExSkillMino = false;
                return GetExMino();
            }

            // The slot depends on how many pieces have been generated since Init, including ones
            // still waiting in the queue.
            bool isMinoSlot = MinoHistory.Count % 2 == 1;

            bool hasTetromino = 0 < EnabledMinoTypes.Count;
            bool hasPentomino = Pentomino;
            bool hasHexomino = Hexomino;

            if (hasTetromino)
            {
                if (isMinoSlot)
                {
                    return GetTetromino();
                }

                // Even counts alternate: Count%4==2 gives a pentomino and Count%4==0 a hexomino,
                // so counts 0,1,2,3,4 give hexo, tetro, penta, tetro, hexo.
                if (hasPentomino && hasHexomino)
                {
                    if ((MinoHistory.Count + 2) % 4 == 0)
                    {
                        return GetPentomino();
                    }
                    else
                    {
                        return GetHexomino();
                    }
                }
                else if (hasPentomino)
                {
                    return GetPentomino();
                }
                else if (hasHexomino)
                {
                    return GetHexomino();
                }
                else
                {
                    // With only tetrominoes enabled, every slot is a tetromino.
                    return GetTetromino();
                }
            }
            else
            {
                // Without tetrominoes the two larger groups alternate: odd counts give a pentomino
                // and even counts a hexomino.
                if (hasPentomino && hasHexomino)
                {
                    if (isMinoSlot)
                    {
                        return GetPentomino();
                    }
                    else
                    {
                        return GetHexomino();
                    }
                }
                else if (hasPentomino)
                {
                    return GetPentomino();
                }
            }

            // Reached when only hexominoes, or no group at all, are enabled.
            return GetHexomino();
        }

        /// <summary>
        /// 操作対象ミノを1F分の加速度で進める
        /// </summary>
        public void FallMino()
        {
            // Acceleration is added once per call and Y is rebuilt from the spawn Y plus the
            // total, with X unchanged: spawn 40 and step 2.5 give 50 after four calls. ControlMino
            // must not be null.
            ControlMinoY += Acceleration;
            float y = ControlMinoStartLocation.Y + ControlMinoY;
            ControlMino.Location = new PointF(ControlMino.Location.X, y);
        }

        /// <summary>
        /// Nextストックのコピーを取得する
        /// </summary>
        /// <returns></returns>
        public MinoData[] GetNextMinos()
        {
            // A new array holding the same MinoData objects, head first, so changing them changes
            // the queued pieces.
            var minos = new MinoData[Minos.Count];
            int count = 0;
            foreach (var mino in Minos)
            {
                minos[count] = mino;
                count++;
            }
            return minos;
        }

        /// <summary>
        /// Nextミノを描画する
        /// </summary>
        public void DrawNext()
        {
            int count = 0;
            // Up to NextShowingCount pieces are taken from the head and stored back to front, so
            // the nearest piece lands in the last slot; a count of 0 gives an empty array and the
            // loop stops at once.
            var nextMinos = new MinoData[NextShowingCount];
            foreach (var mino in Minos)
            {
                if (count == NextShowingCount) break;
                count++;
                nextMinos[nextMinos.Length - count] = mino;
            }
            count = 0;
            // Slots are drawn from index 0, so the first NextTransparentShowingCount slots, the
            // farthest pieces, get half alpha; empty slots count too, so with 3 queued, 5 shown
            // and 2 transparent, the two null slots use up the count and no piece fades.
            foreach (var mino in nextMinos)
            {
                if (mino != null && count < NextTransparentShowingCount)
                {
                    int alpha = mino.Alpha;
                    // Integer halving, undone right after drawing so the stored alpha is
                    // unchanged.
                    mino.Alpha = alpha / 2;
                    mino.Draw();
                    mino.Alpha = alpha;
                }
                else
                {
                    mino?.Draw();
                }

                count++;
            }
        }
    }
}
