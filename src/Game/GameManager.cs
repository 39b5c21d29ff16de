/*
 * Runs one player's block pool as a grid of BlockData rows: 30 rows of 10 cells, where the upper
 * 10 rows sit hidden above the visible pool and the bottom rows hold metal lines that each have
 * one hole. While the player has control, UpdateData lets the control mino fall, tracks how long
 * it rests on its ghost and then locks it into the grid. After a lock, a numbered scene state
 * machine clears completed lines, drops unsupported blocks, applies fall and impact damage to
 * block HP, refills metal rows and inserts jamming rows, and then hands control back. Inputs are
 * logged with the frame count, and hole positions and mino history are kept; replay and mission
 * modes read holes and minos from their supplied data, and match data is read out incrementally
 * through cursors. DrawBlocks clears one-frame flags and ends explosions, so the update side
 * depends on it being called, and ResetData must run after the settings and mode data are set and
 * before Start.
 */
using Kowaris_ex.DxUtility;
using Kowaris_ex.Game.ExSkills;
using Kowaris_ex.Game.MatchGame;
using Kowaris_ex.OnlineMatch;
using Kowaris_ex.PlayData;
using Kowaris_ex.PlayData.Missions;
using Kowaris_ex.PlayData.ReplayData;
using Kowaris_ex.Properties;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using static DxLibDLL.DX;

namespace Kowaris_ex.Game
{
    /// <summary>
    /// Owns the block grid and all per-player game state; several BlockData members written here
    /// (BlockMaxHP, CanDecrease, CrushEnabled, RectDrawingEnabled) are static, so a value set
    /// through one instance reaches every instance.
    /// </summary>
    class GameManager
    {
        /// <summary>
        /// Pixel size of the visible pool; the constructor uses it to size the game-over line, the
        /// revival texts and the point texts.
        /// </summary>
        public static readonly Size BlockPoolSize = new Size(200, 400);

        /// <summary>
        /// Grid column 4, row 3 where a new control mino starts, counted from grid row 0, so the
        /// mino appears inside the hidden rows; the constructor turns it into pixels for MinoMng.
        /// </summary>
        public static readonly Point ControlMinoStartPoolLocation = new Point(4, 3);

        public Point BlockPoolOrigin { get; set; }

        public GameFrameImage GameFrame { get; private set; }

        /// <summary>
        /// Pixel position of grid cell (0,0); it lies AllColumnCount block heights above
        /// BlockPoolOrigin, so grid rows 0 to 9 are drawn above the visible pool and row 10 lines
        /// up with its top edge.
        /// </summary>
        private readonly Point BlocksOrigin;

        public int BlockPoolAlpha
        {
            get => GameFrame.BlockPoolAlpha;
            set => GameFrame.BlockPoolAlpha = value;
        }

        public GameData NowGameData { get; private set; }

        public long FrameCount { get; private set; }

        /// <summary>
        /// Inputs recorded with the frame they happened on; SetReplayCodes copies them out and
        /// GetMatchCodeData reads the newest one.
        /// </summary>
        private readonly List<ReplayCode> ReplayCodes = new List<ReplayCode>();

        /// <summary>
        /// Hole column of every metal line made in normal play, in the order they are used;
        /// ResetData seeds AllColumnCount entries ahead of use.
        /// </summary>
        private readonly List<int> HolePositions = new List<int>();

        /// <summary>
        /// HoleIndex is the next entry to take from whichever hole list is active; the two Match
        /// indices mark how far GetMatchHoleData and GetMatchMinoData have already handed data out.
        /// </summary>
        private int HoleIndex;
        private int MatchHoleIndex;
        private int MatchMinoIndex;

        /// <summary>
        /// One-frame signals set during UpdateData and cleared in DrawBlocks after ChainMng and
        /// ComboMng have drawn them.
        /// </summary>
        private bool IsChainFrame;
        private bool IsComboFinishFrame;

        private readonly ComboManager ComboMng;
        private readonly ChainManager ChainMng;

        public JammingManager JammingMng { get; private set; }

        public TeamColor Team { get; set; }

        public bool IsMatchMode { get; set; }

        /// <summary>
        /// Reset at the start of each UpdateData; AddScore sets them in match mode when this frame
        /// produced an attack.
        /// </summary>
        public bool IsJammingAddFrame { get; private set; }
        public long SendingJammingScore { get; private set; }

        public long TotalLineCount { get; set; }

        public long MinusLineCount { get; set; } = -1;

        public ExSkillManager ExSkill { get; private set; }

        public string PlayerName { get; set; } = "";
        public string PlayerId { get; set; } = "";

        /// <summary>
        /// A non-null value switches on replay mode: holes and minos come from it and inputs are
        /// not recorded again.
        /// </summary>
        public ReplayDetails ReplayingData { get; set; }
        private bool IsReplayMode => ReplayingData != null;

        private readonly bool MissionGuideEnabled = true;
        /// <summary>
        /// A non-null value switches on mission mode; ResetData builds the whole grid from its
        /// block log.
        /// </summary>
        public MissionDetails MissionData { get; set; }
        private bool IsMissionMode => MissionData != null;

        public long RecentAddingScore { get; private set; }

        public bool IsAddingScoreFrame { get; private set; }

        /// <summary>
        /// FrameCount is counted at 60 frames per second, so 90 frames gives 1500 ms.
        /// </summary>
        public long ElapsedMilliseconds => FrameCount * 1000 / 60;

        public bool IsShowAddScore { get; set; } = true;

        public bool IsFallingJammingFrame { get; private set; }

        public MinoManager MinoMng { get; private set; } = new MinoManager();

        /// <summary>
        /// Copies only the outer list; each row array and each BlockData in it is still the live
        /// one.
        /// </summary>
        public BlockData[][] GetBlocks() => Blocks.ToArray();

        private readonly DxSound DropBlockSound;

        private readonly DxSound FallBlockSound;

        private readonly DxSound MinoMoveSound = DxResources.MinoMoveSound.Clone();
        /// <summary>
        /// Cleared by ResetData and after each drop sound, and set again by UpdateData while the
        /// mino is airborne, so a plain landing sound plays once per touchdown.
        /// </summary>
        private bool IsDropSound = true;

        public bool EnabledPentomino => MinoMng.Pentomino;

        public bool EnabledHexomino => MinoMng.Hexomino;

        public MinoData ControlMino => MinoMng.ControlMino;

        /// <summary>
        /// Multiplier for the resting fall acceleration: DropGravityCancel sets
        /// MinoMng.Acceleration to 0.25 × FallingSpeed, so speed 4 gives 1.0.
        /// </summary>
        private int FallingSpeed = 1;

        public int ChainSpeed { get; set; } = 1;

        public int GameoverLine { get; private set; }

        /// <summary>
        /// Columns kept clear of random holes at each edge; the randomizer is built with
        /// AllColumnCount − 2 × this and its values are offset by this count.
        /// </summary>
        private readonly int NoHoleColumnCount = 1;

        private readonly DxSound FallJammingBlockSound = DxResources.FallJammingBlockSound.Clone();

        /// <summary>
        /// Set when jamming rows finish fading in, so the next landing of falling blocks plays the
        /// jamming sound instead of the normal one.
        /// </summary>
        private bool IsFallJammingBlock;

        /// <summary>
        /// Number of metal rows kept at the bottom of the grid; ResetData builds WholePoolHight
        /// minus this many empty rows above them.
        /// </summary>
        public int MetalLineHight { get; private set; } = 10;

        private readonly DxRectangle GameoverLineRect = new DxRectangle();

        private bool IsExplosion;
        private readonly DxImage ExplosionImage = DxResources.ExplosionImage.Clone();
        private readonly DxSound BombSound = DxResources.BombSound.Clone();

        public int GhostAlpha { get; set; }

        public int AssistAlpha { get; set; }

        /// <summary>
        /// Created only when the training settings enable CPU assist and null otherwise, hence the
        /// ?. calls.
        /// </summary>
        private CpuMatchTransmissionManager CpuAssistMng;

        private readonly HashSet<BlockData> AssistBlocks = new HashSet<BlockData>();

        /// <summary>
        /// True while the player moves a mino; false from the lock until the state machine hands
        /// control back.
        /// </summary>
        public bool IsControlable { get; private set; }

        private RandAdjustment HoleRandAdj;

        public bool IsGameover { get; set; }

        public bool IsFinishedReceived { get; set; }

        public bool AutoRevival { get; set; }

        public int NeedsRevivalFrame { get; set; } = 180;

        /// <summary>
        /// Grid geometry of 10 columns and 30 rows, of which the lower 20 (PoolHight) are visible
        /// and the upper 10 are hidden.
        /// </summary>
        private const int AllColumnCount = 10;
        private const int WholePoolHight = 30;

        public const int PoolHight = WholePoolHight - 10;

        /// <summary>
        /// Frames the control mino has rested on its ghost position; reaching MaxLandingCount locks
        /// it. A hard drop sets it to 20 or straight to 40, and each successful shift while landed
        /// pulls it back to 20.
        /// </summary>
        private int LandingCount;
        private const int MaxLandingCount = 40;
        /// <summary>
        /// Shifts made while landed; at 20 the mino locks even if LandingCount has not run out,
        /// which ends repeated sliding along the floor.
        /// </summary>
        private int LandingShiftCount;
        private const int MaxLandingShiftCount = 20;
        /// <summary>
        /// True while the current drop should deal impact damage on landing; SetMinoDamage measures
        /// the drop from ControlMino.DroppingStart.
        /// </summary>
        private bool IsMinoDamage;

        /// <summary>
        /// Frames of the revival wait before the countdown shows, and also the length of each
        /// countdown step.
        /// </summary>
        private const int RevivalStartFrame = 60;
        private int WaitRevivalFrame;
        private readonly DxString RevivalReadyText = new DxString("Ready?", DxStringSize.VeryLarge);
        private readonly DxString RevivalCountText = new DxString(DxStringSize.VeryLarge);
        private readonly DxSound RevivalCountSound = DxResources.ComboSound1.Clone();
        private readonly DxString MinusPointTextImage = new DxString(DxStringSize.VeryLarge);
        private readonly DxString PlusPointTextImage = new DxString(DxStringSize.VeryLarge);

        public string MinusPointText
        {
            get => MinusPointTextImage.DrawingString;
            set
            {
                MinusPointTextImage.DrawingString = value;
                MinusPointTextImage.SetMiddleCenter();
            }
        }

        public string PlusPointText
        {
            get => PlusPointTextImage.DrawingString;
            set
            {
                PlusPointTextImage.DrawingString = value;
                PlusPointTextImage.SetMiddleCenter();
            }
        }

        /// <summary>
        /// Added to MinoMng.Acceleration on each soft-drop call and, times ChainSpeed, to
        /// BlocksAcceleration on each frame of a chain fall.
        /// </summary>
        private const float GravityAcceleration = 0.6f;
        private const float BaseAcceleration = 0.25f;
        private float VolumeRate = 1f;
        private bool EnabledAddingMetal = true;
        private long HardDropInterval = 10;
        public bool EnabledHardDropInterval { get; set; } = true;
        private bool EnabledRotate = true;
        private bool HasGhostUpdate = true;
        /// <summary>
        /// Grid cells of the most recently locked mino; SetExplosion and DrawExplosion centre a
        /// bomb blast on them.
        /// </summary>
        private Point[] FixedBlockLocations;
        /// <summary>
        /// Rows run from the top (index 0) to the bottom. When metal rows are appended at the
        /// bottom, rows are removed at the top or the list is sliced, which keeps the count at
        /// WholePoolHight.
        /// </summary>
        private readonly List<BlockData[]> Blocks = new List<BlockData[]>();
        /// <summary>
        /// One shared empty block that fills empty cells; emptiness is tested with IsNone because
        /// cleared blocks can also be objects whose colour was set to None.
        /// </summary>
        private readonly BlockData NoneBlock = new BlockData();

        /// <summary>
        /// Current step of the clear-and-fall state machine in UpdateComboBlocks; a lock resets it
        /// to 0.
        /// </summary>
        private int ComboScene;
        /// <summary>
        /// Metal rows appended in the current refill; SlideUpBlocks also uses it as the pixel step
        /// per frame of the slide, so more rows slide in faster.
        /// </summary>
        private int RecentAddingMetalCount;
        public bool BlockRectDrawingEnabled { get; set; } = true;
        public int BlockDisconnectParcentage { get; set; } = 40;
        /// <summary>
        /// Per-frame fall distance of chain blocks; it grows by 0.6 × ChainSpeed each FallBlocks
        /// frame and is reset to 0 before each fall.
        /// </summary>
        private float BlocksAcceleration;
        private bool IsForcedAddingMetal;
        /// <summary>
        /// −1 means no line has been cleared since the last lock; UpdateComboCount moves it to 0 on
        /// the first clear.
        /// </summary>
        public int ComboCount { get; private set; } = -1;
        public int ChainCount { get; private set; }

        private readonly LineSoundManager LineSound = new LineSoundManager();
        private readonly DxSound ComboBoostSound = DxResources.ComboBoostSound.Clone();
        private int RecentAddingJammingCount;
        private bool LineIncludeEnabled = true;
        private bool EnabledColorLine = true;
        private int ExplosionFrame;
        /// <summary>
        /// Cells whose blocks took lethal fall damage with crushing enabled; they fade with the
        /// lines and are emptied at the end of FadeoutLine.
        /// </summary>
        private readonly HashSet<Point> DeletingBlocks = new HashSet<Point>();
        /// <summary>
        /// Rows found complete by the last CheckCompletedLines; SetFallingDamage spares blocks in
        /// these rows.
        /// </summary>
        private int[] CompletedLineIndices;
        private bool HasMetalLine;
        /// <summary>
        /// Cells flood-filled from a completed metal line through same-coloured neighbours; they
        /// are cleared with the line and score as extra blocks.
        /// </summary>
        private Point[] LineIncludingBlocks;
        private readonly DxRectangleF LineEffectRect = new DxRectangleF();
        private int DeletingJammingCount;
        private bool IsBoostDelete;
        /// <summary>
        /// Fade state of clearing rows: LineAlpha counts down from 255 while LineBlend rises and
        /// then falls for the additive glow.
        /// </summary>
        private int LineAlpha;
        private int LineBlend;
        private bool IsLineBlendAdd;
        /// <summary>
        /// Off-screen DxLib screen holding the glow for a clearing metal line; it is created in the
        /// constructor and released in the finalizer.
        /// </summary>
        private readonly int LineEffectHandle;
        private PointF LineEffectLocation;
        private int JammingAlpha;

        public GameManager(Point blockPoolOrigin) : this(blockPoolOrigin, true, false)
        { }

        /// <summary>
        /// isPlayer picks the player or opponent landing sounds and the side frame used by the
        /// ExSkill panel; isOnlineMatch is passed on to ExSkillManager.
        /// </summary>
        public GameManager(Point blockPoolOrigin, bool isPlayer, bool isOnlineMatch)
        {
            BlockPoolOrigin = blockPoolOrigin;
            BlocksOrigin = new Point(
                BlockPoolOrigin.X,
                BlockPoolOrigin.Y - AllColumnCount * BlockData.BlockSize.Height);
            DropBlockSound = isPlayer ? DxResources.FallBlockSound.Clone() : DxResources.OpponentFallBlockSound.Clone();
            FallBlockSound = isPlayer ? DxResources.FallBlockSound.Clone() : DxResources.OpponentFallBlockSound.Clone();
            // 153 is 60 percent of 255, so chain landing sounds play quieter than a full-volume
            // drop.
            FallBlockSound.Volume = 153;

            var settings = Settings.Default;
            // The settings hold percentages, and 2.55 × percent maps them to 0–255; for example,
            // 40 gives 102.
            GhostAlpha = (int)(2.55f * settings.GhostBlockShadingRate);
            AssistAlpha = (int)(2.55f * settings.AssistShadingRate);
            MissionGuideEnabled = settings.MissionGuide;

            GameFrame = new GameFrameImage(BlockPoolOrigin);
            ComboMng = new ComboManager(BlockPoolOrigin);
            ChainMng = new ChainManager(BlockPoolOrigin);

            GameoverLineRect.Size = new Size(BlockPoolSize.Width, 2);
            GameoverLineRect.Alpha = 191;
            GameoverLineRect.RectangleColor = DxColor.Red;

            MinoMng.ControlMinoStartLocation = new Point(BlocksOrigin.X + ControlMinoStartPoolLocation.X * BlockData.BlockSize.Width, BlocksOrigin.Y + BlockData.BlockSize.Height * ControlMinoStartPoolLocation.Y);
            MinoMng.NextPanelRect = new Rectangle(new Point(BlockPoolOrigin.X + 220, BlockPoolOrigin.Y), new Size(106, 400));

            // The glow screen is one row tall and the pool width, plus 10 px on every side;
            // LineEffectRect sits inset by 5 px, and LineEffectLocation is later placed 10 px up
            // and left of the row to match.
            var lineSize = new SizeF(BlockData.BlockSize.Width * AllColumnCount + 20, BlockData.BlockSize.Height + 20);
            LineEffectRect.SizeF = new SizeF(lineSize.Width - 10, lineSize.Height - 10);
            LineEffectRect.Blend = 255;
            LineEffectRect.LocationF = new Point(5, 5);
            LineEffectHandle = MakeScreen((int)lineSize.Width, (int)lineSize.Height, TRUE);

            JammingMng = new JammingManager(BlockPoolOrigin);

            // The player's ExSkill panel goes in the right frame and the opponent's in the left.
            var framePoint = isPlayer ? GameFrame.RightFrameRect : GameFrame.LeftFrameRect;
            ExSkill = new ExSkillManager(BlockPoolOrigin, framePoint, !isPlayer, isOnlineMatch);
            // The ExSkill parts get direct references to this game, its mino manager and its
            // jamming manager, so each skill acts on this instance's state.
            ExSkill.Acceleration.Game = this;
            ExSkill.BombSet.MinoMng = MinoMng;
            ExSkill.ComboBoost.MinoMng = MinoMng;
            ExSkill.Refresh.JammingMng = JammingMng;

            RevivalReadyText.DrawingArea = new Rectangle(BlockPoolOrigin, BlockPoolSize);
            RevivalReadyText.SetMiddleCenter();
            // Moves the Ready? text up by half its height so the countdown number placed by
            // WaitRevival sits directly below it.
            RevivalReadyText.Y -= RevivalReadyText.Height / 2;

            RevivalCountText.DrawingArea = new Rectangle(BlockPoolOrigin, BlockPoolSize);

            MinusPointTextImage.DrawingArea
                = new Rectangle(BlockPoolOrigin, new Size(BlockPoolSize.Width, BlockPoolSize.Height / 2));
            MinusPointTextImage.StringColor = DxColor.DefaultRedBlock;

            PlusPointTextImage.DrawingArea
                = new Rectangle(
                    new Point(BlockPoolOrigin.X, BlockPoolOrigin.Y + MinusPointTextImage.DrawingArea.Height),
                    MinusPointTextImage.DrawingArea.Size);
            PlusPointTextImage.StringColor = DxColor.LightBlue;
        }

        /// <summary>
        /// Frees the off-screen glow screen when the object is finalized.
        /// </summary>
        ~GameManager()
        {
            DeleteGraph(LineEffectHandle);
        }

        /// <summary>
        /// Call before ResetData, which builds the pool and places the game-over line from the
        /// values set here. The block HP, damage and crush settings are static on BlockData and so
        /// apply to every pool at once.
        /// </summary>
        public void SetTrainingSetting(TrainingSettings settings)
        {
            if (settings.CpuAssist.ValueBool)
                CpuAssistMng = new CpuMatchTransmissionManager(this);

            FallingSpeed = settings.FallingSpeed.ValueInt;
            ChainSpeed = settings.ChainSpeed.ValueInt;
            GameoverLine = settings.GameoverLine.ValueInt;
            MetalLineHight = settings.MetalLineCount.ValueInt;
            EnabledAddingMetal = settings.EnabledAddingMetal.ValueBool;

            MinoMng.SetBlockColorCount(settings.BlockColorCount.ValueInt);
            JammingMng.SetBlockColorCount(settings.BlockColorCount.ValueInt);

            BlockData.BlockMaxHP = settings.BlockHP.ValueInt;
            BlockData.CanDecrease = settings.BlockDamageEnabled.ValueBool;
            BlockDisconnectParcentage = settings.BlockDisconnectParcentage.ValueInt;
            BlockData.CrushEnabled = settings.BlockCrushEnabled.ValueBool;
            LineIncludeEnabled = settings.LineIncludeEnabled.ValueBool;
            EnabledColorLine = settings.EnabledColorLine.ValueBool;

            MinoMng.NextShowingCount = settings.NextShowingCount.ValueInt;

            MinoMng.MinoI = settings.MinoI.ValueBool;
            MinoMng.MinoO = settings.MinoO.ValueBool;
            MinoMng.MinoL = settings.MinoL.ValueBool;
            MinoMng.MinoJ = settings.MinoJ.ValueBool;
            MinoMng.MinoS = settings.MinoS.ValueBool;
            MinoMng.MinoZ = settings.MinoZ.ValueBool;
            MinoMng.MinoT = settings.MinoT.ValueBool;
            MinoMng.Pentomino = settings.PentoMino.ValueBool;
            MinoMng.Hexomino = settings.HexoMino.ValueBool;

            // One switch enables all three rare mino tiers.
            MinoMng.RareMino = MinoMng.SRareMino = MinoMng.URareMino = settings.RareMino.ValueBool;

            EnabledRotate = settings.MinoRotate.ValueBool;
        }

        /// <summary>
        /// Overrides speed and the game-over line and scales outgoing attack through
        /// JammingMng.HandicapRate; the game-over line is only drawn at its new height after the
        /// next ResetData.
        /// </summary>
        public void SetHandicapSetting(HandicapSettings handicap)
        {
            FallingSpeed = handicap.FallingSpeed;
            GameoverLine = handicap.GameoverLine;
            JammingMng.HandicapRate = handicap.AttackPower;
        }

        /// <summary>
        /// Scales the current volumes in place, so repeated calls compound: 0.5 applied twice
        /// leaves a quarter. VolumeRate is kept for PlayDropBlockSound, which recomputes the drop
        /// volume from scratch each time.
        /// </summary>
        public void SetSoundVolumeRate(float rate)
        {
            VolumeRate = rate;

            MinoMoveSound.Volume = (int)(MinoMoveSound.Volume * rate);
            DropBlockSound.Volume = (int)(DropBlockSound.Volume * rate);
            FallBlockSound.Volume = (int)(FallBlockSound.Volume * rate);
            FallJammingBlockSound.Volume = (int)(FallJammingBlockSound.Volume * rate);
            LineSound.SetSoundVolumeRate(rate);
            ComboMng.SetSoundVolumeRate(rate);
            RevivalCountSound.Volume = (int)(RevivalCountSound.Volume * rate);
        }
        /// <summary>
        /// Rebuilds the pool for a new game. MissionData, ReplayingData, IsMatchMode and
        /// GameoverLine must already be set, and Start is called afterwards to bring in the first
        /// mino.
        /// </summary>
        public void ResetData()
        {
            NowGameData = new GameData { GameStartDateTime = DateTime.Now };
            FrameCount = 0;
            HardDropInterval = 10;
            ReplayCodes.Clear();
            HolePositions.Clear();
            HasGhostUpdate = true;
            AssistBlocks.Clear();

            GameFrame.Init();
            HoleIndex = 0;
            MatchMinoIndex = 0;
            MatchHoleIndex = 0;
            IsAddingScoreFrame = false;
            IsChainFrame = false;
            RecentAddingScore = 0;
            IsDropSound = false;
            IsComboFinishFrame = false;
            ComboMng.Init();
            ChainMng.Init();

            GameoverLineRect.Location = new Point(
                BlockPoolOrigin.X,
                BlockPoolOrigin.Y + GameoverLine * BlockData.BlockSize.Height - 2);

            Blocks.Clear();

            // Mission mode takes the whole 30-row grid from the mission's block log, so no metal
            // rows are generated here; the hole randomizer is still prepared for metal added
            // later.
            if (IsMissionMode)
            {
                for (int i = 0; i < WholePoolHight; i++)
                {
                    Blocks.Add(new BlockData[AllColumnCount]);
                    for (int j = 0; j < AllColumnCount; j++)
                        Blocks[i][j] = NoneBlock;
                }

                foreach (BlockLog log in MissionData.BlockLogs)
                {
                    Blocks[log.Location.Y][log.Location.X] = new BlockData
                    {
                        BlockColor = log.Color,
                        BlockHP = log.BlockHP,
                        Location = IndexToLocation(log.Location)
                    };
                }

                MinoMng.ReplayingMinos.Clear();
                MinoMng.ReplayingMinos.AddRange(MissionData.Minos);

                HoleRandAdj = new RandAdjustment(AllColumnCount - NoHoleColumnCount * 2);
                HoleRandAdj.Init();
            }
            else
            {
                // Leaves room for the metal rows: with MetalLineHight 10 this adds 20 empty rows,
                // and AddMetalBlocks appends 10 more to reach WholePoolHight.
                for (int i = WholePoolHight - MetalLineHight, j = 0; j < i; j++)
                {
                    Blocks.Add(new BlockData[AllColumnCount]);
                    for (int k = 0; k < AllColumnCount; k++)
                        Blocks[j][k] = NoneBlock;
                }

                if (IsReplayMode)
                {
                    MinoMng.ReplayingMinos.Clear();
                    MinoMng.ReplayingMinos.AddRange(ReplayingData.Minos);
                }

                HoleRandAdj = new RandAdjustment(AllColumnCount - NoHoleColumnCount * 2);
                HoleRandAdj.Init();

                // In normal play, AllColumnCount hole positions are generated ahead.
                // AddMetalBlocks appends one per metal line and takes the oldest pending one, so
                // the list runs ten entries ahead of the holes in use, and a replay reading its
                // saved list from index 0 gets the same order.
                if (!IsReplayMode && !IsMissionMode)
                {
                    for (int i = 0; i < AllColumnCount; i++)
                    {
                        int pos = NoHoleColumnCount + HoleRandAdj.GetRandValue();
                        HolePositions.Add(pos);
                    }
                }

                // New metal rows are positioned just below the visible pool; sliding every block
                // up by MetalLineHight rows of pixels moves them straight to their grid rows.
                AddMetalBlocks(MetalLineHight);
                SlideUpBlocks(MetalLineHight * BlockData.BlockSize.Height);
            }

            // Match mode starts without pentominoes, hexominoes, ExSkill minos or rare minos;
            // UpdateData unlocks several of them as FrameCount passes fixed thresholds.
            if (IsMatchMode)
            {
                MinoMng.Pentomino = false;
                MinoMng.Hexomino = false;
                MinoMng.ExSkillMino = false;
                MinoMng.RareMino = false;
            }

            MinoMng.Init();
            MinoMng.ControlMinoY = 0;
            MinoMng.Acceleration = 0;

            ExSkill.Init();

            IsExplosion = false;
            JammingMng.Init();

            IsJammingAddFrame = false;
            SendingJammingScore = 0;

            LandingCount = 0;
            LandingShiftCount = 0;
            IsMinoDamage = true;

            DeletingBlocks.Clear();
            LineAlpha = 255;
            LineBlend = 0;
            IsLineBlendAdd = true;
            ComboScene = 0;
            ComboCount = -1;
            RecentAddingMetalCount = 0;
            RecentAddingJammingCount = 0;
            JammingAlpha = 0;
            IsFallJammingBlock = false;
            IsFallingJammingFrame = false;
            IsGameover = false;
            IsFinishedReceived = false;
            WaitRevivalFrame = 0;
        }

        /// <summary>
        /// Replays do not record again; each code carries the FrameCount at the time of the call.
        /// </summary>
        private void AddReplayCode(ControlCode code)
        {
            if (!IsReplayMode)
                ReplayCodes.Add(new ReplayCode(FrameCount, code));
        }

        /// <summary>
        /// Appends count metal rows at the bottom of the grid, each full except for one hole cell
        /// holding NoneBlock. The caller keeps the row count in range by removing rows first or
        /// slicing the list afterwards.
        /// </summary>
        private void AddMetalBlocks(int count)
        {
            int x = BlockPoolOrigin.X;
            // Pixel rows start at the bottom edge of the visible pool and go further down with
            // each index, so new rows begin out of view and are slid into place later.
            int y = BlockPoolOrigin.Y + PoolHight * BlockData.BlockSize.Height;

            for (int index = 0; index < count; index++)
            {
                Blocks.Add(new BlockData[AllColumnCount]);
                BlockData[] currentLine = Blocks[Blocks.Count - 1];

                int holeIndex;
                // Replay mode reads holes in recorded order. Mission mode uses its own list and
                // then falls back to random holes. Normal play generates a new hole, stores it and
                // takes the oldest pending one.
                if (IsReplayMode)
                {
                    holeIndex = ReplayingData.HolePositions[HoleIndex];
                    HoleIndex++;
                }
                else if (IsMissionMode)
                {
                    if (HoleIndex < MissionData.HolePositions.Length)
                    {
                        holeIndex = MissionData.HolePositions[HoleIndex];
                        HoleIndex++;
                    }
                    else
                        holeIndex = NoHoleColumnCount + HoleRandAdj.GetRandValue();
                }
                else
                {
                    holeIndex = NoHoleColumnCount + HoleRandAdj.GetRandValue();
                    HolePositions.Add(holeIndex);

                    holeIndex = HolePositions[HoleIndex];
                    HoleIndex++;
                }

                for (int i = 0; i < currentLine.Length; i++)
                {
                    if (i == holeIndex)
                    {
                        currentLine[i] = NoneBlock;
                        continue;
                    }

                    currentLine[i] = new BlockData
                    {
                        Location = new Point(x + BlockData.BlockSize.Width * i,
                         y + BlockData.BlockSize.Height * index),
                        BlockColor = BlockColor.Metal
                    };
                }
            }
        }

        /// <summary>
        /// Moves every block's pixel position up by y pixels without touching grid indices;
        /// ResetData uses it for an instant shift and the state machine for a per-frame slide.
        /// </summary>
        private void SlideUpBlocks(int y)
        {
            foreach (var line in Blocks)
                foreach (var block in line)
                    block.Location
                        = new PointF(block.Location.X, block.Location.Y - y);
        }

        /// <summary>
        /// Converts a grid index (column, row) to the pixel position of that cell, with row 0 being
        /// the top hidden row.
        /// </summary>
        private Point IndexToLocation(Point pt) =>
            new Point
            (BlocksOrigin.X + BlockData.BlockSize.Width * pt.X,
            BlocksOrigin.Y + BlockData.BlockSize.Height * pt.Y);

        public int IndexToLocationY(int y) =>
            BlocksOrigin.Y + BlockData.BlockSize.Height * y;
        /// <summary>
        /// Enables control and takes the first mino from the next queue; call after ResetData.
        /// </summary>
        public void Start()
        {
            IsControlable = true;

            MinoMng.UpdateNext();
            NowGameData.AppearedMinos.Add(ControlMino.Type);
            CpuAssistMng?.UpdateCpuAssist();
        }

        /// <summary>
        /// Hard drop. It is rejected while not controllable, while the ghost Y equals −1000f,
        /// within 10 frames of the last hard drop when the interval is enabled, or once landing has
        /// begun. canShift leaves 20 frames of lock delay; otherwise LandingCount is set to the
        /// maximum, so the mino locks as soon as UpdateData finds it resting on the ghost.
        /// </summary>
        public void HardDropGravity(bool hasDamage, bool canShift)
        {
            if (!IsControlable ||
                ControlMino.GhostLocation.Y == -1000f ||
                (EnabledHardDropInterval && HardDropInterval < 10) ||
                0 < LandingCount)
            {
                return;
            }
            HardDropInterval = 0;

            // Sets the fall offset to the ghost row, in the same form UpdateData writes when
            // snapping a landed mino.
            MinoMng.ControlMinoY = ControlMino.GhostLocation.Y - MinoMng.ControlMinoStartLocation.Y;
            LandingCount = canShift ? 20 : MaxLandingCount;

            IsMinoDamage = hasDamage;
            // With damage, the drop is measured from the current Y for SetMinoDamage. The replay
            // code distinguishes all four combinations of damage and shift.
            if (IsMinoDamage)
            {
                HasGhostUpdate = true;
                ControlMino.DroppingStart = ControlMino.Location.Y;
                AddReplayCode(canShift ? ControlCode.HardDrop : ControlCode.QuickHardDrop);
            }
            else
            {
                AddReplayCode(canShift ? ControlCode.ZeroHardDrop : ControlCode.ZeroQuickHardDrop);
            }
        }

        /// <summary>
        /// Soft drop, called once per frame while held. Each call adds 0.6 to the fall
        /// acceleration, and a soft drop started without pending damage begins a new damage
        /// measurement from the current height.
        /// </summary>
        public void DropGravity()
        {
            if (!IsControlable)
            {
                DropGravityCancel();
                return;
            }
            if (LandingCount != 0)
                return;

            MinoMng.Acceleration += GravityAcceleration;
            if (IsMinoDamage)
                HasGhostUpdate = true;
            else
            {
                ControlMino.DroppingStart = ControlMino.Location.Y;
                IsMinoDamage = true;
                MinoMoveSound.Play();
            }
            AddReplayCode(ControlCode.SoftDrop);
        }

        /// <summary>
        /// Releases the soft drop: acceleration returns to 0.25 × FallingSpeed and any pending
        /// impact damage is dropped.
        /// </summary>
        public void DropGravityCancel
            ()
        {
            MinoMng.Acceleration = BaseAcceleration * FallingSpeed;
            IsMinoDamage = false;
        }

        /// <summary>
        /// Moves one column, and the move is kept only if CheckMinoCoordinate accepts it. While
        /// landed, a shift restarts 20 frames of lock delay and counts toward MaxLandingShiftCount.
        /// The move also works while not controllable; then only the sound is skipped.
        /// </summary>
        public void MoveShift(bool isRight)
        {
            if (ControlMino == null)
                return;

            var beforePoint = ControlMino.Location;
            var shift = BlockData.BlockSize.Width * (isRight ? 1 : -1);
            ControlMino.Location = new PointF(
                ControlMino.Location.X + shift, ControlMino.Location.Y);

            if (CheckMinoCoordinate())
            {
                if (0 < LandingCount)
                {
                    LandingCount = 20;
                    LandingShiftCount++;
                }

                HasGhostUpdate = true;
                AddReplayCode(isRight ? ControlCode.Right : ControlCode.Left);
                if (IsControlable)
                    MinoMoveSound.Play();

            }
            else
            {
                ControlMino.Location = beforePoint;
            }
        }

        /// <summary>
        /// Rotates and then kicks off the walls. It first steps right until no block is left of
        /// column 0; if no step was needed, it steps left until none is past the last column. If
        /// the kicked position still collides, both the kick and the rotation are undone.
        /// Successful rotations are counted in NowGameData, which gates the no-rotate combo record.
        /// </summary>
        public void Rotate(bool isRight)
        {
            if (!EnabledRotate || ControlMino == null)
                return;

            if (isRight)
                ControlMino.RotateRight();
            else
                ControlMino.RotateLeft();

            int shift = 0;
            while (true)
            {
                if (CheckMinoForWall(false))
                    break;

                ControlMino.Location = new PointF(ControlMino.Location.X + BlockData.BlockSize.Width, ControlMino.Location.Y);
                shift++;
            }
            if (shift == 0)
            {
                while (true)
                {
                    if (CheckMinoForWall(true))
                        break;

                    ControlMino.Location = new PointF(ControlMino.Location.X - BlockData.BlockSize.Width, ControlMino.Location.Y);
                    shift--;
                }
            }

            if (CheckMinoCoordinate())
            {
                HasGhostUpdate = true;
                NowGameData.RotateCount++;
                AddReplayCode(isRight ? ControlCode.RightRotate : ControlCode.LeftRotate);
                if (IsControlable)
                    MinoMoveSound.Play();
            }
            else
            {
                if (shift != 0)
                    ControlMino.Location = new PointF(ControlMino.Location.X - BlockData.BlockSize.Width * shift, ControlMino.Location.Y);
                if (isRight)
                    ControlMino.RotateLeft();
                else
                    ControlMino.RotateRight();
            }
        }

        /// <summary>
        /// Checks one wall only: with isRight it fails when any block reaches column AllColumnCount
        /// or beyond, and otherwise when any block is left of column 0. A mino above grid row 0
        /// always fails.
        /// </summary>
        private bool CheckMinoForWall(bool isRight)
        {
            float indexX = (ControlMino.Location.X - BlocksOrigin.X) / BlockData.BlockSize.Width;
            float indexY = (ControlMino.Location.Y - BlocksOrigin.Y) / BlockData.BlockSize.Height;

            if (indexY < 0)
                return false;

            for (int i = 0; i < ControlMino.PoolPlacement.Length; i++)
            {
                if (!ControlMino.Blocks[i].IsNone)
                {
                    int x = (int)(indexX + ControlMino.PoolPlacement[i].X);
                    if (isRight ? AllColumnCount <= x : x < 0)
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Collision test for the current pixel position, converted to fractional grid indices.
        /// </summary>
        private bool CheckMinoCoordinate()
        {
            float indexX = (ControlMino.Location.X - BlocksOrigin.X) / BlockData.BlockSize.Width;
            float indexY = (ControlMino.Location.Y - BlocksOrigin.Y) / BlockData.BlockSize.Height;

            // 透明状態で頭がはみ出していたら動かせない
            if (indexY < 0)
                return false;

            // When the mino sits between rows, its blocks also overlap the row below, so that cell
            // must also be inside the grid and empty.
            bool isYZero = (int)(ControlMino.Location.Y - BlocksOrigin.Y) % BlockData.BlockSize.Height == 0;

            for (int i = 0; i < ControlMino.PoolPlacement.Length; i++)
            {
                if (!ControlMino.Blocks[i].IsNone)
                {
                    int x = (int)(indexX + ControlMino.PoolPlacement[i].X);
                    int y = (int)(indexY + ControlMino.PoolPlacement[i].Y);

                    if (x < 0 ||
                        AllColumnCount <= x ||
                        y < 0 ||
                        Blocks.Count <= y ||
                        !Blocks[y][x].IsNone ||
                        !isYZero && Blocks.Count <= y + 1 ||
                        !isYZero && !Blocks[y + 1][x].IsNone)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Advances one frame. Without control it steps the clear-and-fall state machine and, on
        /// the frame control returns, finishes the turn; with control it moves the mino, tracks
        /// landing and locks it.
        /// </summary>
        public void UpdateData()
        {
            FrameCount++;
            HardDropInterval++;
            IsJammingAddFrame = false;
            IsFallingJammingFrame = false;
            SendingJammingScore = 0;

            ExSkill.Update();

            if (!IsControlable)
            {
                UpdateComboBlocks();

                // Re-checked because UpdateComboBlocks may have returned control during this call,
                // so the rest runs once per turn.
                if (IsControlable)
                {
                    IsComboFinishFrame = true;
                    AddScoreFromChainBonus();
                    if (IsMatchMode)
                    {
                        // Unlock times at 60 frames per second: RareMino at 30 s, Pentomino at 60
                        // s, SRareMino and Hexomino at 90 s, and URareMino at 120 s.
                        MinoMng.RareMino = 1800 <= FrameCount;
                        MinoMng.Pentomino = 3600 <= FrameCount;
                        MinoMng.SRareMino = 5400 <= FrameCount;
                        MinoMng.Hexomino = 5400 <= FrameCount;
                        MinoMng.URareMino = 7200 <= FrameCount;
                    }
                    MinoMng.UpdateNext();
                    if (ControlMino != null)
                        NowGameData.AppearedMinos.Add(ControlMino.Type);
                    NowGameData.TotalMino++;
                    CpuAssistMng?.UpdateCpuAssist();
                    // CheckGameover runs after the next mino is taken, so a missing next mino also
                    // ends the game.
                    UpdateComboData();
                    CheckGameover();
                    ResetGhostLocation();
                }
            }
            else
            {
                // The ghost is recomputed only when something has set HasGhostUpdate.
                MinoMng.FallMino();
                SetGhostLocation();

                JammingMng.UpdateGraceTimeLimit();

                // The mino has landed when it has reached or passed its ghost, and it is snapped
                // to the ghost row.
                if (ControlMino.GhostLocation.Y <= ControlMino.Location.Y)
                {
                    LandingCount++;
                    MinoMng.ControlMinoY = ControlMino.GhostLocation.Y - MinoMng.ControlMinoStartLocation.Y;
                    ControlMino.Location =
                        new PointF(ControlMino.Location.X, ControlMino.GhostLocation.Y);

                    // A bomb explodes instead of dealing impact damage and locks at once; the
                    // blast itself plays out in ComboScene 0.
                    if (ControlMino.Color == BlockColor.Bomb)
                    {
                        IsExplosion = true;
                        ExplosionFrame = 0;
                        ExplosionImage.Alpha = 0;
                        LandingCount = MaxLandingCount;
                        BombSound.Play();
                    }
                    else if (IsMinoDamage)
                    {
                        // Impact damage is dealt once per drop. If every block of the mino was
                        // crushed, it locks at once.
                        IsMinoDamage = false;
                        if (!SetMinoDamage())
                            LandingCount = MaxLandingCount;
                    }
                    else if (IsDropSound)
                    {
                        PlayDropBlockSound(0);
                    }
                    // Landing always ends a soft drop.
                    DropGravityCancel();


                    // Locks after 40 resting frames or 20 landed shifts, whichever comes first;
                    // the chain and combo counters restart for the new turn.
                    if (MaxLandingCount <= LandingCount ||
                       MaxLandingShiftCount <= LandingShiftCount)
                    {
                        LandingCount = 0;
                        LandingShiftCount = 0;

                        FixControlMino();

                        ComboScene = 0;
                        ChainCount = 0;
                        ComboCount = -1;

                        MinoMng.HoldNext();
                        JammingMng.DecrementGraceCount();
                        IsControlable = false;
                    }
                }
                else
                {
                    // Leaving the ghost resets the lock delay and shift count and re-arms the
                    // landing sound.
                    IsDropSound = true;
                    LandingCount = 0;
                    LandingShiftCount = 0;
                }
            }
        }

        /// <summary>
        /// Counts revival frames after game over when AutoRevival is on; the total wait is
        /// NeedsRevivalFrame + 60. It returns true on exactly the frame the wait ends and false
        /// otherwise, including on every later call. With the default 180 the text reads 4 for the
        /// first 60 frames, which DrawBlocks keeps hidden, then 3, 2 and 1; a tick plays whenever
        /// waitTime reaches a positive multiple of 60.
        /// </summary>
        public bool WaitRevival()
        {
            if (!IsGameover || !AutoRevival)
                return false;

            if (NeedsRevivalFrame + RevivalStartFrame == WaitRevivalFrame)
                return false;
            WaitRevivalFrame++;
            var waitTime = NeedsRevivalFrame + RevivalStartFrame - WaitRevivalFrame;

            // For example, waitTime 179 gives 179 / 60 + 1 = 3.
            var revivalCount = (waitTime / RevivalStartFrame) + 1;
            RevivalCountText.DrawingString = $"{revivalCount}";
            RevivalCountText.SetCenter(RevivalReadyText.Y + RevivalReadyText.Height);

            if (waitTime == 0)
                return true;

            if (waitTime % RevivalStartFrame == 0)
                RevivalCountSound.Play();
            return false;
        }

        /// <summary>
        /// Forces a ghost recalculation for a freshly taken mino.
        /// </summary>
        private void ResetGhostLocation()
        {
            HasGhostUpdate = true;
            SetGhostLocation();
        }
        /// <summary>
        /// Moves a probe down one row at a time from the mino's row until some block would leave
        /// the grid or hit a filled cell; the last free row is the ghost. It also collects
        /// AssistBlocks, the blocks the landing would affect, and does nothing while the mino is
        /// above grid row 0.
        /// </summary>
        private void SetGhostLocation()
        {
            if (!HasGhostUpdate || ControlMino == null)
                return;

            int x = (int)((ControlMino.Location.X - BlocksOrigin.X) / BlockData.BlockSize.Width);
            int y = (int)((ControlMino.Location.Y - BlocksOrigin.Y) / BlockData.BlockSize.Height);

            if (y < 0)
                return;

            int beforeY = y;
            bool isLanding = true;
            while (true)
            {
                y++;

                for (int i = 0; i < ControlMino.PoolPlacement.Length; i++)
                {
                    if (!ControlMino.Blocks[i].IsNone)
                    {
                        var pt = ControlMino.PoolPlacement[i];
                        int tmpY = y + pt.Y;
                        int tmpX = x + pt.X;

                        if (Blocks.Count <= tmpY || !Blocks[tmpY][tmpX].IsNone)
                        {
                            isLanding = false;
                            break;
                        }
                    }
                }

                if (!isLanding)
                {
                    break;
                }
                beforeY = y;
            }
            // For each mino block, walks down the column under the ghost through the filled cells
            // and marks the non-metal ones. At the first empty cell below that stack, it also
            // marks coloured blocks left and right of the stack's lowest cell, and the walk stops
            // at the grid bottom.
            AssistBlocks.Clear();
            for (int i = 0; i < ControlMino.PoolPlacement.Length; i++)
            {
                if (!ControlMino.Blocks[i].IsNone)
                {
                    var pt = ControlMino.PoolPlacement[i];
                    int tmpX = x + pt.X;
                    int tmpY = beforeY + pt.Y + 1;
                    while (true)
                    {
                        if (Blocks.Count <= tmpY || Blocks[tmpY][tmpX].IsNone)
                            break;
                        if (!Blocks[tmpY][tmpX].IsMetal)
                            AssistBlocks.Add(Blocks[tmpY][tmpX]);
                        tmpY++;
                        if (Blocks.Count <= tmpY)
                            break;
                        if (!Blocks[tmpY][tmpX].IsNone)
                            continue;

                        if (0 < tmpX)
                        {
                            var block = Blocks[tmpY - 1][tmpX - 1];
                            if (block.IsColor)
                                AssistBlocks.Add(block);
                        }

                        if (tmpX < AllColumnCount - 1)
                        {
                            var block = Blocks[tmpY - 1][tmpX + 1];
                            if (block.IsColor)
                                AssistBlocks.Add(block);
                        }
                        break;
                    }
                }
            }

            // Clearing HasGhostUpdate lets later frames reuse this result.
            ControlMino.GhostLocation = new PointF(ControlMino.Location.X, IndexToLocationY(beforeY));

            HasGhostUpdate = false;
        }

        /// <summary>
        /// Impact damage on landing. damage is the number of live mino blocks, dropDist is the
        /// pixels fallen since DroppingStart, and contactCount is the live blocks resting on a
        /// filled cell or the floor. Each contacting block loses damage × dropDist / contactCount
        /// HP, and the same value is passed into the pool below each contact; for example, 4 blocks
        /// dropped 200 px onto 2 contacts lose 400 each. Returns false if no mino block survived.
        /// </summary>
        private bool SetMinoDamage()
        {
            int damage = ControlMino.Blocks.Count(block => !block.IsNone);

            float dropDist = ControlMino.Location.Y - ControlMino.DroppingStart;
            int contactCount = 0;
            int indexX = (int)((ControlMino.Location.X - BlocksOrigin.X) / BlockData.BlockSize.Width);
            int indexY = (int)((ControlMino.Location.Y - BlocksOrigin.Y) / BlockData.BlockSize.Height);

            var contactBlocks = new List<BlockData>();
            List<Point> places = new List<Point>();
            int noneCount = 0;
            for (int i = 0; i < ControlMino.PoolPlacement.Length; i++)
            {
                if (ControlMino.Blocks[i].IsNone)
                {
                    noneCount++;
                    continue;
                }
                int x = indexX + ControlMino.PoolPlacement[i].X;
                int y = indexY + ControlMino.PoolPlacement[i].Y + 1;
                if (Blocks.Count <= y || !Blocks[y][x].IsNone)
                {
                    contactCount++;
                    contactBlocks.Add(ControlMino.Blocks[i]);
                    places.Add(new Point(x, y));
                }
            }
            int damageValue = (int)(damage * dropDist / contactCount);

            foreach (var contactBlock in contactBlocks)
            {
                contactBlock.DecreaseHP(damageValue);
                if (contactBlock.IsNone)
                {
                    NowGameData.CrushBlock++;
                    noneCount++;
                }
            }


            places.ForEach(place =>
            {
                SetDamageWave(place, damageValue);
            });

            // 接地時のSEも鳴らす
            PlayDropBlockSound(dropDist);

            // noneCount holds both the blocks that were empty before and those just crushed.
            return noneCount < ControlMino.PoolPlacement.Length;
        }

        /// <summary>
        /// When set, drop sounds are computed but not played.
        /// </summary>
        public bool IsSettingMode { get; set; }
        /// <summary>
        /// Volume grows with drop height up to a cap of ten block heights: 2.55 × (50 + 0..50) ×
        /// VolumeRate. At rate 1, a plain landing plays at 127 and a drop of half the cap at 191.
        /// </summary>
        private void PlayDropBlockSound(float height)
        {
            IsDropSound = false;

            int maxHeight = BlockData.BlockSize.Height * AllColumnCount;
            int volume = maxHeight < height ? 50
                : (int)(50f * (height / maxHeight));
            DropBlockSound.Volume = (int)(2.55f * (50 + volume) * VolumeRate);
            if (!IsSettingMode)
                DropBlockSound.Play();
        }

        /// <summary>
        /// Spreads impact damage below a contact cell. The start cell takes full damage, then the
        /// walk continues down only while the next cell is empty and stops at the first filled cell
        /// or the floor. Reaching the floor skips the side damage; otherwise the cells left and
        /// right in the row just above the stopping point take half damage, so 401 becomes 200.
        /// </summary>
        private void SetDamageWave(Point startPlace, int damage)
        {
            int x = startPlace.X;
            int y = startPlace.Y;

            do
            {
                if (Blocks.Count <= y)
                    return;

                if (!Blocks[y][x].IsNone)
                {
                    Blocks[y][x].DecreaseHP(damage);
                    if (Blocks[y][x].IsNone) ++NowGameData.CrushBlock;
                }

                y++;
                if (Blocks.Count <= y)
                    return;
            }
            while (Blocks[y][x].IsNone);

            if (0 < x && !Blocks[y - 1][x - 1].IsNone)
            {
                Blocks[y - 1][x - 1].DecreaseHP(damage / 2);
                if (Blocks[y - 1][x - 1].IsNone) ++NowGameData.CrushBlock;
            }

            if (x < AllColumnCount - 1 && !Blocks[y - 1][x + 1].IsNone)
            {
                Blocks[y - 1][x + 1].DecreaseHP(damage / 2);
                if (Blocks[y - 1][x + 1].IsNone) ++NowGameData.CrushBlock;
            }
        }

        /// <summary>
        /// Places the mino's live blocks into the grid as the same objects, so their HP and colour
        /// carry over, and remembers their cells for a possible explosion.
        /// </summary>
        private void FixControlMino()
        {
            int indexX = (int)((ControlMino.Location.X - BlocksOrigin.X) / BlockData.BlockSize.Width);
            int indexY = (int)((ControlMino.Location.Y - BlocksOrigin.Y) / BlockData.BlockSize.Height);

            var fixedBlockLocations = new List<Point>();
            for (int i = 0; i < ControlMino.PoolPlacement.Length; i++)
            {
                if (!ControlMino.Blocks[i].IsNone)
                {
                    int x = indexX + ControlMino.PoolPlacement[i].X;
                    int y = indexY + ControlMino.PoolPlacement[i].Y;
                    Blocks[y][x] = ControlMino.Blocks[i];
                    fixedBlockLocations.Add(new Point(x, y));
                }
            }
            FixedBlockLocations = fixedBlockLocations.ToArray();
        }

        /// <summary>
        /// State machine for everything between a lock and the next mino, taking one step per
        /// frame; some steps call it again, so several run in one frame. Scene 0 is the explosion
        /// or the line check with scoring, 1 fades cleared lines, 2 slides in forced metal, 3
        /// settles floating blocks in the grid, and 4 animates their fall and returns to 0. Scene 5
        /// refills metal, 6 slides the refill in and returns control, 7 adds jamming rows, and 8
        /// fades them in before they fall through 3.
        /// </summary>
        private void UpdateComboBlocks()
        {
            switch (ComboScene)
            {
                case 0:
                    // While IsExplosion is set, scene 0 only advances the blast; DrawExplosion
                    // clears the flag when its fade-out ends, so line checking waits on the
                    // drawing side.
                    if (IsExplosion)
                        SetExplosion();
                    else
                    {
                        CheckCompletedLines(true);
                        UpdateComboCount();
                        AddSpeedLineScore();
                        AddScore();
                        ComboScene = 1;
                        UpdateComboBlocks();
                    }
                    break;

                case 1:
                    if (FadeoutLine())
                    {
                        ComboScene = IsForcedAddingMetal ? 2 : 3;
                        UpdateComboBlocks();
                    }
                    break;

                case 2:
                    SlideUpBlocks(RecentAddingMetalCount);
                    // Sliding ends when the bottom row's first cell reaches its grid pixel row.
                    if (Blocks[Blocks.Count - 1][0].Location.Y == IndexToLocationY(Blocks.Count - 1))
                    {
                        RecentAddingMetalCount = 0;
                        ComboScene = 3;
                    }
                    break;

                case 3:
                    // SetFallingBlocks moves floating blocks in the grid at once and leaves their
                    // pixel positions behind. CheckCompletedLines then finds lines formed in the
                    // settled grid, so the fall spares those rows from damage.
                    if (SetFallingBlocks())
                    {
                        ChainCount++;
                        NowGameData.TotalChain++;
                        if (NowGameData.MaxChain < ChainCount) NowGameData.MaxChain = ChainCount;
                        IsChainFrame = true;
                        BlocksAcceleration = 0f;
                        ComboScene = 4;
                        CheckCompletedLines(false);
                        UpdateComboBlocks();
                    }
                    else
                    {
                        ComboScene = 5;
                    }
                    break;

                case 4:
                    if (FallBlocks())
                    {
                        ComboScene = 0;
                    }
                    break;

                // With nothing left to drop, the turn ends. Metal is first topped up to
                // MetalLineHight, and jamming arrives only when the grace count is zero and no
                // metal was added.
                case 5:
                    if (EnabledAddingMetal)
                        AddMetalBlocks();
                    if (0 < RecentAddingMetalCount)
                    {
                        ComboScene = 6;
                        UpdateComboBlocks();
                    }
                    else if (JammingMng.GraceCount == 0)
                    {
                        ComboScene = 7;
                        UpdateComboBlocks();
                    }
                    else
                    {
                        IsControlable = true;
                    }
                    break;

                case 6:
                    SlideUpBlocks(RecentAddingMetalCount);
                    if (Blocks[Blocks.Count - 1][0].Location.Y == IndexToLocationY(Blocks.Count - 1))
                    {
                        RecentAddingMetalCount = 0;
                        IsControlable = true;
                    }
                    break;

                case 7:
                    SetJammingBlocks();
                    if (0 < RecentAddingJammingCount)
                    {
                        IsFallingJammingFrame = true;
                        // Set to −1 so the increment in scene 3 brings a jamming fall to chain 0.
                        ChainCount = -1;
                        ComboScene = 8;
                        UpdateComboBlocks();
                    }
                    else
                    {
                        IsControlable = true;
                    }
                    break;

                case 8:
                    if (FadeInJammingBlocks())
                    {
                        IsFallJammingBlock = true;
                        ComboScene = 3;
                    }
                    break;
            }
        }

        /// <summary>
        /// Waits 30 frames, then destroys each locked bomb block and damages coloured blocks within
        /// 5 cells of it in each direction, not counting the metal rows at the bottom. Damage is (6
        /// − distance) × 100 rounded down: 500 next to it, 458 diagonally and 100 at five cells
        /// away; at six or more it is skipped. Frames after ExplosionFrame passes 30 do nothing.
        /// </summary>
        private void SetExplosion()
        {
            ExplosionFrame++;
            if (ExplosionFrame != 30)
                return;

            foreach (var location in FixedBlockLocations)
            {
                var tmpBlock = Blocks[location.Y][location.X];
                tmpBlock.DecreaseHP(tmpBlock.BlockHP);

                int startX = location.X - 5;
                int endX = location.X + 6;
                int startY = location.Y - 5;
                int endY = location.Y + 6;
                if (startX < 0)
                    startX = 0;
                if (AllColumnCount < endX)
                    endX = AllColumnCount;
                if (startY < 0)
                    startY = 0;
                if (Blocks.Count - MetalLineHight < endY)
                    endY = Blocks.Count - MetalLineHight;

                for (int x = startX; x < endX; x++)
                {
                    for (int y = startY; y < endY; y++)
                    {
                        BlockData tmp = Blocks[y][x];
                        if (tmp.IsColor)
                        {
                            int currentXDif = Math.Abs(location.X - x);
                            int currentYDif = Math.Abs(location.Y - y);
                            double v = Math.Sqrt(Math.Pow(currentXDif, 2) + Math.Pow(currentYDif, 2));
                            var d = (int)((6 - v) * 0.2f * 500);

                            if (0 < d)
                                tmp.DecreaseHP(d);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Collects completed rows. A full row counts if coloured lines are enabled or if it
        /// contains metal. After a fall in a chain, a completed metal row either triggers a Boost
        /// delete, when its rightmost non-metal block is Boost, or flood-fills same-coloured blocks
        /// from that block into LineIncludingBlocks. The glow colour comes from a coloured block
        /// found after metal in the row.
        /// </summary>
        private void CheckCompletedLines(bool isFalled)
        {
            var indices = new List<int>();
            var lineIncludeBlocks = new HashSet<Point>();
            DeletingJammingCount = 0;
            IsBoostDelete = false;
            HasMetalLine = false;
            for (int y = 0; y < Blocks.Count; y++)
            {
                bool isCompleted = true;
                bool isMetalLine = false;
                int lineIncCheckIndex = 0;
                for (int x = 0; x < Blocks[x].Length; x++)
                {
                    BlockData currentBlock = Blocks[y][x];
                    if (currentBlock.IsNone)
                    {
                        isCompleted = false;
                        break;
                    }
                    else if (currentBlock.IsMetal)
                    {
                        isMetalLine = true;
                    }
                    else
                    {
                        lineIncCheckIndex = x;
                        if (isMetalLine)
                        {
                            var color = currentBlock.BlockRectColor.Clone();
                            color.A = 255;
                            LineEffectRect.RectangleColor = color;
                        }
                    }
                }
                if (isCompleted && (EnabledColorLine | isMetalLine))
                {
                    indices.Add(y);
                    if (isFalled && isMetalLine && 0 < ChainCount && LineIncludeEnabled)
                    {
                        HasMetalLine = true;
                        if (Blocks[y][lineIncCheckIndex].BlockColor == BlockColor.Boost)
                        {
                            IsBoostDelete = true;
                            ComboBoostSound.Play();
                        }
                        else
                            CheckSameColorBlocks(lineIncCheckIndex, y, lineIncludeBlocks);
                    }
                }
            }
            CompletedLineIndices = indices.ToArray();
            LineIncludingBlocks = lineIncludeBlocks.ToArray();
        }

        /// <summary>
        /// Recursive flood fill over the four neighbours with the same BlockColor. The set doubles
        /// as the visited check, and the jamming blocks reached are counted for the attack
        /// calculation.
        /// </summary>
        private void CheckSameColorBlocks(int x, int y, HashSet<Point> blocks)
        {
            BlockData checkBlock = Blocks[y][x];
            int count = blocks.Count;
            blocks.Add(new Point(x, y));
            if (count == blocks.Count)
                return;

            if (checkBlock.IsJamming)
                DeletingJammingCount++;

            if (0 < x && checkBlock.BlockColor == Blocks[y][x - 1].BlockColor)
                CheckSameColorBlocks(x - 1, y, blocks);
            if (x < AllColumnCount - 1 && checkBlock.BlockColor == Blocks[y][x + 1].BlockColor)
                CheckSameColorBlocks(x + 1, y, blocks);

            if (0 < y && checkBlock.BlockColor == Blocks[y - 1][x].BlockColor)
                CheckSameColorBlocks(x, y - 1, blocks);
            if (y < WholePoolHight - 1 && checkBlock.BlockColor == Blocks[y + 1][x].BlockColor)
                CheckSameColorBlocks(x, y + 1, blocks);
        }
        /// <summary>
        /// A clear before any chain starts ComboCount at 0; each clear after a fall plays the combo
        /// sound for the current count and then increments it. For example, a lock that clears a
        /// line gives 0, and two later chain clears give 1 and then 2.
        /// </summary>
        private void UpdateComboCount()
        {
            if (CompletedLineIndices.Length != 0)
            {
                if (0 < ChainCount)
                {
                    if (ComboCount == -1)
                        ComboCount = 0;

                    LineSound.PlayLineSound(ComboCount);
                    ComboCount++;
                    if (NowGameData.MaxCombos < ComboCount)
                        NowGameData.MaxCombos = ComboCount;
                    if (NowGameData.RotateCount == 0 && NowGameData.NoRotateMaxCombos < ComboCount)
                        NowGameData.NoRotateMaxCombos = ComboCount;
                }
                else
                {
                    ComboCount = 0;
                    LineSound.PlaySingleLineSound();
                }
            }
        }

        /// <summary>
        /// Lines cleared within the first 3600 frames also count as speed lines.
        /// </summary>
        private void AddSpeedLineScore()
        {
            NowGameData.Lines += CompletedLineIndices.Length;
            if (FrameCount <= 3600) // 1分間
                NowGameData.SpeedLines += CompletedLineIndices.Length;
        }

        /// <summary>
        /// Score is lines × (ChainCount + 1) × 10 + included blocks − 1, where the −1 removes the
        /// start block counted in LineIncludingBlocks. For example, 2 lines at chain 1 with 5
        /// included blocks give 44, one plain line gives 9, and no line gives −1, which adds
        /// nothing.
        /// </summary>
        private void AddScore()
        {
            RecentAddingScore =
                CompletedLineIndices.Length * (ChainCount + 1) *
                AllColumnCount
                + LineIncludingBlocks.Length - 1;
            if (0 < RecentAddingScore)
            {
                IsAddingScoreFrame = true;
                NowGameData.Score += RecentAddingScore;

                if (IsMatchMode)
                {
                    IsJammingAddFrame = true;
                    // In a match, scoring also charges ExSkill once JammingMng.JammingScore is at
                    // least 100 and computes this frame's outgoing attack.
                    if (100 <= JammingMng.JammingScore)
                        ExSkill.Charge();
                    SendingJammingScore
                        = JammingMng.CalcJammingScore(
                            ComboCount,
                            LineIncludingBlocks.Length - 1,
                            DeletingJammingCount,
                            IsBoostDelete,
                            FrameCount);
                }
            }
        }

        /// <summary>
        /// A bonus of ChainCount squared is added when the turn ends; for example, 3 chains give 9.
        /// </summary>
        private void AddScoreFromChainBonus()
        {
            RecentAddingScore = ChainCount * ChainCount;
            if (0 < RecentAddingScore)
            {
                IsAddingScoreFrame = true;
                NowGameData.Score += RecentAddingScore;
            }
        }

        /// <summary>
        /// FewMinoCombos is written only while it still holds −1, recording how many minos it took
        /// to first reach a 10 combo.
        /// </summary>
        private void UpdateComboData()
        {
            if (10 <= ComboCount)
            {
                ++NowGameData.Combo10Count;
                if (NowGameData.FewMinoCombos == -1) NowGameData.FewMinoCombos = NowGameData.TotalMino;
                if (20 <= ComboCount)
                {
                    ++NowGameData.Combo20Count;
                    if (30 <= ComboCount) ++NowGameData.Combo30Count;
                }
            }
        }

        /// <summary>
        /// Takes one fade step per call and returns true when the clear is done; with nothing to
        /// clear and no chain it ends at once. Alpha falls by 15 × ChainSpeed, so at speed 1 it
        /// takes 17 calls from 255. At the end, cleared rows, included blocks and crushed blocks
        /// have their colour set to None.
        /// </summary>
        private bool FadeoutLine()
        {
            if (ChainCount == 0 && DeletingBlocks.Count == 0 && CompletedLineIndices.Length == 0)
                return true;

            LineAlpha -= 15 * ChainSpeed;
            if (CompletedLineIndices.Length != 0)
                if (IsLineBlendAdd)
                {
                    LineBlend += 30 * ChainSpeed;
                    IsLineBlendAdd = LineBlend < 255;
                }
                else
                    LineBlend -= 30 * ChainSpeed;

            if (LineAlpha <= 0)
            {
                LineAlpha = 255;
                LineBlend = 0;
                IsLineBlendAdd = true;

                foreach (int index in CompletedLineIndices)
                    for (int x = 0; x < AllColumnCount; x++)
                        Blocks[index][x].BlockColor = BlockColor.None;

                foreach (Point loc in LineIncludingBlocks)
                    Blocks[loc.Y][loc.X].BlockColor = BlockColor.None;

                if (0 < ComboCount && CompletedLineIndices.Length != 0 && LineIncludingBlocks.Length != 0)
                    NowGameData.LineIncludeBlock += LineIncludingBlocks.Length - 1;

                foreach (Point loc in DeletingBlocks)
                    Blocks[loc.Y][loc.X].BlockColor = BlockColor.None;

                NowGameData.CrushBlock += DeletingBlocks.Count;
                DeletingBlocks.Clear();

                // If the bottom row no longer starts with metal, a full set of MetalLineHight
                // metal rows is appended and the top MetalLineHight rows are dropped, keeping
                // WholePoolHight rows; scene 2 then slides the new rows in.
                if (EnabledAddingMetal)
                {
                    IsForcedAddingMetal =
                        0 < MetalLineHight &&
                        Blocks[Blocks.Count - 1][0].BlockColor != BlockColor.Metal;
                    if (IsForcedAddingMetal)
                    {
                        RecentAddingMetalCount = MetalLineHight;
                        AddMetalBlocks(RecentAddingMetalCount);
                        var tmp = Blocks.GetRange(MetalLineHight, WholePoolHight);
                        Blocks.Clear();
                        Blocks.AddRange(tmp);
                    }
                }

                return true;
            }

            foreach (int index in CompletedLineIndices)
            {
                foreach (BlockData tmp in Blocks[index])
                    tmp.Alpha = LineAlpha;

                var block = Blocks[index][0];
                if (block.BlockColor == BlockColor.Metal)
                {
                    // The glow is rendered off-screen only on frames that are drawn, and
                    // LineEffectLocation places it 10 px up and left of the metal row.
                    if (Program.IsDrawingFrame)
                    {
                        SetDrawScreen(LineEffectHandle);
                        ClearDrawScreen();
                        LineEffectRect.DrawBlendAdd();
                        SetDrawScreen(DX_SCREEN_BACK);
                    }
                    LineEffectLocation = new PointF(
                        block.Location.X - 10,
                        block.Location.Y - 10);
                }
            }

            foreach (Point loc in LineIncludingBlocks)
                Blocks[loc.Y][loc.X].Alpha = LineAlpha;
            foreach (Point loc in DeletingBlocks)
                Blocks[loc.Y][loc.X].Alpha = LineAlpha;

            return false;
        }

        /// <summary>
        /// Settles the grid for a chain. Bottom metal rows are found by their column 0, and the top
        /// metal row acts as the base with its hole cell open. Each pass marks the blocks above the
        /// base as floating, lets CheckFixedLayer fix those supported from the base, then moves
        /// every block that still floats one row down and adds 1 to its FallingDistance. Passes
        /// repeat until nothing floats, and the return value tells whether anything moved; pixel
        /// positions are left for FallBlocks to animate.
        /// </summary>
        private bool SetFallingBlocks()
        {
            int startIndex;
            int selectIndex = 0;

            // For example, 30 rows with 10 metal rows give startIndex 20 and bottomTerminalIndex
            // 19. With no metal at the bottom, startIndex becomes Blocks.Count and the bottom row
            // itself is the base.
            for (startIndex = Blocks.Count - 1; startIndex != -1; startIndex--)
            {
                if (!Blocks[startIndex][0].IsMetal)
                    break;
            }
            startIndex++;

            bool isExistsFall = startIndex < Blocks.Count;
            int bottomTerminalIndex = startIndex - 1;

            if (isExistsFall)
            {
                for (int i = 0; i < Blocks[startIndex].Length; i++)
                {
                    var block = Blocks[startIndex][i];
                    if (block.IsNone)
                    {
                        selectIndex = i;
                        block.Layer = BlockLayer.None;
                    }
                    else
                    {
                        block.Layer = BlockLayer.Fixed;
                    }
                }
            }


            // Blocks from the row above bottomTerminalIndex upward start counting fall rows from
            // 0.
            for (int y = bottomTerminalIndex - 1; y != -1; y--)
            {
                foreach (BlockData block in Blocks[y])
                {
                    if (!block.IsNone)
                        block.FallingDistance = 0;
                }
            }
            if (!isExistsFall)
                bottomTerminalIndex--;

            bool retValue = false;
            while (true)
            {
                // A block that has dropped into the hole of the top metal row becomes part of the
                // base.
                if (isExistsFall)
                {
                    if (!Blocks[startIndex][selectIndex].IsNone)
                        Blocks[startIndex][selectIndex].Layer = BlockLayer.Fixed;
                }
                else
                {
                    foreach (BlockData block in Blocks[Blocks.Count - 1])
                        block.Layer = block.IsNone ? BlockLayer.None : BlockLayer.Fixed;
                }

                for (int y = bottomTerminalIndex; y != -1; y--)
                {
                    foreach (BlockData block in Blocks[y])
                        block.Layer = block.IsNone ? BlockLayer.None : BlockLayer.Floating;
                }

                BlockData[] checkLayerLine = isExistsFall ?
                    Blocks[startIndex] :
                    Blocks[Blocks.Count - 1];
                int startBlockY = isExistsFall ?
                    bottomTerminalIndex :
                    Blocks.Count - 2;
                // Support spreads upward from every fixed base cell, starting at the row just
                // above the base.
                for (int x = 0; x < checkLayerLine.Length; x++)
                {
                    if (checkLayerLine[x].Layer == BlockLayer.Fixed)
                        CheckFixedLayer(x, startBlockY);
                }

                // Moves are collected first and applied afterwards, so a block moves at most one
                // row per pass.
                var DownedBlockLocations = new List<Point>();
                for (int y = startIndex - 1; y != -1; y--)
                {
                    for (int x = 0; x < Blocks[y].Length; x++)
                    {
                        BlockData block = Blocks[y][x];
                        if (block.Layer == BlockLayer.Floating)
                        {
                            block.FallingDistance++;
                            DownedBlockLocations.Add(new Point(x, y));
                        }
                    }
                }

                if (DownedBlockLocations.Count == 0)
                    return retValue;


                retValue = true;
                var downedBlocks = new List<BlockData>();
                foreach (var downedPoint in DownedBlockLocations)
                {
                    downedBlocks.Add(Blocks[downedPoint.Y][downedPoint.X]);
                    Blocks[downedPoint.Y][downedPoint.X] = NoneBlock;
                }
                for (int i = 0; i < DownedBlockLocations.Count; i++)
                {
                    Point pt = DownedBlockLocations[i];
                    Blocks[pt.Y + 1][pt.X] = downedBlocks[i];
                }
            }
        }

        /// <summary>
        /// A floating block reached from below becomes fixed and always supports the block above
        /// it. Only if its HP percentage is at least BlockDisconnectParcentage does it also hold
        /// same-coloured side neighbours; with 40, a block at 30% still carries what sits on it but
        /// lets its neighbours fall.
        /// </summary>
        private void CheckFixedLayer(int x, int y)
        {
            BlockData block = Blocks[y][x];
            if (block.Layer != BlockLayer.Floating)
                return;

            block.Layer = BlockLayer.Fixed;
            if (0 < y)
                CheckFixedLayer(x, y - 1);
            if (block.BlockHPPercentage < BlockDisconnectParcentage)
                return;

            if (0 < x)
                CheckFixedLayer(x - 1, y, block.BlockColor);
            if (x < AllColumnCount - 1)
                CheckFixedLayer(x + 1, y, block.BlockColor);
        }
        /// <summary>
        /// Spreads support sideways and downward through one colour: the neighbour must be
        /// floating, of the same colour, not Boost and at or above the HP threshold. From that
        /// block, support continues sideways and down in the colour, and upward with no colour
        /// check.
        /// </summary>
        private void CheckFixedLayer(int x, int y, BlockColor color)
        {
            BlockData block = Blocks[y][x];
            if (block.Layer != BlockLayer.Floating)
                return;

            if (BlockDisconnectParcentage <= block.BlockHPPercentage)
                if (block.BlockColor == color && block.BlockColor != BlockColor.Boost)
                {
                    block.Layer = BlockLayer.Fixed;

                    if (0 < x) CheckFixedLayer(x - 1, y, color);
                    if (x < AllColumnCount - 1) CheckFixedLayer(x + 1, y, color);
                    if (0 < y) CheckFixedLayer(x, y - 1);
                    if (y < WholePoolHight - 1) CheckFixedLayer(x, y + 1, color);
                }
        }

        /// <summary>
        /// Animates settled blocks toward their grid rows. Each frame the step grows by 0.6 ×
        /// ChainSpeed, giving 0.6, 1.2 and 1.8 px at speed 1; a block that would pass its row snaps
        /// to it and deals falling damage. Returns true once no block is left short of its row.
        /// </summary>
        private bool FallBlocks()
        {
            BlocksAcceleration += GravityAcceleration * ChainSpeed;

            bool isTerminated = true;
            bool isFalled = false;

            for (int i = Blocks.Count - 1; i != -1; i--)
            {
                int tmpY = IndexToLocationY(i);
                for (int j = 0; j < Blocks[i].Length; j++)
                {
                    BlockData currentBlock = Blocks[i][j];
                    if (!currentBlock.IsNone)
                        if (currentBlock.Location.Y < tmpY)
                        {
                            float tmpLocation = currentBlock.Location.Y + BlocksAcceleration;
                            if (tmpY < tmpLocation)
                            {
                                isFalled = true;
                                tmpLocation = tmpY;
                                SetFallingDamage(j, i);
                            }
                            else
                            {
                                isTerminated = false;
                            }
                            currentBlock.Location = new PointF(currentBlock.Location.X, tmpLocation);
                        }
                }
            }
            if (isFalled)
            {
                if (IsFallJammingBlock)
                {
                    FallJammingBlockSound.Play();
                    IsFallJammingBlock = false;
                }
                else
                    FallBlockSound.Play();
            }
            return isTerminated;
        }

        /// <summary>
        /// Damage is FallingDistance × BlockSize.Height. It hits the landed block and the
        /// contiguous filled cells below it, except in rows just found complete, and then half
        /// damage goes to the cells left and right of the lowest cell in that stack.
        /// </summary>
        private void SetFallingDamage(int ax, int ay)
        {
            var ydx = ay;
            var damage = Blocks[ay][ax].FallingDistance * BlockData.BlockSize.Height;
            while (ydx < Blocks.Count && !Blocks[ydx][ax].IsNone)
            {
                if (!CompletedLineIndices.Contains(ydx))
                    DecreaseBlockHP(ax, ydx, damage);
                ydx++;
            }

            damage /= 2;
            if (0 < ax && !Blocks[ydx - 1][ax - 1].IsNone)
                DecreaseBlockHP(ax - 1, ydx - 1, damage);

            if (ax < AllColumnCount - 1 && !Blocks[ydx - 1][ax + 1].IsNone)
                DecreaseBlockHP(ax + 1, ydx - 1, damage);
        }

        /// <summary>
        /// A hit that is not lethal, or any hit when crushing is off, lowers HP. A lethal hit with
        /// crushing on instead queues the cell for removal at the next fade, and a metal or Boost
        /// block then takes nothing.
        /// </summary>
        private void DecreaseBlockHP(int x, int y, int damage)
        {
            var cur = Blocks[y][x];
            if (damage < cur.BlockHP || !BlockData.CrushEnabled)
                cur.DecreaseHP(damage);
            else
            {
                if (!cur.IsMetal && !cur.IsBoost)
                    DeletingBlocks.Add(new Point(x, y));
            }
        }

        /// <summary>
        /// Tops the metal back up to MetalLineHight; for example, with 10 wanted and 8 present it
        /// removes 2 rows from the top and appends 2 metal rows. If more than MetalLineHight are
        /// present, the count is negative and nothing changes.
        /// </summary>
        private void AddMetalBlocks()
        {
            int metalCount = 0;
            foreach (BlockData[] line in Blocks)
            {
                if (line[0].BlockColor == BlockColor.Metal)
                    metalCount++;
            }
            RecentAddingMetalCount = MetalLineHight - metalCount;
            for (int i = 0; i < RecentAddingMetalCount; i++)
                Blocks.RemoveAt(0);

            AddMetalBlocks(RecentAddingMetalCount);
        }

        /// <summary>
        /// Writes the rows from JammingMng into the hidden rows just above the visible pool, row 9
        /// first and then upward, replacing whatever was there; scene 3 then drops them.
        /// </summary>
        private void SetJammingBlocks()
        {
            var jammingBlocks = JammingMng.CreateJammingBlocks();
            RecentAddingJammingCount = jammingBlocks.Length;
            for (int y = 0; y < jammingBlocks.Length; y++)
                for (int x = 0; x < AllColumnCount; x++)
                    Blocks[WholePoolHight - PoolHight - 1 - y][x] = jammingBlocks[y][x];
        }

        /// <summary>
        /// Raises alpha by 15 per call and completes on the 18th call, where 270 is clamped to 255,
        /// then resets for the next batch.
        /// </summary>
        private bool FadeInJammingBlocks()
        {
            JammingAlpha += 15;
            bool retValue = false;
            if (255 < JammingAlpha)
            {
                retValue = true;
                JammingAlpha = 255;
            }
            for (int y = 0; y < RecentAddingJammingCount; y++)
                for (int x = 0; x < AllColumnCount; x++)
                    Blocks[WholePoolHight - PoolHight - 1 - y][x].Alpha = JammingAlpha;

            if (retValue)
                JammingAlpha = 0;

            return retValue;
        }

        /// <summary>
        /// Game over when no next mino came out or when any block occupies row 10 + GameoverLine −
        /// 1. GameoverLine 0 checks hidden row 9 and GameoverLine 3 checks the third visible row,
        /// the row whose bottom edge GameoverLineRect marks.
        /// </summary>
        private void CheckGameover()
        {
            if (ControlMino == null)
            {
                IsGameover = true;
                WaitRevivalFrame = 0;
                CpuAssistMng?.Init();
                return;
            }
            int checkLine = WholePoolHight - PoolHight + GameoverLine - 1;
            foreach (var block in Blocks[checkLine])
            {
                if (!block.IsNone)
                {
                    IsGameover = true;
                    WaitRevivalFrame = 0;
                    CpuAssistMng?.Init();
                    return;
                }
            }
        }

        /// <summary>
        /// Pixel Y of the highest block, but never lower than the pool bottom; ChainMng anchors the
        /// chain text at it.
        /// </summary>
        private int GetTopBlockPosition()
        {
            float minUnderY = BlockPoolOrigin.Y + BlockData.BlockSize.Height * PoolHight;
            foreach (BlockData[] lineBlocks in Blocks)
                foreach (BlockData block in lineBlocks)
                    if (!block.IsNone)
                        if (block.Location.Y < minUnderY)
                            minUnderY = block.Location.Y;
            return (int)minUnderY;
        }

        /// <summary>
        /// Draws the pool, then the frame and game-over line over it, then effects and texts. The
        /// one-frame flags are cleared here after use, and DrawExplosion ends an explosion, so the
        /// state machine depends on this being called with showBlocks true.
        /// </summary>
        public void DrawBlocks(bool showBlocks)
        {
            // RectDrawingEnabled is static on BlockData, so it is set to this pool's choice before
            // each draw.
            BlockData.RectDrawingEnabled = BlockRectDrawingEnabled;
            if (showBlocks)
            {
                GameFrame.DrawBack();
                foreach (BlockData[] lineBlocks in Blocks)
                    foreach (BlockData block in lineBlocks)
                        block.Draw();

                if (IsControlable)
                {
                    if (0 < FrameCount)
                    {
                        ControlMino?.DrawGhost(GhostAlpha);
                        ControlMino?.Draw();
                    }

                    if (!IsGameover)
                    {
                        if (CpuAssistMng?.CpuAssistLocations != null)
                        {
                            foreach (Point pt in CpuAssistMng.CpuAssistLandingLocations)
                                BlockData.DrawGuide(pt);
                            foreach (Point pt in CpuAssistMng.CpuAssistLocations)
                                BlockData.DrawFallGuide(pt);
                        }
                    }

                    if (IsMissionMode && MissionGuideEnabled)
                    {
                        if (ControlMino?.GuideLocation != null)
                            foreach (Point loc in ControlMino.GuideLocation)
                                BlockData.DrawGuide(IndexToLocation(loc));
                    }

                    if (!IsGameover)
                    {
                        foreach (BlockData block in AssistBlocks)
                            block.DrawAssist(AssistAlpha);
                    }
                }
            }
            GameFrame.Draw();
            GameoverLineRect.Draw();

            if (showBlocks)
            {
                // The additive glow is drawn blurred with DxLib's Gaussian filter while LineBlend
                // is positive and a metal line is clearing.
                if (Program.IsDrawingFrame && 0 < LineBlend && HasMetalLine)
                {
                    SetDrawBlendMode(DX_BLENDMODE_ADD, LineBlend);
                    GraphFilter(LineEffectHandle, DX_GRAPH_FILTER_GAUSS, 32, 2000);
                    DrawGraphF(
                        LineEffectLocation.X, LineEffectLocation.Y,
                        LineEffectHandle, TRUE);
                    SetDrawBlendMode(DX_BLENDMODE_NOBLEND, 0);
                }

                JammingMng.DrawNotice();
                ComboMng.Draw(IsComboFinishFrame, ComboCount);
                IsComboFinishFrame = false;
                int topPos = GetTopBlockPosition();
                if (0 < ChainCount)
                {
                    ChainMng.DrawChain(IsChainFrame, ChainCount, topPos);
                    if (IsShowAddScore)
                        ChainMng.DrawAddingScore(IsAddingScoreFrame, RecentAddingScore, topPos);
                }

                if (IsGameover || IsFinishedReceived)
                    GameFrame.DrawFront();

                IsChainFrame = false;
                IsAddingScoreFrame = false;
                DrawExplosion();

                // The revival texts appear only after the first 60 wait frames.
                if (AutoRevival && RevivalStartFrame < WaitRevivalFrame)
                {
                    RevivalReadyText.Draw();
                    RevivalCountText.Draw();

                    MinusPointTextImage.Draw();
                    PlusPointTextImage.Draw();
                }
            }
        }

        /// <summary>
        /// Fades the blast in by 15 per frame while ExplosionFrame is under 30, then out by 15;
        /// when alpha would drop below 0 it clears IsExplosion, which releases ComboScene 0.
        /// </summary>
        private void DrawExplosion()
        {
            if (!IsExplosion)
                return;

            int alpha = ExplosionImage.Alpha;
            if (ExplosionFrame < 30)
            {
                alpha += 15;
                if (255 < alpha)
                    alpha = 255;
            }
            else
            {
                alpha -= 15;
                if (alpha < 0)
                {
                    IsExplosion = false;
                    return;
                }
            }
            ExplosionImage.Alpha = alpha;


            foreach (Point location in FixedBlockLocations)
            {
                var blockLocation = Blocks[location.Y][location.X].Location;
                ExplosionImage.DrawingArea = new Rectangle(new Point((int)blockLocation.X, (int)blockLocation.Y), BlockData.BlockSize);
                ExplosionImage.SetMiddleCenter();
                ExplosionImage.DrawAlpha();
            }
        }

        public void DrawNextMinos()
        {
            BlockData.RectDrawingEnabled = BlockRectDrawingEnabled;
            MinoMng.DrawNext();
        }

        /// <summary>
        /// Fills a replay record with the inputs, the mino history and the hole list as generated,
        /// including holes generated ahead of use.
        /// </summary>
        public void SetReplayCodes(ReplayDetails details)
        {
            details.ReplayCodes = ReplayCodes.ToArray();
            details.Minos = MinoMng.MinoHistory.ToArray();
            details.HolePositions.Clear();
            details.HolePositions.AddRange(HolePositions.ToArray());
        }
        /// <summary>
        /// Returns the newest recorded input only if it carries the previous FrameCount, that is,
        /// it was made before the last UpdateData; of several inputs in that frame, only the last
        /// is returned.
        /// </summary>
        public ControlCode GetMatchCodeData()
        {
            int count = ReplayCodes.Count - 1;
            if (count < 0)
                return ControlCode.None;
            var codeData = ReplayCodes[count];
            if (codeData.Frame != FrameCount - 1)
                return ControlCode.None;

            return codeData.Code;
        }

        /// <summary>
        /// Returns the hole positions added since the last call and advances the cursor, or an
        /// empty array when there are none.
        /// </summary>
        public int[] GetMatchHoleData()
        {
            if (MatchHoleIndex == HolePositions.Count)
                return new int[0];
            var retVal = new int[HolePositions.Count - MatchHoleIndex];
            HolePositions.CopyTo(MatchHoleIndex, retVal, 0, retVal.Length);
            MatchHoleIndex = HolePositions.Count;
            return retVal;
        }
        /// <summary>
        /// Returns the mino history entries added since the last call and advances the cursor, or
        /// an empty array when there are none.
        /// </summary>
        public MinoHistory[] GetMatchMinoData()
        {
            var minos = MinoMng.MinoHistory;
            if (MatchMinoIndex == minos.Count)
                return new MinoHistory[0];

            var retVal = new MinoHistory[minos.Count - MatchMinoIndex];
            minos.CopyTo(MatchMinoIndex, retVal, 0, retVal.Length);
            MatchMinoIndex = minos.Count;
            return retVal;
        }

        /// <summary>
        /// Queues a mino in ReplayingMinos, the same list that replay and mission modes fill in
        /// ResetData.
        /// </summary>
        public void AddMatchMinoData(MinoHistory mino)
        {
            MinoMng.ReplayingMinos.Add(mino);
        }
    }
}
