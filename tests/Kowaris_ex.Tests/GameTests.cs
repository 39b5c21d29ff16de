using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using DxLibDLL;
using Kowaris_ex.DxUtility;
using Kowaris_ex.Game;
using Kowaris_ex.Game.BlockDesign;
using Kowaris_ex.KeyInput;
using Kowaris_ex.PlayData;
using Kowaris_ex.PlayData.ReplayData;
using Kowaris_ex.PlayData.TrophyData;
using Kowaris_ex.Secenes;
using Kowaris_ex.Secenes.MenuScenes.Game;
using Xunit;
using static Kowaris_ex.Tests.TestProgram;
using Record = Kowaris_ex.PlayData.Record;

namespace Kowaris_ex.Tests
{
    public class GameTests
    {
        /// <summary>
        /// The key codes of the KeyManager bindings, read once and passed to Press.
        /// </summary>
        private static readonly int OK = KeyManager.OK.Code, Down = KeyManager.MenuDown.Code, Up = KeyManager.MenuUp.Code,
            Pause = KeyManager.Pause.Code, HardDrop = KeyManager.HardDrop.Code, ZeroHardDrop = KeyManager.ZeroHardDrop.Code,
            Left = KeyManager.Left.Code, Right = KeyManager.Right.Code, RightRotate = KeyManager.RightRotate.Code;

        /// <summary>Program.Main の準備のうち、プレイに要るもの</summary>
        public GameTests()
        {
            Start();
        }

        [Fact]
        public void ScoreAttackPausesRetriesAndCountsAClearWhenTheMinuteIsUp()
        {
            // The menu runs 30 frames, OK starts the game, and 300 more frames are expected to
            // reach the GameScene.
            BaseScene scene = Run(Press(Run(new ScoreAttackMenuScene(), 30), OK), 300);
            Assert.IsType<GameScene>(scene);

            // Pause, Down, OK picks the second pause item, which is expected to retry. The retry
            // counts no clear, but the time played so far is already added to
            // TotalRecord.PlayTime.
            scene = Press(Press(Press(scene, Pause), Down), OK);
            Assert.Equal(0, Record.Data.ScoreAttack.ClearCount1Minute);
            Assert.True(0 < Record.Data.TotalRecord.PlayTime);

            // 3600 frames plus 300 more run past the minute. The test then expects FINISH! on
            // screen, one clear, and more than 60000 ms of total play time.
            string log = WithScreenLog(() => scene = Run(scene, 3600 + 300));
            Assert.Contains("FINISH!", log);
            Assert.Equal(1, Record.Data.ScoreAttack.ClearCount1Minute);
            Assert.True(60000 < Record.Data.TotalRecord.PlayTime);

            // Three Downs and OK on the result menu are expected to lead back to the score attack
            // menu.
            scene = Press(Press(Press(Press(scene, Down), Down), Down), OK);
            Assert.IsType<ScoreAttackMenuScene>(Run(scene, 60));
        }

        [Fact]
        public void LineMarathonQuitFromThePauseMenuGoesBackToItsMenuAndKeepsThePlayTime()
        {
            BaseScene scene = Run(Press(Run(new LineMarathonMenuScene(), 30), OK), 300);
            // After 120 frames of play, Pause opens the menu, and four Downs move to its fifth
            // item, which the test expects to quit.
            scene = Press(Run(scene, 120), Pause);
            for (int i = 0; i < 4; i++)
            {
                scene = Press(scene, Down);
            }

            scene = Run(Press(scene, OK), 60);

            Assert.IsType<LineMarathonMenuScene>(scene);
            Assert.True(0 < Record.Data.TotalRecord.PlayTime);
            Assert.Equal(0, Record.Data.LineMarathon.ClearCount50Lines);
        }

        [Fact]
        public void EndlessLineMarathonEndsOnceTheMinosOutrunTheClearedLines()
        {
            BaseScene scene = Run(Press(Run(new EndlessMenuScene(1), 30), OK), 300);
            // EndlessMenuScene(1) is expected to set the private limit EndlessMinoLimit to 3.
            // Field returns it boxed, so it is compared as a long.
            Assert.Equal(3L, Field(typeof(GameScene), scene, "EndlessMinoLimit"));
            // 下のメタルラインの穴は乱数なので、ミノが穴を埋めてラインが消えることもある。終わるまで落とし続ける
            string log = "";
            for (int i = 0; i < 30 && !log.Contains("FINISH!"); i++)
            {
                log += WithScreenLog(() => scene = Run(Press(scene, HardDrop), 60));
            }

            Assert.Contains("FINISH!", log);
            Assert.Contains($"Record {Record.Data.TotalRecord.Lines} Lines", log);
            Assert.Equal(1, Record.Data.Endless.PlayCountLineMarathon);
            // The game ends once the minos outrun the cleared lines by the limit of 3, so
            // TotalMino must be at least Lines + 3.
            Assert.True(Record.Data.TotalRecord.Lines + 3 <= Record.Data.TotalRecord.TotalMino);
        }

        [Fact]
        public void TrainingWithOnlyIMinosAndNoMetalClearsFourLinesWithTenUprightIs()
        {
            var settings = new TrainingSettings();
            settings.MetalLineCount.ValueInt = 0;
            foreach (var mino in new[] { settings.MinoO, settings.MinoL, settings.MinoJ, settings.MinoS, settings.MinoZ, settings.MinoT })
            {
                mino.ValueBool = false;
            }

            // Up then OK on the training menu starts the game, in the same way as the other
            // training tests below.
            BaseScene scene = Run(Press(Press(Run(new TrainingMenuScene(settings), 30), Up), OK), 300);
            for (int column = 0; column < 10; column++)
            {
                scene = Press(scene, RightRotate);
                for (int i = 4; i != column; i += column < 4 ? -1 : 1)
                {
                    scene = Press(scene, column < 4 ? Left : Right);
                }

                scene = Run(Press(scene, ZeroHardDrop), 60);
            }

            string log = WithScreenLog(() =>
            {
                // Upright drops continue until the total record shows a cleared line, or for at
                // most 10 drops. ZeroHardDrop is also passed to Run, and 60 frames then let the
                // game reach GAME OVER.
                for (int i = 0; i < 10 && Record.Data.TotalRecord.Lines == 0; i++)
                {
                    scene = Run(Press(scene, RightRotate), 60, ZeroHardDrop);
                }

                scene = Run(scene, 60);
            });

            Assert.Contains("GAME OVER", log);
            Assert.Equal(4, Record.Data.Training.SpeedLines);
            Assert.Equal(4, Record.Data.TotalRecord.Lines);
            Assert.Equal(MinoType.I, Assert.Single(Record.Data.TotalRecord.AppearedMinos));
        }

        [Fact]
        public void TrainingWithPentominosOrHexominosTellsThatOnlyThePlayTimeIsRecorded()
        {
            var settings = new TrainingSettings();
            foreach (var mino in new[] { settings.PentoMino, settings.HexoMino })
            {
                mino.ValueBool = true;
                // Each of the two options is turned on alone, checked by pressing Up on the menu,
                // and turned off again before the next one.
                Assert.Contains("プレイ時間以外の記録は付きません", WithScreenLog(() => Press(Run(new TrainingMenuScene(settings), 30), Up)));
                mino.ValueBool = false;
            }
        }

        [Fact]
        public void TrainingWithTheCpuAssistRunsToGameOver()
        {
            var settings = new TrainingSettings();
            settings.CpuAssist.ValueBool = true;
            BaseScene scene = Run(Press(Press(Run(new TrainingMenuScene(settings), 30), Up), OK), 300);

            string log = WithScreenLog(() =>
            {
                for (int i = 0; i < 60; i++)
                {
                    scene = Run(Press(scene, HardDrop), 30);
                }
            });

            Assert.Contains("GAME OVER", log);
        }

        [Fact]
        public void CpuMatchIsLostByAPlayerWhoDropsEverythingInTheMiddleAndCanBeReplayed()
        {
            // Up then OK on the CPU match menu is expected to enter a CpuMatchGameScene.
            BaseScene scene = Run(Press(Press(Run(new CpuMatchMenuScene(), 30), Up), OK), 300);
            Assert.IsType<CpuMatchGameScene>(scene);

            string log = WithScreenLog(() =>
            {
                // Drops go on until the total record shows any mino, or for at most 100 drops. A
                // further 120 frames then let the lost result "0 - 1" appear.
                for (int i = 0; i < 100 && Record.Data.TotalRecord.TotalMino == 0; i++)
                {
                    scene = Run(Press(scene, HardDrop), 30);
                }

                scene = Run(scene, 120);
            });

            Assert.Contains("0 - 1", log);
            Assert.Equal(0, Record.Data.CpuMatch.WinningStreakLevel);

            // OK on the result is expected to start another CpuMatchGameScene.
            scene = Run(Press(scene, OK), 300);
            Assert.IsType<CpuMatchGameScene>(scene);
        }

        [Fact]
        public void ALineScoresTenTimesTheChainAndFallingBlocksAddAChain()
        {
            var game = NewGame();
            for (int column = 0; column < 9; column++)
            {
                Drop(game, true, column - 4);
            }

            Drop(game, false, 1);
            Assert.Equal(0, game.NowGameData.Lines);

            Drop(game, true, 5);

            Assert.Equal(4, game.NowGameData.Lines);
            Assert.Equal(1, game.NowGameData.MaxChain);
            // The expected score is 4 * 10 - 1 + 1 * 1, which is 40, with a maximum chain of 1.
            Assert.Equal(4 * 10 - 1 + 1 * 1, game.NowGameData.Score);
        }

        [Fact]
        public void JammingOverTenLinesComesInTensAndTheRestFollows()
        {
            var game = NewGame();
            // 1500 is added to the queued jamming before any drop. After eight upright drops the
            // test expects JammingScore to be back at 0.
            game.JammingMng.JammingScore += 1500;
            for (int column = 0; column < 8; column++)
            {
                Drop(game, true, column - 4);
            }

            Assert.Equal(0, game.JammingMng.JammingScore);
        }

        [Fact]
        public void JammingGrowsWithTheTimeElapsedAfterTheFirstMinute()
        {
            var jamming = NewGame().JammingMng;
            // Only the last argument, the frame count, changes: from just after 3600 to just after
            // 7200. Comparing the list with its sorted copy checks that the score never decreases
            // as the frame grows; equal scores are allowed.
            long[] scores = new long[] { 3601, 5400, 7199, 7201 }.Select(frame => jamming.CalcJammingScore(9, 0, 0, false, frame)).ToArray();

            Assert.Equal(scores.OrderBy(score => score), scores);
        }

        [Fact]
        public void APieceDoesNotMoveOrTurnIntoBlocksAndOnlyWhatItDidIsRecorded()
        {
            var game = NewGame();
            // Drop leaves the next piece in control. Its rotation and zero hard drop are expected
            // to put it at the bottom while it is still controllable, so the moves below apply to
            // it.
            Drop(game, true, -1);
            Step(game, g => g.Rotate(true));
            Step(game, g => g.HardDropGravity(false, true));
            var landed = game.ControlMino.Location;

            Step(game, g => g.MoveShift(false));
            Step(game, g => g.Rotate(true));
            // Moving left and turning right are both blocked, so the location and the second entry
            // of PoolPlacement, (0, -1), must stay as they were.
            Assert.Equal(landed, game.ControlMino.Location);
            Assert.Equal(new Point(0, -1), game.ControlMino.PoolPlacement[1]);

            Step(game, g => g.MoveShift(true));
            Step(game, g => g.Rotate(false));
            // Moving right and turning left both take effect: X grows by one block width, and the
            // second entry of PoolPlacement becomes (-1, 0).
            Assert.Equal(landed.X + BlockData.BlockSize.Width, game.ControlMino.Location.X);
            Assert.Equal(new Point(-1, 0), game.ControlMino.PoolPlacement[1]);

            var details = new ReplayDetails();
            game.SetReplayCodes(details);
            // Only moves that took effect are recorded. Drop(true, -1) gave RightRotate Left
            // ZeroHardDrop, and the next piece gave RightRotate ZeroHardDrop Right LeftRotate. The
            // blocked Left and RightRotate do not appear.
            Assert.Equal("RightRotate Left ZeroHardDrop RightRotate ZeroHardDrop Right LeftRotate", string.Join(" ", details.ReplayCodes.Select(code => code.Code)));
        }

        [Fact]
        public void TheGameIsOverWhenAFixedPieceReachesTheGameoverLine()
        {
            var game = NewGame();
            // Five upright Is stacked in the centre column keep the game going, and the sixth is
            // expected to reach the game-over line.
            for (int i = 0; i < 5; i++)
            {
                Drop(game, true, 0);
            }

            Assert.False(game.IsGameover);
            Drop(game, true, 0);
            Assert.True(game.IsGameover);
        }

        [Fact]
        public void EveryMinoIsConnectedFitsThePoolAndBelongsToOneGroupOnce()
        {
            var types = (MinoType[])Enum.GetValues(typeof(MinoType));
            foreach (var type in types)
            {
                var points = MinoShape.TypeToPoints(type);
                // Each shape lists its origin cell first and has no repeated cell. Its X stays
                // within -4..5 and its Y is -3 or more.
                Assert.Equal(Point.Empty, points[0]);
                Assert.Equal(points.Length, points.Distinct().Count());
                Assert.True(points.All(p => -4 <= p.X && p.X <= 5 && -3 <= p.Y), type.ToString());
                var reached = new HashSet<Point> { points[0] };
                for (int added = 1; added != 0;)
                {
                    // This is a flood fill. Each pass adds every cell at Manhattan distance 1 from
                    // a reached cell, and Count(reached.Add) both adds and counts them. The loop
                    // stops on a pass that adds none. Example: cells (0,0), (1,0) and (3,0) reach
                    // only two, so the connectivity assertion below would fail.
                    added = points.Where(p => !reached.Contains(p) && reached.Any(r => Math.Abs(r.X - p.X) + Math.Abs(r.Y - p.Y) == 1)).Count(reached.Add);
                }

                Assert.True(reached.Count == points.Length, type.ToString());
                Assert.False(string.IsNullOrEmpty(MinoShape.TypeToName(type)));
            }

            var groups = new[] { MinoShape.Pentominos, MinoShape.Hexominos, MinoShape.ExMinos, MinoShape.RareMinos, MinoShape.SRareMinos, MinoShape.URareMinos };
            var grouped = groups.SelectMany(group => group).ToArray();
            Assert.Equal(grouped.Length, grouped.Distinct().Count());
            // Sorted by enum value, the grouped types must be exactly the MinoTypes after the
            // first seven. So every later type is in exactly one group, and the first seven types
            // are in none.
            Assert.Equal(types.Skip(7), grouped.OrderBy(type => type));
            Assert.All(MinoShape.Pentominos, type => Assert.Equal(5, MinoShape.TypeToPoints(type).Length));
            Assert.All(MinoShape.Hexominos, type => Assert.Equal(6, MinoShape.TypeToPoints(type).Length));
            // 18 and 60 are the known numbers of pentominoes and hexominoes when rotations count
            // as the same shape and mirror images do not. So the two groups cover every such
            // shape.
            Assert.Equal(18, MinoShape.Pentominos.Select(Shape).Distinct().Count());
            Assert.Equal(60, MinoShape.Hexominos.Select(Shape).Distinct().Count());
        }

        [Fact]
        public void SymmetryFollowsTheShape()
        {
            Assert.True(MinoShape.IsRotationalSymmetry(MinoType.O) && MinoShape.IsPointSymmetry(MinoType.O));
            Assert.True(MinoShape.IsPointSymmetry(MinoType.S) && !MinoShape.IsRotationalSymmetry(MinoType.S));
            Assert.False(MinoShape.IsPointSymmetry(MinoType.T) || MinoShape.IsRotationalSymmetry(MinoType.T));
            Assert.True(MinoShape.IsRotationalSymmetry(MinoType.X5) && MinoShape.IsRotationalSymmetry(MinoType.URareSwastika));
            Assert.False(MinoShape.IsPointSymmetry(MinoType.SRareHeart));
        }

        /// <summary>回転しても同じになる形の表し方（4 向きのうち辞書順で最小のもの）</summary>
        private static string Shape(MinoType type)
        {
            var points = MinoShape.TypeToPoints(type);
            return Enumerable.Range(0, 4).Select(r =>
            {
                for (int i = 0; i < r; i++)
                {
                    // points is reassigned across the four calls, so the calls turn the shape by
                    // 0, 1, 1 + 2 = 3 and 3 + 3 = 6 quarter turns in total. Modulo 4 these are
                    // still all four orientations. Each turn maps (x, y) to (-y, x).
                    points = points.Select(p => new Point(-p.Y, p.X)).ToArray();
                }

                int minX = points.Min(p => p.X), minY = points.Min(p => p.Y);
                // After the shift to minimum 0, the coordinates of the five- and six-cell shapes
                // this is used on stay below 10, so x * 10 + y gives each cell its own number.
                // Sorting the numbers makes the string independent of the order of the points.
                return string.Join(" ", points.Select(p => (p.X - minX) * 10 + p.Y - minY).OrderBy(v => v));
            }).OrderBy(shape => shape, StringComparer.Ordinal).First();
        }

        /// <summary>Iミノだけでメタルブロックのない、トレーニングの設定のゲーム</summary>
        private static GameManager NewGame()
        {
            var settings = new TrainingSettings();
            settings.MetalLineCount.ValueInt = 0;
            // A single block colour is also set.
            settings.BlockColorCount.ValueInt = 1;
            foreach (var mino in new[] { settings.MinoO, settings.MinoL, settings.MinoJ, settings.MinoS, settings.MinoZ, settings.MinoT })
            {
                mino.ValueBool = false;
            }

            var game = new GameManager(new Point(220, 70));
            game.SetTrainingSetting(settings);
            game.ResetData();
            game.Start();
            return game;
        }

        /// <summary>操作を一つしてから 1 フレーム進める（GameScene の 1 フレームと同じ順）</summary>
        private static void Step(GameManager game, Action<GameManager> action)
        {
            action(game);
            game.UpdateData();
        }

        /// <summary>Iミノを縦（または横）にして中心から shift 列ずらしてゼロハードドロップし、次のミノが出るまで進める</summary>
        private static void Drop(GameManager game, bool upright, int shift)
        {
            // One frame passes with no input before the moves are made.
            Step(game, g => { });
            if (upright)
            {
                Step(game, g => g.Rotate(true));
            }

            // shift counts columns from the spawn position, and its sign gives the direction.
            // Example: -4 makes four Left moves, and 5 makes five Right moves.
            for (int i = 0; i < Math.Abs(shift); i++)
            {
                Step(game, g => g.MoveShift(0 < shift));
            }

            Step(game, g => g.HardDropGravity(false, true));
            // Frames run first until control is lost after the drop, then until it returns. Drop
            // therefore returns with the next piece in play and with any line clears of this piece
            // already counted.
            while (game.IsControlable)
            {
                game.UpdateData();
            }

            while (!game.IsControlable)
            {
                game.UpdateData();
            }
        }
    }
}
