/*
 * Shows the background-music list as pages of 50 rows, eight visible at a time. The user can mark
 * one file as CheckedBgm (saved to the SelectedBgm setting), play or stop a file, add files, sort
 * the list, and delete one file, the selected files or all of them. The constructor lays out the
 * header, footer, arrows, scroll bar and both pop-up menus, then SetDataPage fills the rows for
 * the current page. CheckKey sends input to whichever mode is active, and cursor moves only set
 * SlideTimes and TopViewIndex through SetDownScroll or SetUpScroll. DrawWait then animates the
 * pending slide by moving every row image, the check icon and the scroll bar, and it re-places the
 * highlight through SetSelectedData.
 */
using System;
using System.Drawing;
using Kowaris_ex.DxUtility;
using Kowaris_ex.KeyInput;
using Kowaris_ex.Game;

namespace Kowaris_ex.Secenes.MenuScenes.Options
{
	/// <summary>
	/// CheckKey and DrawWait test the mode flags in a fixed order: delete confirmation, item menu,
	/// option menu, then the list itself. The handlers never leave more than one of IsDeleteConf,
	/// IsShowMenu and IsShowOptionMenu set, because each one clears its own flag before another
	/// mode is raised.
	/// </summary>
	class BackMusicListScene : FadeScene
	{
		//================================================
		//表示用情報
		//================================================
		#region 表示用情報

		//キー入力説明パネル
		private KeyInfoMessagePanel KeyInfoPanel =
			new KeyInfoMessagePanel( //「\」は改行
				$"{KeyManager.MenuUp}{KeyManager.MenuDown} カーソル移動  " +
				$"{KeyManager.OK} 決定\n" +
				$"{KeyManager.MenuPageLeft}{KeyManager.MenuPageRight} スクロール  " +
				$"{KeyManager.Option} オプション\n" +
				$"{KeyManager.MenuLeft}{KeyManager.MenuRight} ページ切替  " +
				$"{KeyManager.Cancel} 戻る"
			);

		//選択モードの時のキー入力説明パネル
		private KeyInfoMessagePanel SelectModeKeyInfoPanel =
			new KeyInfoMessagePanel( //「\」は改行
				$"{KeyManager.MenuUp}{KeyManager.MenuDown} カーソル移動  " +
				$"{KeyManager.OK} 選択\n" +
				$"{KeyManager.MenuPageLeft}{KeyManager.MenuPageRight} スクロール  " +
				$"{KeyManager.Option} 削除\n" +
				$"{KeyManager.MenuLeft}{KeyManager.MenuRight} ページ切替  " +
				$"{KeyManager.Cancel} キャンセル"
			);

		//================================================
		//タイトル部

		//タイトル背景
		private DxImage TopBackImage =
			DxResources.GrayBackImage.Clone();
		//フッター背景
		private DxImage BottomBackImage =
			DxResources.GrayBackImage.Clone();
		//メニュータイトル
		private DxImage MenuTitleImage =
			DxResources.GrayMenuImage.Clone();
		private DxString MenuTitleText =
			new DxString("BGMマイリスト", DxStringSize.Default);
		//前ページ
		private DxImage BeforeGrayLeftArrow =
			DxResources.GrayLeftArrow.Clone();
		private DxImage BeforeLeftArrow =
			DxResources.LeftArrow.Clone();
		/// <summary>
		/// Shows the row range of the previous page, filled in by SetDataPage; it is left empty on
		/// page 0.
		/// </summary>
		private DxString BeforeText = new DxString(DxStringSize.Default);
		//次ページ
		private DxImage NextGrayRightArrow =
			DxResources.GrayRightArrow.Clone();
		private DxImage NextRightArrow =
			DxResources.RightArrow.Clone();
		private DxString NextText = new DxString(DxStringSize.Default);

		//================================================
		//メイン部

		//チェック中のアイコン
		private DxImage CheckIcon = DxResources.CheckIcon.Clone();
		//選択中のBGMのファイル名
		private string CheckedBgm = "";
		//表示する時はTrue
		private bool CheckIconVisible;

		//カーソルがリストの最上部にいませええ
		private DxImage UpArrow =
			DxResources.UpArrow.Clone();
		//カーソルがリストの最上部にいるよおおお
		private DxImage GrayUpArrow =
			DxResources.GrayUpArrow.Clone();

		//カーソルがリストの最下部にいませええ
		private DxImage DownArrow =
			DxResources.DownArrow.Clone();
		//カーソルがリストの最下部にいるよおおお
		private DxImage GrayDownArrow =
			DxResources.GrayDownArrow.Clone();

		//スクロールバーを下ろす時はTrue
		private bool IsSlideDown = true;
		/// <summary>
		/// Moves inside ScrollBarBack; ScrollBarY keeps the fractional position so per-row steps
		/// smaller than a pixel add up instead of being lost to rounding.
		/// </summary>
		private DxImage ScrollBar =
			DxResources.ScrollBar.Clone();
		private DxRectangle ScrollBarBack = new DxRectangle();
		//スクロールバーをスライドする距離
		private readonly float ScrollBarSlideDistance;
		//スクロールバーの現在地(小数点以下については捨てて表示している)
		private float ScrollBarY;

		//説明文の最大スライド回数
		private readonly int MaxSlideCount;
		//説明文のスライド回数
		private int SlideTimes;
		//説明文がスライド中の時はTrue
		private bool IsSlideNow;
		//説明文のスライド移動量
		private int SlideDistance;

		//リストのパネル画像
		private DxImage DataItemImage =
			DxResources.LongMenuItemImage.Clone();
		/// <summary>
		/// Template for DataEnableItemImages, the overlay drawn on rows whose IsSelected is set
		/// while select mode is on.
		/// </summary>
		private DxImage DataEnableItemImage =
			DxResources.LongEnableMenuItemImage.Clone();
		//リストのパネル画像
		private DxImage[] DataItemImages;
		//リストの有効なパネル画像
		private DxImage[] DataEnableItemImages;
		//リストの詳細テキスト
		private DxString[] DataItemTextImages;
		//選択中のパネル画像
		private DxImage SelectDataItemImage =
			DxResources.LongSelectMenuItemImage.Clone();
		//選択中の有効なパネル画像
		private DxImage SelectEnableDataItemImage =
			DxResources.LongSelectEnableMenuItemImage.Clone();
		//選択中のテキスト
		private DxString SelectDataItemTextImage =
			new DxString(DxStringSize.Default);

		//選択アイコン
		private DxImage SelectIconImage = DxResources.SelectIconImage.Clone();
		//アイコンの回転番号
		private int RotateNum;

		//押下中のパネル画像
		private DxImage PressDataItemImage =
			DxResources.PressLongMenuItemImage.Clone();

		//メニュー背景
		private DxRectangle MenuItemBack = new DxRectangle();
		/// <summary>
		/// Order matters. CheckMenuKey switches on the index: 0 toggles CheckedBgm, 1 plays or
		/// stops, 2 adds, 3 asks to delete, and 4 has no case and just closes. CheckKey also
		/// rewrites the texts of 0 and 1 and the valid states of 0, 1 and 3.
		/// </summary>
		private string[] MenuItems =
			{	"ゲームBGMに設定",	"再生",	"BGM追加",	"削除",	"キャンセル"	};
		//メニュー項目管理君
		private MenuItemManager MenuItemMng = new MenuItemManager();
		//メニュー表示中はTrue
		private bool IsShowMenu;
		//メニュー押してる中だったらTrue
		private bool IsPress;
		//メニュー背景の明るさ変更用
		private bool IsMenuBrightUp = true;

		//オプションメニュー背景
		private DxRectangle OptionMenuItemBack =
			new DxRectangle();
		/// <summary>
		/// Indexed by CheckOptionMenuKey: 0 adds, 1 sorts by creation time, 2 sorts by name, 3
		/// enters select mode, and 4 asks to delete all. Index 5 has no case and only closes the
		/// menu.
		/// </summary>
		private string[] OptionMenuItems =
		{
			"BGM追加",		"追加順でソート",
			"名前順でソート",	"選択削除",	"すべて削除",		"キャンセル"
		};
		MenuItemManager OptionMenuItemMng =
			new MenuItemManager();
		//オプションメニュー表示中だったらTrue
		private bool IsShowOptionMenu;
		//メニュー背景の明るさ変更用
		private bool IsOptionMenuBrightUp = true;

		//SE
		DxSound CursorMoveSound =
			DxResources.CursorMoveSound.Clone();
		DxSound SelectItemSound =
			DxResources.SelectItemSound.Clone();
		DxSound SubSelectSound =
			DxResources.SubSelectSound.Clone();
		DxSound CancelSound =
			DxResources.PauseSound.Clone();

		//はい・いいえくんパネル
		private YesNoPanel YesNo = new YesNoPanel();
		//削除確認中だったらTrue
		private bool IsDeleteConf;
		//全部削除する時はTrue
		private bool IsAllDelete;
		//選択したBGM削除する時はTrue
		private bool IsSelectDelete;
		//選択モード中はTrue
		private bool IsSelectMode;

		//================================================
		//データ部

		//現在のページ番号
		private int PageSelectedIndex;
		//カーソルの選択番号
		private int SelectedIndex;
		//リストの最も上にあるオブジェクトの番号
		private int TopViewIndex;
		//一画面に表示する数
		private const int ViewDataCount = 8;
		//一度に読み込む数
		private const int DataCount = 50;
		//ページの最大枚数
		private const int MaxPageCount = 20;
		//現在再生しているBGMのファイル名
		private string NowPlaying = "";
		//BGM管理君
		private BackgroundMusic BackMusics =
			BackgroundMusic.BackMusic;
		#endregion
		//================================================
		//メソッド
		//================================================
		public BackMusicListScene()
		{
			BackMusics.IsBgmDefault = false;
			// With an empty list OpenMusicFile is called at once. If it returns false, the scene
			// asks to change and returns before any layout, so nothing below, including
			// SetDataPage, runs.
			if (BackMusics.MusicCount == 0)
			{
				if (!BackMusics.OpenMusicFile())
				{
					NeedsChangeScene = true;
					return;
				}
			}

			Properties.Settings setting = Properties.Settings.Default;
			// CheckedBgm starts from the saved SelectedBgm setting, and CloseScene writes it back.
			CheckedBgm = setting.SelectedBgm;

			#region タイトル部

			//上メニュータイトルテキスト
			MenuTitleText.DrawingArea =
				new Rectangle(0, 0, MenuTitleImage.Width, MenuTitleImage.Height);
			MenuTitleText.SetMiddle(15);

			//上戻る君

			//矢印を表示する場所
			Rectangle rect = new Rectangle(
				0, MenuTitleImage.Height,
				Program.WindowSize.Width, DataItemImage.Height / 2
			);
			// The top background covers the title and the arrow strip below it. List rows start at
			// its WipeTop + WipeHeight and pass underneath it when scrolled, because DrawWait
			// draws it after the rows.
			TopBackImage.WipeHeight = rect.Bottom;

			//左矢印グレーVer（無効時）
			BeforeGrayLeftArrow.DrawingArea = rect;//表示場所を上戻る君に指定
			BeforeGrayLeftArrow.SetMiddle(0);
			//左矢印明るいVer（有効時）
			BeforeLeftArrow.Location = BeforeGrayLeftArrow.Location;
			//テキストの位置を上戻る君に指定
			BeforeText.DrawingArea = rect;
			BeforeText.StringColor = DxColor.Black;//文字色

			//右矢印グレーVer（無効時）
			NextGrayRightArrow.DrawingArea = rect;
			NextGrayRightArrow.SetMiddle(rect.Width - NextGrayRightArrow.Width);
			//右矢印明るいVer（有効時）
			NextRightArrow.Location = NextGrayRightArrow.Location;
			//上矢印（無効時）
			GrayUpArrow.DrawingArea = rect;
			GrayUpArrow.SetMiddleCenter();
			//上矢印（有効時）
			UpArrow.Location = GrayUpArrow.Location;
			//テキストの位置を上戻る君に指定
			NextText.DrawingArea = rect;
			NextText.StringColor = DxColor.Black;//文字色

			//下戻る君
			Rectangle bottomRect = new Rectangle(
				0, Program.WindowSize.Height - MenuTitleImage.Height / 2,
				Program.WindowSize.Width, DataItemImage.Height / 2
			);
			// The footer's Y and wipe values mark a strip at the bottom of the window; DrawWait
			// draws it after the rows so rows scrolling down pass under it.
			BottomBackImage.Y = bottomRect.Top;
			BottomBackImage.WipeTop = bottomRect.Top;
			BottomBackImage.WipeHeight = bottomRect.Height;

			//下矢印（無効時）
			GrayDownArrow.DrawingArea = bottomRect;
			GrayDownArrow.SetMiddleCenter();
			//下矢印（有効時）
			DownArrow.Location = GrayDownArrow.Location;
			#endregion
			#region メイン部部

			//説明文の最大スライド回数を計算しとく
			MaxSlideCount = DataCount - ViewDataCount;

			//スクロールバー背景を移動先としておく
			ScrollBarBack.Location = new Point(
				Program.WindowSize.Width - ScrollBar.Width, rect.Bottom
			);
			// The track is exactly eight rows tall, matching the visible window.
			ScrollBarBack.Size = new Size(ScrollBar.Width, DataItemImage.Height * ViewDataCount);
			ScrollBarBack.Alpha = 127;
			//スクロールバーの座標を補正
			ScrollBar.Location = ScrollBarBack.Location;
			// Per-row step of the bar: the track's free length divided by the 42 possible scroll
			// positions (MaxSlideCount = 50 - 8). For example, a 480-pixel track and a 60-pixel
			// bar give (480 - 60) / 42 = 10 pixels per row, so the bar reaches the bottom when
			// TopViewIndex is 42.
			ScrollBarSlideDistance = (ScrollBarBack.Height - ScrollBar.Height) / (float)MaxSlideCount;
			ScrollBarY = ScrollBar.Y;

			//リストのパネル画像
			//リストの有効なパネル画像
			//リストのテキスト作成
			DataItemImages = new DxImage[DataCount];
			DataEnableItemImages = new DxImage[DataCount];
			DataItemTextImages = new DxString[DataCount];

			//各リストの座標が確定できないので、仮の位置を割り振っておく
			int dataTop = TopBackImage.WipeTop + TopBackImage.WipeHeight;//データ表示の最上部位置
			int itemHeight = DataItemImage.Height;//項目一つの高さ

			//各メニューで使用するデータを初期化
			for (int i = 0; i < DataCount; i++)
			{
				DataItemImages[i] = DataItemImage.Clone();
				DataEnableItemImages[i] = DataEnableItemImage.Clone();
				DataItemTextImages[i] = new DxString(DxStringSize.Default);

				//座標所まで確定する
				rect = new Rectangle(
					50, dataTop + itemHeight * i,
					DataItemImage.Width - ScrollBar.Width - 50, DataItemImage.Height
				);
				// Text drawing areas are set only here, at each row's unscrolled position;
				// scrolling later changes only Location.
				DataItemTextImages[i].DrawingArea = rect;
			}
			SelectDataItemTextImage.StringColor = DxColor.Black;//文字色
			#endregion
			#region メニュー部

			MenuItemMng.MenuItemTexts = MenuItems;
			//メニューの横は最長文字幅＋10、縦は(項目の高さ＋5)＊項目数＋5
			int width = MenuItemMng.MenuItemWidth + 10;
			// Example: with 30-pixel items, (30 + 5) * 5 + 5 = 180 pixels, which is 5 pixels of
			// padding above each item plus 5 at the end.
			int height = (MenuItemMng.MenuItemHeight + 5) * MenuItems.Length + 5;
			// Both menus use this left edge and width, so they sit flush with the right edge of
			// the window.
			int left = Program.WindowSize.Width - width;

			//メニュー背景を画面右端に表示
			rect = new Rectangle(left, 0, width, Program.WindowSize.Height);
			MenuItemBack.Width = width;
			MenuItemBack.Height = height;
			MenuItemBack.DrawingArea = rect;
			// Centres the background vertically in a full-height strip on the right; the item
			// manager then gets the resulting location as its area.
			MenuItemBack.SetMiddleCenter();
			MenuItemBack.RectangleColor = DxColor.SelectedColor;
			MenuItemBack.MinAlpha = 127;
			MenuItemBack.Alpha = MenuItemBack.MaxAlpha;

			rect = new Rectangle(MenuItemBack.Location, new Size(width, height));
			MenuItemMng.DrawingArea = rect;
			MenuItemMng.Init();//初期化
			MenuItemMng.SelectedIndex = 0;
			#endregion
			#region オプションメニュー部

			//パネル関連
			OptionMenuItemMng.MenuItemTexts = OptionMenuItems;

			// Only the height is recomputed for the six option items; width and left are reused
			// from the item menu.
			height = (OptionMenuItemMng.MenuItemHeight + 5) * OptionMenuItems.Length + 5;

			//背景を画面右端に表示
			rect = new Rectangle(left, 0, width, Program.WindowSize.Height);
			OptionMenuItemBack.Width = width;
			OptionMenuItemBack.Height = height;
			OptionMenuItemBack.DrawingArea = rect;
			OptionMenuItemBack.SetMiddleCenter();
			OptionMenuItemBack.RectangleColor = DxColor.White;
			OptionMenuItemBack.MinAlpha = 127;
			OptionMenuItemBack.Alpha = OptionMenuItemBack.MaxAlpha;

			rect = new Rectangle(OptionMenuItemBack.Location, new Size(width, height));
			OptionMenuItemMng.DrawingArea = rect;
			OptionMenuItemMng.Init();//初期化
			OptionMenuItemMng.SelectedIndex = 0;
			#endregion
			#region 確認くん

			//はい・いいえのテキスト
			YesNo.YesText = "はい";
			YesNo.NoText = "いいえ";
			#endregion
			//追加順でソート
			BackMusics.SortMusicsForCreateTime();
			// SingleBgm holds -1 until the play item sets it to a list index.
			BackMusics.SingleBgm = -1;
			// Must run after the arrays and the title strip are set up, because it reads
			// TopBackImage and DataItemImages.
			SetDataPage();
		}
		//================================================
		//データ変更
		//================================================
		#region データ処理
		private void SetDataPage()
		{
			// Rebuilds the whole page. Every row goes back to its unscrolled position, and texts
			// are refilled from absolute indices PageSelectedIndex * 50 + i. The cursor and scroll
			// reset to the top, and any slide in progress is dropped. Used on construction and on
			// page changes, unlike ResetDataText, which keeps positions.
			int top = TopBackImage.WipeTop + TopBackImage.WipeHeight;//データ表示の最上部位置
			int itemHeight = DataItemImage.Height;//項目一つの高さ
			int pageTopIndex = (PageSelectedIndex) * DataCount;
			//チェック中のアイコンは新しく表示するやつになったよ
			CheckIconVisible = false;
			//表示場所
			//詳細
			for (int i = 0; i < DataCount; i++)
			{
				Point pt = new Point(0, top + itemHeight * i);
				DataItemImages[i].Location = pt;
				DataEnableItemImages[i].Location = pt;

				//実際のデータ
				int num = pageTopIndex + i;
				// Rows past the end of the list still exist and show only their number, so all 50
				// rows are always laid out.
				if (num < BackMusics.MusicCount)
				{
					DxSound data = BackMusics.BackMusics[num];
					// The number is right-aligned in four characters, followed by the name, so
					// index 56 shows as "  57" and the name. SetOmitString cuts long names with an
					// ellipsis.
					string text = $"{num + 1, 4} {data.FileName}";
					DataItemTextImages[i].SetOmitString(text, "...");
					if (CheckedBgm == data.FileName)
					{//現在選んでるBGMならチェックアイコンを描画
						CheckIcon.Location =
							new Point(pt.X + 15, pt.Y);
						CheckIconVisible = true;
					}
				}
				else
					DataItemTextImages[i].DrawingString = $"{num + 1, 4}";

				//テキストも配置移動
				DataItemTextImages[i].SetMiddle(50);
			}

			//左矢印
			if (0 < PageSelectedIndex)
			{
				// Range of the previous page, counted from 1: on page 2 this is 51～100.
				BeforeText.DrawingString =
					$"{(PageSelectedIndex - 1) * DataCount + 1}～{PageSelectedIndex * DataCount}";
				BeforeText.SetMiddle(BeforeGrayLeftArrow.X + BeforeGrayLeftArrow.Width + 5);
			}
			else
				BeforeText.DrawingString = "";

			//右矢印
			if (PageSelectedIndex < MaxPageCount - 1)
			{
				// Range of the next page: on page 0 this is 51～100. It is empty on the last page,
				// index 19.
				NextText.DrawingString =
					$"{(PageSelectedIndex + 1) * DataCount + 1}～{(PageSelectedIndex + 2) * DataCount}";
				NextText.SetMiddle(NextGrayRightArrow.X - NextText.Width - 5);
			}
			else
				NextText.DrawingString = "";

			//カーソル移動、スクロールも確認
			SelectedIndex = 0;
			// Cursor and scroll return to the top, and a half-finished slide is abandoned because
			// the rows were just repositioned.
			TopViewIndex = 0;
			//スクロール中でも止める
			IsSlideNow = false;
			SlideDistance = 0;
			// SetSelectedData, then SetDownScroll. With cursor and top both 0, the scroll test
			// fails, so this only places the highlight and the select icon on row 0.
			SetSelectedData();
			SetDownScroll();
			// The bar jumps back to the track top without animation, and ScrollBarY is resynced so
			// later fractional steps start from there.
			ScrollBar.Location = ScrollBarBack.Location;
			ScrollBarY = ScrollBar.Y;
		}

		/// <summary>
		/// Moves the highlight, the enabled highlight and the pressed panel onto the cursor row's
		/// current screen position and copies the row's text. DrawWait calls it during a slide so
		/// the highlight follows the moving row.
		/// </summary>
		private void SetSelectedData()
		{
			DxImage selectedDataItemImage = DataItemImages[SelectedIndex];
			DxString selectedDataItemTextImage = DataItemTextImages[SelectedIndex];
			//アイテム
			SelectDataItemImage.Location = selectedDataItemImage.Location;
			SelectEnableDataItemImage.Location = selectedDataItemImage.Location;
			PressDataItemImage.Location = selectedDataItemImage.Location;
			//テキスト
			SelectDataItemTextImage.Location = selectedDataItemTextImage.Location;
			SelectDataItemTextImage.DrawingString =
				selectedDataItemTextImage.DrawingString;
		}

		/// <summary>
		/// Handles a cursor that moved down by SlideTimes rows. If the cursor is now below the last
		/// visible row (TopViewIndex + 7), TopViewIndex advances and a slide starts. The select
		/// icon stays where it is, because the list slides by as many rows as the cursor moved,
		/// except when the top gets clamped.
		/// </summary>
		private void SetDownScroll()
		{
			if (TopViewIndex < SelectedIndex - ViewDataCount + 1)
			{
				TopViewIndex += SlideTimes;
				if (MaxSlideCount < TopViewIndex)
				{
					// Clamps to the last scroll position and shrinks the slide to what is left.
					// Example: top 38, and the cursor jumps from 45 to 49 with SlideTimes 5. The
					// top becomes 43, so SlideTimes = 42 - 43 + 5 = 4 and the top is set to 42.
					SlideTimes = MaxSlideCount - TopViewIndex + SlideTimes;
					TopViewIndex = MaxSlideCount;

					//アイコン君は色味が変わるからここは親切にセットしてあげてね
					DxImage selectedDataItemImage = DataItemImages[SelectedIndex - SlideTimes];
					// Row SelectedIndex - SlideTimes is currently on screen where the cursor row
					// will land after the shortened slide, so the icon goes there now; in the
					// example above that is row 45.
					SelectIconImage.Location =
						new Point(selectedDataItemImage.X + 15, selectedDataItemImage.Y + 8);
				}
				// DrawWait picks up the slide from these flags.
				IsSlideNow = true;
				IsSlideDown = true;
			}
			else
			{
				//アイコン君は親切にセットしてあげてね
				DxImage selectedDataItemImage = DataItemImages[SelectedIndex];
				// No scroll is needed, so the icon goes straight onto the cursor row.
				SelectIconImage.Location =
					new Point(selectedDataItemImage.X + 15, selectedDataItemImage.Y + 8);
			}
		}

		/// <summary>
		/// Mirror of SetDownScroll for upward moves, triggered when the cursor rises above
		/// TopViewIndex. Here the icon is always repositioned.
		/// </summary>
		private void SetUpScroll()
		{
			if (SelectedIndex < TopViewIndex)
			{
				TopViewIndex -= SlideTimes;
				if (TopViewIndex < 0)
				{
					// Only an eight-row page jump can push the top below 0, and then 8 +
					// TopViewIndex equals the old top. Example: top 5, cursor moves from 9 to 1;
					// the top becomes -3, so SlideTimes = 5 and the top is set to 0.
					SlideTimes = ViewDataCount + TopViewIndex;
					TopViewIndex = 0;
				}
				//アイコン君は色味が変わるからここは親切にセットしてあげてね
				DxImage selectedDataItemImage = DataItemImages[SelectedIndex + SlideTimes];
				// Row SelectedIndex + SlideTimes currently occupies the spot the cursor row will
				// slide into; in the example, row 6 for cursor 1.
				SelectIconImage.Location =
					new Point(selectedDataItemImage.X + 15, selectedDataItemImage.Y + 8);
				IsSlideNow = true;
				IsSlideDown = false;
			}
			else
			{
				//アイコン君は親切にセットしてあげてね
				DxImage selectedDataItemImage = DataItemImages[SelectedIndex];
				SelectIconImage.Location =
					new Point(selectedDataItemImage.X + 15, selectedDataItemImage.Y + 8);
			}
		}
		#endregion
		//================================================
		//表示系
		//================================================
		#region 表示系
		//待機状態での描画処理
		protected override void DrawWait()
		{
			// While IsPlayingNow is set, Play(true) is called on every DrawWait.
			if (BackMusics.IsPlayingNow)
				BackMusics.Play(true);

			//ここから移動処理
			if (IsSlideNow)
			{
				// The slide moves in quarter-row steps: each call moves Height / 4 * SlideTimes
				// pixels, using integer division. For example, 60-pixel rows and a three-row slide
				// give 15 * 3 = 45 pixels.
				int slide = DataItemImage.Height / 4 * SlideTimes;
				float barSlide = ScrollBarSlideDistance / 4 * SlideTimes;

				SlideDistance += slide;

				// When the accumulated distance reaches the full SlideTimes rows, the slide ends
				// and the last step is trimmed so the rows stop exactly. With 62-pixel rows and
				// one row, each step is 15 pixels. The fifth step reaches 75, so it is cut by 13
				// to 2 pixels, making 62 in total.
				if (DataItemImage.Height * SlideTimes <= SlideDistance)
				{
					IsSlideNow = false;
					slide -= SlideDistance - (DataItemImage.Height * SlideTimes);
					SlideDistance = 0;
				}

				if (!IsSlideDown)
				{
					// Rows move up by subtracting slide, so a positive value scrolls further down
					// the list. Negating both values reverses the rows and the bar for an upward
					// slide.
					slide *= -1;
					barSlide *= -1;
				}

				//データも移動しておく
				Array.ForEach(DataItemImages, img =>
				{
					img.Location = new Point(img.Location.X, img.Location.Y - slide);
				});
				Array.ForEach(DataEnableItemImages, img =>
				{
					img.Location = new Point(img.Location.X, img.Location.Y - slide);
				});
				Array.ForEach(DataItemTextImages, img =>
				{
					img.Location = new Point(img.Location.X, img.Location.Y - slide);
				});

				// The check icon shifts with the rows so it stays on its file's row.
				CheckIcon.Location = new Point(
						CheckIcon.Location.X, CheckIcon.Location.Y - slide
				);

				// Keeps the highlight on the cursor row as it moves.
				SetSelectedData();

				//スクロールバーの座標
				//移動先座標を更新しておくよおおおおおおおん
				ScrollBarY += barSlide;
				// Uses the integer part of the accumulated float position.
				ScrollBar.Location = new Point(ScrollBar.Location.X, (int)ScrollBarY);
			}

			//リスト描画
			int pageTopIndex = (PageSelectedIndex) * DataCount;//表示中ページの最上部位置
			// Rows whose Y is 0 or less, or at least the window height, are skipped. Rows partly
			// under the header or footer are still drawn, and those backgrounds cover them further
			// down.
			for (int i = 0; i < DataCount; i++)
			{
				DxImage itemImage = DataItemImages[i];
				//ドカンと最上部より前～ドカン最下部より前にある場合のみ描画
				if (0 < itemImage.Location.Y)
				{
					if (itemImage.Location.Y < Program.WindowSize.Height)
					{
						itemImage.Draw();
						int dataNum = pageTopIndex + i;
						// In select mode, only rows holding a real file with IsSelected set get
						// the enabled overlay.
						if (IsSelectMode && dataNum < BackMusics.MusicCount &&
							BackMusics.BackMusics[dataNum].IsSelected)
						{
							//リストの有効なパネル画像
							DataEnableItemImages[i].Draw();
						}

						DataItemTextImages[i].Draw();
					}
				}
			}

			//確認中も表示
			if ((IsShowMenu && IsPress) || (IsDeleteConf && !IsAllDelete))
				PressDataItemImage.Draw();
			else
				SelectDataItemImage.Draw();

			// The cursor row's enabled highlight uses the absolute index, as in the row loop.
			if (IsSelectMode)
			{//選択モード中なら
				int selNum = PageSelectedIndex * DataCount + SelectedIndex;
				if (selNum < BackMusics.MusicCount &&
					BackMusics.BackMusics[selNum].IsSelected)
				{
					//リストの有効なパネル画像
					SelectEnableDataItemImage.Draw();
				}
			}

			// Drawn after the panels so the cursor text sits on top of the highlight.
			SelectDataItemTextImage.Draw();

			//チェック中のアイコンも描画
			if (CheckIconVisible)
				CheckIcon.Draw();

			//戻る背景を描画
			TopBackImage.DrawWipe();
			//戻る背景を描画
			BottomBackImage.DrawWipe();

			//操作説明
			if (IsSelectMode)
				SelectModeKeyInfoPanel.Draw();
			else
				KeyInfoPanel.Draw();

			//メニュータイトル
			MenuTitleImage.Draw();
			MenuTitleText.Draw();

			//上矢印
			if (0 < SelectedIndex)
				UpArrow.Draw();
			else
				GrayUpArrow.Draw();

			//下矢印
			if (SelectedIndex < DataCount - 1)
				DownArrow.Draw();
			else
				GrayDownArrow.Draw();

			//ページ矢印
			if (0 < PageSelectedIndex)
			{//有効になってるなら
				BeforeLeftArrow.Draw();
				BeforeText.Draw();
			}
			else
				BeforeGrayLeftArrow.Draw();
			// Page arrows and range texts light up only when a neighbouring page exists, matching
			// the guards on MenuRight and MenuLeft in CheckKey.
			if (PageSelectedIndex < MaxPageCount - 1)
			{//有効になってるなら
				NextRightArrow.Draw();
				NextText.Draw();
			}
			else
				NextGrayRightArrow.Draw();

			//スクロールバー
			ScrollBarBack.DrawAlpha();
			// Drawn after the footer, so the bar sits above both the rows and the footer.
			ScrollBar.Draw();

			if (IsShowMenu)
			{
				// The background fades one way until the fade call returns true, then reverses, so
				// it pulses while the menu is open.
				if (IsMenuBrightUp ?
					MenuItemBack.FadeIn(3) : MenuItemBack.FadeOut(3))
					IsMenuBrightUp = !IsMenuBrightUp;
				MenuItemMng.Draw();
			}
			else if (IsShowOptionMenu)
			{
				if (IsOptionMenuBrightUp ?
					OptionMenuItemBack.FadeIn(3) : OptionMenuItemBack.FadeOut(3))
					IsOptionMenuBrightUp = !IsOptionMenuBrightUp;
				OptionMenuItemMng.Draw();
			}
			//確認中も表示
			else if (IsDeleteConf)
				YesNo.Draw();

			//回転処理
			//シーン切り替え中も動いてるように見えるので、
			//シーン切り替え中は動かないように設定
			else if (!IsSceneChanging)
			{
				// Turns 6 degrees per call and wraps at 360, so a full turn takes 60 calls.
				// Because these branches exclude each other, the icon stops turning while a menu
				// or the confirmation is shown.
				SelectIconImage.Rotate(RotateNum);
				RotateNum = (RotateNum + 6) % 360;
			}
		}
		#endregion
		//================================================
		//キー入力
		//================================================
		#region キー入力
		//キー入力処理
		protected override void CheckKey()
		{
			// The confirmation takes all input until YesNo closes. IsAllDelete and IsSelectDelete
			// tell the three kinds of delete apart; neither being set means the cursor row.
			if (IsDeleteConf)
			{//確認中なら
				YesNo.CheckKey();
				if (YesNo.IsClose)
				{
					if (YesNo.IsYes)
					{//全部削除してもいいならば、
						if (IsAllDelete)
						{
							CheckedBgm = "";
							CheckIconVisible = false;
							DeleteAllFiles();
						}
						else if (IsSelectDelete)
						{
							//選択したBGMに選択中BGMが含まれていたら
							if (BackMusics.BackMusics.Exists(
								bgm => bgm.IsSelected && bgm.FileName == CheckedBgm))
							{
								CheckedBgm = "";
								CheckIconVisible = false;
							}
							DeleteSelectFiles();
							IsSelectMode = false;
						}
						else
						{
							//選ばれてるBGMなら
							int selectedIndex = PageSelectedIndex * DataCount + SelectedIndex;
							// Clears the mark when the deleted file is the checked one, so
							// CheckedBgm is not left naming the removed file.
							if (BackMusics.BackMusics[selectedIndex].FileName == CheckedBgm)
							{
								CheckedBgm = "";
								CheckIconVisible = false;
							}
							DeleteFile();
						}
					}
					// The flags are cleared whatever the answer. After No in select mode,
					// IsSelectMode stays on, so the user can keep selecting.
					IsDeleteConf = false;
					IsAllDelete = false;
					IsSelectDelete = false;
				}
			}
			else if (IsShowMenu)
				CheckMenuKey();
			else if (IsShowOptionMenu)
				CheckOptionMenuKey();
			else if (KeyManager.OK.IsNewPress)
			{//決定ボタンが押されたら
				//再生対象のBGMファイル名
				int selectedIndex = PageSelectedIndex * DataCount + SelectedIndex;
				// Cursor rows past the end of the list are empty slots. They open the menu with
				// items 0, 1 and 3 disabled and the cursor on item 2.
				bool isValid = selectedIndex < BackMusics.MusicCount;
				DxSound selectedBgm = isValid ? BackMusics.BackMusics[selectedIndex] : null;

				if (IsSelectMode)
				{
					//有効かつ選択モードならば選ばれてるかを反転する
					if (isValid)
					{
						// In select mode, OK only toggles the row's IsSelected; empty rows ignore
						// it.
						selectedBgm.IsSelected = !selectedBgm.IsSelected;
						SelectItemSound.Play();
					}
				}
				else
				{
					//ゲームBGMにするかどうか
					string itemText = isValid && selectedBgm.FileName == CheckedBgm ?
					"ゲームBGM設定を解除" : "ゲームBGMに設定";
					// Item 0 shows its unset text when the cursor row is already CheckedBgm. Item
					// 1 shows its stop text only when this file is NowPlaying and music is still
					// playing.
					MenuItemMng.SetMenuText(0, itemText);
					//再生するかどうか
					itemText = (isValid && selectedBgm?.FileName == NowPlaying
					&& BackMusics.IsPlayingNow) ? "停止" : "再生";
					MenuItemMng.SetMenuText(1, itemText);
					MenuItemMng.ValidStates[0] = isValid;
					MenuItemMng.ValidStates[1] = isValid;
					MenuItemMng.ValidStates[3] = isValid;
					MenuItemMng.SelectedIndex = isValid ? 0 : 2;

					IsShowMenu = true;
					// IsPress shows the pressed panel under the open menu, but only for a real
					// file.
					IsPress = isValid;

					SelectItemSound.Play();
				}
			}
			else if (KeyManager.Option.IsNewPress)
			{//オプションメニューがキーが押されたら
				// In select mode, the Option key skips the option menu and asks to delete the
				// selected files.
				if (IsSelectMode)
				{
					IsDeleteConf = true;
					IsSelectDelete = true;
					string text =
					"選択したBGMを削除しますか？";
					YesNo.SetMessageText(text);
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
			else if (KeyManager.MenuDown.IsKeepPress && (!KeyManager.MenuUp.IsPress))
			{//「↓」キーが押されたら
				// Keys are ignored mid-slide, because otherwise SlideTimes and TopViewIndex would
				// change under a running animation.
				if (!IsSlideNow)
				{//スクロール中は押しても反応しないようにする
					//選択場所が最下部じゃないなら
					if (SelectedIndex < DataCount - 1)
					{
						// SetSelectedData runs before the scroll check. If a slide follows, the
						// highlight jumps onto the new row at its current position and then
						// travels with it.
						SelectedIndex++;
						SetSelectedData();
						SlideTimes = 1;
						SetDownScroll();
						CursorMoveSound.Play();
					}
				}
			}
			else if (KeyManager.MenuUp.IsKeepPress && (!KeyManager.MenuDown.IsPress))
			{//「↑」キーが押されたら
				if (!IsSlideNow)
				{//スクロール中は押しても反応しないようにする
					//選択場所が最上部じゃないなら
					if (0 < SelectedIndex)
					{
						SelectedIndex--;
						SetSelectedData();
						SlideTimes = 1;
						SetUpScroll();
						CursorMoveSound.Play();
					}
				}
			}
			else if (KeyManager.MenuPageRight.IsKeepPress && (!KeyManager.MenuPageLeft.IsPress))
			{//「→」キーが押されたら
				if (!IsSlideNow)
				{//スクロール中は押しても反応しないようにする
					if (SelectedIndex < DataCount - 1)
					{//選択場所が最下部じゃないなら
						// Does a full eight-row jump while the cursor is below 42. Otherwise it
						// jumps to row 49, with SlideTimes set to the rows left, which
						// SetDownScroll clamps. Example: cursor 45 gives SlideTimes 5 and cursor
						// 49.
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
			else if (KeyManager.MenuPageLeft.IsKeepPress && (!KeyManager.MenuPageRight.IsPress))
			{//「←」キーが押されたら
				if (!IsSlideNow)
				{//スクロール中は押しても反応しないようにする
					if (0 < SelectedIndex)
					{//選択場所が最上部じゃないなら
						// Does an eight-row jump while the cursor is above 8. Otherwise it jumps
						// to row 0 and slides back by the whole TopViewIndex, which is 0 when no
						// scroll is needed.
						if (SelectedIndex > ViewDataCount)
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
			}
			else if (KeyManager.MenuRight.IsKeepPress && (!KeyManager.MenuLeft.IsPress))
			{//次ページキーが押されたら
				// The guard keeps the page within 0..19, so the modulo never actually wraps.
				if (PageSelectedIndex < MaxPageCount - 1)
				{
					PageSelectedIndex = (PageSelectedIndex + 1) % MaxPageCount;
					SetDataPage();
					CursorMoveSound.Play();
				}
			}
			else if (KeyManager.MenuLeft.IsKeepPress && (!KeyManager.MenuRight.IsPress))
			{//前ページキーが押されたら
				if (0 < PageSelectedIndex)
				{
					PageSelectedIndex = (MaxPageCount + PageSelectedIndex - 1) % MaxPageCount;
					SetDataPage();
					CursorMoveSound.Play();
				}
			}
			else if (KeyManager.Cancel.IsNewPress)
			{
				//キャンセルキーが押されたら
				if (IsSelectMode)
				{//選択モード中だったら
					// Cancel in select mode only leaves the mode and leaves the files' IsSelected
					// flags as they are. Option item 3 clears them when select mode is entered
					// again.
					IsSelectMode = false;
				}
				else
				{
					ChangeScene();
					IsSceneChanging = true;
				}

				CancelSound.Play();
			}
		}

		//メニューのキー入力関係
		private void CheckMenuKey()
		{
			if (KeyManager.OK.IsNewPress)
			{//決定が押されたなら
				SelectItemSound.Play();

				// Absolute list index of the cursor row; cases 0, 1 and 3 index BackMusics with
				// it.
				int selectedIndex = PageSelectedIndex * DataCount + SelectedIndex;

				switch (MenuItemMng.SelectedIndex)
				{
					case 0:
						// Works as a toggle: choosing the file that is already checked sets
						// CheckedBgm to an empty string, and any other file becomes the checked
						// one.
						bool selected =
						CheckedBgm != BackMusics.BackMusics[selectedIndex].FileName;
						CheckedBgm = selected ?
							BackMusics.BackMusics[selectedIndex].FileName : "";

						//画像の表示処理
						CheckIcon.Location = new Point(
							SelectDataItemImage.Location.X + 15,
							SelectDataItemImage.Location.Y
						);
						// The icon uses the highlight's location, which is the cursor row's
						// current, scrolled position.
						CheckIconVisible = selected;

						break;
					case 1:
						// Stops only when this exact file is NowPlaying and still playing.
						// Otherwise the current music is released, and this file becomes SingleBgm
						// and starts playing.
						if (NowPlaying == BackMusics.BackMusics[selectedIndex].FileName &&
							BackMusics.IsPlayingNow)
						{
							//停止
							NowPlaying = "";
							BackMusics.Stop();
							BackMusics.Release();
						}
						else
						{
							//再生
							BackMusics.Release();
							NowPlaying = BackMusics.BackMusics[selectedIndex].FileName;
							BackMusics.SingleBgm = selectedIndex;
							BackMusics.Play(true);
						}
						break;
					// Rows are re-texted only after a successful add; positions and the cursor
					// stay put.
					case 2:
						//追加
						if (BackMusics.OpenMusicFile())
							ResetDataText();

						break;
					case 3:
						//はい・いいえ確認
						string text =
						$"{BackMusics.BackMusics[selectedIndex].FileName}" +
						"\nこのBGMを削除しますか？";

						YesNo.SetMessageText(text);
						YesNo.IsYes = false;

						IsDeleteConf = true;
						//全部削除ではない
						IsAllDelete = false;
						IsSelectDelete = false;
						break;
				}
				// Every OK closes the menu, including index 4, which has no case.
				IsShowMenu = false;
			}
			else if (KeyManager.MenuDown.IsKeepPress && (!KeyManager.MenuUp.IsPress))
			{//下キーが押されたら
				MenuItemMng.MoveSelectDown();
				CursorMoveSound.Play();
			}
			else if (KeyManager.MenuUp.IsKeepPress && (!KeyManager.MenuDown.IsPress))
			{//上キーが押されたら
				MenuItemMng.MoveSelectUp();
				CursorMoveSound.Play();
			}
			else if (KeyManager.Cancel.IsNewPress)
			{//キャンセルキーが押されたら
				IsShowMenu = false;
				CancelSound.Play();
			}
		}

		//オプションメニューのキー入力関係
		private void CheckOptionMenuKey()
		{
			if (KeyManager.OK.IsNewPress)
			{
				//決定が押されたなら
				SelectItemSound.Play();

				switch (OptionMenuItemMng.SelectedIndex)
				{
					case 0:
						//追加
						if (BackMusics.OpenMusicFile())
							ResetDataText();
						break;
					case 1:
						//追加順でソート
						BackMusics.SortMusicsForCreateTime();
						ResetDataText();
						break;
					case 2:
						//名前順でソート
						BackMusics.SortMusicsForName();
						ResetDataText();
						break;
					case 3:
						// Select mode starts with no files selected; IsSelectDelete is set here
						// already.
						BackMusics.BackMusics.ForEach(data => data.IsSelected = false);
						IsSelectMode = true;
						IsAllDelete = false;
						IsSelectDelete = true;
						break;
					case 4:
						//はい・いいえ確認
						string text =
						"すべてのBGMを削除しますか？";
						YesNo.SetMessageText(text);
						YesNo.IsYes = false;

						IsDeleteConf = true;
						//全部削除する
						IsAllDelete = true;
						IsSelectDelete = false;
						break;
				}
				IsShowOptionMenu = false;
			}
			else if (KeyManager.MenuDown.IsKeepPress && (!KeyManager.MenuUp.IsPress))
			{
				//下キーが押されたら
				OptionMenuItemMng.MoveSelectDown();
				CursorMoveSound.Play();
			}
			else if (KeyManager.MenuUp.IsKeepPress && (!KeyManager.MenuDown.IsPress))
			{
				//上キーが押されたら
				OptionMenuItemMng.MoveSelectUp();
				CursorMoveSound.Play();
			}
			else if (KeyManager.Cancel.IsNewPress || KeyManager.Option.IsNewPress)
			{
				//キャンセルかオプションキーが押されたら
				IsShowOptionMenu = false;
				// The Option key also closes the option menu, so the same key both opens and
				// closes it.
				CancelSound.Play();
			}
		}
		#endregion
		//================================================
		//BGMファイル削除関数
		//================================================
		#region BGMファイル削除関数
		//BGMを削除する
		private void DeleteFile()
		{
			// Runs after the confirmation with the cursor unchanged, so this is the same row named
			// in the message.
			int selectedIndex = PageSelectedIndex * DataCount + SelectedIndex;
			//選択BGMが再生中なら
			if (BackMusics.BackMusics[selectedIndex].IsPlaying)
			{
				BackMusics.Release();//BGM再生解除
			}

			//消して
			BackMusics.DeleteMusicFile(selectedIndex);
			ResetDataText();
		}

		private void DeleteSelectFiles()
		{
			// Releases playback first when the file that is playing is among those about to be
			// deleted.
			if (BackMusics.PlayingNow != null && BackMusics.PlayingNow.IsSelected)
				BackMusics.Release();
			BackMusics.DeleteSelectedMusicFiles();//選ばれてるBGMをすべて削除
			ResetDataText();
		}
		//すべてのBGMファイルを削除する
		private void DeleteAllFiles()
		{
			BackMusics.DeleteAllMusicFiles();//すべていったれーー
			BackMusics.Release();//BGM再生解除

			ResetDataText();
		}

		//データテキストを再設定する
		private void ResetDataText()
		{
			// Refreshes texts and the check icon after the list content changes, without moving
			// rows, cursor or scroll, unlike SetDataPage. The check icon takes the row's current,
			// scrolled location.
			int pageTopIndex = PageSelectedIndex * DataCount;
			//チェック中のアイコンはこのページにある時だけ描画
			CheckIconVisible = false;
			for (int i = 0; i < DataCount; i++)
			{
				int num = pageTopIndex + i;
				if (num < BackMusics.MusicCount)
				{
					DxSound data = BackMusics.BackMusics[num];
					string text = $"{num + 1, 4} {data.FileName}";
					DataItemTextImages[i].SetOmitString(
						text, "..."
					);
					if (CheckedBgm == data.FileName)
					{//現在選んでるBGMならチェックアイコンを描画
						Point pt = DataItemImages[i].Location;
						CheckIcon.Location =
							new Point(pt.X + 15, pt.Y);
						CheckIconVisible = true;
					}
				}
				else
					DataItemTextImages[i].DrawingString = $"{num + 1, 4}";
			}
			//カーソルテキストも再設定
			DxString nowDataItemTextImage = DataItemTextImages[SelectedIndex];
			// Copies the cursor row's new text to the highlight, because a delete, add or sort can
			// change what sits under the cursor.
			SelectDataItemTextImage.DrawingString =
				nowDataItemTextImage.DrawingString;
		}
		#endregion
		//================================================
		//シーンを閉じる
		//================================================
		//シーンを閉じて、次に移す
		private bool IsClosed;
		/// <summary>
		/// IsClosed makes the body run only once, even if CloseScene is called again.
		/// </summary>
		public override void CloseScene()
		{
			if (!IsClosed)
			{
				IsClosed = true;

				// Hands the checked file name back to the SelectedBgm setting that the constructor
				// read.
				Properties.Settings.Default.SelectedBgm = CheckedBgm;

				// List playback is released before the menu music starts.
				BackMusics.Release();
				NextScene = new SoundMenuScene();

				MenuBackgroundMusic.Play();
			}
		}
	}
}
