/*
 * Tests saving and loading of play records, replay files and mission data, plus scenario tests
 * that drive game scenes frame by frame with simulated keys through TestProgram.Run. The
 * constructor sets the working directory to the test binary folder, so relative folders such as
 * Mission and Help resolve. It also snapshots Save.dat, and Dispose restores it and deletes each
 * replay whose name starts with this instance's ReplayName. xUnit builds a new instance for every
 * test, so each test gets its own prefix and cleans up only its own files. Record.Data is static,
 * so each test that reads it sets it first.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DxLibDLL;
using Kowaris_ex.Game;
using Kowaris_ex.Game.BlockDesign;
using Kowaris_ex.KeyInput;
using Kowaris_ex.PlayData;
using Kowaris_ex.PlayData.Missions;
using Kowaris_ex.PlayData.ReplayData;
using Kowaris_ex.PlayData.TrophyData;
using Kowaris_ex.Secenes;
using Kowaris_ex.Secenes.MenuScenes.Collection;
using Kowaris_ex.Secenes.MenuScenes.Game;
using Xunit;
using static Kowaris_ex.Tests.TestProgram;
using Record = Kowaris_ex.PlayData.Record;

namespace Kowaris_ex.Tests
{
    public class PlayDataTests : IDisposable
    {
        // テストが書き換える Save.dat とリプレイデータを元に戻すため
        private readonly Action RestoreSaveFile;
        /// <summary>
        /// The "N" format gives 32 hex digits without hyphens: a valid, unique file name. Suffixes
        /// such as -a and -b still match the StartsWith filter in Dispose.
        /// </summary>
        private readonly string ReplayName = "PlayDataTests-" + Guid.NewGuid().ToString("N");

        public PlayDataTests()
        {
            // Program と同じく exe のフォルダから Mission/ などを読む
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            // The folder must exist before KeepSaveFile checks Save.dat and before any test writes
            // it.
            Directory.CreateDirectory(PublicFolders.UserDataFolder);
            RestoreSaveFile = KeepSaveFile();
        }

        public void Dispose()
        {
            RestoreSaveFile();
            // Matches by prefix, so renamed copies such as -c are deleted too.
            foreach (var file in ReplayDataFile.GetDataFiles().Where(file => file.DataName.StartsWith(ReplayName)))
                file.DeleteFile(out _);
        }

        [Fact]
        public void SaveDataWithItsEndlessAndCpuMatchRecordsIsKeptBetweenStarts()
        {
            // VersionValue matches the running assembly.
            string version = typeof(Record).Assembly.GetName().Version.ToString();
            // ApplyResult writes the high-score text into this ref string; the test does not check
            // it.
            string highScore = "";
            Record.Data = new MainData { Id = "player-b", VersionValue = version, StartupCount = 7 };
            Record.Data.Endless.ApplyResult(GameMode.LineMarathon, new GameData { Lines = 42, Score = 900 }, ref highScore);
            Record.Data.CpuMatch.ApplyResult(5, 3);
            Record.Data.Mission.ClearedMissions.Add("M001");

            // The saved file must not contain the Id in plain text, so what is written is not the
            // raw record.
            Assert.True(Record.Save(false));
            Assert.DoesNotContain("player-b", File.ReadAllText(SaveFile));
            // Clearing Data makes the asserts below read only what Load brought back.
            Record.Data = null;
            Assert.True(Record.Load());

            Assert.Equal("player-b", Record.Data.Id);
            Assert.Equal(7, Record.Data.StartupCount);
            // Only line marathon was played, so its play count is 1. Score attack keeps its empty
            // record, shown as "0 pt".
            Assert.Equal("42 Lines", Record.Data.Endless.HighScoreLineMarathonString);
            Assert.Equal(1, Record.Data.Endless.PlayCountLineMarathon);
            Assert.Equal("0 pt", Record.Data.Endless.HighScoreScoreAttackString);
            // ApplyResult(5, 3) records level 5 because it is a three-win streak; see the CPU test
            // below.
            Assert.Equal(5, Record.Data.CpuMatch.WinningStreakLevel);
            Assert.Contains("M001", Record.Data.Mission.ClearedMissions);
        }

        [Fact]
        public void ASaveFileThatCannotBeDecryptedAsksWhetherToGoOnAndStartsFresh()
        {
            File.WriteAllText(SaveFile, "これはセーブデータではありません");
            // Decrypting a five-byte payload must fail with IOException rather than return
            // garbage.
            Assert.Throws<IOException>(() => Encrypt.DecryptString(Convert.ToBase64String(new byte[5])));

            // Record.Load の「続行しますか？」に「はい」と答える
            string question = null;
            // Every form that opens gets Yes, and its title is kept to prove a question was asked.
            AnswerDialogs(form =>
            {
                question = form.Text;
                form.DialogResult = DialogResult.Yes;
            }, () => Assert.True(Record.Load()));

            Assert.NotNull(question);
            // Going on means a new record: a new non-empty Id and a startup count of 0.
            Assert.False(string.IsNullOrEmpty(Record.Data.Id));
            Assert.Equal(0, Record.Data.StartupCount);
        }

        [Fact]
        public void AMissionChosenInTheMissionMenuIsPlayedAndRecordedAsCleared()
        {
            Start();
            BaseScene scene = new MissionMenuScene(1);

            // 30 idle frames let the menu settle before Return picks a mission.
            scene = Run(scene, 30);
            scene = Run(scene, 1, DX.KEY_INPUT_RETURN);
            // After 200 frames the game must be running and nothing yet cleared.
            scene = Run(scene, 200);
            Assert.IsType<GameScene>(scene);
            Assert.Empty(Record.Data.Mission.ClearedMissions);
            // Each key is held for one frame with an empty frame in between, so the next key
            // counts as a new press. The 300 frames after that let the mission end and be
            // recorded.
            scene = Run(scene, 1, DX.KEY_INPUT_X);
            scene = Run(scene, 1);
            scene = Run(scene, 1, DX.KEY_INPUT_UP);
            scene = Run(scene, 300);

            // Exactly one mission, M002, must be recorded.
            Assert.Equal(new[] { "M002" }, Record.Data.Mission.ClearedMissions);
        }

        [Fact]
        public void AFinishedGameIsSavedAsAReplayAndPlaysBackFromTheLibraryToTheSameBoard()
        {
            Start();
            BaseScene scene = new GameScene(GameMode.Endless, GameMode.LineMarathon);
            scene = Run(scene, 200);
            // Up to 40 presses, each followed by 60 idle frames. The cap makes a game that never
            // ends fail at the assert instead of looping forever.
            for (int i = 0; i < 40 && !IsOver(scene); i++)
            {
                scene = Run(scene, 1, DX.KEY_INPUT_UP);
                scene = Run(scene, 60);
            }
            Assert.True(IsOver(scene));
            // The final board is kept to compare with the board the replay ends on.
            string[] board = Board(scene);

            // 結果画面で「リプレイ保存」を選び、名前のフォームと保存のメッセージに答える
            scene = Run(scene, 120);
            // Down, then a frame with no keys, moves to the save item without the press repeating.
            scene = Run(scene, 1, DX.KEY_INPUT_DOWN);
            scene = Run(scene, 1);
            // リプレイデータ名のフォームにはテストの名前、メッセージには OK で答える
            AnswerDialogs(form =>
            {
                if (form is ReplaySaveForm saveForm)
                    saveForm.ReplayDataName = ReplayName;
                form.DialogResult = DialogResult.OK;
            }, () => scene = Run(scene, 1, DX.KEY_INPUT_RETURN));
            ReplayDetails saved = ReplayDetails.Load(Path.Combine(PublicFolders.ReplayDataFolder, ReplayName + ".dat"), out string message);
            Assert.True(saved != null, message);
            Assert.NotEmpty(saved.ReplayCodes);
            // Option comes back as a number, not a GameMode, so it is converted before comparing.
            Assert.Equal(GameMode.LineMarathon, (GameMode)Convert.ToInt32(saved.Option));

            // リプレイデータの一覧の先頭（新しい順）から再生する
            scene = new ReplaySelectScene();
            scene = Run(scene, 60);
            scene = Run(scene, 1, DX.KEY_INPUT_RETURN);
            scene = Run(scene, 1);
            scene = Run(scene, 1, DX.KEY_INPUT_RETURN);
            scene = Run(scene, 60);
            Assert.IsType<ReplayScene>(scene);
            // Waits in blocks of 60 frames, at most 100 times, for the scene's private IsFinished
            // flag.
            for (int i = 0; i < 100 && !(bool)Field(scene.GetType(), scene, "IsFinished"); i++)
                scene = Run(scene, 60);
            // The same board shows that playback reproduces the game from the saved codes and
            // pieces.
            Assert.Equal(board, Board(scene));

            // 終わりのメニューの「もう一度リプレイ」では、エンドレスの残りのミノ数も初めに戻る
            scene = Run(Run(Run(scene, 60), 1, DX.KEY_INPUT_RETURN), 1);
            // The field holds a boxed long, and Assert.Equal compares objects with Equals, so the
            // expected value must be 3L; an int 3 would not match.
            Assert.Equal(3L, Field(typeof(ReplayScene), scene, "EndlessMinoLimit"));
        }

        [Fact]
        public void EndlessRecordsRankScoreAttackByScoreAndTheOthersByLinesThenScore()
        {
            var data = new EndlessData();
            string highScore = "-";

            // A score of 0 does not count as a new record.
            Assert.False(data.ApplyResult(GameMode.ScoreAttack, new GameData { Score = 0 }, ref highScore));
            Assert.True(data.ApplyResult(GameMode.ScoreAttack, new GameData { Score = 1500, Lines = 3 }, ref highScore));
            Assert.Equal("1500 pt", highScore);
            // Score attack compares only the score: 1400 loses to 1500 despite 90 lines.
            Assert.False(data.ApplyResult(GameMode.ScoreAttack, new GameData { Score = 1400, Lines = 90 }, ref highScore));

            // The other modes compare lines first: 19 lines loses even with 9999 points. At equal
            // lines (20), the higher score (101 over 100) wins.
            Assert.True(data.ApplyResult(GameMode.ComboSurvival, new GameData { Lines = 20, Score = 100 }, ref highScore));
            Assert.False(data.ApplyResult(GameMode.ComboSurvival, new GameData { Lines = 19, Score = 9999 }, ref highScore));
            Assert.True(data.ApplyResult(GameMode.ComboSurvival, new GameData { Lines = 20, Score = 101 }, ref highScore));
            Assert.Equal("20 Lines", highScore);

            // Every call counts as a play, record or not: three score attack, none for line
            // marathon, three combo survival.
            Assert.Equal(new long[] { 3, 0, 3 }, new[] { data.PlayCountScoreAttack, data.PlayCountLineMarathon, data.PlayCountComboSurvival });
            Assert.Equal(1500, data.HighScoreScoreAttack.Score);
            Assert.Equal(101, data.HighScoreComboSurvival.Score);
        }

        [Fact]
        public void TheCpuLevelIsRecordedOnlyFromThreeWinsInARowAndNeverGoesDown()
        {
            var data = new CpuMatchData();

            // Going by the test name, the second argument is the win streak. A streak of 2 or -4
            // records no level, so the level stays 0.
            data.ApplyResult(9, 2);
            data.ApplyResult(9, -4);
            Assert.Equal(0, data.WinningStreakLevel);
            data.ApplyResult(6, 3);
            // A streak of 8 at the lower level 4 does not lower the recorded 6.
            data.ApplyResult(4, 8);
            Assert.Equal(6, data.WinningStreakLevel);
        }

        [Fact]
        public void AReplayIsSavedIntoTheLibraryAndLoadsBackWithItsCodesPiecesAndHoles()
        {
            var replay = new ReplayDetails
            {
                Version = "1.0.0.0",
                Mode = GameMode.Endless,
                Option = GameMode.LineMarathon,
                Game = new GameData { Score = 1234, Lines = 12 },
                EndFrame = 600,
                ReplayCodes = new[] { new ReplayCode(10, ControlCode.Left), new ReplayCode(25, ControlCode.HardDrop) },
                Minos = new[] { new MinoHistory(MinoType.T, BlockColor.Color3), new MinoHistory(MinoType.I, BlockColor.Color1) },
            };
            // HolePositions is filled after construction, and its order 1, 8, 4 must survive the
            // round trip.
            replay.HolePositions.AddRange(new[] { 1, 8, 4 });

            Assert.True(replay.Save(ReplayName, out string message), message);
            // Saving again under the same name fails and gives the duplicate-name message.
            Assert.False(replay.Save(ReplayName, out message));
            Assert.Equal("同じ名前のリプレイデータが既にあります。", message);

            ReplayDataFile file = ReplayDataFile.GetDataFiles().Single(data => data.DataName == ReplayName);
            // CreateTime must fall within the last minute, so it comes from this save.
            Assert.InRange(file.CreateTime, DateTime.Now.AddMinutes(-1), DateTime.Now);
            ReplayDetails loaded = ReplayDetails.Load(file.FilePath, out message);

            // As in the scenario test, Option comes back as a number.
            Assert.Equal(GameMode.LineMarathon, (GameMode)Convert.ToInt32(loaded.Option));
            Assert.Equal(new[] { "10 Left", "25 HardDrop" }, loaded.ReplayCodes.Select(code => $"{code.Frame} {code.Code}"));
            Assert.Equal(new[] { "T Color3", "I Color1" }, loaded.Minos.Select(mino => $"{mino.Type} {mino.Color}"));
            Assert.Equal(new[] { 1, 8, 4 }, loaded.HolePositions);
            Assert.Equal(1234, loaded.Game.Score);
            Assert.Equal(600, loaded.EndFrame);
        }

        [Fact]
        public void ATrainingReplayKeepsTheChangedSettingsThoughTheirSettersArePrivate()
        {
            var training = new TrainingSettings();
            training.MetalLineCount.ValueInt = 0;
            training.FallingSpeed.ValueInt = 5;
            training.MinoRotate.ValueBool = false;
            // The same settings object is given as both Option and Training.
            var replay = new ReplayDetails { Mode = GameMode.Training, Option = training, Training = training, Game = new GameData() };

            Assert.True(replay.Save(ReplayName, out string message), message);
            ReplayDetails loaded = ReplayDetails.Load(Path.Combine(PublicFolders.ReplayDataFolder, ReplayName + ".dat"), out message);

            Assert.Equal(0, loaded.Training.MetalLineCount.ValueInt);
            Assert.Equal(5, loaded.Training.FallingSpeed.ValueInt);
            Assert.False(loaded.Training.MinoRotate.ValueBool);
            // MinoI was not changed and must keep its true value.
            Assert.True(loaded.Training.MinoI.ValueBool);
        }

        [Fact]
        public void AReplayThatCannotBeReadGivesNullAndTheReason()
        {
            // The path is relative to the working directory set in the constructor. The message
            // must name the missing file.
            Assert.Null(ReplayDetails.Load(Path.Combine("Help", "NoSuchReplay.dat"), out string message));
            Assert.Contains("NoSuchReplay.dat", message);

            // A truncated JSON file must also give null and a reason.
            File.WriteAllText(Path.Combine(PublicFolders.ReplayDataFolder, ReplayName + ".dat"), "{\"Mode\":");
            Assert.Null(ReplayDetails.Load(Path.Combine(PublicFolders.ReplayDataFolder, ReplayName + ".dat"), out message));
            Assert.NotEmpty(message);
        }

        [Fact]
        public void ReplayFilesAreRenamedAndDeletedAndSayWhyWhenTheyCannotBe()
        {
            var replay = new ReplayDetails { Mode = GameMode.ScoreAttack, Option = 1, Game = new GameData() };
            Assert.True(replay.Save(ReplayName + "-a", out string message));
            Assert.True(replay.Save(ReplayName + "-b", out message));
            ReplayDataFile file = ReplayDataFile.GetDataFiles().Single(data => data.DataName == ReplayName + "-a");

            Assert.False(file.RenameFile(ReplayName + "-b", out message));
            Assert.Equal("同じ名前のリプレイデータが既にあります。", message);
            // A blank name and a name with a slash both fail. The shared message is checked after
            // the second.
            Assert.False(file.RenameFile(" ", out message));
            Assert.False(file.RenameFile("a/b", out message));
            Assert.Equal("リプレイデータ名が空か、名前に使えない文字が含まれています。", message);

            Assert.True(file.RenameFile(ReplayName + "-c", out message), message);
            Assert.Equal(ReplayName + "-c", file.DataName);
            // After the rename, only -b and -c are left under this test's prefix.
            Assert.Equal(new[] { "-b", "-c" }, ReplayDataFile.GetDataFiles().Select(data => data.DataName)
                .Where(name => name.StartsWith(ReplayName)).Select(name => name.Substring(ReplayName.Length)).OrderBy(name => name));

            Assert.True(file.DeleteFile(out message));
            Assert.False(File.Exists(file.FilePath));
            // Once the file is deleted, a rename must fail with a reason.
            Assert.False(file.RenameFile(ReplayName + "-d", out message));
            Assert.NotEmpty(message);

            // ファイルのあった場所がフォルダになっていると消せない
            ReplayDataFile other = ReplayDataFile.GetDataFiles().Single(data => data.DataName == ReplayName + "-b");
            // Puts a directory at the file's path so DeleteFile cannot remove it. The finally
            // block removes that directory.
            File.Delete(other.FilePath);
            Directory.CreateDirectory(other.FilePath);
            try
            {
                Assert.False(other.DeleteFile(out message));
                Assert.NotEmpty(message);
            }
            finally
            {
                Directory.Delete(other.FilePath);
            }
        }

        [Fact]
        public void TheShippedMissionsLoadWithTheirPiecesAndAnUnknownIdDoesNot()
        {
            MissionMasterData master = MissionMasterData.Load(out string message);
            // A successful load leaves the message empty.
            Assert.Equal("", message);
            // Distinct, then sorted by enum value, then named: the shipped data uses exactly these
            // three requirement kinds.
            Assert.Equal(new[] { "None", "Combo", "Line" },
                master.MissionData.Select(data => data.Requirement).Distinct().OrderBy(requirement => requirement).Select(requirement => requirement.ToString()));

            foreach (MissionBaseData data in master.MissionData)
            {
                MissionDetails details = MissionDetails.Load(data.Id, out message);
                Assert.True(details != null, message);
                Assert.Equal(data.Id, details.BaseData.Id);
                Assert.True(2 <= details.Minos.Length);
                // Every preset block must lie on rows 0 to 29.
                Assert.All(details.BlockLogs, block => Assert.InRange(block.Location.Y, 0, 29));
            }
            // At least one shipped mission must start with preset blocks, so BlockLogs is really
            // loaded.
            Assert.Contains(master.MissionData, data => MissionDetails.Load(data.Id, out _).BlockLogs.Length != 0);

            Assert.Null(MissionDetails.Load("NoSuchMission", out message));
            Assert.Equal("ミッション NoSuchMission がありません。", message);
        }

        private static bool IsOver(BaseScene scene)
        {
            // The scene's runtime type is read, so both GameScene and ReplayScene work as long as
            // each declares private Game and IsFinished fields.
            var game = (GameManager)Field(scene.GetType(), scene, "Game");
            return game.IsGameover || (bool)Field(scene.GetType(), scene, "IsFinished");
        }

        // 盤面の行（. は空き、M はメタル、数字は色）
        private static string[] Board(BaseScene scene)
        {
            // GetBlocks gives one row per element; each becomes one string, one character per
            // block.
            return ((GameManager)Field(scene.GetType(), scene, "Game")).GetBlocks()
                .Select(row => string.Concat(row.Select(block => block.IsNone ? "." : block.IsMetal ? "M" : ((int)block.BlockColor).ToString())))
                .ToArray();
        }
    }
}
