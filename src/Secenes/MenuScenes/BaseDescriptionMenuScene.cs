/*
 * Shows a single-choice menu with a description panel along the bottom of the window that
 * describes the highlighted item. The constructor places that panel and gives the menu the area
 * between the title image and the panel. It then loads the item texts, applies the starting index
 * and fills the panel. Each key check refreshes the description only when the selection moved.
 * MenuItemDetailTexts is read at SelectedIndex, so it needs an entry for every selectable item.
 */
using System.Drawing;
using Kowaris_ex.KeyInput;

namespace Kowaris_ex.Secenes.MenuScenes {
	/// <summary>
	///     説明文が付いている単一選択メニューシーンのクラスを表します。
	/// </summary>
	internal abstract class BaseDescriptionMenuScene : BaseMenuScene {
		/// <summary>
		///     メニューの詳細テキストの定義された配列を取得または設定します。
		/// </summary>
		protected abstract string[] MenuItemDetailTexts { get; set; }

		/// <summary>
		/// Starts with the first item (index 0) selected.
		/// </summary>
		public BaseDescriptionMenuScene() : this(0) { }

		/// <summary>
		///     キー情報のパネルを取得または設定します。
		/// </summary>
		protected virtual KeyInfoMessagePanel KeyInfoPanel { get; set; } =
			new KeyInfoMessagePanel(
				$"{KeyManager.MenuUp}{KeyManager.MenuDown} カーソル移動\n" +
				$"{KeyManager.OK} 決定  {KeyManager.Cancel} 戻る");

		/// <summary>
		///     メッセージ用のパネルを取得します。
		/// </summary>
		private readonly MessagePanel Panel = new MessagePanel();

		public BaseDescriptionMenuScene(int selectedIndex) {
			#region メッセージパネルの作成

			// メッセージパネルを表示する位置を決める
			var PanelImage = Panel.Panel;
			PanelImage.Location = new Point(0, Program.WindowSize.Height - PanelImage.Height);

			// メニュータイトル下からキー情報パネル上までの表示範囲
			int MenuTop = MenuTitleImage.Height;
			int MenuWidth = Program.WindowSize.Width;
			// For example, a 480-high window with a 60-high title and a 100-high panel leaves 320
			// for the items.
			int MenuHeight = Program.WindowSize.Height - MenuTop - PanelImage.Height;
			MenuItemMng.DrawingArea = new Rectangle(0, MenuTop, MenuWidth, MenuHeight);

			// メニュー項目を設定する
			MenuItemMng.MenuItemTexts = MenuItemTexts;
			MenuItemMng.Init();
			MenuItemMng.SelectedIndex = selectedIndex;

			// 詳細テキストは初期化後に設定する
			SetDetailsText();

			#endregion
		}

		/// <summary>
		/// 	詳細テキストを設定する
		/// </summary>
		private void SetDetailsText() {
			// 説明文
			string MenuDetail = MenuItemDetailTexts[SelectedIndex];
			Panel.SetMessageText(MenuDetail);
		}

		#region メソッド

		/// <summary>
		/// 	待機処理を行う
		/// </summary>
		protected override void DrawWait() {
			// The panels are drawn after the base menu so they appear over it.
			base.DrawWait();
			KeyInfoPanel.Draw();
			Panel.Draw();
		}

		/// <summary>
		/// 	キー確認処理を行う
		/// </summary>
		protected override void CheckKey() {
			// The index is saved before base handling so a cursor move can be detected and the
			// description updated only then.
			int SelectNum = SelectedIndex;
			base.CheckKey();
			if (SelectNum != SelectedIndex)
				SetDetailsText();
		}

		#endregion
	}
}
