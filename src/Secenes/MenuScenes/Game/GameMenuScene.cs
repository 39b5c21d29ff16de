/*
 * Runs a six-item game mode menu laid out as a grid of two columns and three rows. The player
 * moves a cursor with the direction keys, then confirms or cancels to pick the next scene. The
 * constructor places each item and its name text, and SetSelectItem copies SelectedIndex into the
 * text colors, cursor position and detail panel. CheckKey changes SelectedIndex and IsCancel and
 * calls SetSelectItem after each successful move. DrawWait renders from that state, and CloseScene
 * reads it to build NextScene. The index constants address the parallel text, color, detail,
 * background and title arrays, so every array must keep the same six-entry order.
 */
using System;
using System.Drawing;
using static Kowaris_ex.DxUtility.DxColor;
using static Kowaris_ex.DxUtility.DxResources;
using static Kowaris_ex.DxUtility.DxStringSize;
using static Kowaris_ex.KeyInput.KeyManager;

namespace Kowaris_ex.Secenes.MenuScenes.Game
{
    class GameMenuScene : FadeScene
    {
        //NextSceneが指定されるまでシーンの外枠を担当するクラス

        //インデックスの番号
        public const int ScoreAttackIndex = 0;
        /// <summary>
        /// Indexes double as grid cells: even numbers are the left column and odd numbers the
        /// right, and each consecutive pair is one row. The layout and every key mapping below
        /// depend on this.
        /// </summary>
        public const int LineMarathonIndex = 1;
        public const int EndlessModeIndex = 2;
        public const int MissionModeIndex = 3;
        public const int TrainingModeIndex = 4;
        public const int CpuMatchIndex = 5;

        //操作方法のパネル
        private readonly KeyInput.KeyInfoMessagePanel KeyInfoPanel =
            new KeyInput.KeyInfoMessagePanel
                ($"{MenuUp}{MenuDown}{MenuLeft}{MenuRight} カーソル移動\n" +
                $"{OK} 決定  {Cancel} 戻る");

        //各メニューの名称テキスト
        private readonly string[] MenuItemTexts =
        {
            "スコアアタック",
            "ラインマラソン",
            "エンドレスモード",
            "ミッションモード",
            "トレーニングモード",
            "CPU対戦"
        };

        //各メニューカラー
        private readonly DxUtility.DxColor[] MenuItemColors =
        {
            DefaultGreenBlock,
            DefaultBlueBlock,
            DefaultPurpleBlock,
            DefaultYellowBlock,
            DefaultRedBlock,
            LightGray
        };

        //各メニューの詳細テキスト
        private readonly string[] MenuItemDetailTexts =
        {
            "コンボを決めて高いスコアを目指すモードです。\n" +
            "一定時間が経過すると終了です。",

            "とにかく早くラインを消すモードです。\n" +
            "目標のライン数だけラインでブロックを消すとクリアです。",

            "エンドレスで続けるモードです。\n" +
            "ゲームを継続するには高難度のノルマをこなす必要があるため\n" +
            "上級者向けのモードです。",

            "限られたミノを使って指定の条件をクリアしていくモードです。\n" +
            "このモードではプレイ時間以外の記録は付きません。",

            "練習用のモードです。\n" +
            "ゲームの設定を自由に変更してプレイできます。",

            "CPUと対戦するモードです。"
        };

        //各メニューの背景
        private readonly DxUtility.DxImage[] BackImages =
        {
            GreenBackImage.Clone(),
            BlueBackImage.Clone(),
            PurpleBackImage.Clone(),
            YellowBackImage.Clone(),
            RedBackImage.Clone(),
            WhiteBackImage.Clone()
        };

        //各メニューのタイトル部分
        private readonly DxUtility.DxImage[] MenuTitleImages =
        {
            GreenMenuImage.Clone(),
            BlueMenuImage.Clone(),
            PurpleMenuImage.Clone(),
            YellowMenuImage.Clone(),
            RedMenuImage.Clone(),
            GrayMenuImage.Clone()
        };

        //このメニューのタイトルテキスト
        private readonly DxUtility.DxString MenuTitleText =
            new DxUtility.DxString("ゲームメニュー", DxUtility.DxStringSize.Default);

        //各メニューの背景
        private readonly DxUtility.DxImage[] MenuImages = new DxUtility.DxImage[6];

        //各メニューの名称
        private readonly DxUtility.DxString[] MenuTextImages = new DxUtility.DxString[6];

        //選択中のメニューに表示する画像
        private readonly DxUtility.DxImage SelectMenuImage = LargeSelectMenuImage.Clone();

        //押されてるメニューに表示する画像
        private readonly DxUtility.DxImage PressMenuImage = LargePressMenuImage.Clone();

        //選択中のメニューの詳細テキストが表示されるパネル
        private readonly MessagePanel Panel = new MessagePanel();

        //カーソル移動時の効果音
        private readonly DxUtility.DxSound CursorMoveSound =
            DxUtility.DxResources.CursorMoveSound.Clone();

        //項目選択時の効果音
        private readonly DxUtility.DxSound SelectItemSound =
            DxUtility.DxResources.SelectItemSound.Clone();

        //キャンセル音
        private readonly DxUtility.DxSound CancelSound =
            DxUtility.DxResources.PauseSound.Clone();

        //キャンセルしたか
        private bool IsCancel;

        //選択中のメニューの番号
        private int SelectedIndex;

        /// <summary>
        /// Opens with the cursor on score attack.
        /// </summary>
        public GameMenuScene( ) :
            this(ScoreAttackIndex) { }

        /// <summary>
        /// selectedIndex must be 0 to 5, because SetSelectItem indexes the six-entry arrays with it
        /// at the end of this constructor.
        /// </summary>
        public GameMenuScene(int selectedIndex)
        {
            SelectedIndex = selectedIndex;

            // The text area borrows only the first title image's size, so the title text is laid
            // out once whichever title image SelectedIndex later draws.
            MenuTitleText.DrawingArea = new Rectangle
                (0, 0, MenuTitleImages[0].Width, MenuTitleImages[0].Height);
            MenuTitleText.SetMiddle(15);

            for (int i = 0; i < MenuImages.Length; i++)
            {
                // Each item gets its own clone because each one is given a different Location
                // below.
                MenuImages[i] = LargeMenuImage.Clone();
            }

            // The top row starts one and a half title heights down, so a title height of 60 puts
            // it at y = 90.
            MenuImages[ScoreAttackIndex].Location = new Point
                ( 0,
                MenuTitleImages[0].Height + MenuTitleImages[0].Height / 2);

            // The right column begins at half the window width, and rows in both columns share the
            // same Y.
            MenuImages[LineMarathonIndex].Location = new Point
                (Program.WindowSize.Width / 2, MenuImages[ScoreAttackIndex].Y);

            // Each lower row adds the height of the item above it, so these assignments must run
            // in this order because each one reads Locations set earlier.
            MenuImages[EndlessModeIndex].Location = new Point
               ( MenuImages[ScoreAttackIndex].X,
                MenuImages[ScoreAttackIndex].Y + MenuImages[0].Height);

            MenuImages[MissionModeIndex].Location = new Point
               ( MenuImages[LineMarathonIndex].X,
                MenuImages[LineMarathonIndex].Y + MenuImages[LineMarathonIndex].Height);

            MenuImages[TrainingModeIndex].Location = new Point
               ( 0,
                MenuImages[EndlessModeIndex].Y
                + MenuImages[EndlessModeIndex].Height);

            MenuImages[CpuMatchIndex].Location = new Point
               ( MenuImages[MissionModeIndex].X,
                MenuImages[MissionModeIndex].Y
                + MenuImages[MissionModeIndex].Height);

            for (int i = 0; i < MenuTextImages.Length; i++)
            {
                // Each name's drawing area is a copy of its item's rectangle, so this loop must
                // come after all Locations are set. SetMiddleCenter then centers the name in that
                // box.
                MenuTextImages[i] =
                    new DxUtility.DxString(MenuItemTexts[i], VeryLarge)
                { DrawingArea = new Rectangle
                        (MenuImages[i].Location, MenuImages[i].Size) }
                ;
                MenuTextImages[i].SetMiddleCenter();
            }

            // Anchors the detail panel to the bottom edge of the window.
            Panel.Panel.Location = new Point
                (0, Program.WindowSize.Height - Panel.Panel.Height);

            // Applies the starting selection, including an index passed in from CloseScene's
            // mission-mode fallback.
            SetSelectItem();
        }

        //選択中の項目に合わせて、項目の画像を設定する
        private void SetSelectItem()
        {
            // Every name is reset to its own color first, so moving from 0 to 1 turns score attack
            // back to green before line marathon turns black.
            for (int i = 0; i < MenuTextImages.Length; i++)
            {
                MenuTextImages[i].StringColor = MenuItemColors[i];
            }

            MenuTextImages[SelectedIndex].StringColor = DxUtility.DxColor.Black;

            // The cursor and press images share the selected item's position, and DrawWait chooses
            // which one to show.
            SelectMenuImage.Location = MenuImages[SelectedIndex].Location;

            PressMenuImage.Location = MenuImages[SelectedIndex].Location;

            Panel.SetMessageText(MenuItemDetailTexts[SelectedIndex]);
        }

        /// <summary>
        /// Draw order sets layering: background, title, key help, item frames, then the cursor or
        /// press overlay, then the names on top of it, and the detail panel last.
        /// </summary>
        protected override void DrawWait()
        {
            BackImages[SelectedIndex].Draw();
            MenuTitleImages[SelectedIndex].Draw();
            MenuTitleText.Draw();

            KeyInfoPanel.Draw();

            //他のメニューを描画
            Array.ForEach(MenuImages, img => img.Draw());

            //すぐに消えてしまうので、少し留める
            if (IsSceneChanging && !IsCancel)
            {
                // The press image shows only while a confirmed selection is leaving, so a cancel
                // keeps the normal cursor during the fade.
                PressMenuImage.Draw();
            }
            else
            {
                //選択確認用のカーソル
                SelectMenuImage.Draw();
            }

            //メニューのタイトル
            Array.ForEach(MenuTextImages, img => img.Draw());

            //このメニューの詳細を描画するパネル
            Panel.Draw();
        }

        /// <summary>
        /// The else-if chain handles one action per call, and OK is checked first so it wins over a
        /// held direction. Each direction also requires its opposite key to be up, so holding up
        /// and down together skips both and falls through to the horizontal checks.
        /// </summary>
        protected override void CheckKey()
        {
            //項目を選択
            if (OK.IsNewPress)
            {
                //ほんの少し止まるために
                ChangeScene();
                // DrawWait reads IsSceneChanging to switch to the press image.
                IsSceneChanging = true;
                SelectItemSound.Play();
            }
            //↓キー入力
            else if (MenuDown.IsKeepPress && !MenuUp.IsPress)
            {
                //下側のメニューへ移動
                if (SelectedIndex == ScoreAttackIndex)
                {
                    // Down moves one row, which is index plus two, for example 1 to 3.
                    SelectedIndex = EndlessModeIndex;
                }
                else if (SelectedIndex == LineMarathonIndex)
                {
                    SelectedIndex = MissionModeIndex;
                }
                else if (SelectedIndex == EndlessModeIndex)
                {
                    SelectedIndex = TrainingModeIndex;
                }
                else if (SelectedIndex == MissionModeIndex)
                {
                    SelectedIndex = CpuMatchIndex;
                }
                else//下側にメニューがないならキャンセルする
                {
                    // Returning here also skips the sound and SetSelectItem, so a blocked move at
                    // the bottom row (4 or 5) is silent.
                    return;
                }

                CursorMoveSound.Play();
                SetSelectItem();
            }
            //↑キー入力
            else if (MenuUp.IsKeepPress && !MenuDown.IsPress)
            {
                //上のメニューへ
                if (SelectedIndex == EndlessModeIndex)
                {
                    // Up is index minus two, and the top row (0 or 1) cannot move up.
                    SelectedIndex = ScoreAttackIndex;
                }
                else if (SelectedIndex == MissionModeIndex)
                {
                    SelectedIndex = LineMarathonIndex;
                }
                else if (SelectedIndex == TrainingModeIndex)
                {
                    SelectedIndex = EndlessModeIndex;
                }
                else if (SelectedIndex == CpuMatchIndex)
                {
                    SelectedIndex = MissionModeIndex;
                }
                else//上にメニューがないのでキャンセル
                {
                    return;
                }

                CursorMoveSound.Play();
                SetSelectItem();
            }
            //→キー入力
            else if (MenuRight.IsKeepPress && !MenuLeft.IsPress)
            {
                //右にメニューするなら、移動する
                if (SelectedIndex == ScoreAttackIndex)
                {
                    // Right is index plus one from an even index, and an odd index is already in
                    // the right column.
                    SelectedIndex = LineMarathonIndex;
                }
                else if (SelectedIndex == EndlessModeIndex)
                {
                    SelectedIndex = MissionModeIndex;
                }
                else if (SelectedIndex == TrainingModeIndex)
                {
                    SelectedIndex = CpuMatchIndex;
                }
                else//右にメニューがないのでキャンセル
                {
                    return;
                }

                CursorMoveSound.Play();
                SetSelectItem();
            }
            //←キー入力
            else if (MenuLeft.IsKeepPress && !MenuRight.IsPress)
            {
                //左にメニューがあるなら移動する
                if (SelectedIndex == LineMarathonIndex)
                {
                    // Left is index minus one from an odd index, and an even index is already at
                    // the left edge.
                    SelectedIndex = ScoreAttackIndex;
                }
                else if (SelectedIndex == MissionModeIndex)
                {
                    SelectedIndex = EndlessModeIndex;
                }
                else if (SelectedIndex == CpuMatchIndex)
                {
                    SelectedIndex = TrainingModeIndex;
                }
                else
                {
                    return;
                }

                CursorMoveSound.Play();
                SetSelectItem();
            }
            //Cancelでちょっと止める
            else if (Cancel.IsNewPress)
            {
                //ほんの少し止まるためと、次のシーンへ移動するため
                ChangeScene();
                IsSceneChanging = true;
                // IsCancel keeps the cursor drawn during the fade and makes CloseScene return to
                // the main menu whatever is selected.
                IsCancel = true;
                CancelSound.Play();
            }
        }

        /// <summary>
        /// Builds NextScene from the state CheckKey left. Cancel is checked first, so it overrides
        /// the current selection.
        /// </summary>
        public override void CloseScene()
        {
            //元のメニューへ戻る
            if (IsCancel)
            {
                NextScene = new MainMenuScene();
                return;
            }

            //選択する項目に移動する
            switch (SelectedIndex)
            {
                case ScoreAttackIndex:
                    NextScene = new ScoreAttackMenuScene();
                    break;

                case LineMarathonIndex:
                    NextScene = new LineMarathonMenuScene();
                    break;

                case EndlessModeIndex:
                    NextScene = new EndlessMenuScene();
                    break;

                case MissionModeIndex:
                    // The mission menu is built first only to read DataEnabled.
                    MissionMenuScene tempMenu = new MissionMenuScene();

                    //まだ、データが作られてないので、作るのを促す
                    if (tempMenu.DataEnabled)
                    {
                        NextScene = tempMenu;
                    }
                    else
                    {
                        // Without mission data the player gets a fresh game menu with the cursor
                        // already on mission mode, so they land back on the same item.
                        NextScene = new GameMenuScene(MissionModeIndex);
                    }
                    break;

                case TrainingModeIndex:
                    NextScene = new TrainingMenuScene();
                    break;

                case CpuMatchIndex:
                    // The switch has no default, so NextScene is assigned only while SelectedIndex
                    // stays in the range 0 to 5.
                    NextScene = new CpuMatchMenuScene();
                    break;
            }
        }
    }
}
