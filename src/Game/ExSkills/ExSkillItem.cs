/*
 * Base for a timed skill that also shows a fading name-and-description overlay when triggered.
 * RunEffect loads the countdown, restarts the overlay and plays the sound. UpdateEffectCount then
 * counts down once per call and calls the subclass's StopEffect at zero. Draw runs the overlay's
 * fades on its own frame counter, separate from the countdown. BlockPoolOrigin lays out the
 * overlay.
 */
using System;
using System.Drawing;
using Kowaris_ex.DxUtility;

namespace Kowaris_ex.Game.ExSkills
{
    internal abstract class ExSkillItem
    {
        /// <summary>
        /// スキルを使ったときに表示されるグラフィックの座標設定
        /// </summary>
        public Point BlockPoolOrigin {
            get => SkillBack.DrawingArea.Location;
            set {
                // Lays out the overlay inside a block-pool-sized area at the given origin. The
                // 170-tall background is centred in it, the silhouette is centred in a strip
                // across the background's top, and the name and description sit in the rest.
                // SilhouetteImage must already be assigned. For example, with a silhouette 100
                // high, the text area starts 100 below the background's top and is 70 high.
                Rectangle skillBackDrawingArea = new Rectangle(value, GameManager.BlockPoolSize);

                SkillBack.DrawingArea = skillBackDrawingArea;
                SkillBack.Size = new Size(skillBackDrawingArea.Width, 170);
                SkillBack.SetMiddleCenter();
                SilhouetteImage.DrawingArea = new Rectangle(SkillBack.Location, new Size(SkillBack.Width, SilhouetteImage.Height));
                SilhouetteImage.SetMiddleCenter();
                
                Rectangle namedDescriptionDrawingArea = new Rectangle(new Point(SkillBack.X, SkillBack.Y + SilhouetteImage.Height), new Size(SkillBack.Width, SkillBack.Height - SilhouetteImage.Height));
                NameText.DrawingArea = namedDescriptionDrawingArea;
                NameText.SetMiddleCenter();
                // Name and description share one area, so shifting them 15 up and 15 down puts
                // them 30 apart instead of on the same centre line.
                NameText.Y -= 15;
                DescriptionText.DrawingArea = namedDescriptionDrawingArea;
                DescriptionText.SetMiddleCenter();
                DescriptionText.Y += 15;
            }
        }
        /// <summary>
        /// スキルを使ったときに表示されるグラフィックでの全体表示画像
        /// </summary>
        protected DxImage SilhouetteImage { get; set; }
        /// <summary>
        /// スキルを使ったときに表示されるグラフィックでのスキル名称テキスト
        /// </summary>
        protected string Name {
            get => NameText.DrawingString;
            set => NameText.DrawingString = value;
        }
        /// <summary>
        /// スキルを使ったときに表示されるグラフィックでのスキル概要テキスト
        /// </summary>
        protected string Description {
            get => DescriptionText.DrawingString;
            set => DescriptionText.DrawingString = value;
        }
        /// <summary>
        /// 効果が発現する最大フレーム
        /// </summary>
        protected int MaxEffectCount { get; set; }
        /// <summary>
        /// 効果時間中は1ずつデクリメントし、終了時に0となる効果継続監視用カウント
        /// </summary>
        protected int EffectCount { get; set; }
        /// <summary>
        /// このスキルが現在発動中かどうかを表すフラグ
        /// </summary>
        public bool IsEffect { get => 0 < EffectCount; }
        public abstract ExSkillType Type { get; }
        /// <summary>
        /// スキルを使ったときに表示されるグラフィックの背景
        /// </summary>
        private readonly DxImage SkillBack = DxResources.ExSkillBackImage.Clone();
        /// <summary>
        /// スキルを使ったときに表示されるスキル名称テキスト
        /// </summary>
        private readonly DxString NameText = new DxString(DxStringSize.Default);
        /// <summary>
        /// スキルを使ったときに表示されるスキル概要テキスト
        /// </summary>
        private readonly DxString DescriptionText = new DxString(DxStringSize.Default);
        /// <summary>
        /// スキルを使ったときに再生される音声
        /// </summary>
        private readonly DxSound ActivationSound = DxResources.ActivationSound.Clone();
        /// <summary>
        /// Set by RunEffect, and cleared by Init or once NameText finishes fading out in Draw; it
        /// gates all overlay drawing.
        /// </summary>
        private bool IsShowSkillText;
        /// <summary>
        /// Reset by RunEffect and Init, advanced only by Draw.
        /// </summary>
        private int SkillViewFrame;

        public ExSkillItem()
        {
            // スキルを使ったときに表示される部分のグラフィックを薄い透過で表示
            SkillBack.MaxAlpha = 204;
            // スキル名称テキストを赤色で表示
            NameText.StringColor = DxColor.Red;
            // スキル名称テキストを薄い透過で表示
            NameText.MaxAlpha = 204;
            // スキル概要テキストを黒色で表示
            DescriptionText.StringColor= DxColor.Black;
            // スキル概要テキストを薄い透過で表示
            DescriptionText.MaxAlpha = 204;
        }
        /// <summary>
        /// 状態をスキル起動前に戻す
        /// </summary>
        public void Init()
        {
            // This also touches SilhouetteImage, so the subclass must have set it first.
            // StopEffect runs even if no effect was active.
            EffectCount = 0;
            IsShowSkillText = false;
            SkillViewFrame = 0;
            SkillBack.Alpha = 0;
            NameText.Alpha = 0;
            DescriptionText.Alpha = 0;
            // 描画の初期化
            SilhouetteImage.Alpha = 0;
            // スキルイメージの僅かな隠蔽
            SilhouetteImage.MaxAlpha = 204;
            StopEffect();
        }
        public virtual void RunEffect()
        {
            // Calling this while active restarts from MaxEffectCount rather than adding to the
            // count. If MaxEffectCount is 0, IsEffect stays false and StopEffect is never reached
            // through UpdateEffectCount.
            EffectCount = MaxEffectCount;
            // 効果スキルのグラフィック表示用カウンターのリセット
            SkillViewFrame = 0;
            // 効果表示表示開始のセット
            IsShowSkillText = true;
            // 発動効果音を再生
            ActivationSound.Play();
        }
        /// <summary>
        /// EffectCountが0になったらIsEffectをfalseにし、停止処理を行う
        /// </summary>
        public void UpdateEffectCount()
        {
            // 効果時間の進行
            if (0 < EffectCount)
            {
                // With MaxEffectCount 3, three calls leave 2, 1 and 0, and StopEffect runs on the
                // third. Later calls do nothing, because the outer check fails at 0.
                EffectCount--;
                if (!IsEffect)
                {
                    StopEffect();
                }
            }
        }
        protected abstract void StopEffect();
        /// <summary>
        /// 効果グラフィックをアニメーションする
        /// </summary>
        public void Draw()
        {
            if (!IsShowSkillText)
            {
                return;
            }
            // 効果フレームの事前増加
            SkillViewFrame++;

            if (SkillViewFrame<80)
            {
                // 背景のフェードアニメーション
                SkillBack.FadeIn(20);
                SilhouetteImage.FadeIn(20);
                // テキストのフェードアニメーション
                NameText.FadeIn(40);
                DescriptionText.FadeIn(40);
                return;
            }

            // 背景のフェードアニメーション
            SkillBack.FadeOut(20);
            SilhouetteImage.FadeOut(20);
            // テキストのフェードアニメーション
            DescriptionText.FadeOut(40);
            // Only NameText's result ends the overlay; the other three fade-outs are not checked.
            if (NameText.FadeOut(40))
            {
                IsShowSkillText = false;
            }
        }
    }
}
