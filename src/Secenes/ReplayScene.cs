/*
 * Plays back a recorded game by feeding its stored control codes into a GameManager on the frames
 * they were recorded at. It runs either as a demo with no caller scene, which any key ends, or as
 * a replay picked from a ReplaySelectScene, which has pause and finish menus. Update works as a
 * state machine driven by shared flags. The states run in this order: a fade-in, a Ready/Go
 * countdown, playback until the recorded end frame, then the pause or finish menus, then a
 * fade-out. After that, CloseScene picks the next scene. ResetGame clears the per-run counters and
 * flags, so the same instance can restart playback without being rebuilt.
 */
using Kowaris_ex.DxUtility;
using Kowaris_ex.Game;
using Kowaris_ex.KeyInput;
using Kowaris_ex.PlayData;
using Kowaris_ex.PlayData.ReplayData;
using Kowaris_ex.Properties;
using Kowaris_ex.Secenes.MenuScenes;
using Kowaris_ex.Secenes.MenuScenes.Collection;
using Kowaris_ex.Secenes.MenuScenes.Help;
using System;
using System.Drawing;

namespace Kowaris_ex.Secenes
{
    /// <summary>
    /// A scene that replays one recorded game. All playback state lives in its fields, and per-run
    /// state is cleared by ResetGame.
    /// </summary>
    internal class ReplayScene : BaseScene
    {
        /// <summary>
        /// The recorded game: its mode, its option value, the control codes with their frames, the
        /// end frame and the final results shown on the finish screen.
        /// </summary>
        private readonly ReplayDetails Details;
        /// <summary>
        /// Fixed in the constructor: true exactly when no caller scene was given. It selects demo
        /// behaviour throughout, such as the default background, any key quitting, and no pause or
        /// finish menu.
        /// </summary>
        private readonly bool IsDemoPlay;
        private readonly bool IsTitleScene;
        /// <summary>
        /// The scene returned to from CloseScene for a user replay. It is null for a demo, and that
        /// branch never touches it.
        /// </summary>
        private readonly ReplaySelectScene CallerScene;

        /// <summary>
        /// Position of the next unplayed entry in Details.ReplayCodes. Only this entry is compared
        /// with the current frame, so the codes must be stored in frame order.
        /// </summary>
        private int ReplayCodeIndex;

        /// <summary>
        /// Minutes allowed in ScoreAttack, parsed from Details.Option. It stays 0 in other modes.
        /// </summary>
        private readonly int TimeLimit;
        private TimeSpan TimeLimitSpan;
        /// <summary>
        /// Endless ScoreAttack deadline in elapsed milliseconds. It starts at one minute, and
        /// scoring pushes it later in SetProgress.
        /// </summary>
        private double EndlessTimeLimit;
        /// <summary>
        /// EndlessLineCount and EndlessMinoCount hold the line and mino totals already counted by
        /// SetProgress, so each frame only handles the increase.
        /// </summary>
        private long EndlessLineCount;
        private long EndlessMinoCount;
        /// <summary>
        /// Minos that may still be placed before the Endless LineMarathon gauge fills. Placing a
        /// mino spends one and clearing a line earns one back, up to DefaultEndlessMinoLimit.
        /// </summary>
        private long EndlessMinoLimit;
        private const long DefaultEndlessMinoLimit = 3;
        private readonly int LineLimit;
        /// <summary>
        /// For Endless, the mode whose rules apply, taken from Details.Option. Unused by other
        /// modes.
        /// </summary>
        private readonly GameMode SubMode;
        private GameData NowGameData => Game.NowGameData;

        private readonly KeyInfoMessagePanel KeyInfoPanel = new KeyInfoMessagePanel
            ($"{KeyManager.MenuUp}{KeyManager.MenuDown} カーソル移動\n" +
             $"{KeyManager.OK} 決定  {KeyManager.Pause} 続ける");

        private readonly DxRectangle PauseKeyInfoBack = new DxRectangle();
        private readonly DxString PauseKeyInfoText = new DxString($"Pause {KeyManager.Pause}", DxStringSize.VerySmall);
        private bool IsPauseFadeIn = true;

        /// <summary>
        /// Shared instances taken from static members. Only user replays reconfigure them and
        /// release them in CloseScene; a demo draws only BackImage.DefaultImage.
        /// </summary>
        private readonly BackgroundImage BackImage = BackgroundImage.BackImage;
        private readonly BackgroundMusic BackMusic = BackgroundMusic.BackMusic;
        private readonly DxImage ReadyTextImage = DxResources.ReadyTextImage.Clone();
        private readonly DxImage GoTextImage = DxResources.GoTextImage.Clone();
        private readonly DxSound GameStartSound = DxResources.GameStartSound.Clone();

        private readonly DxRectangle PausingRect = new DxRectangle();

        /// <summary>
        /// The order matters: indexes 0, 1 and 2 (continue, replay from start, end replay) match
        /// the cases in CheckKeyForPausing.
        /// </summary>
        private string[] PausingMenuItemTexts { get; set; } = new string[]
            { "続ける", "最初からリプレイ", "リプレイを終わる" };

        private readonly MenuItemManager PausingMenuItemMng = new MenuItemManager();

        private readonly DxSound PauseSound = DxResources.PauseSound.Clone();
        private readonly DxSound CursorMoveSound = DxResources.CursorMoveSound.Clone();
        private readonly DxSound SelectItemSound = DxResources.SelectItemSound.Clone();


        /// <summary>
        /// Static so the Game field initializer below can use it, because an instance field
        /// initializer cannot read another instance field.
        /// </summary>
        private static readonly Point BlockPoolOrigin = new Point(220, 70);

        private readonly GameManager Game = new GameManager(BlockPoolOrigin);
        private readonly DxRectangle GameModePanel = new DxRectangle();
        private readonly DxString GameModeText = new DxString(DxStringSize.VerySmall);

        private readonly DxString LineScoreText = new DxString("Lines", DxStringSize.Small);
        private readonly DxString LineScoreValueText = new DxString("0", DxStringSize.Small);

        private readonly DxString ScoreText = new DxString("Score", DxStringSize.Small);
        private readonly DxString ScoreValueText = new DxString("0", DxStringSize.Small);
        private long ViewScoreValue;

        private readonly DxString DemoPlayText = new DxString("Demo", DxStringSize.Small);
        private bool IsDemoFadeIn = true;

        private readonly DxString TimerText = new DxString("Timer", DxStringSize.Small);
        private readonly DxString TimerValueText = new DxString("00:00.000", DxStringSize.Small);

        /// <summary>
        /// SceneNum is the StartUp step; IsStartUp stays true until the fade-in completes.
        /// ResetGame resets neither, so a restart skips the fade-in but repeats the countdown.
        /// </summary>
        private int SceneNum;
        private bool IsStartUp = true;

        /// <summary>
        /// Frames counted through the Ready/Go sequence in DrawGame. The same counter runs on into
        /// the Go display, from 140 to 160.
        /// </summary>
        private int StartingFrameCount;
        private bool IsShowGoText;
        private bool IsGameStarting;
        private bool IsPausing;
        private bool IsFinished;

        private readonly DxSound FinishSound = DxResources.ReplayFinishSound.Clone();

        private readonly DxRectangle FinishFilterRect = new DxRectangle();

        private readonly DxString FinishText = new DxString("FINISH!", DxStringSize.VeryLarge);
        private readonly DxString ClearScoreText = new DxString(DxStringSize.Large);

        /// <summary>
        /// Index 0 (replay again) restarts playback and any other index leaves; see
        /// CheckKeyForFinish.
        /// </summary>
        private string[] FinishMenuItemTexts { get; set; } = new string[]
            { "もう一度リプレイ", "リプレイを終わる" };

        private readonly MenuItemManager FinishMenuItemMng = new MenuItemManager();
        /// <summary>
        /// False while the finish filter fades in. Keys and the finish menu are ignored until
        /// DrawFinish sets it.
        /// </summary>
        private bool IsFinishControlable;

        /// <summary>
        /// Set when leaving has been chosen. Update then runs ChangeScene, which dims the screen,
        /// instead of the game.
        /// </summary>
        private bool IsSceneChanging;

        public ReplayScene(ReplayDetails details, bool isTitleScene, ReplaySelectScene callerScene)
        {
            Details = details;
            // A missing caller is what marks a demo, so the demo or replay branches below depend
            // only on whether callerScene was passed.
            IsDemoPlay = callerScene == null;
            IsTitleScene = isTitleScene;
            CallerScene = callerScene;

            // Right-aligns the pause hint to the window and sizes its half-transparent backing to
            // the same box.
            PauseKeyInfoText.X = Program.WindowSize.Width - PauseKeyInfoText.Width;
            PauseKeyInfoText.StringColor = DxColor.Yellow;
            PauseKeyInfoBack.X = PauseKeyInfoText.X;
            PauseKeyInfoBack.Size = new Size(PauseKeyInfoText.Width, PauseKeyInfoText.Height);
            PauseKeyInfoBack.RectangleColor = DxColor.Black;
            PauseKeyInfoBack.Alpha = 127;

            var mySettings = Settings.Default;
            // Only a user replay applies the saved background and music settings; a demo leaves
            // the shared instances as they were.
            if (!IsDemoPlay)
            {
                if (!string.IsNullOrEmpty(mySettings.DefaultBackgroundImage))
                {
                    BackImage.SetDefaultImage(mySettings.DefaultBackgroundImage);
                }

                BackImage.SwitchingSeconds = mySettings.SwitchingBackgroundImage;
                BackMusic.SetBgmSetting();
            }

            Game.BlockPoolOrigin = BlockPoolOrigin;
            // Ready and Go images are centred in the top half of the block pool.
            var textImageRect = new Rectangle
            (
                BlockPoolOrigin,
                size: new Size(GameManager.BlockPoolSize.Width, GameManager.BlockPoolSize.Height / 2)
            );

            ReadyTextImage.DrawingArea = textImageRect;
            ReadyTextImage.SetMiddleCenter();
            GoTextImage.DrawingArea = textImageRect;
            GoTextImage.SetMiddleCenter();

            var frame = Game.GameFrame.LeftFrameRect;
            GameModePanel.Location = frame.Location;
            GameModePanel.Size = frame.Size;
            GameModePanel.Alpha = 153;
            GameModeText.Location = new Point(frame.X + 5, frame.Y + 5);

            // Details.Option means something different in each mode: minutes for ScoreAttack, a
            // line target for LineMarathon and ComboSurvival, and a GameMode value for Endless.
            switch (details.Mode)
            {
                case GameMode.ScoreAttack:
                    TimeLimit = Convert.ToInt32(details.Option);
                    TimeLimitSpan = new TimeSpan(TimeLimit * TimeSpan.TicksPerMinute);
                    GameModePanel.RectangleColor = DxColor.DefaultGreenBlock;
                    // Pluralises the unit, e.g. TimeLimit 1 gives "1 minute" and TimeLimit 3 gives
                    // "3 minutes".
                    GameModeText.DrawingString = $"Score\nAttack\n{TimeLimit} minute" + (TimeLimit == 1 ? "" : "s");
                    break;
                case GameMode.LineMarathon:
                    LineLimit = Convert.ToInt32(details.Option);
                    GameModeText.DrawingString = $"Line\nMarathon\n{LineLimit} Lines";
                    GameModePanel.RectangleColor = DxColor.DefaultBlueBlock;
                    Game.GameFrame.Gauge.SetGaugeType(false, false, 0);
                    break;
                case GameMode.Endless:
                    SubMode = (GameMode)Convert.ToInt32(details.Option);
                    // Endless runs on a one-minute window (60000 ms). SetProgress measures the
                    // remaining time against it.
                    TimeLimitSpan = new TimeSpan(TimeSpan.TicksPerMinute);

                    EndlessTimeLimit = TimeLimitSpan.TotalMilliseconds;

                    EndlessMinoLimit = DefaultEndlessMinoLimit;

                    GameModeText.DrawingString = "Endless\n" + (SubMode == GameMode.ScoreAttack ? "Score\nAttack" : "Line\nMarathon");
                    GameModePanel.RectangleColor = DxColor.DefaultPurpleBlock;

                    if (SubMode == GameMode.LineMarathon)
                    {
                        Game.GameFrame.Gauge.SetGaugeType
                            (true, false, DefaultEndlessMinoLimit);
                    }

                    break;
                case GameMode.ComboSurvival:
                    LineLimit = Convert.ToInt32(details.Option);
                    GameModeText.DrawingString = $"Endless\n{LineLimit} Combos\nSurvival";
                    GameModePanel.RectangleColor = DxColor.DefaultPurpleBlock;
                    break;
                case GameMode.Training:
                    Game.SetTrainingSetting(Details.Training);
                    GameModeText.DrawingString = "Training\nMode";
                    GameModePanel.RectangleColor = DxColor.DefaultRedBlock;
                    break;
                default:
                    break;
            }

            // BlockData settings are static, so every non-training replay restores the defaults.
            // Training keeps what SetTrainingSetting applied.
            if (details.Mode != GameMode.Training)
            {
                BlockData.BlockMaxHP = BlockData.DefaultBlockMaxHP;
                BlockData.CanDecrease = true;
                BlockData.CrushEnabled = true;
            }

            LineScoreText.Location = new Point(frame.X + 10, frame.Y + 80);
            // X is 0 because the value texts are re-centred inside DrawingArea (the left frame) by
            // SetCenter whenever their string changes.
            LineScoreValueText.Location = new Point(0, LineScoreText.Location.Y + 30);
            LineScoreValueText.DrawingArea = frame;

            ScoreText.Location = new Point(frame.X + 10, frame.Y + 170);
            ScoreValueText.Location = new Point(0, ScoreText.Location.Y + 30);
            ScoreValueText.DrawingArea = frame;

            // A demo keeps its "Demo" label and a user replay shows "Replay"; both start invisible
            // and blink in DrawGame.
            if (!IsDemoPlay)
            {
                DemoPlayText.DrawingString = "Replay";
            }

            DemoPlayText.DrawingArea = frame;
            DemoPlayText.SetCenter(frame.Y + 260);
            DemoPlayText.Alpha = 0;

            TimerText.Location = new Point(frame.X + 10, frame.Y + 320);
            TimerValueText.Location = new Point(0, TimerText.Y + 30);
            TimerValueText.DrawingArea = frame;

            PausingRect.Size = Program.WindowSize;
            PausingRect.RectangleColor = DxColor.White;
            PausingRect.Alpha = 127;

            Game.ReplayingData = Details;

            // Must run after the mode switch above, because ResetGame copies TimeLimitSpan into
            // EndlessTimeLimit.
            ResetGame();

            PausingMenuItemMng.MenuItemTexts = PausingMenuItemTexts;
            PausingMenuItemMng.Init();

            FinishFilterRect.Size = Program.WindowSize;
            FinishFilterRect.MaxAlpha = 153;
            FinishFilterRect.RectangleColor = DxColor.Black;
            FinishText.SetCenter(60);

            FinishMenuItemMng.DrawingArea = new Rectangle
            (
                new Point(0, 170),
                new Size(Program.WindowSize.Width, Program.WindowSize.Height - 200)
            );

            FinishMenuItemMng.MenuItemTexts = FinishMenuItemTexts;
            FinishMenuItemMng.Init();

            // The finish text comes from the recorded results in Details.Game, not from the
            // replayed GameManager state. Endless option 0 shows score and any other value shows
            // lines.
            switch (details.Mode)
            {
                case GameMode.ScoreAttack:
                    ClearScoreText.DrawingString = $"Clear Score {details.Game.Score} pt";
                    break;
                case GameMode.LineMarathon:
                    ClearScoreText.DrawingString = $"Clear Time " + details.Game.ClearTimeString;
                    break;
                case GameMode.Endless:
                    if(Convert.ToInt32(details.Option) == 0)
                    {
                        ClearScoreText.DrawingString = $"Score {details.Game.Score} pt";
                    }
                    else
                    {
                        ClearScoreText.DrawingString = $"Record {details.Game.Lines} Lines";
                    }

                    break;
                case GameMode.ComboSurvival:
                    ClearScoreText.DrawingString = $"Record {details.Game.Lines} Lines";
                    break;
                default:
                    break;
            }

            ClearScoreText.SetCenter(130);
        }

        /// <summary>
        /// Prepares a fresh playback run. It is called from the constructor, from "replay from
        /// start" in the pause menu and from "replay again" on the finish screen. It clears
        /// IsPausing and IsFinished and sets IsGameStarting, so play resumes at the Ready
        /// countdown.
        /// </summary>
        private void ResetGame()
        {
            Game.ResetData();

            // Replay starts again from the first recorded code; the frame count is expected to
            // restart with Game.ResetData.
            ReplayCodeIndex = 0;

            if (!IsDemoPlay)
            {
                BackImage.Init();
                BackMusic.Init();
            }

            StartingFrameCount = 0;
            IsShowGoText = false;
            IsGameStarting = true;
            IsPausing = false;
            IsFinished = false;

            ViewScoreValue = 0;
            ScoreValueText.DrawingString = ViewScoreValue.ToString();
            ScoreValueText.SetCenter(ScoreValueText.Y);
            // Restores the Endless bookkeeping, so the gauge of a restarted run does not keep the
            // previous run's deadline or mino budget.
            EndlessTimeLimit = TimeLimitSpan.TotalMilliseconds;
            EndlessLineCount = 0L;
            EndlessMinoCount = 0L;
            EndlessMinoLimit = DefaultEndlessMinoLimit;

            // Returns the finish filter to transparent and locks the finish menu, so the next
            // finish fades in again.
            FinishFilterRect.Alpha = FinishFilterRect.MinAlpha;
            IsFinishControlable = false;
        }

        /// <summary>
        /// Runs once per frame. The checks are ordered: start-up fade, closing, fading out,
        /// finished, paused, then normal play or countdown. Each earlier state returns before the
        /// later ones run.
        /// </summary>
        public override void Update()
        {
            if (IsStartUp)
            {
                StartUp();
                return;
            }

            // NeedsChangeScene is set by ChangeScene once the screen is fully dark, so CloseScene
            // runs on the frame after the fade-out ends.
            if (NeedsChangeScene)
            {
                CloseScene();
                return;
            }

            if (IsSceneChanging)
            {
                ChangeScene();
                return;
            }

            if (IsFinished)
            {
                // A demo has no finish menu: reaching the end frame goes straight to the fade-out.
                if (IsDemoPlay)
                {
                    IsSceneChanging = true;
                    DrawGame();
                }
                else
                {
                    BackMusic.Stop();

                    if (IsFinishControlable)
                    {
                        CheckKeyForFinish();
                    }

                    DrawFinish();
                }

                return;
            }

            if (IsPausing)
            {
                CheckKeyForPausing();
                DrawPausing();
                return;
            }

            // IsGameStarting is cleared by DrawGame when the countdown shows Go, so playback
            // begins on the next Update.
            if (!IsGameStarting)
            {
                if (!IsDemoPlay)
                {
                    BackMusic.Play(true);
                }

                if (!IsFinished)
                {
                    // Codes are applied before Game.UpdateData, so a code recorded for frame N
                    // acts on the update that frame belongs to.
                    RunReplayCode();
                    CheckKey();
                }

                Game.UpdateData();
                SetProgress(); // ゲージも更新

                // Playback ends once the game's frame count reaches the recorded EndFrame.
                // FinishSound plays once, because from the next frame the IsFinished branch
                // returns early.
                IsFinished = Details.EndFrame <= Game.FrameCount;

                if (IsFinished && !IsDemoPlay)
                {
                    FinishSound.Play();
                }
            }
            else
            {
                // During the countdown a demo can be skipped with any key, but a user replay
                // cannot be paused yet, because CheckKey is not called here.
                if (IsDemoPlay)
                {
                    if (KeyInfo.CheckAnyKey())
                    {
                        IsSceneChanging = true;
                        PauseSound.Play();
                    }
                }
            }

            DrawGame();
        }

        /// <summary>
        /// Fades the first screen in. Step 0 sets minimum brightness and, by calling itself, runs
        /// step 1 in the same frame. Step 1 draws the static layout and raises brightness by 20 per
        /// frame until SetBrightUp reports it is done, then hands over to the countdown.
        /// </summary>
        private void StartUp()
        {
            // 画面描画
            switch (SceneNum)
            {
                case 0:
                    DxDrawing.SetMinBright();
                    SceneNum++;
                    // The recursive call avoids spending one frame on a black screen before the
                    // first drawing.
                    StartUp(); // 引き継ぎ
                    break;
                case 1:
                    if (IsDemoPlay)
                    {
                        BackImage.DefaultImage.Draw();
                    }
                    else
                    {
                        BackImage.Draw();
                    }

                    Game.DrawBlocks(true);

                    Game.DrawNextMinos();

                    ReadyTextImage.Draw();
                    GameModePanel.DrawAlpha();
                    GameModeText.Draw();
                    LineScoreText.Draw();
                    LineScoreValueText.SetCenter(LineScoreValueText.Y);
                    LineScoreValueText.Draw();
                    ScoreText.Draw();
                    ScoreValueText.SetCenter(ScoreValueText.Y);
                    ScoreValueText.Draw();
                    TimerText.Draw();
                    TimerValueText.SetCenter(TimerValueText.Y);
                    TimerValueText.Draw();

                    if (DxDrawing.SetBrightUp(20))
                    {
                        IsStartUp = false;
                        IsGameStarting = true;
                    }

                    if (!IsDemoPlay)
                    {
                        int fadeNum = IsPauseFadeIn ? 4 : -4;
                        PauseKeyInfoBack.DrawAlpha();
                        if (PauseKeyInfoText.Blink(fadeNum))
                        {
                            IsPauseFadeIn = !IsPauseFadeIn;
                        }
                    }

                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Draws one frame of the game screen and also advances the Ready/Go countdown. It is
        /// called from DrawPausing, DrawFinish and ChangeScene too, so this timing keeps running
        /// whenever the screen is drawn.
        /// </summary>
        private void DrawGame()
        {
            // 背景
            if (IsDemoPlay)
            {
                BackImage.DefaultImage.Draw();
            }
            else
            {
                BackImage.Draw();
            }

            Game.DrawBlocks(true);

            // スタートテキスト
            if (IsShowGoText)
            {
                // Go stays fully visible until the shared counter goes from 140 to 160 (20
                // frames), then fades out with step 5.
                if (StartingFrameCount < 160)
                {
                    StartingFrameCount++;
                    GoTextImage.Draw();
                }
                else
                {
                    if (GoTextImage.FadeOut(5))
                    {
                        // FadeOutが終わった時の処理
                        IsShowGoText = false;
                    }
                }
            }

            // ネクスト
            Game.DrawNextMinos();

            // スタートテキスト
            if (IsGameStarting)
            {
                #region Draw Start-Text

                // Countdown timing: Ready is held fully visible for 80 frames, then faded out with
                // step 40 while the counter waits. After the fade it counts on to 140, which is
                // another 60 frames, and only then shows Go and starts the game.
                if (StartingFrameCount < 80)
                {
                    // Start表示前
                    ReadyTextImage.Draw();
                    StartingFrameCount++;
                    ReadyTextImage.Alpha = ReadyTextImage.MaxAlpha;
                }
                else
                {
                    // Startテキスト
                    if (ReadyTextImage.FadeOut(40))
                    {
                        // FadeOutが終わった時の処理
                        if (StartingFrameCount < 140)
                        {
                            StartingFrameCount++;
                        }
                        else
                        {
                            GoTextImage.Alpha = GoTextImage.MaxAlpha;
                            GoTextImage.Draw();

                            IsShowGoText = true;
                            IsGameStarting = false;
                            // This is where play begins: Game.Start runs here, and Update's
                            // playback branch is unlocked by clearing IsGameStarting.
                            Game.Start();
                            GameStartSound.Play();
                        }
                    }
                }

                #endregion Draw Start-Text
            }

            // ゲームモード
            GameModePanel.DrawAlpha();
            GameModeText.Draw();

            // ライン数
            LineScoreText.Draw();
            LineScoreValueText.DrawingString = NowGameData.Lines.ToString();
            LineScoreValueText.SetCenter(LineScoreValueText.Y);
            LineScoreValueText.Draw();

            // スコア
            ScoreText.Draw();

            // 点数を徐々に表示
            if (ViewScoreValue < NowGameData.Score)
            {
                // The score display eases toward the real score by a tenth of the gap per frame,
                // with a minimum of 1. For example, from 0 toward 1000 it shows 100, then 190,
                // then 271. It never overshoots, because the step never exceeds the gap.
                long scoreIncrement = (NowGameData.Score - ViewScoreValue) / 10;

                if (scoreIncrement == 0)
                {
                    scoreIncrement = 1;
                }

                ViewScoreValue += scoreIncrement;

                ScoreValueText.DrawingString = ViewScoreValue.ToString();
                ScoreValueText.SetCenter(ScoreValueText.Y);
            }

            ScoreValueText.Draw();

            // デモ
            int fadeNum = IsDemoFadeIn ? 4 : -4;
            // Blink returns true when the fade reaches an end; the direction then flips, so the
            // label pulses in and out.
            if (DemoPlayText.Blink(fadeNum))
            {
                IsDemoFadeIn = !IsDemoFadeIn;
            }

            // 経過時間
            TimerText.Draw();

            // Formats elapsed time as mm:ss.fff. The minutes come from TotalMinutes, so they
            // exceed 59 instead of wrapping. For example, 3723456 ms shows "62:03.456".
            TimeSpan elapsedTimeSpan = TimeSpan.FromMilliseconds(Game.ElapsedMilliseconds);
            TimerValueText.DrawingString = $"{(int)elapsedTimeSpan.TotalMinutes:D2}:" +
                $"{elapsedTimeSpan.Seconds:D2}." + $"{elapsedTimeSpan.Milliseconds:D3}";
            TimerValueText.SetCenter(TimerValueText.Y);
            TimerValueText.Draw();

            // The pause hint only appears while a user replay is actually running.
            if (!IsDemoPlay && !IsPausing && !IsFinished)
            {
                int fadeNum2 = IsPauseFadeIn ? 4 : -4;
                PauseKeyInfoBack.DrawAlpha();
                if (PauseKeyInfoText.Blink(fadeNum2))
                {
                    IsPauseFadeIn = !IsPauseFadeIn;
                }
            }
        }

        /// <summary>
        /// Applies at most one recorded control per call. It applies the code only when the next
        /// code's frame equals the current frame count. Frames with no matching code, and moves and
        /// rotations, call DropGravityCancel; SoftDrop calls DropGravity. The hard drop codes call
        /// neither.
        /// </summary>
        private void RunReplayCode()
        {
            if (Details.ReplayCodes.Length <= ReplayCodeIndex)
            {
                Game.DropGravityCancel();
                return;
            }

            ReplayCode replayCode = Details.ReplayCodes[ReplayCodeIndex];

            // An early or late frame consumes nothing; the code stays pending at ReplayCodeIndex.
            if (replayCode.Frame != Game.FrameCount)
            {
                Game.DropGravityCancel();
                return;
            }

            ReplayCodeIndex++;

            switch (replayCode.Code)
            {
                case ControlCode.SoftDrop:
                    Game.DropGravity();
                    break;
                case ControlCode.Left:
                    Game.DropGravityCancel();
                    Game.MoveShift(isRight: false);
                    break;
                case ControlCode.Right:
                    Game.DropGravityCancel();
                    Game.MoveShift(isRight: true);
                    break;
                case ControlCode.LeftRotate:
                    Game.DropGravityCancel();
                    Game.Rotate(isRight: false);
                    break;
                case ControlCode.RightRotate:
                    Game.DropGravityCancel();
                    Game.Rotate(isRight: true);
                    break;
                case ControlCode.HardDrop:
                    // The four hard drop codes map onto the two flags. The "Zero" variants pass
                    // false as the first argument and the "Quick" variants pass false as the
                    // second.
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
                default:
                    break;
            }
        }

        /// <summary>
        /// In a demo, any key starts the fade-out. In a user replay, OK, Cancel or Pause opens the
        /// pause menu with the cursor on the first item and stops the music.
        /// </summary>
        private void CheckKey()
        {
            if (IsDemoPlay)
            {
                if (KeyInfo.CheckAnyKey())
                {
                    IsSceneChanging = true;
                    PauseSound.Play();
                }
            }
            else
            {
                if (KeyManager.OK.IsNewPress ||
                    KeyManager.Cancel.IsNewPress ||
                    KeyManager.Pause.IsNewPress)
                {
                    PausingMenuItemMng.SelectedIndex = 0;
                    IsPausing = true;
                    BackMusic.Stop();
                    PauseSound.Play();
                }
            }
        }

        /// <summary>
        /// The frozen game frame is drawn first, then the half-transparent white overlay, the key
        /// help and the menu on top.
        /// </summary>
        private void DrawPausing()
        {
            DrawGame();

            PausingRect.DrawAlpha();
            KeyInfoPanel.Draw();
            PausingMenuItemMng.Draw();
        }

        /// <summary>
        /// Pause resumes straight away. OK acts on the selected item: 0 resumes, 1 restarts through
        /// ResetGame (which also clears IsPausing), and 2 starts the fade-out back to the caller.
        /// </summary>
        private void CheckKeyForPausing()
        {
            if (KeyManager.Pause.IsNewPress)
            {
                BackMusic.Play(false);
                IsPausing = false;
                SelectItemSound.Play();
            }
            else if (KeyManager.OK.IsNewPress)
            {
                switch (PausingMenuItemMng.SelectedIndex)
                {
                    case 0:
                        BackMusic.Play(false);
                        IsPausing = false;
                        break;
                    case 1:
                        ResetGame();
                        break;
                    case 2:
                        PausingMenuItemMng.IsPress = true;
                        IsSceneChanging = true;
                        break;
                    default:
                        break;
                }

                SelectItemSound.Play();
            }
            else if (KeyManager.MenuDown.IsKeepPress && !KeyManager.MenuUp.IsPress)
            {
                PausingMenuItemMng.MoveSelectDown();
                CursorMoveSound.Play();
            }
            else if (KeyManager.MenuUp.IsKeepPress && !KeyManager.MenuDown.IsPress)
            {
                PausingMenuItemMng.MoveSelectUp();
                CursorMoveSound.Play();
            }
        }

        /// <summary>
        /// Sets the frame gauge to a progress fraction capped at 1. The modes without a case
        /// (ComboSurvival, Training) return without touching the gauge.
        /// </summary>
        private void SetProgress()
        {
            float progress;

            switch (Details.Mode)
            {
                case GameMode.ScoreAttack:
                    TimeSpan elapsedTimeSpan = TimeSpan.FromMilliseconds(Game.ElapsedMilliseconds);
                    // ScoreAttack progress is elapsed time over the limit; with a 2-minute limit,
                    // 30000 ms elapsed gives 0.25.
                    progress =
                       (float)(elapsedTimeSpan.TotalMilliseconds / TimeLimitSpan.TotalMilliseconds);
                    break;
                case GameMode.LineMarathon:
                    // LineMarathon progress is lines cleared over the line target, e.g. 20 of 40
                    // gives 0.5.
                    progress = (float)NowGameData.Lines / (float)LineLimit;
                    break;
                case GameMode.Endless:
                    TimeSpan endlessTimeSpan = TimeSpan.FromMilliseconds(Game.ElapsedMilliseconds);

                    if (SubMode == GameMode.ScoreAttack)
                    {
                        // On a scoring frame the deadline moves 10 ms later per point. For
                        // example, 500 points add 5000 ms.
                        if (Game.IsAddingScoreFrame)
                        {
                            EndlessTimeLimit += Game.RecentAddingScore * 10;
                        }

                        // Caps the remaining time at one full minute. With 20000 ms elapsed the
                        // deadline can be at most 80000.
                        if (endlessTimeSpan.TotalMilliseconds + TimeLimitSpan.TotalMilliseconds < EndlessTimeLimit)
                        {
                            EndlessTimeLimit = endlessTimeSpan.TotalMilliseconds + TimeLimitSpan.TotalMilliseconds;
                        }

                        // Progress is the used share of the minute window. For example, with a
                        // deadline of 65000 and 20000 ms elapsed, 45000 ms remain and progress is
                        // 1 - 45000/60000 = 0.25.
                        progress = (float)(1d - (EndlessTimeLimit - endlessTimeSpan.TotalMilliseconds)
                            / TimeLimitSpan.TotalMilliseconds);
                    }
                    else
                    {
                        // Minos are counted before lines in each frame. Every newly placed mino
                        // spends one from the budget.
                        if (EndlessMinoCount < NowGameData.TotalMino)
                        {
                            EndlessMinoLimit -= NowGameData.TotalMino - EndlessMinoCount;
                            EndlessMinoCount = NowGameData.TotalMino;
                        }

                        if (EndlessLineCount < NowGameData.Lines)
                        {
                            // Each newly cleared line earns one mino back, and the budget is
                            // capped at the default of 3.
                            EndlessMinoLimit += (NowGameData.Lines - EndlessLineCount);
                            EndlessLineCount = NowGameData.Lines;

                            if (DefaultEndlessMinoLimit < EndlessMinoLimit)
                            {
                                EndlessMinoLimit = DefaultEndlessMinoLimit;
                            }
                        }

                        // Budget 3 gives 0, budget 1 gives about 0.667, and budget 0 gives 1. A
                        // budget below zero gives more than 1, which the cap below clamps.
                        progress = 1f - (float)EndlessMinoLimit / DefaultEndlessMinoLimit;
                    }

                    break;
                default:
                    return;
            }

            if (1 < progress) { progress = 1; }

            Game.GameFrame.Gauge.SetProgress(progress);
        }

        /// <summary>
        /// The black filter fades in with step 5 over the game screen first. Only then do the
        /// finish text, score and menu appear and become usable, with the cursor reset to the first
        /// item.
        /// </summary>
        private void DrawFinish()
        {
            DrawGame();

            if (IsFinishControlable)
            {
                FinishFilterRect.DrawAlpha();
                FinishText.Draw();
                ClearScoreText.Draw();
                FinishMenuItemMng.Draw();
            }
            else
            {
                if (FinishFilterRect.FadeIn(5))
                {
                    FinishMenuItemMng.SelectedIndex = 0;
                    IsFinishControlable = true;
                }
            }
        }

        /// <summary>
        /// OK on item 0 replays from the start through ResetGame, which clears IsFinished. Any
        /// other item presses the menu and starts the fade-out.
        /// </summary>
        private void CheckKeyForFinish()
        {
            if (KeyManager.OK.IsNewPress)
            {
                SelectItemSound.Play();

                if (FinishMenuItemMng.SelectedIndex == 0)
                {
                    ResetGame();
                }
                else
                {
                    FinishMenuItemMng.IsPress = true;
                    IsSceneChanging = true;
                }
            }
            else if (KeyManager.MenuDown.IsKeepPress && !KeyManager.MenuUp.IsPress)
            {
                FinishMenuItemMng.MoveSelectDown();
                CursorMoveSound.Play();
            }
            else if (KeyManager.MenuUp.IsKeepPress && !KeyManager.MenuDown.IsPress)
            {
                FinishMenuItemMng.MoveSelectUp();
                CursorMoveSound.Play();
            }
        }

        /// <summary>
        /// シーンチェンジ
        /// </summary>
        private void ChangeScene()
        {
            // Keeps drawing whichever screen was showing, whether finish, pause or game, while the
            // brightness drops by 20 per frame.
            if (IsFinished)
            {
                DrawFinish();
            }
            else if (IsPausing)
            {
                DrawPausing();
            }
            else
            {
                DrawGame();
            }

            if (DxDrawing.SetBrightDown(20))
            {
                // Update checks this first on the next frame and calls CloseScene.
                NeedsChangeScene = true;
            }
        }

        /// <summary>
        /// シーン変更の前処理
        /// </summary>
        public override void CloseScene()
        {
            // A demo returns to the title scene or the help menu page given by the argument,
            // depending on where it was started from.
            if (IsDemoPlay)
            {
                if (IsTitleScene)
                {
                    NextScene = new TitleScene();
                }
                else
                {
                    NextScene = new HelpMenuScene(3);
                }
            }
            else
            {
                // A user replay releases the background image and music it set up, clears the
                // caller's replay flags and returns to that caller with menu music.
                BackImage.SelectedDefaultImage?.Release();
                BackMusic.Release();
                CallerScene.ResetReplayFlags();
                NextScene = CallerScene;
                MenuBackgroundMusic.Play();
            }
        }
    }
}
