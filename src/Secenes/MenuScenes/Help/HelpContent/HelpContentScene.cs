/*
 * Plays a paged help screen over a looping demo game replayed from a file in the Help folder.
 * Subclasses supply MessageTexts and choose replays by calling LoadReplayData inside UpdateScene.
 * CheckKey moves SceneIndex, records the direction in IsPageNext, calls UpdateScene and then
 * updates the message panel. Each DrawWait frame, DrawGame feeds the next replay code to the
 * GameManager, advances it, updates the mode gauge through SetProgress and draws the board with
 * its side panels. Once the replay's end frame is reached, it fades to black, restarts the game
 * and fades back. DrawLayer lets subclasses draw over the game before the key help, message panel
 * and page arrows.
 */
using Kowaris_ex.Game;
using Kowaris_ex.DxUtility;
using Kowaris_ex.KeyInput;
using Kowaris_ex.PlayData;
using Kowaris_ex.PlayData.ReplayData;
using System;
using System.Drawing;
using System.IO;
using System.Security;

namespace Kowaris_ex.Secenes.MenuScenes.Help.HelpContent
{
    internal abstract class HelpContentScene : FadeScene
    {
        /// <summary>
        /// Replay currently shown; while it is null, DrawGame shows no demo.
        /// </summary>
        private ReplayDetails Details;
        /// <summary>
        /// リプレイデータの実行状態をあらわす。
        /// </summary>
        private int ReplayCodeIndex = 0;

        /// <summary>
        /// スコアアタック専用の制限時間。分単位。
        /// </summary>
        private int TimeLimit = 0;
        /// <summary>
        /// 制限時間をTimeSpanに直したもの。
        /// </summary>
        private TimeSpan TimeLimitSpan = TimeSpan.Zero;
        /// <summary>
        /// エンドレススコアアタックの制限時間。Spanでは誤差が出てくるのでdoubleに格納する。
        /// </summary>
        private double EndlessTimeLimit = 0D;
        /// <summary>
        /// エンドレスコンボアタック用。前回計測時の消去ライン数を記録する。
        /// </summary>
        private long EndlessLineCount = 0L;
        /// <summary>
        /// エンドレスコンボアタック用。前回計測時の使用ブロック数を記録する。
        /// </summary>
        private long EndlessMinoCount = 0L;
        /// <summary>
        /// エンドレスライン用制限値。初期値は3で、Lineを消すと増え、ブロックミノを1つ置く度に減る
        /// </summary>
        private long EndlessMinoLimit = 0L;
        /// <summary>
        /// エンドレスライン用の制限値の初期値。
        /// </summary>
        private const long DefaultEndlessMinoLimit = 3L;
        /// <summary>
        /// ラインマラソン、10コンボサバイバル用のライン数制限。
        /// </summary>
        private int LineLimit = 0;
        /// <summary>
        /// エンドレスモードのサブゲームモードの種類を格納。
        /// </summary>
        private GameMode SubMode = GameMode.ScoreAttack;

        /// <summary>
        /// Index of the page shown from MessageTexts; CheckKey lets it reach MessageTexts.Length on
        /// the final step, which starts the scene change.
        /// </summary>
        protected int SceneIndex { get; private set; } = 0;

        /// <summary>
        /// Furthest page reached so far; a page at or beyond it is shown in black.
        /// </summary>
        protected int MaxSceneIndex { get; private set; } = 0;

        protected bool IsTutorial { get; private set; } = false;

        /// <summary>
        /// Set only when Cancel ends the scene, so CloseScene can tell it apart from paging past
        /// the last page.
        /// </summary>
        protected bool IsCancel { get; private set; } = false;

        /// <summary>
        /// One entry per page; the constructor reads entry 0, which works because a derived
        /// auto-property initializer runs before this base constructor.
        /// </summary>
        protected abstract string[] MessageTexts { get; set; }

        /// <summary>
        /// Used in a tutorial that forbids going back, so the Cancel line is left out.
        /// </summary>
        private readonly KeyInfoMessagePanel TutorialKeyInfoPanel =
            new KeyInfoMessagePanel($"{KeyManager.MenuLeft} 前のページ  {KeyManager.OK} 次のページ");

        private readonly KeyInfoMessagePanel KeyInfoPanel = 
            new KeyInfoMessagePanel($"{KeyManager.MenuLeft} 前のページ  {KeyManager.OK} 次のページ\n" +
                $"{KeyManager.Cancel} メニューに戻る");

        private readonly BackgroundImage BackImage = BackgroundImage.BackImage;

        /// <summary>
        /// Static so that the Game field initializer can use it; instance field initializers cannot
        /// refer to other instance fields.
        /// </summary>
        private static readonly Point BlockPoolOrigin = new Point(220, 70);

        private readonly GameManager Game = new GameManager(BlockPoolOrigin);

        /// <summary>
        /// Only checked in tutorials; outside one, Cancel always works.
        /// </summary>
        protected bool CanBackScene { get; set; } = true;

        private readonly DxRectangle GameModePanel = new DxRectangle();

        private readonly DxString GameModeText = new DxString(DxStringSize.VerySmall);

        private readonly DxString LineScoreText = new DxString("Lines", DxStringSize.Small);

        private readonly DxString LineScoreValueText = new DxString("0", DxStringSize.Small);

        private readonly DxString ScoreText = new DxString("Score", DxStringSize.Small);

        private readonly DxString ScoreValueText = new DxString("0", DxStringSize.Small);

        private readonly DxString DemoPlayText = new DxString("Demo", DxStringSize.Small);

        /// <summary>
        /// Direction of the Demo label's blink: true while it fades in.
        /// </summary>
        private bool IsDemoFadeIn = true;

        private readonly DxString TimerText = new DxString("Timer", DxStringSize.Small);

        private readonly DxString TimerValueText = new DxString("00:00.000", DxStringSize.Small);

        private readonly DxRectangle BlackoutRect = new DxRectangle();

        /// <summary>
        /// During the end-of-replay transition, true while fading to black and false while fading
        /// back.
        /// </summary>
        private bool IsBlackout = true;

        /// <summary>
        /// Direction of the last page turn; subclasses read it in UpdateScene to know whether the
        /// page was entered going forward or back.
        /// </summary>
        protected bool IsPageNext { get; private set; } = true;

        private readonly MessagePanel Panel = new MessagePanel();

        private readonly DxImage LeftArrow = DxResources.LeftArrow.Clone();

        private readonly DxImage RightArrow = DxResources.RightArrow.Clone();

        private readonly DxSound NextSound = DxResources.SubSelectSound.Clone();

        private readonly DxSound BackSound = DxResources.PauseSound.Clone();

        protected Size PanelSize { get => Panel.Panel.Size; }

        /// <summary>
        /// Score currently displayed, which climbs toward the real score a step per frame.
        /// </summary>
        private long ViewScoreValue = 0L;

        /// <summary>
        /// Set once the replay reaches its end frame; while true, the game is not advanced.
        /// </summary>
        private bool IsFinished = false;

        private GameData NowGameData { get => Game.NowGameData; }

        public HelpContentScene(bool isTutorial)
        {
            IsTutorial = isTutorial;

            Game.BlockPoolOrigin = BlockPoolOrigin;

            // The side panels are laid out inside the game frame's left rectangle.
            var gameFrameRect = Game.GameFrame.LeftFrameRect;
            GameModePanel.Location = gameFrameRect.Location;
            GameModePanel.Size = gameFrameRect.Size;
            GameModePanel.Alpha = 153;

            GameModeText.Location = new Point(gameFrameRect.X + 5, gameFrameRect.Y + 5);

            LineScoreText.Location = new Point(gameFrameRect.X + 10, gameFrameRect.Y + 80);

            // Value texts get only a Y and the frame as DrawingArea; whenever their string
            // changes, SetCenter is called with that Y.
            LineScoreValueText.Location = new Point(0, LineScoreText.Location.Y + 30);
            LineScoreValueText.DrawingArea = gameFrameRect;

            ScoreText.Location = new Point(gameFrameRect.X + 10, gameFrameRect.Y + 170);

            ScoreValueText.Location = new Point(0, ScoreText.Location.Y + 30);
            ScoreValueText.DrawingArea = gameFrameRect;

            DemoPlayText.DrawingArea = gameFrameRect;
            DemoPlayText.SetCenter(gameFrameRect.Y + 260);
            DemoPlayText.Alpha = 0;

            TimerText.Location = new Point(gameFrameRect.X + 10, gameFrameRect.Y + 320);

            TimerValueText.Location = new Point(0, TimerText.Y + 30);
            TimerValueText.DrawingArea = gameFrameRect;

            // Covers the whole window and starts transparent; DrawGame fades it in and out between
            // replay loops.
            BlackoutRect.Size = Program.WindowSize;
            BlackoutRect.RectangleColor = DxColor.Black;
            BlackoutRect.Alpha = 0;

            var panel = Panel.Panel;
            // The message panel sits at the bottom of the window, with the page arrows just above
            // its left and right ends.
            panel.Location = new Point(0, Program.WindowSize.Height - panel.Height);

            LeftArrow.Location = new Point(panel.X, panel.Y - LeftArrow.Height);

            RightArrow.Location = new Point(panel.Width - RightArrow.Width, LeftArrow.Y);

            Panel.SetMessageText(MessageTexts[0]);
        }

        /// <summary>
        /// Loads Help/fileName, sets the mode panel, gauge and limits from Details.Mode and
        /// Details.Option, hands the replay to the game and restarts it. If Load throws one of the
        /// file-system exceptions in the filter, the exception is ignored and Details keeps its
        /// previous value; other exceptions propagate.
        /// </summary>
        protected void LoadReplayData(string fileName)
        {
            try
            {
                var path = Path.Combine("Help", fileName);
                Details = ReplayDetails.Load(path, out _);
                // A null result leaves Details null, so DrawGame shows no demo until another load
                // succeeds.
                if (Details == null) { return; }

                Game.GameFrame.Gauge.ResetGaugeScale();
                switch (Details.Mode)
                {
                    case GameMode.ScoreAttack:
                        TimeLimit = Convert.ToInt32(Details.Option);
                        // Option is in minutes: for 3, it gives 3 × 10,000,000 ticks × 60 =
                        // 1,800,000,000 ticks, which is three minutes.
                        TimeLimitSpan = new TimeSpan(TimeLimit * TimeSpan.TicksPerSecond * 60L);

                        GameModePanel.RectangleColor = DxColor.DefaultGreenBlock;
                        // "minute" gets an s for any value other than 1, including 0.
                        GameModeText.DrawingString = $"Score\nAttack\n{TimeLimit} minute" + (TimeLimit == 1 ? "" : "s");
                        break;

                    case GameMode.LineMarathon:
                        LineLimit = Convert.ToInt32(Details.Option);
                        GameModeText.DrawingString = $"Line\nMarathon\n{LineLimit} Lines";

                        GameModePanel.RectangleColor = DxColor.DefaultBlueBlock;

                        Game.GameFrame.Gauge.SetGaugeType(false, false, 0L);
                        break;

                    case GameMode.Endless:
                        // Here Option holds the sub-mode as a GameMode number; any value other
                        // than ScoreAttack is labelled Line Marathon.
                        SubMode = (GameMode)Convert.ToInt32(Details.Option);

                        // Endless replays always use a one-minute limit, whatever the option.
                        TimeLimitSpan = new TimeSpan(1 * TimeSpan.TicksPerSecond * 60L);
                        EndlessTimeLimit = TimeLimitSpan.TotalMilliseconds;

                        EndlessMinoLimit = DefaultEndlessMinoLimit;

                        GameModeText.DrawingString =
                            $"Endless\n" + (SubMode == GameMode.ScoreAttack ?
                            "Score\nAttack" : "Line\nMarathon");

                        GameModePanel.RectangleColor = DxColor.DefaultPurpleBlock;


                        if (SubMode == GameMode.LineMarathon)
                        {
                            Game.GameFrame.Gauge.SetGaugeType(true, false, DefaultEndlessMinoLimit);
                        }
                        break;

                    case GameMode.ComboSurvival:
                        LineLimit = Convert.ToInt32(Details.Option);
                        GameModeText.DrawingString = $"Endless\n{LineLimit} Combos\nSurvival";

                        GameModePanel.RectangleColor = DxColor.DefaultPurpleBlock;
                        break;

                    case GameMode.Training:
                        Game.SetTrainingSetting(Details.Training);

                        GameModeText.DrawingString = $"Training\nMode";

                        GameModePanel.RectangleColor = DxColor.DefaultRedBlock;
                    break;
                }

                // BlockData settings are static; every non-Training replay restores the defaults,
                // while Training instead passes Details.Training to the game.
                if (Details.Mode != GameMode.Training)
                {
                    BlockData.BlockMaxHP = BlockData.DefaultBlockMaxHP;
                    BlockData.CanDecrease = true;
                    BlockData.CrushEnabled = true;
                }

                // The replay is attached before ResetGame, which restarts the game and the code
                // index.
                Game.ReplayingData = Details;
                ResetGame();
            }
            catch (Exception ex) when
               (ex is DirectoryNotFoundException
               || ex is IOException
               || ex is UnauthorizedAccessException
               || ex is PathTooLongException
               || ex is NotSupportedException
               || ex is SecurityException)
            {
            }
        }

        /// <summary>
        /// Restarts the game and every display counter for a fresh pass over the same replay; it is
        /// called after each load and after each end-of-replay blackout.
        /// </summary>
        private void ResetGame()
        {
            Game.ResetData();
            Game.Start();
            ReplayCodeIndex = 0;

            ViewScoreValue = 0;
            ScoreValueText.DrawingString = ViewScoreValue.ToString();
            ScoreValueText.SetCenter(ScoreValueText.Y);
            // Endless counters return to their starting values: a full minute and three minos.
            EndlessTimeLimit = TimeLimitSpan.TotalMilliseconds;
            EndlessLineCount = 0L;
            EndlessMinoCount = 0L;
            EndlessMinoLimit = DefaultEndlessMinoLimit;
        }

        /// <summary>
        /// Draw order sets layering: the demo first, then the subclass layer, then the key help,
        /// message panel and arrows on top.
        /// </summary>
        protected override void DrawWait()
        {
            DrawGame();

            DrawLayer();

            // A tutorial that cannot go back shows key help without the Cancel line, matching
            // CheckKey, which ignores Cancel in that case.
            if (IsTutorial && !CanBackScene)
            {
                TutorialKeyInfoPanel.Draw();
            }
            else
            {
                KeyInfoPanel.Draw();
            }

            Panel.Draw();

            // The left arrow appears from page 1 on, and the right arrow on every page but the
            // last.
            if (0 < SceneIndex) { LeftArrow.Draw(); }

            if (SceneIndex < (MessageTexts.Length - 1)) { RightArrow.Draw(); }
        }

        private void DrawGame()
        {
            if (Details == null) { return; }

            if (!IsFinished)
            {
                // Replay input is applied before UpdateData, and the gauge is refreshed after the
                // update.
                RunReplayCode();
                Game.UpdateData();

                SetProgress();

                // The replay ends once the game's frame count reaches EndFrame; after that the
                // board is still drawn but not advanced.
                IsFinished = (Details.EndFrame <= Game.FrameCount);
            }

            BackImage.DefaultImage.Draw();

            Game.DrawBlocks(true);
            Game.DrawNextMinos();

            //----Panels----

            GameModePanel.DrawAlpha();

            GameModeText.Draw();

            //Lines

            LineScoreText.Draw();

            LineScoreValueText.DrawingString = NowGameData.Lines.ToString();
            LineScoreValueText.SetCenter(LineScoreValueText.Y);

            LineScoreValueText.Draw();

            //Score

            ScoreText.Draw();

            // The shown score closes a tenth of the gap each frame, at least 1: from 0 toward
            // 1000, it adds 100, then 90, then 81, and so on; a gap under 10 closes by 1 per
            // frame.
            if (ViewScoreValue < NowGameData.Score)
            {
                long addScore = (NowGameData.Score - ViewScoreValue) / 10L;
                if(addScore == 0L)
                {
                    addScore = 1L;
                }

                ViewScoreValue += addScore;
                ScoreValueText.DrawingString = ViewScoreValue.ToString();
                ScoreValueText.SetCenter(ScoreValueText.Y);
            }

            ScoreValueText.Draw();

            //Demo
            int alpha = IsDemoFadeIn ? 4 : -4;

            if (DemoPlayText.Blink(alpha))
            {
                IsDemoFadeIn = !IsDemoFadeIn;
            }

            //Timer

            TimerText.Draw();

            // Minutes come from TotalMinutes, so times past an hour show as, for example,
            // 75:00.000 instead of wrapping.
            TimeSpan span = TimeSpan.FromMilliseconds(Convert.ToDouble(Game.ElapsedMilliseconds));
            TimerValueText.DrawingString =
                $"{((int)span.TotalMinutes).ToString("00")}:{span.Seconds.ToString("00")}.{span.Milliseconds.ToString("000")}";
            TimerValueText.SetCenter(TimerValueText.Y);

            TimerValueText.Draw();

            //----

            if (IsFinished)
            {
                if (IsBlackout)
                {
                    if (BlackoutRect.FadeIn(20))
                    {
                        IsBlackout = false;

                        ResetGame();
                    }
                }

                else if (BlackoutRect.FadeOut(20))
                {
                    IsFinished = false;
                    IsBlackout = true;
                }
            }
        }

        /// <summary>
        /// Applies at most one replay code per frame, and only when its Frame equals the game's
        /// current frame count. On frames without a code, and after the last code, soft-drop
        /// gravity is cancelled, so a soft drop lasts only on frames that carry a SoftDrop code.
        /// </summary>
        private void RunReplayCode()
        {
            if (Details.ReplayCodes.Length <= ReplayCodeIndex)
            {
                Game.DropGravityCancel();

                return;
            }

            var code = Details.ReplayCodes[ReplayCodeIndex];

            if (code.Frame != Game.FrameCount)
            {
                Game.DropGravityCancel();
                return;
            }

            ReplayCodeIndex++;

            switch (code.Code)
            {
                case ControlCode.SoftDrop:

                    Game.DropGravity();
                    break;

                // Moves and rotations cancel soft drop first; the hard drop cases do not.
                case ControlCode.Left:

                    Game.DropGravityCancel();

                    Game.MoveShift(false);
                    break;

                case ControlCode.Right:

                    Game.DropGravityCancel();

                    Game.MoveShift(true);
                    break;

                case ControlCode.LeftRotate:

                    Game.DropGravityCancel();

                    Game.Rotate(false);
                    break;

                case ControlCode.RightRotate:

                    Game.DropGravityCancel();

                    Game.Rotate(true);
                    break;

                case ControlCode.HardDrop:

                    // The Zero variants pass false as the first argument and the Quick variants
                    // pass false as the second; plain HardDrop passes true for both.
                    Game.HardDropGravity(true, true);
                    break;

                case ControlCode.ZeroHardDrop:

                    Game.HardDropGravity(false, true);
                    break;

                case ControlCode.QuickHardDrop:

                    Game.HardDropGravity(true, false);
                    break;

                case ControlCode.ZeroQuickHardDrop:

                    Game.HardDropGravity(false, false);
                    break;
            }
        }

        /// <summary>
        /// Page keys act only when IsKeepPressSlow reports true, so holding OK or right turns pages
        /// at the pace it allows.
        /// </summary>
        protected override void CheckKey()
        {
            if (KeyManager.OK.IsPress ||
                KeyManager.MenuRight.IsPress)
            {
                if (KeyManager.OK.IsKeepPressSlow ||
                    KeyManager.MenuRight.IsKeepPressSlow)
                {
                    // UpdateScene runs after SceneIndex moves, so subclasses see the page being
                    // entered together with IsPageNext.
                    SceneIndex = SceneIndex + 1;
                    IsPageNext = true;

                    UpdateScene();

                    // Paging past the last page leaves SceneIndex equal to MessageTexts.Length and
                    // starts the scene change instead of showing a message.
                    if (MessageTexts.Length == SceneIndex)
                    {
                        IsSceneChanging = true;
                        NextSound.Play();
                    }
                    else
                    {
                        Panel.SetMessageText(MessageTexts[SceneIndex]);

                        // With the furthest page at 5, going back to 4 turns the text blue and
                        // returning to 5 turns it black, while returning from 3 to 4 keeps it
                        // blue.
                        if (MaxSceneIndex <= SceneIndex)
                        {
                            MaxSceneIndex = SceneIndex;

                            Panel.MessageColor = DxColor.Black;
                        }

                        NextSound.Play();
                    }
                }
            }

            else if (KeyManager.MenuLeft.IsPress)
            {
                if (KeyManager.MenuLeft.IsKeepPressSlow)
                {
                    // On page 0, the left key does nothing.
                    if (0 < SceneIndex)
                    {
                        SceneIndex = SceneIndex - 1;
                        IsPageNext = false;

                        UpdateScene();

                        Panel.SetMessageText(MessageTexts[SceneIndex]);

                        Panel.MessageColor = DxColor.Blue;

                        BackSound.Play();
                    }
                }
            }

            else if (!IsTutorial || CanBackScene)
            {
                if (KeyManager.Cancel.IsNewPress)
                {
                    IsSceneChanging = true;
                    IsCancel = true;
                    BackSound.Play();
                }
            }
        }

        /// <summary>
        /// Turns the mode's limit into a gauge fill; Combo Survival and Training leave the gauge
        /// unchanged.
        /// </summary>
        private void SetProgress()
        {
            float progress;

            switch (Details.Mode)
            {
                case GameMode.ScoreAttack:
                    TimeSpan span = TimeSpan.FromMilliseconds(Game.ElapsedMilliseconds);
                    // Elapsed time over the limit: 90 s of a 3-minute limit gives 0.5.
                    progress = Convert.ToSingle(span.TotalMilliseconds / TimeLimitSpan.TotalMilliseconds);
                    break;

                case GameMode.LineMarathon:
                    // For example, 10 of 40 lines gives 0.25.
                    progress = Convert.ToSingle(NowGameData.Lines) / LineLimit;
                    break;

                case GameMode.Endless:
                    {
                        TimeSpan span2 = TimeSpan.FromMilliseconds(Game.ElapsedMilliseconds);

                        if (SubMode == GameMode.ScoreAttack)
                        {
                            // Each frame that adds score extends the deadline by 10 ms per point;
                            // for example, 500 points add 5 s.
                            if (Game.IsAddingScoreFrame)
                            {
                                EndlessTimeLimit += Game.RecentAddingScore * 10L;
                            }

                            // The deadline is capped at one limit ahead of the elapsed time, so
                            // the remaining time never exceeds one minute.
                            if ((span2.TotalMilliseconds + TimeLimitSpan.TotalMilliseconds) < EndlessTimeLimit)
                            {
                                EndlessTimeLimit = span2.TotalMilliseconds + TimeLimitSpan.TotalMilliseconds;
                            }

                            // Fill is the used share of the minute: at 20 s elapsed with the
                            // deadline at 60 s, 40 s remain and the fill is 1 − 40/60 ≈ 0.33.
                            progress = Convert.ToSingle
                                (1D - ((EndlessTimeLimit - span2.TotalMilliseconds) / TimeLimitSpan.TotalMilliseconds));
                        }
                        else
                        {
                            // Minos placed since the last check are subtracted first, then new
                            // lines are added back, and the cap of three applies only when lines
                            // were added.
                            if (EndlessMinoCount < NowGameData.TotalMino)
                            {
                                EndlessMinoLimit -= (NowGameData.TotalMino - EndlessMinoCount);
                                EndlessMinoCount = NowGameData.TotalMino;
                            }
                            if (EndlessLineCount < NowGameData.Lines)
                            {
                                EndlessMinoLimit += (NowGameData.Lines - EndlessLineCount);
                                EndlessLineCount = NowGameData.Lines;

                                if (DefaultEndlessMinoLimit < EndlessMinoLimit)
                                {
                                    EndlessMinoLimit = DefaultEndlessMinoLimit;
                                }
                            }
                            // Starting from 3, after two minos the limit is 1 and the fill ≈ 0.67;
                            // one line raises it to 2 and lowers the fill to ≈ 0.33.
                            progress = 1f - (Convert.ToSingle(EndlessMinoLimit) / DefaultEndlessMinoLimit);
                        }
                    }
                    break;

                default:
                    return;
            }

            // Only the upper bound is clamped.
            if (1F < progress)
            {
                progress = 1F;
            }

            Game.GameFrame.Gauge.SetProgress(progress);
        }

        /// <summary>
        /// Called every frame after the demo and before the panels, for subclass-specific images.
        /// </summary>
        protected abstract void DrawLayer();

        /// <summary>
        /// Called on every page turn after SceneIndex and IsPageNext are updated, including the
        /// step past the last page.
        /// </summary>
        protected abstract void UpdateScene();
    }
}
