/*
 * Builds and runs the settings menu for a CPU match: the constructor lays out one name/value row
 * per entry of MatchRuleSetting.ToArray(), then a Cancel and a Start button above the message
 * panel. SelectedIndex 0 to 5 addresses setting rows and 6 and 7 the Cancel and Start buttons.
 * Each frame CheckKey handles at most one key action: it moves SelectedIndex and calls
 * SetSelectedItem, steps a value through ChangeSetting, or sets IsSceneChanging. SetSelectedItem
 * and ChangeSetting both end in SetRule, which rewrites the selected row's value text and the
 * panel description. DrawWait renders the current state, and CloseScene chooses the next scene
 * from the page flags and SelectedIndex.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DxLibDLL;
using Kowaris_ex.DxUtility;
using Kowaris_ex.Game.MatchGame;
using Kowaris_ex.KeyInput;
using Kowaris_ex.Prameters;

namespace Kowaris_ex.Secenes.MenuScenes.Game
{
    internal class CpuMatchMenuScene : FadeScene
    {
        #region CANVAS

        private readonly DxImage BackImage = DxResources.WhiteBackImage.Clone();

        private readonly DxImage MenuTitleImage = DxResources.GrayMenuImage.Clone();
        private readonly DxString MenuTitleText = new DxString("CPU対戦", DxStringSize.Default);

        /// <summary>
        /// Translucent band behind the selected setting row; SetSelectedItem moves it and DrawWait
        /// draws it only while a setting row is selected.
        /// </summary>
        private readonly DxRectangle SettingSelectRect = new DxRectangle();
        /// <summary>
        /// The coloured arrows are single images that SetSelectedItem moves onto the selected row's
        /// gray arrows; the gray ones are cloned once per row in the constructor.
        /// </summary>
        private readonly DxImage LeftArrow = DxResources.LeftArrow.Clone();
        private readonly DxImage GrayLeftArrow = DxResources.GrayLeftArrow.Clone();
        private readonly DxImage RightArrow = DxResources.RightArrow.Clone();
        private readonly DxImage GrayRightArrow = DxResources.GrayRightArrow.Clone();

        private readonly DxSound CursorMoveSound = DxResources.CursorMoveSound.Clone();
        private readonly DxSound SelectItemSound = DxResources.SelectItemSound.Clone();
        private readonly DxSound SubSelectSound = DxResources.SubSelectSound.Clone();

        private readonly DxImage MenuItemImage = DxResources.MenuItemImage.Clone();

        private readonly DxString CancelText = new DxString("戻る", DxStringSize.Default);
        private readonly DxString StartText = new DxString("ゲームスタート", DxStringSize.Default);

        private readonly DxImage SelectMenuItem = DxResources.SelectMenuItemImage.Clone();
        /// <summary>
        /// Copy of the selected button's caption, drawn over the highlighted or pressed button
        /// image; SetSelectedItem fills in its position and string.
        /// </summary>
        private readonly DxString SelectMenuItemText = new DxString(DxStringSize.Default);

        /// <summary>
        /// Marker beside the selected row or button; DrawWait rotates it each frame by RotateNum.
        /// </summary>
        private readonly DxImage SelectIconImage = DxResources.SelectIconImage.Clone();

        private readonly DxImage PressMenuItemImage = DxResources.PressMenuItemImage.Clone();

        private readonly MessagePanel Panel = new MessagePanel();
        private readonly GameKeyInfoView GameKey = new GameKeyInfoView();

        private readonly KeyInfoMessagePanel KeyInfoPanel = new KeyInfoMessagePanel(
            $"{KeyManager.MenuUp}{KeyManager.MenuDown} カーソル移動  " +
            $"{KeyManager.OK} 決定\n" +
            $"{KeyManager.Option} キー操作表示  " +
            $"{KeyManager.MenuLeft}{KeyManager.MenuRight} 設定変更\n" +
            $"{KeyManager.Cancel} 戻る");

        /// <summary>
        /// SetRule reads the rule and mode names and descriptions from this object right after
        /// ChangeSetting steps ParamArray entries, and CloseScene hands this same object to
        /// CpuMatchGameScene.
        /// </summary>
        readonly CpuMatchRuleSettings MatchRuleSetting;
        /// <summary>
        /// Rows are indexed in this array's order, so row i on screen, ParamArray[i],
        /// SettingItemTexts[i], SettingValueTexts[i] and the gray arrows [i] all belong together.
        /// </summary>
        readonly Param[] ParamArray;

        readonly DxImage[] GrayLeftArrows;
        readonly DxImage[] GrayRightArrows;
        readonly DxString[] SettingItemTexts;
        readonly DxString[] SettingValueTexts;

        readonly DxImage CancelMenuItem;
        readonly DxImage StartMenuItem;

        /// <summary>
        /// Rotation angle of the selection marker in degrees, advanced by 6 each drawn frame and
        /// wrapped with % 360, so 354 goes to 0.
        /// </summary>
        int RotateNum;
        int SelectedIndex;
        /// <summary>
        /// While true, the key-layout overlay is drawn on top and CheckKey only watches for the
        /// keys that close it.
        /// </summary>
        bool ControlViewVisible;

        #endregion CANVAS

        /// <summary>
        /// Starts from a new CpuMatchRuleSettings when no settings are passed in.
        /// </summary>
        public CpuMatchMenuScene() : this(new CpuMatchRuleSettings()) { }

        public CpuMatchMenuScene(CpuMatchRuleSettings matchRuleSetting)
        {
            MatchRuleSetting = matchRuleSetting;

            MenuTitleText.DrawingArea = new Rectangle(default, MenuTitleImage.Size);
            MenuTitleText.SetMiddle(15);

            // Anchors the message panel to the bottom edge of the window; the buttons are later
            // placed just above it.
            Panel.Panel.Location = new Point(0, Program.WindowSize.Height - Panel.Panel.Height);

            // Rows start just below the title, so row i sits at y = height * (i + 1); for a title
            // 60 pixels high, row 2 would start at y = 180.
            int padding = MenuTitleImage.Height;
            int height = MenuTitleImage.Height;

            SettingSelectRect.Alpha = 76;
            SettingSelectRect.Size = new Size(Program.WindowSize.Width, height);
            SettingSelectRect.RectangleColor = DxColor.Blue;

            ParamArray = MatchRuleSetting.ToArray();

            SettingItemTexts = new DxString[ParamArray.Length];
            SettingValueTexts = new DxString[ParamArray.Length];

            GrayLeftArrows = new DxImage[ParamArray.Length];
            GrayRightArrows = new DxImage[ParamArray.Length];

            for (int i = 0; i < ParamArray.Length; i++)
            {
                // The name fills the left half of the window and the value the right half of the
                // same row.
                Rectangle nameArea = new Rectangle(0, height * i + padding, Program.WindowSize.Width / 2, height);

                var valueArea = new Rectangle(
                    nameArea.Width, nameArea.Y, nameArea.Width, height);

                string valueString;
                DxColor stringColor = DxColor.Black;

                // Rows 0 and 2 show names looked up from the settings, while every other row shows
                // the parameter's own ValueToString.
                switch (i)
                {
                    case 0:
                        valueString = MatchRuleSetting.GetRuleName();
                        break;

                    case 1:
                        // Row 1 is drawn gray unless the rule is LineRace; CheckKey also skips
                        // over row 1 in that case, and SetRule recolours it whenever row 0
                        // changes.
                        stringColor = MatchRuleSetting.GetRule() == MatchRule.LineRace ? DxColor.Black : DxColor.Gray;
                        valueString = ParamArray[i].ValueToString;
                        break;

                    case 2:
                        valueString = MatchRuleSetting.GetModeName();
                        break;

                    default:
                        valueString = ParamArray[i].ValueToString;
                        break;
                }

                SettingItemTexts[i] = new DxString(ParamArray[i].Name, DxStringSize.Default)
                {
                    DrawingArea = nameArea,
                    StringColor = stringColor,
                };
                SettingItemTexts[i].SetMiddleCenter();

                SettingValueTexts[i] = new DxString(valueString, DxStringSize.Default)
                {
                    DrawingArea = valueArea,
                    StringColor = stringColor,
                };
                SettingValueTexts[i].SetMiddleCenter();

                // Each row gets its own gray arrow clones, placed 30 pixels inside the left and
                // right edges of the value area.
                GrayLeftArrows[i] = GrayLeftArrow.Clone();
                GrayLeftArrows[i].DrawingArea = valueArea;
                GrayLeftArrows[i].SetMiddle(valueArea.X + 30);

                GrayRightArrows[i] = GrayRightArrow.Clone();
                GrayRightArrows[i].DrawingArea = valueArea;
                GrayRightArrows[i].SetMiddle(valueArea.Right - GrayRightArrow.Width - 30);
            }

            // Cancel sits at the left edge directly above the panel, and Start sits immediately to
            // its right on the same line.
            CancelMenuItem = MenuItemImage.Clone();
            CancelMenuItem.Location = new Point(0, Panel.Panel.Y - CancelMenuItem.Height);
            CancelText.DrawingArea = new Rectangle(CancelMenuItem.Location, CancelMenuItem.Size);
            CancelText.SetMiddleCenter();

            StartMenuItem = MenuItemImage.Clone();
            StartMenuItem.Location = new Point(CancelMenuItem.Width, CancelMenuItem.Y);
            StartText.DrawingArea = new Rectangle(StartMenuItem.Location, StartMenuItem.Size);
            StartText.SetMiddleCenter();

            SelectMenuItemText.StringColor = DxColor.Black;

            // SelectedIndex is still 0 here, so the highlight starts on the first row and the
            // panel shows that row's description.
            SetSelectedItem();
        }

        /// <summary>
        /// Moves every selection visual to SelectedIndex. A setting row gets the band, the marker
        /// and the coloured arrows, then SetRule fills the value and description. A button gets the
        /// highlight and pressed images, a copy of its caption and a fixed panel message.
        /// </summary>
        void SetSelectedItem()
        {
            switch (SelectedIndex)
            {
                case 0:
                case 1:
                case 2:
                case 3:
                case 4:
                case 5:
                    // Only the row's Y is needed because the band always spans the full window
                    // width.
                    SettingSelectRect.Location = new Point(0, SettingItemTexts[SelectedIndex].DrawingArea.Y);

                    SelectIconImage.DrawingArea = SettingItemTexts[SelectedIndex].DrawingArea;
                    SelectIconImage.SetMiddle(15);

                    LeftArrow.Location = GrayLeftArrows[SelectedIndex].Location;
                    RightArrow.Location = GrayRightArrows[SelectedIndex].Location;

                    SetRule();
                    return;

                case 6:
                    SelectMenuItem.Location = CancelMenuItem.Location;
                    PressMenuItemImage.Location = CancelMenuItem.Location;
                    SelectMenuItemText.Location = CancelText.Location;
                    SelectMenuItemText.DrawingString = CancelText.DrawingString;
                    Panel.SetMessageText("ゲームメニューに戻ります。");

                    SelectIconImage.DrawingArea = CancelText.DrawingArea;
                    // For buttons, the marker is placed 15 pixels inside the button's left edge.
                    SelectIconImage.SetMiddle(SelectIconImage.DrawingArea.X + 15);
                    break;

                case 7:
                    SelectMenuItem.Location = StartMenuItem.Location;
                    PressMenuItemImage.Location = StartMenuItem.Location;
                    SelectMenuItemText.Location = StartText.Location;
                    SelectMenuItemText.DrawingString = StartText.DrawingString;
                    Panel.SetMessageText("ゲームを開始します。");

                    SelectIconImage.DrawingArea = StartText.DrawingArea;
                    SelectIconImage.SetMiddle(SelectIconImage.DrawingArea.X + 15);
                    break;
            }
        }

        /// <summary>
        /// Steps the selected parameter by one unit in the requested direction. At the bound it
        /// returns silently, with no refresh and no sound. CheckKey calls it only while a setting
        /// row is selected.
        /// </summary>
        void ChangeSetting(bool isIncrement)
        {
            Param param = ParamArray[SelectedIndex];

            if (isIncrement)
            {
                if (param.IsMaxValue)
                {
                    return;
                }

                param.Increment();
            }
            else
            {
                if (param.IsMinValue)
                {
                    return;
                }

                param.Decrement();
            }

            // Refreshes the value text, and for row 0 the colour of row 1, before the sound plays,
            // so the change shows in the next drawn frame.
            SetRule();

            SubSelectSound.Play();
        }

        /// <summary>
        /// Rebuilds the selected row's value text and the panel description. Row 0 adds the rule
        /// description and recolours row 1, row 2 adds the mode description, and other rows show
        /// only the parameter's ParamArray description.
        /// </summary>
        void SetRule()
        {
            DxString valueText = SettingValueTexts[SelectedIndex];
            var description = ParamArray[SelectedIndex].Description;

            if (SelectedIndex == 0)
            {
                valueText.DrawingString = MatchRuleSetting.GetRuleName();
                description += "\n" + MatchRuleSetting.GetRuleDescription();

                // Row 1's colour follows the rule now held in ParamArray[0], matching the rule
                // CheckKey uses to skip row 1.
                DxColor color = (MatchRule)ParamArray[0].Value == MatchRule.LineRace
                    ? DxColor.Black : DxColor.Gray;

                SettingItemTexts[1].StringColor = color;
                SettingValueTexts[1].StringColor = color;
            }
            else if (SelectedIndex == 2)
            {
                valueText.DrawingString = MatchRuleSetting.GetModeName();
                description += "\n" + MatchRuleSetting.GetModeDescription();
            }
            else
            {
                valueText.DrawingString = ParamArray[SelectedIndex].ValueToString;
            }

            // Re-centres the text because the new string can have a different width than the old
            // one.
            valueText.SetMiddleCenter();

            Panel.SetMessageText(description);
        }

        /// <summary>
        /// Draws in back-to-front order: background, title, key help, selection band, gray arrows,
        /// row texts, buttons, then the selection overlays, the message panel and finally the
        /// key-layout overlay on top.
        /// </summary>
        protected override void DrawWait()
        {
            BackImage.Draw();

            MenuTitleImage.Draw();
            MenuTitleText.Draw();

            KeyInfoPanel.Draw();

            if (SelectedIndex < ParamArray.Length)
            {
                SettingSelectRect.DrawAlpha();
            }

            Array.ForEach(GrayLeftArrows, img => img.Draw());
            Array.ForEach(GrayRightArrows, img => img.Draw());

            Array.ForEach(SettingItemTexts, text => text.Draw());
            Array.ForEach(SettingValueTexts, text => text.Draw());

            CancelMenuItem.Draw();
            CancelText.Draw();

            StartMenuItem.Draw();
            StartText.Draw();

            switch (SelectedIndex)
            {
                case 0:
                case 1:
                case 2:
                case 3:
                case 4:
                case 5:
                    // A coloured arrow covers the gray one only in a direction where the value can
                    // still move, so at the minimum just the gray left arrow shows.
                    Param param = ParamArray[SelectedIndex];

                    if (!param.IsMinValue)
                    {
                        LeftArrow.Draw();
                    }

                    if (!param.IsMaxValue)
                    {
                        RightArrow.Draw();
                    }
                    break;

                case 6:
                case 7:
                    // While leaving through OK or Cancel, the pressed button image replaces the
                    // highlight; a page switch keeps the normal highlight.
                    if (IsSceneChanging && !IsLeftPage && !IsRightPage)
                    {
                        PressMenuItemImage.Draw();
                    }
                    else
                    {
                        SelectMenuItem.Draw();
                    }

                    SelectMenuItemText.Draw();
                    break;
            }

            // The marker stops rotating once a button starts the scene change, but keeps turning
            // during a page switch.
            if (!(IsSceneChanging && !IsLeftPage && !IsRightPage))
            {
                SelectIconImage.Rotate(RotateNum);
                RotateNum = (RotateNum + 6) % 360;
            }

            Panel.Draw();
            if (ControlViewVisible)
            {
                GameKey.DrawWait();
            }
        }

        /// <summary>
        /// Set by the page keys in CheckKey and read by DrawWait and CloseScene to tell a page
        /// switch apart from leaving through a button.
        /// </summary>
        bool IsLeftPage;
        bool IsRightPage;

        /// <summary>
        /// Checks keys in a fixed priority order: overlay close, overlay open, OK, Down, Up, fast
        /// Left/Right on rows, Left/Right on buttons, page keys, then Cancel. Every handled branch
        /// returns, so at most one action happens per frame.
        /// </summary>
        protected override void CheckKey()
        {
            // While the overlay is open, any other key is ignored until OK, Cancel or Option
            // closes it.
            if (ControlViewVisible)
            {
                if (KeyManager.OK.IsNewPress
                    || KeyManager.Cancel.IsNewPress
                    || KeyManager.Option.IsNewPress)
                {
                    ControlViewVisible = false;
                    SubSelectSound.Play();
                }

                return;
            }

            if (KeyManager.Option.IsNewPress)
            {
                ControlViewVisible = true;
                SubSelectSound.Play();
                return;
            }

            // OK on a setting row returns before the sound, so nothing happens and nothing plays;
            // only buttons 6 and 7 start the scene change.
            if (KeyManager.OK.IsNewPress)
            {
                switch (SelectedIndex)
                {
                    case 6:
                        ChangeScene();
                        IsSceneChanging = true;
                        break;

                    case 7:
                        ChangeScene();
                        IsSceneChanging = true;
                        break;

                    default:
                        return;
                }

                SelectItemSound.Play();
                return;
            }

            // Down is ignored while Up is also held; Up uses the mirror-image check.
            if (KeyManager.MenuDown.IsKeepPress && !KeyManager.MenuUp.IsPress)
            {
                switch (SelectedIndex)
                {
                    case 0:
                        // When the rule is not LineRace, this extra step skips row 1, so Down from
                        // row 0 lands on row 2.
                        if ((MatchRule)ParamArray[0].Value != MatchRule.LineRace)
                        {
                            SelectedIndex++;
                        }

                        SelectedIndex++;
                        break;

                    case 1:
                    case 2:
                    case 3:
                    case 4:
                        SelectedIndex++;
                        break;

                    // Down from the last row goes to Start (7), passing over Cancel, and either
                    // button wraps back to row 0.
                    case 5:
                        SelectedIndex = 7;
                        break;

                    case 6:
                    case 7:
                        SelectedIndex = 0;
                        break;
                }

                SetSelectedItem();
                CursorMoveSound.Play();
                return;
            }

            if (KeyManager.MenuUp.IsKeepPress && !KeyManager.MenuDown.IsPress)
            {
                switch (SelectedIndex)
                {
                    // Up from the first row wraps to Start, Up from row 2 skips row 1 unless the
                    // rule is LineRace, and Up from Start returns to row 5.
                    case 0:
                        SelectedIndex = 7;
                        break;

                    case 2:
                        if ((MatchRule)ParamArray[0].Value != MatchRule.LineRace)
                        {
                            SelectedIndex--;
                        }

                        SelectedIndex--;
                        break;

                    case 1:
                    case 3:
                    case 4:
                    case 5:
                    case 6:
                        SelectedIndex--;
                        break;

                    case 7:
                        SelectedIndex = 5;
                        break;
                }

                SetSelectedItem();
                CursorMoveSound.Play();
                return;
            }

            // On setting rows, Left and Right use the fast repeat to step values. On buttons these
            // two checks fail and control falls to the next branch, which toggles between Cancel
            // and Start.
            if (KeyManager.MenuLeft.IsKeepPressFast && !KeyManager.MenuRight.IsPress && SelectedIndex < ParamArray.Length)
            {
                ChangeSetting(false);
                return;
            }

            if (KeyManager.MenuRight.IsKeepPressFast && !KeyManager.MenuLeft.IsPress && SelectedIndex < ParamArray.Length)
            {
                ChangeSetting(true);
                return;
            }

            if (KeyManager.MenuLeft.IsKeepPress && !KeyManager.MenuRight.IsPress ||
                KeyManager.MenuRight.IsKeepPress && !KeyManager.MenuLeft.IsPress)
            {
                if (SelectedIndex == 6)
                {
                    SelectedIndex = 7;
                }
                else if (SelectedIndex == 7)
                {
                    SelectedIndex = 6;
                }
                else
                {
                    // A setting row reaches here when the fast repeat did not fire this frame, and
                    // nothing happens.
                    return;
                }

                SetSelectedItem();
                CursorMoveSound.Play();
                return;
            }

            // The page keys set only a flag and IsSceneChanging; CloseScene later picks the
            // neighbouring menu from the flag.
            if (KeyManager.MenuPageLeft.IsNewPress)
            {
                IsLeftPage = true;
                IsSceneChanging = true;
                SelectItemSound.Play();
                return;
            }

            if (KeyManager.MenuPageRight.IsNewPress)
            {
                IsRightPage = true;
                IsSceneChanging = true;
                SelectItemSound.Play();
                return;
            }

            if (KeyManager.Cancel.IsNewPress)
            {
                // Moves the selection to Cancel first so that DrawWait shows the pressed Cancel
                // button and CloseScene returns to the game menu.
                SelectedIndex = 6;
                SetSelectedItem();
                ChangeScene();
                IsSceneChanging = true;
                SelectItemSound.Play();
                return;
            }
        }

        /// <summary>
        /// Page flags are checked before SelectedIndex, so a page switch wins whatever is selected.
        /// Index 6 returns to the game menu with its CPU-match entry preselected, and any other
        /// index starts the match and stops the menu music.
        /// </summary>
        public override void CloseScene()
        {
            if (IsLeftPage)
            {
                NextScene = new TrainingMenuScene();
                return;
            }
            if (IsRightPage)
            {
                NextScene = new ScoreAttackMenuScene();
                return;
            }

            if (SelectedIndex == 6)
            {
                NextScene = new GameMenuScene(GameMenuScene.CpuMatchIndex);
            }
            else
            {
                NextScene = new CpuMatchGameScene(MatchRuleSetting);
                MenuBackgroundMusic.Stop();
            }
        }
    }
}
