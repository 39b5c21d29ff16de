/*
 * Implements the display-settings menu scene. The constructor reads saved values from the
 * application settings into parameter objects, starts a settings-mode GameManager as a live
 * preview, and lays out nine rows: rows 0 and 2 to 6 are adjustable settings with arrows and value
 * text, and rows 1, 7 and 8 are buttons. CheckKey moves the cursor and changes values, pushing
 * shading changes into the preview game at once, while DrawWait renders the background, the
 * preview and the menu. SetSelectedItem must run after every change of SelectedIndex so the
 * highlight, arrows and text follow the cursor. Leaving the scene saves the settings first, and
 * CloseScene then picks the next scene from IsOpenList.
 */
using Kowaris_ex.DxUtility;
using Kowaris_ex.Game;
using Kowaris_ex.KeyInput;
using Kowaris_ex.Prameters;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using AppSettings = Kowaris_ex.Properties.Settings;

namespace Kowaris_ex.Secenes.MenuScenes.Options
{
    internal class DisplayMenuScene : FadeScene
    {
        //ブロックプールの表示位置
        private static Point BlockPoolOrigin = new Point(220, 70);

        /// <summary>
        /// Shared background object; the constructor reconfigures it, and this scene writes into it
        /// the default image chosen in row 0.
        /// </summary>
        private readonly BackgroundImage BackImage = BackgroundImage.BackImage;

        //画像データ
        private readonly DxImage[] DefaultBackImages;

        /// <summary>
        /// One entry per menu row, holding a button image for rows 1, 7 and 8 and null for setting
        /// rows, which is why DrawWait draws it with a null-conditional call.
        /// </summary>
        private readonly DxImage[] MenuItemImages;

        //メニュータイトルの画像
        private readonly DxImage MenuTitleImage = DxResources.GrayMenuImage.Clone();

        /// <summary>
        /// White overlay covering the whole window at alpha 127, drawn between the preview and the
        /// menu so the menu stays readable over the game.
        /// </summary>
        private readonly DxRectangle FilterRect = new DxRectangle();

        private readonly DxImage MenuItemImage = DxResources.MenuItemImage.Clone();

        //メニューから選ばれているアイテム
        private readonly DxImage SelectMenuItem = DxResources.SelectMenuItemImage.Clone();

        /// <summary>
        /// Drawn over the selected button row instead of SelectMenuItem once IsPress is set, so the
        /// chosen button appears pressed while the scene fades out.
        /// </summary>
        private readonly DxImage PressMenuItemImage = DxResources.PressMenuItemImage.Clone();

        private readonly DxImage SelectIconImage = DxResources.SelectIconImage.Clone();

        private readonly DxSound CursorMoveSound = DxResources.CursorMoveSound.Clone();

        private readonly DxSound SelectItemSound = DxResources.SelectItemSound.Clone();

        private readonly DxSound SubSelectSound = DxResources.SubSelectSound.Clone();

        private readonly DxSound CancelSound = DxResources.PauseSound.Clone();

        /// <summary>
        /// Only one colored arrow exists per side; SetSelectedItem moves it onto the selected
        /// setting row, and DrawWait hides it when that value is already at its limit.
        /// </summary>
        private readonly DxImage LeftArrow = DxResources.LeftArrow.Clone();

        private readonly DxImage GrayLeftArrow = DxResources.GrayLeftArrow.Clone();

        /// <summary>
        /// Gray arrows, one per setting row, in the same order as SettingTexts; index 0 belongs to
        /// menu row 0 and index k to menu row k+1 for k from 1 to 5.
        /// </summary>
        private readonly List<DxImage> GrayLeftArrows = new List<DxImage>();

        private readonly DxImage RightArrow = DxResources.RightArrow.Clone();

        private readonly DxImage GrayRightArrow = DxResources.GrayRightArrow.Clone();

        private readonly List<DxImage> GrayRightArrows = new List<DxImage>();

        //menuItemTextを格納する配列
        private readonly string[] MenuItemTexts = new string[] { "背景イメージ選択", "背景イメージマイリスト", "背景イメージ切り替え間隔", "ブロックプール背景濃さ", "ゴーストブロック表示濃さ", "落下アシスト表示濃さ", "フレームレート表示", "プレビュー", "戻る" };

        //Param
        private readonly Prameters.ParamInt SwitchingBackImage = new Prameters.ParamInt("背景イメージ切り替え間隔", 60, 0, 300, 10, "{0}秒");

        /// <summary>
        /// Percentage from 0 to 100 in steps of 10; the same scheme is used by the two rates below,
        /// and each is turned into an alpha of 0 to 255 for the preview game.
        /// </summary>
        private readonly Prameters.ParamInt BackShadingRate = new Prameters.ParamInt("ブロックプール背景濃さ", 50, 0, 100, 10, "{0}%");

        private readonly Prameters.ParamInt GhostShadingRate = new Prameters.ParamInt("ゴーストブロック表示濃さ", 50, 0, 100, 10, "{0}%");

        private readonly Prameters.ParamInt AssistShadingRate = new Prameters.ParamInt("落下アシスト表示濃さ", 50, 0, 100, 10, "{0}%");

        private readonly Prameters.ParamBool FrameRateVisible = new Prameters.ParamBool("フレームレート表示", false);

        /// <summary>
        /// Built in the constructor because its choices depend on the default images found at run
        /// time, with an empty first entry that stands for choosing from the list instead.
        /// </summary>
        private readonly ParamString DefaultBackImage;

        /// <summary>
        /// Value text for each setting row, indexed like GrayLeftArrows rather than by menu row, so
        /// menu row 2 uses index 1 and menu row 6 uses index 5.
        /// </summary>
        private readonly List<DxString> SettingTexts = new List<DxString>();

        /// <summary>
        /// Preview game drawn behind the menu so shading changes can be seen while they are edited.
        /// </summary>
        private readonly GameManager Game = new GameManager(BlockPoolOrigin);

        //操作説明
        private readonly KeyInfoMessagePanel KeyInfoPanel = new KeyInfoMessagePanel(
            $"{KeyManager.MenuUp}{KeyManager.MenuDown} カーソル移動  {KeyManager.OK} 決定\n" +
            $"{KeyManager.MenuLeft}{KeyManager.MenuRight} 設定変更  {KeyManager.Cancel} 戻る");

        //メニュータイトルの文字
        private readonly DxString MenuTitleText = new DxString("表示設定", DxStringSize.Default);

        //メニューそれぞれの文字
        private readonly DxString[] MenuItems;

        /// <summary>
        /// Copy of the selected row's label drawn over the highlighted button image, which would
        /// otherwise cover the text drawn from MenuItems.
        /// </summary>
        private readonly DxString SelectMenuItemText = new DxString(DxStringSize.Default);

        //選ばれているアイテムの下側に表示するために使う
        private readonly DxRectangle SelectRect = new DxRectangle();

        //次の背景に行くときに押されているかどうか
        private bool IsPress;

        /// <summary>
        /// Current rotation of the selection icon in degrees, kept within 0 to 359.
        /// </summary>
        private int RotateNum;

        /// <summary>
        /// Index into MenuItemTexts for the row under the cursor, from 0 to 8.
        /// </summary>
        private int SelectedIndex;

        /// <summary>
        /// While true, DrawWait shows only the background and the preview game, and CheckKey waits
        /// only for OK or Cancel to end the preview.
        /// </summary>
        private bool IsPreview;

        /// <summary>
        /// Set only when the list button in row 1 is confirmed, so that CloseScene opens the
        /// background list instead of returning to the option menu.
        /// </summary>
        private bool IsOpenList;

        public DisplayMenuScene()
        {
            // The title text is laid out inside the bounds of the title image and placed 15 pixels
            // in from its left edge.
            MenuTitleText.DrawingArea = new Rectangle(0, 0, MenuTitleImage.Width, MenuTitleImage.Height);
            MenuTitleText.SetMiddle(15);
            BackImage.Init();
            BackImage.SortImages();
            // The saved switching interval is not applied to the shared background here; it is
            // only edited and stored through SwitchingBackImage.
            BackImage.SwitchingSeconds = 0;
            AppSettings settings = AppSettings.Default;
            DefaultBackImages = BackImage.GetDefaultImages();
            // The leading empty entry is index 0, the minimum of the parameter, and SetBackImage
            // shows it as selecting from the list; file names without extension follow in the
            // order GetDefaultImages returned them.
            List<string> select = new List<string>() { "" };
            Array.ForEach(DefaultBackImages, img => select.Add(Path.GetFileNameWithoutExtension(img.FilePath)));
            string defaultImage = settings.DefaultBackgroundImage;
            // A saved name that is empty or no longer among the default images is replaced with
            // "Default" only when BackImage holds no images; otherwise the saved string is passed
            // on unchanged.
            if (string.IsNullOrEmpty(defaultImage) || !select.Exists(item => item == defaultImage))
            {
                if (BackImage.ImageCount == 0)
                {
                    defaultImage = "Default";
                }
            }
            DefaultBackImage = new ParamString("背景イメージ選択", defaultImage, select.ToArray());
            // The list selection is copied from the settings into the shared background object and
            // written back unchanged by SaveSetting.
            BackImage.SelectedImage = settings.SelectedBackgroundImage;

            //設定に保存している数値を取得
            SwitchingBackImage.ValueInt = settings.SwitchingBackgroundImage;
            GhostShadingRate.ValueInt = settings.GhostBlockShadingRate;
            AssistShadingRate.ValueInt = settings.AssistShadingRate;
            Game.IsSettingMode = true;
            // Maps the 0 to 100 percentage to an alpha of 0 to 255 and truncates toward zero; for
            // example, 50 percent gives 2.55 × 50 ≈ 127.5, stored as 127.
            Game.GhostAlpha = (int)(2.55f * GhostShadingRate.ValueInt);
            Game.AssistAlpha = (int)(2.55f * AssistShadingRate.ValueInt);
            Game.BlockPoolOrigin = BlockPoolOrigin;
            // Nothing else in this scene advances the preview game, so it is started and stepped
            // through a hard drop and several updates once here; after this, DrawWait only draws
            // its blocks.
            Game.ResetData();
            Game.Start();
            Game.UpdateData();
            Game.HardDropGravity(false, false);
            Game.UpdateData();
            Game.UpdateData();
            Game.UpdateData();
            Game.UpdateData();
            // Only the parameter is loaded here; Game.BlockPoolAlpha is set only when this rate is
            // changed with the left or right key.
            BackShadingRate.ValueInt = settings.BlockPoolBackShadingRate;
            FilterRect.Size = Program.WindowSize;
            FilterRect.RectangleColor = DxColor.White;
            FilterRect.Alpha = 127;
            FrameRateVisible.ValueBool = settings.FrameRateVisible;

            //メニュー項目の作成
            int titleHeight = MenuTitleImage.Height;
            int itemHeight = MenuItemImage.Height;
            MenuItemImages = new DxImage[MenuItemTexts.Length];
            MenuItems = new DxString[MenuItemTexts.Length];
            for (int i = 0; i < MenuItemTexts.Length; i++)
            {
                // Rows are stacked below the title image at full window width; for example, with a
                // title 100 pixels high and items 50 pixels high, row 3 starts at y = 100 + 50 × 3
                // = 250.
                Rectangle itemArea = new Rectangle(0, titleHeight + itemHeight * i, Program.WindowSize.Width, MenuItemImage.Height);
                DxString itemText = new DxString(MenuItemTexts[i], DxStringSize.Default) { DrawingArea = itemArea };
                // Rows 0 and 2 to 6 are setting rows, and rows 1, 7 and 8 are buttons; the same
                // test appears in DrawWait and must stay in step with the switches keyed on
                // SelectedIndex.
                if (i == 0 || (1 < i && i < 7))
                {
                    //設定項目
                    itemText.StringColor = DxColor.Black;
                    MenuItemImages[i] = null;
                    DxImage leftArrow = GrayLeftArrow.Clone();
                    DxImage rightArrow = GrayRightArrow.Clone();
                    // The value and both arrows share the right half of the row, with the arrows
                    // inset 10 pixels from its edges.
                    Rectangle settingArea = new Rectangle(Program.WindowSize.Width / 2, itemArea.Y, Program.WindowSize.Width / 2, itemArea.Height);
                    leftArrow.DrawingArea = settingArea;
                    rightArrow.DrawingArea = settingArea;
                    leftArrow.SetMiddle(settingArea.X + 10);
                    rightArrow.SetMiddle(settingArea.Right - GrayRightArrow.Width - 10);
                    GrayLeftArrows.Add(leftArrow);
                    GrayRightArrows.Add(rightArrow);
                    DxString settingText = new DxString(DxStringSize.Default);
                    switch (i)
                    {
                        case 0:
                            settingText.DrawingString = DefaultBackImage.ValueToString;
                            break;
                        case 2:
                            // At the minimum interval the text "no switching" is shown instead of
                            // the formatted number of seconds.
                            settingText.DrawingString = SwitchingBackImage.IsMinValue ? "切り替えない" : SwitchingBackImage.ValueToString;
                            break;
                        case 3:
                            settingText.DrawingString = BackShadingRate.ValueToString;
                            break;
                        case 4:
                            settingText.DrawingString = GhostShadingRate.ValueToString;
                            break;
                        case 5:
                            settingText.DrawingString = AssistShadingRate.ValueToString;
                            break;
                        case 6:
                            settingText.DrawingString = FrameRateVisible.ValueToString;
                            break;
                    }
                    settingText.DrawingArea = settingArea;
                    settingText.StringColor = DxColor.Black;
                    settingText.SetMiddleCenter();
                    SettingTexts.Add(settingText);
                }
                else
                {
                    //ボタン項目
                    DxImage itemImage = MenuItemImage.Clone();
                    itemImage.Location = itemArea.Location;
                    MenuItemImages[i] = itemImage;
                }
                // Labels are placed 60 pixels in from the left edge of the row, and
                // SetSelectedItem copies this position to SelectMenuItemText.
                itemText.SetMiddle(60);
                MenuItems[i] = itemText;
            }
            SelectMenuItemText.StringColor = DxColor.Black;
            SelectRect.Size = new Size(Program.WindowSize.Width, MenuItemImage.Height);
            SelectRect.RectangleColor = DxColor.SelectedColor;
            SelectRect.Alpha = 204;
            // Both calls depend on MenuItems and SettingTexts being complete, so they must stay
            // after the loop.
            SetSelectedItem();
            SetBackImage();
        }

        /// <summary>
        /// 背景、ブロック、メニューを描画する
        /// </summary>
        protected override void DrawWait()
        {
            //背景の描画
            BackImage.Draw();
            Game.DrawBlocks(true);
            Game.DrawNextMinos();
            // Preview mode skips the filter and the whole menu so that only the background and the
            // game are seen.
            if (IsPreview) { return; }
            FilterRect.DrawAlpha();
            MenuTitleImage.Draw();
            MenuTitleText.Draw();
            KeyInfoPanel.Draw();

            //アイテムの描画
            if (SelectedIndex == 0 || (1 < SelectedIndex && SelectedIndex < 7))
            {
                // The translucent bar marks setting rows only; button rows get a highlighted
                // button image drawn below instead.
                SelectRect.DrawAlpha();
            }
            GrayLeftArrows.ForEach(arrow => arrow.Draw());
            GrayRightArrows.ForEach(arrow => arrow.Draw());
            SettingTexts.ForEach(text => text.Draw());
            Array.ForEach(MenuItemImages, item => item?.Draw());
            Array.ForEach(MenuItems, item => item.Draw());

            // Chooses the parameter behind the selected row; it stays null for button rows, which
            // selects the button highlight branch.
            Prameters.Param param = null;
            switch (SelectedIndex)
            {
                case 0:
                    param = DefaultBackImage;
                    break;
                case 2:
                    param = SwitchingBackImage;
                    break;
                case 3:
                    param = BackShadingRate;
                    break;
                case 4:
                    param = GhostShadingRate;
                    break;
                case 5:
                    param = AssistShadingRate;
                    break;
                case 6:
                    param = FrameRateVisible;
                    break;
            }
            if (param != null)
            {
                // An arrow is hidden once its limit is reached, for example the left one at 0
                // percent, matching CheckKey, which ignores the key in that case.
                if (!param.IsMinValue) { LeftArrow.Draw(); }
                if (!param.IsMaxValue) { RightArrow.Draw(); }
            }
            else
            {
                if (IsPress)
                {
                    PressMenuItemImage.Draw();
                }
                else
                {
                    SelectMenuItem.Draw();
                }
                SelectMenuItemText.Draw();
            }

            //アイコンを回転させる、1フレームあたり6度
            if (!IsPress)
            {
                SelectIconImage.Rotate(RotateNum);
                RotateNum = (RotateNum + 6) % 360;
            }
        }

        /// <summary>
        /// キー入力の処理
        /// </summary>
        protected override void CheckKey()
        {
            // In preview mode no other input is handled, so the cursor and the values cannot
            // change while the menu is hidden.
            if (IsPreview)
            {
                if (KeyManager.OK.IsNewPress || KeyManager.Cancel.IsNewPress)
                {
                    IsPreview = false;
                    CancelSound.Play();
                }
                return;
            }

            //OKキー
            if (KeyManager.OK.IsNewPress)
            {
                // Only the button rows react to OK; the default case returns before the sound, so
                // OK on a setting row is silent and does nothing.
                switch (SelectedIndex)
                {
                    case 1:
                        IsPress = true;
                        IsOpenList = true;
                        // Settings are saved before the scene change starts, and IsOpenList makes
                        // CloseScene open the background list.
                        SaveSetting();
                        ChangeScene();
                        IsSceneChanging = true;
                        break;
                    case 7:
                        IsPreview = true;
                        break;
                    case 8:
                        IsPress = true;
                        SaveSetting();
                        ChangeScene();
                        IsSceneChanging = true;
                        break;
                    default:
                        return;
                }
                SelectItemSound.Play();
            }
            else if (KeyManager.MenuDown.IsKeepPress && !(KeyManager.MenuUp.IsPress))
            {
                //下キー
                SelectedIndex = (SelectedIndex + 1) % MenuItemTexts.Length;
                SetSelectedItem();
                CursorMoveSound.Play();
            }
            else if (KeyManager.MenuUp.IsKeepPress && !(KeyManager.MenuDown.IsPress))
            {
                //上キー
                SelectedIndex = (MenuItemTexts.Length + SelectedIndex - 1) % MenuItemTexts.Length;
                SetSelectedItem();
                CursorMoveSound.Play();
            }
            else if (KeyManager.MenuLeft.IsKeepPressFast && !(KeyManager.MenuRight.IsPress))
            {
                //左
                switch (SelectedIndex)
                {
                    case 0:
                        if (DefaultBackImage.IsMinValue) { return; }
                        DefaultBackImage.Decrement();
                        // SetBackImage updates both the shared background and the value text for
                        // row 0.
                        SetBackImage();
                        SubSelectSound.Play();
                        break;
                    case 2:
                        if (SwitchingBackImage.IsMinValue) { return; }
                        SwitchingBackImage.Decrement();
                        SettingTexts[1].DrawingString = SwitchingBackImage.IsMinValue ? "切り替えない" : SwitchingBackImage.ValueToString;
                        SettingTexts[1].SetMiddleCenter();
                        SubSelectSound.Play();
                        break;
                    case 3:
                        if (BackShadingRate.IsMinValue) { return; }
                        BackShadingRate.Decrement();
                        // Changing the shading applies it to the preview game at once, using the
                        // same truncated mapping to alpha as the constructor.
                        Game.BlockPoolAlpha = (int)(2.55f * BackShadingRate.ValueInt);
                        SettingTexts[2].DrawingString = BackShadingRate.ValueToString;
                        SettingTexts[2].SetMiddleCenter();
                        SubSelectSound.Play();
                        break;
                    case 4:
                        if (GhostShadingRate.IsMinValue) { return; }
                        GhostShadingRate.Decrement();
                        Game.GhostAlpha = (int)(2.55f * GhostShadingRate.ValueInt);
                        SettingTexts[3].DrawingString = GhostShadingRate.ValueToString;
                        SettingTexts[3].SetMiddleCenter();
                        SubSelectSound.Play();
                        break;
                    case 5:
                        if (AssistShadingRate.IsMinValue) { return; }
                        AssistShadingRate.Decrement();
                        Game.AssistAlpha = (int)(2.55f * AssistShadingRate.ValueInt);
                        SettingTexts[4].DrawingString = AssistShadingRate.ValueToString;
                        SettingTexts[4].SetMiddleCenter();
                        SubSelectSound.Play();
                        break;
                    case 6:
                        if (FrameRateVisible.IsMinValue) { return; }
                        FrameRateVisible.Decrement();
                        // The frame rate flag is written straight into the application settings
                        // when it changes, which is why SaveSetting does not copy it;
                        // SaveSetting's call to Save still persists it.
                        AppSettings.Default.FrameRateVisible = FrameRateVisible.ValueBool;
                        SettingTexts[5].DrawingString = FrameRateVisible.ValueToString;
                        SettingTexts[5].SetMiddleCenter();
                        SubSelectSound.Play();
                        break;
                }
            }
            else if (KeyManager.MenuRight.IsKeepPressFast && !(KeyManager.MenuLeft.IsPress))
            {
                //右
                switch (SelectedIndex)
                {
                    case 0:
                        if (DefaultBackImage.IsMaxValue) { return; }
                        DefaultBackImage.Increment();
                        SetBackImage();
                        SubSelectSound.Play();
                        break;
                    case 2:
                        if (SwitchingBackImage.IsMaxValue) { return; }
                        SwitchingBackImage.Increment();
                        SettingTexts[1].DrawingString = SwitchingBackImage.ValueToString;
                        SettingTexts[1].SetMiddleCenter();
                        SubSelectSound.Play();
                        break;
                    case 3:
                        if (BackShadingRate.IsMaxValue) { return; }
                        BackShadingRate.Increment();
                        Game.BlockPoolAlpha = (int)(2.55f * BackShadingRate.ValueInt);
                        SettingTexts[2].DrawingString = BackShadingRate.ValueToString;
                        SettingTexts[2].SetMiddleCenter();
                        SubSelectSound.Play();
                        break;
                    case 4:
                        if (GhostShadingRate.IsMaxValue) { return; }
                        GhostShadingRate.Increment();
                        Game.GhostAlpha = (int)(2.55f * GhostShadingRate.ValueInt);
                        SettingTexts[3].DrawingString = GhostShadingRate.ValueToString;
                        SettingTexts[3].SetMiddleCenter();
                        SubSelectSound.Play();
                        break;
                    case 5:
                        if (AssistShadingRate.IsMaxValue) { return; }
                        AssistShadingRate.Increment();
                        Game.AssistAlpha = (int)(2.55f * AssistShadingRate.ValueInt);
                        SettingTexts[4].DrawingString = AssistShadingRate.ValueToString;
                        SettingTexts[4].SetMiddleCenter();
                        SubSelectSound.Play();
                        break;
                    case 6:
                        if (FrameRateVisible.IsMaxValue) { return; }
                        FrameRateVisible.Increment();
                        AppSettings.Default.FrameRateVisible = FrameRateVisible.ValueBool;
                        SettingTexts[5].DrawingString = FrameRateVisible.ValueToString;
                        SettingTexts[5].SetMiddleCenter();
                        SubSelectSound.Play();
                        break;
                }
            }
            else if (KeyManager.Cancel.IsNewPress)
            {
                // Cancel moves the cursor to the last row, the back button, so the pressed image
                // is drawn on that row while the scene fades out.
                SelectedIndex = MenuItemTexts.Length - 1;
                SetSelectedItem();
                IsPress = true;
                SaveSetting();
                ChangeScene();
                IsSceneChanging = true;
                SelectItemSound.Play();
            }
        }

        /// <summary>
        /// 設定を保存する
        /// </summary>
        private void SaveSetting()
        {
            AppSettings settings = AppSettings.Default;
            // Row 0's text is saved as the default image name; index 0 saves the empty first
            // entry.
            settings.DefaultBackgroundImage = DefaultBackImage.ValueToString;
            settings.SelectedBackgroundImage = BackImage.SelectedImage;
            settings.SwitchingBackgroundImage = SwitchingBackImage.ValueInt;
            settings.BlockPoolBackShadingRate = BackShadingRate.ValueInt;
            settings.GhostBlockShadingRate = GhostShadingRate.ValueInt;
            settings.AssistShadingRate = AssistShadingRate.ValueInt;
            // The call writes every property of AppSettings.Default, including the frame rate flag
            // set earlier in CheckKey.
            settings.Save();
        }

        public override void CloseScene()
        {
            // Releases the images obtained from GetDefaultImages in the constructor and clears the
            // shared background's reference to one of them, since that array is not used after
            // this scene.
            Array.ForEach(DefaultBackImages, img => img.Release());
            BackImage.SelectedDefaultImage = null;
            if (IsOpenList)
            {
                NextScene = new BackgroundListScene();
            }
            else
            {
                // Any exit other than the list button returns to the option menu.
                NextScene = new OptionMenuScene(2);
            }
        }

        /// <summary>
        /// メニューを選択しなおす
        /// </summary>
        private void SetSelectedItem()
        {
            // All highlight elements take their position from the selected row's area, and the
            // icon sits 15 pixels in from its left edge.
            DxString item = MenuItems[SelectedIndex];
            SelectRect.Location = item.DrawingArea.Location;
            SelectMenuItem.Location = item.DrawingArea.Location;
            SelectMenuItemText.Location = item.Location;
            SelectMenuItemText.DrawingString = item.DrawingString;
            SelectIconImage.DrawingArea = item.DrawingArea;
            SelectIconImage.SetMiddle(15);
            PressMenuItemImage.Location = item.DrawingArea.Location;
            // Converts the menu row to the index of its setting text and arrows; button rows
            // return early, leaving the colored arrows where they were, which is harmless because
            // DrawWait does not draw them for button rows.
            int settingIndex;
            switch (SelectedIndex)
            {
                case 0:
                    settingIndex = 0;
                    break;
                case 2:
                    settingIndex = 1;
                    break;
                case 3:
                    settingIndex = 2;
                    break;
                case 4:
                    settingIndex = 3;
                    break;
                case 5:
                    settingIndex = 4;
                    break;
                case 6:
                    settingIndex = 5;
                    break;
                default:
                    return;
            }
            LeftArrow.Location = GrayLeftArrows[settingIndex].Location;
            RightArrow.Location = GrayRightArrows[settingIndex].Location;
        }

        /// <summary>
        /// 選択している背景イメージを反映する
        /// </summary>
        private void SetBackImage()
        {
            if (DefaultBackImage.IsMinValue)
            {
                BackImage.SelectedDefaultImage = null;
                SettingTexts[0].DrawingString = "マイリストから選択";
            }
            else
            {
                // Subtracts one because of the empty first entry in the choice list; for example,
                // index 1 selects DefaultBackImages[0].
                BackImage.SelectedDefaultImage = DefaultBackImages[DefaultBackImage.Index - 1];
                SettingTexts[0].DrawingString = DefaultBackImage.ValueToString;
            }
            // The text is centered again after each change because its width depends on the
            // string.
            SettingTexts[0].SetMiddleCenter();
        }
    }
}
