/*
 * Main menu screen laid out as a grid of six entries in two columns and three rows, with a detail
 * panel and an optional first-run tutorial prompt. The constructor positions every image and opens
 * a yes/no prompt when the tutorial setting is false. CheckKey either answers that prompt or moves
 * SelectedIndex and starts a scene change, while DrawWait renders the current state. SetSelectItem
 * keeps the highlight images and detail text in step with SelectedIndex. CloseScene then picks
 * NextScene by checking IsCancel, then IsTutorial, then SelectedIndex.
 */
using System;
using System.Drawing;
using Kowaris_ex.KeyInput;
using Kowaris_ex.DxUtility;
using Kowaris_ex;
using Kowaris_ex.Properties;
using Kowaris_ex.Secenes.MenuScenes;
using Kowaris_ex.Secenes.MenuScenes.Collection;
using Kowaris_ex.Secenes.MenuScenes.Game;
using Kowaris_ex.Secenes.MenuScenes.Help;
using Kowaris_ex.Secenes.MenuScenes.Help.HelpContent;
using Kowaris_ex.Secenes.MenuScenes.OnlineMatch;
using Kowaris_ex.Secenes.MenuScenes.Options;

namespace Kowaris_ex.Secenes
{
    class MainMenuScene : FadeScene
    {
        /// <summary>
        /// Indices 0 to 2 are the left column from top to bottom and 3 to 5 the right column; the
        /// per-entry arrays, the detail texts and the key navigation all rely on this numbering.
        /// </summary>
        public const int GameMenuIndex = 0;
        public const int OnlineRankingIndex = 1;
        public const int OnlineMatchIndex = 2;
        public const int CollectionIndex = 3;
        public const int OptionIndex = 4;
        public const int HelpIndex = 5;

        /// <summary>
        /// Starts with the cursor on the game menu entry.
        /// </summary>
        public MainMenuScene() : this(GameMenuIndex) { }

        /// <summary>
        /// True while the tutorial yes/no prompt is open; key input then goes only to that panel.
        /// </summary>
        private bool IsShowYesNo;

        /// <summary>
        /// Set when the prompt is answered yes, so CloseScene opens the tutorial instead of the
        /// selected entry.
        /// </summary>
        private bool IsTutorial;

        /// <summary>
        /// Set by the cancel key; it sends CloseScene back to the title and keeps DrawWait on the
        /// ordinary highlight instead of the pressed one.
        /// </summary>
        private bool IsCancel;

        private int SelectedIndex = GameMenuIndex;

        private readonly KeyInfoMessagePanel KeyInfoPanel = new KeyInfoMessagePanel(
            $"{KeyManager.MenuUp}{KeyManager.MenuDown}{KeyManager.MenuLeft}{KeyManager.MenuRight} カーソル移動\n" +
            $"{KeyManager.OK} 決定  {KeyManager.Cancel} 戻る"
        );

        /// <summary>
        /// Detail text for each entry, indexed by the constants above and shown in the bottom
        /// panel.
        /// </summary>
        private readonly string[] MenuItemDetailTexts = new string[]
        {
            "ゲームメニューに移動します。",
            "プレイヤーが投稿した記録をランキング形式で閲覧します。",
            "インターネットを通じて他のプレイヤーと対戦します。",
            "これまでのプレイに関する様々な記録を閲覧します。",
            "ゲームの操作や背景等の設定を行います。",
            "ゲームの遊び方や各モードのルールの説明を確認します。"
        };

        private readonly DxImage BackImage = DxResources.MenuBackImage.Clone();

        private readonly DxImage MenuTitleImage = DxResources.WhiteMenuItem.Clone();
        private readonly DxString MenuTitleText = new DxString("メインメニュー", DxStringSize.Default);

        private readonly DxImage MenuImage = DxResources.LargeMenuImage.Clone();

        /// <summary>
        /// Background cell for each entry, each a separate clone of MenuImage made in the
        /// constructor.
        /// </summary>
        private readonly DxImage[] MenuImages = new DxImage[6];

        /// <summary>
        /// Unselected label image for each entry, indexed by the constants above.
        /// </summary>
        private readonly DxImage[] MenuTextImages = new DxImage[6];

        private readonly DxImage SelectMenuImage = DxResources.LargeSelectMenuImage.Clone();
        private readonly DxImage PressMenuImage = DxResources.LargePressMenuImage.Clone();

        /// <summary>
        /// Selected label for each entry; only the one at SelectedIndex is drawn, over its cell.
        /// </summary>
        private readonly DxImage[] SelectMenuTextImages = new DxImage[6];

        private readonly DxImage GameMenuImage = DxResources.GameMenuImage.Clone();
        private readonly DxImage SelectGameMenuImage = DxResources.SelectGameMenuImage.Clone();
        private readonly DxImage OnlineRankingImage = DxResources.OnlineRankingImage.Clone();
        private readonly DxImage SelectOnlineRankingImage = DxResources.SelectOnlineRankingImage.Clone();
        private readonly DxImage OnlineMatchImage = DxResources.OnlineMatchImage.Clone();
        private readonly DxImage SelectOnlineMatchImage = DxResources.SelectOnlineMatchImage.Clone();
        private readonly DxImage CollectionImage = DxResources.CollectionImage.Clone();
        private readonly DxImage SelectCollectionImage = DxResources.SelectCollectionImage.Clone();
        private readonly DxImage OptionImage = DxResources.OptionImage.Clone();
        private readonly DxImage SelectOptionImage = DxResources.SelectOptionImage.Clone();
        private readonly DxImage HelpImage = DxResources.HelpImage.Clone();
        private readonly DxImage SelectHelpImage = DxResources.SelectHelpImage.Clone();

        private readonly MessagePanel Panel = new MessagePanel();

        private readonly YesNoPanel YesNo = new YesNoPanel();

        private readonly DxSound CursorMoveSound = DxResources.CursorMoveSound.Clone();
        private readonly DxSound SelectItemSound = DxResources.SelectItemSound.Clone();
        private readonly DxSound CancelSound = DxResources.PauseSound.Clone();

        public MainMenuScene(int selectedIndex)
        {
            // Must be 0 to 5, because SetSelectItem indexes the per-entry arrays with it without a
            // range check.
            SelectedIndex = selectedIndex;

            MenuTitleText.DrawingArea = new Rectangle(0, 0, MenuTitleImage.Width, MenuTitleImage.Height);
            MenuTitleText.SetMiddle(15);
            MenuTitleText.StringColor = DxColor.Black;

            // The left column starts one and a half title heights down: for a title 40 pixels
            // tall, the first entry sits at y 60, and each following entry sits directly below the
            // one before.
            GameMenuImage.Location = new Point(0, MenuTitleImage.Height + (MenuTitleImage.Height / 2));
            OnlineRankingImage.Location = new Point(0, GameMenuImage.Y + GameMenuImage.Height);
            OnlineMatchImage.Location = new Point(0, OnlineRankingImage.Y + OnlineRankingImage.Height);

            // The right column starts at half the window width and lines up with the first row of
            // the left column.
            CollectionImage.Location = new Point(Program.WindowSize.Width / 2, GameMenuImage.Y);
            OptionImage.Location = new Point(CollectionImage.X, CollectionImage.Y + CollectionImage.Height);
            HelpImage.Location = new Point(OptionImage.X, OptionImage.Y + OptionImage.Height);

            MenuTextImages[GameMenuIndex] = GameMenuImage;
            MenuTextImages[OnlineRankingIndex] = OnlineRankingImage;
            MenuTextImages[OnlineMatchIndex] = OnlineMatchImage;
            MenuTextImages[CollectionIndex] = CollectionImage;
            MenuTextImages[OptionIndex] = OptionImage;
            MenuTextImages[HelpIndex] = HelpImage;

            SelectMenuTextImages[GameMenuIndex] = SelectGameMenuImage;
            SelectMenuTextImages[OnlineRankingIndex] = SelectOnlineRankingImage;
            SelectMenuTextImages[OnlineMatchIndex] = SelectOnlineMatchImage;
            SelectMenuTextImages[CollectionIndex] = SelectCollectionImage;
            SelectMenuTextImages[OptionIndex] = SelectOptionImage;
            SelectMenuTextImages[HelpIndex] = SelectHelpImage;

            // Each entry gets its own cell clone at its label's position, and the selected label
            // is moved there too, so cell, label and selected label overlap exactly.
            for (int i = 0; i < MenuImages.Length; i++)
            {
                DxImage img = MenuImage.Clone();

                img.Location = MenuTextImages[i].Location;

                MenuImages[i] = img;

                SelectMenuTextImages[i].Location = img.Location;
            }

            // Anchors the detail panel to the bottom edge of the window.
            Panel.Panel.Location = new Point(0, Program.WindowSize.Height - Panel.Panel.Height);

            // The prompt is shown only while the tutorial setting is false.
            IsShowYesNo = !Settings.Default.BasicRuleTutorial;

            if (IsShowYesNo)
            {
                YesNo.SetMessageText("ゲームのチュートリアルを見ますか？\n（チュートリアルは［ヘルプ］からいつでも確認できます。）");

                YesNo.YesText = "見る";

                YesNo.NoText = "スキップ";

                YesNo.IsYes = true;
            }

            // Places the highlight and detail text for the starting index.
            SetSelectItem();
        }

        /// <summary>
        /// Moves both highlight frames onto the selected cell and shows that entry's detail text;
        /// called after every cursor change.
        /// </summary>
        private void SetSelectItem()
        {
            SelectMenuImage.Location = MenuImages[SelectedIndex].Location;
            PressMenuImage.Location = MenuImages[SelectedIndex].Location;

            Panel.SetMessageText(MenuItemDetailTexts[SelectedIndex]);
        }

        protected override void DrawWait()
        {
            // Drawn from back to front: background, title, key help, cells and labels, then the
            // highlight, the selected label, the detail panel, and the prompt on top.
            BackImage.Draw();
            MenuTitleImage.Draw();
            MenuTitleText.Draw();
            KeyInfoPanel.Draw();

            Array.ForEach(MenuImages, img => img.Draw());
            Array.ForEach(MenuTextImages, img => img.Draw());

            // The pressed frame shows only during a scene change started by OK; cancel and
            // tutorial transitions keep the ordinary highlight.
            if (IsSceneChanging && !IsCancel && !IsTutorial)
            {
                PressMenuImage.Draw();
            }
            else
            {
                SelectMenuImage.Draw();
            }
            SelectMenuTextImages[SelectedIndex].Draw();

            Panel.Draw();

            if (IsShowYesNo)
            {
                YesNo.Draw();
            }
        }

        protected override void CheckKey()
        {
            // While the prompt is open, menu keys are ignored and nothing below runs.
            if (IsShowYesNo)
            {
                YesNo.CheckKey();

                // On close, a yes answer starts the scene change toward the tutorial; a no answer
                // just leaves the menu active.
                if (YesNo.IsClose)
                {
                    IsShowYesNo = false;
                    IsSceneChanging = YesNo.IsYes;
                    IsTutorial = YesNo.IsYes;
                    return;
                }

                // While the prompt stays open, each call records the tutorial as offered and saves
                // the setting, so a MainMenuScene constructed later does not show the prompt
                // again.
                Settings set = Settings.Default;
                set.BasicRuleTutorial = true;
                set.Save();

                return;
            }

            // OK is checked first, so it wins over any held direction or cancel key in the same
            // call.
            if (KeyManager.OK.IsNewPress)
            {
                ChangeScene();
                IsSceneChanging = true;
                SelectItemSound.Play();
            }
            else if (KeyManager.MenuDown.IsKeepPress && !KeyManager.MenuUp.IsPress)
            {
                // Down moves within a column, 0 to 1 to 2 and 3 to 4 to 5; on the bottom row it
                // returns with no sound. A direction counts only when its opposite is not pressed,
                // so holding up and down together moves nothing.
                if (SelectedIndex == GameMenuIndex)
                {
                    SelectedIndex = OnlineRankingIndex;
                }
                else if (SelectedIndex == OnlineRankingIndex)
                {
                    SelectedIndex = OnlineMatchIndex;
                }
                else if (SelectedIndex == CollectionIndex)
                {
                    SelectedIndex = OptionIndex;
                }
                else if (SelectedIndex == OptionIndex)
                {
                    SelectedIndex = HelpIndex;
                }
                else
                {
                    // Because the branches are exclusive, a held direction at an edge still skips
                    // the cancel check further down in this call.
                    return;
                }
                CursorMoveSound.Play();
                SetSelectItem();
            }
            else if (KeyManager.MenuUp.IsKeepPress && !KeyManager.MenuDown.IsPress)
            {
                // Up mirrors down; on the top row, entry 0 or 3, it returns with no sound.
                if (SelectedIndex == OnlineRankingIndex)
                {
                    SelectedIndex = GameMenuIndex;
                }
                else if (SelectedIndex == OnlineMatchIndex)
                {
                    SelectedIndex = OnlineRankingIndex;
                }
                else if (SelectedIndex == OptionIndex)
                {
                    SelectedIndex = CollectionIndex;
                }
                else if (SelectedIndex == HelpIndex)
                {
                    SelectedIndex = OptionIndex;
                }
                else
                {
                    return;
                }
                CursorMoveSound.Play();
                SetSelectItem();
            }
            else if (KeyManager.MenuRight.IsKeepPress && !KeyManager.MenuLeft.IsPress)
            {
                // Right maps each left-column row to the same row on the right (0 to 3, 1 to 4, 2
                // to 5); from the right column it returns.
                if (SelectedIndex == GameMenuIndex)
                {
                    SelectedIndex = CollectionIndex;
                }
                else if (SelectedIndex == OnlineRankingIndex)
                {
                    SelectedIndex = OptionIndex;
                }
                else if (SelectedIndex == OnlineMatchIndex)
                {
                    SelectedIndex = HelpIndex;
                }
                else
                {
                    return;
                }
                CursorMoveSound.Play();
                SetSelectItem();
            }
            else if (KeyManager.MenuLeft.IsKeepPress && !KeyManager.MenuRight.IsPress)
            {
                // Left reverses that mapping: 3 to 0, 4 to 1, 5 to 2.
                if (SelectedIndex == CollectionIndex)
                {
                    SelectedIndex = GameMenuIndex;
                }
                else if (SelectedIndex == OptionIndex)
                {
                    SelectedIndex = OnlineRankingIndex;
                }
                else if (SelectedIndex == HelpIndex)
                {
                    SelectedIndex = OnlineMatchIndex;
                }
                else
                {
                    return;
                }
                CursorMoveSound.Play();
                SetSelectItem();
            }
            else if (KeyManager.Cancel.IsNewPress)
            {
                // Cancel is reached only when OK was not pressed and no direction branch was
                // taken.
                ChangeScene();
                IsSceneChanging = true;
                IsCancel = true;
                CancelSound.Play();
            }
        }

        /// <summary>
        /// Chooses the next scene: cancel comes first, then the tutorial, then the entry at
        /// SelectedIndex.
        /// </summary>
        public override void CloseScene()
        {
            if (IsCancel)
            {
                NextScene = new TitleScene();
                // The menu music is stopped here only when leaving for the title screen.
                MenuBackgroundMusic.Stop();
            }
            else if (IsTutorial)
            {
                NextScene = new HelpBasicRuleScene(true);
            }
            else
            {
                switch (SelectedIndex)
                {
                    case GameMenuIndex:
                        NextScene = new GameMenuScene();
                        break;
                    case OnlineRankingIndex:
                        NextScene = new OnlineRankingScene();
                        break;
                    case OnlineMatchIndex:

                        // The online match scene is built first so its EnabledPlayerName can be
                        // checked; when that is false, a fresh main menu with the cursor on the
                        // online match entry takes its place.
                        OnlineMatchMenuScene scene = new OnlineMatchMenuScene();
                        if (scene.EnabledPlayerName)
                        {
                            NextScene = scene;
                        }
                        else
                        {
                            NextScene = new MainMenuScene(OnlineMatchIndex);
                        }
                        break;
                    case CollectionIndex:
                        NextScene = new CollectionMenuScene();
                        break;
                    case OptionIndex:
                        NextScene = new OptionMenuScene();
                        break;
                    case HelpIndex:
                        NextScene = new HelpMenuScene();
                        break;
                }
            }
        }
    }
}
