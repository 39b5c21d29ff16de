using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Kowaris_ex.DxUtility;
using Kowaris_ex.Game;
using Kowaris_ex.KeyInput;
using Kowaris_ex.PlayData.Missions;
using Kowaris_ex.Properties;
using Kowaris_ex.Prameters;
using Kowaris_ex.Secenes.MenuScenes.Help;
using Kowaris_ex.Secenes.MenuScenes.Help.HelpContent;
using System.Windows.Forms;

namespace Kowaris_ex.Secenes.MenuScenes.Game
{
    /// <summary>
    /// ミッションメニュー画面
    /// </summary>
    internal class MissionMenuScene : FadeScene
    {
        #region フィールド

        /// <summary>
        /// ミッションのデータ数
        /// </summary>
        private int DataCount => MasterData.MissionData.Length;

        /// <summary>
        /// データのイメージ
        /// </summary>
        private readonly DxImage[] Items;

        /// <summary>
        /// データの文字列
        /// </summary>
        private readonly DxString[] Texts;

        /// <summary>
        /// 背景
        /// </summary>
        private readonly DxImage BackImage = DxResources.YellowBackImage.Clone();

        /// <summary>
        /// 表示窓の上側の背景
        /// </summary>
        private readonly DxImage TopBackImage = DxResources.YellowBackImage.Clone();

        /// <summary>
        /// 表示窓の下側の背景
        /// </summary>
        private readonly DxImage BottomBackImage = DxResources.YellowBackImage.Clone();

        /// <summary>
        /// メニュータイトルのイメージ
        /// </summary>
        private readonly DxImage MenuTitleImage = DxResources.YellowMenuImage.Clone();

        /// <summary>
        /// メニュータイトルの文字
        /// </summary>
        private readonly DxString MenuTitleText = new DxString("ミッションモード", DxStringSize.Default);

        /// <summary>
        /// アイテムの項目の背景
        /// </summary>
        private readonly DxImage ItemImage = DxResources.MenuItemImage.Clone();

        /// <summary>
        /// 選んでいるアイテムの項目の背景
        /// </summary>
        private readonly DxImage SelectDataItemImage = DxResources.SelectMenuItemImage.Clone();

        /// <summary>
        /// 選んでいるアイテムの項目の文字
        /// </summary>
        private readonly DxString SelectDataText = new DxString(DxStringSize.Default);

        /// <summary>
        /// 選択項目アイコン
        /// </summary>
        private readonly DxImage SelectIconImage = DxResources.SelectIconImage.Clone();

        /// <summary>
        /// 押されているアイテムの項目の背景
        /// </summary>
        private readonly DxImage PressDataItemImage = DxResources.PressMenuItemImage.Clone();

        /// <summary>
        /// クリア済みであることを示すアイコンのイメージ
        /// </summary>
        private readonly DxImage CheckIconImage = DxResources.CheckIcon.Clone();

        /// <summary>
        /// クリア済みであることを示すアイコン
        /// </summary>
        private readonly List<DxImage> CheckIcons = new List<DxImage>();

        #region ゲーム設定

        /// <summary>
        /// ゲーム設定の部分の背景
        /// </summary>
        private readonly DxRectangle GameSettingBack = new DxRectangle();

        /// <summary>
        /// 難易度の文字
        /// </summary>
        private readonly DxString CleardText = new DxString(DxStringSize.Default);

        /// <summary>
        /// ゲーム設定の文字
        /// </summary>
        private readonly DxString GameSettingText = new DxString(DxStringSize.Default);

        /// <summary>
        /// ガイド設定の文字
        /// </summary>
        private readonly DxString GuideSettingText = new DxString(DxStringSize.Default);

        /// <summary>
        /// 合計クリア数の文字
        /// </summary>
        private readonly DxString TotalClearedText = new DxString(DxStringSize.Default);

        #endregion ゲーム設定

        #region スクロールバー

        /// <summary>
        /// スクロール上矢印
        /// </summary>
        private readonly DxImage UpArrow = DxResources.UpArrow.Clone();

        /// <summary>
        /// スクロール上矢印灰色
        /// </summary>
        private readonly DxImage GrayUpArrow = DxResources.GrayUpArrow.Clone();

        /// <summary>
        /// スクロール下矢印
        /// </summary>
        private readonly DxImage DownArrow = DxResources.DownArrow.Clone();

        /// <summary>
        /// スクロール下矢印灰色
        /// </summary>
        private readonly DxImage GrayDownArrow = DxResources.GrayDownArrow.Clone();

        /// <summary>
        /// スクロールバー
        /// </summary>
        private readonly DxImage ScrollBar = DxResources.ScrollBar.Clone();

        /// <summary>
        /// スクロールバーの背景
        /// </summary>
        private readonly DxRectangle ScrollBarBack = new DxRectangle();

        /// <summary>
        /// スクロールバーのスライド幅
        /// </summary>
        private readonly float ScrollBarSlideDistance;

        /// <summary>
        /// スクロールバーのY
        /// </summary>
        private float ScrollBarY;
        #endregion スクロールバー

        #region スライド

        /// <summary>
        /// 最大スライド回数
        /// </summary>
        private readonly int MaxSlideCount;

        /// <summary>
        /// 指定の分だけスライド
        /// </summary>
        private int SlideTimes;

        /// <summary>
        /// スライド中？
        /// </summary>
        private bool IsSlideNow;

        /// <summary>
        /// 下にスライド中？
        /// </summary>
        private bool IsSlideDown = true;

        /// <summary>
        /// 現在のスライド距離
        /// </summary>
        private int SlideDistance;

        #endregion スライド

        #region 音

        /// <summary>
        /// カーソル移動音
        /// </summary>
        private readonly DxSound CursorMoveSound = DxResources.CursorMoveSound.Clone();

        /// <summary>
        /// 項目選択音
        /// </summary>
        private readonly DxSound SelectItemSound = DxResources.SelectItemSound.Clone();

        /// <summary>
        /// 解説音
        /// </summary>
        private readonly DxSound SubSelectSound = DxResources.SubSelectSound.Clone();

        #endregion 音

        #region ミッションデータ

        /// <summary>
        /// 選んでいるアイテム番号
        /// </summary>
        private int SelectedIndex;

        /// <summary>
        /// 先頭に表示しているアイテム番号
        /// </summary>
        private int TopViewIndex;

        /// <summary>
        /// 表示されているアイテムの項目数
        /// </summary>
        private const int ViewDataCount = 8;

        /// <summary>
        /// ミッションのマスターデータが有効か
        /// </summary>
        public bool DataEnabled => MasterData != null;

        /// <summary>
        /// ミッションのマスターデータ
        /// </summary>
        private readonly MissionMasterData MasterData;

        #endregion ミッションデータ

        private readonly KeyInfoMessagePanel KeyInfoPanel = new KeyInfoMessagePanel($"{KeyManager.MenuUp}{KeyManager.MenuDown} カーソル移動  {KeyManager.OK} 決定\n" +
            $"{KeyManager.MenuLeft}{KeyManager.MenuRight} スクロール  {KeyManager.Option} ガイド表示切替\n" +
            $"{KeyManager.Option2} チュートリアル  {KeyManager.Cancel} 戻る");

        private bool IsGameStart = false;

        private bool IsTutorial = false;

        /// <summary>
        /// ページを戻るフラグ
        /// </summary>
        private bool IsLeftPage;

        /// <summary>
        /// ページを進むフラグ
        /// </summary>
        private bool IsRightPage;

        /// <summary>
        /// 回転角度を操作するメンバ変数
        /// </summary>
        private int RotateNum;

        #endregion フィールド

        #region コンストラクタ

        /// <summary>
        /// 通常のコンストラクタ
        /// </summary>
        public MissionMenuScene() : this(0) { }

        /// <summary>
        /// 指定の引数でミッションメニュー画面を新規作成するコンストラクタ
        /// </summary>
        /// <param name="selectedIndex">選び状態のデータに指定するデータのIndex</param>
        public MissionMenuScene(int selectedIndex)
        {
            // マスターデータ読み込み
            MasterData = MissionMasterData.Load(out string message);
            if (MasterData == null)
            {
                // マスターデータが取得出来なかったのでエラーメッセージを表示する
                MessageBox.Show(message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            #region 描画設定

            MenuTitleText.DrawingArea = new Rectangle(new Point(), MenuTitleImage.Size);
            MenuTitleText.SetMiddle(15);

            // 背景
            TopBackImage.WipeHeight = MenuTitleImage.Height + MenuTitleImage.Height / 2;

            // 上スクロール矢印
            Rectangle UpArrowArea = new Rectangle(0, MenuTitleImage.Height, Program.WindowSize.Width / 2, ItemImage.Height / 2);
            GrayUpArrow.DrawingArea = UpArrowArea;
            GrayUpArrow.SetMiddleCenter();
            UpArrow.Location = GrayUpArrow.Location;

            // 下スクロール矢印
            Rectangle DownArrowArea = new Rectangle(0, Program.WindowSize.Height - MenuTitleImage.Height / 2, Program.WindowSize.Width / 2, ItemImage.Height / 2);
            BottomBackImage.Y = DownArrowArea.Top;
            BottomBackImage.WipeTop = DownArrowArea.Top;
            BottomBackImage.WipeHeight = DownArrowArea.Height;

            GrayDownArrow.DrawingArea = DownArrowArea;
            GrayDownArrow.SetMiddleCenter();
            DownArrow.Location = GrayDownArrow.Location;

            // スクロールバーの設定
            MaxSlideCount = DataCount - ViewDataCount;

            ScrollBarBack.Location = new Point(Program.WindowSize.Width / 2 - ScrollBar.Width, UpArrowArea.Bottom);
            ScrollBarBack.Size = new Size(ScrollBar.Width, ItemImage.Height * 8);
            ScrollBarBack.Alpha = 127;
            ScrollBar.Location = ScrollBarBack.Location;

            ScrollBarSlideDistance = (float)(ScrollBarBack.Height - ScrollBar.Height) / MaxSlideCount;
            ScrollBarY = ScrollBar.Y;

            // 項目初期化
            Items = new DxImage[DataCount];
            Texts = new DxString[DataCount];
            int ItemY = MenuTitleImage.Height + ItemImage.Height / 2;
            for (int i = 0; i < DataCount; i++)
            {
                DxImage item = ItemImage.Clone();
                DxString text = new DxString($"No. {i + 1}", DxStringSize.Default);
                item.Y = ItemY + i * item.Height;
                text.DrawingArea = new Rectangle(item.Location, item.Size);
                text.SetMiddleCenter();
                Items[i] = item;
                Texts[i] = text;

                MissionBaseData data = MasterData.MissionData[i];
                if (PlayData.Record.Data.Mission.ClearedMissions.Contains(data.Id))
                {
                    // クリア済み
                    DxImage Check = CheckIconImage.Clone();
                    Check.DrawingArea = new Rectangle(item.Location, item.Size);
                    Check.SetMiddle(text.X - Check.Width - 10);
                    CheckIcons.Add(Check);
                }
            }
            SelectDataText.StringColor = DxColor.Black;

            // ゲーム設定部の背景
            GameSettingBack.Location = new Point(ItemImage.Width, MenuTitleImage.Height);
            GameSettingBack.Size = new Size(ItemImage.Width, Program.WindowSize.Height - MenuTitleImage.Height);
            GameSettingBack.Alpha = 191;
            GameSettingBack.RectangleColor = DxColor.Black;

            // ゲーム設定部位置指定
            CleardText.Location = new Point(GameSettingBack.X + 10, GameSettingBack.Y + 10);
            GameSettingText.Location = CleardText.Location;

            TotalClearedText.DrawingString = $"合計クリア数 {CheckIcons.Count} / {MasterData.MissionData.Length}";
            TotalClearedText.Location = new Point(GameSettingBack.X + 10, Program.WindowSize.Height - TotalClearedText.Height - 10);
            if (CheckIcons.Count == MasterData.MissionData.Length)
            {
                TotalClearedText.StringColor = DxColor.Green;
            }

            bool showGuide = Settings.Default.MissionGuide;
            GuideSettingText.DrawingString = "ガイド表示 " + (showGuide ? "ON" : "OFF");
            GuideSettingText.Location = new Point(GameSettingBack.X + 10, TotalClearedText.Y - GuideSettingText.Height - 5);
            GuideSettingText.StringColor = DxColor.Yellow;

            #endregion 描画設定

            // スクロールさせてデータ更新してそれを表示
            SetDownScroll();

            SelectedIndex = selectedIndex;
            SetSelectedData();
            SlideTimes = selectedIndex;
            SetDownScroll();
        }

        #endregion コンストラクタ

        #region メソッド

        /// <summary>
        /// 選んでいるデータの項目の背景と文字を再設定するメソッド
        /// </summary>
        private void SetSelectedData()
        {
            DxImage item = Items[SelectedIndex];
            DxString text = Texts[SelectedIndex];

            // 背景
            SelectDataItemImage.Location = item.Location;
            PressDataItemImage.Location = item.Location;

            // 文字
            SelectDataText.Location = text.Location;
            SelectDataText.DrawingString = text.DrawingString;

            MissionBaseData data = MasterData.MissionData[SelectedIndex];
            if (PlayData.Record.Data.Mission.ClearedMissions.Contains(data.Id))
            {
                // 選んでいるデータ部クリア済み情報設定
                CleardText.DrawingString = $"クリア済み";
                CleardText.StringColor = DxColor.Green;
            }
            else
            {
                // 選んでいるデータ部クリア済み情報設定
                CleardText.DrawingString = $"未クリア";
                CleardText.StringColor = DxColor.White;
            }

            // ゲーム設定情報設定
            string settings = "\n\n■クリア条件\n";
            switch (data.Requirement)
            {
                case MissionRequirement.None:
                    settings += $"ゲームオーバーにならない";
                    break;
                case MissionRequirement.Combo:
                    settings += $"{data.ComboCount} Combos 以上する";
                    break;
                case MissionRequirement.Line:
                    settings += $"{data.LineCount} Lines 以上消す";
                    break;
            }

            settings += "\n\n■ゲーム設定\n";
            Param[] GameSettings = data.Training?.GetChangedParams();
            if (GameSettings != null && 0 < GameSettings.Length)
            {
                Array.ForEach(GameSettings, param => settings += param.Name + " " + param.ValueToString + "\n");
            }
            else
            {
                settings += $"なし";
            }
            GameSettingText.DrawingString = settings;

        }

        /// <summary>
        /// スクロールを下スクロールにし、選択アイテムを更新するメソッド
        /// </summary>
        private void SetDownScroll()
        {
            // スクロールテスト
            if (TopViewIndex < SelectedIndex - ViewDataCount + 1)
            {
                // 表示範囲の外なのでスクロールする
                TopViewIndex += SlideTimes;
                if (DataCount - ViewDataCount < TopViewIndex)
                {
                    // スライド分が最大値を超えて更新されていたので指定し直す
                    SlideTimes = DataCount - ViewDataCount - TopViewIndex + SlideTimes;
                    TopViewIndex = DataCount - ViewDataCount;
                    DxImage tempItem = Items[SelectedIndex - SlideTimes];
                    SelectIconImage.Location = new Point(tempItem.X + 15, tempItem.Y + 8);
                }

                IsSlideNow = true;
                IsSlideDown = true;
            }
            else
            {
                // スクロールなし
                DxImage item = Items[SelectedIndex];
                SelectIconImage.Location = new Point(item.X + 15, item.Y + 8);
            }
        }

        /// <summary>
        /// スクロールを上スクロールにし、選択アイテムを更新するメソッド
        /// </summary>
        private void SetUpScroll()
        {
            // スクロールテスト
            if (SelectedIndex < TopViewIndex)
            {
                // 表示範囲の外なのでスクロールする
                TopViewIndex -= SlideTimes;
                if (TopViewIndex < 0)
                {
                    // スライド分が最小値を超えて更新されていたので指定し直す
                    SlideTimes = ViewDataCount + TopViewIndex;
                    TopViewIndex = 0;
                }
                DxImage tempItem = Items[SelectedIndex + SlideTimes];
                SelectIconImage.Location = new Point(tempItem.X + 15, tempItem.Y + 8);

                IsSlideNow = true;
                IsSlideDown = false;
            }
            else
            {
                // スクロールなし
                DxImage item = Items[SelectedIndex];
                SelectIconImage.Location = new Point(item.X + 15, item.Y + 8);
            }
        }

        #region オーバーライド

        protected override void DrawWait()
        {
            #region 背景

            BackImage.Draw();

            #endregion 背景

            #region スライド

            if (IsSlideNow)
            {
                // 項目スライド
                int slideDistance = ItemImage.Height / 4 * SlideTimes;

                // スクロールバースライド
                float sbSlideDistance = ScrollBarSlideDistance / 4 * SlideTimes;

                SlideDistance += slideDistance;
                if (ItemImage.Height * SlideTimes <= SlideDistance)
                {
                    // 指定したスライド幅になったのでスライドを終える
                    IsSlideNow = false;

                    // 指定幅ぴったりにする
                    slideDistance -= SlideDistance - ItemImage.Height * SlideTimes;

                    // 次のためにカウンター初期化
                    SlideDistance = 0;

                }

                if (!IsSlideDown)
                {
                    // 下スクロールではないので反転
                    slideDistance *= -1;
                    sbSlideDistance *= -1;
                }

                // 全体スライド
                Array.ForEach(Items, img => img.Y -= slideDistance);
                Array.ForEach(Texts, img => img.Y -= slideDistance);

                // クリアアイコンスライド
                CheckIcons.ForEach(img => img.Y -= slideDistance);

                SetSelectedData();

                // スクロールバースライド
                ScrollBarY += sbSlideDistance;
                ScrollBar.Y = (int)ScrollBarY;
            }

            #endregion スライド

            #region データ

            for (int i = 0; i < Items.Length; i++)
            {
                DxImage img = Items[i];
                if (0 < img.Y && img.Y < Program.WindowSize.Height)
                {
                    img.Draw();
                    Texts[i].Draw();
                }
            }
            if (IsGameStart)
            {
                PressDataItemImage.Draw();
            }
            else
            {
                SelectDataItemImage.Draw();
            }
            SelectDataText.Draw();

            // クリア済みアイコンを描画
            foreach (DxImage i in CheckIcons)
            {
                if (0 < i.Y && i.Y < Program.WindowSize.Height)
                {
                    i.Draw();
                }
            }

            #endregion データ

            #region メニュータイトル

            TopBackImage.DrawWipe();
            MenuTitleImage.Draw();
            MenuTitleText.Draw();
            KeyInfoPanel.Draw();

            #endregion メニュータイトル

            #region 戻る

            // 戻る表示
            BottomBackImage.DrawWipe();

            #endregion 戻る

            #region 矢印

            // 矢印描画
            if (0 < SelectedIndex)
            {
                UpArrow.Draw();
            }
            else
            {
                GrayUpArrow.Draw();
            }
            if (SelectedIndex < MasterData.MissionData.Length - 1)
            {
                DownArrow.Draw();
            }
            else
            {
                GrayDownArrow.Draw();
            }
            ScrollBarBack.DrawAlpha();
            ScrollBar.Draw();

            #endregion 矢印

            #region ゲーム設定

            // ゲーム設定
            GameSettingBack.DrawAlpha();
            CleardText.Draw();
            GameSettingText.Draw();
            GuideSettingText.Draw();
            TotalClearedText.Draw();

            #endregion ゲーム設定
            if (!IsSceneChanging || IsLeftPage || IsRightPage)
            {
                // 回転処理
                SelectIconImage.Rotate(RotateNum);
                RotateNum = (RotateNum + 6) % 360;
            }
        }

        protected override void CheckKey()
        {
            if (KeyManager.OK.IsNewPress)
            {
                ChangeScene();
                IsSceneChanging = true;
                IsGameStart = true;
                SelectItemSound.Play();
            }
            else if (KeyManager.Option.IsNewPress)
            {
                // ガイド表示設定を切り替え
                bool showGuide = !Settings.Default.MissionGuide;
                Settings.Default.MissionGuide = showGuide;
                GuideSettingText.DrawingString = "ガイド表示 " + (showGuide ? "ON" : "OFF");
                SubSelectSound.Play();
            }
            else if (KeyManager.Option2.IsNewPress)
            {
                // チュートリアル
                IsTutorial = true;
                IsSceneChanging = true;
                SelectItemSound.Play();
            }
            else if (KeyManager.MenuDown.IsKeepPress && !KeyManager.MenuUp.IsPress)
            {
                if (!IsSlideNow)
                {
                    if (SelectedIndex < DataCount - 1)
                    {
                        SelectedIndex += 1;
                        SetSelectedData();

                        SlideTimes = 1;
                        SetDownScroll();

                        CursorMoveSound.Play();
                    }
                }
            }
            else if (KeyManager.MenuUp.IsKeepPress && !KeyManager.MenuDown.IsPress)
            {
                if (!IsSlideNow)
                {
                    if (0 < SelectedIndex)
                    {
                        SelectedIndex -= 1;
                        SetSelectedData();

                        SlideTimes = 1;
                        SetUpScroll();

                        CursorMoveSound.Play();
                    }
                }
            }
            else if (KeyManager.MenuRight.IsKeepPress && !KeyManager.MenuLeft.IsPress)
            {
                if (!IsSlideNow)
                {
                    if (SelectedIndex < DataCount - 1)
                    {
                        if (DataCount - SelectedIndex > ViewDataCount)
                        {
                            SlideTimes = ViewDataCount;
                            SelectedIndex += SlideTimes;
                        }
                        else
                        {
                            SlideTimes = DataCount - SelectedIndex;
                            SelectedIndex = DataCount - 1;
                            SetSelectedData();
                        }

                        SetDownScroll();

                        CursorMoveSound.Play();
                    }
                }
            }
            else if (KeyManager.MenuLeft.IsKeepPress && !KeyManager.MenuRight.IsPress)
            {
                if (!IsSlideNow)
                {
                    if (0 < SelectedIndex)
                    {
                        if (SelectedIndex > ViewDataCount)
                        {
                            SlideTimes = ViewDataCount;
                            SelectedIndex -= SlideTimes;
                        }
                        else
                        {
                            SlideTimes = TopViewIndex;
                            SelectedIndex = 0; // 0を指定することで必ず出来るようにした
                            SetSelectedData();
                        }

                        SetUpScroll();
                        CursorMoveSound.Play();
                    }
                }
            }
            else if (KeyManager.MenuPageLeft.IsNewPress)
            {
                IsLeftPage = true;
                IsSceneChanging = true;
                SelectItemSound.Play();
            }
            else if (KeyManager.MenuPageRight.IsNewPress)
            {
                IsRightPage = true;
                IsSceneChanging = true;
                SelectItemSound.Play();
            }
            else if (KeyManager.Cancel.IsNewPress)
            {
                ChangeScene();
                IsSceneChanging = true;
                SelectItemSound.Play();
            }
        }

        public override void CloseScene()
        {
            Settings.Default.Save();

            if (IsTutorial)
            {
                NextScene = new HelpMissionModeScene(true);
            }
            else if (IsLeftPage)
            {
                NextScene = new EndlessMenuScene();
            }
            else if (IsRightPage)
            {
                NextScene = new TrainingMenuScene();
            }
            else if (IsGameStart)
            {
                MissionDetails data = MissionDetails.Load(MasterData.MissionData[SelectedIndex].Id, out string message);
                if (data != null)
                {
                    data.Index = SelectedIndex;
                    NextScene = new GameScene(GameMode.Mission, data);
                    MenuBackgroundMusic.Stop();
                }
                else
                {
                    MessageBox.Show(message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    NextScene = new GameMenuScene(3);
                }
            }
            else
            {
                NextScene = new GameMenuScene(3);
            }
        }

        #endregion オーバーライド

        #endregion メソッド
    }
}
