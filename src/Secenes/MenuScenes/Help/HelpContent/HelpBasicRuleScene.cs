/*
 * Paged help on the basic rules: the content base class shows these nine messages over a replay,
 * and this class swaps that replay at fixed pages. UpdateScene reloads the first or the second
 * replay file around the boundary between pages 6 and 7. On close, the scene either continues the
 * tutorial chain to the block help or returns to the basic-rule menu with its first item selected.
 */
namespace Kowaris_ex.Secenes.MenuScenes.Help.HelpContent
{
    /// <summary>
    /// 基本ルールシーンを表します。
    /// </summary>
    internal class HelpBasicRuleScene : HelpContentScene
    {
        /// <summary>
        /// 説明文
        /// </summary>
        protected override string[] MessageTexts { get; set; } = new string[9] {
            "壊リスの基本ルール\nその1 壊リスとは",
            "幅10マス×高さ20マスのブロックプールにブロックを積み上げ、\nブロックを壊してコンボを決めていく落ちものパズルゲームです。",
            "このゲームでは、\nテ○リスのように横一列にブロックを並べると\nブロックが消えていきます。",
            "しかし、単純にラインをそろえて消すだけでは\n高得点を取ることはできません。",
            "壊リスでは「ブロックが壊れる」という特徴があります。",
            "この「ブロックが壊れる」という性質を利用して\n連鎖やコンボを決めることで高得点が入ります。",
            "ブロックをぶつけて壊して、爽快にコンボを決めましょう。",
            "ブロックプールの一番上の赤いラインは\nゲームオーバーラインです。",
            "ブロックを置いて連鎖が終了した後、\nゲームオーバーラインより上にブロックが残っていると\nゲームオーバーとなります。"
        };

        /// <summary>
        /// <see cref="HelpBasicRuleScene"/>クラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="isTutorial">チュートリアルかどうか</param>
        public HelpBasicRuleScene(bool isTutorial)
            : base(isTutorial)
        {
            CanBackScene = false;

            // The first replay is loaded at construction, so the opening pages have a replay to
            // show.
            LoadReplayData("BasicRule001.dat");
        }

        /// <summary>
        /// ヘルプ内容の描画
        /// </summary>
        protected override void DrawLayer()
        {

        }

        /// <summary>
        /// シーンの更新
        /// </summary>
        protected override void UpdateScene()
        {
            // Reaching page 6 with IsPageNext false restores the first replay. Reaching page 7
            // with it true loads the second replay, which goes with pages 7 and 8 about the
            // game-over line.
            switch (SceneIndex)
            {
                case 6:
                    if (!IsPageNext)
                    {
                        LoadReplayData("BasicRule001.dat");
                    }
                    break;
                case 7:
                    if (IsPageNext)
                    {
                        LoadReplayData("BasicRule002.dat");
                    }
                    break;
            }
        }

        /// <summary>
        /// 次のシーンをセットし、現在のシーンを閉じます。
        /// </summary>
        public override void CloseScene()
        {
            // In tutorial mode the next topic, block help, follows directly; otherwise the scene
            // returns to menu item 0.
            if (IsTutorial)
            {
                NextScene = new HelpBlockScene(true);
            }
            else
            {
                NextScene = new HelpBasicRuleMenuScene(0);
            }
        }
    }
}
