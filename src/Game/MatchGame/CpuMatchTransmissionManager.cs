/*
 * Drives a computer-controlled opponent in a two-board match, or, in assist mode, computes a
 * suggested placement for one board's own piece. Each time the controlled board gets a new piece
 * object, SetDropLocation scores candidate rotations and columns and chooses a target, with
 * game-over avoidance. It stores the plan (rotations, lateral steps, drop start height and an
 * optional sideways shift) in instance fields. SetControlCode then reads and advances those fields
 * one action per frame, paced by CheckInterval, and RunOpponentCode turns each action into a
 * GameManager call. Update also passes each board's outgoing jamming score to the other board.
 */
using DxLibDLL;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using ControlCode = Kowaris_ex.PlayData.ReplayData.ControlCode;

namespace Kowaris_ex.Game.MatchGame
{
	/// <summary>
	/// Holds the difficulty settings, the current placement plan and the progress through it for
	/// one controlled board; the plan is rebuilt whenever the board's piece object changes.
	/// </summary>
	internal class CpuMatchTransmissionManager
	{
		/// <summary>
		/// The board the CPU plays on; only the match constructor assigns it, so it stays null in
		/// assist mode.
		/// </summary>
		public GameManager RightGame { get; private set; }

		/// <summary>
		/// The opposing human board in a match, or the assisted board in assist mode; in a match,
		/// jamming score flows between it and RightGame in Update.
		/// </summary>
		private readonly GameManager LeftGame;
        /// <summary>
        /// Added to topHeight + 1 to form tspinPowerfulLine in SetDropLocation; a larger margin
        /// moves that danger row lower, so the hole becomes urgent with a shorter stack. It runs
        /// from 6 at level 1 down to 0 at level 9 and above.
        /// </summary>
        private readonly int MarginUntilDetonation;
        /// <summary>
        /// When true, a piece cell placed exactly on the metal hole adds 10 to the candidate
        /// weight; when false, it subtracts 10.
        /// </summary>
        private readonly bool EnabledDirectMetalHole;
        /// <summary>
        /// Combined with the board's BlockRectDrawingEnabled into sameColorCheck. Blocks of the
        /// piece's own colour next to or under a cell then subtract weight instead of adding it.
        /// </summary>
        private readonly bool EnabledSameColorCheck;
        /// <summary>
        /// Enables the penalty for outer columns, the bonus for second columns and the
        /// half-point-per-row depth bonus for other cells.
        /// </summary>
        private readonly bool EnabledEdgeCheck;
        /// <summary>
        /// Spread of the random change to the target HP in damage drops; level 5 gives 1000 and
        /// level 10 gives 0.
        /// </summary>
        private readonly int DamageErrorValue;
        /// <summary>
        /// These two choose the hard-drop codes that SetControlCode emits; the quick variant is
        /// checked first, and with neither enabled the CPU only soft-drops.
        /// </summary>
        private readonly bool EnabledQuickHardDrop;
        private readonly bool EnabledHardDrop;
        /// <summary>
        /// When true, a placement whose deepest cell is at metalHeight - 1 or lower gets no damage
        /// drop.
        /// </summary>
        private readonly bool EnabledZeroDrop;
        /// <summary>
        /// Allows the sideways shift after landing; when it is off, a game-over target triggers a
        /// retry before any drop is planned.
        /// </summary>
        private readonly bool EnabledShiftDrop;
        /// <summary>
        /// HP percentage threshold. Neighbouring same-colour blocks at or above it count as
        /// detachable, and it anchors the necessaryHp and target HP formulas; 50 in match mode 1,
        /// otherwise 40.
        /// </summary>
        private readonly int DetachHPPercent;
        /// <summary>
        /// Calls needed between paced actions, (10 - level) * 4: 36 at level 1 and 0 at level 10.
        /// At 0 or below, CheckInterval fires on every call.
        /// </summary>
        private readonly int IntervalFrame;
        /// <summary>
        /// Call counter for CheckInterval; it is reset when a new target is planned and whenever
        /// the interval fires.
        /// </summary>
        private int IntervalFrameCount = 0;

        /// <summary>
        /// True only for the single-board constructor; it makes SetDropLocation also fill the two
        /// assist location arrays.
        /// </summary>
        private readonly bool IsCpuAssistMode;
        /// <summary>
        /// Piece that the current plan was made for, compared by reference with the board's piece
        /// to detect a new one. SetDropLocation rotates this same object while scoring.
        /// </summary>
        private MinoData ControlMino;

        /// <summary>
        /// Progress and goal counters for the planned moves. SetControlCode issues all rotations
        /// first, then the lateral steps, counting each up to its Needs value.
        /// </summary>
        private int LateralMovement;
        private int NeedsLateralMovement;
        private bool IsRightMove;
        private int RotationCount;
        private int NeedsRotationCount;
        private bool IsRightRotation;
        /// <summary>
        /// Stays true until one more interval passes after the last lateral step, so the drop phase
        /// starts after a pause.
        /// </summary>
        private bool IsDropInterval;
        /// <summary>
        /// Whether the piece should hover and then fall from DropStartLocationY, instead of
        /// dropping straight to its landing row; every plan sets it.
        /// </summary>
        private bool IsDamageDrop = true;
        /// <summary>
        /// Pixel Y at which the fast drop starts in a damage drop. When planning starts it is the
        /// piece's current Y, so the drop begins at once unless the damage calculation raises it.
        /// </summary>
        private float DropStartLocationY;
        /// <summary>
        /// Pixel Y of the target row from game.IndexToLocationY; without a damage drop, soft drops
        /// stop once the piece is less than 40 pixels above it.
        /// </summary>
        private float LandingLocationY;
        /// <summary>
        /// NeedsShiftDrop is set when a shift destination was found; IsShiftDrop turns true once
        /// the piece reaches its ghost position, and only then do the shift steps run.
        /// </summary>
        private bool NeedsShiftDrop;
        private bool IsShiftDrop;
        /// <summary>
        /// Direction and step count of the shift after landing, counted the same way as the lateral
        /// movement.
        /// </summary>
        private bool IsShiftRightMove;
        private int ShiftLateralMovement;
        private int NeedsShiftLateralMovement;

		/// <summary>
		/// Builds the CPU opponent for a match: CpuLevel chooses every difficulty setting, and the
		/// training settings are changed and applied to the CPU board. Levels outside 1 to 9 all
		/// take the default branch of the switch, like level 10.
		/// </summary>
		public CpuMatchTransmissionManager(GameManager leftGame, GameManager rightGame,
			CpuMatchRuleSettings matchRule, TrainingSettings training)
		{
			LeftGame = leftGame;
			RightGame = rightGame;

			int cpuLevel = matchRule.CpuLevel.ValueInt;
            int fallingSpeed = 1;

            #region Setting
            // Maps level to margin and falling speed. For example, level 7 gives a margin of 1 and
            // falling speed 2, while levels 1 to 6 keep falling speed 1.
            switch (cpuLevel)
            {
                case 1:
                    MarginUntilDetonation = 6;
                    break;
                case 2:
                    MarginUntilDetonation = 5;
                    break;
                case 3:
                    MarginUntilDetonation = 4;
                    break;
                case 4:
                    MarginUntilDetonation = 3;
                    break;
                case 5:
                    MarginUntilDetonation = 2;
                    break;
                case 6:
                    MarginUntilDetonation = 2;
                    break;
                case 7:
                    MarginUntilDetonation = 1;
                    fallingSpeed = 2;
                    break;
                case 8:
                    MarginUntilDetonation = 1;
                    fallingSpeed = 3;
                    break;
                case 9:
                    MarginUntilDetonation = 0;
                    fallingSpeed = 5;
                    break;
                default:
                    MarginUntilDetonation = 0;
                    fallingSpeed = 10;
                    break;
            }

            // Level thresholds: direct metal-hole placement only at levels 1 and 2, edge scoring
            // from 3, hard drop from 4, shift drop from 5, zero drop from 6, same-colour check
            // from 7 and quick hard drop from 8.
            EnabledDirectMetalHole = cpuLevel < 3;
            EnabledSameColorCheck = 6 < cpuLevel;
            EnabledEdgeCheck = 2 < cpuLevel;
            DamageErrorValue = (10 - cpuLevel) * 200;
            EnabledQuickHardDrop = 7 < cpuLevel;
            EnabledHardDrop = 3 < cpuLevel;
            EnabledShiftDrop = 4 < cpuLevel;
            EnabledZeroDrop = 5 < cpuLevel;
            DetachHPPercent = (matchRule.Mode.ValueInt == 1) ? 50 : 40;
            // Overwrites the falling speed in the caller's training object before it is applied to
            // the CPU board, so the CPU board falls at the speed chosen above.
            training.FallingSpeed.ValueInt = fallingSpeed;
            #endregion

            rightGame.SetTrainingSetting(training);

            IntervalFrame = (10 - cpuLevel) * 4;
        }

        /// <summary>
        /// Builds an assistant for one board. The settings match level 10 outside match mode 1,
        /// except that both hard-drop flags stay false; those flags are read only by
        /// SetControlCode. RightGame is not assigned, and UpdateCpuAssist reads only LeftGame.
        /// </summary>
        public CpuMatchTransmissionManager(GameManager game)
        {
            IsCpuAssistMode = true;
            LeftGame = game;

            #region Setting
            MarginUntilDetonation = 0;
            EnabledDirectMetalHole = false;
            EnabledSameColorCheck = true;
            EnabledEdgeCheck = true;
            EnabledShiftDrop = true;
            EnabledZeroDrop = true;
            DamageErrorValue = 0;
            DetachHPPercent = 40;
            #endregion
        }

        /// <summary>
        /// Pixel positions of the suggested piece cells where the drop should start, or at the
        /// landing row when no damage drop is planned; null until a plan exists.
        /// </summary>
        public Point[] CpuAssistLocations { get; private set; }
        /// <summary>
        /// Pixel positions of the suggested piece cells at the landing row.
        /// </summary>
        public Point[] CpuAssistLandingLocations { get; private set; }

        /// <summary>
        /// Forgets the plan, so the next update plans again even for the same piece object.
        /// </summary>
        public void Init()
        {
            ControlMino = null;
            CpuAssistLocations = null;
            CpuAssistLandingLocations = null;
        }

        /// <summary>
        /// Assist-mode step: clears the suggestion while the board has no piece, and plans again
        /// only when a controllable board holds a piece object different from the cached one.
        /// </summary>
        public void UpdateCpuAssist()
        {
            if (LeftGame.ControlMino == null)
            {
                Init();
                return;
            }

            if (LeftGame.IsControlable && ControlMino != LeftGame.ControlMino)
            {
                ControlMino = LeftGame.ControlMino;
                SetDropLocation(LeftGame);
            }
        }

        /// <summary>
        /// Per-frame match step: plans again on a new piece, issues at most one control action
        /// while the CPU board is controllable, then updates the CPU board and exchanges jamming
        /// score. Only RightGame.UpdateData is called here.
        /// </summary>
        public void Update()
        {
            if (RightGame.IsControlable)
            {
                if (ControlMino != RightGame.ControlMino)
                {
                    ControlMino = RightGame.ControlMino;
                    SetDropLocation(RightGame);
                }
                SetControlCode(RightGame);
            }

            RightGame.UpdateData();

            // On the CPU board's jamming-add frame, its outgoing score is added to the player's
            // queue. This is skipped when that frame is also a falling-jamming frame, when the
            // receiver is game over, or when the score is 0. The next block does the same in the
            // other direction.
            if (!RightGame.IsFallingJammingFrame && RightGame.IsJammingAddFrame && !LeftGame.IsGameover && RightGame.SendingJammingScore != 0)
            {
                LeftGame.JammingMng.JammingScore += RightGame.SendingJammingScore;
            }
            if (!LeftGame.IsFallingJammingFrame && LeftGame.IsJammingAddFrame && !RightGame.IsGameover && LeftGame.SendingJammingScore != 0)
            {
                RightGame.JammingMng.JammingScore += LeftGame.SendingJammingScore;
            }
        }

        /// <summary>
        /// Planner. Builds a profile of column surfaces, finds the metal hole and the blocks around
        /// it, and decides how to weight the hole and its two neighbours. It then scores
        /// ControlMino in each tried rotation and column, and turns the chosen candidate into the
        /// move fields that SetControlCode reads. Rows grow downward, so a smaller y is higher on
        /// the board.
        /// </summary>
        private void SetDropLocation(GameManager game)
        {
            var blocks = game.GetBlocks();

            var width = blocks[0].Length;
            var bottomHeightArray = new int[width];

            // topHeight is the highest row considered, and metalHeight is the row searched for the
            // metal hole. For example, 30 rows, GameoverLine 2 and MetalLineHight 5 give rows 8 to
            // 25.
            var topHeight = blocks.Length - 20 - game.GameoverLine;
            var metalHeight = (blocks.Length - game.MetalLineHight);
            var bottomHeight = metalHeight;
            // For each column, bottomHeightArray holds the row just above its highest block
            // between topHeight and metalHeight, or metalHeight when that range is empty.
            // bottomHeight ends as the smallest of these, the surface of the tallest column.
            for (int x = 0; x < width; x++)
            {
                bottomHeightArray[x] = metalHeight;
                for (int y = topHeight; y < metalHeight + 1; y++)
                {
                    if (!blocks[y][x].IsNone)
                    {
                        bottomHeightArray[x] = y - 1;
                        if (bottomHeightArray[x] >= bottomHeight)
                        {
                            break;
                        }
                        bottomHeight = bottomHeightArray[x];
                        break;
                    }
                }
            }

            // freeHeight is the integer mean surface row of the columns that are not on the edge;
            // inner surfaces 10, 12, 12 and 14 give 12.
            int height = 0;
            for (int i = 1; i < bottomHeightArray.Length - 1; i++)
            {
                height += bottomHeightArray[i];
            }
            var freeHeight = height / (bottomHeightArray.Length - 2);

            // Non-metal cells in the metal row and in the two rows below it. A row gives (-1, -1)
            // when it is entirely metal or lies past the last row.
            var metalHole = GetMetalHolePos(blocks, metalHeight);
            var underMetalHole = GetMetalHolePos(blocks, metalHeight + 1);
            var doubleUnderMetalHole = GetMetalHolePos(blocks, metalHeight + 2);

            var emptyLocation = new Point(-1, -1);
            var doBottom = emptyLocation;
            var dxBottom = emptyLocation;
            var dyBottom = emptyLocation;
            var hole = emptyLocation;

            BlockData holeBlock = null;
            BlockData detachDxBlock = null;
            BlockData detachDyBlock = null;

            int holeOffset = 0;
            int dxOffset = 0;
            int dyOffset = 0;
            int[] addBottomHeightOffsets = null;

            bool isHasHole = false;
            int holeDropLines = 1;

            bool enabledDetachDx = false;
            // Scans the hole column upward from the metal row. The first occupied cell becomes
            // hole and holeBlock, and holeDropLines counts it plus the cells above it that share
            // its colour. The first empty cell above it ends the scan as doBottom. With X of -1
            // the loop does not run, and isHasHole stays false.
            for (int y = metalHole.Y; -1 < y; y--)
            {
                if (isHasHole)
                {
                    if (blocks[y][metalHole.X].IsNone)
                    {
                        doBottom = new Point(metalHole.X, y);
                        break;
                    }
                    else if (blocks[y][metalHole.X].BlockColor == holeBlock.BlockColor)
                    {
                        holeDropLines++;
                    }
                }
                else if (!blocks[y][metalHole.X].IsNone)
                {
                    hole = new Point(metalHole.X, y);
                    holeBlock = blocks[y][metalHole.X];
                    isHasHole = true;
                }
            }

            // Left neighbour: searches the holeDropLines rows from hole.Y upward for a block of
            // holeBlock's colour whose HP percentage is at least DetachHPPercent. It then sets
            // dxBottom to the first empty cell above that block. For example, hole.Y 20 and
            // holeDropLines 2 check rows 20 and 19.
            bool isDetachDx = false;
            if (isHasHole && 0 < metalHole.X)
            {
                var searchY = hole.Y;
                for (int i = 0; i < holeDropLines; i++)
                {
                    var block = blocks[searchY][metalHole.X - 1];
                    if (!block.IsNone && block.BlockColor == holeBlock.BlockColor && DetachHPPercent <= block.BlockHPPercentage)
                    {
                        detachDxBlock = blocks[searchY][metalHole.X - 1];
                        isDetachDx = true;
                        break;
                    }
                    searchY--;
                }

                if (isDetachDx)
                {
                    for (int y = searchY - 1; -1 < y; y--)
                    {
                        if (blocks[y][metalHole.X - 1].IsNone)
                        {
                            dxBottom = new Point(metalHole.X - 1, y);
                            break;
                        }
                    }
                }
            }

            // The same search on the right neighbour produces detachDyBlock and dyBottom.
            bool isDetachDy = false;
            if (isHasHole && metalHole.X < width - 1)
            {
                var searchY = hole.Y;
                for (int i = 0; i < holeDropLines; i++)
                {
                    var block = blocks[searchY][metalHole.X + 1];
                    if (!block.IsNone && block.BlockColor == holeBlock.BlockColor && DetachHPPercent <= block.BlockHPPercentage)
                    {
                        detachDyBlock = blocks[searchY][metalHole.X + 1];
                        isDetachDy = true;
                        break;
                    }
                    searchY--;
                }

                if (isDetachDy)
                {
                    for (int y = searchY - 1; -1 < y; y--)
                    {
                        if (blocks[y][metalHole.X + 1].IsNone)
                        {
                            dyBottom = new Point(metalHole.X + 1, y);
                            break;
                        }
                    }
                }
            }

            // Danger row: surfaces above it (smaller row numbers) make the hole urgent. For
            // example, topHeight 8 and margin 2 give row 11, and each enabled pentomino or
            // hexomino setting moves it one row lower.
            int tspinPowerfulLine = topHeight + 1 + MarginUntilDetonation;
            if (game.EnabledPentomino)
            {
                tspinPowerfulLine++;
            }
            if (game.EnabledHexomino)
            {
                tspinPowerfulLine++;
            }

            bool isMetalHoleDetachPriority = false;
            var isMetalHoleNecessary = false;
            if (isHasHole)
            {
                // A bottom flag is true when the first empty cell above the hole block, or above
                // the detachable neighbour block, is also that column's surface, so no block lies
                // above it in that column.
                bool isHoleBottom = doBottom.Y == bottomHeightArray[doBottom.X];
                bool isDxBottom = dxBottom != emptyLocation && dxBottom.Y == bottomHeightArray[dxBottom.X];
                bool isDyBottom = dyBottom != emptyLocation && dyBottom.Y == bottomHeightArray[dyBottom.X];

                // hasBomb turns true when any of the next three pieces has a first block that is
                // not a bomb and has at least nine blocks.
                var nextMinos = game.MinoMng.GetNextMinos();
                bool hasBomb = false;
                for (int j = 0; j < 3 && j < nextMinos.Length; j++)
                {
                    if (!nextMinos[j].Blocks[0].IsBomb && 9 <= nextMinos[j].Blocks.Length)
                    {
                        hasBomb = true;
                        break;
                    }
                }

                // Case where the hole column has blocks above its first gap, and either neither
                // neighbour is clear or one is clear while the other was found but has blocks
                // above it. All three targets move to the column surfaces, with +10 on the hole
                // and -10 on its neighbours. isMetalHoleDetachPriority then turns off the depth
                // bonus, the edge scoring and the damage-drop calculation.
                if (!isHoleBottom
                    && (!isDxBottom && !isDyBottom
                    || isDxBottom && !isDyBottom && dyBottom != emptyLocation
                    || !isDxBottom && dxBottom != emptyLocation && isDyBottom))
                {
                    doBottom.Y = bottomHeightArray[doBottom.X];
                    dxBottom = new Point(doBottom.X - 1, bottomHeightArray[doBottom.X - 1]);
                    dyBottom = new Point(doBottom.X + 1, bottomHeightArray[doBottom.X + 1]);
                    dxOffset = -10;
                    dyOffset = -10;
                    holeOffset = 10;
                    enabledDetachDx = true;
                    isMetalHoleDetachPriority = true;
                }
                else if (hasBomb
                    || 100 <= game.JammingMng.JammingScore && game.JammingMng.GraceCount < 3
                    || freeHeight < tspinPowerfulLine + 1 || bottomHeight < tspinPowerfulLine - 1
                    || bottomHeightArray[metalHole.X] < tspinPowerfulLine || bottomHeightArray[metalHole.X - 1] < tspinPowerfulLine
                    || bottomHeightArray[metalHole.X + 1] < tspinPowerfulLine)
                {
                    // Urgent case: an upcoming piece passed the hasBomb test, at least 100 jamming
                    // score waits with GraceCount under 3, or the mean, tallest or hole-area
                    // surfaces have reached the danger row. The branches below choose which of
                    // hole, left or right neighbour gets the +10 target.
                    isMetalHoleNecessary = true;

                    int holeBlockHP = holeBlock.BlockHP;
                    int detachDxBlockHP = (detachDxBlock != null) ? detachDxBlock.BlockHP : int.MaxValue;
                    int detachDyBlockHP = (detachDyBlock != null) ? detachDyBlock.BlockHP : int.MaxValue;
                    // detachHigh is true when the mean surface lies within two rows of topHeight;
                    // only then do the branches below turn on the bonus for narrow pieces in the
                    // hole area.
                    bool detachHigh = freeHeight < topHeight + 2;

                    if (isHoleBottom)
                    {
                        // The required HP percentage grows by three points for each row the gap
                        // lies below topHeight: DetachHPPercent 40 and a gap 10 rows down need 80.
                        // A hole block below that, or weaker than both detachable neighbours,
                        // keeps the target on the hole. Otherwise the left side is targeted if the
                        // right is not clear, the right side if the left is not clear, and the
                        // hole if both are clear.
                        var necessaryHp = DetachHPPercent + 10 + (doBottom.Y - topHeight) * 3;
                        if (holeBlock.BlockHPPercentage < necessaryHp)
                        {
                            holeOffset = 10;
                        }
                        else if (holeBlockHP < detachDxBlockHP && holeBlockHP < detachDyBlockHP)
                        {
                            holeOffset = 10;
                            enabledDetachDx = detachHigh;
                        }
                        else if (!isDyBottom)
                        {
                            dxOffset = 10;
                            enabledDetachDx = detachHigh;
                        }
                        else if (!isDxBottom)
                        {
                            dyOffset = 10;
                            enabledDetachDx = detachHigh;
                        }
                        else
                        {
                            holeOffset = 10;
                            enabledDetachDx = detachHigh;
                        }
                    }
                    else if (isDxBottom && !isDyBottom)
                    {
                        // Only the left neighbour is clear: it becomes the target, and the narrow
                        // bonus is allowed when its block's HP percentage exceeds the same
                        // row-based requirement.
                        dxOffset = 10;
                        if (DetachHPPercent + 10 + (dxBottom.Y - topHeight) * 3 < detachDxBlock.BlockHPPercentage)
                        {
                            enabledDetachDx = detachHigh;
                        }
                    }
                    else if (isDyBottom && !isDxBottom)
                    {
                        dyOffset = 10;
                        if (DetachHPPercent + 10 + (dyBottom.Y - topHeight) * 3 < detachDyBlock.BlockHPPercentage)
                        {
                            enabledDetachDx = detachHigh;
                        }
                    }
                    else
                    {
                        // Both neighbours or neither are clear, while blocks lie above the hole's
                        // gap: the hole column is the target.
                        holeOffset = 10;
                        enabledDetachDx = detachHigh;
                    }
                }
            }
            else
            {
                // The hole column is empty down to the metal row, so each row gets a bonus that
                // rises by 2 per row downward: -10 at topHeight, 0 five rows down and +10 ten rows
                // down. A candidate's deepest cell in that column picks its entry.
                addBottomHeightOffsets = new int[metalHeight - topHeight];
                for (int i = 0; i < addBottomHeightOffsets.Length; i++)
                {
                    addBottomHeightOffsets[i] = -10 + i * 2;
                }
            }

            var FewCountRowAreas = new int[3];
            // When the tallest surface is within three rows of topHeight, the empty cells in each
            // of those three rows are counted, so that candidates which fill such a row exactly
            // can be rewarded.
            bool findFewCountRows = bottomHeight < topHeight + 3;
            if (findFewCountRows)
            {
                for (int y = topHeight; y < topHeight + 3; y++)
                {
                    var nullBlockCount = 0;
                    for (int x = 0; x < width; x++)
                    {
                        if (blocks[y][x].IsNone)
                        {
                            nullBlockCount++;
                        }
                    }
                    FewCountRowAreas[y - topHeight] = nullBlockCount;
                }
            }

            var dropCandidates = new List<PositionCandidate>();

            var controlMinoColor = ControlMino.Color;
            // Symmetric pieces try fewer rotations: rotationally symmetric types only the current
            // one, and point-symmetric types the current one and one right turn.
            var isPointSymmetry = MinoShape.IsPointSymmetry(ControlMino.Type);
            var isRotationalSymmetry = MinoShape.IsRotationalSymmetry(ControlMino.Type);

            bool sameColorCheck = EnabledSameColorCheck && game.BlockRectDrawingEnabled;

            // Each pass scores ControlMino in its current orientation and ends with RotateRight,
            // so r is the number of right turns applied before that pass.
            for (int r = 0; r < 4; r++)
            {
                if (!(isRotationalSymmetry && 0 < r) && !(isPointSymmetry && 1 < r))
                {
                    // For each column, the climb starts at the column surface; the first row where
                    // all cells fit is that column's only candidate. A cell leaving the sides or
                    // the top ends the column, since climbing higher cannot bring it back in
                    // range.
                    for (int x = 0; x < bottomHeightArray.Length; x++)
                    {
                        for (int y = bottomHeightArray[x]; -1 < y; y--)
                        {
                            var poolLocation = new Point(x, y);
                            var isInRange = true;
                            var isSetable = true;

                            bool isGameover = false;
                            bool isPoolTop = false;
                            bool isRightOrLeftEdge = false;
                            bool isRightOrLeftSecondEdge = false;
                            bool isLowerGameoverLine = true;
                            bool isLowerStackingArea = true;
                            bool isHoleContact = false;
                            bool isDxContact = false;
                            bool isDyContact = false;
                            bool isLowerHoleDock = false;
                            bool isDxHoleDock = false;
                            bool isDyHoleDock = false;
                            int contactBlockCount = 0;

                            // Trackers for each candidate: maxY is the deepest cell in the
                            // metal-hole column, freeDamageIndex the column used for the damage
                            // estimate, maxBottomHeight the deepest cell overall, colDan the
                            // deepest cell in each column and nextColDan the cells that land in
                            // each of the top three rows.
                            int maxY = -1;
                            int freeDamageIndex = -1;
                            int maxBottomHeight = -1;
                            List<int> contactBlocks = new List<int>();

                            var colDan = new Dictionary<int, int>();
                            var nextColDan = Enumerable.Repeat(0, FewCountRowAreas.Length).ToArray();

                            foreach (var point in ControlMino.PoolPlacement)
                            {
                                var minoPoolLocation = new Point(poolLocation.X + point.X, poolLocation.Y + point.Y);

                                // Each cell must be inside the side walls and top, on an empty
                                // cell and not below its column's surface, so a piece is never
                                // placed under an overhang.
                                if (minoPoolLocation.X < 0 || width <= minoPoolLocation.X || minoPoolLocation.Y < 0)
                                {
                                    isInRange = false;
                                    break;
                                }
                                else if (!blocks[minoPoolLocation.Y][minoPoolLocation.X].IsNone
                                    || blocks.Length <= minoPoolLocation.Y || bottomHeightArray[minoPoolLocation.X] < minoPoolLocation.Y)
                                {
                                    isSetable = false;
                                    break;
                                }

                                // Edge scoring flags cells in the two outer columns and in their
                                // inner neighbours. Every other cell adds half a point per row
                                // below topHeight: a cell 9 rows down adds 4.
                                if (EnabledEdgeCheck)
                                {
                                    if (minoPoolLocation.X == 0 || minoPoolLocation.X == width - 1)
                                    {
                                        isRightOrLeftEdge = true;
                                    }
                                    else
                                    {
                                        if (minoPoolLocation.X == 1 || minoPoolLocation.X == width - 2)
                                        {
                                            isRightOrLeftSecondEdge = true;
                                        }
                                        if (topHeight < minoPoolLocation.Y)
                                        {
                                            contactBlockCount += (minoPoolLocation.Y - topHeight) / 2;
                                        }
                                    }
                                }

                                // Deeper column surfaces add weight: bottomHeightArray minus
                                // (metalHeight - topHeight), integer-divided by 4. This is skipped
                                // when the hole has priority.
                                if (!isMetalHoleDetachPriority)
                                {
                                    contactBlockCount += (bottomHeightArray[minoPoolLocation.X] - (metalHeight - topHeight)) / 4;
                                }

                                if (minoPoolLocation == metalHole)
                                {
                                    if (EnabledDirectMetalHole)
                                    {
                                        contactBlockCount += 10;
                                    }
                                    else
                                    {
                                        contactBlockCount -= 10;
                                    }
                                }

                                // Only the first of doBottom, dxBottom and dyBottom that matches
                                // gives its offset, so one cell never collects two.
                                if (doBottom == minoPoolLocation)
                                {
                                    contactBlockCount += holeOffset;
                                }
                                else if (dxBottom == minoPoolLocation)
                                {
                                    contactBlockCount += dxOffset;
                                }
                                else if (dyBottom == minoPoolLocation)
                                {
                                    contactBlockCount += dyOffset;
                                }

                                // isGameover marks any cell above topHeight and isPoolTop any cell
                                // on it. The two lower flags clear when any cell has an occupied
                                // or off-board neighbour on the right or left; they only add
                                // penalties to game-over placements.
                                if (minoPoolLocation.Y < topHeight)
                                {
                                    isGameover = true;
                                }
                                if (minoPoolLocation.Y == topHeight)
                                {
                                    isPoolTop = true;
                                }
                                if (width - 2 < minoPoolLocation.X || !blocks[minoPoolLocation.Y][minoPoolLocation.X + 1].IsNone)
                                {
                                    isLowerGameoverLine = false;
                                }
                                if (minoPoolLocation.X < 1 || !blocks[minoPoolLocation.Y][minoPoolLocation.X - 1].IsNone)
                                {
                                    isLowerStackingArea = false;
                                }
                                // Resting on a block: with sameColorCheck, a block of the piece's
                                // own colour subtracts 3, or nothing when the hole is urgent, and
                                // any other block adds 2. The column is logged in contactBlocks,
                                // whose count later scales the damage-drop offset.
                                if (minoPoolLocation.Y < blocks.Length - 1
                                    && !blocks[minoPoolLocation.Y + 1][minoPoolLocation.X].IsNone)
                                {
                                    if (sameColorCheck && controlMinoColor == blocks[minoPoolLocation.Y + 1][minoPoolLocation.X].BlockColor)
                                    {
                                        if (!isMetalHoleNecessary)
                                        {
                                            contactBlockCount -= 3;
                                        }
                                    }
                                    else
                                    {
                                        contactBlockCount += 2;
                                    }
                                    contactBlocks.Add(minoPoolLocation.X);
                                }

                                // colDan keeps the largest row, the deepest cell of the piece, for
                                // each column.
                                if (!colDan.TryGetValue(minoPoolLocation.X, out int setSearchY) || setSearchY < minoPoolLocation.Y)
                                {
                                    colDan[minoPoolLocation.X] = minoPoolLocation.Y;
                                }

                                // Side neighbours follow the same rule at +1 per block of another
                                // colour. With sameColorCheck, each same-coloured block diagonally
                                // above or below on that side subtracts 1 more.
                                if (0 < minoPoolLocation.X && !blocks[minoPoolLocation.Y][minoPoolLocation.X - 1].IsNone)
                                {
                                    if (sameColorCheck && controlMinoColor == blocks[minoPoolLocation.Y][minoPoolLocation.X - 1].BlockColor)
                                    {
                                        if (!isMetalHoleNecessary)
                                        {
                                            contactBlockCount -= 3;
                                        }
                                    }
                                    else
                                    {
                                        contactBlockCount++;
                                    }

                                    if (sameColorCheck)
                                    {
                                        if (0 < minoPoolLocation.Y && !blocks[minoPoolLocation.Y - 1][minoPoolLocation.X - 1].IsNone
                                            && controlMinoColor == blocks[minoPoolLocation.Y - 1][minoPoolLocation.X - 1].BlockColor)
                                        {
                                            contactBlockCount--;
                                        }
                                        if (minoPoolLocation.Y < blocks.Length - 1 && !blocks[minoPoolLocation.Y + 1][minoPoolLocation.X - 1].IsNone
                                            && controlMinoColor == blocks[minoPoolLocation.Y + 1][minoPoolLocation.X - 1].BlockColor)
                                        {
                                            contactBlockCount--;
                                        }
                                    }
                                }
                                if (minoPoolLocation.X < width - 1 && !blocks[minoPoolLocation.Y][minoPoolLocation.X + 1].IsNone)
                                {
                                    if (sameColorCheck && controlMinoColor == blocks[minoPoolLocation.Y][minoPoolLocation.X + 1].BlockColor)
                                    {
                                        if (!isMetalHoleNecessary)
                                        {
                                            contactBlockCount -= 3;
                                        }
                                    }
                                    else
                                    {
                                        contactBlockCount++;
                                    }

                                    if (sameColorCheck)
                                    {
                                        if (0 < minoPoolLocation.Y && !blocks[minoPoolLocation.Y - 1][minoPoolLocation.X + 1].IsNone
                                            && controlMinoColor == blocks[minoPoolLocation.Y - 1][minoPoolLocation.X + 1].BlockColor)
                                        {
                                            contactBlockCount--;
                                        }
                                        if (minoPoolLocation.Y < (blocks.Length - 1) && !blocks[minoPoolLocation.Y + 1][minoPoolLocation.X + 1].IsNone
                                            && controlMinoColor == blocks[minoPoolLocation.Y + 1][minoPoolLocation.X + 1].BlockColor)
                                        {
                                            contactBlockCount--;
                                        }
                                    }
                                }

                                // For the hole column and each neighbour column that has blocks, a
                                // cell sitting on that column's surface sets a dock flag, and a
                                // cell sitting higher sets a contact flag. Contact without a dock
                                // later costs 15 on the hole column and 8 on each neighbour.
                                if (bottomHeightArray[metalHole.X] != metalHeight && metalHole.X == minoPoolLocation.X)
                                {
                                    if (bottomHeightArray[metalHole.X] == minoPoolLocation.Y)
                                    {
                                        isLowerHoleDock = true;
                                    }
                                    else
                                    {
                                        isHoleContact = true;
                                    }
                                }
                                if (bottomHeightArray[metalHole.X - 1] != metalHeight && metalHole.X - 1 == minoPoolLocation.X)
                                {
                                    if (bottomHeightArray[metalHole.X - 1] == minoPoolLocation.Y)
                                    {
                                        isDxHoleDock = true;
                                    }
                                    else
                                    {
                                        isDxContact = true;
                                    }
                                }
                                if (bottomHeightArray[metalHole.X + 1] != metalHeight && metalHole.X + 1 == minoPoolLocation.X)
                                {
                                    if (bottomHeightArray[metalHole.X + 1] == minoPoolLocation.Y)
                                    {
                                        isDyHoleDock = true;
                                    }
                                    else
                                    {
                                        isDyContact = true;
                                    }
                                }

                                // Picks the damage column from cells that rest on a block. When a
                                // hole exists, the hole column or a neighbour takes it, and once
                                // the hole column is chosen nothing replaces it. Outside that
                                // band, a cell in the column of the gap one row below the metal
                                // row, or of the gap two rows below, can claim it.
                                if (!blocks[minoPoolLocation.Y + 1][minoPoolLocation.X].IsNone && freeDamageIndex != metalHole.X)
                                {
                                    if (isHasHole && metalHole.X - 1 <= minoPoolLocation.X && minoPoolLocation.X <= metalHole.X + 1)
                                    {
                                        freeDamageIndex = minoPoolLocation.X;
                                    }
                                    else if (freeDamageIndex < metalHole.X - 1 || metalHole.X + 1 < freeDamageIndex)
                                    {
                                        if (minoPoolLocation.X == underMetalHole.X)
                                        {
                                            freeDamageIndex = minoPoolLocation.X;
                                        }
                                        else if (freeDamageIndex != doubleUnderMetalHole.X && minoPoolLocation.X == doubleUnderMetalHole.X)
                                        {
                                            freeDamageIndex = minoPoolLocation.X;
                                        }
                                    }
                                }

                                if (minoPoolLocation.X == metalHole.X && !isHasHole && maxY < minoPoolLocation.Y)
                                {
                                    maxY = minoPoolLocation.Y;
                                }

                                if (maxBottomHeight < minoPoolLocation.Y)
                                {
                                    maxBottomHeight = minoPoolLocation.Y;
                                }

                                // Counts the piece's cells in each of the top three rows, indexed
                                // from topHeight.
                                if (findFewCountRows)
                                {
                                    var searchY = minoPoolLocation.Y - topHeight;
                                    if (0 <= searchY && searchY < nextColDan.Length)
                                    {
                                        nextColDan[searchY]++;
                                    }
                                }
                            }

                            // Out of range ends this column's climb, and an unplaceable row lets
                            // the climb continue upward. A placeable row is scored and recorded,
                            // and that also ends the climb.
                            if (!isInRange)
                            {
                                break;
                            }
                            else if (isSetable)
                            {
                                // Gaps under the piece: a column counts when its deepest piece
                                // cell has an empty cell below it and its surface is above
                                // metalHeight - 1. The gap columns one and two rows below the
                                // metal row cost 6 and 3 extra. The count is then cubed, so one
                                // gap costs 1, two cost 8 and three cost 27.
                                var holeUnderHeight = 0;
                                foreach (var dan in colDan)
                                {
                                    if (bottomHeightArray[dan.Key] < metalHeight - 1 && blocks[dan.Value + 1][dan.Key].IsNone)
                                    {
                                        holeUnderHeight++;
                                        if (underMetalHole.X == dan.Key)
                                        {
                                            contactBlockCount -= 6;
                                        }
                                        else if (doubleUnderMetalHole.X == dan.Key)
                                        {
                                            contactBlockCount -= 3;
                                        }
                                    }
                                }

                                contactBlockCount -= holeUnderHeight * holeUnderHeight * holeUnderHeight;

                                // Outer-column cells cost 6 and second-column cells gain 3, but
                                // only while the hole is neither urgent nor prioritised.
                                if (!isMetalHoleNecessary && !isMetalHoleDetachPriority)
                                {
                                    if (isRightOrLeftEdge)
                                    {
                                        contactBlockCount -= 6;
                                    }
                                    else if (isRightOrLeftSecondEdge)
                                    {
                                        contactBlockCount += 3;
                                    }
                                }

                                // With an empty hole column, the deepest cell there picks a bonus
                                // from addBottomHeightOffsets. Otherwise, touching the hole column
                                // above its surface costs 15. When the damage column is not the
                                // hole column, touching a neighbour above its surface costs 8 per
                                // side.
                                if (!isHasHole && -1 < maxY)
                                {
                                    var gomiOffsetIndex = maxY - topHeight;
                                    if (-1 < gomiOffsetIndex && gomiOffsetIndex < addBottomHeightOffsets.Length)
                                    {
                                        contactBlockCount += addBottomHeightOffsets[gomiOffsetIndex];
                                    }
                                }
                                else if (!isLowerHoleDock && isHoleContact)
                                {
                                    contactBlockCount -= 15;
                                }
                                else if (freeDamageIndex != metalHole.X)
                                {
                                    if (!isDxHoleDock && isDxContact)
                                    {
                                        contactBlockCount -= 8;
                                    }
                                    if (!isDyHoleDock && isDyContact)
                                    {
                                        contactBlockCount -= 8;
                                    }
                                }

                                // Narrow bonus when it is enabled and the damage column lies in
                                // the hole band: +20 for a piece spanning one column and +5 for
                                // two columns.
                                if (enabledDetachDx && metalHole.X - 1 <= freeDamageIndex && freeDamageIndex <= metalHole.X + 1)
                                {
                                    if (colDan.Count == 2)
                                    {
                                        contactBlockCount += 5;
                                    }
                                    else if (colDan.Count == 1)
                                    {
                                        contactBlockCount += 20;
                                    }
                                }

                                // A placement that crosses topHeight loses 5 for each of the two
                                // side flags that was cleared.
                                if (isGameover)
                                {
                                    if (!isLowerGameoverLine)
                                    {
                                        contactBlockCount -= 5;
                                    }
                                    if (!isLowerStackingArea)
                                    {
                                        contactBlockCount -= 5;
                                    }
                                }

                                // Adds 30 for each of the top three rows that the piece fills
                                // exactly; a row with no empty cells matches every candidate with
                                // no cells there, so its 30 goes to all of them alike.
                                if (findFewCountRows)
                                {
                                    for (int i = 0; i < FewCountRowAreas.Length; i++)
                                    {
                                        if (FewCountRowAreas[i] == nextColDan[i])
                                        {
                                            contactBlockCount += 30;
                                        }
                                    }
                                }

                                // Without a preferred damage column, one of the columns the piece
                                // rests on is drawn with DX.GetRand.
                                if (freeDamageIndex == -1)
                                {
                                    var contactIndex = DX.GetRand(contactBlocks.Count - 1);
                                    freeDamageIndex = contactBlocks[contactIndex];
                                }

                                var pc = new PositionCandidate()
                                {
                                    PoolLocation = poolLocation,
                                    Locations = ControlMino.PoolPlacement.ToArray(),
                                    BottomHeight = maxBottomHeight,
                                    RotationCount = r,
                                    Weight = contactBlockCount,
                                    IsGameover = isGameover,
                                    IsPoolTop = isPoolTop,
                                    DamageIndex = freeDamageIndex,
                                    ContactBlockCount = contactBlocks.Count,
                                };
                                // One candidate per column and rotation; the break ends this
                                // column's climb.
                                dropCandidates.Add(pc);
                                break;
                            }
                        }
                    }
                }
                ControlMino.RotateRight();
            }
            // Sorted by descending Weight, so the best candidates come first; List.Sort does not
            // keep the order of equal weights.
            dropCandidates.Sort(
                delegate (PositionCandidate x, PositionCandidate y)
                {
                    return y.Weight - x.Weight;
                });

            bool isAlwaysGameover = false;
            PositionCandidate alwaysGameoverCandidate = null;

            // Chooses the target, retrying at most once with game-over placements excluded.
            // Because the list is sorted, minCandidates collects the leading run of equal weight.
            // Once isAlwaysGameover is set, game-over candidates are skipped, so the run starts at
            // the best remaining candidate.
            while (true)
            {
                //ゲームオーバー回避
                var minCandidates = new List<PositionCandidate>();
                bool hasNotGameover = false;
                foreach (var candidate in dropCandidates)
                {
                    if (minCandidates.Count == 0 || minCandidates[0].Weight == candidate.Weight)
                    {
                        if (!isAlwaysGameover || !candidate.IsGameover)
                        {
                            minCandidates.Add(candidate);
                        }
                    }

                    if (!candidate.IsGameover)
                    {
                        hasNotGameover = true;
                    }
                }

                PositionCandidate target;
                // When only game-over placements remain, the second pass falls back to the target
                // remembered on the first.
                if (0 == minCandidates.Count)
                {
                    target = alwaysGameoverCandidate;
                }
                else
                {
                    var r = DX.GetRand(minCandidates.Count - 1);
                    target = minCandidates[r];
                }

                // Without shift drops, a non-bomb piece whose chosen spot crosses topHeight
                // triggers one retry that excludes game-over placements.
                if (ControlMino.Color != BlockColor.Bomb && !isAlwaysGameover && !EnabledShiftDrop && target.IsGameover)
                {
                    alwaysGameoverCandidate = target;
                    isAlwaysGameover = true;
                    continue;
                }

                //落下モード
                var startPoolLocation = GameManager.ControlMinoStartPoolLocation;

                // Rotations are planned as up to two right turns, and three right turns become one
                // left turn, so RotationCount 3 gives one left rotation. Lateral steps are counted
                // from GameManager.ControlMinoStartPoolLocation: start column 4 and target 7 give
                // three right steps.
                IntervalFrameCount = 0;
                IsRightRotation = target.RotationCount < 3;
                NeedsRotationCount = IsRightRotation ? target.RotationCount : 1;
                RotationCount = 0;
                IsRightMove = startPoolLocation.X < target.PoolLocation.X;
                NeedsLateralMovement = IsRightMove ?
                    target.PoolLocation.X - startPoolLocation.X : startPoolLocation.X - target.PoolLocation.X;
                LateralMovement = 0;
                IsDropInterval = true;
                // With zero drops enabled, a placement whose deepest cell is at metalHeight - 1 or
                // lower skips the damage drop.
                IsDamageDrop = !EnabledZeroDrop || target.BottomHeight < metalHeight - 1;
                DropStartLocationY = ControlMino.Location.Y;
                LandingLocationY = game.IndexToLocationY(target.PoolLocation.Y);

                // Damage-drop height: the damage column is scanned upward from metalHeight - 1 to
                // topHeight - 1. topBlock is the first block with an HP percentage above
                // DetachHPPercent, and underBlock is the block just below the first empty cell
                // above it. A block found above that empty cell cancels the calculation.
                if (IsDamageDrop && !isMetalHoleDetachPriority)
                {
                    BlockData topBlock = null;
                    BlockData underBlock = null;
                    bool isEnablePass = false;
                    for (int y = metalHeight - 1; topHeight - 2 < y; y--)
                    {
                        var damageBlock = blocks[y][target.DamageIndex];

                        if (topBlock == null)
                        {
                            if (!damageBlock.IsNone && DetachHPPercent < damageBlock.BlockHPPercentage)
                            {
                                topBlock = damageBlock;
                                isEnablePass = true;
                            }
                        }
                        else if (underBlock == null)
                        {
                            if (damageBlock.IsNone)
                            {
                                underBlock = blocks[y + 1][target.DamageIndex];
                            }
                        }
                        else if (!damageBlock.IsNone)
                        {
                            isEnablePass = false;
                        }
                    }

                    // Target HP for the damaged block. On the hole column it is DetachHPPercent -
                    // 35 percent of BlockMaxHP when urgent, and DetachHPPercent + 5 percent
                    // otherwise. Elsewhere it falls with placement height: DetachHPPercent 40, a
                    // 20-row span and a target 10 rows above metalHeight give 60 - 25 = 35
                    // percent.
                    if (isEnablePass && underBlock != null)
                    {
                        var trueBlockHP = 0;
                        if (metalHole.X == target.DamageIndex)
                        {
                            if (isMetalHoleNecessary)
                            {
                                trueBlockHP = BlockData.BlockMaxHP * (DetachHPPercent - 35) / 100;
                            }
                            else
                            {
                                trueBlockHP = BlockData.BlockMaxHP * (DetachHPPercent + 5) / 100;
                            }
                        }
                        else
                        {
                            var trueBlockHPPercentage = (DetachHPPercent + 20) - 50 * (metalHeight - target.PoolLocation.Y) / (metalHeight - topHeight);
                            trueBlockHP = BlockData.BlockMaxHP * trueBlockHPPercentage / 100;
                        }
                        // Shifts the target by DamageErrorValue / 2 minus
                        // DX.GetRand(DamageErrorValue), the only random part of the HP target.
                        trueBlockHP += DamageErrorValue / 2 - DX.GetRand(DamageErrorValue);

                        // The drop start is raised above underBlock by one block height plus
                        // (topBlock HP - target HP) * contact count / piece block count. For
                        // example, an HP gap of 600 with two contacts and four blocks raises it
                        // 300 more. If the hole is not urgent, a target that is not more than 100
                        // HP below the current HP cancels the damage drop.
                        if (isMetalHoleNecessary || trueBlockHP < topBlock.BlockHP - 100)
                        {
                            var contactOffset = (topBlock.BlockHP - trueBlockHP) * target.ContactBlockCount / ControlMino.Blocks.Length;
                            DropStartLocationY = underBlock.Location.Y - contactOffset - BlockData.BlockSize.Height;
                        }
                        else
                        {
                            IsDamageDrop = false;
                        }
                    }
                }

                //シフトモード
                NeedsShiftDrop = false;
                IsShiftDrop = false;
                // A shift is considered only for a damage drop with shift drops enabled, and only
                // when the target crosses or touches topHeight, or when the hole has priority and
                // the damage column is in the hole band.
                if (!EnabledShiftDrop || !IsDamageDrop || !target.IsGameover && !target.IsPoolTop
                    && (!isMetalHoleDetachPriority || metalHole.X - 1 > target.DamageIndex || target.DamageIndex > metalHole.X + 1))
                {
                    break;
                }

                // Finds the open span beside the target row. Each column must fit the piece at the
                // target row. Once the piece has also fitted one row lower somewhere, a later
                // column where it does not fit one row lower ends the span. right and left are the
                // first blocked columns, or width and -1 when none is found.
                int right = width;
                bool rightSpace = false;
                for (int x = target.PoolLocation.X + 1; x < width; x++)
                {
                    var location1 = new Point(x, target.PoolLocation.Y);
                    var location2 = new Point(x, target.PoolLocation.Y + 1);
                    var isOk = true;
                    bool isOk2 = true;
                    foreach (Point point in target.Locations)
                    {
                        var minoLocation1 = new Point(location1.X + point.X, location1.Y + point.Y);

                        if (width <= minoLocation1.X || !blocks[minoLocation1.Y][minoLocation1.X].IsNone)
                        {
                            isOk = false;
                            break;
                        }

                        var minoLocation2 = new Point(location2.X + point.X, location2.Y + point.Y);
                        if (!blocks[minoLocation2.Y][minoLocation2.X].IsNone)
                        {
                            if (rightSpace)
                            {
                                isOk = false;
                                break;
                            }
                            else
                            {
                                isOk2 = false;
                            }
                        }
                    }

                    if (!isOk)
                    {
                        right = x;
                        break;
                    }

                    if (!rightSpace)
                    {
                        rightSpace = isOk2;
                    }
                }

                int left = -1;
                bool leftSpace = false;
                for (int x = target.PoolLocation.X - 1; -1 < x; x--)
                {
                    var location1 = new Point(x, target.PoolLocation.Y);
                    var location2 = new Point(x, target.PoolLocation.Y + 1);
                    var isOk = true;
                    var isOk2 = true;
                    foreach (Point point in target.Locations)
                    {
                        var minoLocation1 = new Point(location1.X + point.X, location1.Y + point.Y);

                        if (minoLocation1.X < 0 || !blocks[minoLocation1.Y][minoLocation1.X].IsNone)
                        {
                            isOk = false;
                            break;
                        }

                        var minoLocation2 = new Point(location2.X + point.X, location2.Y + point.Y);
                        if (!blocks[minoLocation2.Y][minoLocation2.X].IsNone)
                        {
                            if (leftSpace)
                            {
                                isOk = false;
                                break;
                            }
                            else
                            {
                                isOk2 = false;
                            }
                        }
                    }

                    if (!isOk)
                    {
                        left = x;
                        break;
                    }

                    if (!leftSpace)
                    {
                        leftSpace = isOk2;
                    }
                }

                List<PositionCandidate> shiftCandidates = new List<PositionCandidate>();

                // Shift destinations come from the highest weight with an accepted candidate other
                // than the target, stopping at the first lower weight. A destination needs the
                // same rotation and must lie strictly between left and right. It must not be game
                // over when any non-game-over candidate exists, and it must sit deeper than a
                // target that crosses or touches the top.
                foreach (var candidate in dropCandidates)
                {
                    if (candidate == target)
                    {
                        continue;
                    }
                    else if (0 < shiftCandidates.Count && candidate.Weight < shiftCandidates[0].Weight)
                    {
                        break;
                    }
                    else if (hasNotGameover && candidate.IsGameover)
                    {
                        continue;
                    }
                    else if (target.RotationCount != candidate.RotationCount
                        || candidate.PoolLocation.X <= left || right <= candidate.PoolLocation.X)
                    {
                        continue;
                    }
                    else if ((target.IsGameover || target.IsPoolTop && !isAlwaysGameover) && candidate.BottomHeight <= target.BottomHeight)
                    {
                        continue;
                    }
                    shiftCandidates.Add(candidate);
                }

                // One destination is drawn with DX.GetRand; its column, minus the target column,
                // sets the shift direction and step count.
                if (0 < shiftCandidates.Count)
                {
                    var r = DX.GetRand(shiftCandidates.Count - 1);
                    var shift = shiftCandidates[r].PoolLocation;
                    IsShiftRightMove = target.PoolLocation.X < shift.X;
                    NeedsShiftLateralMovement = IsShiftRightMove ?
                        shift.X - target.PoolLocation.X : target.PoolLocation.X - shift.X;
                    ShiftLateralMovement = 0;
                    NeedsShiftDrop = true;
                    break;
                }

                //ゲームオーバー回避不能でゲームオーバー候補があったら除外する
                if (isAlwaysGameover || !target.IsGameover)
                {
                    // No shift was found. A game-over target on the first pass is remembered, and
                    // the loop runs once more without game-over candidates; otherwise the current
                    // plan stands.
                    break;
                }
                alwaysGameoverCandidate = target;
                isAlwaysGameover = true;
            }

            // Assist mode replays the plan on a clone: the planned rotations, then a sideways
            // offset of BlockSize.Width per lateral step (3 steps left at width 32 give -96
            // pixels). That gives the cell positions at the drop start and at the landing row.
            if (IsCpuAssistMode)
            {
                var copyMino = ControlMino.Clone();
                copyMino.Location = ControlMino.Location;

                for (int i = 0; i < NeedsRotationCount; i++)
                {
                    if (IsRightRotation)
                    {
                        copyMino.RotateRight();
                    }
                    else
                    {
                        copyMino.RotateLeft();
                    }
                }

                var lateralMovementDelta = BlockData.BlockSize.Width * NeedsLateralMovement * (IsRightMove ? 1 : -1);

                CpuAssistLocations = new Point[copyMino.Blocks.Length];
                CpuAssistLandingLocations = new Point[copyMino.Blocks.Length];

                var dropLocation = new PointF(copyMino.Location.X + lateralMovementDelta, DropStartLocationY);
                var landingLocation = new PointF(copyMino.Location.X + lateralMovementDelta, LandingLocationY);
                copyMino.Location = IsDamageDrop ? dropLocation : landingLocation;
                for (int i = 0; i < copyMino.Blocks.Length; i++)
                {
                    CpuAssistLocations[i] = Point.Round(copyMino.Blocks[i].Location);
                }

                copyMino.Location = new PointF(copyMino.Location.X, LandingLocationY);
                for (int i = 0; i < copyMino.Blocks.Length; i++)
                {
                    CpuAssistLandingLocations[i] = Point.Round(copyMino.Blocks[i].Location);
                }
            }
        }

        /// <summary>
        /// Returns the first non-metal cell in the given row, scanning left to right, or (-1, -1)
        /// when the row lies past the last row or is entirely metal.
        /// </summary>
        private Point GetMetalHolePos(BlockData[][] blocks, int height)
        {
            if (height < blocks.Length)
            {
                var blockLine = blocks[height];
                for (int x = 0; x < blockLine.Length; x++)
                {
                    if (!blockLine[x].IsMetal)
                    {
                        return new Point(x, height);
                    }
                }
            }
            return new Point(-1, -1);
        }

        /// <summary>
        /// Emits one action per frame from the plan, in order: rotations, lateral steps, one
        /// interval pause, then the drop phase and any shift. Each rotation and step waits for
        /// CheckInterval. A frame with no action still reaches RunOpponentCode as None, which
        /// cancels gravity.
        /// </summary>
        private void SetControlCode(GameManager game)
        {
            ControlCode code = ControlCode.None;

            if (RotationCount < NeedsRotationCount)
            {
                if (CheckInterval())
                {
                    code = IsRightRotation ? ControlCode.RightRotate : ControlCode.LeftRotate;
                    RotationCount++;
                }
            }
            else if (LateralMovement < NeedsLateralMovement)
            {
                if (CheckInterval())
                {
                    code = IsRightMove ? ControlCode.Right : ControlCode.Left;
                    LateralMovement++;
                }
            }
            else if (IsDropInterval)
            {
                IsDropInterval = !CheckInterval();
            }
            else
            {
                // The shift begins once the piece has reached its ghost position.
                if (NeedsShiftDrop && !IsShiftDrop)
                {
                    IsShiftDrop = ControlMino.GhostLocation.Y <= ControlMino.Location.Y;
                }

                if (!IsShiftDrop)
                {
                    // No damage drop: a zero hard drop when enabled; otherwise a soft drop while
                    // the piece is at least 40 pixels above the landing row.
                    if (!IsDamageDrop)
                    {
                        if (EnabledQuickHardDrop)
                        {
                            code = ControlCode.ZeroQuickHardDrop;
                        }
                        else if (EnabledHardDrop)
                        {
                            code = ControlCode.ZeroHardDrop;
                        }
                        else if (ControlMino.Location.Y <= LandingLocationY - 40)
                        {
                            code = ControlCode.SoftDrop;
                        }
                    }
                    else if (DropStartLocationY <= ControlMino.Location.Y)
                    {
                        // At or below the drop start the piece drops at once: HardDrop instead of
                        // QuickHardDrop when a shift follows, or a soft drop at levels without
                        // hard drops.
                        if (EnabledQuickHardDrop)
                        {
                            code = NeedsShiftDrop ? ControlCode.HardDrop : ControlCode.QuickHardDrop;
                        }
                        else if (EnabledHardDrop)
                        {
                            code = ControlCode.HardDrop;
                        }
                        else
                        {
                            code = ControlCode.SoftDrop;
                        }
                    }
                    else
                    {
                        // Above the drop start: a soft drop while the piece is more than 10 pixels
                        // above it when above BlockPoolOrigin, or more than 20 pixels below that.
                        // In between, None cancels gravity so the piece hovers.
                        var gravityStartLocationY = DropStartLocationY
                            - ((ControlMino.Location.Y < game.BlockPoolOrigin.Y) ? 10 : 20);
                        if (ControlMino.Location.Y < gravityStartLocationY)
                        {
                            code = ControlCode.SoftDrop;
                        }
                    }
                }
                else if (CheckInterval())
                {
                    // Shift phase: one step per interval until all steps are used, then
                    // QuickHardDrop.
                    if (ShiftLateralMovement < NeedsShiftLateralMovement)
                    {
                        code = IsShiftRightMove ? ControlCode.Right : ControlCode.Left;
                        ShiftLateralMovement++;
                    }
                    else
                    {
                        code = ControlCode.QuickHardDrop;
                    }
                }
                else if (ShiftLateralMovement < NeedsShiftLateralMovement)
                {
                    // While shift steps remain, a frame that did not fire counts twice, roughly
                    // halving the wait: with IntervalFrame 20, a step comes every 11 frames
                    // instead of every 20.
                    IntervalFrameCount++;
                }
            }
            RunOpponentCode(game, code);
        }

        /// <summary>
        /// Counts one call and returns true, restarting the count, once the count reaches
        /// IntervalFrame: with 20 it fires on every 20th call, and with 0 or less on every call.
        /// </summary>
        private bool CheckInterval()
        {
            IntervalFrameCount++;
            if (IntervalFrame <= IntervalFrameCount)
            {
                IntervalFrameCount = 0;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Maps a control code to GameManager calls. Moves, rotations and the default case call
        /// DropGravityCancel first. The four hard-drop codes differ only in the flags passed to
        /// HardDropGravity: the Zero variants pass false as the first flag, and the Quick variants
        /// pass false as the second.
        /// </summary>
        private static void RunOpponentCode(GameManager game, ControlCode code)
        {
            switch (code)
            {
                case ControlCode.SoftDrop:
                    game.DropGravity();
                    break;
                case ControlCode.Left:
                    game.DropGravityCancel();
                    game.MoveShift(false);
                    break;
                case ControlCode.Right:
                    game.DropGravityCancel();
                    game.MoveShift(true);
                    break;
                case ControlCode.LeftRotate:
                    game.DropGravityCancel();
                    game.Rotate(false);
                    break;
                case ControlCode.RightRotate:
                    game.DropGravityCancel();
                    game.Rotate(true);
                    break;
                case ControlCode.HardDrop:
                    game.HardDropGravity(true, true);
                    break;
                case ControlCode.ZeroHardDrop:
                    game.HardDropGravity(false, true);
                    break;
                case ControlCode.QuickHardDrop:
                    game.HardDropGravity(true, false);
                    break;
                case ControlCode.ZeroQuickHardDrop:
                    game.HardDropGravity(false, false);
                    break;
                default:
                    game.DropGravityCancel();
                    break;
            }
        }
    }
}
