/*
 * Tests walk from the main menu into the collection, option and help screens by pressing bound
 * keys through TestProgram. They check the text written to the screen log and, after
 * Settings.Reload, the values actually saved. xUnit builds a new instance for each test, so the
 * constructor and Dispose bracket every test. The constructor sets the working folder, keeps the
 * save file and starts TestProgram. Dispose writes back every setting captured at construction,
 * reloads the block design and sound from them, restores the save file and deletes the per-test
 * user files. Scenes are values that Run and Press hand back, so each step continues from the
 * returned scene.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Threading;
using Kowaris_ex.DxUtility;
using Kowaris_ex.Game;
using Kowaris_ex.Game.BlockDesign;
using Kowaris_ex.KeyInput;
using Kowaris_ex.PlayData;
using Kowaris_ex.Properties;
using Kowaris_ex.Secenes;
using Kowaris_ex.Secenes.MenuScenes.Collection;
using Kowaris_ex.Secenes.MenuScenes.Help;
using Kowaris_ex.Secenes.MenuScenes.Help.HelpContent;
using Kowaris_ex.Secenes.MenuScenes.Options;
using Xunit;
using Record = Kowaris_ex.PlayData.Record;

namespace Kowaris_ex.Tests
{
    /// <summary>
    /// メインメニューからたどる、コレクション・オプション・ヘルプの仕事
    /// </summary>
    public class MenuJobsTests : IDisposable
    {
        /// <summary>
        /// Key codes are read from KeyManager once, when the type is first used, so they follow
        /// whichever bindings are loaded at that moment.
        /// </summary>
        private static readonly int OK = KeyManager.OK.Code, Cancel = KeyManager.Cancel.Code, Up = KeyManager.MenuUp.Code, Down = KeyManager.MenuDown.Code,
            Left = KeyManager.MenuLeft.Code, Right = KeyManager.MenuRight.Code, PageLeft = KeyManager.MenuPageLeft.Code, PageRight = KeyManager.MenuPageRight.Code,
            Option = KeyManager.Option.Code;

        // テストが書き換える設定、Save.dat、ユーザーフォルダに置くファイルを元に戻すため
        private readonly Dictionary<string, object> SavedSettings = Settings.Default.Properties.Cast<SettingsProperty>().ToDictionary(property => property.Name, property => Settings.Default[property.Name]);
        /// <summary>
        /// Delegate returned by KeepSaveFile; Dispose calls it to put Save.dat back.
        /// </summary>
        private readonly Action RestoreSaveFile;
        /// <summary>
        /// A GUID suffix gives each test instance file names no other file shares, so Dispose
        /// deletes only what this instance placed.
        /// </summary>
        private readonly string UserFileName = "MenuJobsTests-" + Guid.NewGuid().ToString("N");

        public MenuJobsTests()
        {
            // Relative paths such as "Credit.txt" then resolve against the test binaries' folder.
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            Directory.CreateDirectory(PublicFolders.UserDataFolder);
            RestoreSaveFile = TestProgram.KeepSaveFile();
            TestProgram.Start();
            // Marking the tutorial as seen keeps the first-menu prompt from interrupting
            // navigation; the tutorial test clears this flag itself.
            Settings.Default.BasicRuleTutorial = true;
        }

        public void Dispose()
        {
            // Every captured property is written back, including ones the test never touched, and
            // then saved as a whole.
            foreach (var setting in SavedSettings)
                Settings.Default[setting.Key] = setting.Value;
            Settings.Default.Save();
            // The block design and sound are cached from settings, so they are reloaded after the
            // settings are restored.
            BlockDesignTemplate.LoadBlockDesign();
            DxSound.LoadSetting();
            RestoreSaveFile();
            // Removes the .png placed in the background folder and the .mp3 placed in the BGM
            // folder; File.Delete does not throw when the file is already gone.
            foreach (string folder in new[] { PublicFolders.GameBackFolder, PublicFolders.GameBgmFolder })
                File.Delete(Path.Combine(folder, UserFileName + (folder == PublicFolders.GameBackFolder ? ".png" : ".mp3")));
        }

        /// <summary>フェードの済むまで待ってはキーを押す</summary>
        private static BaseScene Keys(BaseScene scene, params int[] keys)
        {
            // Runs 40 frames before every key and 40 after the last one; with no keys it only runs
            // 40 frames.
            foreach (int key in keys)
                scene = TestProgram.Press(TestProgram.Run(scene, 40), key);
            return TestProgram.Run(scene, 40);
        }

        [Fact]
        public void TheFirstMenuOffersTheTutorialOnceAndYesWalksTheBasicPagesBackToTheMenu()
        {
            // 「スキップ」
            Settings.Default.BasicRuleTutorial = false;
            BaseScene scene = null;
            // On the first menu with the flag cleared the prompt appears; Right then OK takes the
            // second choice, and even then the flag is set, so a second visit shows no prompt.
            string log = TestProgram.WithScreenLog(() => scene = Keys(new MainMenuScene(), Right, OK));
            Assert.Contains("ゲームのチュートリアルを見ますか？", log);
            Assert.IsType<MainMenuScene>(scene);
            Assert.True(Settings.Default.BasicRuleTutorial);
            Assert.DoesNotContain("チュートリアル", TestProgram.WithScreenLog(() => Keys(new MainMenuScene(), Right)));

            // 「見る」: 基本ルールのページを進めるとメインメニューに戻る
            Settings.Default.BasicRuleTutorial = false;
            // OK on the default choice starts the tutorial.
            scene = Keys(new MainMenuScene(), OK);
            var pages = new List<Type>();
            // The 200-press cap ends the loop if the menu is never reached; each page type is
            // recorded once, in first-seen order.
            for (int i = 0; i < 200 && !(scene is MainMenuScene); i++)
            {
                if (!pages.Contains(scene.GetType()))
                    pages.Add(scene.GetType());
                scene = TestProgram.Run(TestProgram.Press(scene, OK), 20);
            }
            Assert.Equal(new[] { typeof(HelpBasicRuleScene), typeof(HelpBlockScene), typeof(HelpComboScene), typeof(HelpControlScene) }, pages);
            Assert.IsType<MainMenuScene>(scene);
            Assert.True(Settings.Default.BasicRuleTutorial);
        }

        [Fact]
        public void TheCollectionShowsThePlayRecordAndTheMinoBook()
        {
            // Seeded record values are what the record pages must show as " 12 回", " 4321 pt" and
            // " Lv.6".
            Record.Data.StartupCount = 12;
            Record.Data.TotalRecord.Score = 4321;
            Record.Data.CpuMatch.ApplyResult(6, 3);
            Record.Data.TotalRecord.AppearedMinos.UnionWith(new[] { MinoType.I, MinoType.T });
            BaseScene scene = Keys(new MainMenuScene(), Right, OK);

            // OK opens the record, and four PageRight presses turn its pages, so the log holds
            // text from every page shown.
            string log = TestProgram.WithScreenLog(() => scene = Keys(scene, OK, PageRight, PageRight, PageRight, PageRight));
            Assert.Contains(" 12 回", log);
            Assert.Contains(" 4321 pt", log);
            Assert.Contains(" Lv.6", log);
            scene = Keys(scene, Cancel);
            Assert.IsType<CollectionMenuScene>(scene);

            // From the collection menu, Down then OK opens the mino book.
            scene = Keys(scene, Down, OK);
            Assert.IsType<MinoIllustratedBookScene>(scene);
            // Right then Left shows page 2 and returns, so the log contains both pages.
            log = TestProgram.WithScreenLog(() => scene = Keys(scene, Right, Left));
            int count = Enum.GetValues(typeof(MinoType)).Length;
            Assert.Contains($"コンプリート率 2/{count}", log);
            // Pages hold four minos each and the count is rounded up: with 9 types, (9 + 3) / 4 =
            // 3 pages.
            Assert.Contains($"ページ 2/{(count + 3) / 4}", log);
            Assert.Contains(" " + MinoShape.TypeToName(MinoType.I), log);
            // A mino not yet seen is listed as "????" instead of its name.
            Assert.Contains(" ????", log);
            Assert.IsType<CollectionMenuScene>(Keys(scene, Cancel));
        }

        [Fact]
        public void ABlockDesignTemplateOrOwnColourAndFilterIsSavedAndUsedByTheBlocks()
        {
            // Starts from the individual setting with the first filter, and keeps the loaded red
            // value of colour 1 to compare against later.
            Settings.Default.BlockDesign = "UserSetting";
            Settings.Default.ColorBlockFilter1 = BlockData.Filters[0];
            BlockDesignTemplate.LoadBlockDesign();
            int red = Settings.Default.BlockColor1.R;
            BaseScene scene = Keys(new MainMenuScene(), Right, Down, OK, Down, OK);
            Assert.IsType<BlockDesignMenuScene>(scene);

            // テンプレートを一つ右へ: 色の項目は選べない
            string log = TestProgram.WithScreenLog(() => scene = Keys(scene, Right, Down, OK));
            Assert.Contains(BlockDesignTemplate.Templates[1].DisplayName, log);
            Assert.Equal(BlockDesignTemplate.Templates[1].TemplateName, Settings.Default.BlockDesign);
            Assert.DoesNotContain("10単位変更", log);

            // 「個別に設定」に戻し、カラー1のフィルターと赤を変える
            log = TestProgram.WithScreenLog(() => scene = Keys(scene, Up, Left, Down, OK, Right, Down, Down, PageLeft, Cancel));
            Assert.Contains(" " + BlockData.Filters[1], log);
            Assert.Contains($"R:{red - 10}", log);
            scene = Keys(scene, Cancel);
            Assert.IsType<OptionMenuScene>(scene);

            // Reload drops the values held in memory and reads the stored ones, proving the menu
            // saved them.
            Settings.Default.Reload();
            Assert.Equal("UserSetting", Settings.Default.BlockDesign);
            Assert.Equal(BlockData.Filters[1], Settings.Default.ColorBlockFilter1);
            Assert.Equal(red - 10, Settings.Default.BlockColor1.R);
            // A block created afterwards takes its rectangle colour and filter name from the saved
            // settings.
            var block = new BlockData { BlockColor = BlockColor.Color1 };
            Assert.Equal(red - 10, block.BlockRectColor.R);
            Assert.Equal(BlockData.Filters[1], block.FilterName);
        }

        [Fact]
        public void DisplaySettingsChangedInTheMenuAreSaved()
        {
            var settings = Settings.Default;
            // Fixed starting values make the expected results after one step each predictable: 60
            // to 70 seconds and 50 to 40 percent.
            settings.DefaultBackgroundImage = "Default";
            settings.SwitchingBackgroundImage = 60;
            settings.BlockPoolBackShadingRate = 50;
            settings.FrameRateVisible = false;
            BaseScene scene = Keys(new MainMenuScene(), Right, Down, OK, Down, Down, OK);
            Assert.IsType<DisplayMenuScene>(scene);

            // 背景をマイリストに、切り替え間隔 +10 秒、プール背景 -10%、FPS 表示 ON、プレビュー
            string log = TestProgram.WithScreenLog(() => scene = Keys(scene, Left, Down, Down, Right, Down, Left, Down, Down, Down, Right, Down, OK));
            Assert.Contains(" マイリストから選択", log);
            Assert.Contains(" 70秒", log);
            Assert.Contains(" 40%", log);
            Assert.Contains(" ON", log);
            // The last frame after the final OK has no menu title because the preview hides the
            // menu; OK again brings it back.
            Assert.DoesNotContain("表示設定", LastFrame(log));
            Assert.Contains("表示設定", LastFrame(TestProgram.WithScreenLog(() => scene = Keys(scene, OK))));
            scene = Keys(scene, Cancel);
            Assert.IsType<OptionMenuScene>(scene);

            settings.Reload();
            // Choosing the my-list source is stored as an empty string, where "Default" was stored
            // before.
            Assert.Equal("", settings.DefaultBackgroundImage);
            Assert.Equal(70, settings.SwitchingBackgroundImage);
            Assert.Equal(40, settings.BlockPoolBackShadingRate);
            Assert.True(settings.FrameRateVisible);
        }

        [Fact]
        public void TheHelpAsksBeforeOpeningTheWikiAndShowsTheCredits()
        {
            BaseScene scene = Keys(new MainMenuScene(), Right, Down, Down, OK, Down, Down, Down, Down);
            Assert.IsType<HelpMenuScene>(scene);

            // 「いいえ」（キャンセル）だけ: ブラウザは開かない
            string log = TestProgram.WithScreenLog(() => scene = Keys(scene, OK));
            Assert.IsType<WikiOpenScene>(scene);
            Assert.Contains("壊リスex@wikiのWebページを開きますか？", log);
            scene = Keys(scene, Cancel);
            Assert.IsType<HelpMenuScene>(scene);

            // 画面に収まらない長さのクレジットは上下キーでスクロールする
            string credit = File.ReadAllText("Credit.txt");
            // Thirty extra blank lines make the credits too long for one screen; the file is
            // restored in finally even if opening the scene fails.
            File.WriteAllText("Credit.txt", credit + string.Concat(Enumerable.Repeat("\r\n", 30)) + "おわり");
            try
            {
                // The file is put back right after the scene opens, so the scrolling checks below
                // rely on the text read when the scene was created.
                scene = Keys(scene, Down, OK);
            }
            finally
            {
                File.WriteAllText("Credit.txt", credit);
            }
            Assert.IsType<CreditScene>(scene);
            // Down is held for 60 frames; the last frame then has an entry starting "0,-", which
            // differs from the "0,0 " entry seen after holding Up.
            log = TestProgram.WithScreenLog(() => scene = TestProgram.Run(scene, 60, Down));
            Assert.Contains("\n0,-", LastFrame(log));
            Assert.Contains("壊リスex (Kowaris ex)", log);
            Assert.Contains("\n0,0 ", LastFrame(TestProgram.WithScreenLog(() => scene = TestProgram.Run(scene, 60, Up))));
            scene = Keys(scene, Cancel);
            Assert.IsType<HelpMenuScene>(scene);
        }

        [Fact]
        public void SoundSettingsAreSavedAndTheChosenDefaultTrackIsTestPlayedAndThenPlayedInGames()
        {
            var settings = Settings.Default;
            // Start values for the sound menu: default tracks, no chosen track, and both volumes
            // at 50.
            settings.IsBgmDefault = true;
            settings.SelectedDefaultBgm = "";
            settings.BGMVolume = 50;
            settings.SEVolume = 50;
            BackgroundMusic music = BackgroundMusic.BackMusic;
            BaseScene scene = Keys(new MainMenuScene(), Right, Down, OK, Down, Down, Down, OK);
            Assert.IsType<SoundMenuScene>(scene);

            // 既定の曲を選んで試し再生し、BGM を 5% 下げ、SE を 5% 上げる
            string log = TestProgram.WithScreenLog(() =>
            {
                // Right twice, then OK, test-plays a chosen default track; loading is
                // asynchronous, so frames run until it is playing.
                scene = RunUntil(Keys(scene, Right, Right, OK), () => music.PlayingNow.IsPlaying);
                // Down twice and Left lowers the BGM volume by 5, then Down and Right raises the
                // SE volume by 5, giving 45% and 55%.
                scene = Keys(scene, Down, Down, Left, Down, Right);
            });
            Assert.Contains(" デフォルトランダム", log);
            Assert.Contains($"BGM選択（{KeyManager.OK}で再生）", log);
            Assert.Contains(" 45%", log);
            Assert.Contains(" 55%", log);
            Assert.True(music.PlayingNow.IsPlaying);
            Assert.Equal(45, DxSound.BgmVolumeRatio);
            Assert.Equal(55, DxSound.SeVolumeRatio);
            // The name of the first default track is what the menu saved as the selection.
            string track = music.DefaultBackMusics[0].FileName;
            scene = Keys(scene, Cancel);
            Assert.IsType<OptionMenuScene>(scene);

            settings.Reload();
            Assert.True(settings.IsBgmDefault);
            Assert.Equal(track, settings.SelectedDefaultBgm);
            Assert.Equal(45, settings.BGMVolume);
            Assert.Equal(55, settings.SEVolume);
            // Init re-reads the settings, and SingleBgm then indexes the saved track among the
            // defaults.
            music.Init();
            Assert.Equal(track, music.DefaultBackMusics[music.SingleBgm].FileName);
            // 曲の決まる前の続きからの再生は何もしない
            music.Play(false);
            Assert.False(music.IsPlayingNow);
        }

        [Fact]
        public void ATrackInTheBgmMyListIsSetPlayedStoppedAndDeleted()
        {
            // 利用者の曲はテストの間だけ一覧から外し、置いた曲を追加のファイルダイアログの後と同じく一覧に入れる
            BackgroundMusic music = BackgroundMusic.BackMusic;
            // The user's own tracks are kept aside and added back in finally.
            var others = music.BackMusics.ToList();
            music.BackMusics.Clear();
            string file = Path.Combine(PublicFolders.GameBgmFolder, UserFileName + ".mp3");
            // The first default track is copied under the unique name, so the list holds one real,
            // removable file.
            File.Copy(Directory.GetFiles(PublicFolders.DefaultGameBgmFolder)[0], file);
            music.BackMusics.Add(new DxSound(file, true));
            // An empty selection means no game BGM is set before the test.
            Settings.Default.SelectedBgm = "";
            try
            {
                BaseScene scene = Keys(new SoundMenuScene(), Down, OK);
                Assert.IsType<BackMusicListScene>(scene);
                // ゲームBGMに設定し、再生する（曲は非同期に読み込まれる）
                scene = RunUntil(Keys(scene, OK, OK, OK, Down, OK), () => music.PlayingNow.IsPlaying);
                Assert.True(music.PlayingNow.IsPlaying);
                Assert.Equal(UserFileName + ".mp3", music.PlayingNow.FileName);

                // メニューは設定の解除と停止を示す。停止する
                string log = TestProgram.WithScreenLog(() => scene = Keys(scene, OK, Down, OK));
                Assert.Contains("ゲームBGM設定を解除", log);
                Assert.Contains("停止", log);
                Assert.False(music.IsPlayingNow);
                scene = Keys(scene, Cancel);
                Assert.IsType<SoundMenuScene>(scene);
                // Stopping leaves the saved selection in place.
                Assert.Equal(UserFileName + ".mp3", Settings.Default.SelectedBgm);

                // 作成日時の無い 50 曲が先に並び、印の曲は 2 ページ目の先頭。名前順でソートすると 1 ページ目に移り、2 ページ目の印は消える
                for (int i = 0; i < 50; i++)
                    music.BackMusics.Add(new DxSound(Path.Combine(PublicFolders.GameBgmFolder, $"{UserFileName}z{i:D2}.mp3"), true));
                // Down then OK reopens the list, and Right turns to page 2, where the marked track
                // sits.
                scene = Keys(scene, Down, OK, Right);
                // CheckIconVisible is private, so it is read through reflection.
                Assert.True((bool)TestProgram.Field(typeof(BackMusicListScene), scene, "CheckIconVisible"));
                // Option opens the sort choice, and Down twice then OK picks name order. The
                // marked name ends in ".mp3", and '.' sorts before 'z', so it moves ahead of every
                // "z00".."z49" entry onto page 1.
                scene = Keys(scene, Option, Down, Down, OK);
                Assert.False((bool)TestProgram.Field(typeof(BackMusicListScene), scene, "CheckIconVisible"));
                scene = Keys(scene, Cancel);
                // Drops the 50 entries so only the copied file remains for the delete step.
                music.BackMusics.RemoveAll(sound => sound.FilePath != file);

                // 一覧を開き直し、メニューの「削除」に「はい」
                log = TestProgram.WithScreenLog(() => scene = Keys(scene, Down, OK, OK, Down, Down, Down, OK, Right, OK));
                Assert.Contains("このBGMを削除しますか？", log);
                // Confirming the delete removes both the file on disk and its list entry.
                Assert.False(File.Exists(file));
                Assert.Empty(music.BackMusics);
                scene = Keys(scene, Cancel);
                Assert.IsType<SoundMenuScene>(scene);
                // Deleting the track that was set also clears the saved selection.
                Assert.Equal("", Settings.Default.SelectedBgm);
            }
            finally
            {
                // Removes every entry with the unique prefix, including the 50 if an assertion
                // failed before they were dropped.
                music.BackMusics.RemoveAll(sound => sound.FileName.StartsWith(UserFileName));
                music.BackMusics.AddRange(others);
            }
        }

        [Fact]
        public void AnImageInTheBackgroundMyListIsSetAndDeletedAndTheSetOneOutlastsSelectDeletingTheOthers()
        {
            // 利用者の画像はテストの間だけ一覧から外し、置いた画像を追加のファイルダイアログの後と同じく一覧に読み込む
            var others = BackgroundImage.BackImage.Images.ToList();
            // The selected index is kept along with the list because both are restored in finally.
            int selected = BackgroundImage.BackImage.SelectedIndex;
            BackgroundImage.BackImage.Images.Clear();
            string file = Path.Combine(PublicFolders.GameBackFolder, UserFileName + ".png");
            string second = Path.Combine(PublicFolders.GameBackFolder, UserFileName + "-2.png");
            File.Copy(Path.Combine(PublicFolders.DefaultGameBackFolder, "Default.png"), file);
            // The second copy is made now but loaded into the list only later, so at first the
            // list holds a single image.
            File.Copy(file, second);
            // LoadImage returns true when the image is added to the list.
            Assert.True(BackgroundImage.BackImage.LoadImage(file));
            Settings.Default.SelectedBackgroundImage = "";
            try
            {
                BaseScene scene = Keys(new DisplayMenuScene(), Down, OK);
                Assert.IsType<BackgroundListScene>(scene);
                // 表示設定が一覧を開くときに今の背景を保存するので、印は初めから付いている
                string log = TestProgram.WithScreenLog(() => scene = Keys(scene, OK));
                Assert.Contains("背景イメージ設定を解除", LastFrame(log));
                // 解除するとメニューは「設定」に変わる。設定し直して戻る
                log = TestProgram.WithScreenLog(() => scene = Keys(scene, OK, OK));
                Assert.Contains("背景イメージに設定", LastFrame(log));
                // OK sets the image again and Cancel returns to the display menu, which saves the
                // selection read back below.
                scene = Keys(scene, OK, Cancel);
                Assert.IsType<DisplayMenuScene>(scene);
                Settings.Default.Reload();
                Assert.Equal(UserFileName + ".png", Settings.Default.SelectedBackgroundImage);

                // 後ろに足した二枚目を設定し、選択モードで前の一枚を選んでカーソルは二枚目に置く。
                // オプションキーの確認に一度「いいえ」、もう一度で「はい」: 選んだ一枚が消え、二枚目は設定されたまま
                Assert.True(BackgroundImage.BackImage.LoadImage(second));
                scene = Keys(scene, Down, OK, Right, OK, OK, Option, Down, OK, Left, OK, Right, Option, OK, Option, Right, OK);
                Assert.False(File.Exists(file));
                scene = Keys(scene, Cancel);
                Assert.IsType<DisplayMenuScene>(scene);
                Settings.Default.Reload();
                Assert.Equal(UserFileName + "-2.png", Settings.Default.SelectedBackgroundImage);

                // 一覧を開き直し、メニューの「削除」に「はい」: 一覧が空になると表示設定に戻る
                log = TestProgram.WithScreenLog(() => scene = Keys(scene, Down, OK, OK, Down, Down, Down, OK, Right, OK));
                Assert.Contains("この背景イメージを削除しますか？", log);
                Assert.IsType<DisplayMenuScene>(scene);
                Assert.False(File.Exists(second));
                Assert.Equal("", Settings.Default.SelectedBackgroundImage);
            }
            finally
            {
                // The second file may remain if the test stopped early; the first file is deleted
                // by Dispose.
                File.Delete(second);
                BackgroundImage.BackImage.Images.RemoveAll(image => image.FilePath == file || image.FilePath == second);
                BackgroundImage.BackImage.Images.AddRange(others);
                BackgroundImage.BackImage.SelectedIndex = selected;
            }
        }

        [Fact]
        public void DataClearAfterTheCountdownLeavesFreshDataWithTheSameId()
        {
            // Seeded values must be gone after the clear.
            Record.Data.StartupCount = 12;
            Record.Data.TotalRecord.Score = 4321;
            BaseScene scene = Keys(new MainMenuScene(), Right, Down, OK, Down, Down, Down, Down, Down, OK);
            Assert.IsType<DataClearScene>(scene);

            // 「はい」の後、5 秒のカウントダウンで消える
            string log = TestProgram.WithScreenLog(() => scene = TestProgram.Run(Keys(scene, Right, OK), 360));
            Assert.Contains("データを消去しますか？", log);
            Assert.Contains("データ消去まで 1", log);
            Assert.IsType<OptionMenuScene>(scene);
            // Clearing Record.Data and loading again reads the save from disk, so the checks see
            // what the clear wrote; the Id survives while counters restart.
            Record.Data = null;
            Assert.True(Record.Load());
            Assert.Equal("test-player", Record.Data.Id);
            Assert.Equal(1, Record.Data.StartupCount);
            Assert.Equal(0, Record.Data.TotalRecord.Score);
        }

        [Fact]
        public void DataClearCanBeDeclinedOrCancelledDuringTheCountdown()
        {
            // Deleting the save first lets the last assertion prove that neither path wrote a
            // save.
            File.Delete(TestProgram.SaveFile);
            Record.Data.StartupCount = 12;
            BaseScene scene = Keys(new MainMenuScene(), Right, Down, OK, Down, Down, Down, Down, Down, OK);

            // 「いいえ」のまま決定
            scene = Keys(scene, OK);
            Assert.IsType<OptionMenuScene>(scene);
            // 「はい」の後、カウントダウン中に「キャンセル」
            scene = Keys(scene, OK, Right, OK);
            Assert.Contains("データ消去まで 4", TestProgram.WithScreenLog(() => scene = TestProgram.Run(scene, 40)));
            scene = Keys(scene, OK);
            Assert.IsType<OptionMenuScene>(scene);
            Assert.Equal(12, Record.Data.StartupCount);
            Assert.False(File.Exists(TestProgram.SaveFile));
        }

        /// <summary>非同期の読み込みを待ちながら、条件が成り立つまで（3 秒まで）フレームを回す</summary>
        private static BaseScene RunUntil(BaseScene scene, Func<bool> condition)
        {
            // At most 300 passes of a 10 ms sleep plus one frame; it returns even if the condition
            // never held, leaving the assertion to the caller.
            for (int i = 0; i < 300 && !condition(); i++)
            {
                Thread.Sleep(10);
                scene = TestProgram.Run(scene, 1);
            }
            return scene;
        }

        /// <summary>画面テキストの記録の最後のフレーム（いま画面にある文字列）</summary>
        private static string LastFrame(string log) => log.Substring(log.LastIndexOf("frame "));
    }
}
