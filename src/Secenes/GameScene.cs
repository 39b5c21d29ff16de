/*
 * Runs one falling-block play session as a scene. The constructor reads the mode-specific option,
 * lays out the side panels, the high-score panels and both menus, and ResetGame clears per-game
 * state so the same object can be retried. Each frame, Update takes exactly one path in priority
 * order: brightening start-up, scene hand-off, dimming fade-out, result screen, pause menu, or
 * live play with input, game update, finish checks and drawing. CheckFinished turns each mode's
 * rules into IsFinished and gauge progress, and ApplyResult stores records once per game. Leaving
 * dims the screen, then CloseScene picks the menu scene to return to.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Kowaris_ex.DxUtility;
using Kowaris_ex.Game;
using Kowaris_ex.KeyInput;
using Kowaris_ex.Secenes.MenuScenes;
using Kowaris_ex.Secenes.MenuScenes.Game;
using Kowaris_ex.PlayData;
using Kowaris_ex.PlayData.Missions;
using Kowaris_ex.PlayData.Ranking;
using Kowaris_ex.PlayData.ReplayData;
using Kowaris_ex.Properties;

namespace Kowaris_ex.Secenes
{
    /// <summary>ゲームプレイ画面を捌くシーン</summary>
    internal class GameScene : BaseScene
    {
        #region フィールドおよびプロパティ

        #region ゲーム設定のフィールド

        /// <summary>ゲームの種類</summary>
        private readonly GameMode Mode;

        /// <summary>ゲームの種類ごとのオプション</summary>
        private readonly object Option;

        /// <summary>スコアアタックの制限時間[m]</summary>
        private readonly int TimeLimit;

        /// <summary>スコアアタック・エンドレスモード(スコアアタック)の制限時間</summary>
        private TimeSpan TimeLimitSpan;

        /// <summary>エンドレスモード(スコアアタック)において、加算する時間</summary>
        private double EndlessTimeLimit;

        /// <summary>エンドレスモード(ラインマラソン)において、最後に確認したライン数</summary>
        private long EndlessLineCount;

        /// <summary>エンドレスモード(ラインマラソン)において、最後に確認したブロック数</summary>
        private long EndlessMinoCount;

        /// <summary>エンドレスモード(ラインマラソン)において、残り上限ブロック数</summary>
        private long EndlessMinoLimit;

        /// <summary>エンドレスモード(ラインマラソン)において、デフォルトで持っているブロック数</summary>
        private const int DefaultEndlessMinoLimit = 3;

        /// <summary>ラインマラソンのライン数</summary>
        private readonly int LineLimit;

        /// <summary>エンドレスモードの種類</summary>
        private readonly GameMode SubMode;

        /// <summary>トレーニングモードの設定</summary>
        private readonly TrainingSettings Training;

        /// <summary>画面に表示しているスコアの値</summary>
        private long ViewScoreValue;

        /// <summary>リザルトの設定が必要かどうか</summary>
        private bool IsResultSetting;

        /// <summary>画面遷移番号</summary>
        private int SceneNum;

        /// <summary>フレームカウント</summary>
        private int StartingFrameCount;

        /// <summary>Go!の文字を表示しているかどうかのフラグ</summary>
        private bool IsShowGoText;

        /// <summary>ゲーム開始フラグ</summary>
        private bool IsGameStarting;

        /// <summary>ポーズ画面トグルフラグ</summary>
        private bool IsPausing;

        /// <summary>終了フラグ</summary>
        private bool IsFinished;

        /// <summary>ゲーム終了画面操作フラグ(アニメーションが終わったかどうか)</summary>
        private bool IsGameoverControlable;

        /// <summary>新記録達成フラグ</summary>
        private bool IsNewRecord;

        /// <summary>シーン閉鎖フラグ</summary>
        private bool IsClosing;

        /// <summary>現在のゲームプレイ記録へのアクセサ</summary>
        private GameData NowGameData => Game.NowGameData;
        /// <summary>
        /// Turns the replay-save entry on or off. In the non-mission result menu it is index 1
        /// ("リプレイ保存"). ApplyResult enables it after each normal or training game, and SaveReplay
        /// disables it after a successful save, so it cannot be chosen again until the next result.
        /// </summary>
        private void SetEnableReplaySave(bool enabled)
        {
            // ValidStates is indexed by menu position. In mission mode the result menu has only
            // three items, but this method is not reached there, because ApplyResult returns for
            // missions before calling it.
            GameoverMenuItemMng.ValidStates[1] = enabled;
        }

        /// <summary>ポーズ時のキー表示</summary>
        private readonly KeyInfoMessagePanel KeyInfoPanel = new KeyInfoMessagePanel($"{KeyManager.MenuUp}{KeyManager.MenuDown} カーソル移動  {KeyManager.OK} 決定\n" +
                                                                                    $"{KeyManager.Pause} 続ける");

        /// <summary>ゲームオーバー/クリア時のキー表示</summary>
        private readonly KeyInfoMessagePanel GameoverKeyInfoPanel
            = new KeyInfoMessagePanel($"{KeyManager.MenuUp}{KeyManager.MenuDown} カーソル移動  {KeyManager.OK} 決定");

        /// <summary>Pause文字のRectangle</summary>
        private readonly DxRectangle PauseKeyInfoBack = new DxRectangle();

        /// <summary>Pause文字</summary>
        private readonly DxString PauseKeyInfoText
            = new DxString($"Pause {KeyManager.Pause}", DxStringSize.VerySmall);

        /// <summary>Pause文字の点滅フラグ</summary>
        private bool IsPauseFadeIn = true;

        /// <summary>背景画像の管理</summary>
        private readonly BackgroundImage BackImage = BackgroundImage.BackImage;

        /// <summary>バックグラウンドミュージックの再生管理</summary>
        private readonly BackgroundMusic BackMusic = BackgroundMusic.BackMusic;

        /// <summary>Ready?の文字画像</summary>
        private readonly DxImage ReadyTextImage = DxResources.ReadyTextImage.Clone();

        /// <summary>Go!の文字画像</summary>
        private readonly DxImage GoTextImage = DxResources.GoTextImage.Clone();

        /// <summary>ゲームスタートの合図SE</summary>
        private readonly DxSound GameStartSound = DxResources.GameStartSound.Clone();

        /// <summary>ポーズ時の半透明Rect</summary>
        private readonly DxRectangle PausingRect = new DxRectangle();

        /// <summary>ハイスコアを表示しているかどうか</summary>
        private readonly bool IsHighScoreVisible;

        /// <summary>ハイスコアの表示パネル画像</summary>
        private readonly DxImage HighScorePanelImage = DxResources.WhiteMenuItem.Clone();

        /// <summary>ハイスコアの表示パネル-文字</summary>
        private readonly DxString HighScoreTextImage = new DxString("ハイスコア", DxStringSize.Default);

        /// <summary>ハイスコアの表示パネル-値</summary>
        private readonly DxString HighScoreValueTextImage = new DxString(DxStringSize.Default);

        /// <summary>ハイスコアの表示パネル-新ハイスコア用画像</summary>
        private readonly DxImage NewHighScorePanelImage = DxResources.LongYellowMenuImage.Clone();

        /// <summary>ハイスコアの表示パネル-新ハイスコア用-文字</summary>
        private readonly DxString NewHighScoreTextImage = new DxString("ハイスコア更新", DxStringSize.Default);

        /// <summary>ハイスコアの表示パネル-新ハイスコア用-値</summary>
        private readonly DxString NewHighScoreValueTextImage = new DxString(DxStringSize.Default);

        /// <summary>ポーズ画面の各メニュー項目名を取得/設定が可能なプロパティ</summary>
        private string[] PausingMenuItemTexts { get; set; }
            = { "続ける", "リトライ", "プレイデータ詳細表示", "操作表示", "ゲームをやめる" };

        /// <summary>ポーズ時のメニュー項目のマネージャー</summary>
        private readonly MenuItemManager PausingMenuItemMng = new MenuItemManager();

        /// <summary>ポーズ時の音</summary>
        private readonly DxSound PauseSound = DxResources.PauseSound.Clone();

        /// <summary>カーソル移動時の音</summary>
        private readonly DxSound CursorMoveSound = DxResources.CursorMoveSound.Clone();

        /// <summary>決定時の音</summary>
        private readonly DxSound SelectItemSound = DxResources.SelectItemSound.Clone();

        /// <summary>お知らせSE</summary>
        private readonly DxSound NoticeSound = DxResources.SingleLineSound.Clone();

        /// <summary>移動時の音</summary>
        private readonly DxSound SubSelectSound = DxResources.SubSelectSound.Clone();

        /// <summary>プレイデータの詳細表示</summary>
        private readonly ScoreDetailsView PlayScoreDetails = new ScoreDetailsView();

        /// <summary>ポーズメニュー画面において、プレイデータの詳細表示を行っているかどうか</summary>
        private bool PlayScoreVisible;

        /// <summary>操作表示を行っているかどうか</summary>
        private bool ControlViewVisible;

        /// <summary>操作表示</summary>
        private readonly GameKeyInfoView GameKey = new GameKeyInfoView();

        #endregion ゲーム設定のフィールド

        /// <summary>ゲームを管理するクラス</summary>
        private readonly GameManager Game = new GameManager(BlockPoolOrigin);

        /// <summary>左下のモード表示パネルの背景Rect</summary>
        private readonly DxRectangle GameModePanel = new DxRectangle();

        /// <summary>左下のモード表示パネルの文字</summary>
        private readonly DxString GameModeText = new DxString(DxStringSize.VerySmall);

        /// <summary>ライン数の文字</summary>
        private readonly DxString LineScoreText = new DxString("Lines", DxStringSize.Small);

        /// <summary>ライン数の値</summary>
        private readonly DxString LineScoreValueText = new DxString("0", DxStringSize.Small);

        /// <summary>スコアの文字</summary>
        private readonly DxString ScoreText = new DxString("Score", DxStringSize.Small);

        /// <summary>スコアの値</summary>
        private readonly DxString ScoreValueText = new DxString("0", DxStringSize.Small);

        /// <summary>タイマーの文字</summary>
        private readonly DxString TimerText = new DxString("Timer", DxStringSize.Small);

        /// <summary>タイマーの値</summary>
        private readonly DxString TimerValueText = new DxString("00:00.000", DxStringSize.Small);

        /// <summary>ブロック表示エリアの左上座標</summary>
        private static readonly Point BlockPoolOrigin = new Point(220, 70);

        #endregion フィールドおよびプロパティ

        /// <summary>画面をスタートするまでのエフェクトフラグ</summary>
        private bool IsStartUp = true;

        #region ゲームオーバー・ゲームクリア設定のフィールド・プロパティ

        /// <summary>終了時(フィニッシュ)のSE</summary>
        private readonly DxSound FinishSound = DxResources.FinishSound.Clone();

        /// <summary>ゲームオーバー時のSE</summary>
        private readonly DxSound GameoverSound = DxResources.GameoverSound.Clone();

        /// <summary>ゲームクリア時のSE</summary>
        private readonly DxSound ClearSound = DxResources.ReplayFinishSound.Clone();

        /// <summary>新記録達成時のSE</summary>
        private readonly DxSound NewRecordSound = DxResources.NewRecordSound.Clone();

        /// <summary>ゲームオーバー/クリア時の半透明Rect</summary>
        private readonly DxRectangle GameoverFilterRect = new DxRectangle();

        /// <summary>ゲームオーバー文字</summary>
        private readonly DxString GameoverText = new DxString("GAME OVER", DxStringSize.VeryLarge);

        /// <summary>ゲームクリア時のスコア等の文字</summary>
        private readonly DxString ClearScoreText = new DxString(DxStringSize.Large);

        /// <summary>新記録達成時の表示</summary>
        private readonly DxString NewRecordText = new DxString("New Record", DxStringSize.Default);

        /// <summary>ゲームオーバー/クリア時のメニュー項目名を取得/設定が可能なプロパティ</summary>
        private string[] GameoverMenuItemTexts { get; set; }
            = { "リトライ", "リプレイ保存", "プレイデータ詳細表示", "ゲームをやめる" };

        /// <summary>ゲームオーバー/クリア時のメニュー項目名をミッションモードで取得/設定が可能なプロパティ</summary>
        private string[] MissionGameoverMenuItemTexts { get; set; }
            = { "リトライ", "プレイデータ詳細表示", "ゲームをやめる" };

        /// <summary>ゲームオーバー/クリア時のメニュー項目のマネージャー</summary>
        private readonly MenuItemManager GameoverMenuItemMng = new MenuItemManager();

        #endregion ゲームオーバー・ゲームクリア設定のフィールド・プロパティ

        #region インスタンスメンバ

        /// <summary>ゲームプレイ画面を捌くシーン</summary>
        /// <param name="mode">ゲームの種類</param>
        /// <param name="option">ゲームの種類ごとのオプション</param>
        public GameScene(GameMode mode, object option)
        {
            // Mode and Option are kept so that ResetGame can write them onto each fresh GameData
            // and SaveReplay can store them in the replay.
            Mode = mode;
            Option = option;

            /*画像描画設定*/

            // Pauseの設定
            PauseKeyInfoText.X = Program.WindowSize.Width - PauseKeyInfoText.Width;
            PauseKeyInfoText.StringColor = DxColor.Yellow;
            // The Pause label is right-aligned (X = window width minus text width), and its
            // backing rectangle takes the same position and size in half-transparent black (alpha
            // 127 of 255).
            PauseKeyInfoBack.X = PauseKeyInfoText.X;
            PauseKeyInfoBack.Size = new Size(PauseKeyInfoText.Width, PauseKeyInfoText.Height);
            PauseKeyInfoBack.RectangleColor = DxColor.Black;
            PauseKeyInfoBack.Alpha = 127;

            // 背景画像
            var settings = Settings.Default;
            // A null or empty setting leaves BackImage's current default image as it is;
            // SwitchingSeconds is copied either way.
            if (!string.IsNullOrEmpty(settings.DefaultBackgroundImage))
                BackImage.SetDefaultImage(settings.DefaultBackgroundImage);
            BackImage.SwitchingSeconds = settings.SwitchingBackgroundImage;

            BackMusic.SetBgmSetting();

            // 画像描画位置決定のため、文字画像の外枠サイズ決定
            var imageBoundSize = new Size(GameManager.BlockPoolSize.Width, GameManager.BlockPoolSize.Height / 2);
            // The Ready?/Go! area covers the full width and the upper half of the block field,
            // starting at BlockPoolOrigin (220,70); SetMiddleCenter then centres each image inside
            // it.
            var textImageRect = new Rectangle(BlockPoolOrigin, imageBoundSize);

            ReadyTextImage.DrawingArea = textImageRect;
            ReadyTextImage.SetMiddleCenter();

            GoTextImage.DrawingArea = textImageRect;
            GoTextImage.SetMiddleCenter();

            // The board's left frame rectangle anchors the mode panel and the Lines, Score and
            // Timer rows below, so resizing that frame moves all of them together.
            var gameFramePanelRect = Game.GameFrame.LeftFrameRect;

            // 左下のモード表示
            GameModePanel.Location = gameFramePanelRect.Location;
            GameModePanel.Size = gameFramePanelRect.Size;
            // An alpha of 153 of 255 makes the mode panel about 60% opaque.
            GameModePanel.Alpha = 153;
            GameModeText.Location = new Point(gameFramePanelRect.X + 5, gameFramePanelRect.Y + 5);

            // プレイデータのハイスコア
            string highScoreString = null;

            // 各ゲームタイプでの追加処理と各ゲームタイプの設定
            switch (Mode)
            {
                // The runtime type of option depends on the mode: an int of minutes here, an int
                // line count for LineMarathon, an int combo threshold for ComboSurvival, a
                // GameMode for Endless, MissionDetails for Mission and TrainingSettings for
                // Training. A mismatched type throws InvalidCastException at the cast.
                case GameMode.ScoreAttack:
                    TimeLimit = (int)option;
                    // A TimeLimit of 3 gives 3 × TicksPerMinute, which is 180,000 ms. That value
                    // is the divisor of the gauge in CheckFinished.
                    TimeLimitSpan = new TimeSpan(TimeLimit * TimeSpan.TicksPerMinute);
                    GameModePanel.RectangleColor = DxColor.DefaultGreenBlock;
                    // Only a limit of exactly 1 drops the plural: 1 shows "1 minute" and 3 shows
                    // "3 minutes".
                    GameModeText.DrawingString =
                        $"Score\nAttack\n{TimeLimit} minute"
                      + (TimeLimit == 1 ? "" : "s");

                    // The high score is looked up per time limit. A non-null string later turns on
                    // both high-score panels.
                    highScoreString = Record.Data.ScoreAttack.GetHighScoreString(TimeLimit);

                    break;
                case GameMode.LineMarathon:
                    LineLimit = (int)option;
                    GameModeText.DrawingString =
                        $"Line\nMarathon\n{LineLimit} Lines";
                    GameModePanel.RectangleColor = DxColor.DefaultBlueBlock;

                    highScoreString = Record.Data.LineMarathon.GetHighScoreString(LineLimit);

                    Game.GameFrame.Gauge.SetGaugeType(false, false, 0);
                    break;
                case GameMode.Endless:
                    // Endless stores the sub-mode instead of a limit. Every endless game starts
                    // with a one-minute time budget (60,000 ms) and three spare blocks; ResetGame
                    // restores both values on retry.
                    SubMode = (GameMode)option;
                    TimeLimitSpan = new TimeSpan(TimeSpan.TicksPerMinute);
                    EndlessTimeLimit = TimeLimitSpan.TotalMilliseconds;
                    EndlessMinoLimit = DefaultEndlessMinoLimit;
                    GameModeText.DrawingString = "Endless\n"
                                               + (SubMode == GameMode.ScoreAttack
                                                      ? "Score\nAttack"
                                                      : "Line\nMarathon");
                    GameModePanel.RectangleColor = DxColor.DefaultPurpleBlock;

                    // Only the ScoreAttack and LineMarathon sub-modes give a high score. Any other
                    // sub-mode leaves highScoreString null, which hides the high-score panels.
                    if (SubMode == GameMode.ScoreAttack)
                        highScoreString = Record.Data.Endless.HighScoreScoreAttackString;
                    else if (SubMode == GameMode.LineMarathon)
                    {
                        highScoreString = Record.Data.Endless.HighScoreLineMarathonString;
                        // The line-marathon endless gauge is set up with the same three-block
                        // allowance that CheckFinished counts down.
                        Game.GameFrame.Gauge.SetGaugeType(true, false, DefaultEndlessMinoLimit);
                    }

                    break;
                // ComboSurvival reuses LineLimit to hold the combo threshold from option; for
                // example, 4 shows "4 Combos".
                case GameMode.ComboSurvival:
                    LineLimit = (int)option;
                    GameModeText.DrawingString =
                        $"Endless\n{LineLimit} Combos\nSurvival";
                    GameModePanel.RectangleColor = DxColor.DefaultPurpleBlock;

                    highScoreString = Record.Data.Endless.HighScoreComboSurvivalString;

                    break;
                case GameMode.Mission:
                    // A mission supplies its block sequence and optional training rules through
                    // MissionDetails. Any training rules are applied to the game before the block
                    // defaults below are decided.
                    Game.MissionData = (MissionDetails)option;

                    if (Game.MissionData.BaseData.Training != null)
                        Game.SetTrainingSetting(Game.MissionData.BaseData.Training);

                    // Index is zero-based, so the first mission shows "No. 1".
                    GameModeText.DrawingString =
                        $"Mission\nMode\nNo. {Game.MissionData.Index + 1}";
                    GameModePanel.RectangleColor = DxColor.DefaultYellowBlock;
                    // The mission gauge is sized by Minos.Length - 1, the same count that
                    // CheckFinished divides by.
                    Game.GameFrame.Gauge.SetGaugeType(true, false, Game.MissionData.Minos.Length - 1);

                    break;
                case GameMode.Training:
                    // The training settings are kept in Training, where CheckRecordable later
                    // decides whether results count toward the regular totals.
                    Training = (TrainingSettings)option;
                    Game.SetTrainingSetting(Training);
                    GameModeText.DrawingString =
                        "Training\nMode";
                    GameModePanel.RectangleColor = DxColor.DefaultRedBlock;
                    break;
            }

            // The BlockData settings are assigned through the type, so they outlive this scene.
            // Restoring the defaults here keeps values from an earlier training game, or a
            // training-based mission, out of normal play. Those two cases keep what
            // SetTrainingSetting assigned.
            if (!(Mode == GameMode.Training ||
                  Mode == GameMode.Mission && Game.MissionData.BaseData.Training != null))
            {
                BlockData.BlockMaxHP = BlockData.DefaultBlockMaxHP;
                BlockData.CanDecrease = true;
                BlockData.CrushEnabled = true;
            }

            // 左下のゲームプレイデータ
            LineScoreText.Location = new Point(gameFramePanelRect.X + 10, gameFramePanelRect.Y + 80);
            // X is 0 because each value string is centred horizontally inside DrawingArea by
            // SetCenter whenever it is drawn. Only Y is fixed, 30 px under its label.
            LineScoreValueText.Location = new Point(0, LineScoreText.Y + 30);
            LineScoreValueText.DrawingArea = gameFramePanelRect;

            ScoreText.Location = new Point(gameFramePanelRect.X + 10, gameFramePanelRect.Y + 170);
            ScoreValueText.Location = new Point(0, ScoreText.Y + 30);
            ScoreValueText.DrawingArea = gameFramePanelRect;

            // The three label rows sit 80, 170 and 320 px below the top of the left frame.
            TimerText.Location = new Point(gameFramePanelRect.X + 10, gameFramePanelRect.Y + 320);
            TimerValueText.Location = new Point(0, TimerText.Y + 30);
            TimerValueText.DrawingArea = gameFramePanelRect;

            // ポーズ関係の文字
            PausingRect.Location = default;
            // While paused, a half-transparent white layer covers the whole window over the game.
            PausingRect.Size = Program.WindowSize;
            PausingRect.RectangleColor = DxColor.White;
            PausingRect.Alpha = 127;

            // ResetGame runs here and again for every retry. It does not reset IsStartUp or
            // SceneNum, so only the first game gets the brightening start-up.
            ResetGame();

            PausingMenuItemMng.MenuItemTexts = PausingMenuItemTexts;

            int keyInfoPanelSize
                = KeyInfoMessagePanel.PanelSize.Height; // KeyInfoPanelが前面に表示されるので、ポーズ画面とゲームオーバー画面両方で影響あるMenuItemの描画範囲設定に使用する

            int menuItemHeight
                = Program.WindowSize.Height - keyInfoPanelSize;     // MenuItemの項目表示範囲の高さ

            // This stays 0 when there is no high score, so neither menu reserves space for the
            // bottom panel.
            int newHighScorePanelHeight = 0;

            // ハイスコア表示に関する初期化
            IsHighScoreVisible = highScoreString != null;
            // highScoreString stays null for Mission, Training and endless sub-modes without a
            // record, which hides both high-score panels for the whole scene.
            if (IsHighScoreVisible)
            {
                // 新ハイスコア用
                NewHighScorePanelImage.Location
                    = new Point(0, Program.WindowSize.Height - NewHighScorePanelImage.Height);
                // The new-high-score panel sits in the bottom-left corner of the window, with its
                // label 15 px from the left edge.
                NewHighScoreTextImage.DrawingArea
                    = new Rectangle(NewHighScorePanelImage.Location, NewHighScorePanelImage.Size);
                NewHighScoreTextImage.SetMiddle(15);

                // The value area starts right after the label's width and fills the rest of the
                // panel. ApplyResult later writes "old → new" into it and centres it.
                NewHighScoreValueTextImage.DrawingArea
                    = new Rectangle(NewHighScoreTextImage.Width,
                                    NewHighScorePanelImage.Y,
                                    NewHighScorePanelImage.Width - NewHighScoreTextImage.Width,
                                    NewHighScorePanelImage.Height);

                NewHighScoreTextImage.StringColor = DxColor.Black;
                NewHighScoreValueTextImage.StringColor = DxColor.Black;

                HighScoreValueTextImage.DrawingString = highScoreString;

                // ハイスコア表示用
                HighScorePanelImage.Location
                    = new Point(
                                Program.WindowSize.Width - HighScorePanelImage.Width,
                                Program.WindowSize.Height - HighScorePanelImage.Height);
                // The regular panel sits in the bottom-right corner. Its value is right-aligned so
                // that it ends 15 px from the window edge; ApplyResult repeats this calculation
                // when the text changes width.
                HighScoreTextImage.DrawingArea
                    = new Rectangle(HighScorePanelImage.Location, HighScorePanelImage.Size);
                HighScoreTextImage.SetMiddle(HighScorePanelImage.X + 15);
                HighScoreValueTextImage.Location
                    = new Point(Program.WindowSize.Width - HighScoreValueTextImage.Width - 15,
                                HighScoreTextImage.Y);
                HighScoreTextImage.StringColor = DxColor.Black;
                HighScoreValueTextImage.StringColor = DxColor.Black;

                newHighScorePanelHeight = HighScorePanelImage.Height;
                // For example, a 720 px window with a 40 px key-info panel and a 60 px high-score
                // panel leaves 720 - 40 - 60 = 620 px for the pause menu.
                menuItemHeight -= newHighScorePanelHeight;
            }

            // The pause menu starts below the key-info panel, which is drawn over the top of the
            // screen, and ends above the bottom high-score panel.
            PausingMenuItemMng.DrawingArea
                = new Rectangle(0, keyInfoPanelSize, Program.WindowSize.Width, menuItemHeight);
            PausingMenuItemMng.Init();

            //ゲームオーバー・ゲームクリア設定
            GameoverFilterRect.Size = Program.WindowSize;
            // The result filter fades from MinAlpha up to 153, so the finished board stays visible
            // under a dark layer.
            GameoverFilterRect.MaxAlpha = 153;
            GameoverFilterRect.RectangleColor = DxColor.Black;
            GameoverText.SetCenter(60);

            NewRecordText.StringColor = DxColor.Yellow;
            NewRecordText.SetCenter(105);

            ClearScoreText.Location = new Point(0, 130);

            // The result menu starts at y = 160, which is 30 px below the score line at 130. Its
            // height also leaves room for the bottom high-score panel.
            int menuMngY = ClearScoreText.Y + 30;

            GameoverMenuItemMng.DrawingArea
                = new Rectangle(
                                new Point(0, menuMngY),
                                new Size(Program.WindowSize.Width, Program.WindowSize.Height - menuMngY - newHighScorePanelHeight));

            // Missions use the three-item list without replay saving. CheckKeyForGameover shifts
            // the selected index so the same switch serves both lists.
            if (Mode != GameMode.Mission)
                GameoverMenuItemMng.MenuItemTexts = GameoverMenuItemTexts;
            else
                GameoverMenuItemMng.MenuItemTexts = MissionGameoverMenuItemTexts;

            GameoverMenuItemMng.Init();
        }

        #endregion インスタンスメンバ

        #region ゲーム作成メンバ

        /// <summary>ゲームの設定をリセットする</summary>
        public void ResetGame()
        {
            // Game.ResetData starts a new game record, so Mode and Option are written only after
            // it. NowGameData reads through Game every time, so it always points at the current
            // record.
            Game.ResetData();

            // ゲームの設定を変更する
            NowGameData.Mode = Mode;
            NowGameData.Option = Option;

            // Re-arms ApplyResult so that the results of this new game are stored exactly once.
            IsResultSetting = true;

            // シーン設定
            BackImage.Init();
            BackMusic.Init();
            // StartingFrameCount drives both the Ready? and Go! timing in DrawGame; setting it to
            // 0 restarts the countdown.
            StartingFrameCount = 0;
            IsShowGoText = false;
            // With IsGameStarting true and IsShowGoText false, DrawGame runs the Ready?/Go!
            // sequence again before it calls Game.Start.
            IsGameStarting = true;
            IsPausing = false;
            IsFinished = false;
            IsNewRecord = false;
            // The displayed score restarts at 0, and DrawGame then climbs toward the real score
            // from there.
            ViewScoreValue = 0L;
            ScoreValueText.DrawingString = ViewScoreValue.ToString();
            ScoreValueText.SetCenter(ScoreValueText.Y);
            // For endless this restores the 60,000 ms budget that CheckFinished extends and tests
            // against the elapsed time.
            EndlessTimeLimit = TimeLimitSpan.TotalMilliseconds;
            EndlessLineCount = 0L;
            EndlessMinoCount = 0L;
            // The endless line counters restart from zero, with the full allowance of three
            // blocks.
            EndlessMinoLimit = DefaultEndlessMinoLimit;
            // The filter returns to its minimum alpha and the result keys are locked, so the next
            // result screen fades in again before it accepts input.
            GameoverFilterRect.Alpha = GameoverFilterRect.MinAlpha;
            IsGameoverControlable = false;
        }

        #endregion ゲーム作成メンバ

        #region 線引きループ判定メンバ

        /// <summary>
        ///     シーンを更新する。第1フレームではスタートアップ(選択画面で画面を暗くしたあとにゲームシーンを戻し、ゲームシーンを少しずつ明るくしていく)、通常はその他の処理を実行
        /// </summary>
        public override void Update()
        {
            // Start-up takes over every frame until the screen reaches full brightness. No input
            // or game logic runs meanwhile.
            if (IsStartUp)
            {
                StartUp(); // メニュー画面で、画面を暗くしているので、ゲーム画面に戻って来たときにスタートアップを行う。
                return;
            }

            // ChangeScene sets NeedsChangeScene once dimming finishes, and CloseScene then chooses
            // the next scene.
            if (NeedsChangeScene)
            {
                CloseScene();
                return;
            }

            // IsClosing comes from the quit items of the pause and result menus. During the fade,
            // the game is only redrawn.
            if (IsClosing)
            {
                ChangeScene(); // ゲーム画面をメニュー画面に遷移させるときの、ChangeScene
                return;
            }

            // && binds before ||, so this reads "game over, or finished while the game is
            // controllable". A finished game that is not yet controllable keeps running the live
            // branch below until it becomes controllable.
            if (Game.IsGameover || IsFinished && Game.IsControlable)
            {
                BackMusic.Stop();
                // ApplyResult is called every frame on this path, but it acts only once per game,
                // guarded by IsResultSetting.
                ApplyResult();
                // Result keys are ignored until the dark filter has finished fading in.
                if (IsGameoverControlable)
                    CheckKeyForGameover();

                // Both result strings are rebuilt and recentred every frame from the current game
                // data.
                SetFinishText();

                DrawGameover();
                return;
            }

            if (IsPausing)
            {
                CheckKeyForPausing();
                DrawPausing();
                return;
            }

            // IsGameStarting is true for the whole Ready?/Go! countdown; DrawGame clears it on the
            // frame it calls Game.Start.
            if (!IsGameStarting) // ゲームの開始の文字表示が終わると、ゲームスタートのフラグがfalseになる。
            {
                BackMusic.Play(true);

                // Once finished, input is no longer read, while the game keeps updating until it
                // becomes controllable.
                if (!IsFinished)
                    CheckKey();

                // CheckKey may have just set IsPausing, so the game is not advanced on the frame
                // the pause key is pressed.
                if (!IsPausing)
                {
                    Game.UpdateData();

                    CheckFinished();

                    // ClearTime stays 0 until this block records an end, so the end is handled
                    // once. A finish sets ClearTime to the elapsed milliseconds. After a game
                    // over, the next frame takes the result branch above and never comes back
                    // here. Missions play the clear sound; other modes play the finish sound.
                    if (NowGameData.ClearTime == 0 && (IsFinished || Game.IsGameover))
                    {
                        if (IsFinished)
                        {
                            NowGameData.ClearTime = Game.ElapsedMilliseconds;

                            if (Mode == GameMode.Mission)
                                ClearSound.Play();
                            else
                                FinishSound.Play();
                        }
                        else
                        {
                            GameoverSound.Play();
                        }
                    }
                }
            }

            // Drawing comes last, so the frame shows this frame's update and input.
            DrawGame();
        }

        /// <summary>スタートアップ時のゲーム画面の明るさを戻す</summary>
        private void StartUp()
        {
            // Case 0 runs once: it sets the screen to minimum brightness and falls straight into
            // case 1 in the same frame, so no frame is shown at full brightness first.
            switch (SceneNum)
            {
                case 0:
                    DxDrawing.SetMinBright();
                    SceneNum++;
                    StartUp(); // 下の処理もすぐ行いたいから、ここで同じメソッドを呼ぶ
                    break;
                // Draws a still board with the Ready? image and the counters while SetBrightUp
                // raises the brightness by 20 per frame. Once SetBrightUp returns true, Update
                // switches to normal frames with IsGameStarting still true, so DrawGame's
                // countdown follows.
                case 1:
                    BackImage.Draw();
                    Game.DrawBlocks(true);
                    Game.DrawNextMinos();
                    ReadyTextImage.Draw();
                    GameModePanel.DrawAlpha();
                    GameModeText.Draw();
                    LineScoreText.Draw();
                    LineScoreValueText.SetCenter(LineScoreValueText.Y);
                    LineScoreValueText.Draw();
                    ScoreText.Draw();
                    ScoreValueText.SetCenter(ScoreValueText.Y);
                    ScoreValueText.Draw();
                    TimerText.Draw();
                    TimerValueText.SetCenter(TimerValueText.Y);
                    TimerValueText.Draw();
                    if (DxDrawing.SetBrightUp(20))
                    {
                        IsStartUp = false;
                        IsGameStarting = true;
                    }

                    // The blink step is +4 alpha while fading in and -4 while fading out. Each
                    // time Blink returns true the direction flips, which makes the Pause label
                    // pulse.
                    int blinkIntervalAlpha = IsPauseFadeIn ? 4 : -4;
                    PauseKeyInfoBack.DrawAlpha();
                    if (PauseKeyInfoText.Blink(blinkIntervalAlpha))
                        IsPauseFadeIn = !IsPauseFadeIn;

                    break;
            }
        }

        /// <summary>ゲームプレイ画面を描画する</summary>
        private void DrawGame()
        {
            BackImage.Draw();
            Game.DrawBlocks(!IsPausing);

            // After Go! appears, StartingFrameCount continues from 140. Frames 140–159 draw Go! at
            // full alpha, then FadeOut(5) runs each frame until it returns true and the image is
            // hidden.
            if (IsShowGoText)
            {
                if (StartingFrameCount < 160)
                {
                    StartingFrameCount++;
                    GoTextImage.Draw();
                }
                else
                {
                    if (GoTextImage.FadeOut(5))
                        IsShowGoText = false;
                }
            }

            // The upcoming blocks are hidden while the pause menu is open.
            if (!IsPausing)
                Game.DrawNextMinos();

            // The countdown goes like this: frames 0–79 draw Ready? at full alpha, then
            // FadeOut(40) runs until it returns true. After that the counter climbs to 140 with no
            // text shown. At 140, Go! appears, the game starts and the start sound plays.
            if (IsGameStarting)
            {
                if (StartingFrameCount < 80)
                {
                    ReadyTextImage.Draw();
                    StartingFrameCount++;
                    ReadyTextImage.Alpha = ReadyTextImage.MaxAlpha;
                }
                else if (ReadyTextImage.FadeOut(40))
                {
                    if (StartingFrameCount < 140)
                        StartingFrameCount++;
                    else
                    {
                        GoTextImage.Alpha = GoTextImage.MaxAlpha;
                        GoTextImage.Draw();
                        IsShowGoText = true;
                        IsGameStarting = false;
                        // Game.Start is called only here, so the game clock begins on the Go!
                        // frame. CheckKey runs from the next Update, because IsGameStarting is now
                        // false.
                        Game.Start();
                        GameStartSound.Play(); // ゲームスタートの音を鳴らす
                    }
                }
            }

            GameModePanel.DrawAlpha();
            GameModeText.Draw();
            LineScoreText.Draw();
            // The line count is read from the game data every frame and recentred, since its width
            // changes as digits are added.
            LineScoreValueText.DrawingString = NowGameData.Lines.ToString();
            LineScoreValueText.SetCenter(LineScoreValueText.Y);
            LineScoreValueText.Draw();
            ScoreText.Draw();

            // スコアの表示の描画
            if (ViewScoreValue < NowGameData.Score)
            {
                // The displayed score moves a tenth of the remaining gap per frame, at least 1.
                // From 0 toward 1000 it shows 100, 190, 271 and so on, and the last few points
                // arrive one per frame.
                long scoreIncrement = (NowGameData.Score - ViewScoreValue) / 10;
                if (scoreIncrement == 0)
                    scoreIncrement = 1;

                ViewScoreValue += scoreIncrement;
                ScoreValueText.DrawingString = ViewScoreValue.ToString();
                ScoreValueText.SetCenter(ScoreValueText.Y);
            }

            ScoreValueText.Draw();
            TimerText.Draw();

            // タイマーの表示の描画
            var ts = TimeSpan.FromMilliseconds(Game.ElapsedMilliseconds);
            // Minutes come from TotalMinutes, so play past an hour keeps counting up. For example,
            // 125,345 ms shows "02:05.345".
            TimerValueText.DrawingString = $"{(int)ts.TotalMinutes:D2}:{ts.Seconds:D2}.{ts.Milliseconds:D3}";
            TimerValueText.SetCenter(TimerValueText.Y);
            TimerValueText.Draw();

            // The pulsing Pause label is drawn only during live play, not while paused or after
            // the game ends.
            if (IsPausing || Game.IsGameover || IsFinished)
                return;

            int blinkIntervalAlpha = IsPauseFadeIn ? 4 : -4;
            PauseKeyInfoBack.DrawAlpha();
            if (PauseKeyInfoText.Blink(blinkIntervalAlpha))
                IsPauseFadeIn = !IsPauseFadeIn;
        }

        #endregion 線引きループ判定メンバ

        /// <summary>ゲームプレイ画面でのキー入力を確認する</summary>
        private void CheckKey()
        {
            if (KeyManager.Pause.IsNewPress ||
                !KeyManager.IsActive) // ActiveではないときはPauseする(Pauseは毎フレーム押されてないフラグが立つので、IsNewPressの連続入力の抑制は不要)
            {
                BackMusic.Stop();
                IsPausing = true;
                // The play time so far is stored so that Retry or Quit from the pause menu can add
                // it to the totals. The menu cursor always reopens on "続ける".
                NowGameData.PlayTime = Game.ElapsedMilliseconds;
                PausingMenuItemMng.SelectedIndex = 0;
                PauseSound.Play(); // ポーズの音

                return;
            }

            // Every drop key returns, so at most one acts per frame, in this order: HardDrop,
            // ZeroHardDrop, QuickHardDrop, ZeroQuickHardDrop, then SoftDrop. While a drop key is
            // pressed but IsKeepPressSlow is false, DropGravityCancel is called instead. The flag
            // pairs passed are (true,true), (false,true), (true,false) and (false,false)
            // respectively.
            if (KeyManager.HardDrop.IsPress)
            {
                if (KeyManager.HardDrop.IsKeepPressSlow)
                    Game.HardDropGravity(true, true);
                else
                    Game.DropGravityCancel();

                return;
            }

            if (KeyManager.ZeroHardDrop.IsPress)
            {
                if (KeyManager.ZeroHardDrop.IsKeepPressSlow)
                    Game.HardDropGravity(false, true);
                else
                    Game.DropGravityCancel();

                return;
            }

            if (KeyManager.QuickHardDrop.IsPress)
            {
                if (KeyManager.QuickHardDrop.IsKeepPressSlow)
                    Game.HardDropGravity(true, false);
                else
                    Game.DropGravityCancel();

                return;
            }

            if (KeyManager.ZeroQuickHardDrop.IsPress)
            {
                if (KeyManager.ZeroQuickHardDrop.IsKeepPressSlow)
                    Game.HardDropGravity(false, false);
                else
                    Game.DropGravityCancel();

                return;
            }

            if (KeyManager.SoftDrop.IsPress)
            {
                Game.DropGravity();
                return;
            }

            // With no drop key pressed, any drop gravity left from an earlier frame is cancelled
            // before moving or rotating.
            Game.DropGravityCancel();

            // Holding Left and Right together cancels horizontal movement. Otherwise Left is
            // checked before Right, and a shift returns, so no rotation happens on the same frame.
            if (KeyManager.Left.IsPress && KeyManager.Right.IsPress)
            {
                // 何もしない
            }
            else
            {
                if (KeyManager.Left.IsKeepPressFast)
                {
                    Game.MoveShift(false);
                    return;
                }

                if (KeyManager.Right.IsKeepPressFast)
                {
                    Game.MoveShift(true);
                    return;
                }
            }

            // Rotation follows the same rule: both rotate keys held do nothing, and left rotation
            // is checked before right.
            if (KeyManager.LeftRotate.IsPress && KeyManager.RightRotate.IsPress)
            {
                // 何もしない
            }
            else
            {
                if (KeyManager.LeftRotate.IsKeepPress)
                    Game.Rotate(false);
                else if (KeyManager.RightRotate.IsKeepPress)
                    Game.Rotate(true);
            }
        }

        #region ポーズ関係のメンバ

        /// <summary>ポーズ画面を描画する</summary>
        private void DrawPausing()
        {
            // Layers are drawn bottom to top: the game, the white half-transparent layer, the key
            // info, the menu and the high-score panel. The details or controls overlay, if open,
            // is drawn last on top of everything.
            DrawGame();
            PausingRect.DrawAlpha();
            KeyInfoPanel.Draw();
            PausingMenuItemMng.Draw();

            if (IsHighScoreVisible)
            {
                HighScorePanelImage.Draw();
                HighScoreTextImage.Draw();
                HighScoreValueTextImage.Draw();
            }

            if (PlayScoreVisible)
                PlayScoreDetails.DrawWait();
            else if (ControlViewVisible)
                GameKey.DrawWait();
        }

        /// <summary>ポーズ画面でのキー入力を確認する</summary>
        private void CheckKeyForPausing()
        {
            // An open overlay takes all input until it closes: the details view through
            // CheckKeyForPlayDetails, and the controls view through OK or Cancel.
            if (PlayScoreVisible)
            {
                CheckKeyForPlayDetails();
                return;
            }

            if (ControlViewVisible)
            {
                if (KeyManager.OK.IsNewPress || KeyManager.Cancel.IsNewPress)
                {
                    ControlViewVisible = false;
                    // IsPress is set true when an overlay opens from this menu and cleared here
                    // when it closes.
                    PausingMenuItemMng.IsPress = false;
                    PauseSound.Play();
                }

                return;
            }

            // The pause key resumes play directly, which does the same as choosing item 0.
            if (KeyManager.Pause.IsNewPress)
            {
                BackMusic.Play(false);
                IsPausing = false;

                SelectItemSound.Play();

                return;
            }

            if (KeyManager.OK.IsNewPress)
            {
                // Indices follow PausingMenuItemTexts: 0 continue, 1 retry, 2 play details, 3
                // controls, 4 quit.
                switch (PausingMenuItemMng.SelectedIndex)
                {
                    case 0:
                        BackMusic.Play(false);
                        IsPausing = false;
                        break;
                    // Retry first stores the abandoned game. Missions, and training that
                    // CheckRecordable rejects, only add PlayTime to the total; other games update
                    // the whole total record. The game is saved with Save(false), and ResetGame
                    // then restarts play without the start-up dimming.
                    case 1:
                        if (Mode == GameMode.Mission || Mode == GameMode.Training && !Training.CheckRecordable())
                            Record.Data.TotalRecord.PlayTime += NowGameData.PlayTime;
                        else
                            Record.Data.TotalRecord.UpdateRecord(NowGameData);

                        Record.Save(false);

                        ResetGame();

                        break;
                    case 2:
                        PlayScoreVisible = true;
                        // The details view always opens on page 0 with the current game data.
                        PlayScoreDetails.PageIndex = 0;
                        PlayScoreDetails.Init(NowGameData);
                        PausingMenuItemMng.IsPress = true;
                        break;
                    case 3:
                        ControlViewVisible = true;
                        PausingMenuItemMng.IsPress = true;
                        break;
                    // Quit stores the game the same way as retry, saves, and sets IsClosing so
                    // that Update runs the dimming fade in ChangeScene.
                    case 4:
                        if (Mode == GameMode.Mission || Mode == GameMode.Training && !Training.CheckRecordable())
                            Record.Data.TotalRecord.PlayTime += NowGameData.PlayTime;
                        else
                            Record.Data.TotalRecord.UpdateRecord(NowGameData);

                        Record.Save();
                        PausingMenuItemMng.IsPress = true;
                        IsClosing = true;
                        break;
                }

                // The select sound plays for every item, including the ones that close the menu.
                SelectItemSound.Play();

                return;
            }

            // A direction moves the cursor only while the opposite key is not pressed, so holding
            // both does nothing.
            if (KeyManager.MenuDown.IsKeepPress && !KeyManager.MenuUp.IsPress)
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

        /// <summary>プレイデータの画面でのキー入力を確認する</summary>
        private void CheckKeyForPlayDetails()
        {
            // This serves both the pause screen and the result screen, so both menus' IsPress
            // flags are cleared on close. There are two pages: OK, Cancel, or Left on page 0
            // closes the view; Right on page 0 moves to page 1; Left on page 1 moves back. Other
            // presses are ignored.
            if (KeyManager.OK.IsNewPress || KeyManager.Cancel.IsNewPress
                                         || KeyManager.MenuLeft.IsNewPress && PlayScoreDetails.PageIndex == 0)
            {
                PlayScoreVisible = false;

                PausingMenuItemMng.IsPress = false;
                GameoverMenuItemMng.IsPress = false;
                PauseSound.Play();

                return;
            }

            if (KeyManager.MenuLeft.IsNewPress)
            {
                if (PlayScoreDetails.PageIndex == 1)
                {
                    PlayScoreDetails.PageIndex--;
                    SubSelectSound.Play();
                }
            }
            else if (KeyManager.MenuRight.IsNewPress)
            {
                if (PlayScoreDetails.PageIndex == 0)
                {
                    PlayScoreDetails.PageIndex++;
                    SubSelectSound.Play();
                }
            }
        }

        #endregion ポーズ関係のメンバ

        #region ゲームオーバー・ゲームクリア関係のメンバ

        /// <summary>ゲームクリアかどうか判定するかどうかのフラグをチェックする</summary>
        private void CheckFinished()
        {
            // Every case that reaches SetProgress assigns gaugeLevel; ComboSurvival and the
            // default case return before that point.
            float gaugeLevel;

            switch (Mode)
            {
                // With a TimeLimit of 3, at 90,000 ms the gauge is 90,000 / 180,000 = 0.5.
                // IsFinished compares the limit with the minutes component of the elapsed time, so
                // it turns true at 180,000 ms, when Minutes becomes 3.
                case GameMode.ScoreAttack:
                    var ts = TimeSpan.FromMilliseconds(Game.ElapsedMilliseconds);
                    gaugeLevel = (float)(ts.TotalMilliseconds / TimeLimitSpan.TotalMilliseconds);
                    IsFinished = TimeLimit <= ts.Minutes;
                    break;
                case GameMode.LineMarathon:
                    // The cast to float comes before the division, so 25 of 50 lines gives 0.5
                    // rather than 0. The game is finished at 50 lines or more.
                    gaugeLevel = (float)NowGameData.Lines / LineLimit;
                    IsFinished = LineLimit <= NowGameData.Lines;
                    break;
                case GameMode.ComboSurvival:
                    // The game finishes when it is controllable and the combo count is at least 0
                    // but below the threshold. With LineLimit 4, a ComboCount of 2 ends the game,
                    // while -1 does not.
                    IsFinished = Game.IsControlable && 0 <= Game.ComboCount && Game.ComboCount < LineLimit;
                    return; // ※ゲージは無いので、下側の処理も不要
                case GameMode.Endless:

                    ts = TimeSpan.FromMilliseconds(Game.ElapsedMilliseconds);
                    if (SubMode == GameMode.ScoreAttack)
                    {
                        // Each point gained adds 10 ms, so 500 points add 5,000 ms. The limit is
                        // then capped at elapsed time + 60,000 ms, so the remaining time never
                        // exceeds one minute.
                        if (Game.IsAddingScoreFrame)
                            EndlessTimeLimit += Game.RecentAddingScore * 10; // 0.01秒 ＝ 10ms

                        if (ts.TotalMilliseconds + TimeLimitSpan.TotalMilliseconds < EndlessTimeLimit)
                            EndlessTimeLimit = ts.TotalMilliseconds + TimeLimitSpan.TotalMilliseconds; // 初期値に近づけてく

                        // The gauge shows the share of the minute already used; with 40,000 ms
                        // left it reads 1 - 40,000 / 60,000 ≈ 0.33. The game finishes once
                        // controllable and the elapsed time reaches the limit.
                        gaugeLevel = (float)(1 - (EndlessTimeLimit - ts.TotalMilliseconds) / TimeLimitSpan.TotalMilliseconds);
                        IsFinished = Game.IsControlable && EndlessTimeLimit <= ts.TotalMilliseconds;
                    }
                    else
                    {
                        // Each newly appeared block uses one allowance, and each cleared line
                        // gives one back, capped at 3. Starting from 3, three blocks with no line
                        // clear bring it to 0 and a fourth brings it to -1, which finishes the
                        // game. One line clear in between lifts it back by one.
                        if (EndlessMinoCount < NowGameData.TotalMino)
                        {
                            EndlessMinoLimit -= NowGameData.TotalMino - EndlessMinoCount;
                            EndlessMinoCount = NowGameData.TotalMino;
                        }// ミノが出現したら、EndlessMinoLimitが減る。

                        if (EndlessLineCount < NowGameData.Lines)
                        {
                            EndlessMinoLimit += NowGameData.Lines - EndlessLineCount;
                            EndlessLineCount = NowGameData.Lines;

                            if (DefaultEndlessMinoLimit < EndlessMinoLimit)
                                EndlessMinoLimit = DefaultEndlessMinoLimit;// 規定値以上にはならないように。
                        }//ライン消去があったら、EndlessMinoLimitが増える。

                        // ミノの有無でゲージが変化
                        gaugeLevel = 1 - EndlessMinoLimit / (float)DefaultEndlessMinoLimit;
                        // The gauge reads 0 at an allowance of 3 and 1 at 0. At -1 it reads 1.33,
                        // which the check below caps to 1.
                        IsFinished = EndlessMinoLimit == -1;
                    }
                    break;
                case GameMode.Mission:
                    // With Minos.Length 11 the divisor is 10, so after 4 placed blocks the gauge
                    // reads (4 + 1) / 10 = 0.5.
                    gaugeLevel = (float)(Game.NowGameData.TotalMino + 1) / (Game.MissionData.Minos.Length - 1);

                    // Requirement None finishes when TotalMino reaches Minos.Length - 1. Combo and
                    // Line finish when the game's combo count or line count reaches the mission's
                    // target value.
                    switch (Game.MissionData.BaseData.Requirement)
                    {
                        case MissionRequirement.None:
                            IsFinished = Game.NowGameData.TotalMino == Game.MissionData.Minos.Length - 1;
                            break;
                        case MissionRequirement.Combo:
                            IsFinished = Game.MissionData.BaseData.ComboCount <= Game.ComboCount;
                            break;
                        case MissionRequirement.Line:
                            IsFinished = Game.MissionData.BaseData.LineCount <= Game.NowGameData.Lines;
                            break;
                    }
                    break;
                // Training lands here, so IsFinished is never set for it, and a training game ends
                // only by game over.
                default:
                    return; // ※ゲージは無いので、下側の処理も不要
            }

            // Only values above 1 are capped, which covers overruns such as the endless allowance
            // reaching -1.
            if (1 < gaugeLevel)
                gaugeLevel = 1;

            Game.GameFrame.Gauge.SetProgress(gaugeLevel);
        }

        /// <summary>ゲームオーバー・ゲームクリアの文字を設定する</summary>
        private void SetFinishText()
        {
            // ゲームクリア
            GameoverText.StringColor = DxColor.White;
            // The text colours are set before the branches because some cases override them. The
            // mode then picks the result line from the final score, lines or clear time.
            if (IsFinished)
            {
                GameoverText.DrawingString = "FINISH!";
                ClearScoreText.StringColor = DxColor.Yellow;

                switch (Mode)
                {
                    case GameMode.ScoreAttack:
                        ClearScoreText.DrawingString = "Clear Score " + NowGameData.Score + " pt";
                        break;
                    case GameMode.LineMarathon:
                        ClearScoreText.DrawingString = "Clear Time " + NowGameData.ClearTimeString;
                        break;
                    case GameMode.Endless:
                        if (SubMode == GameMode.ScoreAttack)
                            ClearScoreText.DrawingString = "Score " + NowGameData.Score + " pt";
                        else
                            ClearScoreText.DrawingString = "Record " + NowGameData.Lines + " Lines";
                        break;
                    case GameMode.ComboSurvival:
                        ClearScoreText.DrawingString = "Record " + NowGameData.Lines + " Lines";
                        break;
                    // Missions show "CLEARED!" in yellow and leave ClearScoreText as it is.
                    case GameMode.Mission:
                        GameoverText.DrawingString = "CLEARED!";
                        GameoverText.StringColor = DxColor.Yellow;
                        break;
                }
            }
            else // ゲームオーバー
            {
                GameoverText.DrawingString = "GAME OVER";
                ClearScoreText.StringColor = DxColor.White;

                switch (Mode)
                {
                    case GameMode.ScoreAttack:
                        ClearScoreText.DrawingString = "Score " + NowGameData.Score + " pt";
                        break;
                    case GameMode.LineMarathon:
                        ClearScoreText.DrawingString = "Record " + NowGameData.Lines + " Lines";
                        break;
                    // Endless results are drawn in yellow even on game over, the same colour a
                    // finish gets in the other modes.
                    case GameMode.Endless:
                        ClearScoreText.StringColor = DxColor.Yellow;
                        if (SubMode == GameMode.ScoreAttack)
                            ClearScoreText.DrawingString = "Score " + NowGameData.Score + " pt";
                        else
                            ClearScoreText.DrawingString = "Record " + NowGameData.Lines + " Lines";
                        break;
                    case GameMode.ComboSurvival:
                        ClearScoreText.DrawingString = "Record " + NowGameData.Lines + " Lines";
                        break;
                    case GameMode.Mission:
                        GameoverText.DrawingString = "FAILED";
                        break;
                    // Training has no result line, so the text is emptied.
                    case GameMode.Training:
                        ClearScoreText.DrawingString = "";
                        break;
                }
            }

            // Both texts are recentred at their fixed Y, because their widths change with the
            // strings chosen above.
            GameoverText.SetCenter(GameoverText.Y);
            ClearScoreText.SetCenter(ClearScoreText.Y);
        }

        /// <summary>ゲームオーバー画面を描画する</summary>
        private void DrawGameover()
        {
            // The game is drawn first as the backdrop for the result screen.
            DrawGame();

            // Until the filter has faded in, only FadeIn(5) runs each frame. Once it returns true,
            // the menu cursor resets to the first item, keys are accepted, and the new-record
            // sound plays if a record was set.
            if (IsGameoverControlable)
            {
                GameoverFilterRect.DrawAlpha();
                GameoverText.Draw();

                GameoverKeyInfoPanel.Draw();

                // On a new record, the panel showing "old → new" replaces the normal high-score
                // panel.
                if (IsHighScoreVisible)
                {
                    if (IsNewRecord)
                    {
                        NewHighScorePanelImage.Draw();
                        NewHighScoreTextImage.Draw();
                        NewHighScoreValueTextImage.Draw();
                    }
                    else
                    {
                        HighScorePanelImage.Draw();
                        HighScoreTextImage.Draw();
                        HighScoreValueTextImage.Draw();
                    }
                }

                if (IsNewRecord)
                    NewRecordText.Draw();

                ClearScoreText.Draw();

                GameoverMenuItemMng.Draw();

                if (PlayScoreVisible)
                    PlayScoreDetails.DrawWait();
            }
            else
            {
                if (GameoverFilterRect.FadeIn(5))
                {
                    GameoverMenuItemMng.SelectedIndex = 0;
                    IsGameoverControlable = true;

                    if (IsNewRecord)
                        NewRecordSound.Play();
                }
            }
        }

        /// <summary>ゲームオーバー・ゲームクリア画面でのキー入力を確認する</summary>
        private void CheckKeyForGameover()
        {
            if (PlayScoreVisible)
            {
                CheckKeyForPlayDetails();
                return;
            }

            if (KeyManager.OK.IsNewPress)
            {
                SelectItemSound.Play();

                // The mission menu has no replay item at index 1, so indices above 0 are shifted
                // by one. Details (1) becomes 2, and quit (2) becomes 3, which falls to the
                // default case.
                int selectIndex = GameoverMenuItemMng.SelectedIndex;
                if (0 < selectIndex && Mode == GameMode.Mission) // ミッションモードではリプレイ保存項目が使用できない
                    selectIndex++;

                switch (selectIndex)
                {
                    // Retry restarts through ResetGame and also removes the trophy notice from
                    // Record.
                    case 0:
                        ResetGame();
                        Record.RemoveTrophyNotice();
                        break;
                    case 1:
                        SaveReplay();
                        break;
                    case 2:
                        PlayScoreVisible = true;
                        PlayScoreDetails.PageIndex = 0;
                        PlayScoreDetails.Init(NowGameData);
                        GameoverMenuItemMng.IsPress = true;
                        break;
                    // Any other index quits: the menu is held and IsClosing starts the fade.
                    default:
                        GameoverMenuItemMng.IsPress = true;
                        IsClosing = true;
                        break;
                }

                return;
            }

            if (KeyManager.MenuDown.IsKeepPress && !KeyManager.MenuUp.IsPress)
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

        /// <summary>リザルトの設定変更と、今日の記録を更新し、保存する</summary>
        private void ApplyResult()
        {
            // ResetGame re-arms IsResultSetting, so this body runs once per game even though
            // Update calls it every result frame.
            if (!IsResultSetting)
                return; // リザルトの設定が終わっているなら何もしない

            IsResultSetting = false;

            // The final play time is stored before the records read NowGameData.
            NowGameData.PlayTime = Game.ElapsedMilliseconds;

            bool isRankingRegistrable;

            string preHighScoreValue
                = HighScoreValueTextImage.DrawingString; // ハイスコアが更新されなかった場合を考慮して、ここで保持
            // newHighScoreValue is passed by ref to the mode's ApplyResult, which may replace it.
            // With an old value of "1000" and a new one of "1500", the panel shows "1000 → 1500".
            string newHighScoreValue = HighScoreValueTextImage.DrawingString;

            switch (Mode)
            {
                case GameMode.ScoreAttack:
                    IsNewRecord
                        = Record.Data.ScoreAttack.ApplyResult(TimeLimit, NowGameData, ref newHighScoreValue);
                    // Posting to the ranking needs a positive score in ScoreAttack, reaching the
                    // line target in LineMarathon, and at least one line in line-based endless and
                    // ComboSurvival.
                    isRankingRegistrable = 0 < NowGameData.Score;
                    break;
                case GameMode.LineMarathon:
                    IsNewRecord
                        = Record.Data.LineMarathon.ApplyResult(LineLimit, NowGameData, ref newHighScoreValue);
                    isRankingRegistrable = LineLimit <= NowGameData.Lines;
                    break;
                case GameMode.Endless:
                    IsNewRecord = Record.Data.Endless.ApplyResult(SubMode, NowGameData, ref newHighScoreValue);
                    isRankingRegistrable = SubMode == GameMode.ScoreAttack
                                               ? 0 < NowGameData.Score
                                               : 0 < NowGameData.Lines;
                    break;
                case GameMode.ComboSurvival:
                    IsNewRecord
                        = Record.Data.Endless.ApplyResult(GameMode.ComboSurvival, NowGameData, ref newHighScoreValue);
                    isRankingRegistrable = 0 < NowGameData.Lines;
                    break;
                // A mission records its Id when cleared, adds only play time to the totals, saves
                // and returns. It gets no new-record display, no ranking post and no replay entry.
                case GameMode.Mission:
                    if (IsFinished)
                        Record.Data.Mission.ClearedMissions.Add(Game.MissionData.BaseData.Id);

                    Record.Data.TotalRecord.PlayTime += NowGameData.PlayTime;
                    Record.Save();
                    return;
                // Training updates the totals normally only when CheckRecordable approves, and
                // uses the training-specific update otherwise. It then stores the training stats,
                // saves, and enables the replay entry before returning.
                case GameMode.Training:
                    if (Training.CheckRecordable())
                        Record.Data.TotalRecord.UpdateRecord(NowGameData);
                    else
                        Record.Data.TotalRecord.UpdateRecordForTrainingData(NowGameData);

                    Record.Data.Training.ApplyResult(Training, NowGameData);
                    Record.Save();

                    SetEnableReplaySave(true);
                    return;
                default:
                    return;
            }

            // On a new record, the panel text and its right alignment are refreshed, and the
            // result is posted online when registrable. IsNewRecord also picks the new-record
            // panel and sound in DrawGameover.
            if (IsNewRecord)
            {
                NewHighScoreValueTextImage.DrawingString = preHighScoreValue + " → " + newHighScoreValue;
                NewHighScoreValueTextImage.SetMiddleCenter();
                HighScoreValueTextImage.DrawingString = newHighScoreValue;
                HighScoreValueTextImage.Location
                    = new Point(Program.WindowSize.Width - HighScoreValueTextImage.Width - 15,
                                HighScoreTextImage.Y);

                if (isRankingRegistrable)
                    OnlineRanking.PostData(NowGameData);
            }

            // For the four record modes, totals are updated and saved whether or not a record was
            // set.
            SetEnableReplaySave(true);

            Record.Data.TotalRecord.UpdateRecord(NowGameData); // 総合記録の更新
            Record.Save(); // データを保存
        }

        /// <summary>リプレイ保存する</summary>
        private void SaveReplay()
        {
            // The form is disposed when the using block ends. ShowDialog is modal, so this Update
            // call does not return until the dialog closes.
            using (var saveForm = new ReplaySaveForm()) // フォーム起動
            {
                // Cancelling the dialog only plays the pause sound.
                if (saveForm.ShowDialog() == DialogResult.OK) // フォーム起動
                {
                    // リプレイの詳細
                    var assembly = Assembly.GetExecutingAssembly();
                    // The replay stores the executing assembly's version, the mode, option,
                    // training settings, final game data and the frame count at the end.
                    // SetReplayCodes then adds the recorded key codes.
                    var data = new ReplayDetails
                               {
                                   Version = assembly.GetName().Version.ToString(),
                                   Mode = Mode,
                                   Option = Option,
                                   Training = Training,
                                   Game = NowGameData,
                                   EndFrame = Game.FrameCount
                               };

                    Game.SetReplayCodes(data); // ゲームのキー操作コードを取得


                    // リプレイの保存
                    if (data.Save(saveForm.ReplayDataName, out string errorMessage))
                    {
                        // After a successful save, the cursor returns to Retry and the replay
                        // entry is disabled.
                        GameoverMenuItemMng.SelectedIndex = 0;
                        SetEnableReplaySave(false);
                        NoticeSound.Play();
                        MessageBox.Show("リプレイデータを保存しました", Application.ProductName, MessageBoxButtons.OK,
                                        MessageBoxIcon.Asterisk);
                    }
                    else
                    {
                        // On failure, the message shows errorMessage from Save, and the entry
                        // stays enabled so another save can be tried.
                        PauseSound.Play();
                        MessageBox.Show("リプレイデータの保存に失敗しました\n" + errorMessage, Application.ProductName, MessageBoxButtons.OK,
                                        MessageBoxIcon.Error);
                    }
                }
                else
                    PauseSound.Play();
            }
        }

        #endregion ゲームオーバー・ゲームクリア関係のメンバ

        /// <summary>
        /// Keeps drawing whichever screen is active (result, pause or play) while lowering
        /// brightness by 20 per frame. When SetBrightDown returns true, NeedsChangeScene makes the
        /// next Update call CloseScene.
        /// </summary>
        private void ChangeScene()
        {
            if (Game.IsGameover || IsFinished)
                DrawGameover();
            else if (IsPausing)
                DrawPausing();
            else
                DrawGame();

            if (DxDrawing.SetBrightDown(20))
                NeedsChangeScene = true;
        }

        /// <summary>シーンを終了する</summary>
        public override void CloseScene()
        {
            // Releases the selected background image and the music held by the shared
            // BackgroundImage and BackgroundMusic instances before the menu music starts.
            BackImage.SelectedDefaultImage?.Release();
            BackMusic.Stop();
            BackMusic.Release();

            // The value passed to the menu scene comes from the mode's setting: 1, 3 or 10 minutes
            // give 0, 1 or 2; 50, 300 or 1000 lines give 0, 1 or 2; endless ScoreAttack gives 0
            // and LineMarathon gives 1; ComboSurvival gives 2. Any other limit stays 0.
            int menuIndex = 0;
            switch (Mode)
            {
                case GameMode.ScoreAttack:
                    switch (TimeLimit)
                    {
                        case 1:
                            menuIndex = 0;
                            break;
                        case 3:
                            menuIndex = 1;
                            break;
                        case 10:
                            menuIndex = 2;
                            break;
                    }

                    NextScene = new ScoreAttackMenuScene(menuIndex);
                    break;
                case GameMode.LineMarathon:
                    switch (LineLimit)
                    {
                        case 50:
                            menuIndex = 0;
                            break;
                        case 300:
                            menuIndex = 1;
                            break;
                        case 1000:
                            menuIndex = 2;
                            break;
                    }

                    NextScene = new LineMarathonMenuScene(menuIndex);
                    break;
                case GameMode.Endless:
                    switch (SubMode)
                    {
                        case GameMode.ScoreAttack:
                            menuIndex = 0;
                            break;
                        case GameMode.LineMarathon:
                            menuIndex = 1;
                            break;
                    }

                    NextScene = new EndlessMenuScene(menuIndex);
                    break;
                case GameMode.ComboSurvival:
                    NextScene = new EndlessMenuScene(2);
                    break;
                case GameMode.Mission:
                    // If the mission menu reports that its data is not enabled, the general game
                    // menu at its mission entry is opened instead.
                    var menuScene = new MissionMenuScene(Game.MissionData.Index);

                    if (menuScene.DataEnabled)
                        NextScene = menuScene;
                    else
                        NextScene = new GameMenuScene(GameMenuScene.MissionModeIndex);

                    break;
                case GameMode.Training:
                    NextScene = new TrainingMenuScene(Training);
                    break;
            }

            // Menu music starts here, so it is already playing when the next scene takes over.
            MenuBackgroundMusic.Play();
        }
    }
}
