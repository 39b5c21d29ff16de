/*
 * Runs the game's startup, main loop and shutdown. Main prepares the working folder, settings,
 * save record, player name and DxLib window in order, and returns early when any step fails. The
 * loop then reads input, updates the scene and trophy notices on every iteration, while FPS
 * display, screen flip and pacing happen only on drawing frames. SetDrawingFrame and ControlFps
 * share SkipFrameCount: ControlFps measures the last drawn frame, decides how many following
 * iterations skip drawing, and sleeps out the rest of a 1/60 s slot. On exit, resources are
 * released and settings and the record are saved.
 */
using System;
using System.Threading;
using DxLibDLL;
using System.Windows.Forms;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.IO;
using Kowaris_ex.PlayData;
using Kowaris_ex.Game.BlockDesign;
using Kowaris_ex.Game;

namespace Kowaris_ex
{
    static class Program
    {
        public static Size WindowSize { get; private set; } = new Size(640, 480);
        /// <summary>
        /// When set, the next ControlFps call resets SkipFrameCount to 0 and clears this flag, so
        /// drawing resumes on every iteration.
        /// </summary>
        public static bool ForcedFrameSkip { get; set; } = false;
        /// <summary>
        /// False on update-only iterations; ViewFps, ScreenFlip and ControlFps run only when this
        /// is true.
        /// </summary>
        public static bool IsDrawingFrame { get; private set; } = true;

        private static long DrawingFrameCount = 0;
        private static readonly Stopwatch FpsStopwatch = new Stopwatch();
        private static int FrameCount = 0;
        private static readonly Stopwatch ControlStopwatch = new Stopwatch();
        private static long SkipFrameCount = 0;
        private static readonly Stopwatch BeforeDiffStopwatch = new Stopwatch();
        /// <summary>
        /// Oversleep from the last Thread.Sleep (actual minus requested ticks), added to the next
        /// measured frame time so sleep error is not lost.
        /// </summary>
        private static long BeforeDiffTicks = 0;
        private const int Fps = 60;
        private static DxUtility.DxRectangle FpsRect;
        private static DxUtility.DxString FpsText;
        /// <summary>
        /// 10,000,000 / 60 = 166,666 ticks, about 16.67 ms per frame.
        /// </summary>
        private const long TickPerFrame = TimeSpan.TicksPerSecond / Fps;
        /// <summary>
        /// Skip counts above 60 are treated as invalid and reset to 0.
        /// </summary>
        private const long MaxSkipFrameCount = Fps;

        [STAThread]
        static void Main(string[] args)
        {
            // カレントディレクトリをアプリケーションの場所にセット
            Directory.SetCurrentDirectory(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location));

            // 以下をおまじないとして追加しておくと、フォームの外観が Windows OS のものと同じになります
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // A true result ends startup before anything else is set up.
            if (VersionUpdate.UpdateChecker.Execute())
            {
                return;
            }

            if (!CreateUserDataFolder())
            {
                return;
            }

            // Runs before KeyManager.LoadSetting so keys are read after settings are carried over
            // from an earlier version.
            UpgradeSetting();

            KeyInput.KeyManager.LoadSetting();

            // コマンドラインで Config 引数が渡されていたらキーコンフィグだけやって終了
            if (args.Length > 0 && args[0].Equals("/k", StringComparison.OrdinalIgnoreCase))
            {
                // The child process started by SetupKeyConfig lands here: it shows only the key
                // dialog and exits without loading the record or starting DxLib.
                KeyConfig();
                return;
            }

            if (!Record.Load())
            {
                return;
            }

            // 起動カウントが 0 なら初回起動なのでキーコンフィグさせる
            if (Record.Data.StartupCount == 0)
            {
                SetupKeyConfig();
            }

            if (!SetupPlayerName())
            {
                return;
            }

            // The first call that does not return DX_CHANGESCREEN_OK ends Main. VSync wait is
            // turned off, so frame pacing is left to ControlFps.
            if ((DX.ChangeWindowMode(DX.TRUE) != DX.DX_CHANGESCREEN_OK) ||
                (DX.SetGraphMode(WindowSize.Width, WindowSize.Height, 32) != DX.DX_CHANGESCREEN_OK) ||
                (DX.SetWindowSizeChangeEnableFlag(DX.TRUE) != DX.DX_CHANGESCREEN_OK) ||
                (DX.SetWindowStyleMode(7) != DX.DX_CHANGESCREEN_OK) ||
                (DX.SetMainWindowText("壊リスex") != DX.DX_CHANGESCREEN_OK) ||
                (DX.SetAlwaysRunFlag(DX.TRUE) != DX.DX_CHANGESCREEN_OK) ||
                (DX.SetWaitVSyncFlag(DX.FALSE) != DX.DX_CHANGESCREEN_OK) ||
                (DX.DxLib_Init() != DX.DX_CHANGESCREEN_OK) ||
                (DX.SetDrawMode(DX.DX_DRAWMODE_BILINEAR) != DX.DX_CHANGESCREEN_OK) ||
                (DX.SetSysCommandOffFlag(DX.TRUE) != DX.DX_CHANGESCREEN_OK))
            {
                return;
            }

            DxUtility.DxString.Initialize();

            // ゲーム起動回数を加算
            Record.Data.StartupCount++;

            Record.InitTrophyNotice();

            Record.Save(false);

            Record.RepostRankingData();

            BlockDesignTemplate.LoadBlockDesign();

            DxUtility.DxSound.LoadSetting();

            // 必ず DxLib_Init の後に呼ぶ
            BlockData.Init();

            // 必ず BlockData.Init の後で呼ばないと画像が正常に読み込まれない
            PlayData.TrophyData.Trophy.Init();

            // シーンの初期化は BlockData.Init の後でなければなはない
            var scene = new SceneManager();

            ControlStopwatch.Start();
            FpsStopwatch.Start();

            FpsText = new DxUtility.DxString(DxUtility.DxStringSize.VerySmall);
            FpsRect = new DxUtility.DxRectangle()
            {
                Alpha = 127,
                Height = 14,
                Width = 100,
                RectangleColor = DxUtility.DxColor.Black
            };

            while (true)
            {
                // A nonzero result, such as after the window closes, leaves the loop for shutdown.
                if (DX.ProcessMessage() != 0)
                {
                    break;
                }

                SetDrawingFrame();

                // 入力状態を取得
                KeyInput.KeyManager.Update();

                scene.Update();

                Record.DrawTrophyNotice();

                if (IsDrawingFrame)
                {
                    ViewFps();

                    if ((DX.ScreenFlip() != 0) || (DX.ClearDrawScreen() != 0))
                    {
                        break;
                    }

                    // Pacing runs only after a flip, so ControlStopwatch covers the drawn frame
                    // plus the update-only iterations before it.
                    ControlFps();
                }
            }

            DxUtility.DxResources.Release();
            Properties.Settings.Default.Save();
            // Stores this session's start time as the latest startup before the final record save.
            Record.Data.RecentStartup = MainData.StartupDateTime;
            Record.Save();

            OnlineMatch.FreeMatchManager.Logout();
            OnlineMatch.RoomMatchManager.Logout();
            DX.DxLib_End();
        }

        /// <summary>
        /// 描画フレーム状態を更新
        /// </summary>
        private static void SetDrawingFrame()
        {
            DrawingFrameCount++;
            // With SkipFrameCount 2, the count goes 1, 2, 3; only the third iteration draws and
            // resets it, so two update-only iterations run between draws.
            IsDrawingFrame = (DrawingFrameCount == SkipFrameCount + 1);

            if (IsDrawingFrame)
            {
                DrawingFrameCount = 0;
            }
        }

        private static void ViewFps()
        {
            FrameCount++;
            // Counts only drawn frames. For example, 60 frames over 1000 ms shows 60.000 FPS.
            if (1 <= FpsStopwatch.Elapsed.TotalSeconds)
            {
                // ミリ秒を FPS に換算するため 1000 を掛け、計測期間のフレーム数で割る
                string fps = string.Format("{0:f3} FPS", ((float)(1000 * FrameCount) / FpsStopwatch.ElapsedMilliseconds));

                // 一連の処理はなるべく同時に実行されてほしいのでまとめた
                FpsText.DrawingString = fps;
                FpsStopwatch.Restart();
                FrameCount = 0;
            }

            // The text changes about once a second but is drawn on every drawing frame while the
            // setting is on.
            if (Properties.Settings.Default.FrameRateVisible)
            {
                FpsRect.DrawAlpha();

                FpsText.Draw();
            }
        }

        private static void ControlFps()
        {
            // Time since the restart after the previous sleep, plus that sleep's overrun.
            var runElapsedTicks = (ControlStopwatch.Elapsed.Ticks + BeforeDiffTicks);

            // E.g. 400,000 ticks (40 ms) gives 400,000 / 166,666 = 2 update-only iterations before
            // the next draw.
            SkipFrameCount = runElapsedTicks / TickPerFrame;
            if ((SkipFrameCount < 0) || (MaxSkipFrameCount < SkipFrameCount) || ForcedFrameSkip)
            {
                // 何らかの理由で秒間1フレーム未満の描画速度になったら完全に止めるのではなく無理せず適正なフレームに戻そうとする
                SkipFrameCount = 0;
                ForcedFrameSkip = false;
            }

            // Time left to the next slot boundary: 166,666 - (400,000 % 166,666 = 66,668) = 99,998
            // ticks, about 10 ms. For a nonnegative elapsed time this lies between 1 and
            // TickPerFrame.
            var diffTicks = TickPerFrame - (runElapsedTicks % TickPerFrame);
            if (0 < diffTicks)
            {
                BeforeDiffStopwatch.Restart();

                // 余剰分は休む
                Thread.Sleep(new TimeSpan(diffTicks));

                // Positive when the sleep overran; carried into the next runElapsedTicks.
                BeforeDiffTicks = (BeforeDiffStopwatch.Elapsed.Ticks - diffTicks);
            }

            // Restarted after the sleep, so the next measurement excludes it.
            ControlStopwatch.Restart();
        }

        private static bool CreateUserDataFolder()
        {
            try
            {
                // An existing folder counts as success.
                if (Directory.Exists(PublicFolders.UserDataFolder))
                {
                    return true;
                }

                Directory.CreateDirectory(PublicFolders.UserDataFolder);
                return true;
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is PathTooLongException || ex is NotSupportedException)
            {
                // Only these four exception types are caught; the user sees the error and Main
                // stops. Any other exception propagates.
                MessageBox.Show("ユーザーデータフォルダの作成に失敗しました。\n" + ex.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }
        private static void UpgradeSetting()
        {
            var assemblyVer = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            var settings = Properties.Settings.Default;

            // Upgrade copies settings saved by an earlier version, and stamping the version makes
            // this happen once per new version. Nothing is saved here.
            if (settings.AssemblyVersion != assemblyVer)
            {
                settings.Upgrade();
                settings.AssemblyVersion = assemblyVer;
            }
        } // end of UpgradeSetting
        /// <summary>
        /// キーコンフィグを設定する
        /// </summary>
        public static void SetupKeyConfig()
        {
            // Runs this same executable with /k and blocks until its key config dialog closes.
            using (var info = Process.Start(Assembly.GetEntryAssembly().Location, "/k"))
            {
                info.WaitForExit();
            }

            // 子プロセスとこのプロセスとで同じ Settings を参照するための処理
            Properties.Settings.Default.Reload();
            // Re-applies keys from the reloaded settings.
            KeyInput.KeyManager.LoadSetting();
        }

        /// <summary>
        /// キー設定のダイアログを表示する
        /// </summary>
        private static void KeyConfig()
        {
            using (var form = new Secenes.MenuScenes.Options.KeyConfigForm())
            {
                form.ShowDialog();
            }
        }

        /// <summary>
        /// プレイヤー名を設定する
        /// </summary>
        /// <returns>正常に設定できた場合 <see langword="true"/>、設定を中断した場合 <see langword="false"/></returns>
        private static bool SetupPlayerName()
        {
            // Prompts only when the name is null, empty or whitespace. Cancel is hidden, but any
            // result other than OK still returns false and stops Main.
            if (string.IsNullOrWhiteSpace(Properties.Settings.Default.PlayerName))
            {
                using (var form = new PlayData.PlayerNameSettingForm()
                {
                    ShowCancel = false,
                    StartPosition = FormStartPosition.CenterScreen
                })
                {
                    return (form.ShowDialog() == DialogResult.OK);
                }
            }
            else
            {
                return true;
            }
        }
    } // end of class Program
}
