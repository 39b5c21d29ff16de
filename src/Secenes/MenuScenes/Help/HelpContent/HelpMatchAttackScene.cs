/*
 * Help sequence on how combos send garbage blocks in matches. DrawLayer shows the first image for
 * SceneIndex 0 and 1 and the second for every later index. CloseScene releases both images and
 * then continues the tutorial to HelpJammingGraceScene, goes to the online match menu on cancel,
 * or returns to the match help menu at entry 1.
 */
using System.IO;
using System.Windows.Forms;
using Kowaris_ex.DxUtility;
using Kowaris_ex.KeyInput;
using Kowaris_ex.Secenes.MenuScenes.OnlineMatch;

namespace Kowaris_ex.Secenes.MenuScenes.Help.HelpContent
{
    internal class HelpMatchAttackScene : HelpContentScene
    {
        protected override string[] MessageTexts { get; set; } = new string[]
        {
            "対戦 コンボによる攻撃について",
            "対戦ではコンボを決めてブロックを消していくと、\n対戦相手におじゃまブロックを送って妨害することができます。",
            "送ることができるおじゃまブロックの量は、\n「より多くのコンボを決める」\n「10コンボ以上決める」",
            "「ライン巻き込みを発生させる」\n「おじゃまブロックをコンボやライン巻き込みで消す」",
            "といった要素によって増えていきます。",
            "また、対戦時間が1分を経過すると\n以降は時間経過で送られるおじゃまブロックの数が\n徐々に増えていきます。",
            "対戦相手が複数いる場合は、\n対戦相手の数だけ送られるおじゃまブロックの数が分散されます。",
        };

        /// <summary>
        /// Loaded when the scene is constructed and released in CloseScene.
        /// </summary>
        private readonly DxImage MatchAttackImage1 = new DxImage(Path.Combine("Help", "MatchAttack001.png"));
        private readonly DxImage MatchAttackImage2 = new DxImage(Path.Combine("Help", "MatchAttack002.png"));

        public HelpMatchAttackScene(bool isTutorial) : base(isTutorial) { }

        protected override void DrawLayer()
        {
            // Any SceneIndex above 1 falls to the default case and shows the second image.
            switch (SceneIndex)
            {
                case 0:
                case 1:
                    MatchAttackImage1.Draw();
                    break;

                default:
                    MatchAttackImage2.Draw();
                    break;
            }
        }

        protected override void UpdateScene() { }

        /// <summary>
        /// Releases the images first; in tutorial mode IsCancel decides between leaving to the
        /// online match menu and continuing the chain.
        /// </summary>
        public override void CloseScene()
        {
            MatchAttackImage1.Release();
            MatchAttackImage2.Release();

            if (IsTutorial)
            {
                if (IsCancel)
                {
                    NextScene = new OnlineMatchMenuScene();
                }
                else
                {
                    NextScene = new HelpJammingGraceScene(true);
                }
            }
            else
            {
                NextScene = new HelpMatchMenuScene(1);
            }
        }
    }
}
