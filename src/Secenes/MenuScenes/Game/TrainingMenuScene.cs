namespace Kowaris_ex.Secenes.MenuScenes.Game
{
	using Kowaris_ex.DxUtility;
	using Kowaris_ex.Game;
	using Kowaris_ex.Secenes.MenuScenes.Help.HelpContent;
	using Kowaris_ex.KeyInput;
	using Kowaris_ex.Prameters;
	using System.Drawing;
	internal class TrainingMenuScene : FadeScene
	{
		public TrainingMenuScene() : this(new TrainingSettings()) { }
		private readonly TrainingSettings Settings;
		private readonly Param[] SettingParams;
		private readonly DxImage[] GrayLeftArrows;
		private readonly DxImage[] GrayRightArrows;
		private readonly DxString[] SettingItemTexts;
		private readonly DxString[] SettingValueTexts;
		private readonly KeyInfoMessagePanel KeyInfoPanel = new KeyInfoMessagePanel(
			$"{KeyManager.MenuUp}{KeyManager.MenuDown} カーソル移動  {KeyManager.OK} 決定\n" +
			$"{KeyManager.Option} キー操作表示  {KeyManager.MenuLeft}{KeyManager.MenuRight} 設定変更\n" +
			$"{KeyManager.Option2} チュートリアル  {KeyManager.Cancel} 戻る");
		private readonly DxImage BackImage = DxResources.RedBackImage.Clone();
		private readonly DxImage MenuTitleImage = DxResources.RedMenuImage.Clone();
		private readonly DxString MenuTitleText = new DxString("トレーニングモード");
		private readonly DxRectangle SettingSelectRect = new DxRectangle();
		private readonly DxImage LeftArrow = DxResources.LeftArrow.Clone();
		private readonly DxImage GrayLeftArrow = DxResources.GrayLeftArrow.Clone();
		private readonly DxImage RightArrow = DxResources.RightArrow.Clone();
		private readonly DxImage GrayRightArrow = DxResources.GrayRightArrow.Clone();
		private readonly DxImage BackMenuItem;
		private readonly DxImage NextMenuItem;
		private readonly DxImage CancelMenuItem;
		private readonly DxImage StartMenuItem;
		private readonly DxSound CursorMoveSound = DxResources.CursorMoveSound.Clone();
		private readonly DxSound SelectItemSound = DxResources.SelectItemSound.Clone();
		private readonly DxSound SubSelectSound = DxResources.SubSelectSound.Clone();
		private readonly DxImage MenuItemImage = DxResources.MenuItemImage.Clone();
		private readonly DxString BackText = new DxString("前のページ");
		private readonly DxString NextText = new DxString("次のページ");
		private readonly DxString CancelText = new DxString("戻る");
		private readonly DxString StartText = new DxString("ゲームスタート");
		private readonly DxImage SelectMenuItem = DxResources.SelectMenuItemImage.Clone();
		private readonly DxString SelectMenuItemText = new DxString();
		private readonly DxImage SelectIconImage = DxResources.SelectIconImage.Clone();
		private readonly DxImage PressMenuItemImage = DxResources.PressMenuItemImage.Clone();
		private readonly MessagePanel Panel = new MessagePanel();
		private readonly GameKeyInfoView GameKey = new GameKeyInfoView();
		private readonly OKPanel Ok = new OKPanel();
		private int RotateNum = 0;
		private int SettingSelectedIndex = 0;
		private int PageIndex = 0;
		private const int PageItemCount = 5;
		private int SelectedIndex = 0;
		private bool ControlViewVisible = false;
		private bool IsShowError = false;
		private bool IsTutorial = false;
		private bool IsLeftPage = false;
		private bool IsRightPage = false;
		public TrainingMenuScene(TrainingSettings settings)
		{
			Settings = settings;
			MenuTitleText.DrawingArea = new Rectangle(new Point(), MenuTitleImage.Size);
			MenuTitleText.SetMiddle(15);
			Panel.Panel.Location = new Point(0, Program.WindowSize.Height - Panel.Panel.Height);
			SettingParams = Settings.ToArray();
			SettingItemTexts = new DxString[PageItemCount];
			SettingValueTexts = new DxString[PageItemCount];
			GrayLeftArrows = new DxImage[PageItemCount];
			GrayRightArrows = new DxImage[PageItemCount];
			int y = MenuTitleImage.Height;
			int height = MenuTitleImage.Height;
			SettingSelectRect.Alpha = 76;
			SettingSelectRect.Size = new Size(Program.WindowSize.Width, height);
			SettingSelectRect.RectangleColor = DxColor.Red;
			for (int i = 0; i < PageItemCount; i++)
			{
				var SelectRect = new Rectangle(0, height * i + y, Program.WindowSize.Width / 2, height);
				SettingItemTexts[i] = new DxString
				{
					DrawingArea = SelectRect,
					StringColor = DxColor.Black
				};
				var ValueRect = new Rectangle(SelectRect.Width, SelectRect.Y, SelectRect.Width, height);
				SettingValueTexts[i] = new DxString
				{
					DrawingArea = ValueRect,
					StringColor = DxColor.Black
				};
				GrayLeftArrows[i] = GrayLeftArrow.Clone();
				GrayLeftArrows[i].DrawingArea = ValueRect;
				GrayLeftArrows[i].SetMiddle(ValueRect.X + 30);
				GrayRightArrows[i] = GrayRightArrow.Clone();
				GrayRightArrows[i].DrawingArea = ValueRect;
				GrayRightArrows[i].SetMiddle(ValueRect.Right - GrayRightArrow.Width - 30);
			}
			CancelMenuItem = MenuItemImage.Clone();
			CancelMenuItem.Location = new Point(0, Panel.Panel.Y - CancelMenuItem.Height);
			CancelText.DrawingArea = new Rectangle(CancelMenuItem.Location, CancelMenuItem.Size);
			CancelText.SetMiddleCenter();
			StartMenuItem = MenuItemImage.Clone();
			StartMenuItem.Location = new Point(CancelMenuItem.Width, CancelMenuItem.Y);
			StartText.DrawingArea = new Rectangle(StartMenuItem.Location, StartMenuItem.Size);
			StartText.SetMiddleCenter();
			BackMenuItem = MenuItemImage.Clone();
			BackMenuItem.Location = new Point(0, CancelMenuItem.Y - BackMenuItem.Height);
			BackText.DrawingArea = new Rectangle(BackMenuItem.Location, BackMenuItem.Size);
			BackText.SetMiddleCenter();
			NextMenuItem = MenuItemImage.Clone();
			NextMenuItem.Location = new Point(StartMenuItem.X, BackMenuItem.Y);
			NextText.DrawingArea = new Rectangle(NextMenuItem.Location, NextMenuItem.Size);
			NextText.SetMiddleCenter();
			SelectMenuItemText.StringColor = DxColor.Black;
			SetPageItems();
			SetSelectedItem();
		}
		private void SetPageItems()
		{
			int count = PageIndex * PageItemCount;
			for (int i = 0; i < PageItemCount; i++)
			{
				if (count + i >= SettingParams.Length)
				{
					break;
				}
				Param param = SettingParams[count + i];
				DxString name = SettingItemTexts[i];
				DxString value = SettingValueTexts[i];
				name.DrawingString = param.Name;
				name.SetMiddleCenter();
				value.DrawingString = param.ValueToString;
				value.SetMiddleCenter();
				value.StringColor = param.IsDefaultValue ? DxColor.Black : DxColor.DefaultBlueBlock;
				name.StringColor = value.StringColor;
			}
		}
		private void SetSelectedItem()
		{
			if (SelectedIndex == 0)
			{
				SettingSelectRect.Location = new Point(0, SettingItemTexts[SettingSelectedIndex].DrawingArea.Y);
				SelectIconImage.DrawingArea = SettingItemTexts[SettingSelectedIndex].DrawingArea;
				SelectIconImage.SetMiddle(PageItemCount * 3);
				LeftArrow.Location = GrayLeftArrows[SettingSelectedIndex].Location;
				RightArrow.Location = GrayRightArrows[SettingSelectedIndex].Location;
				int index = PageItemCount * PageIndex + SettingSelectedIndex;
				Panel.SetMessageText(SettingParams[index].Description);
				return;
			}
			DxImage sel;
			DxString txt;
			string message;
			switch (SelectedIndex)
			{
				case 1:
					sel = BackMenuItem;
					txt = BackText;
					message = "前の設定ページに切り替えます。";
					break;
				case 2:
					sel = NextMenuItem;
					txt = NextText;
					message = "次の設定ページに切り替えます。";
					break;
				case 3:
					sel = CancelMenuItem;
					txt = CancelText;
					message = "ゲームメニューに戻ります。";
					break;
				case 4:
					sel = StartMenuItem;
					txt = StartText;
					if (Settings.CheckValid(out string error))
					{
						message = "ゲームを開始します。";
						if (!Settings.CheckRecordable())
						{
							message += "\n現在の設定ではプレイ時間以外の記録は付きません。";
						}
					}
					else
					{
						message = "設定が不正のためゲームを開始できません。";
					}
					break;
				default:
					return;
			}
			SelectMenuItem.Location = sel.Location;
			PressMenuItemImage.Location = sel.Location;
			SelectMenuItemText.Location = txt.Location;
			SelectMenuItemText.DrawingString = txt.DrawingString;
			SelectIconImage.DrawingArea = txt.DrawingArea;
			SelectIconImage.SetMiddle(SelectIconImage.DrawingArea.X + 15);
			Panel.SetMessageText(message);
		}
		protected override void DrawWait()
		{
			BackImage.Draw();
			MenuTitleImage.Draw();
			MenuTitleText.Draw();
			KeyInfoPanel.Draw();
			if (SelectedIndex == 0)
			{
				SettingSelectRect.DrawAlpha();
			}
			int count = PageIndex * PageItemCount;
			for (int i = 0; i < PageItemCount; i++)
			{
				if (count + i >= SettingParams.Length)
				{
					break;
				}
				SettingItemTexts[i].Draw();
				SettingValueTexts[i].Draw();
				GrayLeftArrows[i].Draw();
				GrayRightArrows[i].Draw();
			}
			BackMenuItem.Draw();
			BackText.Draw();
			NextMenuItem.Draw();
			NextText.Draw();
			CancelMenuItem.Draw();
			CancelText.Draw();
			StartMenuItem.Draw();
			StartText.Draw();
			if (SelectedIndex == 0)
			{
				int sel = PageItemCount * PageIndex + SettingSelectedIndex;
				if (!SettingParams[sel].IsMinValue)
				{
					LeftArrow.Draw();
				}
				if (!SettingParams[sel].IsMaxValue)
				{
					RightArrow.Draw();
				}
			}
			else
			{
				if (IsSceneChanging && !IsLeftPage && !IsRightPage)
				{
					PressMenuItemImage.Draw();
				}
				else
				{
					SelectMenuItem.Draw();
				}
				SelectMenuItemText.Draw();
			}
			if (!IsSceneChanging || IsLeftPage || IsRightPage)
			{
				if (!IsShowError)
				{
					SelectIconImage.Rotate(RotateNum);
					RotateNum = (RotateNum + 6) % 360;
				}
			}
			Panel.Draw();
			if (ControlViewVisible)
			{
				GameKey.DrawWait();
			}
			if (IsShowError)
			{
				Ok.Draw();
			}
		}
		protected override void CheckKey()
		{
			if (ControlViewVisible)
			{
				if (KeyManager.OK.IsNewPress || KeyManager.Cancel.IsNewPress || KeyManager.Option.IsNewPress)
				{
					ControlViewVisible = false;
					SubSelectSound.Play();
				}
				return;
			}
			if (IsShowError)
			{
				Ok.CheckKey();
				if (Ok.IsClose)
				{
					IsShowError = false;
				}
				return;
			}
			if (KeyManager.Option.IsNewPress)
			{
				ControlViewVisible = true;
				SubSelectSound.Play();
				return;
			}
			if (KeyManager.OK.IsNewPress && SelectedIndex != 0)
			{
				switch (SelectedIndex)
				{
					case 1:
						PageIndex--;
						if (PageIndex < 0)
						{
							PageIndex = (SettingParams.Length - 1) / PageItemCount;
						}
						SetPageItems();
						break;
					case 2:
						PageIndex++;
						if ((SettingParams.Length - 1) / PageItemCount < PageIndex)
						{
							PageIndex = 0;
						}
						SetPageItems();
						break;
					case 3:
						ChangeScene();
						IsSceneChanging = true;
						break;
					case 4:
						if (Settings.CheckValid(out string error))
						{
							ChangeScene();
							IsSceneChanging = true;
						}
						else
						{
							Ok.SetMessageText(error);
							IsShowError = true;
						}
						break;
				}
				SelectItemSound.Play();
			}
			else if (KeyManager.MenuDown.IsKeepPress && !KeyManager.MenuUp.IsPress)
			{
				switch (SelectedIndex)
				{
					case 0:
						SettingSelectedIndex++;
						if (SettingSelectedIndex == PageItemCount || SettingParams.Length == PageItemCount * PageIndex + SettingSelectedIndex)
						{
							SelectedIndex = 2;
						}
						break;
					case 1:
						SelectedIndex = 3;
						break;
					case 2:
						SelectedIndex = 4;
						break;
					case 3:
					case 4:
						SelectedIndex = 0;
						SettingSelectedIndex = 0;
						break;
				}
				SetSelectedItem();
				CursorMoveSound.Play();
			}
			else if (KeyManager.MenuUp.IsKeepPress && !KeyManager.MenuDown.IsPress)
			{
				switch (SelectedIndex)
				{
					case 0:
						SettingSelectedIndex--;
						if (SettingSelectedIndex == -1)
						{
							SelectedIndex = 4;
						}
						break;
					case 1:
					case 2:
						SelectedIndex = 0;
						if (PageItemCount * (PageIndex + 1) < SettingParams.Length)
						{
							SettingSelectedIndex = PageItemCount - 1;
						}
						else
						{
							SettingSelectedIndex = (SettingParams.Length - 1) % PageItemCount;
						}
						break;
					case 3:
						SelectedIndex = 1;
						break;
					case 4:
						SelectedIndex = 2;
						break;
				}
				SetSelectedItem();
				CursorMoveSound.Play();
			}
			else if (KeyManager.MenuLeft.IsKeepPressFast && !KeyManager.MenuRight.IsPress && SelectedIndex == 0)
			{
				ChangeSetting(false);
			}
			else if (KeyManager.MenuRight.IsKeepPressFast && !KeyManager.MenuLeft.IsPress && SelectedIndex == 0)
			{
				ChangeSetting(true);
			}
			else if ((KeyManager.MenuLeft.IsKeepPress && !KeyManager.MenuRight.IsPress ||
					KeyManager.MenuRight.IsKeepPress && !KeyManager.MenuLeft.IsPress) && SelectedIndex != 0)
			{
				switch (SelectedIndex)
				{
					case 1:
						SelectedIndex = 2;
						break;
					case 2:
						SelectedIndex = 1;
						break;
					case 3:
						SelectedIndex = 4;
						break;
					case 4:
						SelectedIndex = 3;
						break;
				}
				SetSelectedItem();
				CursorMoveSound.Play();
			}
			else if (KeyManager.Option2.IsNewPress)
			{
				IsTutorial = true;
				IsSceneChanging = true;
				SelectItemSound.Play();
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
				SelectedIndex = 3;
				SetSelectedItem();
				ChangeScene();
				IsSceneChanging = true;
				SelectItemSound.Play();
			}
		}
		private void ChangeSetting(bool isIncrement)
		{
			Param param = SettingParams[PageItemCount * PageIndex + SettingSelectedIndex];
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
			DxString drawSetting = SettingValueTexts[SettingSelectedIndex];
			drawSetting.DrawingString = param.ValueToString;
			drawSetting.SetMiddleCenter();
			drawSetting.StringColor = param.IsDefaultValue ? DxColor.Black : DxColor.DefaultBlueBlock;
			SettingItemTexts[SettingSelectedIndex].StringColor = drawSetting.StringColor;
			SubSelectSound.Play();
		}
		public override void CloseScene()
		{
			if (IsTutorial)
			{
				NextScene = new HelpTrainingModeScene(true);
			}
			else if (IsLeftPage)
			{
				MissionMenuScene msc = new MissionMenuScene();
				if (msc.DataEnabled)
				{
					NextScene = msc;
				}
				else
				{
					NextScene = new TrainingMenuScene();
				}
			}
			else if (IsRightPage)
			{
				NextScene = new CpuMatchMenuScene();
			}
			else
			{
				if (SelectedIndex == 3)
				{
					NextScene = new GameMenuScene(4);
				}
				else
				{
					NextScene = new GameScene(GameMode.Training, Settings);
					MenuBackgroundMusic.Stop();
				}
			}
		}
	}
}
