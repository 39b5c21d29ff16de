/*
 * Checks parts of the game that can be tested without playing it. It covers how score attack and
 * line marathon results update their records, and how the int, string and bool setting parameters
 * step and format their values. It also checks that the block design and colour are read from
 * Properties.Settings, and that background rotation survives an empty image list. Further tests
 * check where a float image lands when centred and slid, and that the BGM volume can be set while
 * many tracks load on another thread. Tests that change shared static objects (Settings.Default,
 * BackgroundImage.BackImage, DxSound) save what they change and restore it in a finally block, so
 * a failing assertion does not carry over into later tests.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Kowaris_ex.DxUtility;
using Kowaris_ex.Game;
using Kowaris_ex.Game.BlockDesign;
using Kowaris_ex.PlayData;
using Kowaris_ex.Prameters;
using Xunit;

namespace Kowaris_ex.Tests
{
    public class FoundationTests
    {
        [Fact]
        public void ScoreAttackKeepsOnlyAHigherScoreAndCountsFullTimeAsClear()
        {
            var data = new ScoreAttackData();
            string highScore = "";

            // 180000 ms is the whole three minutes, so this first play counts as a clear, and with
            // zero rotations it is also the no-rotate record. It returns true and writes "500 pt"
            // into highScore. The second play scores 400 after 20000 ms with rotations, so it
            // returns false and leaves every value of the first play in place, including the clear
            // count of 1.
            Assert.True(data.ApplyResult(3, new GameData { Score = 500, PlayTime = 180000, RotateCount = 0 }, ref highScore));
            Assert.Equal("500 pt", highScore);
            Assert.False(data.ApplyResult(3, new GameData { Score = 400, PlayTime = 20000, RotateCount = 5 }, ref highScore));
            Assert.Equal(500, data.HighScore3Minutes.Score);
            Assert.Equal(180000, data.HighScore3Minutes.ClearTime);
            Assert.Equal(1, data.ClearCount3Minutes);
            Assert.Equal(500, data.NoRotateHighScore3Minutes);
        }

        [Fact]
        public void LineMarathonRanksAClearAboveMoreScoreAndThenTheFasterClear()
        {
            var data = new LineMarathonData();
            string highScore = "";

            // Traced through the five calls: 30 lines and 9000 points is a first record (true). A
            // 50-line clear with only 100 points beats it (true). 49 lines with 99999 points loses
            // to the clear (false). A clear at 95000 ms is slower than 90000 (false). A clear at
            // 80000 ms is faster (true).
            Assert.True(data.ApplyResult(50, new GameData { Lines = 30, Score = 9000 }, ref highScore));
            Assert.True(data.ApplyResult(50, new GameData { Lines = 50, ClearTime = 90000, Score = 100, TotalMino = 80 }, ref highScore));
            Assert.False(data.ApplyResult(50, new GameData { Lines = 49, Score = 99999 }, ref highScore));
            Assert.False(data.ApplyResult(50, new GameData { Lines = 50, ClearTime = 95000, Score = 500, TotalMino = 70 }, ref highScore));
            Assert.True(data.ApplyResult(50, new GameData { Lines = 50, ClearTime = 80000, Score = 50, TotalMino = 90 }, ref highScore));
            Assert.Equal(80000, data.HighScore50Lines.ClearTime);
            // The three 50-line plays are the clears. FewMino50Lines is 70, the smallest TotalMino
            // among them, even though that play set no record. The 49-line play, whose TotalMino
            // is 0, is not counted.
            Assert.Equal(3, data.ClearCount50Lines);
            Assert.Equal(70, data.FewMino50Lines);
        }

        [Fact]
        public void ParamIntStepsWithinItsBoundsAndFormatsItsValue()
        {
            // As the assertions bear out, the arguments are a name, default 50, minimum 50,
            // maximum 1000, step 50 and a format string. Decrementing at the minimum leaves 50,
            // and one step up gives 100, shown as "100ライン". From 990 a full step would give 1040,
            // and the test expects the value to stop at the maximum of 1000.
            var param = new ParamInt("目標ライン数", 50, 50, 1000, 50, "{0}ライン");

            Assert.True(param.IsMinValue && param.IsDefaultValue);
            param.Decrement();
            Assert.Equal(50, param.ValueInt);
            param.Increment();
            Assert.Equal("100ライン", param.ValueToString);
            Assert.False(param.IsDefaultValue);
            param.ValueInt = 990;
            param.Increment();
            Assert.True(param.IsMaxValue);
            Assert.Equal(1000, (int)param.Value);
        }

        [Fact]
        public void ParamStringAndParamBoolStepThroughTheirChoices()
        {
            // The choices start at index 0, the empty name. Two steps reach index 2, the last
            // entry "Sky", which is also the maximum.
            var image = new ParamString("背景イメージ選択", "", new[] { "", "Default", "Sky" });
            image.Increment();
            image.Increment();
            Assert.True(image.IsMaxValue);
            Assert.Equal("Sky", image.ValueToString);
            Assert.Equal(2, image.Index);

            // For a bool parameter false is the minimum and true the maximum, shown as "ON".
            var visible = new ParamBool("フレームレート表示", false);
            Assert.True(visible.IsMinValue);
            visible.Increment();
            Assert.True(visible.IsMaxValue && (bool)visible.Value);
            Assert.Equal("ON", visible.ValueToString);
        }

        [Fact]
        public void BlockDesignIsReadFromTheSettings()
        {
            // The design name and first block colour are saved before they are changed. The
            // finally block restores them and calls LoadBlockDesign again, because the templates
            // are static and the settings object is shared with the other tests.
            var settings = Properties.Settings.Default;
            string design = settings.BlockDesign;
            Color color = settings.BlockColor1;
            try
            {
                settings.BlockDesign = "Angular";
                settings.BlockColor1 = Color.FromArgb(10, 20, 30);
                BlockDesignTemplate.LoadBlockDesign();

                Assert.Equal("Angular", BlockDesignTemplate.SelectedTemplate.TemplateName);
                // Colours are compared as ARGB integers, so only the colour value matters. The
                // colour stored in the settings is expected on template 0 after loading.
                Assert.Equal(Color.FromArgb(10, 20, 30).ToArgb(), BlockDesignTemplate.Templates[0].ColorBlock1.BlockColor.ToColor().ToArgb());
            }
            finally
            {
                settings.BlockDesign = design;
                settings.BlockColor1 = color;
                BlockDesignTemplate.LoadBlockDesign();
            }
        }

        [Fact]
        public void BackgroundRotationStaysInTheListAfterRotatingAnEmptyOne()
        {
            var background = BackgroundImage.BackImage;
            var images = background.Images.ToList();
            int selected = background.SelectedIndex;
            try
            {
                // Init runs twice on an empty list, and the test only needs both calls to return
                // without an exception. Loading Default.png must then succeed, and the next Init
                // must select it.
                background.Images.Clear();
                background.Init();
                background.Init();
                Assert.True(background.LoadImage(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Image", "GameBack", "Default.png")));

                background.Init();
                Assert.Equal("Default.png", background.SelectedImage);
            }
            finally
            {
                background.Images.Clear();
                background.Images.AddRange(images);
                background.SelectedIndex = selected;
            }
        }

        [Fact]
        public void AFloatImageDrawsWhereCenteringAndSlidingPutIt()
        {
            var image = new DxImageF(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, PublicFolders.GameFolder, "Bomb.png"));
            image.LocationF = new PointF(0.5f, 0.25f);
            // SetMiddleCenter is expected to centre the image but keep the fractional offsets 0.5
            // and 0.25 set just before, so the centred position gains .5 on X and .25 on Y.
            image.SetMiddleCenter();
            Assert.Equal(new PointF((Program.WindowSize.Width - image.Width) / 2 + 0.5f, (Program.WindowSize.Height - image.Height) / 2 + 0.25f), image.LocationF);
            image.BoundaryValue = 0;
            // With BoundaryValue 0, sliding in from the right by the whole window width is
            // expected to end with X back at its fraction, 0.5.
            image.SlideRightToLeft(Program.WindowSize.Width);
            Assert.Equal(0.5f, image.LocationF.X);
            image.Release();
        }

        [Fact]
        public async Task MusicVolumeChangesWhileTracksLoadInTheBackground()
        {
            string file = Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, PublicFolders.DefaultGameBgmFolder))[0];
            // 2000 sounds of one BGM file give the background task enough loading work that the
            // loop below runs while loads are in progress. The main thread keeps setting
            // BgmVolumeRatio until the task completes, and an exception on either thread fails the
            // test.
            var sounds = Enumerable.Range(0, 2000).Select(i => new DxSound(file, true)).ToArray();
            Task loading = Task.Run(() => Array.ForEach(sounds, sound => sound.LoadAsync().Wait()));
            try
            {
                while (!loading.IsCompleted)
                    DxSound.BgmVolumeRatio = 50;
            }
            finally
            {
                // Awaiting here makes sure every load has ended before the sounds are released,
                // and rethrows a load failure. LoadSetting is then called after the ratio was
                // forced to 50 by the loop.
                await loading;
                Array.ForEach(sounds, sound => sound.Release());
                DxSound.LoadSetting();
            }
        }
    }
}
