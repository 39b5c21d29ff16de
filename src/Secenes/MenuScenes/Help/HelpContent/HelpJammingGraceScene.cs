/*
 * Help sequence about the grace period before incoming garbage blocks fall. DrawLayer picks an
 * illustration by SceneIndex and adds a dimmed overlay for the last entries. CloseScene releases
 * the three images and then chooses the next scene. In tutorial mode it goes on to
 * HelpJammingBlockScene, or to the online match menu when cancelled. Outside tutorial mode it
 * returns to the match help menu at entry 2.
 */
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Kowaris_ex.DxUtility;
using Kowaris_ex.KeyInput;
using Kowaris_ex.Secenes.MenuScenes.OnlineMatch;

namespace Kowaris_ex.Secenes.MenuScenes.Help.HelpContent
{
    internal class HelpJammingGraceScene : HelpContentScene
    {
        /// <summary>
        /// Ten entries, indexes 0 to 9; the last one explains the four notice tiers, which
        /// DrawLayer shows with the third image.
        /// </summary>
        protected override string[] MessageTexts { get; set; } = new string[]
        {
            "対戦 おじゃまの猶予について",
            "ブロックプールの左のゲージは\nおじゃまブロックの予告ゲージです。",
            "このゲージがいっぱいになると\nおじゃまブロックが降ってきます。",
            "おじゃまブロックの予告が来ているときは、\nミノを1つ消費するごとに猶予が1回分減ります。",
            "このときにコンボを決めると相殺が発生し、\nおじゃまブロックの数を減らすことができます。",
            "また、猶予が残り2回未満の時にラインを決めれば、\nライン1回につき猶予が1回分増え、\n猶予2回分まで延長できます。",
            "おじゃまの予告が無い状態から攻撃を受けたときの猶予回数は、\n「発生したおじゃまブロックの段数+3」になります。",
            "それ以降は追撃されるごとに、\n発生したおじゃまの段数だけ猶予が延長されます。",
            "ただし、追撃による猶予の延長は8回分までです。\nそれ以上に追撃を受けても猶予は延長されません。",
            "おじゃまの予告表示は4種類あり、\n銅は1段分, 銀は5段分, 金は10段分, 虹は50段分\nになります。",
        };

        private readonly DxImage JammingGraceImage1 = new DxImage(Path.Combine("Help", "JammingGrace001.png"));
        private readonly DxImage JammingGraceImage2 = new DxImage(Path.Combine("Help", "JammingGrace002.png"));
        private readonly DxImage JammingGraceImage3 = new DxImage(Path.Combine("Help", "JammingGrace003.png"));
        /// <summary>
        /// Full-window black rectangle at alpha 127, drawn between the second and third images to
        /// dim the second one.
        /// </summary>
        private readonly DxRectangle FilterRect = new DxRectangle();

        public HelpJammingGraceScene(bool isTutorial) : base(isTutorial)
        {
            FilterRect.Size = Program.WindowSize;
            FilterRect.Alpha = 127;
            FilterRect.RectangleColor = DxColor.Black;

            // Centres the third image within the window area above the message panel, whose height
            // is PanelSize.Height.
            JammingGraceImage3.DrawingArea = new Rectangle(0, 0, Program.WindowSize.Width, Program.WindowSize.Height - PanelSize.Height);
            JammingGraceImage3.SetMiddleCenter();
        }

        protected override void DrawLayer()
        {
            switch (SceneIndex)
            {
                case 0:
                case 1:
                case 2:
                    JammingGraceImage1.Draw();
                    break;

                default:
                    JammingGraceImage2.Draw();
                    // From SceneIndex 9 on, the dimming filter and the third image are drawn over
                    // the second image.
                    if (SceneIndex >= 9)
                    {
                        FilterRect.DrawAlpha();
                        JammingGraceImage3.Draw();
                    }
                    break;
            }
        }

        protected override void UpdateScene() { }

        /// <summary>
        /// All three images are released before the next scene is created, whichever branch is
        /// taken.
        /// </summary>
        public override void CloseScene()
        {
            JammingGraceImage1.Release();
            JammingGraceImage2.Release();
            JammingGraceImage3.Release();

            if (IsTutorial)
            {
                if (IsCancel)
                {
                    NextScene = new OnlineMatchMenuScene();
                }
                else
                {
                    NextScene = new HelpJammingBlockScene(true);
                }
            }
            else
            {
                NextScene = new HelpMatchMenuScene(2);
            }
        }
    }
}
