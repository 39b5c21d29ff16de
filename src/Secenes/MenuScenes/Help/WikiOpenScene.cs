/*
 * Asks in a yes/no panel whether to open the game's wiki page, then returns to the help menu on
 * the wiki item. The panel handles the keys from inside DrawWait, so CheckKey is empty. Once the
 * panel closes, a yes answer passes the URL to Process.Start, and in either case the scene is
 * marked as changing.
 */
namespace Kowaris_ex.Secenes.MenuScenes.Help
{
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Windows.Forms;

    /// <summary>
    /// Wikiを開くシーンを表します。
    /// </summary>
    internal class WikiOpenScene : FadeScene
    {
        /// <summary>
        /// シーン変更確認パネルを取得します。
        /// </summary>
        private readonly YesNoPanel YesNo = new YesNoPanel();

        /// <summary>
        /// Wikiの文字列を取得します。
        /// </summary>
        private const string WikiUrl = "https://wiki.example/exkowaris/";

        /// <summary>
        /// 確認文字列を取得します。
        /// </summary>
        private static readonly string ConfirmMessage = $"壊リスex@wikiのWebページを開きますか？\n{WikiUrl}";

        /// <summary>
        /// <see cref="WikiOpenScene"/>クラスの新しいインスタンスを初期化します。
        /// </summary>
        public WikiOpenScene()
            : base()
        {
            YesNo.SetMessageText(ConfirmMessage);
            YesNo.YesText = "はい";
            YesNo.NoText = "いいえ";
            // Yes is the preselected answer.
            YesNo.IsYes = true;
        }
        
        /// <summary>
        /// キー入力チェック
        /// </summary>
        protected override void CheckKey() { }

        /// <summary>
        /// 待ち時間の描画
        /// </summary>
        protected override void DrawWait()
        {
            // After the panel has closed, later calls skip it entirely, so the page is opened only
            // once.
            if (YesNo.IsClose)
            {
                return;
            }
            YesNo.Update();

            // The check is repeated after Update because the panel may have closed during this
            // call.
            if (YesNo.IsClose)
            {
                if (YesNo.IsYes)
                {
                    OpenWiki();
                }
                IsSceneChanging = true;
            }
        }

        /// <summary>
        /// Wikiを開く
        /// </summary>
        private void OpenWiki()
        {
            try
            {
                // A Win32Exception from Process.Start is reported in a dialog, and the scene still
                // goes on to close.
                Process.Start(WikiUrl);
            }
            catch (Win32Exception ex)
            {
                MessageBox.Show("ページが開けません。\n\n" + ex.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// 次のシーンをセットし、現在のシーンを閉じます。
        /// </summary>
        public override void CloseScene()
        {
            // Index 4 is the wiki entry in HelpMenuScene.
            NextScene = new HelpMenuScene(4);
        }
    }
}
