/*
 * Help sequence on basic match rules, drawing one fixed illustration under every message.
 * CloseScene releases the image and then goes to the online match menu on a cancelled tutorial,
 * continues the tutorial with HelpMatchAttackScene, or returns to the match help menu at entry 0
 * outside tutorial mode.
 */
using System.IO;
using System.Windows.Forms;
using Kowaris_ex.DxUtility;
using Kowaris_ex.KeyInput;
using Kowaris_ex.Secenes.MenuScenes.OnlineMatch;

namespace Kowaris_ex.Secenes.MenuScenes.Help.HelpContent
{
    internal class HelpMatchRuleScene : HelpContentScene
    {
        protected override string[] MessageTexts { get; set; } = new string[]
        {
            "対戦の基本ルール",
            "オンライン対戦にはフリーマッチとルームマッチがあります。",
            "フリーマッチはマッチングロビーで対戦相手を\n探しているプレイヤーと1on1で対戦するモードです。",
            "ルームマッチは対戦部屋に入室した\nプレイヤー同士で対戦するモードです。",
            "ルームマッチは最大5人で対戦することができ、\n対戦ルールを設定することもできます。",
            "また、一人用の対戦モードとして、CPU対戦もあります。",
            "対戦のルールには「バトル」と「ラインレース」があります。",
            "「バトル」は先にゲームオーバーになったプレイヤーが負け、\n最後に生き残ったプレイヤーが勝ちとなるルールです。",
            "「ラインレース」は目標ライン数を\n先に消しきったプレイヤーが勝ちとなるルールです。",
            "「ラインレース」ではゲームオーバーになっても\n5秒後に自動的に復活します。",
            "ただしペナルティとして、自身の獲得したライン数から\n目標ライン数の10%が対戦相手に取られてしまします。",
            "「バトル」「ラインレース」ともに、\nコンボを決めてブロックを消していくと、\n対戦相手におじゃまブロックを送って妨害することができます。",
            "おじゃまブロックを送られた側は、\n一定数のミノを使用すると\nおじゃまブロックを降らされてしまいます。",
            "おじゃまブロックが降るまでの間に\nラインを消せば相殺が発生し、\nおじゃまブロックの数を減らして猶予を延長することができます。",
            "おじゃまブロックを降らされてしまうと\n一気にピンチになってしまうこともあるので、\n上手く相殺して防ぎましょう。",
        };

        /// <summary>
        /// The only illustration, drawn unchanged for every SceneIndex and released in CloseScene.
        /// </summary>
        private readonly DxImage MatchRuleImage1 = new DxImage(Path.Combine("Help", "MatchRule001.png"));

        public HelpMatchRuleScene(bool isTutorial) : base(isTutorial) { }

        protected override void DrawLayer()
        {
            MatchRuleImage1.Draw();
        }

        protected override void UpdateScene() { }

        /// <summary>
        /// In tutorial mode this is the first link of the chain through HelpMatchAttackScene and
        /// HelpJammingGraceScene; a cancel at any link returns to the online match menu.
        /// </summary>
        public override void CloseScene()
        {
            MatchRuleImage1.Release();

            if (IsTutorial)
            {
                if (IsCancel)
                {
                    NextScene = new OnlineMatchMenuScene();
                }
                else
                {
                    NextScene = new HelpMatchAttackScene(true);
                }
            }
            else
            {
                NextScene = new HelpMatchMenuScene(0);
            }
        }
    }
}
