/*
 * Paged help about block HP, damage and cracks. Replays are swapped between pages, and on pages 7
 * and 8 a preview grid shows blocks at every crack level. The constructor builds that grid once:
 * five colour rows by ten columns, each column damaged one step more than the last, centred in the
 * space above the message panel. DrawLayer darkens the screen and draws the grid on those pages,
 * UpdateScene switches replays around pages 8 and 9, and CloseScene either continues the tutorial
 * to combo help or returns to the basic-rule menu on item 1.
 */
namespace Kowaris_ex.Secenes.MenuScenes.Help.HelpContent
{
    using Kowaris_ex.DxUtility;
    using Kowaris_ex.Game;

    using System.Drawing;

    /// <summary>
    /// ミノシーンを表します。
    /// </summary>
    internal class HelpBlockScene : HelpContentScene
    {
        /// <summary>
        /// プレビューブロック配列
        /// </summary>
        private readonly BlockData[] PreviewBlocks;

        /// <summary>
        /// ヒビの数
        /// </summary>
        private const int CrackCount = 10;

        /// <summary>
        /// 色ブロックの数
        /// </summary>
        private const int ColorBlockCount = 5;

        /// <summary>
        /// フィルター
        /// </summary>
        private readonly DxRectangle FilterRect = new DxRectangle();

        /// <summary>
        /// 説明文
        /// </summary>
        protected override string[] MessageTexts { get; set; } = new string[12] {
            "壊リスの基本ルール\nその2 ブロックについて",
            "ブロックは同じ色同士で上下左右に連結しています。",
            "しかし、ブロックにはそれぞれHPが設定されています。",
            "ブロックを落下させたとき\n「落とした高さ」「ミノの大きさ」「ぶつかった面の面積」\nに応じてブロックはダメージを受けます。",
            "落下させたときにダメージを受けるブロックは、\n明るく強調表示されています。",
            "ブロックがダメージを受け続けてHPが40%を下回ると\n連結が外れて落下していきます。",
            "さらにブロックにダメージを与えていくと\nブロックはやがて消滅します。",
            "ブロックのHPはブロックに表示されるヒビの具合で確認できます。",
            "ヒビの表示は10段階あり、\nブロックのHPが10%減る毎にヒビが増えます。",
            "ブロックプールに初めから積まれているブロックは\nメタルブロックです。",
            "メタルブロックにはブロックをぶつけても\nダメージは入りませんが、\n隙間をブロックで埋めると消滅します。",
            "ちなみに、メタルブロックの隙間は中央8列にのみ発生し、\n両端の位置に隙間ができることはありません。"
        };

        /// <summary>
        /// <see cref="HelpBlockScene"/>クラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="isTutorial">チュートリアルかどうか</param>
        public HelpBlockScene(bool isTutorial)
            : base(isTutorial)
        {
            CanBackScene = false;

            LoadReplayData("Block001.dat");


            FilterRect.RectangleColor = DxColor.Black;
            FilterRect.Size = Program.WindowSize;
            // A half-transparent black overlay sets the grid apart from the replay behind it.
            FilterRect.Alpha = 127;

            // The array has 50 slots, indexed as row * CrackCount + column.
            PreviewBlocks = new BlockData[ColorBlockCount * CrackCount];

            // The centring area leaves out the panel height at the bottom, so the grid is centred
            // in the space above the message panel.
            var bkArea = new Size(Program.WindowSize.Width, Program.WindowSize.Height - PanelSize.Height);

            var blockArea = new Size(BlockData.BlockSize.Width * CrackCount, BlockData.BlockSize.Height * ColorBlockCount);

            // The leftover space is halved with integer division, so when it is odd the grid sits
            // one pixel nearer the top-left.
            var blockStartPoint = new Point((bkArea.Width - blockArea.Width) / 2, (bkArea.Height - blockArea.Height) / 2);

            // This is the HP step per crack level, and integer division drops any remainder of
            // BlockMaxHP / 10.
            var decreaseHP = BlockData.BlockMaxHP / CrackCount;

            for (int i = 0; i < ColorBlockCount; i++)
            {
                // The rows take BlockColor values 1 to 5, cast from i + 1.
                var color = (BlockColor)(i + 1);
                var blockY = blockStartPoint.Y + i * BlockData.BlockSize.Height;

                for (int j = 0; j < CrackCount; j++)
                {
                    var block = new BlockData();

                    block.BlockColor = color;
                    block.Location = new Point(blockStartPoint.X + BlockData.BlockSize.Width * j, blockY);

                    // Column j takes decreaseHP * j + 1 damage, since j % CrackCount is just j
                    // here. Column 0 loses 1 HP and each later column loses one more step; for
                    // example, with a step of 100, column 3 loses 301.
                    var damage = decreaseHP * (j % CrackCount) + 1;
                    block.DecreaseHP(damage);

                    PreviewBlocks[i * CrackCount + j] = block;
                }
            }
        }

        /// <summary>
        /// ヘルプ内容の描画
        /// </summary>
        protected override void DrawLayer()
        {
            // Only pages 7 and 8, the messages about crack levels, show the overlay and the grid;
            // every other page draws nothing extra.
            switch (SceneIndex)
            {
                case 7:
                case 8:
                    FilterRect.DrawAlpha();

                    System.Array.ForEach(PreviewBlocks, (block) =>
                    {
                        block.Draw();
                    });
                    break;
            }
        }

        /// <summary>
        /// シーンの更新
        /// </summary>
        protected override void UpdateScene()
        {
            // Page 8 with IsPageNext false restores the first replay. Page 9 with it true, the
            // first metal-block message, loads the second replay.
            switch (SceneIndex)
            {
                case 8:
                    if (!IsPageNext)
                    {
                        LoadReplayData("Block001.dat");
                    }
                    break;
                case 9:
                    if (IsPageNext)
                    {
                        LoadReplayData("Block002.dat");
                    }
                    break;
            }
        }

        /// <summary>
        /// 次のシーンをセットし、現在のシーンを閉じます。
        /// </summary>
        public override void CloseScene()
        {
            // In tutorial mode the chain continues to combo help; otherwise the scene returns to
            // menu index 1, the block item.
            if (IsTutorial)
            {
                NextScene = new HelpComboScene(true);
            }
            else
            {
                NextScene = new HelpBasicRuleMenuScene(1);
            }
        }
    }
}
