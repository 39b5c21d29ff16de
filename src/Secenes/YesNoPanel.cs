/*
 * Shows a modal yes/no prompt: it darkens the screen, draws a centered message panel, and places a
 * "no" button with a "yes" button to its right directly under the panel. Each Update reads the
 * keys first and then draws, unless that frame closed the prompt. OK closes with the current
 * choice, Cancel closes with "no", and left/right toggles the choice. IsClose is reset at every
 * key check, so it is true only for the frame that closed the prompt; the caller should read IsYes
 * in that frame.
 */
using System.Drawing;
using DxLibDLL;
using Kowaris_ex.DxUtility;
using Kowaris_ex.KeyInput;
using Kowaris_ex.Properties;

namespace Kowaris_ex.Secenes {
	/// <summary>
	///     はい/いいえで操作するパネルを表すクラス
	/// </summary>
	internal class YesNoPanel {
		/// <summary>
		///     矢印の回転角度
		/// </summary>
		private int RotateNum;

		/// <summary>
		///     いいえ側に表示するテキストを取得・設定します。
		/// </summary>
		public string NoText {
			get { return NoTextImage.DrawingString; }
			set {
				NoTextImage.DrawingString = value;
				// ボタン上で文字を中央に表示できるようにする
				NoTextImage.SetMiddleCenter();
			}
		}

		/// <summary>
		///     はい側に表示するテキストを取得・設定します。
		/// </summary>
		public string YesText {
			get { return YesTextImage.DrawingString; }
			set {
				YesTextImage.DrawingString = value;
				// ボタン上で文字を中央に表示できるようにする
				YesTextImage.SetMiddleCenter();
			}
		}

		/// <summary>
		///     こちらを選択しているかを表す値を取得または設定します。
		/// </summary>
		public bool IsYes { get; set; }

		/// <summary>
		///     終了したかを表す値を取得します。
		/// </summary>
		public bool IsClose { get; private set; }

		#region 選択肢上に表示するテキスト用のフィールド

		/// <summary>
		///     背景を暗くするための矩形
		/// </summary>
		private readonly DxRectangle BackRect = new DxRectangle();

		/// <summary>
		///     表示するメッセージテキストを格納するオブジェクト
		/// </summary>
		private readonly MessagePanel Panel = new MessagePanel();

		#endregion

		#region いいえ側の画像オブジェクト

		/// <summary>
		///     いいえを選択している際の背景画像
		/// </summary>
		private readonly DxImage NoImage =
			DxResources.MenuItemImage.Clone();

		/// <summary>
		///     いいえ側で表示するテキスト用のオブジェクト
		/// </summary>
		private readonly DxString NoTextImage = new DxString();

		#endregion

		#region はい側の画像オブジェクト

		/// <summary>
		///     はいを選択している際の背景画像
		/// </summary>
		private readonly DxImage YesImage =
			DxResources.MenuItemImage.Clone();

		/// <summary>
		///     はい側で表示するテキスト用のオブジェクト
		/// </summary>
		private readonly DxString YesTextImage = new DxString();

		#endregion

		#region 各種処理のフィールド

		/// <summary>
		///     選択している項目の上に周回のアニメーションを表示するための画像オブジェクト
		/// </summary>
		private readonly DxImage SelectedItem =
			DxResources.SelectMenuItemImage.Clone();

		/// <summary>
		///     選択している項目の上に周回のアニメーションを表示するための画像オブジェクト
		/// </summary>
		private readonly DxImage SelectedIcon =
			DxResources.SelectIconImage.Clone();

		/// <summary>
		///     カーソル移動時に鳴らす効果音
		/// </summary>
		private readonly DxSound CursorMoveSound =
			DxResources.CursorMoveSound.Clone();

		/// <summary>
		///     項目を選択時に鳴らす効果音
		/// </summary>
		private readonly DxSound SelectItemSound =
			DxResources.SelectItemSound.Clone();

		/// <summary>
		///     選択項目ではない部分を選択時に鳴らす効果音
		/// </summary>
		private readonly DxSound CancelItemSound =
			DxResources.PauseSound.Clone();

		#endregion

		/// <summary>
		///     YesNoPanelクラスの新しいインスタンスを生成する。
		/// </summary>
		public YesNoPanel() {
			#region 背景に表示する黒セットアップ

			// ブラック背景をウィンドウサイズに設定する
			BackRect.Size = Program.WindowSize;
			// 画面を黒にする
			BackRect.RectangleColor = DxColor.Black;
			// 透明度を半分にしておく
			BackRect.Alpha = 127;

			#endregion

			#region メッセージと選択肢の画像の位置

			// The panel must be centered before the button positions are computed from it. For
			// example, a panel at (100,200) with height 150 puts NoImage at (100,350) and YesImage
			// at (100 + NoImage.Width, 350).
			Panel.Panel.SetMiddleCenter();
			var PanelImage = Panel.Panel;
			NoImage.Location = new Point(PanelImage.X, PanelImage.Y + PanelImage.Height);
			YesImage.Location = new Point(NoImage.X + NoImage.Width, NoImage.Y);

			// Each label's drawing area is exactly its button's rectangle.
			NoTextImage.DrawingArea = new Rectangle(NoImage.Location, NoImage.Size);
			YesTextImage.DrawingArea = new Rectangle(YesImage.Location, YesImage.Size);
			// The icon's area spans both buttons as one row of button height.
			SelectedIcon.DrawingArea = new Rectangle(NoImage.Location,
				new Size(NoImage.Width + YesImage.Width, NoImage.Height));

			#endregion
		}

		#region public メソッド

		/// <summary>
		///     パネルに表示するテキストオブジェクトを設定する。
		/// </summary>
		/// <param name="text">パネルに表示するテキスト</param>
		public void SetMessageText(string text) { Panel.SetMessageText(text); }

		/// <summary>
		///     このインスタンスを更新する。
		/// </summary>
		public void Update() {
			// Keys are handled before drawing, so the frame that closes the prompt draws nothing.
			CheckKey();
			// 終了した場合は描画しない
			if (!IsClose)
				Draw();
		}

		#endregion

		/// <summary>
		///     キーを確認する。
		/// </summary>
		public void CheckKey() {
			// 決定キーでパネルを終了する
			IsClose = false;
			// The else-if chain allows one action per frame: OK wins over Cancel, and both win
			// over cursor movement.
			if (KeyManager.OK.IsNewPress) {
				// OK keeps IsYes unchanged, so the highlighted side is the result.
				IsClose = true;
				SelectItemSound.Play();
			}
			// キャンセルキーでパネルを終了する
			else if (KeyManager.Cancel.IsNewPress) {
				// キャンセルキーはいいえ扱い
				IsYes = false;
				IsClose = true;
				CancelItemSound.Play();
			}
			// 左・右最後に押したキー
			else if (KeyManager.MenuLeft.IsKeepPress && !KeyManager.MenuRight.IsPress ||
					 KeyManager.MenuRight.IsKeepPress &&
					 !KeyManager.MenuLeft.IsPress) {
				// With only two options, either direction toggles, so pressing left while on "no"
				// still moves to "yes". Holding both keys together moves nothing, because each
				// branch requires the opposite key to be released.
				IsYes = !IsYes;
				CursorMoveSound.Play();
			}
		}

		/// <summary>
		///     このインスタンスを描画する。
		/// </summary>
		public void Draw() {
			// 背景の暗転処理
			BackRect.DrawAlpha();
			// 指定環境下のパネルを描画する
			Panel.Draw();
			// 選択していない側の背景を描画し、文字色を切り替える
			if (IsYes) {
				// Only the unselected button's background is drawn; the selected side shows
				// SelectedItem instead. Unselected text is white and selected text is black.
				NoImage.Draw();
				NoTextImage.StringColor = DxColor.White;
				YesTextImage.StringColor = DxColor.Black;

				SelectedItem.Location = YesImage.Location;
				// The icon sits 15 pixels right of the selected button's left edge.
				SelectedIcon.SetMiddle(YesImage.X + 15);
			} else {
				// いいえ側
				NoTextImage.StringColor = DxColor.Black;
				SelectedItem.Location = NoImage.Location;
				SelectedIcon.SetMiddle(NoImage.X + 15);
				// はい側
				YesImage.Draw();
				YesTextImage.StringColor = DxColor.White;
			}

			// 選択中の項目を描画する
			SelectedItem.Draw();
			// The current angle is applied before it advances.
			SelectedIcon.Rotate(RotateNum);
			// The angle advances 6 degrees per drawn frame, so one full turn takes 60 draws, and
			// the modulo keeps it between 0 and 354.
			RotateNum = (RotateNum + 6) % 360;

			// Labels are drawn last so they appear above the backgrounds and the highlight.
			NoTextImage.Draw();
			YesTextImage.Draw();
		}
	}
}
