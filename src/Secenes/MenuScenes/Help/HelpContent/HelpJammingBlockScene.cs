/*
 * Shows the jamming-block help pages over still images instead of a replay and, on close, releases
 * them and picks the next scene from the tutorial and cancel state.
 */
using Kowaris_ex.DxUtility;
using Kowaris_ex.Secenes.MenuScenes.OnlineMatch;

namespace Kowaris_ex.Secenes.MenuScenes.Help.HelpContent
{
    class HelpJammingBlockScene : HelpContentScene
    {
        protected override string[] MessageTexts
        {
            get;
            set;
        } = {"対戦 おじゃまブロックの性質について", //0
            "おじゃまブロックは一段ごとに\n一か所だけ隙間がある状態で降ってきます。",
            "おじゃまの予告が10段分以上あるときは、\n一度に降ってくるのは10段分までです。",
            "降ってきたおじゃまブロックが\nすでに置いてあるブロックにぶつかると、\n降ってきた高さに応じてダメージが入ります。",
            "このとき、運が良ければコンボが発生することもあります。", //4
            "おじゃまブロックにもHPがあり、\nブロックをぶつければ壊すことができます。",
            "ただし、通常のカラーブロックより少し硬くなっています。",
            "ちなみに、おじゃまブロックは各カラーブロックと\n同色のブロックとも連結し、\nライン巻き込みで一緒に消すことができます。" }; //7

        /// <summary>
        /// No replay is loaded in this scene, so the base shows no demo, and these images are drawn
        /// in its place.
        /// </summary>
        private readonly DxImage JammingBlockImage1 = new DxImage(System.IO.Path.Combine("Help", "JammingBlock001.png"));
        private readonly DxImage JammingBlockImage2 = new DxImage(System.IO.Path.Combine("Help", "JammingBlock002.png"));

        public HelpJammingBlockScene(bool isTutorial) : base(isTutorial)
        {

        }

        protected override void DrawLayer()
        {
            // Page 0 uses the first image; every other page uses the second.
            if (SceneIndex == 0)
            {
                JammingBlockImage1.Draw();
            }
            else
            {
                JammingBlockImage2.Draw();
            }
        }

        protected override void UpdateScene()
        {

        }

        public override void CloseScene()
        {
            // Both images are released before the next scene is chosen, on every closing path.
            JammingBlockImage1.Release();
            JammingBlockImage2.Release();

            if (IsTutorial)
            {
                // In a tutorial, Cancel leads to the online match menu, and paging past the end
                // continues to the EX skill help as a tutorial.
                if (IsCancel)
                {
                    NextScene = new OnlineMatchMenuScene();
                    return;
                }

                NextScene = new HelpExSkillScene(true);
                return;
            }

            NextScene = new HelpMatchMenuScene(3);
        }
    }
}
