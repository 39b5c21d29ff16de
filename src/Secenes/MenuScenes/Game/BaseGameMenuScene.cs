/*
 * Base for the game-mode menu screens: it lays out the menu list between a top and a bottom strip,
 * shows the selected item's high score in a bottom-right panel, and sends key presses through two
 * overlays. CheckKey works as a small state machine. The open high score details view takes every
 * key first, then the key-control view, and only with neither open are the details, tutorial and
 * page keys handled before the base menu keys. Subclasses supply SetHighScore, which runs on each
 * selection change through SetSelectedItem, and read IsTutorial, IsLeftPage and IsRightPage in
 * CloseScene to pick the next scene.
 */
using Kowaris_ex.DxUtility;
using Kowaris_ex.KeyInput;
using Kowaris_ex.PlayData;
using System.Drawing;

namespace Kowaris_ex.Secenes.MenuScenes.Game
{
	/// <summary>
	/// ゲームメニューシーンの基底クラスを表します。
	/// </summary>
	internal abstract class BaseGameMenuScene : BaseMenuScene
	{
		private readonly KeyInfoMessagePanel KeyInfoPanel = new KeyInfoMessagePanel(
				$"{KeyManager.MenuUp}{KeyManager.MenuDown} カーソル移動  {KeyManager.OK} 決定\n" +
				$"{KeyManager.Option2} チュートリアル  {KeyManager.Option} キー操作表示  \n" +
				$"{KeyManager.MenuRight} ハイスコア詳細表示  {KeyManager.Cancel} 戻る");

		/// <summary>
		/// Each overlay flag is only set while the other is false, so at most one overlay is open
		/// at a time.
		/// </summary>
		private bool HighScoreVisible;
		private bool ControlViewVisible;

		// 矢印と文字列
		private readonly DxImage RightArrow = DxResources.RightArrow.Clone();
		private readonly DxString HighScoreDetailsText = new DxString("ハイスコア詳細表示", DxStringSize.Default);

		// 操作音
		private readonly DxSound SubSelectSound = DxResources.SubSelectSound.Clone();

		// ハイスコア表示
		protected ScoreDetailsView HighScore { get; private set; } = new ScoreDetailsView();
		private readonly DxImage HighScorePanelImage = DxResources.WhiteMenuItem.Clone();
		private readonly DxString HighScoreTextImage = new DxString("ハイスコア", DxStringSize.Default);
		private readonly DxString HighScoreValueTextImage = new DxString(DxStringSize.Default);

		// キー操作パネル
		private readonly GameKeyInfoView GameKey = new GameKeyInfoView();

		protected abstract void SetHighScore();
		protected string HighScoreValue
		{
			get => HighScoreValueTextImage.DrawingString;
			set => HighScoreValueTextImage.DrawingString = value;
		}

		protected bool IsTutorial { get; private set; }
		protected bool IsLeftPage { get; private set; }
		protected bool IsRightPage { get; private set; }

		protected BaseGameMenuScene() : this(0) { }
		/// <summary>
		/// Subclass field initializers run before this constructor, so MenuItemTexts and the record
		/// data are available when SetSelectedItem calls the subclass's SetHighScore here.
		/// </summary>
		protected BaseGameMenuScene(int selectedIndex) : base(selectedIndex)
		{
			// 描画範囲。
			int areaY = MenuItemMng.MenuItemHeight;
			int areaW = Program.WindowSize.Width;
			// The list area leaves one item height free at both the top and the bottom: with
			// window height H and item height h, it spans y = h to H − h.
			int areaH = Program.WindowSize.Height - areaY - MenuItemMng.MenuItemHeight;
			MenuItemMng.DrawingArea = new Rectangle(0, areaY, areaW, areaH);
			MenuItemMng.Init();
			MenuItemMng.SelectedIndex = selectedIndex;

			// コントロール表示の初期化
			RightArrow.Location = new Point(10, Program.WindowSize.Height - RightArrow.Height - 10);
			// The hint text sits 5 px right of the arrow and 2 px lower, so it lines up with the
			// arrow image.
			HighScoreDetailsText.Location = new Point(RightArrow.X + RightArrow.Width + 5, RightArrow.Y + 2);
			HighScoreDetailsText.StringColor = DxColor.Black;

			// 表示パネルの初期化
			HighScorePanelImage.Location = new Point(Program.WindowSize.Width - HighScorePanelImage.Width, Program.WindowSize.Height - HighScorePanelImage.Height);
			// The label is inset 15 px from the panel's top-left corner, and the value text is
			// later placed on the same row.
			HighScoreTextImage.Location = new Point(HighScorePanelImage.X + 15, HighScorePanelImage.Y + 15);
			HighScoreTextImage.StringColor = DxColor.Black;
			HighScoreValueTextImage.StringColor = DxColor.Black;

			// 項目の設定。
			SetSelectedItem();
		}
		/// <summary>
		/// Loads the given record into the details view that the right-arrow key opens.
		/// </summary>
		protected void SetHighScoreData(GameData data)
		{
			HighScore.Init(data);
		}
		/// <summary>
		/// SetHighScore must run before the value text is positioned, because the text is
		/// right-aligned 15 px from the window edge using its width after the new string is set.
		/// </summary>
		protected override void SetSelectedItem()
		{
			// ハイスコア表示
			SetHighScore();

			// ハイスコア表示位置
			HighScoreValueTextImage.Location = new Point(Program.WindowSize.Width - HighScoreValueTextImage.Width - 15, HighScoreTextImage.Y);
		}
		protected override void DrawWait()
		{
			base.DrawWait();

			/* 背景描画 */
			KeyInfoPanel.Draw();
			HighScorePanelImage.Draw();
			HighScoreTextImage.Draw();
			HighScoreValueTextImage.Draw();

			// The "details" hint is hidden while the details view is open and on the last item
			// (the back entry), which matches the items where CheckKey ignores the right key.
			if(HighScoreVisible)
			{
				HighScore.DrawWait();
			} else if(MenuItemMng.SelectedIndex != MenuItemTexts.Length - 1)
			{
				RightArrow.Draw();
				HighScoreDetailsText.Draw();
			}

			if(ControlViewVisible) GameKey.DrawWait();
		}
		protected override void CheckKey()
		{
			if(HighScoreVisible)
			{
				// With no recorded score there is no second page, so OK, Cancel and Left all just
				// close the view.
				if(!HighScore.HasScore)
				{
					if(KeyManager.OK.IsNewPress || KeyManager.Cancel.IsNewPress || KeyManager.MenuLeft.IsNewPress)
					{
						HighScoreVisible = false;
						SubSelectSound.Play();
					}
					return;
				}

				// The details view has two pages: Left on page 0 closes it, Left on page 1 goes
				// back, and Right on page 0 moves forward.
				if(KeyManager.OK.IsNewPress || KeyManager.Cancel.IsNewPress ||
					(KeyManager.MenuLeft.IsNewPress && HighScore.PageIndex == 0))
				{
					HighScoreVisible = false;
					SubSelectSound.Play();
				} else if(KeyManager.MenuLeft.IsNewPress && HighScore.PageIndex == 1)
				{
					HighScore.PageIndex--;
					SubSelectSound.Play();
				} else if(KeyManager.MenuRight.IsNewPress && HighScore.PageIndex == 0)
				{
					HighScore.PageIndex++;
					SubSelectSound.Play();
				}
			} else
			{
				if(ControlViewVisible)
				{
					if(KeyManager.OK.IsNewPress || KeyManager.Cancel.IsNewPress || KeyManager.Option.IsNewPress)
					{
						ControlViewVisible = false;
						SubSelectSound.Play();
					}
					return;
				}

				// Opening the details always starts on the first page, whatever page was shown
				// last time.
				if(KeyManager.MenuRight.IsNewPress && SelectedIndex != MenuItemTexts.Length - 1)
				{
					HighScoreVisible = true;
					HighScore.PageIndex = 0;
					SubSelectSound.Play();
					return;
				} else if(KeyManager.Option.IsNewPress)
				{
					ControlViewVisible = true;
					SubSelectSound.Play();
					return;
				} else if(KeyManager.Option2.IsNewPress)
				{
					// Each scene-changing key sets its own flag together with IsSceneChanging, and
					// the subclass's CloseScene checks these flags before it looks at the selected
					// item.
					IsTutorial = true;
					IsSceneChanging = true;
					SelectItemSound.Play();
					return;
				} else if(KeyManager.MenuPageLeft.IsNewPress)
				{
					IsLeftPage = true;
					IsSceneChanging = true;
					SelectItemSound.Play();
					return;
				} else if(KeyManager.MenuPageRight.IsNewPress)
				{
					IsRightPage = true;
					IsSceneChanging = true;
					SelectItemSound.Play();
					return;
				}

				// The base menu keys are only reached when no overlay is open and none of the keys
				// above was pressed this frame.
				base.CheckKey();
			}
		}
	}
}
