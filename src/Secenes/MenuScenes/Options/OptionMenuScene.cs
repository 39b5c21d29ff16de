/*
 * Option menu with seven entries, in which CloseScene turns the entry at SelectedIndex into the
 * next scene. Key config and player name are handled in place, then reopen this menu with the
 * cursor on the same entry. The other entries open their own settings scenes or go back to the
 * main menu.
 */
using System.Windows.Forms;

using Kowaris_ex.DxUtility;
using Kowaris_ex.KeyInput;
using Kowaris_ex.PlayData;
using Kowaris_ex.Secenes.MenuScenes;

namespace Kowaris_ex.Secenes.MenuScenes.Options
{
	// オプションメニューシーン
	internal class OptionMenuScene : BaseMenuScene
	{
		// キー情報パネル
		private readonly KeyInfoMessagePanel KeyInfoPanel = new KeyInfoMessagePanel($"{KeyManager.MenuUp}{KeyManager.MenuDown} カーソル移動\n" +
																					$"{KeyManager.OK} 決定  {KeyManager.Cancel} 戻る");

		// メニュー項目の文字列
		protected override string[] MenuItemTexts { get; set; } = new string[]
		{ "キーコンフィグ", "ブロックデザイン設定", "表示設定", "サウンド設定", "プレイヤー名変更", "データ消去", "戻る" };


		protected override DxImage BackImage { get; set; } = DxResources.GrayBackImage.Clone();
		protected override DxImage MenuTitleImage { get; set; } = DxResources.GrayMenuImage.Clone();
		protected override DxString MenuTitleText { get; set; } = new DxString("オプション", DxStringSize.Default);

		private readonly DxSound NoticeSound = DxResources.SingleLineSound.Clone();
		private readonly DxSound CancelSound = DxResources.PauseSound.Clone();

		public OptionMenuScene() : this(0) { }
		public OptionMenuScene(int selectedIndex) : base(selectedIndex) { }

		protected override void DrawWait()
		{
			base.DrawWait();
			KeyInfoPanel.Draw();
		}

		/// <summary>プレイヤー名の設定</summary>
		/// <returns>プレイヤー情報設定が正常に行われたか</returns>
		private bool SetPlayerName()
		{
			// The dialog's result decides the sound: OK plays the notice sound and returns true,
			// and any other result plays the cancel sound and returns false.
			using (PlayerNameSettingForm form = new PlayerNameSettingForm())
			{
				// プレイヤー情報が正常に変更された場合
				if (form.ShowDialog() == DialogResult.OK)
				{
					NoticeSound.Play();
					return true;
				}
				else
				{
					CancelSound.Play();
					return false;
				}
			}
		}

		public override void CloseScene()
		{
			switch (SelectedIndex)
			{
				case 0:
					Program.SetupKeyConfig();
					NextScene = new OptionMenuScene(0);
					break;
				case 1:
					NextScene = new BlockDesignMenuScene();
					break;
				case 2:
					NextScene = new DisplayMenuScene();
					break;
				case 3:
					NextScene = new SoundMenuScene();
					break;
				case 4:
					SetPlayerName();
					NextScene = new OptionMenuScene(4);
					break;
				case 5:
					NextScene = new DataClearScene();
					break;
				// Index 6 (戻る) and any unmatched index go back to the main menu with its option
				// entry selected.
				default:
					NextScene = new MainMenuScene(MainMenuScene.OptionIndex);
					break;
			}
		}
	}
}
