/*
 * Runs one online match: the local player's board on the left and the opponents' boards on the
 * right, kept in step through an OnlineMatchTransmissionManager. The constructor builds the rule
 * and mode settings, creates one GameManager per opponent and the shared transmission manager,
 * then calls ResetGame to exchange start data. Update runs once per frame as a state machine. Its
 * flags pick one branch: startup fade-in, closing fade-out, the disconnect panel, the rematch
 * wait, the finished result screen, or live play. In live play, local input is applied, opponent
 * data is received and the player's own data is sent. A rematch loops back through ResetGame, and
 * leaving ends in CloseScene, which frees the off-screen buffers and moves to the online match
 * menu.
 */
using DxLibDLL;
using Kowaris_ex.DxUtility;
using Kowaris_ex.Game;
using Kowaris_ex.Game.MatchGame;
using Kowaris_ex.KeyInput;
using Kowaris_ex.OnlineMatch;
using Kowaris_ex.PlayData;
using Kowaris_ex.Properties;
using Kowaris_ex.Secenes.MenuScenes;
using Kowaris_ex.Secenes.MenuScenes.OnlineMatch;
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Kowaris_ex.Secenes
{
    /// <summary>
    /// Update is driven once per frame, and all timing here assumes 60 frames per second, as in
    /// FrameCount * 1000 / 60 and the 1800/18000 wait limits.
    /// </summary>
    internal class OnlineMatchGameScene: BaseScene
    {
        // オンライン対戦 コンストラクタ

        /// <summary>
        /// 対人
        /// </summary>
        public OnlineMatchGameScene(MatchConnector connector, BattleInitializeData initData):
            this(connector, null, new[] { initData })
        {
        }

        // オンライン対戦 データ

        private readonly MatchConnector Connector;
        /// <summary>
        /// IsRoomMatch is true only when the constructor received ownData, and IsTeamMatch can only
        /// be true in a room match. IsSingleMember is true when there is exactly one opponent,
        /// which switches the right side to drawing straight onto the back buffer.
        /// </summary>
        private readonly bool IsRoomMatch, IsTeamMatch, IsSingleMember;
        private readonly MatchRule Rule;
        private readonly MatchMode Mode;
        /// <summary>
        /// Number of lines needed to win a LineRace; it is fixed at 50 outside room matches, where
        /// the rule is always Battle anyway.
        /// </summary>
        private readonly int Line;
        private readonly bool ExSkill;
        /// <summary>
        /// Opponent count last seen by CheckMemberCount; it starts at 0, so the first call with any
        /// opponents always refreshes their names.
        /// </summary>
        private int MemberCount = 0;
        private readonly OnlineMatchTransmissionManager MatchTrans;
        /// <summary>
        /// One DxLib draw screen per opponent; with a single opponent it holds only
        /// DX.DX_SCREEN_BACK, so that board draws directly onto the back buffer.
        /// </summary>
        private readonly int[] RightSpaceHandle;
        private bool IsLeftWin;
        private GameData NowGameData => LeftGame.NowGameData;
        /// <summary>
        /// Re-read from MatchTrans on every access, which is why the methods below copy it into a
        /// local before looping.
        /// </summary>
        private GameManager[] RightGames => MatchTrans.RightGames;
        private readonly DxRectangle[] RightPlayerNameRects;
        private readonly DxString[] RightPlayerNames;
        /// <summary>
        /// Counts live-play frames of the current round; it drives the timer text and the PlayTime
        /// written by ApplyResult.
        /// </summary>
        private long FrameCount;
        /// <summary>
        /// Set by a successful ResetGame and cleared by the first ApplyResult call, so each round's
        /// result is recorded exactly once.
        /// </summary>
        private bool IsResultSetting;

        /// <summary>
        /// Step counter for StartUp: 0 dims the screen, and 1 draws the starting layout while
        /// brightening.
        /// </summary>
        private int SceneNum = 0;

        /// <summary>
        /// Drives the Ready/Go sequence in DrawGame. Frames 0–79 show Ready, the count holds at 80
        /// while Ready fades, then runs to 140 where Go appears. Go stays solid until 160 and then
        /// fades.
        /// </summary>
        private int StartingFrameCount;
        private bool IsShowGoText;
        private bool IsGameStarting;
        /// <summary>
        /// At 60 frames per second, 300 frames is five seconds before a topped-out LineRace board
        /// revives.
        /// </summary>
        private const int NeedsRevivalFrame = 300;


        // オンライン対戦 ゲーム処理

        private bool IsFinished;
        /// <summary>
        /// Becomes true only after the gameover filter has fully faded in; until then the result
        /// menu ignores keys and is not drawn.
        /// </summary>
        private bool IsGameoverControlable;
        private bool IsWaitResponse;
        /// <summary>
        /// Frames spent on the result/rematch screen, reset to 0 by ResetGame. A nonzero value also
        /// selects the "対戦が終了されました" message when the link drops.
        /// </summary>
        private int ReceivingWaitCount;
        /// <summary>
        /// WinningStreak is signed: positive counts consecutive wins, negative counts consecutive
        /// losses.
        /// </summary>
        private int WinCount, LoseCount, WinningStreak;
        private bool IsClosing;
        private bool IsConnectionError; // 通信エラーか
        /// <summary>
        /// Guards CloseScene so the screen handles and music are released only once, even though
        /// CloseScene can be reached from several branches.
        /// </summary>
        private bool IsClosed;
        private static readonly Point LeftBlockPoolOrigin = new Point(47, 47);
        private static readonly Point SingleRightBlockPoolOrigin = new Point(423, 47);
        private static readonly Point RightSpaceOrigin = new Point(383, 0);
        /// <summary>
        /// Top-left corners of the four quadrant slots in the right area; filled only when there
        /// are several opponents.
        /// </summary>
        private readonly Point[] RightSpaceLocation = new Point[4];
        private static readonly Point RightBlockPoolOrigin = new Point(40, 30);
        private readonly BackgroundImage BackImage = BackgroundImage.BackImage;
        private readonly BackgroundMusic BackMusic = BackgroundMusic.BackMusic;

        private readonly DxImage LeftReadyTextImage = DxResources.ReadyTextImage.Clone();
        private readonly DxImage RightReadyTextImage = DxResources.ReadyTextImage.Clone();
        private readonly DxImage LeftGoTextImage = DxResources.GoTextImage.Clone();
        private readonly DxImage RightGoTextImage = DxResources.GoTextImage.Clone();
        private readonly DxSound GameStartSound = DxResources.GameStartSound.Clone();
        private readonly DxSound RightGameStartSound = DxResources.GameStartSound.Clone();
        private readonly DxSound CursorMoveSound = DxResources.CursorMoveSound.Clone();
        private readonly DxSound SelectItemSound = DxResources.SelectItemSound.Clone();
        /// <summary>
        /// The local player's board; it is handed to MatchTrans and added to every opponent's
        /// ExSkill.Invisible list.
        /// </summary>
        private readonly GameManager LeftGame = new GameManager(LeftBlockPoolOrigin);

        private readonly DxRectangle LeftPlayerNameRect = new DxRectangle();
        private readonly DxString LeftPlayerName = new DxString(DxStringSize.Default);

        private readonly DxRectangle GameRuleBack = new DxRectangle();
        private readonly DxString GameRuleText = new DxString("Battle", DxStringSize.VerySmall);

        private readonly DxRectangle TimerBack = new DxRectangle();
        private readonly DxString TimerValueText = new DxString("00:00.000", DxStringSize.Small);

        private bool IsStartUp = true;

        private readonly DxSound WinSound = DxResources.ReplayFinishSound.Clone();
        private readonly DxSound LoseSound = DxResources.GameoverSound.Clone();
        private readonly DxSound RightLoseSound = DxResources.GameoverSound.Clone();
        private readonly DxSound FinishSound = DxResources.FinishSound.Clone();
        private readonly DxSound CancelSound = DxResources.PauseSound.Clone();
        private readonly DxSound CountDownSound = DxResources.ComboSound1.Clone();
        private readonly DxSound FailureSound = DxResources.FailureSound.Clone();
        private readonly DxRectangle GameoverFilterRect = new DxRectangle();
        private readonly DxString WinText = new DxString(DxStringSize.VeryLarge);
        private readonly DxString LoseText = new DxString(DxStringSize.VeryLarge);
        private readonly DxString WinLoseCountText = new DxString(DxStringSize.Large);
        private readonly DxString WinningStreakText = new DxString(DxStringSize.Default);
        private readonly DxString CountDownText = new DxString(DxStringSize.Default);

        /// <summary>
        /// Replaced in the constructor by an array sized to the opponent count.
        /// </summary>
        private readonly DxString[] MemberNameText = new DxString[4];

        /// <summary>
        /// Index 0 is rematch and index 1 is quit; CheckKeyForGameover and ResetGame/ValidStates[1]
        /// rely on this order.
        /// </summary>
        private string[] GameoverMenuItemTexts { get; set; } = new[] { "再戦", "対戦をやめる" };
        private readonly MenuItemManager GameoverMenuItemMng = new MenuItemManager();

        /// <summary>
        /// Cleared on any connection failure; once false, Update only runs the Ok panel until it
        /// closes and the scene ends.
        /// </summary>
        private bool IsConnectable = true;
        private readonly OKPanel Ok = new OKPanel();

        /// <summary>
        /// 対戦が決着したか
        /// </summary>
        private bool IsBattleFinished
        {
            get
            {
                // ラインレース
                if (Rule == MatchRule.LineRace)
                {
                    return Line <= MatchTrans.GetLineCount(LeftGame)
                        || RightGames.Any(game => Line <= MatchTrans.GetLineCount(game));
                }
                // チーム戦 生き残りが同じチームだけになったら決着
                if (IsTeamMatch)
                {
                    // Collect the boards still playing; an opponent counts as out when it is game
                    // over or IsFinishedReceived is set.
                    var survivors = new System.Collections.Generic.List<GameManager>();
                    if (!LeftGame.IsGameover)
                    {
                        survivors.Add(LeftGame);
                    }
                    foreach (var game in RightGames)
                    {
                        if (!game.IsGameover && !game.IsFinishedReceived)
                        {
                            survivors.Add(game);
                        }
                    }
                    // Zero or one board left means the match is decided.
                    if (survivors.Count < 2)
                    {
                        return true;
                    }
                    var team = survivors[0].Team;
                    // Decided once every survivor shares the first survivor's team, e.g. the left
                    // board plus one teammate left while both rivals are out.
                    return survivors.All(game => game.Team == team);
                }
                // 個人戦 残り一人になったら決着
                int finishedCount = 0;
                if (LeftGame.IsGameover)
                {
                    finishedCount++;
                }
                finishedCount += RightGames.Count(game => game.IsGameover || game.IsFinishedReceived);
                // finishedCount includes the left board, and the player total is RightGames.Length
                // + 1, so equality means all but one player is out. For example, with three
                // opponents, the left board plus two opponents out gives 3 == 3.
                return finishedCount == RightGames.Length;
            }
        }

        /// <summary>
        /// ルーム対戦
        /// <br/>自分と同じデータ型から
        /// 対称の人数分の情報を受け取る
        /// </summary>
        public OnlineMatchGameScene(MatchConnector connector,BattleInitializeData ownData, BattleInitializeData[] initData)
        {
            Connector = connector;
            // A null ownData comes from the one-opponent constructor, which gives rule Battle, 50
            // lines, Standard mode and ExSkill enabled.
            IsRoomMatch = (ownData != null);
            IsTeamMatch = IsRoomMatch && ownData.IsTeamMatch;

            var settings = Settings.Default;
            Rule = (IsRoomMatch) ? ownData.Rule : MatchRule.Battle;
            Line = (IsRoomMatch) ? ownData.Line : 50;
            Mode = (IsRoomMatch) ? ownData.Mode : MatchMode.Standard;
            ExSkill = (!IsRoomMatch) || ownData.ExSkill;

            // Without ownData the local id falls back to "0".
            LeftGame.PlayerId = ownData?.Id ?? "0";
            LeftGame.IsMatchMode = true;
            LeftGame.IsShowAddScore = false;
            LeftGame.GameFrame.LeftFrameVisible = false;
            // The gauge is set here for every rule; the Battle case below repeats the same call,
            // and the LineRace case overrides it.
            LeftGame.GameFrame.Gauge.SetGaugeType(true, false, 8);
            if (IsTeamMatch)
            {
                LeftGame.Team = ownData.Team;
            }
            LeftPlayerNameRect.Location = new Point(LeftGame.GameFrame.Location.X, Program.WindowSize.Height - 23);
            LeftPlayerNameRect.Size = new Size(LeftGame.GameFrame.Size.Width, 23);
            LeftPlayerNameRect.RectangleColor = (IsTeamMatch) ? ownData.Team.GetTeamDxColor() : DxColor.Black;
            // Team matches give 255 * 80 * .01 = 204, others give 255 * 50 * .01 = 127.5,
            // truncated to 127.
            LeftPlayerNameRect.Alpha = (int)(255 * (IsTeamMatch ? 80 : 50) * .01f);
            LeftPlayerName.DrawingArea = new Rectangle(LeftPlayerNameRect.Location, LeftPlayerNameRect.Size);
            LeftPlayerName.DrawingString = settings.PlayerName;
            LeftPlayerName.SetMiddleCenter();

            string ruleText = "";
            DxColor color = DxColor.White;
            switch (Rule)
            {
                case MatchRule.Battle:
                    ruleText = "Battle";
                    color = DxColor.DarkGreen;
                    LeftGame.GameFrame.Gauge.SetGaugeType(true, false, 8);
                    break;
                case MatchRule.LineRace:
                    ruleText = $"{Line}LinesRace";
                    color = DxColor.DefaultBlueBlock;
                    // In LineRace a topped-out board revives after NeedsRevivalFrame frames
                    // instead of leaving the match, and shows a second gauge for line progress.
                    LeftGame.AutoRevival = true;
                    LeftGame.NeedsRevivalFrame = NeedsRevivalFrame;
                    LeftGame.GameFrame.Gauge.SetGaugeType(true, true, 8);
                    LeftGame.GameFrame.Gauge2.SetGaugeType(false, true, 0);
                    LeftGame.GameFrame.IsShowGauge2 = true;
                    LeftGame.GameFrame.LineCountVisible = true;
                    LeftGame.JammingMng.MaxExtendCount = 3;
                    LeftGame.JammingMng.IsTimeElapsedUp = false;
                    LeftGame.JammingMng.IsDamageCut = true;
                    break;
            }

            // Default training settings are applied to the left board in every mode; only Casual
            // changes the values, and only Casual passes them to the opponents.
            TrainingSettings trainingSettings = new TrainingSettings();

            switch (Mode)
            {
                case MatchMode.Casual:
                    trainingSettings.MetalLineCount.ValueInt = 8;
                    trainingSettings.BlockDisconnectParcentage.ValueInt = 50;
                    ruleText += " Cs";
                    break;
                // The default case sits between the others, but it still covers Standard and any
                // mode value not listed.
                default:
                    ruleText += " St";
                    break;
                case MatchMode.Extreme:
                    LeftGame.JammingMng.IsExtreme = true;
                    ruleText += " Ex";
                    break;
            }
            // (47 - 10) / 2 = 18, so the rule label sits in the band from y 0 to 18 and the timer
            // in the band from 18 to 36, above the left pool at y 47.
            int textHeight = (LeftBlockPoolOrigin.Y - 10) / 2;
            GameRuleText.DrawingString = ruleText;
            GameRuleBack.RectangleColor = color;
            GameRuleBack.Alpha = 204;
            // The background is sized from the text plus padding and centered in its band, and the
            // text is then centered inside that background; the timer below follows the same
            // order.
            GameRuleBack.Size = new Size(GameRuleText.Width + 10, GameRuleText.Height + 1);
            GameRuleBack.DrawingArea = new Rectangle(0, 0, Program.WindowSize.Width, textHeight);
            GameRuleBack.SetMiddleCenter();
            GameRuleText.DrawingArea = new Rectangle(GameRuleBack.Location, GameRuleBack.Size);
            GameRuleText.SetMiddleCenter();

            TimerBack.RectangleColor = DxColor.Black;
            TimerBack.Alpha = 127;
            TimerBack.Size = new Size(TimerValueText.Width + 10, TimerValueText.Height + 1);
            TimerBack.DrawingArea = new Rectangle(0, textHeight, Program.WindowSize.Width, textHeight);
            TimerBack.SetMiddleCenter();
            TimerValueText.DrawingArea = new Rectangle(TimerBack.Location, TimerBack.Size);
            TimerValueText.SetMiddleCenter();

            if (ExSkill)
            {
                LeftGame.MinoMng.NextTransparentShowingCount = 3;
            }
            LeftGame.ExSkill.Enabled = ExSkill;
            // Applied to the left board in every mode, so the settings from the Mode switch take
            // effect here.
            LeftGame.SetTrainingSetting(trainingSettings);
            if (IsRoomMatch)
            {
                // Handicaps come only with room match data.
                LeftGame.SetHandicapSetting(ownData.Handicap);
            }

            IsSingleMember = initData.Length == 1;
            // One opponent gets a full-size pool at (423, 47) on the back buffer, while several
            // opponents draw at (40, 30) inside their own off-screen buffers.
            var rightPoolOrigin = (IsSingleMember) ? SingleRightBlockPoolOrigin : RightBlockPoolOrigin;
            // The font size value is also cast to int below to give the name bar's height.
            var playerNameFontSize = IsSingleMember ? DxStringSize.Default : DxStringSize.VeryLarge;
            RightPlayerNameRects = new DxRectangle[initData.Length];
            RightPlayerNames = new DxString[initData.Length];
            RightSpaceHandle = IsSingleMember ? new[] { DX.DX_SCREEN_BACK } : new int[initData.Length];
            // Opponent game-over and start sounds play at 70% of the local volume.
            RightLoseSound.Volume = (int)(RightLoseSound.Volume * 0.7f);
            RightGameStartSound.Volume = (int)(RightGameStartSound.Volume * 0.7f);

            // 右側処理
            var tempRightGames = new System.Collections.Generic.List<GameManager>();
            // MemberNameText holds one "ready/waiting" line per opponent for the result screen.
            MemberNameText = new DxString[initData.Length];
            for (int i = 0; i < initData.Length; i++)
            {
                // プレイ画面
                var rightGame = new GameManager(rightPoolOrigin, false, true)
                {
                    PlayerName = initData[i].Name,
                    PlayerId = initData[i].Id,
                    IsShowAddScore = false,
                    Team = initData[i].Team
                };
                // Opponent boards run their jamming manager in replay mode and are not played
                // locally.
                rightGame.JammingMng.IsReplayMode = true;
                rightGame.GameFrame.LeftFrameVisible = false;
                rightGame.GameFrame.RightFrameVisible = false;
                rightGame.SetSoundVolumeRate(0.7f);
                rightGame.ExSkill.Enabled = ExSkill;
                // Gigantic on an opponent's board works on the local player's MinoMng, and each
                // opponent is cross-linked with the left board in the Invisible lists.
                rightGame.ExSkill.Gigantic.MinoMng = LeftGame.MinoMng;
                rightGame.ExSkill.Invisible.Games.Add(LeftGame);
                LeftGame.ExSkill.Invisible.Games.Add(rightGame);
                // Each opponent copies the same rule setup as the left board so gauges and revival
                // behave alike.
                switch (Rule)
                {
                    case MatchRule.Battle:
                        rightGame.GameFrame.Gauge.SetGaugeType(true, false, 8);
                        break;
                    case MatchRule.LineRace:
                        rightGame.AutoRevival = true;
                        rightGame.NeedsRevivalFrame = NeedsRevivalFrame;
                        rightGame.GameFrame.Gauge.SetGaugeType(true, true, 8);
                        rightGame.GameFrame.Gauge2.SetGaugeType(false, true, 0);
                        rightGame.GameFrame.IsShowGauge2 = true;
                        rightGame.GameFrame.LineCountVisible = true;
                        rightGame.JammingMng.MaxExtendCount = 3;
                        rightGame.JammingMng.IsTimeElapsedUp = false;
                        rightGame.JammingMng.IsDamageCut = true;
                        break;
                }
                switch (Mode)
                {
                    case MatchMode.Casual:
                        rightGame.SetTrainingSetting(trainingSettings);
                        break;
                    case MatchMode.Extreme:
                        rightGame.JammingMng.IsExtreme = true;
                        break;
                }
                // プレイヤー名欄
                var rect = new DxRectangle();
                // The name bar sits at the bottom of the window, with height equal to the font
                // size and width taken from the left board's frame.
                rect.Location = new Point(rightGame.GameFrame.Location.X, Program.WindowSize.Height - (int)playerNameFontSize);
                rect.Size = new Size(LeftGame.GameFrame.Size.Width, (int)playerNameFontSize);
                rect.RectangleColor = (IsTeamMatch) ? initData[i].Team.GetTeamDxColor() : DxColor.Black;
                rect.Alpha = (int)(255 * (IsTeamMatch ? 80 : 50) * .01f);
                var text = new DxString(initData[i].Name, playerNameFontSize)
                {
                    DrawingArea = new Rectangle(rect.Location, rect.Size)
                };
                text.SetMiddleCenter();
                if (IsRoomMatch)
                {
                    rightGame.SetHandicapSetting(initData[i].Handicap);
                }

                tempRightGames.Add(rightGame);
                RightPlayerNames[i] = text;
                RightPlayerNameRects[i] = rect;

                // 描画スクリーンハンドル
                if (!IsSingleMember)
                {
                    // Off-screen buffer of half window width and full height; DxLib's third
                    // MakeScreen argument enables an alpha channel.
                    RightSpaceHandle[i] = DX.MakeScreen(Program.WindowSize.Width / 2, Program.WindowSize.Height, DX.TRUE);
                }
                // 対戦準備OK文章欄
                MemberNameText[i] = new DxString(DxStringSize.Default);
            }
            // 右側どうしで妨害関連（優先・無効）を設定
            foreach (var rightGame1 in tempRightGames)
            {
                // Every opponent's Invisible list gains every other opponent; with n opponents
                // each one holds n - 1 others plus LeftGame.
                foreach (var rightGame2 in tempRightGames.Where(game => game != rightGame1))
                {
                    rightGame1.ExSkill.Invisible.Games.Add(rightGame2);
                }
            }
            // 右側の描画先設定
            if (!IsSingleMember)
            {
                // Four quadrants: slot 0 at the right-area origin, slot 1 halfway across the
                // remaining width, slot 2 at half window height, and slot 3 combining slot 1's X
                // with slot 2's Y.
                RightSpaceLocation[0] = RightSpaceOrigin;
                RightSpaceLocation[1] = new Point(RightSpaceOrigin.X + (Program.WindowSize.Width - RightSpaceOrigin.X) / 2, RightSpaceOrigin.Y);
                RightSpaceLocation[2] = new Point(RightSpaceOrigin.X, Program.WindowSize.Height / 2);
                RightSpaceLocation[3] = new Point(RightSpaceLocation[1].X, RightSpaceLocation[2].Y);
            }
            // 通信特別オプション
            MatchTrans = new OnlineMatchTransmissionManager(Connector, LeftGame, tempRightGames.ToArray(), IsTeamMatch);
            // 通信切断のOKパネルの文章
            Ok.SetMessageText("通信が切断されました");

            // 背景画像
            if (!string.IsNullOrEmpty(settings.DefaultBackgroundImage))
            {
                BackImage.SetDefaultImage(settings.DefaultBackgroundImage);
            }
            BackImage.SwitchingSeconds = settings.SwitchingBackgroundImage;
            // 背景音楽
            BackMusic.SetBgmSetting();
            // スタート文字
            var leftPoolHalfSize = new Size(GameManager.BlockPoolSize.Width, GameManager.BlockPoolSize.Height / 2);
            var leftReadyArea = new Rectangle(LeftBlockPoolOrigin, leftPoolHalfSize);
            LeftReadyTextImage.DrawingArea = leftReadyArea;
            LeftReadyTextImage.SetMiddleCenter();
            LeftGoTextImage.DrawingArea = leftReadyArea;
            LeftGoTextImage.SetMiddleCenter();

            // The same half-pool size is used on the right; with several opponents these
            // coordinates lie inside each off-screen buffer.
            var rightReadyArea = new Rectangle(rightPoolOrigin, leftPoolHalfSize);
            RightReadyTextImage.DrawingArea = rightReadyArea;
            RightReadyTextImage.SetMiddleCenter();
            RightGoTextImage.DrawingArea = rightReadyArea;
            RightGoTextImage.SetMiddleCenter();

            // ブロックの設定
            BlockData.BlockMaxHP = BlockData.DefaultBlockMaxHP;
            BlockData.CanDecrease = true;
            BlockData.CrushEnabled = true;

            GameoverFilterRect.Size = Program.WindowSize;
            // MaxAlpha 153 makes the gameover filter a 60% black overlay.
            GameoverFilterRect.MaxAlpha = 153;
            GameoverFilterRect.RectangleColor = DxColor.Black;

            WinText.DrawingString = (IsTeamMatch) ? "Your Team Wins!" : "You Win!";
            WinText.StringColor = DxColor.DefaultYellowBlock;
            WinText.SetCenter(100);
            LoseText.DrawingString = (IsTeamMatch) ? "Your Team Loses..." : "You Lose...";
            LoseText.StringColor = DxColor.DefaultBlueBlock;
            LoseText.SetCenter(100);
            CountDownText.StringColor = DxColor.DefaultGreenBlock;

            GameoverMenuItemMng.DrawingArea = new Rectangle(new Point(0, 170), 
                new Size(Program.WindowSize.Width, Program.WindowSize.Height - 200)
                );
            GameoverMenuItemMng.MenuItemTexts = GameoverMenuItemTexts;
            GameoverMenuItemMng.Init();

            // リセット
            ResetGame();
        }

        /// <summary>
        /// 対戦相手人数に応じて名前の描画座標を変更する
        /// </summary>
        private void CheckMemberCount()
        {
            {
                var rightGames = RightGames;
                // 対戦相手人数の確認
                if (MemberCount == rightGames.Length)
                {
                    return;
                }
                MemberCount = rightGames.Length;

                // 名前の描画位置を更新
                for (int i = 0; i < rightGames.Length; i++)
                {
                    RightPlayerNames[i].DrawingString = rightGames[i].PlayerName;
                    RightPlayerNames[i].SetMiddleCenter();
                }
            }
        }

        /// <summary>
        /// 対戦準備OKかの描画と、Y座標を更新
        /// </summary>
        private void SetNameText()
        {
            var rightGames = RightGames;
            for (int i = 0; i < rightGames.Length; i++)
            {
                // Each row shows the opponent's name with "[対戦準備OK]" once MatchTrans has a rematch
                // from that id, and "[応答待ち]" otherwise; Y = i * 28 stacks the rows from the top.
                bool isRematch = MatchTrans.CheckRematchForId(rightGames[i].PlayerId);
                string text = (isRematch) ? "[対戦準備OK]" : "[応答待ち]";
                MemberNameText[i].DrawingString = $"{rightGames[i].PlayerName} {text}";
                MemberNameText[i].StringColor = (isRematch) ? DxColor.DefaultGreenBlock : DxColor.White;
                MemberNameText[i].Y = i * 28;
            }
        }

        /// <summary>
        /// ゲーム情報初期化
        /// </summary>
        private void ResetGame()
        {
            // Resets the local board and sends its start data (false, unlike the revival call in
            // Update), then clears rematch ids before reading the opponents' start data.
            LeftGame.ResetData();
            MatchTrans.SendInitData(false);
            MatchTrans.ResetRematchIds();

            // 対戦データの設定
            if (MatchTrans.ReceiveInitData())
            {
                // MinusLineCount -1 is the "no pending penalty" marker that Update checks and sets
                // throughout LineRace.
                LeftGame.TotalLineCount = 0;
                LeftGame.MinusLineCount = -1;
                LeftGame.GameFrame.LineCountText = 0.ToString();
                Array.ForEach(RightGames, game => game.GameFrame.LineCountText = 0.ToString());
                IsResultSetting = true;
                FrameCount = 0;
                BackImage.Init();
                BackMusic.Init();

                StartingFrameCount = 0;
                IsShowGoText = false;
                IsGameStarting = true;
                // Every round-state flag is rearmed here, so a rematch restarts with Ready/Go, a
                // transparent filter, the quit option enabled and a zero wait count.
                GameoverFilterRect.Alpha = GameoverFilterRect.MinAlpha;
                IsGameoverControlable = false;
                IsWaitResponse = false;
                ReceivingWaitCount = 0;
                GameoverMenuItemMng.IsPress = false;
                GameoverMenuItemMng.ValidStates[1] = true;
                IsFinished = false;
            }
            else
            {
                // On failure IsConnectable is already false, so Update skips the CheckConnecting
                // block and the Ok panel keeps its default disconnect text.
                IsConnectable = false;
                FailureSound.Play();
                DxDrawing.SetMaxBright();
            }
        }

        // オンライン対戦 メインループ

        public override void Update()
        {
            // The branch order matters: startup fade first, then the scene change, then the
            // closing fade, and only then the connection check and game logic.
            if (IsStartUp) // スタートアップフェード処理
            {
                StartUp();
                return;
            }
            if (NeedsChangeScene)
            {
                CloseScene();
                return;
            }
            if (IsClosing) // 対戦終了時のフェードアウト処理
            {
                ChangeScene();
                return;
            }

            // 通信切断が確認できたら
            if (IsConnectable && !Connector.CheckConnecting())
            {
                IsConnectable = false;
                FailureSound.Play();
                // A nonzero wait count means the drop happened on the result or rematch screen;
                // IsConnectionError comes from a failed UpdateOpponentPlayData on an earlier
                // frame.
                if (0 < ReceivingWaitCount || IsConnectionError)
                {
                    // 待機中に受け取りが続かなかった場合と通信エラーの場合
                    if (IsConnectionError)
                    {
                        Ok.SetMessageText("通信エラーが発生しました");
                    }
                    else
                    {
                        Ok.SetMessageText("対戦が終了されました");
                    }
                }
                DxDrawing.SetMaxBright();
            }

            // 通信が切断した場合、OKパネルで切断したことを伝える
            if (!IsConnectable)
            {
                Ok.Update();
                if (Ok.IsClose)
                {
                    NeedsChangeScene = true;
                    CloseScene();
                }
                return;
            }

            if (IsWaitResponse)
            {
                // リマッチを要望したあとに相手を待機する処理
                CheckMemberCount();
                SetNameText();
                DrawGameover();
                // ReceiveRematch returning false is treated as a disconnect, and a true
                // rematchRequest starts the next round through ResetGame.
                if (!MatchTrans.ReceiveRematch(out bool rematchRequest))
                {
                    IsConnectable = false;
                    return;
                }
                if (rematchRequest)
                {
                    ResetGame();
                    return;
                }
                // ReceivingWaitCount is not reset when moving from the finished branch to this
                // one, so the countdown carries on from where it was.
                WaitResponse();
            }
            else if (IsFinished)
            {
                BackMusic.Stop();
                // Runs on every finished frame, but records the result only the first time after
                // each ResetGame.
                ApplyResult();

                // A left board that is alive but no longer controllable keeps being updated after
                // the match is decided.
                if (!LeftGame.IsGameover && !LeftGame.IsControlable)
                {
                    LeftGame.UpdateData();
                }
                if (IsGameoverControlable)
                {
                    CheckKeyForGameover();
                }
                // Keeps receiving rematch messages so SetNameText can show who is ready; the
                // request flag is ignored here and only acted on after the local player also
                // chooses rematch.
                if (!MatchTrans.ReceiveRematch(out bool ignored))
                {
                    IsConnectable = false;
                    return;
                }
                SetNameText();
                DrawGameover();
                WaitResponse();
            }
            else
            {
                // Nothing advances until DrawGame's Ready/Go sequence clears IsGameStarting and
                // starts the left board.
                if (!IsGameStarting)
                {
                    BackMusic.Play(true);
                    if (!IsFinished)
                    {
                        FrameCount++;
                        if (LeftGame.IsGameover)
                        {
                            // After a Battle top-out, the board only sends empty data each frame;
                            // in LineRace it waits for revival instead.
                            if (Rule == MatchRule.Battle)
                            {
                                MatchTrans.SendEmptyData();
                            }
                            else if (LeftGame.WaitRevival())
                            {
                                // Revival resets the local board and resends its start data with
                                // true, so opponents can rebuild it.
                                LeftGame.ResetData();
                                MatchTrans.SendInitData(true);
                                GameStartSound.Play();
                            }
                            else
                            {
                                LeftGame.MinusLineCount = -1;
                            }
                        }
                        else // 操作
                        {
                            // Input is applied before UpdateData so a key press takes effect on
                            // the same frame.
                            CheckKey();
                            LeftGame.UpdateData();
                            if (LeftGame.IsGameover && Rule == MatchRule.LineRace)
                            {
                                if (Mode != MatchMode.Casual)
                                {
                                    Record.Data.TotalRecord.UpdateRecord(NowGameData);
                                }
                                LeftGame.MinusLineCount = Line / 10;
                                if (LeftGame.TotalLineCount + NowGameData.Lines < LeftGame.MinusLineCount)
                                {
                                    LeftGame.MinusLineCount = LeftGame.TotalLineCount + NowGameData.Lines;
                                }
                                LeftGame.MinusPointText = $"-{LeftGame.MinusLineCount}pt←";
                                LeftGame.PlusPointText = $"→+{LeftGame.MinusLineCount}pt";
                                LeftGame.TotalLineCount += NowGameData.Lines - LeftGame.MinusLineCount;
                                // The round's lines are already folded into TotalLineCount, so
                                // they are cleared to avoid counting them twice.
                                NowGameData.Lines = 0;
                                LoseSound.Play();
                            }
                            else
                            {
                                LeftGame.MinusLineCount = -1;
                            }
                        }
                        // On failure the connection is closed and the error flag stored; the
                        // disconnect message is chosen on a later frame when CheckConnecting
                        // reports the link down.
                        if (!MatchTrans.UpdateOpponentPlayData(out bool isConnectionError))
                        { // 通信切断処理
                            Connector.CloseConnection();
                            IsConnectionError = isConnectionError;
                            return;
                        }
                        if (Rule == MatchRule.LineRace)
                        {
                            foreach (var game in MatchTrans.RightGames)
                            {
                                if (game.IsGameover)
                                {
                                    // A received penalty other than -1 is shown once and then
                                    // reset to -1, so the loss sound plays a single time per
                                    // top-out.
                                    if (game.MinusLineCount != -1)
                                    {
                                        game.MinusPointText = $"→-{game.MinusLineCount}pt";
                                        game.PlusPointText = $"+{game.MinusLineCount}pt←";
                                        game.MinusLineCount = -1;
                                        RightLoseSound.Play();
                                    }
                                    if (game.WaitRevival())
                                    {
                                        RightGameStartSound.Play();
                                    }
                                }
                                game.GameFrame.LineCountText = $"{MatchTrans.GetLineCount(game)}";
                            }
                        }

                        LeftGame.GameFrame.LineCountText = $"{MatchTrans.GetLineCount(LeftGame)}";
                        // Sent only after the left line count text has been refreshed.
                        MatchTrans.SendOwnPlayData(); // 自分のプレーデータを送信
                        // Evaluated before CheckWinOrLose, so a Battle win can see IsFinished on
                        // the same frame.
                        if (IsBattleFinished) // 決着がついたら
                        {
                            IsFinished = true;
                        }
                        SetGauge();
                        // ゲームクリアしていない場合
                        if (NowGameData.ClearTime == 0)
                        {
                            CheckWinOrLose();
                        }
                    }
                }
                DrawGame();
            }
        }

        /// <summary>
        /// 開始直後
        /// </summary>
        private void StartUp()
        {
            // Case 0 dims the screen and recurses straight into case 1, so drawing starts on the
            // first frame.
            switch (SceneNum)
            {
                case 0:
                    DxDrawing.SetMinBright();
                    SceneNum++;
                    StartUp();
                    break;
                case 1:
                    BackImage.Draw();
                    LeftGame.DrawBlocks(true);
                    LeftGame.DrawNextMinos();
                    LeftGame.ExSkill.DrawGauge();
                    LeftReadyTextImage.Draw();
                    LeftPlayerNameRect.DrawAlpha();
                    LeftPlayerName.Draw();
                    var rightGames = RightGames;
                    for (int i = 0; i < rightGames.Length; i++)
                    {
                        // Each opponent draws into its own screen; only the off-screen buffers are
                        // cleared, since clearing the shared back buffer would wipe the left side.
                        DX.SetDrawScreen(RightSpaceHandle[i]);
                        if (!IsSingleMember)
                        {
                            DX.ClearDrawScreen();
                        }
                        rightGames[i].DrawBlocks(true);
                        RightReadyTextImage.Draw();
                        RightPlayerNameRects[i].DrawAlpha();
                        RightPlayerNames[i].Draw();
                        DX.SetDrawScreen(DX.DX_SCREEN_BACK);
                        if (Program.IsDrawingFrame && !IsSingleMember)
                        {
                            // The half-width, full-height buffer is drawn at quarter width and
                            // half height, which shrinks it by half in both directions into its
                            // quadrant.
                            DX.DrawExtendGraph(RightSpaceLocation[i].X, RightSpaceLocation[i].Y
                                , RightSpaceLocation[i].X + Program.WindowSize.Width / 4
                                , RightSpaceLocation[i].Y + Program.WindowSize.Height / 2
                                , RightSpaceHandle[i], 1);
                        }
                    }
                    GameRuleBack.DrawAlpha();
                    GameRuleText.Draw();
                    TimerBack.DrawAlpha();
                    TimerValueText.Draw();

                    // Brightness rises by 20 per frame; when it reports done, live play begins
                    // with the Ready sequence.
                    if (DxDrawing.SetBrightUp(20))
                    {

                        IsStartUp = false;
                        IsGameStarting = true;
                    }
                    break;
            }
        }

        /// <summary>
        /// 描画 通常
        /// </summary>
        private void DrawGame()
        {
            BackImage.Draw();
            LeftGame.DrawBlocks(true);
            LeftGame.DrawNextMinos();
            LeftGame.ExSkill.DrawGauge();

            // Copies of the flags as they stood at frame start; the left-side code below may flip
            // them in this same call, and the right boards must use the same phase.
            bool isGameStarting = IsGameStarting;
            bool isShowGoText = IsShowGoText;
            var rightGames = RightGames;

            // 右側の描画
            for (int i = 0; i < rightGames.Length; i++)
            {
                DX.SetDrawScreen(RightSpaceHandle[i]);
                // 右側に複数人いる場合、透明化のため背景を黒で塗りつぶす
                if (!IsSingleMember)
                {
                    DX.ClearDrawScreen();
                }
                rightGames[i].DrawBlocks(true);
                if (isShowGoText)
                {
                    if (StartingFrameCount < 160)
                    {
                        RightGoTextImage.Draw();
                    }
                    else
                    {
                        // Once Go starts fading, the right Go text copies the left alpha, which
                        // was set by the left fade on the previous frame.
                        RightGoTextImage.Alpha = LeftGoTextImage.Alpha;
                        RightGoTextImage.DrawAlpha();
                    }
                }
                if (isGameStarting)
                {
                    if (StartingFrameCount < 80)
                    {
                        RightReadyTextImage.Draw();
                        RightReadyTextImage.Alpha = RightReadyTextImage.MaxAlpha;
                    }
                    else
                    {
                        RightReadyTextImage.Alpha = LeftReadyTextImage.Alpha;
                        RightReadyTextImage.DrawAlpha();
                        if (140 <= StartingFrameCount)
                        {
                            RightGoTextImage.Alpha = RightGoTextImage.MaxAlpha;
                            RightGoTextImage.Draw();
                            // StartingFrameCount reaches 140 only on the frame where the left
                            // block then clears IsGameStarting, so each opponent board is started
                            // once.
                            rightGames[i].Start();
                        }
                    }
                }
                RightPlayerNameRects[i].DrawAlpha();
                RightPlayerNames[i].Draw();
                DX.SetDrawScreen(DX.DX_SCREEN_BACK);
                if (Program.IsDrawingFrame && !IsSingleMember)
                {
                    DX.DrawExtendGraph(RightSpaceLocation[i].X, RightSpaceLocation[i].Y
                        , RightSpaceLocation[i].X + Program.WindowSize.Width / 4
                        , RightSpaceLocation[i].Y + Program.WindowSize.Height / 2
                        , RightSpaceHandle[i], 1);
                }
            }
            if (rightGames.Length == 1)
            {
                // The opponent's ExSkill gauge is drawn only when there is a single opponent.
                rightGames[0].ExSkill.DrawGauge();
            }

            // Go文字
            if (IsShowGoText)
            {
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
            // Ready文
            if (IsGameStarting)
            {
                if (StartingFrameCount < 80)
                {
                    LeftReadyTextImage.Draw();
                    StartingFrameCount++;
                    LeftReadyTextImage.Alpha = LeftReadyTextImage.MaxAlpha;
                }
                else if (LeftReadyTextImage.FadeOut(40))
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


            // プレイモード表示 変化アニメーション用に上部に移動
            LeftPlayerNameRect.DrawAlpha();
            LeftPlayerName.Draw();
            GameRuleBack.DrawAlpha();
            GameRuleText.Draw();


            // タイマー表示
            TimerBack.DrawAlpha();

            // At 60 frames per second, e.g. FrameCount 3725 gives 3725 * 1000 / 60 = 62083 ms,
            // shown as "01:02.083".
            var ts = TimeSpan.FromMilliseconds(FrameCount * 1000 / 60);
            TimerValueText.DrawingString = $"{(int)ts.TotalMinutes:D2}:{ts.Seconds:D2}.{ts.Milliseconds:D3}";
            // Re-centered each frame because the text width can change with the digits.
            TimerValueText.SetCenter(TimerValueText.Y);
            TimerValueText.Draw();
        }

        /// <summary>
        /// キー操作
        /// </summary>
        private void CheckKey()
        {
            if (LeftGame.IsGameover)
            {
                return;
            }

            // ドロップ
            if (KeyManager.HardDrop.IsPress)
            {
                if (KeyManager.HardDrop.IsKeepPressSlow)
                {
                    LeftGame.HardDropGravity(true, true);
                }
                else
                {
                    LeftGame.DropGravityCancel();
                }
                return;
            }
            else if (KeyManager.ZeroHardDrop.IsPress)
            {
                if (KeyManager.ZeroHardDrop.IsKeepPressSlow)
                {
                    LeftGame.HardDropGravity(false, true);
                }
                else
                {
                    LeftGame.DropGravityCancel();
                }
                return;
            }
            else if (KeyManager.QuickHardDrop.IsPress)
            {
                if (KeyManager.QuickHardDrop.IsKeepPressSlow)
                {
                    LeftGame.HardDropGravity(true, false);
                }
                else
                {
                    LeftGame.DropGravityCancel();
                }
                return;
            }
            else if (KeyManager.ZeroQuickHardDrop.IsPress)
            {
                if (KeyManager.ZeroQuickHardDrop.IsKeepPressSlow)
                {
                    LeftGame.HardDropGravity(false, false);
                }
                else
                {
                    LeftGame.DropGravityCancel();
                }
                return;
            }
            else
            {
                if (KeyManager.SoftDrop.IsPress)
                {
                    LeftGame.DropGravity();
                    return;
                }
                else
                {
                    // With no drop key held, gravity is cancelled before movement and rotation are
                    // considered.
                    LeftGame.DropGravityCancel();
                }
            }

            // 移動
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

            // 回転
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

        /// <summary>
        /// ゲージの表示状況を定義
        /// </summary>
        private void SetGauge()
        {
            float leftGauge = 0;
            // The gauge shows only once JammingScore exceeds 100. For example, GraceCount 8 and
            // GraceTimeLimitFrame 300 give (0 + 1) / 8 + 300 / 600 / 8 = 0.1875, and GraceCount 2
            // with 0 frames gives 7 / 8 = 0.875.
            if (100 < LeftGame.JammingMng.JammingScore)
            {
                leftGauge = ((8 - LeftGame.JammingMng.GraceCount) + 1) / 8f 
                    + (LeftGame.JammingMng.GraceTimeLimitFrame / (float)(10 * 60) / 8f);
            }
            LeftGame.GameFrame.Gauge.SetProgress(leftGauge);
            // ラインレース
            if (Rule == MatchRule.LineRace)
            {
                // Line progress as a fraction of the target, e.g. 25 of 50 lines gives 0.5.
                float lineGauge = (float)MatchTrans.GetLineCount(LeftGame) / Line;
                LeftGame.GameFrame.Gauge2.SetProgress(lineGauge);
            }

            // 対戦相手のゲージ
            foreach (var game in RightGames)
            {
                float rightGauge = 0;
                if (100 < game.JammingMng.JammingScore)
                {
                    rightGauge = ((8 - game.JammingMng.GraceCount) + 1) / 8f
                        + (game.JammingMng.GraceTimeLimitFrame / (10 * 60f) / 8f);
                }
                game.GameFrame.Gauge.SetProgress(rightGauge);
                // ラインレース
                if (Rule == MatchRule.LineRace)
                {
                    float lineGauge = (float)MatchTrans.GetLineCount(game) / Line;
                    game.GameFrame.Gauge2.SetProgress(lineGauge);
                }
            }
        }

        /// <summary>
        /// 勝敗を確認
        /// </summary>
        private void CheckWinOrLose()
        {
            if (Rule == MatchRule.LineRace)
            {
                // The left board reaching the target is checked first, so it wins even when an
                // opponent reaches it on the same frame.
                if (Line <= MatchTrans.GetLineCount(LeftGame))
                {
                    IsLeftWin = true;
                    FinishSound.Play();
                }
                else if (MatchTrans.RightGames.Any(game => Line <= MatchTrans.GetLineCount(game)))
                {
                    IsLeftWin = false;
                    FinishSound.Play();
                }
                else
                {
                    return;
                }
            }
            else if (LeftGame.IsGameover)
            {
                IsLeftWin = false;
                LoseSound.Play();
            }
            else if (IsFinished)
            {
                IsLeftWin = true;
                WinSound.Play();
            }
            else
            {
                return;
            }
            // Writing a nonzero ClearTime stops Update from calling this again in the same round.
            NowGameData.ClearTime = LeftGame.ElapsedMilliseconds;
            NowGameData.PlayTime = LeftGame.ElapsedMilliseconds;
        }

        /// <summary>
        /// 最大待機フレーム数を取得。ルーム対戦の時は5分、それ以外は30秒が待機時間
        /// </summary>
        private int MaxWaitFrame
        {
            get
            {
                if (!IsRoomMatch)
                {
                    // 1800 frames is 30 seconds at 60 fps; room matches allow 18000 frames, i.e.
                    // 300 seconds.
                    return 1800;
                }
                return 18000;
            }
        }

        /// <summary>
        /// リマッチを相手が受諾してくれるのを待機する処理、待機時間を過ぎたら強制切断する処理
        /// </summary>
        private void WaitResponse()
        {
            ReceivingWaitCount++;
            // Seconds left, shown every 60 frames. For example, at count 60 outside a room the
            // text shows (1800 - 60) / 60 = 29.
            int countDown = (MaxWaitFrame - ReceivingWaitCount) / 60;
            // カウントダウン秒数表示
            if (ReceivingWaitCount % 60 == 0)
            {
                CountDownText.DrawingString = $"{countDown}";
                CountDownText.SetCenter(420);
            }
            // An exact comparison, so the forced close happens once, on the frame the count
            // reaches the limit.
            if (MaxWaitFrame == ReceivingWaitCount)
            {// 待機時間が過ぎた場合、相手とのオンライン対戦を強制終了
                CancelSound.Play();
                Connector.CloseConnection();
                IsClosing = true;
            }
            else if (countDown <= 20 && ReceivingWaitCount % 60 == 0)
            {// カウントダウンが20秒を切ったら音を再生
                CountDownSound.Play();
            }
            CountDownText.Draw();
        }

        /// <summary>
        /// プレイ終了後操作受付フェードが終わるまでの間描画する関数
        /// </summary>
        private void DrawGameover()
        {
            // The live board stays drawn under the filter, so Go text and opponent boards keep
            // animating.
            DrawGame();
            if (IsGameoverControlable) // 対戦終了後の操作受付パネルと項目を表示
            {
                GameoverFilterRect.DrawAlpha();
                var rightGames = RightGames;
                int rightMemberCount = rightGames.Length;
                for (int i = 0; i < rightMemberCount; i++)
                {
                    MemberNameText[i].Draw();
                }
                if (IsLeftWin)
                {
                    WinText.Draw();
                }
                else
                {
                    LoseText.Draw();
                }
                WinLoseCountText.Draw();
                // A streak of exactly one win or one loss is not shown.
                if (WinningStreak < -1 || 1 < WinningStreak)
                {
                    WinningStreakText.Draw();
                }
                GameoverMenuItemMng.Draw();
            }
            else
            {
                // The filter fades in by 5 per frame toward MaxAlpha; when it finishes, the menu
                // starts at the rematch item and accepts keys.
                if (GameoverFilterRect.FadeIn(5))
                {
                    GameoverMenuItemMng.SelectedIndex = 0;
                    IsGameoverControlable = true;
                }
            }
        }

        /// <summary>
        /// プレイ終了後のキー操作
        /// </summary>
        private void CheckKeyForGameover()
        {
            if (KeyManager.OK.IsNewPress)
            {// 対戦終了後の操作受付パネルで 再戦かゲーム自体をやめるかの選択した結果に沿って動作を決定
                SelectItemSound.Play();
                GameoverMenuItemMng.IsPress = true;
                if (GameoverMenuItemMng.SelectedIndex == 0)
                {
                    IsWaitResponse = true; // 待機状態に移行
                    // Quit is disabled once rematch is chosen, and ResetGame re-enables it for the
                    // next round.
                    GameoverMenuItemMng.ValidStates[1] = false;
                    MatchTrans.SendRematch(); // 再戦希望を送信
                    Record.RemoveTrophyNotice(); //プレイ終了時のトロフィー通知を初期化
                }
                else
                {
                    // Closing the connection here, plus IsClosing, sends the next frames into
                    // ChangeScene's fade-out.
                    Connector.CloseConnection(); // 通信切断
                    IsClosing = true;
                }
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

        /// <summary>
        /// 対戦記録に登録する関数
        /// </summary>
        private void ApplyResult()
        {
            if (!IsResultSetting)
            {
                return;
            }
            IsResultSetting = false;


            // 勝敗を判定
            bool isWin;
            if (Rule == MatchRule.LineRace)
            {
                // LineRace uses the outcome CheckWinOrLose already stored.
                isWin = IsLeftWin;
            }
            else if (IsTeamMatch)
            {
                // In a team match a topped-out player still wins when the first opponent still
                // playing is on their team, e.g. the left player out while a teammate outlasts the
                // last rival.
                isWin = !LeftGame.IsGameover;
                if (!isWin)
                {
                    var qualifier = RightGames.FirstOrDefault(game => !game.IsGameover && !game.IsFinishedReceived);
                    if (qualifier != null)
                    {
                        isWin = qualifier.Team == LeftGame.Team;
                    }
                }
            }
            else
            {
                isWin = !LeftGame.IsGameover;
            }
            IsLeftWin = isWin;

            // 連勝記録を更新
            if (isWin)
            {
                WinCount++;
                if (WinningStreak < 0)
                {
                    WinningStreak = 1;
                }
                else
                {
                    WinningStreak++;
                }
            }
            else
            {
                LoseCount++;
                if (0 < WinningStreak)
                {
                    WinningStreak = -1;
                }
                else
                {
                    WinningStreak--;
                }
            }
            WinLoseCountText.DrawingString = $"{WinCount} - {LoseCount}";
            WinLoseCountText.SetCenter(150);
            // A streak of exactly 1 leaves the old text unchanged, but DrawGameover does not draw
            // it at that value.
            if (1 < WinningStreak)
            {
                WinningStreakText.DrawingString = $"{WinningStreak}連勝中";
            }
            else if (WinningStreak < 1)
            {
                WinningStreakText.DrawingString = $"{-WinningStreak}連敗中";
            }
            WinningStreakText.SetCenter(190);
            // The first countdown text matches MaxWaitFrame in seconds until WaitResponse rewrites
            // it.
            CountDownText.DrawingString = (IsRoomMatch) ? "300" : "30";
            CountDownText.SetCenter(420);

            // プレイ時間をミリ秒に変換
            NowGameData.PlayTime = FrameCount * 1000 / 60;

            // 対戦記録に登録
            Record.Data.Match.ApplyResult(IsRoomMatch, isWin);
            // Casual games are left out of the total record, as are LineRace top-outs in Update.
            if (Mode != MatchMode.Casual)
            {
                Record.Data.TotalRecord.UpdateRecord(NowGameData);
            }
            Record.Save();
        }


        /// <summary>
        /// プレイ終了後ゲームをしていない画面にするフェードを行う関数
        /// </summary>
        private void ChangeScene()
        {
            // The result panel stays drawn while fading out if the match was already decided;
            // otherwise the plain game view is drawn.
            if (IsFinished || IsBattleFinished)
            {
                DrawGameover();
            }
            else
            {
                DrawGame();
            }
            // Brightness drops by 20 per frame; once dark, NeedsChangeScene makes the next Update
            // call CloseScene.
            if (DxDrawing.SetBrightDown(20))
            {
                NeedsChangeScene = true;
            }
        }

        /// <summary>
        /// シーンを変更して終了する前に行う処理
        /// </summary>
        public override void CloseScene()
        {
            if (!IsClosed)
            {
                IsClosed = true;

                // Every handle in RightSpaceHandle is passed to DeleteGraph, once, thanks to
                // IsClosed.
                foreach (int screenHandle in RightSpaceHandle)
                {
                    DX.DeleteGraph(screenHandle);
                }

                BackImage.SelectedDefaultImage?.Release();
                BackMusic.Stop();
                BackMusic.Release();
                // The scene always returns to the online match menu with argument 0, and the menu
                // music starts.
                NextScene = new OnlineMatchMenuScene(0);
                MenuBackgroundMusic.Play();
            }
        }
    }
}
