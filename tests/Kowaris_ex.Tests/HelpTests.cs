/*
 * Walks the help menus, the match tutorial and the title and help demos scene by scene, checking
 * where each one ends up. Replays are checked by reading private members of HelpContentScene,
 * ReplayScene and BaseMenuScene through reflection and comparing them with the recorded
 * ReplayDetails. The demo files are listed from the Demo folder relative to the current directory,
 * which the constructor first sets to the test binaries' folder. The demo order is kept in
 * Settings.Default.DemoNumber. The tests set it, and Dispose restores it after each test.
 */
using System;
using System.IO;
using System.Reflection;
using Kowaris_ex.Game;
using Kowaris_ex.KeyInput;
using Kowaris_ex.PlayData.ReplayData;
using Kowaris_ex.Properties;
using Kowaris_ex.Secenes;
using Kowaris_ex.Secenes.MenuScenes;
using Kowaris_ex.Secenes.MenuScenes.Help;
using Kowaris_ex.Secenes.MenuScenes.Help.HelpContent;
using Kowaris_ex.Secenes.MenuScenes.OnlineMatch;
using Xunit;
using static Kowaris_ex.Tests.TestProgram;

namespace Kowaris_ex.Tests
{
    /// <summary>
    /// ヘルプのページとそのリプレイ、タイトルとヘルプのデモプレイ
    /// </summary>
    public class HelpTests : IDisposable
    {
        private static readonly int OK = KeyManager.OK.Code, Cancel = KeyManager.Cancel.Code, Right = KeyManager.MenuRight.Code;

        // デモの順番は設定に残るので元に戻す
        private readonly int DemoNumber = Settings.Default.DemoNumber;

        private readonly string[] Demos;

        public HelpTests()
        {
            // Program と同じく exe のフォルダから Help/ と Demo/ を読む
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            TestProgram.Start();
            Demos = Directory.GetFiles("Demo", "Demo*.dat");
        }

        public void Dispose() => Settings.Default.DemoNumber = DemoNumber;

        [Fact]
        public void EveryHelpPagePlaysItsReplaysToTheRecordedEndAndCancelGoesBackToItsMenu()
        {
            int replays = 0;
            // Each entry pairs a menu factory, which takes the item index to start on, with that
            // menu's item count. Across the three help menus that makes 14 items.
            foreach (var (menu, items) in new (Func<int, BaseScene>, int)[] { (i => new HelpBasicRuleMenuScene(i), 4), (i => new HelpGameModeMenuScene(i), 5), (i => new HelpMatchMenuScene(i), 5) })
            {
                for (int item = 0; item < items; item++)
                {
                    // Each item is opened by running its menu 40 frames, pressing OK and running
                    // 40 more.
                    BaseScene scene = TestProgram.Run(TestProgram.Press(TestProgram.Run(menu(item), 40), OK), 40);
                    Assert.IsAssignableFrom<HelpContentScene>(scene);

                    // ページを最後まで送り、新しく読み込まれたリプレイは終わりまで再生して記録どおりの結果になるのを見る
                    ReplayDetails played = null;
                    // The page count comes from the private MessageTexts array, read by
                    // reflection.
                    int pages = ((string[])scene.GetType().GetProperty("MessageTexts", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(scene)).Length;
                    for (int page = 0; page < pages; page++)
                    {
                        if (0 < page)
                            scene = TestProgram.Press(scene, Right);
                        var details = (ReplayDetails)Field(typeof(HelpContentScene), scene, "Details");
                        // A page with no replay, or one still showing the replay just played, is
                        // skipped, so consecutive pages sharing one replay count it once.
                        if (details == null || details == played)
                            continue;

                        // Frames run one at a time so the loop stops on the frame where IsFinished
                        // turns true. At most EndFrame + 1 frames are run.
                        for (long frame = 0; frame <= details.EndFrame && !(bool)Field(typeof(HelpContentScene), scene, "IsFinished"); frame++)
                            scene = TestProgram.Run(scene, 1);
                        var game = (GameManager)Field(typeof(HelpContentScene), scene, "Game");
                        Assert.True((bool)Field(typeof(HelpContentScene), scene, "IsFinished"));
                        Assert.Equal((details.Game.Score, details.Game.Lines, details.Game.TotalMino), (game.NowGameData.Score, game.NowGameData.Lines, game.NowGameData.TotalMino));

                        // 暗転してから初めに戻る
                        for (int frame = 0; frame < 60 && (bool)Field(typeof(HelpContentScene), scene, "IsFinished"); frame++)
                            scene = TestProgram.Run(scene, 1);
                        // Once IsFinished is false again, the game must have restarted from frame
                        // 0.
                        Assert.Equal((false, 0L), ((bool)Field(typeof(HelpContentScene), scene, "IsFinished"), game.FrameCount));
                        played = details;
                        replays++;
                    }

                    // menu(0) builds a fresh menu only for its type. Cancel must return to that
                    // same kind of menu.
                    Assert.IsType(menu(0).GetType(), TestProgram.Run(TestProgram.Press(scene, Cancel), 40));
                }
            }

            // 19 is the total number of distinct replays the help pages are expected to hold.
            Assert.Equal(19, replays);
        }

        [Fact]
        public void TheMatchTutorialEndsInTheOnlineMenuAfterTheLastExSkillPage()
        {
            Settings.Default.PlayerName = "E1";
            BaseScene scene = TestProgram.Run(new HelpExSkillScene(true), 40);
            for (int page = 0; page < 22; page++)
                scene = TestProgram.Press(scene, Right);
            // The 22 Right presses are expected to go past the last ExSkill page of the tutorial,
            // and the scene then ends in the online match menu.
            Assert.IsType<OnlineMatchMenuScene>(TestProgram.Run(scene, 60));
        }

        [Fact]
        public void TheIdleTitlePlaysTheDemosInTurnAndAnyKeyOpensTheMainMenu()
        {
            // The turn-taking check needs at least two demo files.
            Assert.True(2 <= Demos.Length);
            Settings.Default.DemoNumber = 0;

            // 放っておくと 1 つ目のデモを最後まで再生してタイトルに戻る
            BaseScene scene = RunUntil(new TitleScene(), 1000, s => s is ReplayScene);
            // Left idle, the title is expected to switch to a ReplayScene within 1000 frames.
            var demo = (ReplayScene)scene;
            // Demos are told apart by their EndFrame. The first file's end frame must match the
            // scene's replay, and after the return to the title that game must have run exactly
            // that many frames.
            long endFrame = ReplayDetails.Load(Demos[0], out _).EndFrame;
            Assert.Equal(endFrame, ((ReplayDetails)Field(typeof(ReplayScene), demo, "Details")).EndFrame);
            scene = RunUntil(scene, (int)endFrame + 400, s => s is TitleScene);
            Assert.Equal(endFrame, ((GameManager)Field(typeof(ReplayScene), demo, "Game")).FrameCount);

            // 次は 2 つ目のデモ。キーを押すとタイトルに戻り、タイトルでキーを押すとメインメニュー
            scene = RunUntil(scene, 1000, s => s is ReplayScene);
            Assert.Equal(ReplayDetails.Load(Demos[1], out _).EndFrame, ((ReplayDetails)Field(typeof(ReplayScene), scene, "Details")).EndFrame);
            // DemoNumber is 0 before the first demo and 2 during the second, so it holds the
            // 1-based number of the demo last started.
            Assert.Equal(2, Settings.Default.DemoNumber);
            // After 300 frames of the demo, a key press returns to the title. After 300 frames of
            // the title, another press opens the main menu.
            scene = TestProgram.Run(TestProgram.Press(TestProgram.Run(scene, 300), Right), 40);
            Assert.IsType<TitleScene>(scene);
            scene = TestProgram.Run(TestProgram.Press(TestProgram.Run(scene, 300), Right), 40);
            Assert.IsType<MainMenuScene>(scene);
        }

        [Fact]
        public void HelpDemoPlayStartsAgainFromTheFirstDemoAfterTheLastAndReturnsToTheHelpMenu()
        {
            // Setting DemoNumber to the number of demos makes the next demo the one after the
            // last.
            Settings.Default.DemoNumber = Demos.Length;

            BaseScene scene = TestProgram.Run(TestProgram.Press(TestProgram.Run(new HelpMenuScene(3), 40), OK), 40);
            Assert.IsType<ReplayScene>(scene);
            long endFrame = ReplayDetails.Load(Demos[0], out _).EndFrame;
            Assert.Equal(endFrame, ((ReplayDetails)Field(typeof(ReplayScene), scene, "Details")).EndFrame);
            // The demo wraps to Demos[0] and stores 1. Example: with three demo files, 3 becomes
            // 1.
            Assert.Equal(1, Settings.Default.DemoNumber);

            scene = RunUntil(scene, (int)endFrame + 400, s => s is HelpMenuScene);
            // SelectedIndex is private to BaseMenuScene. It is expected to be 3, so the help menu
            // comes back with the demo item still selected.
            Assert.Equal(3, typeof(BaseMenuScene).GetProperty("SelectedIndex", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(scene));
        }

        /// <summary>シーンが条件を満たすまで、多くとも frames フレーム回す</summary>
        private static BaseScene RunUntil(BaseScene scene, int frames, Func<BaseScene, bool> done)
        {
            // done is checked before each frame, so a scene that already satisfies it runs no
            // frames. The assertion after the loop makes a timeout fail the test instead of
            // returning the wrong scene.
            for (int i = 0; i < frames && !done(scene); i++)
                scene = TestProgram.Run(scene, 1);
            Assert.True(done(scene));
            return scene;
        }
    }
}
