/*
 * Shows saved replay files as a paged, scrolling list and lets the player replay, inspect, rename,
 * sort or delete them. The list has 20 pages of 50 fixed rows each, with 8 rows visible at a time.
 * CheckKey reads input and sets the shared state: the cursor, the page, the scroll target and the
 * overlay flags. DrawWait animates the scroll and draws the overlay those flags pick. File
 * operations change DataFiles and then call ResetDataText or SetDataPage to rebuild the row
 * labels. CloseScene reads IsReplay to choose between a ReplayScene and the collection menu.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Kowaris_ex.DxUtility;
using Kowaris_ex.KeyInput;
using Kowaris_ex.PlayData;
using Kowaris_ex.PlayData.ReplayData;

namespace Kowaris_ex.Secenes.MenuScenes.Collection
{
	internal class ReplaySelectScene : FadeScene
	{
		/// <summary>
		/// Key help shown in normal mode; SelectModeKeyInfoPanel replaces it while multi-select
		/// deletion is active, where the Option key means delete.
		/// </summary>
		private readonly KeyInfoMessagePanel KeyInfoPanel = new KeyInfoMessagePanel(
			$"{KeyManager.MenuUp}{KeyManager.MenuDown} カーソル移動  {KeyManager.OK} 決定\n" +
			$"{KeyManager.MenuPageLeft}{KeyManager.MenuPageRight} スクロール  {KeyManager.Option} オプション\n" +
			$"{KeyManager.MenuLeft}{KeyManager.MenuRight} ページ切替  {KeyManager.Cancel} 戻る");

		private readonly KeyInfoMessagePanel SelectModeKeyInfoPanel = new KeyInfoMessagePanel(
			$"{KeyManager.MenuUp}{KeyManager.MenuDown} カーソル移動  {KeyManager.OK} 選択\n" +
			$"{KeyManager.MenuPageLeft}{KeyManager.MenuPageRight} スクロール  {KeyManager.Option} 削除\n" +
			$"{KeyManager.MenuLeft}{KeyManager.MenuRight} ページ切替  {KeyManager.Cancel} キャンセル");

		//画像
		private readonly DxImage TopBackImage = DxResources.PurplePinkBackImage.Clone();

		private readonly DxImage BottomBackImage = DxResources.PurplePinkBackImage.Clone();

		private readonly DxImage MenuTitleImage = DxResources.PurplePinkMenuImage.Clone();

		private readonly DxString MenuTitleText = new DxString("リプレイデータ", DxStringSize.Default);

		//ページ選択
		private readonly DxImage BeforeGrayLeftArrow = DxResources.GrayLeftArrow.Clone();
		private readonly DxImage BeforeLeftArrow = DxResources.LeftArrow.Clone();
		private readonly DxString BeforeText = new DxString(DxStringSize.Default);

		private readonly DxImage NextGrayRightArrow = DxResources.GrayRightArrow.Clone();
		private readonly DxImage NextRightArrow = DxResources.RightArrow.Clone();
		private readonly DxString NextText = new DxString(DxStringSize.Default);

		private readonly DxImage UpArrow = DxResources.UpArrow.Clone();
		private readonly DxImage GrayUpArrow = DxResources.GrayUpArrow.Clone();

		private readonly DxImage DownArrow = DxResources.DownArrow.Clone();
		private readonly DxImage GrayDownArrow = DxResources.GrayDownArrow.Clone();


		private readonly DxImage ScrollBar = DxResources.ScrollBar.Clone();
		private readonly DxRectangle ScrollBarBack = new DxRectangle();
		/// <summary>
		/// Pixels the scroll thumb moves per row scrolled: the free track length divided by the 42
		/// possible top positions.
		/// </summary>
		private readonly float ScrollBarSlideDistance;
		/// <summary>
		/// Holds the thumb position as a float, because ScrollBar.Y is an int and per-frame steps
		/// can be fractional.
		/// </summary>
		private float ScrollBarY;
		/// <summary>
		/// Highest TopViewIndex, 50 - 8 = 42, the row shown at the top when the last slot is
		/// visible.
		/// </summary>
		private readonly int MaxSlideCount;
		/// <summary>
		/// Number of rows the current scroll animation moves; the cursor keys set it before calling
		/// SetDownScroll or SetUpScroll.
		/// </summary>
		private int SlideTimes;

		private bool IsSlideNow;
		private bool IsSlideDown = true;
		/// <summary>
		/// Pixels moved so far by the running slide; DrawWait resets it to 0 when the slide ends.
		/// </summary>
		private int SlideDistance;

		//データ
		private readonly DxImage DataItemImage = DxResources.LongMenuItemImage.Clone();
		private readonly DxImage DataEnableItemImage = DxResources.LongEnableMenuItemImage.Clone();

		private readonly DxImage SelectDataItemImage = DxResources.LongSelectMenuItemImage.Clone();
		private readonly DxImage SelectEnableDataItemImage = DxResources.LongSelectEnableMenuItemImage.Clone();
		private readonly DxString SelectDataItemTextImage = new DxString(DxStringSize.Default);
		private readonly DxImage SelectIconImage = DxResources.SelectIconImage.Clone();
		private readonly DxImage PressDataItemImage = DxResources.PressLongMenuItemImage.Clone();
		/// <summary>
		/// One background, select-mark and text object per slot. All 50 are moved together when
		/// scrolling, so a row's screen Y encodes the scroll offset.
		/// </summary>
		private readonly DxImage[] DataItemImages;
		private readonly DxImage[] DataEnableItemImages;
		private readonly DxString[] DataItemTextImages;
		/// <summary>
		/// Rotation angle of the selection icon in degrees, advanced by 6 per frame, which gives
		/// one turn every 60 frames.
		/// </summary>
		private int RotateNum;

		//メニュー
		private readonly DxRectangle MenuItemBack = new DxRectangle();
		private readonly string[] MenuItems = new[] { "リプレイ", "データ情報表示", "名前の変更", "削除", "キャンセル" };
		private readonly MenuItemManager MenuItemMng = new MenuItemManager();
		private bool IsShowMenu;
		private bool IsMenuBrightUp = true;

		//オプション
		private readonly DxRectangle OptionMenuItemBack = new DxRectangle();
		private readonly string[] OptionMenuItems = new[] { "作成日時でソート", "データ名でソート", "選択削除", "すべて削除" ,"キャンセル" };
		private readonly MenuItemManager OptionMenuItemMng = new MenuItemManager();
		private bool IsShowOptionMenu;
		private bool IsOptionMenuBrightUp = true;

		//サウンド
		private readonly DxSound CursorMoveSound = DxResources.CursorMoveSound.Clone();
		private readonly DxSound SelectItemSound = DxResources.SelectItemSound.Clone();
		private readonly DxSound SubSelectSound = DxResources.SubSelectSound.Clone();
		private readonly DxSound CancelSound = DxResources.PauseSound.Clone();
		private readonly DxSound NoticeSound = DxResources.SingleLineSound.Clone();

		//スコア詳細表示
		private readonly ScoreDetailsView ScoreDetails = new ScoreDetailsView();
		private bool IsViewDetails;

		//削除確認
		private readonly YesNoPanel YesNo = new YesNoPanel();
		private bool IsDeleteConf;
		private bool IsAllDelete;
		private bool IsSelectDelete;

		//その他
		private bool IsSelectMode;

		/// <summary>
		/// The selected entry is DataFiles[PageSelectedIndex * 50 + SelectedIndex]; for example,
		/// page 2 and slot 3 give index 103, which is labelled 104.
		/// </summary>
		private int PageSelectedIndex;
		private int SelectedIndex;
		/// <summary>
		/// Index of the slot in the top visible row, kept in 0..MaxSlideCount by the scroll
		/// helpers.
		/// </summary>
		private int TopViewIndex;

		private const int ViewDataCount = 8;
		private const int DataCount = 50;
		private const int MaxPageCount = 20;

		/// <summary>
		/// Sorted newest first at startup; the option menu can re-sort it in place, and the delete
		/// methods remove entries from it.
		/// </summary>
		private readonly List<ReplayDataFile> DataFiles;
		private bool IsReplay;

		/// <summary>
		/// リプレイ選択シーンを生成します
		/// </summary>
		public ReplaySelectScene()
		{
			//トップ
			MenuTitleText.DrawingArea = new Rectangle(0, 0,
				MenuTitleImage.Width, MenuTitleImage.Height);
			// The page strip sits directly under the title and is half a row tall; the top
			// background wipes down to its bottom so that it covers rows scrolled above the list.
			MenuTitleText.SetMiddle(15);
			var topPageArea = new Rectangle(0, MenuTitleImage.Height,
				Program.WindowSize.Width, DataItemImage.Height / 2);
			TopBackImage.WipeHeight = topPageArea.Bottom;

			BeforeGrayLeftArrow.DrawingArea = topPageArea;
			BeforeGrayLeftArrow.SetMiddle(0);
			BeforeLeftArrow.Location = BeforeGrayLeftArrow.Location;
			BeforeText.DrawingArea = topPageArea;
			BeforeText.StringColor = DxColor.Black;

			NextGrayRightArrow.DrawingArea = topPageArea;
			NextGrayRightArrow.SetMiddle(topPageArea.Width - NextGrayRightArrow.Width);
			NextRightArrow.Location = NextGrayRightArrow.Location;

			GrayUpArrow.DrawingArea = topPageArea;
			GrayUpArrow.SetMiddleCenter();
			UpArrow.Location = GrayUpArrow.Location;

			NextText.DrawingArea = topPageArea;
			NextText.StringColor = DxColor.Black;

			//ボトム
			var bottomPageArea = new Rectangle(0, Program.WindowSize.Height - MenuTitleImage.Height / 2,
				Program.WindowSize.Width, DataItemImage.Height / 2);
			// The bottom background is drawn only over the footer strip, hiding rows scrolled
			// below the visible area.
			BottomBackImage.Y = bottomPageArea.Top;
			BottomBackImage.WipeTop = bottomPageArea.Top;
			BottomBackImage.WipeHeight = bottomPageArea.Height;

			GrayDownArrow.DrawingArea = bottomPageArea;
			GrayDownArrow.SetMiddleCenter();
			DownArrow.Location = GrayDownArrow.Location;

			MaxSlideCount = DataCount - ViewDataCount;

			//スクロールバー
			ScrollBarBack.Location = new Point(Program.WindowSize.Width - ScrollBar.Width, topPageArea.Bottom);
			ScrollBarBack.Size = new Size(ScrollBar.Width, DataItemImage.Height * ViewDataCount);
			ScrollBarBack.Alpha = 127;
			ScrollBar.Location = ScrollBarBack.Location;
			// Example: with a 320-pixel track and a 40-pixel thumb, the thumb moves 280 / 42 ≈
			// 6.67 pixels per row.
			ScrollBarSlideDistance = (float)(ScrollBarBack.Height - ScrollBar.Height) / MaxSlideCount;
			ScrollBarY = ScrollBar.Y;

			//データ
			DataItemImages = new DxImage[DataCount];
			DataEnableItemImages = new DxImage[DataCount];
			DataItemTextImages = new DxString[DataCount];

			// Rows start right under the page strip. Text is inset 50 pixels and narrowed by the
			// scroll bar width so that it does not overlap the bar.
			var startY = TopBackImage.WipeTop + TopBackImage.WipeHeight;
			int height = DataItemImage.Height;

			for (int i = 0; i < DataCount; i++)
			{
				DataItemImages[i] = DataItemImage.Clone();
				DataEnableItemImages[i] = DataEnableItemImage.Clone();
				DataItemTextImages[i] = new DxString(DxStringSize.Default);

				var textArea = new Rectangle(50, startY + height * i,
					DataItemImage.Width - ScrollBar.Width - 50, DataItemImage.Height);
				DataItemTextImages[i].DrawingArea = textArea;
			}

			SelectDataItemTextImage.StringColor = DxColor.Black;

			//メニュー
			MenuItemMng.MenuItemTexts = MenuItems;
			var menuItemWidth = MenuItemMng.MenuItemWidth + 10;
			// Menu height is 5 pixels of padding above each item plus 5 at the end. Each menu is
			// right-aligned and vertically centred in the window.
			int menuHeight = (MenuItemMng.MenuItemHeight + 5) * MenuItems.Length + 5;
			int menuX = Program.WindowSize.Width - menuItemWidth;
			var menuDrawingArea = new Rectangle(menuX, 0, menuItemWidth, Program.WindowSize.Height);
			MenuItemBack.Size = new Size(menuItemWidth, menuHeight);
			MenuItemBack.DrawingArea = menuDrawingArea;
			MenuItemBack.SetMiddleCenter();
			MenuItemBack.RectangleColor = DxColor.SelectedColor;
			MenuItemBack.MinAlpha = 127;
			MenuItemBack.Alpha = MenuItemBack.MaxAlpha;

			var menuMngArea = new Rectangle(MenuItemBack.Location, new Size(menuItemWidth, menuHeight));
			MenuItemMng.DrawingArea = menuMngArea;
			MenuItemMng.Init();
			MenuItemMng.SelectedIndex = 0;

			//オプション
			OptionMenuItemMng.MenuItemTexts = OptionMenuItems;
			menuHeight = (OptionMenuItemMng.MenuItemHeight + 5) * OptionMenuItems.Length + 5;
			menuDrawingArea = new Rectangle(menuX, 0, menuItemWidth, Program.WindowSize.Height);
			OptionMenuItemBack.Size = new Size(menuItemWidth, menuHeight);
			OptionMenuItemBack.DrawingArea = menuDrawingArea;
			OptionMenuItemBack.SetMiddleCenter();
			OptionMenuItemBack.RectangleColor = DxColor.White;
			OptionMenuItemBack.MinAlpha = 127;
			OptionMenuItemBack.Alpha = OptionMenuItemBack.MaxAlpha;

			menuMngArea = new Rectangle(OptionMenuItemBack.Location, new Size(menuItemWidth, menuHeight));
			OptionMenuItemMng.DrawingArea = menuMngArea;
			OptionMenuItemMng.Init();
			OptionMenuItemMng.SelectedIndex = 0;

			//削除確認
			YesNo.YesText = "はい";
			YesNo.NoText = "いいえ";

			//リプレイデータ
			DataFiles = new List<ReplayDataFile>(ReplayDataFile.GetDataFiles());
			// Descending CreateTime, so the newest replay is listed first, matching option menu
			// entry 0.
			DataFiles.Sort((a, b) => b.CreateTime.CompareTo(a.CreateTime));
			SetDataPage();
		}

		/// <summary>
		/// Public so that code holding this scene (it is passed to ReplayScene) can clear the
		/// replay request before reusing the scene.
		/// </summary>
		public void ResetReplayFlags()
		{
			IsReplay = false;
			ResetFlags();
		}

		/// <summary>
		/// 最初の表示項目を設定します
		/// </summary>
		private void SetDataPage()
		{
			var startY = TopBackImage.WipeTop + TopBackImage.WipeHeight;
			int height = DataItemImage.Height;
			// Rebuilds every row of the current page and returns the row images to their
			// unscrolled positions, undoing any scroll offset.
			int index = PageSelectedIndex * DataCount;

			for (int i = 0; i < DataCount; i++)
			{
				var location = new Point(0, startY + height * i);
				DataItemImages[i].Location = location;
				DataEnableItemImages[i].Location = location;

				int dataIndex = index + i;
				// Filled slots show a right-aligned 4-wide number and the name, shortened with
				// "..." to fit. Empty slots show only the number, so every page always lists 50
				// numbered slots.
				if (dataIndex < DataFiles.Count)
				{
					var data = DataFiles[dataIndex];
					string text = string.Format("{0,4} {1}", dataIndex + 1, data.DataName);
					DataItemTextImages[i].SetOmitString(text, "...");
				}
				else
				{
					DataItemTextImages[i].DrawingString = $"{dataIndex + 1,4}";
				}

				DataItemTextImages[i].SetMiddle(50);
			}

			if (PageSelectedIndex > 0)
			{
				// Example: on page index 1 the left label reads 1～50 and the right label reads
				// 101～150.
				BeforeText.DrawingString = $"{(PageSelectedIndex - 1) * DataCount + 1}～{PageSelectedIndex * DataCount}";
				BeforeText.SetMiddle(BeforeGrayLeftArrow.X + BeforeGrayLeftArrow.Width + 5);
			}
			else
			{
				BeforeText.DrawingString = "";
			}

			if (PageSelectedIndex < MaxPageCount - 1)
			{
				NextText.DrawingString = $"{(PageSelectedIndex + 1) * DataCount + 1}～{(PageSelectedIndex + 2) * DataCount}";
				NextText.SetMiddle(NextGrayRightArrow.X - NextText.Width - 5);
			}
			else
			{
				NextText.DrawingString = "";
			}

			// Selection and scroll go back to the top. An unfinished slide is cancelled, because
			// the rows were just repositioned.
			SelectedIndex = 0;
			TopViewIndex = 0;
			//スクロール中でも止める
			IsSlideNow = false;
			SlideDistance = 0;
			// With SelectedIndex and TopViewIndex both 0, SetDownScroll only places the icon on
			// row 0.
			SetSelectedData();
			SetDownScroll();

			ScrollBar.Location = ScrollBarBack.Location;
			ScrollBarY = ScrollBar.Y;
		}

		private void SetSelectedData()
		{
			// Copies the selected row's position and text onto the highlight images. DrawWait
			// calls this every frame of a slide so that the highlight moves with the row.
			var dataImage = DataItemImages[SelectedIndex];
			var text = DataItemTextImages[SelectedIndex];

			SelectDataItemImage.Location = dataImage.Location;
			SelectEnableDataItemImage.Location = dataImage.Location;
			PressDataItemImage.Location = dataImage.Location;

			SelectDataItemTextImage.Location = text.Location;
			SelectDataItemTextImage.DrawingString = text.DrawingString;

		}

		private void SetDownScroll()
		{
			//トップから8番目を越えたら
			if (TopViewIndex < SelectedIndex - ViewDataCount + 1)
			{
				// Runs when the selection falls below the 8th visible row. It starts a slide and
				// leaves the icon in place, because the selected row will slide up to it.
				TopViewIndex += SlideTimes;

				//スクロールが一番下まで来たら
				if (TopViewIndex > MaxSlideCount)
				{
					// Clamps the slide at the bottom. Example: top 40, selected 49, SlideTimes 3
					// gives top 43, which is clamped to 42 with SlideTimes 2; the icon goes where
					// row 47 is now, and row 49 lands there after the 2-row slide.
					SlideTimes = MaxSlideCount - TopViewIndex + SlideTimes;
					TopViewIndex = MaxSlideCount;

					var slideTimeImage = DataItemImages[SelectedIndex - SlideTimes];
					SelectIconImage.Location = new Point(slideTimeImage.X + 15, slideTimeImage.Y + 8);
				}

				IsSlideNow = true;
				IsSlideDown = true;
			}
			else
			{
				var image = DataItemImages[SelectedIndex];
				SelectIconImage.Location = new Point(image.X + 15, image.Y + 8);
			}
		}

		/// <summary>
		/// Mirrors SetDownScroll for upward moves. Outside a slide the icon is simply moved onto
		/// the selected row.
		/// </summary>
		private void SetUpScroll()
		{
			//トップより上なら
			if (SelectedIndex < TopViewIndex)
			{
				TopViewIndex -= SlideTimes;

				//スクロールが一番上まで来たら
				if (TopViewIndex < 0)
				{
					// Example: top 5, selected 2 after a page-up of 8 gives top -3, which becomes
					// a slide of 5 with top 0. The icon goes to row 7's current spot, where row 2
					// lands after the slide.
					SlideTimes = ViewDataCount + TopViewIndex;
					TopViewIndex = 0;
				}

				var slideTimeImage = DataItemImages[SelectedIndex + SlideTimes];
				SelectIconImage.Location = new Point(slideTimeImage.X + 15, slideTimeImage.Y + 8);
				IsSlideNow = true;
				IsSlideDown = false;
			}
			else
			{
				var image = DataItemImages[SelectedIndex];
				SelectIconImage.Location = new Point(image.X + 15, image.Y + 8);
			}
		}

		/// <summary>
		/// 待機中の処理を行います
		/// </summary>
		protected override void DrawWait()
		{
			//スライド
			if (IsSlideNow)
			{
				// Each frame moves a quarter row per row of SlideTimes, so a slide takes about
				// four frames. Integer division can leave a remainder; the end check below trims
				// the last step.
				int slideBase = DataItemImage.Height / 4 * SlideTimes;
				float barSlideBase = ScrollBarSlideDistance / 4 * SlideTimes;
				SlideDistance += slideBase;
				//スライド幅が項目一つ分を超えたら
				if (SlideDistance >= DataItemImage.Height * SlideTimes)
				{
					IsSlideNow = false;
					// Example: row height 42, one row: the steps are 10, 20, 30, 40, 50. At 50 the
					// overshoot of 8 is removed, so the last frame moves only 2 pixels.
					slideBase -= (SlideDistance - DataItemImage.Height * SlideTimes);
					SlideDistance = 0;
				}

				if (!IsSlideDown)
				{
					slideBase *= -1;
					barSlideBase *= -1;
				}

				// Rows move up (Y decreases) when scrolling down; the sign flip above reverses
				// this for upward slides.
				Array.ForEach(DataItemImages, (img) => img.Y -= slideBase);
				Array.ForEach(DataEnableItemImages, (img) => img.Y -= slideBase);
				Array.ForEach(DataItemTextImages, (img) => img.Y -= slideBase);
				SetSelectedData();

				ScrollBarY += barSlideBase;
				ScrollBar.Y = (int)ScrollBarY;
			}

			//背景データの描画
			//描画領域外の場合は描画しない
			foreach (var img in DataItemImages)
				if (img.Y > 0)
					if (img.Y < Program.WindowSize.Height)
						img.Draw();

			//セレクトマーク
			if (IsSelectMode)
			{
				// Marks the rows that are ticked for deletion; stops at the first slot that has no
				// file.
				int index = PageSelectedIndex * DataCount;
				for (int i = 0; i < DataCount; i++)
				{
					//範囲外なら終了
					int dataIndex = index + i;
					if (dataIndex >= DataFiles.Count)
						break;

					if (DataFiles[dataIndex].IsSelected)
						DataEnableItemImages[i].Draw();
				}
			}

			//テキストの描画
			foreach (var text in DataItemTextImages)
				if (text.Y > 0)
					if (text.Y < Program.WindowSize.Height)
						text.Draw();

			//選択アイテムの描画
			if (IsShowMenu || IsReplay || IsViewDetails || (IsDeleteConf && !IsAllDelete))
			{
				// The pressed look shows while an action on this one entry is in progress; an
				// all-files delete confirmation keeps the normal highlight.
				PressDataItemImage.Draw();
			}
			else
			{
				SelectDataItemImage.Draw();
			}

			if (IsSelectMode)
			{
				int index = PageSelectedIndex * DataCount + SelectedIndex;
				if (index < DataFiles.Count && DataFiles[index].IsSelected)
				{
					SelectEnableDataItemImage.Draw();
				}
			}

			SelectDataItemTextImage.Draw();

			//ページ描画
			TopBackImage.DrawWipe();
			BottomBackImage.DrawWipe();

			//キー情報の描画
			if (IsSelectMode)
			{
				SelectModeKeyInfoPanel.Draw();
			}
			else
			{
				KeyInfoPanel.Draw();
			}

			//タイトル
			MenuTitleImage.Draw();
			MenuTitleText.Draw();

			//カーソル情報
			if (SelectedIndex > 0)
			{
				UpArrow.Draw();
			}
			else
			{
				GrayUpArrow.Draw();
			}

			// Arrow greying follows the 50 slot bounds, not the number of files that exist.
			if (SelectedIndex < DataCount - 1)
			{
				DownArrow.Draw();
			}
			else
			{
				GrayDownArrow.Draw();
			}

			//ページ変更時
			if (PageSelectedIndex > 0)
			{
				BeforeLeftArrow.Draw();
				BeforeText.Draw();
			}
			else
			{
				BeforeGrayLeftArrow.Draw();
			}

			if (PageSelectedIndex < MaxPageCount - 1)
			{
				NextRightArrow.Draw();
				NextText.Draw();
			}
			else
			{
				NextGrayRightArrow.Draw();
			}

			//スクロールバーの描画
			ScrollBarBack.DrawAlpha();
			ScrollBar.Draw();

			//メニュー表示時
			if (IsShowMenu)
			{
				// The menu background pulses by fading in and out by 3 alpha per frame, switching
				// direction whenever the fade reports that it has finished.
				if (IsMenuBrightUp ? MenuItemBack.FadeIn(3) : MenuItemBack.FadeOut(3))
				{
					IsMenuBrightUp = !IsMenuBrightUp;
				}
				MenuItemMng.Draw();
			}
			else if (IsShowOptionMenu)
			{
				if (IsOptionMenuBrightUp ? OptionMenuItemBack.FadeIn(3) : OptionMenuItemBack.FadeOut(3))
				{
					IsOptionMenuBrightUp = !IsOptionMenuBrightUp;
				}
				OptionMenuItemMng.Draw();
			}
			//プレイスコア表示時
			else if (IsViewDetails)
			{
				ScoreDetails.DrawWait();
			}
			else if (IsDeleteConf)
			{
				YesNo.Draw();
			}
			else
			{
				//選択アイテムアイコン
				if (!IsSceneChanging)
				{
					// The icon spins only when no overlay is open and the scene is not already
					// leaving.
					SelectIconImage.Rotate(RotateNum);
					RotateNum = (RotateNum + 6) % 360;
				}
			}
		}

		/// <summary>
		/// キーチェックを行います
		/// </summary>
		protected override void CheckKey()
		{
			// Input goes to the topmost layer only: details view, then delete confirmation, then
			// the menus, then the list. Each earlier branch returns.
			if (IsViewDetails)
			{
				CheckScoreDetailsKey();
				return;
			}
			else if (IsDeleteConf)
			{
				YesNo.CheckKey();
				if (YesNo.IsClose)
				{
					if (YesNo.IsYes)
					{
						if (IsAllDelete)
						{
							DeleteAllFiles();
						}
						else if (IsSelectDelete)
						{
							DeleteSelectFiles();
							IsSelectMode = false;
						}
						else
						{
							DeleteFile();
						}
					}
					// The confirmation state is cleared whatever the answer. Select mode ends only
					// after a confirmed selective delete.
					IsDeleteConf = false;
					IsAllDelete = false;
					IsSelectDelete = false;
				}
				return;
			}

			if (IsShowMenu)
			{
				CheckMenuKey();
				return;
			}
			else if (IsShowOptionMenu)
			{
				CheckOptionMenuKey();
				return;
			}

			//決定
			if (KeyManager.OK.IsNewPress)
			{
				// Empty slots ignore OK, so the menus only ever open for an existing file.
				var index = PageSelectedIndex * DataCount + SelectedIndex;
				if (index < DataFiles.Count)
				{
					if (IsSelectMode)
					{
						DataFiles[index].IsSelected = !DataFiles[index].IsSelected;
					}
					else
					{
						MenuItemMng.SelectedIndex = 0;
						IsShowMenu = true;
					}
					SelectItemSound.Play();
				}
			}

			//オプション
			else if (KeyManager.Option.IsNewPress)
			{
				if (IsSelectMode)
				{
					IsDeleteConf = true;
					IsSelectDelete = true;
					string message = $"選択したリプレイデータを削除しますか？";
					YesNo.SetMessageText(message);
					YesNo.IsYes = false;
					SelectItemSound.Play();
				}
				else
				{
					OptionMenuItemMng.SelectedIndex = 0;
					IsShowOptionMenu = true;
					SubSelectSound.Play();
				}
			}

			//下へ
			else if (KeyManager.MenuDown.IsKeepPress && !KeyManager.MenuUp.IsPress)
			{
				// Movement is ignored while a slide runs, so SlideTimes and TopViewIndex are not
				// changed mid-animation. Held keys repeat through IsKeepPress, and pressing both
				// directions does nothing.
				if (!IsSlideNow && SelectedIndex < DataCount - 1)
				{
					SelectedIndex++;
					SetSelectedData();
					SlideTimes = 1;
					SetDownScroll();
					CursorMoveSound.Play();
				}
			}

			//上へ
			else if (KeyManager.MenuUp.IsKeepPress && !KeyManager.MenuDown.IsPress)
			{
				if (!IsSlideNow && SelectedIndex > 0)
				{
					SelectedIndex--;
					SetSelectedData();
					SlideTimes = 1;
					SetUpScroll();
					CursorMoveSound.Play();
				}
			}

			//ページ下へ
			else if (KeyManager.MenuPageRight.IsKeepPress && !KeyManager.MenuPageLeft.IsPress)
			{
				if (!IsSlideNow && SelectedIndex < DataCount - 1)
				{
					// Jumps 8 rows when that many slots remain. Otherwise it goes to the last slot
					// and lets SetDownScroll clamp the slide.
					if (ViewDataCount < DataCount - SelectedIndex)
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

			//ページ上へ
			else if (KeyManager.MenuPageLeft.IsKeepPress && !KeyManager.MenuPageRight.IsPress)
			{
				if (!IsSlideNow && SelectedIndex > 0)
				{
					// Near the top the selection goes to slot 0 and the slide equals the current
					// top index, which brings row 0 back into view.
					if (ViewDataCount < SelectedIndex)
					{
						SlideTimes = ViewDataCount;
						SelectedIndex -= SlideTimes;
					}
					else
					{
						SlideTimes = TopViewIndex;
						SelectedIndex = 0;
						SetSelectedData();
					}
					SetUpScroll();
					CursorMoveSound.Play();
				}
			}

			//ページ変更(次)
			else if (KeyManager.MenuRight.IsKeepPress && !KeyManager.MenuLeft.IsPress)
			{
				if (PageSelectedIndex < MaxPageCount - 1)
				{
					// The guard keeps the page in 0..19, so the modulo never wraps here.
					PageSelectedIndex = (PageSelectedIndex + 1) % MaxPageCount;
					SetDataPage();
					CursorMoveSound.Play();
				}
			}

			//ページ変更(戻り)
			else if (KeyManager.MenuLeft.IsKeepPress && !KeyManager.MenuRight.IsPress)
			{
				if (PageSelectedIndex > 0)
				{
					PageSelectedIndex = (MaxPageCount + PageSelectedIndex - 1) % MaxPageCount;
					SetDataPage();
					CursorMoveSound.Play();
				}
			}

			//終了
			else if (KeyManager.Cancel.IsNewPress)
			{
				if (IsSelectMode)
				{
					IsSelectMode = false;
				}
				else
				{
					// Leaving via Cancel does not set IsReplay, so CloseScene returns to the
					// collection menu.
					ChangeScene();
					IsSceneChanging = true;
				}
				CancelSound.Play();
			}
		}

		private void CheckMenuKey()
		{
			if (KeyManager.OK.IsNewPress)
			{
				SelectItemSound.Play();
				// The OK handler in CheckKey opens this menu only when this index holds a file.
				int dataIndex = PageSelectedIndex * DataCount + SelectedIndex;
				switch (MenuItemMng.SelectedIndex)
				{
					//リプレイ
					case 0:
						IsReplay = true;
						IsSceneChanging = true;
						break;
					//データ詳細
					case 1:
						var details = GetDetails();
						// If loading fails, this returns before IsShowMenu is cleared, so the menu
						// stays open after the error box.
						if (details == null)
							return;
						ScoreDetails.Init(details.Game);
						IsViewDetails = true;
						break;
					//名前の変更
					case 2:
						using (var saveForm = new ReplaySaveForm())
						{
							saveForm.ReplayDataName = DataFiles[dataIndex].DataName;

							if (saveForm.ShowDialog() == DialogResult.OK)
							{
								string errorMes;
								// On success only the label text is updated; the list order is not
								// re-sorted for the new name.
								if (DataFiles[dataIndex].RenameFile(saveForm.ReplayDataName, out errorMes))
								{
									string dataTxt = string.Format("{0,4} {1}", dataIndex + 1, saveForm.ReplayDataName);
									DataItemTextImages[SelectedIndex].DrawingString = dataTxt;
									SelectDataItemTextImage.DrawingString = dataTxt;
									NoticeSound.Play();
									MessageBox.Show("名前を変更しました", Application.ProductName,
										MessageBoxButtons.OK, MessageBoxIcon.Information);
								}
								else
								{
									CancelSound.Play();
									MessageBox.Show("名前の変更に失敗しました\n" + errorMes, Application.ProductName,
										MessageBoxButtons.OK, MessageBoxIcon.Error);
								}
							}
							else
							{
								CancelSound.Play();
							}
						}
						break;
					//削除
					case 3:
						// Only opens the confirmation; DeleteFile runs in CheckKey after a Yes
						// answer.
						string message = DataFiles[dataIndex].DataName + "\n" +
							$"このリプレイデータを削除しますか？";
						YesNo.SetMessageText(message);
						YesNo.IsYes = false;
						IsDeleteConf = true;
						IsAllDelete = false;
						IsSelectDelete = false;
						break;
					default:
						break;
				}
				// Every OK choice closes the menu, including entry 4 (キャンセル), which reaches the
				// default case.
				IsShowMenu = false;
			}
			else if (KeyManager.MenuDown.IsKeepPress && !KeyManager.MenuUp.IsPress)
			{
				MenuItemMng.MoveSelectDown();
				CursorMoveSound.Play();
			}
			else if (KeyManager.MenuUp.IsKeepPress && !KeyManager.MenuDown.IsPress)
			{
				MenuItemMng.MoveSelectUp();
				CursorMoveSound.Play();
			}
			else if (KeyManager.Cancel.IsNewPress)
			{
				IsShowMenu = false;
				CancelSound.Play();
			}
		}

		private void CheckScoreDetailsKey()
		{
			// Without score data the details view has no second page, so Left simply closes it.
			// With score data, Left and Right flip between pages 0 and 1.
			if (!ScoreDetails.HasScore)
			{
				if (KeyManager.OK.IsNewPress || KeyManager.Cancel.IsNewPress || KeyManager.MenuLeft.IsNewPress)
				{
					IsViewDetails = false;
					SubSelectSound.Play();
				}
			}
			else
			{
				if (KeyManager.OK.IsNewPress || KeyManager.Cancel.IsNewPress ||
					(KeyManager.MenuLeft.IsNewPress && ScoreDetails.PageIndex == 0))
				{
					IsViewDetails = false;
					SubSelectSound.Play();
				}
				else if (KeyManager.MenuLeft.IsNewPress && ScoreDetails.PageIndex == 1)
				{
					ScoreDetails.PageIndex--;
					SubSelectSound.Play();
				}
				else if (KeyManager.MenuRight.IsNewPress && ScoreDetails.PageIndex == 0)
				{
					ScoreDetails.PageIndex++;
					SubSelectSound.Play();
				}
			}
		}

		private void CheckOptionMenuKey()
		{
			if (KeyManager.OK.IsNewPress)
			{
				SelectItemSound.Play();
				switch (OptionMenuItemMng.SelectedIndex)
				{
					//作成日時
					case 0:
						// Sorting does not move the cursor, so after the sort the same slot shows
						// whichever file now sits there.
						DataFiles.Sort((a, b) => b.CreateTime.CompareTo(a.CreateTime));
						ResetDataText();
						break;
					//データ名
					case 1:
						// Names are ordered with string.CompareTo, which uses the current
						// culture's comparison.
						DataFiles.Sort((a, b) => a.DataName.CompareTo(b.DataName));
						ResetDataText();
						break;
					//選択削除
					case 2:
						// Starts multi-select with every tick cleared. Files are deleted only
						// after Option and a Yes in the confirmation.
						DataFiles.ForEach((data) => data.IsSelected = false);
						IsSelectMode = true;
						IsAllDelete = false;
						IsSelectDelete = true;
						break;
					//全部削除
					case 3:
						string message = $"すべてのリプレイデータを削除しますか？";
						YesNo.SetMessageText(message);
						YesNo.IsYes = false;
						IsDeleteConf = true;
						IsAllDelete = true;
						IsSelectDelete = false;
						break;
					default:
						break;
				}
				IsShowOptionMenu = false;
			}
			else if (KeyManager.MenuDown.IsKeepPress && !KeyManager.MenuUp.IsPress)
			{
				OptionMenuItemMng.MoveSelectDown();
				CursorMoveSound.Play();
			}
			else if (KeyManager.MenuUp.IsKeepPress && !KeyManager.MenuDown.IsPress)
			{
				OptionMenuItemMng.MoveSelectUp();
				CursorMoveSound.Play();
			}
			else if (KeyManager.Cancel.IsNewPress || KeyManager.Option.IsNewPress)
			{
				IsShowOptionMenu = false;
				CancelSound.Play();
			}
		}

		/// <summary>
		/// ファイルを削除します
		/// </summary>
		private void DeleteFile()
		{
			int index = PageSelectedIndex * DataCount + SelectedIndex;
			string errorMes;
			if (!DataFiles[index].DeleteFile(out errorMes))
			{
				MessageBox.Show("リプレイデータの削除に失敗しました\n" + errorMes, Application.ProductName,
					MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			// The file is removed from the list only after the delete on disk succeeds. Later
			// entries then move up one slot.
			DataFiles.RemoveAt(index);
			ResetDataText();
		}

		/// <summary>
		/// 選択ファイルを削除します
		/// </summary>
		private void DeleteSelectFiles()
		{
			// Failed deletions are reported one by one and kept in the list; every unselected file
			// is kept as well.
			var remainingFiles = new List<ReplayDataFile>();
			foreach (var file in DataFiles)
			{
				if (file.IsSelected)
				{
					string errorMes;
					if (!file.DeleteFile(out errorMes))
					{
						MessageBox.Show("リプレイデータの削除に失敗しました\n" + errorMes, Application.ProductName,
							MessageBoxButtons.OK, MessageBoxIcon.Error);
						remainingFiles.Add(file);
					}
				}
				else
				{
					remainingFiles.Add(file);
				}
			}

			DataFiles.Clear();
			DataFiles.AddRange(remainingFiles);
			ResetDataText();
		}

		/// <summary>
		/// 全てのファイルを削除します
		/// </summary>
		private void DeleteAllFiles()
		{
			// RemoveAll drops an entry only when its file was deleted, so failures stay listed.
			DataFiles.RemoveAll((data) =>
			{
				string errorMes;
				if (data.DeleteFile(out errorMes))
					return true;
				MessageBox.Show("リプレイデータの削除に失敗しました\n" + errorMes, Application.ProductName,
					MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			});

			ResetDataText();
		}

		/// <summary>
		/// テキストを再適応します
		/// </summary>
		private void ResetDataText()
		{
			// Updates only the labels, leaving row positions and scroll untouched. After deletions
			// the slots past the end show bare numbers.
			int index = PageSelectedIndex * DataCount;

			for (int i = 0; i < DataCount; i++)
			{
				int dataIndex = index + i;
				if (dataIndex < DataFiles.Count)
				{
					var data = DataFiles[dataIndex];
					string text = string.Format("{0,4} {1}", dataIndex + 1, data.DataName);
					DataItemTextImages[i].SetOmitString(text, "...");
				}
				else
				{
					DataItemTextImages[i].DrawingString = $"{dataIndex + 1,4}";
				}
			}

			// Refreshes the highlighted copy, since it holds its own text rather than a reference
			// to the row.
			var selectedText = DataItemTextImages[SelectedIndex];
			SelectDataItemTextImage.DrawingString = selectedText.DrawingString;
		}

		/// <summary>
		/// 選択しているリプレイ詳細を取得します
		/// </summary>
		/// <returns></returns>
		private ReplayDetails GetDetails()
		{
			int dataIndex = PageSelectedIndex * DataCount + SelectedIndex;
			string errorMes;
			// Reads the replay from disk on each call; on failure it shows an error box and
			// returns null.
			var details = ReplayDetails.Load(DataFiles[dataIndex].FilePath, out errorMes);
			if (details == null)
			{
				MessageBox.Show("リプレイデータの取得に失敗しました\n" + errorMes, Application.ProductName,
					MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			return details;
		}

		public override void CloseScene()
		{
			if (IsReplay)
			{
				// Loaded again here so that the replay scene receives fresh details. This scene is
				// passed along with them.
				var details = GetDetails();
				if (details != null)
				{
					//リプレイシーンへ
					NextScene = new ReplayScene(details, false, this);

					//BGM停止
					MenuBackgroundMusic.Stop();
				}
				else
				{
					// If loading fails, a new selection scene is built, which rereads and re-sorts
					// the file list.
					NextScene = new ReplaySelectScene();
				}
			}
			else
			{
				// Normal exit back to the collection menu, passing 3 to its constructor.
				NextScene = new CollectionMenuScene(3);
			}
		}
	}
}
