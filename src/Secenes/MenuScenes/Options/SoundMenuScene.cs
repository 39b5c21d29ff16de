/*
 * Sound settings screen with five rows: BGM choice, a row that opens the BGM list, BGM volume, SE
 * volume and back. The constructor reads the current BGM state and the saved volumes into three
 * parameter objects and lays out the rows. CheckKey moves the cursor and changes values, calling
 * SetSelectedItem to move the highlight, and DrawWait renders the result. Volume changes go to
 * DxSound at once, while SaveSetting writes everything to Settings.Default when the scene is left
 * through the list row, the back row or Cancel. CloseScene then picks the BGM list scene or the
 * option menu depending on IsOpenList.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Kowaris_ex.DxUtility;
using Kowaris_ex.Game;
using Kowaris_ex.KeyInput;
using Kowaris_ex.Prameters;
using Kowaris_ex.Properties;

namespace Kowaris_ex.Secenes.MenuScenes.Options
{
	// サウンド設定シーン
	internal class SoundMenuScene : FadeScene
	{
		private readonly KeyInfoMessagePanel KeyInfoPanel = new KeyInfoMessagePanel($"{KeyManager.MenuUp}{KeyManager.MenuDown} カーソル移動  {KeyManager.OK} 決定\n" +
																					$"{KeyManager.MenuLeft}{KeyManager.MenuRight} 設定変更  {KeyManager.Cancel} 戻る");
		private readonly DxImage[] MenuItemImages;
		/// <summary>
		/// Set when an entry is confirmed to leave the scene; it swaps the selection image for the
		/// pressed image and stops the icon rotation.
		/// </summary>
		private bool IsPress = false;

		/// <summary>メニュー項目</summary>
		private readonly DxString[] MenuItems;

		/// <summary>
		/// Current rotation angle of the selection icon, advanced by 6 per DrawWait call and kept
		/// in 0..354.
		/// </summary>
		private int RotateNum = 0;

		private readonly ParamString BgmSelection;
		private int SelectedIndex;

		/// <summary>メニュー項目の文字列</summary>
		private string[] MenuItemTexts { get; set; } = new string[] { "BGM選択", "BGMマイリスト", "BGMボリューム", "SEボリューム", "戻る" };
		private readonly BackgroundMusic BackMusic = BackgroundMusic.BackMusic;


		private readonly DxImage BackImage = DxResources.GrayBackImage.Clone();
		private readonly DxImage MenuTitleImage = DxResources.GrayMenuImage.Clone();
		private readonly DxString MenuTitleText = new DxString("サウンド設定", DxStringSize.Default);
		private readonly DxImage MenuItemImage = DxResources.MenuItemImage.Clone();
		private readonly DxImage SelectMenuItem = DxResources.SelectMenuItemImage.Clone();
		private readonly DxString SelectMenuItemText = new DxString(DxStringSize.Default);
		private readonly DxImage PressMenuItemImage = DxResources.PressMenuItemImage.Clone();
		private readonly DxRectangle SelectRect = new DxRectangle();
		private readonly DxImage SelectIconImage = DxResources.SelectIconImage.Clone();
		private readonly DxSound CursorMoveSound = DxResources.CursorMoveSound.Clone();
		private readonly DxSound SelectItemSound = DxResources.SelectItemSound.Clone();
		private readonly DxSound SubSelectSound = DxResources.SubSelectSound.Clone();

		private readonly DxImage LeftArrow = DxResources.LeftArrow.Clone();
		private readonly DxImage GrayLeftArrow = DxResources.GrayLeftArrow.Clone();
		/// <summary>
		/// Gray arrows for each adjustable row, in the order BGM choice, BGM volume, SE volume;
		/// SettingTexts follows the same order, so list indexes 0, 1, 2 map to menu rows 0, 2, 3.
		/// </summary>
		private readonly List<DxImage> GrayLeftArrows = new List<DxImage>();
		private readonly DxImage RightArrow = DxResources.RightArrow.Clone();
		private readonly DxImage GrayRightArrow = DxResources.GrayRightArrow.Clone();
		private readonly List<DxImage> GrayRightArrows = new List<DxImage>();

		private readonly ParamInt BgmVolume = new ParamInt("BGMボリューム", 50, 0, 100, 5, "{0}%");
		private readonly ParamInt SeVolume = new ParamInt("SEボリューム", 50, 0, 100, 5, "{0}%");

		private readonly List<DxString> SettingTexts = new List<DxString>();

		/// <summary>
		/// Records that the list row was confirmed, so CloseScene opens the BGM list instead of
		/// returning to the option menu.
		/// </summary>
		bool IsOpenList = false;

		public SoundMenuScene()
		{
			// 初期化
			{
				// リソースのセットアップ
				MenuTitleText.DrawingArea = new Rectangle(new Point(), MenuTitleImage.Size);
				MenuTitleText.SetMiddle(15);

				BackMusic.SetBgmSetting();
				Settings settings = Settings.Default;

				// The first two choices are fixed modes, so default track n sits at choice n + 2.
				List<string> bgmSelection = new List<string>() { "マイリストから選択", "デフォルトランダム" };
				BackMusic.DefaultBackMusics.ForEach((DxSound bgm) =>
				{
					bgmSelection.Add(bgm.FileNameWithoutExtension);
				});

				// Choice 0 is kept when the BGM is not the default set. Otherwise -1 means random
				// (choice 1), and a track number n maps to n + 2. For example, SingleBgm 3 gives
				// choice 5, which falls back to 1 if it is past the end of the list.
				int value = 0;
				if (BackMusic.IsBgmDefault)
				{
					if (BackMusic.SingleBgm == -1)
					{
						value = 1;
					}
					else
					{
						value = BackMusic.SingleBgm + 2;
						if (bgmSelection.Count <= value) value = 1;
					}
				}

				BgmSelection = new ParamString("BGM選択", bgmSelection[value], bgmSelection.ToArray());

				BackMusic.IsBgmDefault = true;

				BgmVolume.ValueInt = settings.BGMVolume;
				SeVolume.ValueInt = settings.SEVolume;
			}

			int menuTitleHeight = MenuTitleImage.Height;
			int menuItemHeight = MenuItemImage.Height;

			MenuItemImages = new DxImage[MenuItemTexts.Length];
			MenuItems = new DxString[MenuItemTexts.Length];

			// メニューアイテムの初期位置情報
			for (int i = 0; i < MenuItemTexts.Length; i++)
			{
				int dx = 0;
				// Rows stack under the title: with a title 100 high and rows 60 high, row 2 starts
				// at y = 100 + 60 * 2 = 220.
				int dy = menuTitleHeight + menuItemHeight * i;
				Rectangle itemRect = new Rectangle(dx, dy, Program.WindowSize.Width, MenuItemImage.Height);
				DxString item = new DxString(MenuItemTexts[i], DxStringSize.Default)
				{
					DrawingArea = itemRect
				};
				switch (i)
				{
					// Adjustable rows get no button image; instead they get a value text and gray
					// arrows in the right half of the window, and the highlight rectangle marks
					// them when selected.
					case 0:
					case 2:
					case 3:
						item.StringColor = DxColor.Black;
						MenuItemImages[i] = null;

						DxImage grayLeftArrow = GrayLeftArrow.Clone();
						DxImage grayRightArrow = GrayRightArrow.Clone();
						Rectangle itemArea = new Rectangle(Program.WindowSize.Width / 2,
														   itemRect.Y,
														   Program.WindowSize.Width / 2,
														   itemRect.Height);

						grayLeftArrow.DrawingArea = itemArea;
						grayRightArrow.DrawingArea = itemArea;

						grayLeftArrow.SetMiddle(itemArea.X + 30);
						grayRightArrow.SetMiddle(itemArea.Right - GrayRightArrow.Width - 30);

						GrayLeftArrows.Add(grayLeftArrow);
						GrayRightArrows.Add(grayRightArrow);

						// メニュー項目に対応したテキスト情報を格納
						DxString valueText = new DxString(DxStringSize.Default);
						switch (i)
						{
							case 0:
								// The label mentions OK playback only for a concrete track,
								// because CheckKey ignores OK on choices 0 and 1.
								item.DrawingString = BgmSelection.Index < 2 ? "BGM選択" : $"BGM選択（{KeyManager.OK}で再生）";
								valueText.DrawingString = BgmSelection.ValueToString;
								valueText.DrawingArea = itemArea;
								break;
							case 2:
								valueText.DrawingString = BgmVolume.ValueToString;
								valueText.DrawingArea = itemArea;
								break;
							case 3:
								valueText.DrawingString = SeVolume.ValueToString;
								valueText.DrawingArea = itemArea;
								break;
						}
						valueText.StringColor = DxColor.Black;
						valueText.SetMiddleCenter();
						SettingTexts.Add(valueText);
						break;
					// Rows 1 and 4 are confirm-only buttons and get a cloned button image at the
					// row position.
					default:
						DxImage itemImage = MenuItemImage.Clone();
						itemImage.Location = itemRect.Location;
						MenuItemImages[i] = itemImage;
						break;
				}

				item.SetMiddle(60);
				MenuItems[i] = item;
			}

			// 選択項目
			SelectMenuItemText.StringColor = DxColor.Black;
			SelectRect.Size = new Size(Program.WindowSize.Width, MenuItemImage.Height);

			SelectRect.RectangleColor = DxColor.SelectedColor;
			SelectRect.Alpha = 204;

			// 初期選択項目情報の初期化
			SetSelectedItem();
		}

		/// <summary>選択項目の設定</summary>
		private void SetSelectedItem()
		{
			// 矩形
			DxString item = MenuItems[SelectedIndex];
			SelectRect.Location = item.DrawingArea.Location;

			// 選択項目
			SelectMenuItem.Location = item.DrawingArea.Location;
			SelectMenuItemText.Location = item.Location;
			SelectMenuItemText.DrawingString = item.DrawingString;

			// 選択アイコン
			SelectIconImage.DrawingArea = item.DrawingArea;
			SelectIconImage.SetMiddle(15);

			PressMenuItemImage.Location = item.DrawingArea.Location;
			
			int index;
			// Only the adjustable rows move the colored arrows onto their row's gray arrows. Other
			// rows return early and leave the arrows where they were, and DrawWait draws colored
			// arrows only for rows 0, 2 and 3.
			switch (SelectedIndex)
			{
				case 0:
					index = 0;
					break;
				case 2:
					index = 1;
					break;
				case 3:
					index = 2;
					break;
				default:
					return;
			}
			LeftArrow.Location = GrayLeftArrows[index].Location;
			RightArrow.Location = GrayRightArrows[index].Location;
		}

		protected override void DrawWait()
		{
			// BGM再生
			if (BackMusic.IsPlayingNow) BackMusic.Play(true);

			// 背景画像
			BackImage.Draw();

			// タイトル
			MenuTitleImage.Draw();
			MenuTitleText.Draw();

			// キー説明
			KeyInfoPanel.Draw();

			// アイテム
			if (SelectedIndex == 0 || SelectedIndex == 2 || SelectedIndex == 3) SelectRect.DrawAlpha();

			GrayLeftArrows.ForEach((arrow) => arrow.Draw());
			GrayRightArrows.ForEach((arrow) => arrow.Draw());

			SettingTexts.ForEach((text) => text.Draw());

			// メニュー項目の描写
			Array.ForEach(MenuItemImages, (item) =>
			{
				if (item != null) item.Draw();
			});
			Array.ForEach(MenuItems, (item) => item.Draw());

			// 選択項目
			switch (SelectedIndex)
			{
				case 0:
				case 2:
				case 3:
					Param param;
					if (SelectedIndex == 0)
					{
						param = BgmSelection;
					}
					else if (SelectedIndex == 2)
					{
						param = BgmVolume;
					}
					else
					{
						param = SeVolume;
					}

					// An arrow is hidden when the value cannot move further that way, so at the
					// minimum only the right arrow shows.
					if (!param.IsMinValue) LeftArrow.Draw();
					if (!param.IsMaxValue) RightArrow.Draw();
					break;
				// Button rows draw the pressed image once IsPress is set, otherwise the selected
				// image, and then redraw the label on top.
				default:
					if (IsPress)
					{
						// プレス画像
						PressMenuItemImage.Draw();
					}
					else
					{
						// 選択画像
						SelectMenuItem.Draw();
					}
					// テキスト
					SelectMenuItemText.Draw();
					break;
			}

			// アイコン
			if (!IsPress)
			{
				SelectIconImage.Rotate(RotateNum);
				// 6 degrees per call gives one full turn every 60 calls.
				RotateNum = (RotateNum + 6) % 360;
			}
		}

		protected override void CheckKey()
		{
			// 決定
			if (KeyManager.OK.IsNewPress)
			{
				// Only rows 0, 1 and 4 respond to OK. Rows 2 and 3 return without a sound, and so
				// does row 0 when the choice is a mode rather than a track.
				switch (SelectedIndex)
				{
					case 0:
						// BGMを再生
						if (BgmSelection.Index > 1)
						{
							MenuBackgroundMusic.Stop();
							// The choice index minus the two fixed modes gives the track number;
							// the menu BGM is stopped and the current music released before the
							// chosen track plays.
							BackMusic.SingleBgm = BgmSelection.Index - 2;
							BackMusic.Release();
							BackMusic.Play(true);
						}
						else
						{
							return;
						}
						break;
					case 1:
						// CloseScene does not save, so each exit path saves here first; IsOpenList
						// routes CloseScene to the BGM list.
						IsPress = true;
						IsOpenList = true;
						SaveSetting();
						ChangeScene();
						IsSceneChanging = true;
						break;
					case 4:
						// 次のシーンに移るためにキー入力を伏せる
						IsPress = true;
						SaveSetting();
						ChangeScene();
						IsSceneChanging = true;
						break;
					default:
						return;
				}

				SelectItemSound.Play();
				return;
			}
			// 下
			else if (KeyManager.MenuDown.IsKeepPress && !KeyManager.MenuUp.IsPress)
			{
				// Wraps around the five rows: down from row 4 gives row 0, and up from row 0 gives
				// (5 + 0 - 1) % 5 = 4.
				SelectedIndex = (SelectedIndex + 1) % MenuItemTexts.Length;
				SetSelectedItem();
				CursorMoveSound.Play();
				return;
			}
			// 上
			else if (KeyManager.MenuUp.IsKeepPress && !KeyManager.MenuDown.IsPress)
			{
				SelectedIndex = (MenuItemTexts.Length + SelectedIndex - 1) % MenuItemTexts.Length;
				SetSelectedItem();
				CursorMoveSound.Play();
				return;
			}
			// 左
			else if (KeyManager.MenuLeft.IsKeepPressFast && !KeyManager.MenuRight.IsPress)
			{
				// Left and right use the fast repeat and are ignored while the opposite key is
				// held. Volume changes are applied to DxSound immediately, before anything is
				// saved.
				switch (SelectedIndex)
				{
					// BGM選択
					case 0:
						if (!BgmSelection.IsMinValue)
						{
							BgmSelection.Decrement();
							MenuItems[0].DrawingString = BgmSelection.Index < 2 ? "BGM選択" : $"BGM選択（{KeyManager.OK}で再生）";
							// SettingTexts[0] is the BGM choice text; it is re-centered because
							// the new string may have a different width.
							SettingTexts[0].DrawingString = BgmSelection.ValueToString;
							SettingTexts[0].SetMiddleCenter();
							SubSelectSound.Play();
						}
						break;
					// BGM音量
					case 2:
						if (!BgmVolume.IsMinValue)
						{
							BgmVolume.Decrement();
							DxSound.BgmVolumeRatio = BgmVolume.ValueInt;
							SettingTexts[1].DrawingString = BgmVolume.ValueToString;
							SettingTexts[1].SetMiddleCenter();
							SubSelectSound.Play();
						}
						break;
					// SE音量
					case 3:
						if (!SeVolume.IsMinValue)
						{
							SeVolume.Decrement();
							DxSound.SeVolumeRatio = SeVolume.ValueInt;
							SettingTexts[2].DrawingString = SeVolume.ValueToString;
							SettingTexts[2].SetMiddleCenter();
							SubSelectSound.Play();
						}
						break;
				}

				return;
			}
			// 右
			else if (KeyManager.MenuRight.IsKeepPressFast && !KeyManager.MenuLeft.IsPress)
			{
				switch (SelectedIndex)
				{
					// BGM選択
					case 0:
						if (!BgmSelection.IsMaxValue)
						{
							BgmSelection.Increment();
							MenuItems[0].DrawingString = BgmSelection.Index < 2 ? "BGM選択" : $"BGM選択（{KeyManager.OK}で再生）";
							SettingTexts[0].DrawingString = BgmSelection.ValueToString;
							SettingTexts[0].SetMiddleCenter();
							SubSelectSound.Play();
						}
						break;
					// BGM音量
					case 2:
						if (!BgmVolume.IsMaxValue)
						{
							BgmVolume.Increment();
							DxSound.BgmVolumeRatio = BgmVolume.ValueInt;
							SettingTexts[1].DrawingString = BgmVolume.ValueToString;
							SettingTexts[1].SetMiddleCenter();
							SubSelectSound.Play();
						}
						break;
					// SE音量
					case 3:
						if (!SeVolume.IsMaxValue)
						{
							SeVolume.Increment();
							DxSound.SeVolumeRatio = SeVolume.ValueInt;
							SettingTexts[2].DrawingString = SeVolume.ValueToString;
							SettingTexts[2].SetMiddleCenter();
							SubSelectSound.Play();
						}
						break;
				}

				return;
			}
			// 戻る
			else if (KeyManager.Cancel.IsNewPress)
			{
				// 戻る選択
				SelectedIndex = MenuItemTexts.Length - 1;
				// Cancel acts like confirming the back row: the cursor is moved there first so the
				// highlight and pressed image show on that row.
				SetSelectedItem();
				IsPress = true;
				SaveSetting();
				ChangeScene();
				IsSceneChanging = true;
				SelectItemSound.Play();

				return;
			}
		}

		// 保存
		private void SaveSetting()
		{
			Settings settings = Settings.Default;
			// BGM選択
			switch (BgmSelection.Index)
			{
				// Choice 0 stores the my-list mode, choice 1 stores random defaults with no fixed
				// track, and higher choices store the file name of track Index - 2.
				case 0:
					settings.IsBgmDefault = false;
					settings.SelectedDefaultBgm = "";
					break;
				case 1:
					settings.IsBgmDefault = true;
					settings.SelectedDefaultBgm = "";
					break;
				default:
					settings.IsBgmDefault = true;
					settings.SelectedDefaultBgm = BackMusic.DefaultBackMusics[BgmSelection.Index - 2].FileName;
					break;
			}
			BackMusic.SetBgmSetting();

			// BGM音量，SE音量
			settings.BGMVolume = BgmVolume.ValueInt;
			settings.SEVolume = SeVolume.ValueInt;

			settings.Save();
		}

		public override void CloseScene()
		{
			// BGMは再生時間が長いので解放する
			BackMusic.Release();
			// Leaving by the list row stops the menu BGM and opens the list. Any other exit
			// resumes it and reopens the option menu at index 3, the sound settings entry.
			if (IsOpenList)
			{
				// BGMリストを開く場合
				MenuBackgroundMusic.Stop();
				NextScene = new BackMusicListScene();
			}
			else
			{
				// 戻る選択
				MenuBackgroundMusic.Play();
				NextScene = new OptionMenuScene(3);
			}
		}
	}
}
