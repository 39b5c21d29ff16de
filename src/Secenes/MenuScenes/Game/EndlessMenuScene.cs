using Kowaris_ex.DxUtility;
using Kowaris_ex.Game;

namespace Kowaris_ex.Secenes.MenuScenes.Game
{
    /// <summary>
    /// エンドレスモードメニュー画面
    /// </summary>
    internal class EndlessMenuScene : BaseGameMenuScene
    {
        protected override string[] MenuItemTexts { get; set; } = new string[] { "スコアアタック", "ラインマラソン", "10コンボサバイバル", "戻る" };

        #region フィールド

        /// <summary>
        /// 背景
        /// </summary>
        protected override DxImage BackImage { get; set; } = DxResources.PurpleBackImage.Clone();

        /// <summary>
        /// メニュータイトルのイメージ
        /// </summary>
        protected override DxImage MenuTitleImage { get; set; } = DxResources.PurpleMenuImage.Clone();

        /// <summary>
        /// メニュータイトルの文字
        /// </summary>
        protected override DxString MenuTitleText { get; set; } = new DxString("エンドレスモード", DxStringSize.Default);

        #endregion フィールド

        #region コンストラクタ

        /// <summary>
        /// 通常のコンストラクタ
        /// </summary>
        public EndlessMenuScene() : this(0) { }

        /// <summary>
        /// 指定の引数でエンドレスモードメニュー画面を新規作成するコンストラクタ
        /// </summary>
        /// <param name="selectedIndex">選び状態のデータに指定するデータのIndex</param>
        public EndlessMenuScene(int selectedIndex) : base(selectedIndex)
        {
            SetHighScore();
        }

        #endregion コンストラクタ

        #region メソッド

        protected override void SetHighScore()
        {
            switch (SelectedIndex)
            {
                // スコアアタック
                case 0:
                    HighScoreValue = PlayData.Record.Data.Endless.HighScoreScoreAttackString;
                    SetHighScoreData(PlayData.Record.Data.Endless.HighScoreScoreAttack);
                    break;

                // ラインマラソン
                case 1:
                    HighScoreValue = PlayData.Record.Data.Endless.HighScoreLineMarathonString;
                    SetHighScoreData(PlayData.Record.Data.Endless.HighScoreLineMarathon);
                    break;

                // コンボサバイバル
                case 2:
                    HighScoreValue = PlayData.Record.Data.Endless.HighScoreComboSurvivalString;
                    SetHighScoreData(PlayData.Record.Data.Endless.HighScoreComboSurvival);
                    break;

                // 戻る
                default:
                    HighScoreValue = "---";
                    break;
            }
        }
        #region オーバーライド

        public override void CloseScene()
        {
            if (IsTutorial)
            {
                NextScene = new Help.HelpContent.HelpEndlessModeScene(true);
            }
            else if (IsLeftPage)
            {
                NextScene = new LineMarathonMenuScene();
            }
            else if (IsRightPage)
            {
                MissionMenuScene MenuScene = new MissionMenuScene();
                if (MenuScene.DataEnabled)
                {
                    NextScene = MenuScene;
                }
                else
                {
                    NextScene = new EndlessMenuScene();
                }
            }
            else
            {
                switch (SelectedIndex)
                {
                    case 0:
                        NextScene = new GameScene(GameMode.Endless, GameMode.ScoreAttack);
                        break;

                    case 1:
                        NextScene = new GameScene(GameMode.Endless, GameMode.LineMarathon);
                        break;

                    case 2:
                        NextScene = new GameScene(GameMode.ComboSurvival, 10);
                        break;

                    default:
                        NextScene = new GameMenuScene(2);
                        return;

                }
                MenuBackgroundMusic.Stop();
            }
        }

        #endregion オーバーライド

        #endregion メソッド
    }
}
