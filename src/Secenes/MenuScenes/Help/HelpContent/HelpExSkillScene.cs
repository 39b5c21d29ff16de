/*
 * Paged help on the EX skills of online matches. Each of the 22 pages is paired with one of
 * thirteen images, all loaded from the Help folder when the scene is built. DrawLayer picks the
 * image for the current page through a switch in which several pages in a row share an image. This
 * scene uses no replay, and UpdateScene does nothing. CloseScene releases all thirteen images and
 * then chooses the next scene: the online match menu in tutorial mode, otherwise the match help
 * menu with the EX skill item selected.
 */
namespace Kowaris_ex.Secenes.MenuScenes.Help.HelpContent
{
    using Kowaris_ex.DxUtility;

    using System.IO;

    /// <summary>
    /// 対戦のEXスキルシーンを表します。
    /// </summary>
    internal class HelpExSkillScene : HelpContentScene
    {
        /// <summary>
        /// 説明文
        /// </summary>
        protected override string[] MessageTexts { get; set; } = new string[22] {
            "対戦 EXスキルについて",
            "画面中央にある\"EX\"のゲージは\nEXスキルゲージです。",
            "自分側におじゃまの予告が出現しているとき、\nコンボして相殺すると\n1ラインごとにゲージが1つ分チャージされます。",
            "10回分チャージされるとゲージがリセットされ、\nEXスキルが自動的に発動します。",
            "EXスキルは6種類の中からランダムに発動します。\nどれも（上手く使えば）自分に有利な効果なので\n積極的に狙ってみるのも良いかもしれません。",
            "EXスキル1 Acceleration",
            "自分側の連鎖時の演出速度が5倍になります。\n効果時間は30秒間です。",
            "EXスキル2 BombSet",
            "自分側の6個先のミノのブロックがボムに変化します。",
            "ボムは接地した直後に爆発し、\n周囲のブロックに大きなダメージを与えます。",
            "EXスキル3 ComboBoost",
            "自分側の6個先のミノのブロックがブーストコアに変化します。",
            "通常のミノと同じように配置できますが、\nブーストコアにダメージを与えることはできず、\nラインでのみ消すことができます。",
            "また、ブーストコア同士は連結せず、\nライン巻き込みも発生しません。",
            "コンボ中にブーストコアをメタルブロックの穴に落として消すと、\n通常の5倍のおじゃまを送ることができます。",
            "EXスキル4 Refresh",
            "自分側に来ているおじゃまの予告を0にします。",
            "EXスキル5 Gigantic",
            "相手側の6個先のミノのブロックが巨大化します。",
            "EXスキル6 Invisible",
            "相手側のブロックがすべて透明化します。\n効果時間は30秒間です。",
            "EXスキルの発動は対戦設定時に\nON/OFFを切り替えることができます。"
        };

        /// <summary>
        /// 対戦のEXスキル画像
        /// </summary>
        private readonly DxImage MatchExSkillImage1 = new DxImage(Path.Combine("Help", "MatchExSkill001.png"));

        /// <summary>
        /// 対戦のEXスキル画像
        /// </summary>
        private readonly DxImage MatchExSkillImage2 = new DxImage(Path.Combine("Help", "MatchExSkill002.png"));

        /// <summary>
        /// 対戦のEXスキル画像
        /// </summary>
        private readonly DxImage MatchExSkillImage3 = new DxImage(Path.Combine("Help", "MatchExSkill003.png"));

        /// <summary>
        /// 対戦のEXスキル1 アクセラレーションの画像
        /// </summary>
        private readonly DxImage MatchExSkillAccelerationImage1 = new DxImage(Path.Combine("Help", "MatchExSkillAcceleration001.png"));

        /// <summary>
        /// 対戦のEXスキル2 ボムセットの画像
        /// </summary>
        private readonly DxImage MatchExSkillBombSetImage1 = new DxImage(Path.Combine("Help", "MatchExSkillBombSet001.png"));

        /// <summary>
        /// 対戦のEXスキル2 ボムセットの画像
        /// </summary>
        private readonly DxImage MatchExSkillBombSetImage2 = new DxImage(Path.Combine("Help", "MatchExSkillBombSet002.png"));

        /// <summary>
        /// 対戦のEXスキル2 ボムセットの画像
        /// </summary>
        private readonly DxImage MatchExSkillBombSetImage3 = new DxImage(Path.Combine("Help", "MatchExSkillBombSet003.png"));

        /// <summary>
        /// 対戦のEXスキル3 コンボブーストの画像
        /// </summary>
        private readonly DxImage MatchExSkillComboBoostImage1 = new DxImage(Path.Combine("Help", "MatchExSkillComboBoost001.png"));

        /// <summary>
        /// 対戦のEXスキル3 コンボブーストの画像
        /// </summary>
        private readonly DxImage MatchExSkillComboBoostImage2 = new DxImage(Path.Combine("Help", "MatchExSkillComboBoost002.png"));

        /// <summary>
        /// 対戦のEXスキル4 解除の画像
        /// </summary>
        private readonly DxImage MatchExSkillRefreshImage1 = new DxImage(Path.Combine("Help", "MatchExSkillRefresh001.png"));

        /// <summary>
        /// 対戦のEXスキル5 ギガンティックの画像
        /// </summary>
        private readonly DxImage MatchExSkillGiganticImage1 = new DxImage(Path.Combine("Help", "MatchExSkillGigantic001.png"));

        /// <summary>
        /// 対戦のEXスキル5 ギガンティックの画像
        /// </summary>
        private readonly DxImage MatchExSkillGiganticImage2 = new DxImage(Path.Combine("Help", "MatchExSkillGigantic002.png"));

        /// <summary>
        /// 対戦のEXスキル6 インビジブルの画像
        /// </summary>
        private readonly DxImage MatchExSkillInvisibleImage1 = new DxImage(Path.Combine("Help", "MatchExSkillInvisible001.png"));

        /// <summary>
        /// <see cref="HelpExSkillScene"/>クラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="isTutorial">チュートリアルかどうか</param>
        public HelpExSkillScene(bool isTutorial) : base(isTutorial) { }

        /// <summary>
        /// ヘルプ内容の描画
        /// </summary>
        protected override void DrawLayer()
        {
            // Pages map to images in groups: pages 0-1, 2 and 3-4 use the three general images,
            // 5-6 Acceleration, 7, 8 and 9 the three BombSet images, 10-11 and 12-14 the two
            // ComboBoost images, 15-16 Refresh, and 17 and 18 the two Gigantic images.
            switch (SceneIndex)
            {
                case 0:
                case 1:
                    MatchExSkillImage1.Draw();
                    break;
                case 2:
                    MatchExSkillImage2.Draw();
                    break;
                case 3:
                case 4:
                    MatchExSkillImage3.Draw();
                    break;
                case 5:
                case 6:
                    MatchExSkillAccelerationImage1.Draw();
                    break;
                case 7:
                    MatchExSkillBombSetImage1.Draw();
                    break;
                case 8:
                    MatchExSkillBombSetImage2.Draw();
                    break;
                case 9:
                    MatchExSkillBombSetImage3.Draw();
                    break;
                case 10:
                case 11:
                    MatchExSkillComboBoostImage1.Draw();
                    break;
                case 12:
                case 13:
                case 14:
                    MatchExSkillComboBoostImage2.Draw();
                    break;
                case 15:
                case 16:
                    MatchExSkillRefreshImage1.Draw();
                    break;
                case 17:
                    MatchExSkillGiganticImage1.Draw();
                    break;
                case 18:
                    MatchExSkillGiganticImage2.Draw();
                    break;
                // The default covers pages 19 to 21, which hold the Invisible skill and the
                // closing note about switching EX skills on or off, so all of them show the
                // Invisible image.
                default:
                    MatchExSkillInvisibleImage1.Draw();
                    break;
            }
        }

        /// <summary>
        /// シーンの更新
        /// </summary>
        protected override void UpdateScene() { }

        /// <summary>
        /// 次のシーンをセットし、現在のシーンを閉じます。
        /// </summary>
        public override void CloseScene()
        {
            // These thirteen images are loaded by this scene itself rather than cloned from
            // DxResources, and they are released here before the next scene is chosen.
            MatchExSkillImage1.Release();
            MatchExSkillImage2.Release();
            MatchExSkillImage3.Release();
            MatchExSkillAccelerationImage1.Release();
            MatchExSkillBombSetImage1.Release();
            MatchExSkillBombSetImage2.Release();
            MatchExSkillBombSetImage3.Release();
            MatchExSkillComboBoostImage1.Release();
            MatchExSkillComboBoostImage2.Release();
            MatchExSkillRefreshImage1.Release();
            MatchExSkillGiganticImage1.Release();
            MatchExSkillGiganticImage2.Release();
            MatchExSkillInvisibleImage1.Release();
            // In tutorial mode, both the cancel path and the normal path lead to the online match
            // menu.
            if (IsTutorial)
            {
                if (IsCancel)
                {
                    NextScene = new OnlineMatch.OnlineMatchMenuScene();
                }
                else
                {
                    NextScene = new OnlineMatch.OnlineMatchMenuScene();
                }
            }
            else
            {
                // Index 4 is the EX skill item in HelpMatchMenuScene.
                NextScene = new HelpMatchMenuScene(4);
            }
        }
    }
}
