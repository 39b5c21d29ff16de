/*
 * Runs the chain-and-combo help pages as a HelpContentScene, pairing each page with a demo replay
 * and picking the next scene when it closes.
 */
namespace Kowaris_ex.Secenes.MenuScenes.Help.HelpContent
{
    class HelpComboScene : HelpContentScene
    {
        protected override string[] MessageTexts
        {
            get;
            set;
        } = {"壊リスの基本ルール\nその3 連鎖とコンボについて", //0
            "ブロックの落下が連鎖的に発生することを\n\"連鎖\"と言います。",
            "連鎖すると、連鎖数に応じて得点が入ります。",
            "ブロックを横一列に並べると、その列のブロックは消滅します。\nこれを\"ライン\"と言います。",
            "連鎖しながらラインを発生させることで\"コンボ\"となり、\n高得点が入ります。", //4
            "メタルブロックは1段毎に1か所だけ穴が開いているので、\nこれを利用してコンボを狙いましょう。",
            "なお、メタルブロックをラインで消すと、\n消した段数分だけ追加されます。",
            "また、メタルブロックをコンボで消したとき\nラインしたブロックに隣接する同色のブロックは\n巻き込まれるように消えます。", //7
            "これを\"ライン巻き込み\"と言います。", //8
            "大連鎖を狙う場合は、\nライン巻き込みでブロックが消え過ぎないように注意しましょう。" }; //9

        /// <summary>
        /// Starts on page 0 with the Chain001 replay; setting CanBackScene to false only blocks
        /// Cancel when the scene runs as a tutorial.
        /// </summary>
        public HelpComboScene(bool isTutorial) : base(isTutorial)
        {
            CanBackScene = false;
            LoadReplayData("Chain001.dat");
        }

        protected override void DrawLayer()
        {

        }

        protected override void UpdateScene()
        {
            // SceneIndex is already the page being entered: going forward onto page 3 switches to
            // Chain002, and going back onto page 2 restores Chain001, so pages 0–2 show one replay
            // and the rest show the other.
            switch (SceneIndex)
            {
                case 2:
                    if (IsPageNext) { break; }

                    LoadReplayData("Chain001.dat");
                    break;

                case 3:

                    if (IsPageNext)
                    {
                        LoadReplayData("Chain002.dat");
                    }

                    break;
            }
        }

        public override void CloseScene()
        {
            // A tutorial run continues to the controls help, also as a tutorial.
            if (IsTutorial)
            {
                NextScene = new HelpControlScene(true);
                return;
            }

            NextScene = new HelpBasicRuleMenuScene(2);
        }
    }
}
