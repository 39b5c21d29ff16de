/*
 * Runs a match between the player on the left board and a computer on the right board, or between
 * two computer players when watching mode is on. The constructor configures both GameManager
 * instances for the chosen rule (Battle or LineRace) and mode. It cross-links their ex-skills,
 * lays out the header, name plates and Ready/GO images, and then ResetGame puts the per-match
 * state back to its start. Update is a per-frame state machine that checks, in order, the startup
 * fade-in, the scene change, the closing fade, the result screen and the pause menu, and otherwise
 * runs normal play. In normal play both boards advance, the gauges are updated and a winner is
 * checked for. The win and loss totals and the streak survive rematches, and ApplyResult commits
 * each finished match to Record once, guarded by IsResultSetting.
 */
using Kowaris_ex.DxUtility;
using Kowaris_ex.Game;
using Kowaris_ex.Game.MatchGame;
using Kowaris_ex.KeyInput;
using Kowaris_ex.PlayData;
using Kowaris_ex.Properties;
using Kowaris_ex.Secenes.MenuScenes;
using Kowaris_ex.Secenes.MenuScenes.Game;
using System;
using System.Drawing;

namespace Kowaris_ex.Secenes
{
	/// <summary>
	/// コンピュータ対戦のゲーム画面
	/// </summary>
	class CpuMatchGameScene : BaseScene
	{
		/// <summary>
		/// Drives the right board. It is built from LeftGame and the locally created right board,
		/// and the RightGame property reads that board back from here, so it must exist before
		/// ResetGame first runs.
		/// </summary>
		private readonly CpuMatchTransmissionManager MatchTrans = null;
		/// <summary>
		/// Built only in watching mode, with the two boards swapped so the left board is driven the
		/// same way; otherwise it stays null, and Update calls it only when IsWatchingMode is true.
		/// </summary>
		private readonly CpuMatchTransmissionManager LeftMatchTrans = null;
		private readonly bool IsWatchingMode = false;

		// 共通情報
		private readonly CpuMatchRuleSettings MatchRuleSetting = null;

		/// <summary>
		/// Key hint shown only on the pause screen, drawn by DrawPausing.
		/// </summary>
		private readonly KeyInfoMessagePanel KeyInfoPanel = new KeyInfoMessagePanel(
			$"{KeyManager.MenuUp}{KeyManager.MenuDown} カーソル移動  {KeyManager.OK} 決定\n" +
			$"{KeyManager.Pause} 続ける");
		/// <summary>
		/// True while the control display chosen from the pause menu is open; while it is open,
		/// CheckKeyForPausing only listens for OK or Cancel to close it.
		/// </summary>
		private bool ControlViewVisible = false;
		private readonly DxRectangle PauseKeyInfoBack = new DxRectangle();
		private readonly DxString PauseKeyInfoText =
			new DxString($"Pause {KeyManager.Pause}", DxStringSize.VerySmall);
		/// <summary>
		/// Direction of the pause-hint blink: the step is +4 while true and -4 while false, and it
		/// flips each time Blink reports that an end of the range was reached.
		/// </summary>
		private bool IsPauseFadeIn = true;

		private readonly BackgroundImage BackImage = BackgroundImage.BackImage;
		private readonly BackgroundMusic BackMusic = BackgroundMusic.BackMusic;
		/// <summary>
		/// Each side gets its own clone so that the left and right images can carry different alpha
		/// values in the same frame.
		/// </summary>
		private readonly DxImage LeftReadyTextImage = DxResources.ReadyTextImage.Clone();
		private readonly DxImage RightReadyTextImage = DxResources.ReadyTextImage.Clone();
		private readonly DxImage LeftGoTextImage = DxResources.GoTextImage.Clone();
		private readonly DxImage RightGoTextImage = DxResources.GoTextImage.Clone();
		private readonly DxSound GameStartSound = DxResources.GameStartSound.Clone();

		/// <summary>
		/// 左に表示される、左側のゲームのみを扱った情報
		/// </summary>
		private readonly GameManager LeftGame = new GameManager(LeftBlockPoolOrigin);

		/// <summary>
		/// プレイヤー名のフレーム
		/// </summary>
		private readonly DxRectangle LeftPlayerNameRect = new DxRectangle();
		/// <summary>
		/// プレイヤー名
		/// </summary>
		private readonly DxString LeftPlayerName = new DxString(DxStringSize.Default);

		/// <summary>
		/// CPUのプレイヤー名
		/// </summary>
		private readonly DxString RightPlayerName = new DxString(DxStringSize.Default);

		/// <summary>
		/// Assigned in the constructor because its position comes from the right board's frame, and
		/// that board only exists once the constructor has built it.
		/// </summary>
		private readonly DxRectangle RightPlayerNameRect = null;

		/// <summary>
		/// Only the left board's data feeds pause times, clear time and records, so all record
		/// keeping follows the left side.
		/// </summary>
		private GameData NowGameData => LeftGame.NowGameData;

		/// <summary>
		/// 左のライン数
		/// </summary>
		private long LeftLineCount = 0;
		/// <summary>
		/// Banked lines plus the current run's lines. When the board is game over, the current run
		/// is left out because the LineRace handler in Update has already folded it into
		/// LeftLineCount, minus the lines sent to the opponent. For example, 12 banked plus 5 live
		/// gives 17.
		/// </summary>
		private long LeftTotalLineCount => LeftLineCount +
			(LeftGame.IsGameover ? 0 : LeftGame.NowGameData.Lines);

		/// <summary>
		/// CPUのゲーム
		/// </summary>
		private GameManager RightGame => MatchTrans.RightGame;
		/// <summary>
		/// 右のライン数
		/// </summary>
		private long RightLineCount = 0;
		/// <summary>
		/// Same rule as LeftTotalLineCount, applied to the right board and RightLineCount.
		/// </summary>
		private long RightTotalLineCount => RightLineCount +
			(RightGame.IsGameover ? 0 : RightGame.NowGameData.Lines);

		private readonly DxRectangle GameRuleBack = new DxRectangle();
		private readonly DxString GameRuleText = new DxString("Battle", DxStringSize.VerySmall);

		private readonly DxRectangle TimerBack = new DxRectangle();
		private readonly DxString TimerValueText = new DxString("00:00.000", DxStringSize.Small);

		/// <summary>
		/// シーンの開始時の演出中
		/// </summary>
		private bool IsStartUp = true;

		/// <summary>
		/// StartUp step: 0 darkens the screen and 1 draws the static scene while brightening it.
		/// </summary>
		private int SceneNum = 0;
		/// <summary>
		/// Countdown clock for the Ready/GO display, advanced only inside the left-side branches of
		/// DrawGame. Ready is held until frame 80 and then fades. After the fade, counting resumes
		/// to 140, where GO appears and play starts; GO is held until 160 and then fades.
		/// </summary>
		private int StartingFrameCount = 0;
		private bool IsShowGoText = false;
		private bool IsGameStarting = false;
		private bool IsPausing = false;

		/// <summary>
		/// Revival delay in frames, given to both boards only under LineRace, where a game over
		/// does not end the match.
		/// </summary>
		private const int NeedsRevivalFrame = 300;

		/// <summary>
		/// Top-left of each block pool; also the anchor for the Ready/GO images and the source of
		/// the header height in the constructor.
		/// </summary>
		private static readonly Point LeftBlockPoolOrigin = new Point(47, 47);
		private static readonly Point RightBlockPoolOrigin = new Point(423, 47);

		/// <summary>
		/// Counts only unpaused play frames and is converted to time at 60 frames per second for
		/// the timer and the record.
		/// </summary>
		private long FrameCount = 0;

		/// <summary>
		/// One-shot guard: ResetGame sets it, and ApplyResult clears it, so a match's result is
		/// applied once even though the result branch runs every frame.
		/// </summary>
		private bool IsResultSetting = false;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="matchRuleSetting">対戦のルール設定</param>
		public CpuMatchGameScene(CpuMatchRuleSettings matchRuleSetting)
		{
			// Anchors the pause hint and its translucent backing to the right edge of the window.
			PauseKeyInfoText.X = Program.WindowSize.Width - PauseKeyInfoText.Width;
			PauseKeyInfoText.StringColor = DxColor.Yellow;
			PauseKeyInfoBack.X = PauseKeyInfoText.X;
			PauseKeyInfoBack.Size = new Size(PauseKeyInfoText.Width, PauseKeyInfoText.Height);
			PauseKeyInfoBack.RectangleColor = DxColor.Black;
			PauseKeyInfoBack.Alpha = 127;

			// 初期情報の取得
			var settings = Settings.Default;

			MatchRuleSetting = matchRuleSetting;
			IsWatchingMode = matchRuleSetting.WatchingMode.ValueBool;

			{
				// 左のゲーム
				LeftGame.IsMatchMode = true;
				LeftGame.IsShowAddScore = false;
				LeftGame.GameFrame.LeftFrameVisible = false;

				LeftPlayerNameRect.Location = new Point(
					LeftGame.GameFrame.Location.X,
					Program.WindowSize.Height - 23);
				LeftPlayerNameRect.Size = new Size(LeftGame.GameFrame.Size.Width, 23);
				LeftPlayerNameRect.RectangleColor = DxColor.Black;
				LeftPlayerNameRect.Alpha = 127;

				LeftPlayerName.DrawingArea = new Rectangle(
					LeftPlayerNameRect.Location, LeftPlayerNameRect.Size);
				// In watching mode the left board is also played by the computer, so its plate
				// shows the CPU level instead of the player name.
				LeftPlayerName.DrawingString = IsWatchingMode ?
					$"CPU Lv.{matchRuleSetting.CpuLevel.ValueInt}" :
					settings.PlayerName;
				LeftPlayerName.SetMiddleCenter();
			}

			// A local is used because the RightGame property reads through MatchTrans, which can
			// only be created after both boards are configured.
			GameManager rightGame;
			{
				// 右のゲーム
				rightGame = new GameManager(RightBlockPoolOrigin, false, false)
				{
					IsMatchMode = true,
					IsShowAddScore = false,
					EnabledHardDropInterval = false,
				};
				rightGame.GameFrame.LeftFrameVisible = false;
				rightGame.GameFrame.RightFrameVisible = false;
				rightGame.SetSoundVolumeRate(0.7f);

				// Each board's Gigantic skill is pointed at the other board's MinoMng, and each
				// Invisible skill lists the opposing game, so both skills act on the opponent.
				rightGame.ExSkill.Gigantic.MinoMng = LeftGame.MinoMng;
				LeftGame.ExSkill.Gigantic.MinoMng = rightGame.MinoMng;
				rightGame.ExSkill.Invisible.Games.Add(LeftGame);
				LeftGame.ExSkill.Invisible.Games.Add(rightGame);

				var playerNameRect = new DxRectangle();
				// The right plate takes its height from the left name text and its width from the
				// left frame, placing it at the bottom edge under the right board.
				playerNameRect.Location = new Point(
					rightGame.GameFrame.Location.X,
					Program.WindowSize.Height - LeftPlayerName.Height);
				playerNameRect.Size = new Size(LeftGame.GameFrame.Size.Width, LeftPlayerName.Height);
				playerNameRect.RectangleColor = DxColor.Black;
				playerNameRect.Alpha = 127;
				RightPlayerNameRect = playerNameRect;

				RightPlayerName.DrawingString = $"CPU Lv.{matchRuleSetting.CpuLevel.ValueInt}";
				RightPlayerName.DrawingArea = new Rectangle(
					RightPlayerNameRect.Location, RightPlayerNameRect.Size);
				RightPlayerName.SetMiddleCenter();
			}

			// ゲームのルール指定
			{
				// The label is built in two parts, the rule name and then a mode suffix. For
				// example, LineRace with Line.Value 40 in Extreme mode gives "40LinesRace Ex". Any
				// other rule leaves the name empty and the colour white.
				var ruleMessage = "";
				var ruleColor = DxColor.White;
				switch (MatchRuleSetting.GetRule())
				{
					case MatchRule.Battle:
						ruleMessage = "Battle";
						ruleColor = DxColor.DarkGreen;
						LeftGame.GameFrame.Gauge.SetGaugeType(true, false, 8);
						rightGame.GameFrame.Gauge.SetGaugeType(true, false, 8);
						break;
					case MatchRule.LineRace:
						ruleMessage = $"{MatchRuleSetting.Line.Value}LinesRace";
						ruleColor = DxColor.DefaultBlueBlock;
						// プレイエリアを閉じることによる新しいブロックの配置遅延の指定
						{
							LeftGame.AutoRevival = true;
							LeftGame.NeedsRevivalFrame =
								NeedsRevivalFrame;
							LeftGame.GameFrame.Gauge.SetGaugeType(true, true, 8);
							LeftGame.GameFrame.Gauge2.SetGaugeType(false, true, 0);
							LeftGame.GameFrame.IsShowGauge2 = true;
							LeftGame.GameFrame.LineCountVisible = true;
							LeftGame.JammingMng.MaxExtendCount = 3;
							LeftGame.JammingMng.IsTimeElapsedUp = false;
							LeftGame.JammingMng.IsDamageCut = true;

							rightGame.AutoRevival = true;
							rightGame.NeedsRevivalFrame =
								NeedsRevivalFrame;
							rightGame.GameFrame.Gauge.SetGaugeType(true, true, 8);
							rightGame.GameFrame.Gauge2.SetGaugeType(false, true, 0);
							rightGame.GameFrame.IsShowGauge2 = true;
							rightGame.GameFrame.LineCountVisible = true;
							rightGame.JammingMng.MaxExtendCount = 3;
							rightGame.JammingMng.IsTimeElapsedUp = false;
							rightGame.JammingMng.IsDamageCut = true;
						}
						break;
				}
				// Only Casual changes these settings; the same object goes to LeftGame and to
				// every transmission manager built below.
				var trainingSettings = new TrainingSettings();
				switch (matchRuleSetting.GetMode())
				{
					case MatchMode.Casual:
						trainingSettings.MetalLineCount.ValueInt = 8;
						trainingSettings.BlockDisconnectParcentage.ValueInt = 50;
						ruleMessage += " Cs";
						break;
					case MatchMode.Extreme:
						LeftGame.JammingMng.IsExtreme = true;
						rightGame.JammingMng.IsExtreme = true;
						ruleMessage += " Ex";
						break;
					default:
						ruleMessage += " St";
						break;
				}

				// The header above the pools is split into two rows. With the pool at Y 47,
				// headerHeight is 37 and each row is 18 (integer division), so the rule label is
				// centred in row 0 to 18 and the timer in row 18 to 36.
				var headerHeight = LeftBlockPoolOrigin.Y - 10;
				var height = headerHeight / 2;

				GameRuleText.DrawingString = ruleMessage;

				GameRuleBack.RectangleColor = ruleColor;
				GameRuleBack.Alpha = 204;
				GameRuleBack.Size = new Size(GameRuleText.Width + 10, GameRuleText.Height + 1);
				GameRuleBack.DrawingArea = new Rectangle(0, 0, Program.WindowSize.Width, height);
				GameRuleBack.SetMiddleCenter();

				GameRuleText.DrawingArea = new Rectangle(GameRuleBack.Location, GameRuleBack.Size);
				GameRuleText.SetMiddleCenter();

				TimerBack.RectangleColor = DxColor.Black;
				TimerBack.Alpha = 127;
				TimerBack.Size = new Size(TimerValueText.Width + 10, TimerValueText.Height + 1);
				TimerBack.DrawingArea = new Rectangle(0, height, Program.WindowSize.Width, height);
				TimerBack.SetMiddleCenter();

				TimerValueText.DrawingArea = new Rectangle(TimerBack.Location, TimerBack.Size);
				TimerValueText.SetMiddleCenter();

				// 透明ミノの出現数を増やすことで、視界を遮るのではなく被る心配をさせる
				if (matchRuleSetting.ExSkill.ValueBool)
				{
					LeftGame.MinoMng.NextTransparentShowingCount = 3;
				}

				LeftGame.ExSkill.Enabled = matchRuleSetting.ExSkill.ValueBool;
				rightGame.ExSkill.Enabled = matchRuleSetting.ExSkill.ValueBool;

				// 削除モードを変更させなくするための指定
				LeftGame.SetTrainingSetting(trainingSettings);
				// From here on, RightGame resolves to the board configured above.
				MatchTrans = new CpuMatchTransmissionManager(
					LeftGame, rightGame, matchRuleSetting, trainingSettings);
				if (IsWatchingMode)
				{
					LeftMatchTrans = new CpuMatchTransmissionManager(
						rightGame, LeftGame, matchRuleSetting, trainingSettings);
				}
			}

			if (!string.IsNullOrEmpty(settings.DefaultBackgroundImage))
				BackImage.SetDefaultImage(settings.DefaultBackgroundImage);
			BackImage.SwitchingSeconds = settings.SwitchingBackgroundImage;
			BackMusic.SetBgmSetting();

			// Ready and GO are centred in the upper half of each block pool.
			var textImageArea = new Size(
				GameManager.BlockPoolSize.Width, GameManager.BlockPoolSize.Height / 2);
			var textLeftImageRect = new Rectangle(LeftBlockPoolOrigin, textImageArea);
			LeftReadyTextImage.DrawingArea = textLeftImageRect;
			LeftReadyTextImage.SetMiddleCenter();
			LeftGoTextImage.DrawingArea = textLeftImageRect;
			LeftGoTextImage.SetMiddleCenter();
			var textRightImageRect = new Rectangle(RightBlockPoolOrigin, textImageArea);
			RightReadyTextImage.DrawingArea = textRightImageRect;
			RightReadyTextImage.SetMiddleCenter();
			RightGoTextImage.DrawingArea = textRightImageRect;
			RightGoTextImage.SetMiddleCenter();

			// BlockData settings are static, so they are restored here for every board before the
			// match starts.
			BlockData.BlockMaxHP = BlockData.DefaultBlockMaxHP;
			BlockData.CanDecrease = true;
			BlockData.CrushEnabled = true;
			PausingRect.Location = default;
			PausingRect.Size = Program.WindowSize;
			PausingRect.RectangleColor = DxColor.White;
			PausingRect.Alpha = 127;

			// The first reset runs as soon as both boards and MatchTrans exist, because it calls
			// RightGame through MatchTrans.
			ResetGame();

			PausingMenuItemMng.MenuItemTexts = PausingMenuItemTexts;
			PausingMenuItemMng.Init();

			// ゲームオーバー時の表示
			GameoverFilterRect.Size = Program.WindowSize;
			GameoverFilterRect.MaxAlpha = 153;
			GameoverFilterRect.RectangleColor = DxColor.Black;

			WinText.StringColor = DxColor.DefaultYellowBlock;
			LoseText.StringColor = DxColor.DefaultBlueBlock;
			WinText.SetCenter(100);
			LoseText.SetCenter(100);

			GameoverMenuItemMng.DrawingArea = new Rectangle(
				new Point(0, 170), new Size(Program.WindowSize.Width, Program.WindowSize.Height - 200));
			GameoverMenuItemMng.MenuItemTexts = GameoverMenuItemTexts;
			GameoverMenuItemMng.Init();

			// Runs again after the game-over filter and both menus are configured, so the values
			// it resets apply to those configured objects.
			ResetGame();
		}

		/// <summary>
		/// ゲームを最初からやり直す場合に呼び出される
		/// </summary>
		private void ResetGame()
		{
			// Clears both boards and the LineRace banks but keeps WinCount, LoseCount and
			// WinningStreak, so totals carry over across rematches. IsStartUp is not touched, so a
			// rematch goes straight into the Ready countdown without the brightness fade.
			LeftGame.ResetData();
			RightGame.ResetData();
			LeftLineCount = 0;
			RightLineCount = 0;
			LeftGame.GameFrame.LineCountText = "0";
			RightGame.GameFrame.LineCountText = "0";

			IsResultSetting = true;

			FrameCount = 0;

			BackImage.Init();
			BackMusic.Init();
			StartingFrameCount = 0;
			IsShowGoText = false;
			IsGameStarting = true;
			IsPausing = false;
			GameoverFilterRect.Alpha = GameoverFilterRect.MinAlpha;
			IsGameoverControlable = false;
			GameoverMenuItemMng.IsPress = false;
			IsFinished = false;
		}

		/// <summary>
		/// 毎フレーム実行される
		/// </summary>
		public override void Update()
		{
			// The order of these checks decides which screen owns the frame: startup, then a
			// finished fade-out, then a requested close, then results, then pause, then play.
			if (IsStartUp)
			{
				StartUp();
				return;
			}
			if (NeedsChangeScene)
			{
				CloseScene();
				return;
			}
			if (IsClosing)
			{
				ChangeScene();
				return;
			}
			// On the result screen the result is committed once. A board that is neither game over
			// nor controllable still gets UpdateData, and menu input is read only after the filter
			// has faded in.
			if (IsFinished || IsBattleFinished)
			{
				BackMusic.Stop();
				ApplyResult();
				if (!LeftGame.IsGameover &&
					!LeftGame.IsControlable) LeftGame.UpdateData();
				if (!RightGame.IsGameover &&
					!RightGame.IsControlable) RightGame.UpdateData();
				if (IsGameoverControlable) CheckKeyForGameover();
				DrawGameover();
				return;
			}
			if (IsPausing)
			{
				CheckKeyForPausing();
				DrawPausing();
				return;
			}
			// While the countdown runs, only DrawGame executes; it advances StartingFrameCount and
			// starts both boards when GO appears.
			if (!IsGameStarting)
			{
				BackMusic.Play(true);
				if (!IsFinished && !IsBattleFinished)
				{
					FrameCount++;
					CheckKey();
					// CheckKey may have just paused the game, in which case neither board advances
					// this frame.
					if (!IsPausing)
					{
						if (!LeftGame.IsGameover)
						{
							if (IsWatchingMode)
							{
								LeftMatchTrans.Update();
							}
							else
							{
								LeftGame.UpdateData();
							}
							// In LineRace a game over costs lines instead of the match: part of
							// the loser's total moves to the opponent.
							if (LeftGame.IsGameover &&
								MatchRuleSetting.GetRule() == MatchRule.LineRace)
							{
								// The penalty is a tenth of the target, capped at what the loser
								// holds. With a target of 40, sendLine is 4; 12 banked and 5 live
								// leave 13 and give 4 away. With 1 banked and 2 live, sendLine
								// drops to 3, leaving 0, so a bank never goes negative.
								long sendLine = MatchRuleSetting.Line.ValueInt / 10;
								if (LeftLineCount + NowGameData.Lines < sendLine)
									sendLine = LeftLineCount + NowGameData.Lines;
								LeftLineCount += LeftGame.NowGameData.Lines - sendLine;
								RightLineCount += sendLine;
								// Records are updated only for a human player outside Casual mode.
								if (!IsWatchingMode && MatchRuleSetting.GetMode() != MatchMode.Casual)
									Record.Data.TotalRecord.UpdateRecord(NowGameData);
								LeftGame.MinusPointText = $"-{sendLine}pt←";
								LeftGame.PlusPointText = $"→+{sendLine}pt";
								LoseSound.Play();
							}
						}
						else if (LeftGame.WaitRevival())
						{
							LeftGame.ResetData();
							GameStartSound.Play();
						}
						LeftGame.GameFrame.LineCountText = $"{LeftTotalLineCount}";
						if (!RightGame.IsGameover)
						{
							MatchTrans.Update();
							if (RightGame.IsGameover && MatchRuleSetting.GetRule() == MatchRule.LineRace)
							{
								// Same transfer as on the left, in the other direction; the right
								// side never updates records.
								long sendLine = MatchRuleSetting.Line.ValueInt / 10;
								if (RightLineCount + RightGame.NowGameData.Lines < sendLine)
									sendLine = RightLineCount + RightGame.NowGameData.Lines;
								RightLineCount += RightGame.NowGameData.Lines - sendLine;
								LeftLineCount += sendLine;
								RightGame.MinusPointText = $"→-{sendLine}pt";
								RightGame.PlusPointText = $"+{sendLine}pt←";
								LoseSound.Play();
							}
						}
						else if (RightGame.WaitRevival())
						{
							RightGame.ResetData();
							GameStartSound.Play();
						}
						RightGame.GameFrame.LineCountText = $"{RightTotalLineCount}";
					}
					// Latches the battle end so the Battle branch of CheckWinOrLose can treat it
					// as a left win when the left board is not game over.
					if (IsBattleFinished) IsFinished = true;

					SetGauge();
					// CheckWinOrLose stamps ClearTime once a winner is set, which stops further
					// checks.
					if (NowGameData.ClearTime == 0)
					{
						CheckWinOrLose();
					}
				}
			}
			DrawGame();
		}

		/// <summary>
		/// 毎フレーム実行される、シーンの開始時の処理を行う
		/// </summary>
		private void StartUp()
		{
			// Case 0 darkens and recurses so that step 1 also runs in the same frame. Step 1
			// repeats each frame until SetBrightUp(20) reports full brightness, and then hands
			// over to the countdown.
			switch (SceneNum)
			{
				case 0:
					DxDrawing.SetMinBright();
					SceneNum++;
					StartUp();//とっとと次へ
					break;
				case 1:
					BackImage.Draw();
					LeftGame.DrawBlocks(true);
					LeftGame.DrawNextMinos();
					LeftGame.ExSkill.DrawGauge();
					LeftReadyTextImage.Draw();
					LeftPlayerNameRect.DrawAlpha();
					LeftPlayerName.Draw();
					RightGame.DrawBlocks(true);
					RightGame.ExSkill.DrawGauge();
					RightReadyTextImage.Draw();
					RightPlayerNameRect.DrawAlpha();
					RightPlayerName.Draw();
					GameRuleBack.DrawAlpha();
					GameRuleText.Draw();
					TimerBack.DrawAlpha();
					TimerValueText.Draw();
					if (DxDrawing.SetBrightUp(20))//徐々に描画反映させ暗幕を取り払う
					{
						IsStartUp = false;
						IsGameStarting = true;
					}

					{
						var fadeIn = IsPauseFadeIn ? 4 : -4;
						PauseKeyInfoBack.DrawAlpha();
						if (PauseKeyInfoText.Blink(fadeIn))
						{
							IsPauseFadeIn = !IsPauseFadeIn;
						}
					}
					break;
			}
		}
		private void DrawGame()
		{
			BackImage.Draw();
			LeftGame.DrawBlocks(!IsPausing);

			// Snapshots taken before the left-side code below, which can clear IsGameStarting or
			// set IsShowGoText, so the right side draws from the state at the start of the frame.
			var isGameStarting = IsGameStarting;
			var isShowGoText = IsShowGoText;

			RightGame.DrawBlocks(!IsPausing);
			if (isShowGoText)
			{// GO!あり
				// Right GO is held at full opacity until frame 160 and then copies the left GO
				// alpha, so both fade together.
				if (StartingFrameCount < 160) RightGoTextImage.Draw();
				else
				{
					RightGoTextImage.Alpha = LeftGoTextImage.Alpha;
					RightGoTextImage.DrawAlpha();
				}
			}
			if (isGameStarting)
			{
				// Right Ready copies the left alpha after frame 80 and never changes the shared
				// counter itself.
				if (StartingFrameCount < 80)
				{
					RightReadyTextImage.Draw();
					RightReadyTextImage.Alpha =
						RightReadyTextImage.MaxAlpha;
				}
				else
				{
					RightReadyTextImage.Alpha = LeftReadyTextImage.Alpha;
					RightReadyTextImage.DrawAlpha();
					if (140 <= StartingFrameCount)
					{// GO!だけ演出有効化
						RightGoTextImage.Alpha = RightGoTextImage.MaxAlpha;
						RightGoTextImage.Draw();
						// Both boards start in the same frame: once StartingFrameCount reaches
						// 140, this runs before the left branch below that clears IsGameStarting
						// and calls LeftGame.Start.
						RightGame.Start();
					}
				}
			}
			RightPlayerNameRect.DrawAlpha();
			RightPlayerName.Draw();

			if (IsShowGoText)
			{// GO!あり
				if (StartingFrameCount < 160)
				{
					StartingFrameCount++;
					LeftGoTextImage.Draw();
				}
				else if (LeftGoTextImage.FadeOut(5))
				{
					IsShowGoText = false;
				}
			}

			if (!IsPausing)
			{
				LeftGame.DrawNextMinos();
				LeftGame.ExSkill.DrawGauge();
				RightGame.ExSkill.DrawGauge();
			}

			if (IsGameStarting)
			{
				if (StartingFrameCount < 80)
				{
					LeftReadyTextImage.Draw();
					StartingFrameCount++;
					LeftReadyTextImage.Alpha = LeftReadyTextImage.MaxAlpha;
				}
				else
				{
					// The count only moves from 80 to 140 after the Ready fade-out reports
					// completion.
					if (LeftReadyTextImage.FadeOut(40))
					{
						if (StartingFrameCount < 140)
						{
							StartingFrameCount++;
						}
						else
						{
							LeftGoTextImage.Alpha = LeftGoTextImage.MaxAlpha;
							LeftGoTextImage.Draw();
							IsShowGoText = true;
							IsGameStarting = false;
							LeftGame.Start();
							GameStartSound.Play();
						}
					}
				}
			}
			LeftPlayerNameRect.DrawAlpha();
			LeftPlayerName.Draw();

			GameRuleBack.DrawAlpha();
			GameRuleText.Draw();
			TimerBack.DrawAlpha();

			// Time is derived from FrameCount at 60 frames per second. For example, 3661 frames
			// give 61016 ms, shown as "01:01.016".
			var timeSpan = TimeSpan.FromMilliseconds(FrameCount * 1000 / 60);
			TimerValueText.DrawingString =
				$"{(int)timeSpan.TotalMinutes:D2}:{timeSpan.Seconds:D2}.{timeSpan.Milliseconds:D3}";
			// Re-centres horizontally at the same Y, because the string's width can change from
			// frame to frame.
			TimerValueText.SetCenter(TimerValueText.Y);
			TimerValueText.Draw();

			if (!IsPausing && !IsFinished)
			{
				var fadeIn = IsPauseFadeIn ? 4 : -4;
				PauseKeyInfoBack.DrawAlpha();
				if (PauseKeyInfoText.Blink(fadeIn))
				{
					IsPauseFadeIn = !IsPauseFadeIn;
				}
			}
		}

		private void CheckKey()
		{
			// Pauses on the Pause key or whenever KeyManager reports inactive, and stores the
			// elapsed play time at that moment.
			if (KeyManager.Pause.IsNewPress || !KeyManager.IsActive)
			{
				BackMusic.Stop();
				IsPausing = true;
				NowGameData.PlayTime = LeftGame.ElapsedMilliseconds;//経過時間を記録する
				PausingMenuItemMng.SelectedIndex = 0;
				PauseSound.Play();
				return;
			}

			// No player input in watching mode or on a game-over board.
			if (IsWatchingMode || LeftGame.IsGameover) return;
			// Input priority: the four hard-drop variants, then soft drop, then shifting, then
			// rotation; each drop branch returns, so only one drop action happens per frame.
			// Holding a hard-drop key without the slow-repeat flag cancels the drop gravity.
			if (KeyManager.HardDrop.IsPress)
			{
				if (KeyManager.HardDrop.IsKeepPressSlow) LeftGame.HardDropGravity(true, true);
				else LeftGame.DropGravityCancel();
				return;
			}
			if (KeyManager.ZeroHardDrop.IsPress)
			{
				if (KeyManager.ZeroHardDrop.IsKeepPressSlow) LeftGame.HardDropGravity(false, true);
				else LeftGame.DropGravityCancel();
				return;
			}
			if (KeyManager.QuickHardDrop.IsPress)
			{
				if (KeyManager.QuickHardDrop.IsKeepPressSlow) LeftGame.HardDropGravity(true, false);
				else LeftGame.DropGravityCancel();
				return;
			}
			if (KeyManager.ZeroQuickHardDrop.IsPress)
			{
				if (KeyManager.ZeroQuickHardDrop.IsKeepPressSlow) LeftGame.HardDropGravity(false, false);
				else LeftGame.DropGravityCancel();
				return;
			}
			if (KeyManager.SoftDrop.IsPress)
			{
				LeftGame.DropGravity();
				return;
			}
			LeftGame.DropGravityCancel();
			// Pressing both directions at once cancels shifting, and a shift returns before
			// rotation, so shifting and rotating never happen in the same frame. Rotation uses the
			// same both-keys rule.
			if (!(KeyManager.Left.IsPress && KeyManager.Right.IsPress))
			{
				if (KeyManager.Left.IsKeepPressFast)
				{
					LeftGame.MoveShift(false);
					return;
				}
				else if (KeyManager.Right.IsKeepPressFast)
				{
					LeftGame.MoveShift(true);
					return;
				}
			}
			if (!(KeyManager.LeftRotate.IsPress && KeyManager.RightRotate.IsPress))
			{
				if (KeyManager.LeftRotate.IsKeepPress)
				{
					LeftGame.Rotate(false);
				}
				else if (KeyManager.RightRotate.IsKeepPress)
				{
					LeftGame.Rotate(true);
				}
			}
		}
		private void SetGauge()
		{
			{
				float progress = 0;
				// The gauge fills only when JammingScore exceeds 100, using (9 - GraceCount) / 8
				// plus GraceTimeLimitFrame / 4800. For example, GraceCount 8 with 300 frames gives
				// 0.125 + 0.0625 = 0.1875.
				if (100 < LeftGame.JammingMng.JammingScore)
					progress = (8 - LeftGame.JammingMng.GraceCount + 1) / 8f
						+ LeftGame.JammingMng.GraceTimeLimitFrame / 600f / 8f;
				LeftGame.GameFrame.Gauge.SetProgress(progress);
			}
			{
				float progress = 0;
				if (100 < RightGame.JammingMng.JammingScore)
					progress = (8 - RightGame.JammingMng.GraceCount + 1) / 8f
						+ RightGame.JammingMng.GraceTimeLimitFrame / 600f / 8f;
				RightGame.GameFrame.Gauge.SetProgress(progress);
			}
			// LineRace progress is total lines over the target, for example 20 of 40 giving 0.5.
			if (MatchRuleSetting.GetRule() == MatchRule.LineRace)
			{
				float progress = (float)LeftTotalLineCount /
					(float)MatchRuleSetting.Line.ValueInt;
				LeftGame.GameFrame.Gauge2.SetProgress(progress);
				progress = (float)RightTotalLineCount /
					(float)MatchRuleSetting.Line.ValueInt;
				RightGame.GameFrame.Gauge2.SetProgress(progress);
			}
		}
		private void CheckWinOrLose()
		{
			// The left side is tested first, so if both sides reach the target on the same frame
			// the left side wins.
			if (MatchRuleSetting.GetRule() == MatchRule.LineRace)
			{
				var winLineCount = MatchRuleSetting.Line.ValueInt;
				if (winLineCount <= LeftTotalLineCount)
				{
					IsLeftWin = true;
					FinishSound.Play();
				}
				else if (winLineCount <= RightTotalLineCount)
				{
					IsLeftWin = false;
					FinishSound.Play();
				}
				else return;
			}
			else
			{
				// A left game over is a loss even if the right board also ended; otherwise a
				// latched IsFinished means the right side ended first, which counts as a win.
				if (LeftGame.IsGameover)
				{
					IsLeftWin = false;
					LoseSound.Play();
				}
				else if (IsFinished)
				{
					IsLeftWin = true;
					WinSound.Play();
				}
				else return;
			}
			// A nonzero ClearTime makes Update skip CheckWinOrLose from now on.
			NowGameData.ClearTime = LeftGame.ElapsedMilliseconds;
			NowGameData.PlayTime = LeftGame.ElapsedMilliseconds;
		}

		private readonly DxRectangle PausingRect = new DxRectangle();

		/// <summary>
		/// Index order matters: CheckKeyForPausing treats 0 as resume, 1 as the control display and
		/// any other index as quit.
		/// </summary>
		private string[] PausingMenuItemTexts { get; set; } = new[] { "続ける", "操作表示", "ゲームをやめる" };

		private readonly MenuItemManager PausingMenuItemMng = new MenuItemManager();

		private readonly DxSound PauseSound = DxResources.PauseSound.Clone();
		private readonly DxSound CursorMoveSound = DxResources.CursorMoveSound.Clone();
		private readonly DxSound SelectItemSound = DxResources.SelectItemSound.Clone();

		private readonly GameKeyInfoView GameKey = new GameKeyInfoView();

		/// <summary>
		/// ポーズ画面を表示する
		/// </summary>
		private void DrawPausing()
		{
			DrawGame();

			PausingRect.DrawAlpha();
			KeyInfoPanel.Draw();
			PausingMenuItemMng.Draw();

			if (ControlViewVisible) GameKey.DrawWait();
		}
		/// <summary>
		/// ポーズ画面中の操作で使用される
		/// </summary>
		private void CheckKeyForPausing()
		{
			// While the control display is open, OK or Cancel closes it, and no other pause key is
			// read until it closes.
			if (ControlViewVisible)
			{
				if (KeyManager.OK.IsNewPress || KeyManager.Cancel.IsNewPress)
				{
					ControlViewVisible = false;
					PausingMenuItemMng.IsPress = false;
					PauseSound.Play();
				}
			}
			else if (KeyManager.Pause.IsNewPress)
			{//ポーズ解除
				BackMusic.Play(false);
				IsPausing = false;
				SelectItemSound.Play();
			}
			else if (KeyManager.OK.IsNewPress)
			{
				switch (PausingMenuItemMng.SelectedIndex)
				{
					case 0://ポーズ解除
						BackMusic.Play(false);
						IsPausing = false;
						break;
					case 1://操作表示
						ControlViewVisible = true;
						PausingMenuItemMng.IsPress = true;
						break;
					// Quitting updates and saves the record before the closing fade that IsClosing
					// starts.
					default://ゲーム終了
						Record.Data.TotalRecord.UpdateRecord(NowGameData);
						Record.Save();
						PausingMenuItemMng.IsPress = true;
						IsClosing = true;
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

		private readonly DxSound WinSound = DxResources.ReplayFinishSound.Clone();
		private readonly DxSound LoseSound = DxResources.GameoverSound.Clone();
		private readonly DxSound FinishSound = DxResources.FinishSound.Clone();

		private string[] GameoverMenuItemTexts { get; set; } = new[] { "再戦", "ゲームをやめる" };

		private readonly MenuItemManager GameoverMenuItemMng = new MenuItemManager();

		/// <summary>
		/// ゲームオーバー時に描画されるフィルター
		/// </summary>
		private readonly DxRectangle GameoverFilterRect = new DxRectangle();
		private readonly DxString WinText = new DxString("You Win!", DxStringSize.VeryLarge);
		private readonly DxString LoseText = new DxString("You Lose...", DxStringSize.VeryLarge);

		/// <summary>
		/// 左右の勝ち負け回数
		/// </summary>
		private readonly DxString WinLoseCountText = new DxString(DxStringSize.Large);
		/// <summary>
		/// 連勝・連敗数
		/// </summary>
		private readonly DxString WinningStreakText = new DxString(DxStringSize.Default);

		private int WinCount = 0;
		private int LoseCount = 0;
		private int WinningStreak = 0;

		/// <summary>
		/// 左右どちらが勝ったかを表す
		/// </summary>
		private bool IsLeftWin = false;

		/// <summary>
		/// 決着がついているかの状態変数
		/// </summary>
		private bool IsFinished = false;

		/// <summary>
		/// 共通処理のため追加した
		/// 決着がついているかの状態変数
		/// </summary>
		private bool IsBattleFinished =>
			(MatchRuleSetting.GetRule() != MatchRule.LineRace ?
			LeftGame.IsGameover || RightGame.IsGameover || RightGame.IsFinishedReceived :
			MatchRuleSetting.Line.ValueInt <= LeftTotalLineCount || !(
			MatchRuleSetting.Line.ValueInt > RightTotalLineCount));

		/// <summary>
		/// Set once the game-over filter has finished fading in; it gates the result text and the
		/// menu input.
		/// </summary>
		private bool IsGameoverControlable = false;

		/// <summary>
		/// IsClosing starts the fade-out in ChangeScene, and IsClosed makes CloseScene's release
		/// work run only once.
		/// </summary>
		private bool IsClosing = false, IsClosed = false;

		/// <summary>
		/// ゲームオーバー画面を表示する　FrameCountの値は変更されない
		/// </summary>
		private void DrawGameover()
		{
			DrawGame();

			if (IsGameoverControlable)
			{
				GameoverFilterRect.DrawAlpha();
				if (IsLeftWin) WinText.Draw();
				else LoseText.Draw();
				WinLoseCountText.Draw();
				// The streak line appears only for streaks of at least two wins or two losses.
				if (WinningStreak < -1 || 1 < WinningStreak)
					WinningStreakText.Draw();
				GameoverMenuItemMng.Draw();
			}
			else
			{
				//メニューが使用可能になるまで表示が暗くならないよう調整
				if (GameoverFilterRect.FadeIn(5))
				{
					GameoverMenuItemMng.SelectedIndex = 0;
					IsGameoverControlable = true;
				}
			}
		}

		private void CheckKeyForGameover()
		{
			if (KeyManager.OK.IsNewPress)
			{
				SelectItemSound.Play();
				GameoverMenuItemMng.IsPress = true;
				// Index 0 is a rematch, which resets the match but keeps the win and loss totals;
				// any other index closes the scene.
				if (GameoverMenuItemMng.SelectedIndex == 0)
				{
					ResetGame();
					Record.RemoveTrophyNotice();
				}
				else IsClosing = true;
			}
			else if (KeyManager.MenuDown.IsKeepPress && !KeyManager.MenuUp.IsPress)
			{
				GameoverMenuItemMng.MoveSelectDown();
				CursorMoveSound.Play();
			}
			else if (KeyManager.MenuUp.IsKeepPress && !KeyManager.MenuDown.IsPress)
			{
				GameoverMenuItemMng.MoveSelectUp();
				CursorMoveSound.Play();
			}
		}

		private void ApplyResult()
		{
			if (!IsResultSetting) return;
			IsResultSetting = false;

			// 勝負の反映
			if (IsLeftWin)
			{
				WinCount++;
				if (WinningStreak < 0) WinningStreak = 1;
				else WinningStreak++;
			}
			else
			{
				LoseCount++;
				if (0 < WinningStreak) WinningStreak = -1;
				else WinningStreak--;
			}
			WinLoseCountText.DrawingString = $"{WinCount} - {LoseCount}";
			WinLoseCountText.SetCenter(150);
			if (1 < WinningStreak)
			{
				WinningStreakText.DrawingString = $"{WinningStreak}連勝中";
			}
			else if (WinningStreak < 1)
			{
				WinningStreakText.DrawingString = $"{-WinningStreak}連敗中";
			}
			WinningStreakText.SetCenter(190);

			// Watching-mode results change the on-screen totals only and never reach Record.
			if (IsWatchingMode) return;

			// Play time comes from FrameCount at 60 frames per second, for example 600 frames
			// giving 10000 ms, and the signed streak is passed with the CPU level.
			NowGameData.PlayTime = FrameCount * 1000 / 60;
			Record.Data.CpuMatch.ApplyResult(
				MatchRuleSetting.CpuLevel.ValueInt, WinningStreak);
			if (MatchRuleSetting.GetMode() != MatchMode.Casual)
				Record.Data.TotalRecord.UpdateRecord(NowGameData);
			Record.Save();
		}

		/// <summary>
		/// 戦績記録をしてからシーンを移動させるとき、シーンの演出中に実行
		/// </summary>
		private void ChangeScene()
		{
			// Keeps drawing whichever screen was showing while the brightness drops; when the fade
			// completes, the next Update calls CloseScene.
			if (IsFinished || IsBattleFinished) DrawGameover();
			else DrawGame();
			if (DxDrawing.SetBrightDown(20))
			{
				NeedsChangeScene = true;
			}
		}

		/// <summary>
		/// シーンを移動させるときにWhileLoopを抜け出すときに実行
		/// </summary>
		public override void CloseScene()
		{
			// Releases the background image and music and returns to the CPU match menu with the
			// same rule settings.
			if (IsClosed) return;
			IsClosed = true;
			BackImage.SelectedDefaultImage?.Release();
			BackMusic.Stop();
			BackMusic.Release();
			NextScene = new CpuMatchMenuScene(MatchRuleSetting);
			MenuBackgroundMusic.Play();
		}
	}
}
