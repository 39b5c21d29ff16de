/*
 * Asks the player to confirm erasing saved play data, then runs a cancelable 360-frame countdown
 * before clearing it. Each frame, DrawWait first drives the yes/no panel, and a yes switches to
 * countdown mode, where the OK panel serves as the cancel button. Every exit path sets
 * IsSceneChanging, after which DrawWait does nothing, and CloseScene returns to the option menu.
 */
using Kowaris_ex.DxUtility;
using Kowaris_ex.PlayData;

namespace Kowaris_ex.Secenes.MenuScenes.Options
{
    internal class DataClearScene : FadeScene
    {
        private bool IsCountDown;

        private int CountDownFrame;
        private const string ConfirmMessage = "プレイレコード, ミノ図鑑、トロフィーのデータを消去しますか？\nオンラインランキングの記録は消去されません。\nこの操作は取り消せません。";
        private const string CountDownMessage = "データ消去まで";

        private readonly YesNoPanel YesNo = new YesNoPanel();
        private readonly OKPanel Ok = new OKPanel();

        private readonly DxSound CountDownSound = DxResources.ComboSound1.Clone();
        private readonly DxSound DeleteSound = DxResources.FallBlockSound.Clone();

        public DataClearScene() : base()
        {
            this.YesNo.SetMessageText(ConfirmMessage);
            this.YesNo.YesText = "はい";
            this.YesNo.NoText = "いいえ";

            this.Ok.SetMessageText("データ消去まで 5");
            this.Ok.OkText = "キャンセル";
        }

        /// <summary>
        /// Input is left to the panels updated in DrawWait.
        /// </summary>
        protected override void CheckKey()
        {
        }

        protected override void DrawWait()
        {
            if (IsSceneChanging)
            {
                return;
            }

            if (IsCountDown)
            {
                CountDownFrame++;
                // Setting IsSceneChanging keeps later frames out of this branch, so Clear runs a
                // single time.
                if (360 <= CountDownFrame)
                {
                    DeleteSound.Play();
                    Kowaris_ex.PlayData.Record.Clear();
                    IsSceneChanging = true;
                }
                else
                {
                    if (CountDownFrame % 60 == 0)
                    {
                        // Frame 60 shows 4 and frame 300 shows 0; the constructor's text covers
                        // frames 1 to 59.
                        int number = 5 - (CountDownFrame / 60);
                        Ok.SetMessageText($"{CountDownMessage} {number}");

                        CountDownSound.Play();
                    }

                    Ok.Update();
                    // Closing this panel before frame 360 leaves the data untouched.
                    if (Ok.IsClose)
                    {
                        IsSceneChanging = true;
                    }
                }

                return;
            }

            if (YesNo.IsClose)
            {
                return;
            }

            YesNo.Update();
            if (YesNo.IsClose)
            {
                if (YesNo.IsYes)
                {
                    IsCountDown = true;
                    Ok.Draw();
                }
                else
                {
                    IsSceneChanging = true;
                }
            }
        }

        public override void CloseScene()
        {
            this.NextScene = new OptionMenuScene(5);
        }
    }
}
