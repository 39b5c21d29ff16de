/*
 * Shows a scrollable list of the player's saved play statistics as label/value rows, with eight
 * rows visible at a time. The constructor reads the record data once, builds a panel, label and
 * value text for every row, and lays out the scroll bar and arrows. CheckKey turns held arrow or
 * page keys into a new row offset and starts a slide. DrawWait then moves all rows and the scroll
 * bar a little each frame until the slide ends, and draws the frame. OK or Cancel leaves through
 * CloseScene to the collection menu.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Kowaris_ex.DxUtility;
using Kowaris_ex.KeyInput;
using static Kowaris_ex.PlayData.Record;

namespace Kowaris_ex.Secenes.MenuScenes.Collection
{
	class PlayRecordScene : FadeScene
	{
		/// <summary>
		/// Number of rows that fit between the top and bottom bands; also the largest jump a page
		/// key makes.
		/// </summary>
		private const int MaxDisplay = 8;

		/// <summary>
		/// Label/value pairs in display order; the row arrays below use the same index.
		/// </summary>
		private readonly List<KeyValuePair<string, string>> Records;

		private readonly DxImage TopBackImage = DxResources.LightYellowBackImage.Clone();
		/// <summary>
		/// Clone of TopBackImage made in the constructor, wiped to a thin band at the bottom of the
		/// window so rows passing under it are hidden.
		/// </summary>
		private readonly DxImage BottomBackImage;
		private readonly DxImage MenuTitleImage = DxResources.LightYellowMenuImage.Clone();
		private readonly DxString MenuTitleText = new DxString("プレイレコード", DxStringSize.Default);
		private readonly DxImage UpArrow = DxResources.UpArrow.Clone();
		private readonly DxImage GrayUpArrow = DxResources.GrayUpArrow.Clone();
		private readonly DxImage DownArrow = DxResources.DownArrow.Clone();
		private readonly DxImage GrayDownArrow = DxResources.GrayDownArrow.Clone();
		private readonly DxImage ScrollBar = DxResources.ScrollBar.Clone();
		private readonly DxRectangle ScrollBarBack = new DxRectangle();
		private readonly DxSound CursorMoveSound = DxResources.CursorMoveSound.Clone();
		private readonly DxSound CancelSound = DxResources.PauseSound.Clone();

		/// <summary>
		/// Pixels the scroll bar moves per one-row step, so that at SlideCount == MaxSlideCount the
		/// bar reaches the bottom of its track.
		/// </summary>
		private readonly float ScrollBarSlideDistance;
		/// <summary>
		/// Float copy of the scroll bar position; per-frame moves are fractional, so they add up
		/// here and are truncated into ScrollBar.Y.
		/// </summary>
		private float ScrollBarY;
		private readonly DxImage ItemImage = DxResources.LongBlackPanel.Clone();

		/// <summary>
		/// Per-row panel, label and value drawables, indexed like Records; their Y positions are
		/// all shifted together while sliding.
		/// </summary>
		private readonly DxImage[] ItemImages;
		private readonly DxString[] ItemTextImages;
		private readonly DxString[] ItemValueImages;

		/// <summary>
		/// Rows currently scrolled off the top, kept in 0..MaxSlideCount. CheckKey changes it as
		/// soon as a key is accepted, before the animation has run.
		/// </summary>
		private int SlideCount;
		private readonly int MaxSlideCount;
		/// <summary>
		/// Rows the current slide covers: 1 for an arrow key, up to MaxDisplay for a page key.
		/// </summary>
		private int SlideTimes;
		/// <summary>
		/// True while a slide is animating; CheckKey starts no new slide until DrawWait clears it.
		/// </summary>
		private bool IsSlideNow;
		private bool IsSlideDown = true;
		/// <summary>
		/// Pixels moved so far in the current slide, reset to 0 when it ends.
		/// </summary>
		private int SlideDistance;
		
		private readonly KeyInfoMessagePanel KeyInfoPanel = new KeyInfoMessagePanel(
			$"{KeyManager.MenuUp}{KeyManager.MenuDown} カーソル移動\n" +
			$"{KeyManager.MenuPageLeft}{KeyManager.MenuPageRight} ページ送り  {KeyManager.Cancel} 戻る"
		);

		public PlayRecordScene() : base()
		{
			var missions = PlayData.Missions.MissionMasterData.Load(out var errorMessage);
			// If the mission data can't be loaded, this row keeps its "0 / 0" default instead of a
			// cleared count.
			var missionRecord = new KeyValuePair<string, string>("ミッションモードクリア数", "0 / 0");
			if (missions != null)
			{
				var missionText = $"{Data.Mission.ClearedMissions.Count} / {missions.MissionData.Length}";
				missionRecord = new KeyValuePair<string, string>("ミッションモードクリア数", missionText);
			}
			Records = new List<KeyValuePair<string, string>>
			{
				new KeyValuePair<string, string>("ゲームを初めて起動した日時", Data.FirstStartupString),
				new KeyValuePair<string, string>("ゲームを前回起動した日時", Data.RecentStartupString),
				new KeyValuePair<string, string>("ゲームを起動した回数", $"{Data.StartupCount} 回"),

				new KeyValuePair<string, string>("プレイ時間", Data.TotalRecord.PlayTimeString),
				new KeyValuePair<string, string>("累計獲得スコア", $"{Data.TotalRecord.Score} pt"),
				new KeyValuePair<string, string>("累計ライン数", $"{Data.TotalRecord.Lines} Lines"),
				new KeyValuePair<string, string>("最大コンボ数", $"{Data.TotalRecord.MaxCombos} Combos"),
				new KeyValuePair<string, string>("10コンボ以上した回数", $"{Data.TotalRecord.Combo10Count} 回"),
				new KeyValuePair<string, string>("20コンボ以上した回数", $"{Data.TotalRecord.Combo20Count} 回"),
				new KeyValuePair<string, string>("30コンボ以上した回数", $"{Data.TotalRecord.Combo30Count} 回"),
				new KeyValuePair<string, string>("累計連鎖数", $"{Data.TotalRecord.TotalChain} Chains"),
				new KeyValuePair<string, string>("最大連鎖数", $"{Data.TotalRecord.MaxChain} Chains"),
				new KeyValuePair<string, string>("累計ミノ消費数", $"{Data.TotalRecord.TotalMino} 個"),
				new KeyValuePair<string, string>("累計破壊ブロック数", $"{Data.TotalRecord.CrushBlock} 個"),
				new KeyValuePair<string, string>("累計ライン巻き込みブロック数",$"{Data.TotalRecord.LineIncludeBlock} 個"),

				new KeyValuePair<string, string>("スコアアタック 1 分 クリア回数", $"{Data.ScoreAttack.ClearCount1Minute} 回"),
				new KeyValuePair<string, string>("スコアアタック 1 分 ハイスコア", Data.ScoreAttack.HighScore1MinuteString),
				new KeyValuePair<string, string>("スコアアタック 3 分 クリア回数", $"{Data.ScoreAttack.ClearCount3Minutes} 回"),
				new KeyValuePair<string, string>("スコアアタック 3 分 ハイスコア", Data.ScoreAttack.HighScore3MinutesString),
				new KeyValuePair<string, string>("スコアアタック 10 分 クリア回数", $"{Data.ScoreAttack.ClearCount10Minutes} 回"),
				new KeyValuePair<string, string>("スコアアタック 10 分 ハイスコア", Data.ScoreAttack.HighScore10MinutesString),

				new KeyValuePair<string, string>("ラインマラソン 50 Lines クリア回数", $"{Data.LineMarathon.ClearCount50Lines} 回"),
				new KeyValuePair<string, string>("ラインマラソン 50 Lines ハイスコア", Data.LineMarathon.HighScore50LinesString),
				new KeyValuePair<string, string>("ラインマラソン 300 Lines クリア回数", $"{Data.LineMarathon.ClearCount300Lines} 回"),
				new KeyValuePair<string, string>("ラインマラソン 300 Lines ハイスコア", Data.LineMarathon.HighScore300LinesString),
				new KeyValuePair<string, string>("ラインマラソン 1000 Lines クリア回数", $"{Data.LineMarathon.ClearCount1000Lines} 回"),
				new KeyValuePair<string, string>("ラインマラソン 1000 Lines ハイスコア", Data.LineMarathon.HighScore1000LinesString),

				new KeyValuePair<string, string>("エンドレススコアアタック プレイ回数", $"{Data.Endless.PlayCountScoreAttack} 回"),
				new KeyValuePair<string, string>("エンドレススコアアタック ハイスコア", Data.Endless.HighScoreScoreAttackString),
				new KeyValuePair<string, string>("エンドレスラインマラソン プレイ回数", $"{Data.Endless.PlayCountLineMarathon} 回"),
				new KeyValuePair<string, string>("エンドレスラインマラソン ハイスコア", Data.Endless.HighScoreLineMarathonString),
				new KeyValuePair<string, string>("エンドレス10コンボサバイバル プレイ回数", $"{Data.Endless.PlayCountComboSurvival} 回"),
				new KeyValuePair<string, string>("エンドレス10コンボサバイバル ハイスコア", Data.Endless.HighScoreComboSurvivalString),

				missionRecord,
				new KeyValuePair<string, string>("3連勝したことのあるCPUの最高Lv", 0 < Data.CpuMatch.WinningStreakLevel
					? "Lv." + Data.CpuMatch.WinningStreakLevel : "-"),

				new KeyValuePair<string, string>("フリーマッチ 対戦回数", $"{Data.Match.FreeMatchCount} 回"),
				new KeyValuePair<string, string>("フリーマッチ 勝利回数", $"{Data.Match.FreeMatchWinCount} 回"),
				new KeyValuePair<string, string>("ルームマッチ 対戦回数", $"{Data.Match.RoomMatchCount} 回"),
				new KeyValuePair<string, string>("ルームマッチ 勝利回数", $"{Data.Match.RoomMatchWinCount} 回"),
			};

			//viewのための画像生成
			BottomBackImage = TopBackImage.Clone();

			// The top band covers the title plus half its height again, which is also where the
			// first row starts, so row 0 sits right under it.
			TopBackImage.WipeHeight = MenuTitleImage.Height + MenuTitleImage.Height / 2;
			// The bottom band is half a title height tall and drawn only over the last half-title
			// of the window.
			BottomBackImage.Y = Program.WindowSize.Height - MenuTitleImage.Height / 2;
			BottomBackImage.WipeTop = Program.WindowSize.Height - MenuTitleImage.Height / 2;
			BottomBackImage.WipeHeight = MenuTitleImage.Height / 2;

			MenuTitleText.DrawingArea = new Rectangle(0, 0, MenuTitleImage.Width, MenuTitleImage.Height);
			MenuTitleText.SetMiddle(15);
			MenuTitleText.StringColor = DxColor.Black;
			// Furthest scroll offset: with the 39 records listed above and 8 visible rows this is
			// 31.
			MaxSlideCount = Records.Count - MaxDisplay;

			GrayUpArrow.SetCenter(MenuTitleImage.Height);
			// Colored arrows share the gray arrows' positions so they can be drawn over them when
			// scrolling that way is possible.
			UpArrow.Location = GrayUpArrow.Location;
			GrayDownArrow.SetCenter(BottomBackImage.WipeTop);
			DownArrow.Location = GrayDownArrow.Location;

			ScrollBarBack.Location = new Point(Program.WindowSize.Width - ScrollBar.Width,
				MenuTitleImage.Height + MenuTitleImage.Height / 2);
			// The track spans exactly the MaxDisplay visible rows.
			ScrollBarBack.Size = new Size(ScrollBar.Width, ItemImage.Height * MaxDisplay);
			ScrollBarBack.Alpha = 127;

			ScrollBar.Location = ScrollBarBack.Location;
			// E.g. a 480 px track, a 60 px bar and 31 steps give 420 / 31 ≈ 13.55 px per step.
			ScrollBarSlideDistance = (ScrollBarBack.Height - ScrollBar.Height) / (float) MaxSlideCount;
			ScrollBarY = ScrollBar.Y;

			ItemImages = new DxImage[Records.Count];
			ItemTextImages = new DxString[Records.Count];
			ItemValueImages = new DxString[Records.Count];
			int y = MenuTitleImage.Height + MenuTitleImage.Height / 2;
			for (int i = 0; i < Records.Count; i++)
			{
				DxImage image = ItemImage.Clone();
				// Rows are stacked one panel height apart under the top band; rows past the eighth
				// start below the window and come into view by sliding.
				int imageY = y + image.Height * i;
				image.Location = new Point(0, imageY);
				ItemImages[i] = image;

				DxString itemString = new DxString(Records[i].Key, DxStringSize.Default)
				{
					Location = new Point(15, image.Y + 15)
				};
				ItemTextImages[i] = itemString;

				DxString valueString = new DxString(Records[i].Value, DxStringSize.Default);
				// Right-aligns the value: its right end sits the scroll bar's width plus 10 px
				// left of the panel's right edge, on the label's line.
				valueString.Location = new Point(image.X + image.Width - valueString.Width - ScrollBar.Width - 10,
					itemString.Y);
				ItemValueImages[i] = valueString;
			}
		}


		/// <summary>
		/// Advances any running slide by one frame, then draws rows, covering bands, key help,
		/// scroll bar, arrows and title in that order, so later items paint over earlier ones.
		/// </summary>
		protected override void DrawWait()
		{

			if (IsSlideNow)
			{
				// Each frame moves a quarter of a row height times the rows in the slide, so a
				// slide takes about four frames whatever its length; integer division can leave
				// the total short or over.
				int slide = ItemImage.Height / 4 * SlideTimes;
				float scrollBarSlide = ScrollBarSlideDistance / 4 * SlideTimes;
				SlideDistance += slide;
				// On the frame that reaches or passes the target, the overshoot is taken off this
				// frame's move. E.g. row height 62, one row: 62 / 4 = 15 per frame, totals 15, 30,
				// 45, 60, 75; the fifth frame overshoots by 13, so it moves only 2 and the total
				// is exactly 62.
				if (ItemImage.Height * SlideTimes <= SlideDistance)
				{
					IsSlideNow = false;
					slide -= SlideDistance - ItemImage.Height * SlideTimes;
					SlideDistance = 0;
				}
				// The slide is worked out as a positive distance; scrolling up flips it so rows
				// move down and the bar moves up.
				if (!IsSlideDown)
				{
					slide *= -1;
					scrollBarSlide *= -1;
				}
				// Subtracting moves rows up the screen when scrolling down.
				Array.ForEach(ItemImages, img => img.Y -= slide);
				Array.ForEach(ItemTextImages, img => img.Y -= slide);
				Array.ForEach(ItemValueImages, img => img.Y -= slide);
				ScrollBarY += scrollBarSlide;
				ScrollBar.Y = (int) ScrollBarY;
			}

			for (int i = 0; i < ItemImages.Length; i++)
			{
				DxImage image = ItemImages[i];
				// Only rows whose top lies strictly inside the window are drawn; parts under the
				// title or bottom band are painted over next.
				if (0 < image.Y && image.Y < Program.WindowSize.Height)
				{
					image.Draw();
					ItemTextImages[i].Draw();
					ItemValueImages[i].Draw();
				}
			}

			//画面上のコレクションリストを隠す、タイトル表示
			TopBackImage.DrawWipe();
			BottomBackImage.DrawWipe();

			KeyInfoPanel.Draw();

			GrayUpArrow.Draw();
			GrayDownArrow.Draw();
			ScrollBarBack.DrawAlpha();
			ScrollBar.Draw();
			// Uses the target SlideCount, so an arrow switches as soon as a slide starts, not when
			// it ends.
			if (0 < SlideCount)
			{
				UpArrow.Draw();
			}
			if (SlideCount < MaxSlideCount)
			{
				DownArrow.Draw();
			}

			MenuTitleImage.Draw();
			MenuTitleText.Draw();
		}

		/// <summary>
		/// Reads input each frame. Scroll keys are ignored while a slide is running or at that end
		/// of the list, and a direction is ignored while its opposite key is also down.
		/// </summary>
		protected override void CheckKey()
		{
			if (KeyManager.OK.IsNewPress || KeyManager.Cancel.IsNewPress)
			{
				// OK and Cancel both leave; CloseScene supplies the next scene.
				ChangeScene();
				IsSceneChanging = true;
				CancelSound.Play();
			}
			else if (KeyManager.MenuUp.IsKeepPress && !KeyManager.MenuDown.IsPress)
			{
				if (!IsSlideNow && 0 < SlideCount)
				{
					SlideCount--;
					SlideTimes = 1;
					IsSlideNow = true;
					IsSlideDown = false;
					CursorMoveSound.Play();
				}
			}
			else if (KeyManager.MenuDown.IsKeepPress && !KeyManager.MenuUp.IsPress)
			{
				if (!IsSlideNow && SlideCount < MaxSlideCount)
				{
					SlideCount++;
					SlideTimes = 1;
					IsSlideNow = true;
					IsSlideDown = true;
					CursorMoveSound.Play();
				}
			}
			else if (KeyManager.MenuPageLeft.IsKeepPress && !KeyManager.MenuPageRight.IsPress)
			{
				if (!IsSlideNow && 0 < SlideCount)
				{
					// Page up moves up to MaxDisplay rows, clamped to the rows left above. E.g.
					// SlideCount 5 gives SlideTimes 5 and SlideCount 0.
					if (MaxDisplay < SlideCount)
					{
						SlideTimes = MaxDisplay;
					}
					else
					{
						SlideTimes = SlideCount;
					}
					SlideCount -= SlideTimes;
					IsSlideNow = true;
					IsSlideDown = false;
					CursorMoveSound.Play();
				}
			}
			else if (KeyManager.MenuPageRight.IsKeepPress && !KeyManager.MenuPageLeft.IsPress)
			{
				if (!IsSlideNow && SlideCount < MaxSlideCount)
				{
					// Page down is clamped the same way against the rows left below. E.g.
					// MaxSlideCount 31 and SlideCount 27 leave 4 rows, so SlideTimes 4 and
					// SlideCount 31.
					if (MaxDisplay < MaxSlideCount - SlideCount)
					{
						SlideTimes = MaxDisplay;
					}
					else
					{
						SlideTimes = MaxSlideCount - SlideCount;
					}
					SlideCount += SlideTimes;
					IsSlideNow = true;
					IsSlideDown = true;
					CursorMoveSound.Play();
				}
			}
		}

		public override void CloseScene()
		{
			// Leaving always returns to the collection menu scene.
			NextScene = new CollectionMenuScene(0);
		}
	}
}
