/*
 * Tests the trophy feature at two levels: screen flow from the collection menu into TrophyScene
 * and back, and the ranking, update and notice logic behind it. Screen tests capture a text log of
 * drawn frames with WithScreenLog, and Frames and Shows search it for strings. Tests that read
 * Record.Data first give it a new MainData and call Trophy.Init, because that data is static and
 * shared between tests.
 */
using System;
using System.IO;
using System.Linq;
using DxLibDLL;
using Kowaris_ex.KeyInput;
using Kowaris_ex.PlayData;
using Record = Kowaris_ex.PlayData.Record;
using Kowaris_ex.PlayData.TrophyData;
using Kowaris_ex.Secenes;
using Kowaris_ex.Secenes.MenuScenes.Collection;
using Xunit;
using static Kowaris_ex.Tests.TestProgram;

namespace Kowaris_ex.Tests
{
    public class TrophyTests
    {
        [Fact]
        public void TheTrophyListOpensFromTheCollectionMenuAndCancelGoesBack()
        {
            Record.Data = new MainData();
            Trophy.Init();
            BaseScene scene = new CollectionMenuScene(2);

            string log = WithScreenLog(() =>
            {
                scene = Run(scene, 30);
                scene = Run(scene, 1, KeyManager.OK.Code);
                scene = Run(scene, 30);
                Assert.IsType<TrophyScene>(scene);
                scene = Run(scene, 1, KeyManager.MenuPageRight.Code);
                scene = Run(scene, 1);
                scene = Run(scene, 1, KeyManager.Cancel.Code);
                scene = Run(scene, 30);
            });

            Assert.IsType<CollectionMenuScene>(scene);
            // The first list page must show ファン with its next condition and must not yet show
            // ベテラン.
            Assert.Contains(Frames(log), frame => Shows(frame, "ファン") && Shows(frame, "次: プレイ時間が1時間以上になる") && !Shows(frame, "ベテラン"));
            // After MenuPageRight, some frame shows ベテラン without ファン, so the page turn replaced
            // the listed entries.
            Assert.Contains(Frames(log), frame => Shows(frame, "ベテラン") && !Shows(frame, "ファン"));
            // This text is on the last captured frame, which is drawn after Cancel returned to
            // CollectionMenuScene.
            Assert.True(Shows(Frames(log).Last(), "これまでのプレイで達成した実績の記録を閲覧します。"));
        }

        [Fact]
        public void ACountReachesOneRankForEachThresholdItMeets()
        {
            // The thresholds rise, so a count of 49 meets 1, 10 and 30 and gives Silver. A count
            // of 100 meets all five, gives Rainbow and leaves no next condition. A count of 0
            // meets none, so the next condition uses the first threshold.
            var trophy = new TrophyDetails("ファイター", "オンライン対戦", "{0}回", "オンライン対戦を{0}回以上する", new[] { 1, 10, 30, 50, 100 });

            trophy.SetTrophy(0);
            Assert.Equal(TrophyRank.None, trophy.Trophy);
            Assert.Equal("オンライン対戦を1回以上する", trophy.NextCondition);
            trophy.SetTrophy(49);
            Assert.Equal(TrophyRank.Silver, trophy.Trophy);
            Assert.Equal("49回", trophy.ValueText);
            Assert.Equal("オンライン対戦を50回以上する", trophy.NextCondition);
            trophy.SetTrophy(100);
            Assert.Equal(TrophyRank.Rainbow, trophy.Trophy);
            Assert.Null(trophy.NextCondition);
        }

        [Fact]
        public void AClearTimeRanksLowerAsBetterAndZeroMeansNeverPlayed()
        {
            // The thresholds fall and false is passed, so a shorter time meets more of them. The
            // four format slots take hours, minutes, seconds and milliseconds.
            var trophy = new TrophyDetails("ショートランナー", "ラインマラソン 50Lines", "{0:D2}:{1:D2}:{2:D2}.{3:D3}", "{0}以内にクリアする",
                new[] { new TimeSpan(0, 3, 0), new TimeSpan(0, 2, 0), new TimeSpan(0, 1, 40), new TimeSpan(0, 1, 20), new TimeSpan(0, 1, 0) }, false);

            trophy.SetTrophy(TimeSpan.Zero);
            Assert.Equal(TrophyRank.None, trophy.Trophy);
            Assert.Equal("-", trophy.ValueText);
            // 1:40.500 is half a second over the 1:40 threshold, so 1:40 stays the next target and
            // prints as 00:01:40.
            trophy.SetTrophy(new TimeSpan(0, 0, 1, 40, 500));
            Assert.Equal(TrophyRank.Bronze, trophy.Trophy);
            Assert.Equal("00:01:40.500", trophy.ValueText);
            Assert.Equal("00:01:40以内にクリアする", trophy.NextCondition);
        }

        [Fact]
        public void UpdateReturnsJustTheTrophiesABetterRecordRaised()
        {
            Record.Data = new MainData();
            Trophy.Init();

            Record.Data.TotalRecord.MaxCombos = 12;
            Record.Data.LineMarathon.HighScore50Lines.ClearTime = 200000;
            // Only the combo count earns a rank here, so the clear time contributes nothing to the
            // returned list.
            var raised = Trophy.Update();
            Assert.Equal(new[] { "コンボマスター" }, raised.Select(trophy => trophy.Name));
            Assert.Equal(TrophyRank.Bronze, raised[0].Trophy);

            // Going from 12 to 14 combos reaches no new rank, so Update reports nothing.
            Record.Data.TotalRecord.MaxCombos = 14;
            Assert.Empty(Trophy.Update());
        }

        [Fact]
        public void TheNoticeShowsANewTrophyForThreeSecondsThenClearsItself()
        {
            var trophy = new TrophyDetails("ファイター", "オンライン対戦", "{0}回", "オンライン対戦を{0}回以上する", new[] { 1, 10, 30, 50, 100 });
            trophy.SetTrophy(1);
            var notice = new TrophyNotice();

            string log = WithScreenLog(() =>
            {
                notice.SetTrophy(new[] { trophy });
                // An empty array passed right after a new trophy leaves that trophy on screen.
                notice.SetTrophy(new TrophyDetails[0]);
                for (int i = 0; i < 181; i++)
                {
                    notice.Draw();
                    DX.ScreenFlip();
                }
                notice.SetTrophy(new[] { trophy });
                notice.Draw();
                DX.ScreenFlip();
                notice.SetTrophy(null);
                notice.Draw();
                DX.ScreenFlip();
            });

            var frames = Frames(log);
            Assert.Equal(4, frames.Length);
            Assert.True(Shows(frames[0], "ファイター"));
            // The first line of each frame block is its frame number. The notice stays unchanged
            // for 180 frames, the three seconds in the test name.
            Assert.Equal(180, long.Parse(frames[1][0]) - long.Parse(frames[0][0]));
            Assert.True(Shows(frames[2], "ファイター"));
            // Passing null cleared the notice at once, so nothing follows the frame number.
            Assert.Equal("", frames[3][1]);
        }

        // 記録のフレーム毎の行（先頭はフレーム番号、以降は "x,y 文字列"）
        private static string[][] Frames(string log)
        {
            // RemoveEmptyEntries drops the empty text before the first "frame " marker.
            return log.Split(new[] { "frame " }, StringSplitOptions.RemoveEmptyEntries).Select(block => block.Split('\n')).ToArray();
        }

        private static bool Shows(string[] frame, string text)
        {
            // Matching on " " plus the text at the end of a line finds it after the "x,y" prefix.
            // A longer string that ends with the same text also matches.
            return frame.Any(line => line.EndsWith(" " + text));
        }
    }
}
