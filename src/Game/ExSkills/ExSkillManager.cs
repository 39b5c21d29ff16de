/*
 * Owns the six skill instances and a ten-step charge gauge. Each Charge call adds one step; the
 * tenth call empties the gauge and, outside online matches, picks a skill index from
 * RandAdjustment, records its type in ActivationSkill and runs it. In online matches the skill is
 * not chosen locally; the chosen type arrives instead through RunSkill. Update clears the
 * charge-frame flag and advances every skill's effect counter. DrawGauge draws the skills, the
 * label, the shadow and the gauge segments, fading the newest segment in and fading the whole
 * gauge out after an activation.
 */
using Kowaris_ex.DxUtility;
using System;
using System.Drawing;

namespace Kowaris_ex.Game.ExSkills
{
    /// <summary>
    /// スキル管理クラス
    /// </summary>
    internal class ExSkillManager
    {
        /* メンバー変数 */

        private readonly bool IsReversal;

        /// <summary>
        /// When true, Charge only fills the gauge and reports activation; it never picks or runs a
        /// skill itself.
        /// </summary>
        private readonly bool IsOnlineMatch;

        /// <summary>
        /// Stays between 0 and 9 between calls, because reaching 10 resets it to 0 in Charge.
        /// </summary>
        private int GaugeValue;

        /// <summary>
        /// Built with the skill count, so the indices it returns are used directly as positions in
        /// Skills.
        /// </summary>
        private readonly RandAdjustment SkillRandAdj;

        /// <summary>
        /// Holds the instances the properties referenced at construction, in the fixed order
        /// Acceleration, BombSet, ComboBoost, Refresh, Gigantic, Invisible.
        /// </summary>
        private readonly ExSkillItem[] Skills;

        /// <summary>
        /// Alpha from 0 to 255. While filling, it fades in the newest segment; after activation it
        /// fades out all nine segments.
        /// </summary>
        private int ValueAlpha;

        /* プロパティ */

        /// <summary>
        /// スキルは有効か？
        /// </summary>
        public bool Enabled { get; set; }

        /// <summary>
        /// EXスキルが発動した瞬間のシグナル
        /// </summary>
        public ExSkillType ActivationSkill { get; private set; } = ExSkillType.None;

        /// <summary>
        /// EXスキルの加速スキル
        /// </summary>
        public ExAcceleration Acceleration { get; set; } = new ExAcceleration();

        /// <summary>
        /// EXスキルの爆弾スキル
        /// </summary>
        public ExBombSet BombSet { get; private set; } = new ExBombSet();

        /// <summary>
        /// EXスキルのブーストスキル
        /// </summary>
        public ExComboBoost ComboBoost { get; private set; } = new ExComboBoost();

        /// <summary>
        /// EXスキルのリフレッシュスキル
        /// </summary>
        public ExRefresh Refresh { get; private set; } = new ExRefresh();

        /// <summary>
        /// EXスキルのギガンティックスキル
        /// </summary>
        public ExGigantic Gigantic { get; private set; } = new ExGigantic();

        /// <summary>
        /// EXスキルのインビジブルスキル
        /// </summary>
        public ExInvisible Invisible { get; private set; } = new ExInvisible();

        /// <summary>
        /// EXスキルが現在ゲージを溜めているフレームか？
        /// </summary>
        public bool IsChargeFrame { get; set; }

        /* 画像系 */

        private readonly Kowaris_ex.DxUtility.DxImage ExText = DxResources.ExTextImage.Clone();
        private readonly Kowaris_ex.DxUtility.DxImage GaugeShadow = DxResources.ExGaugeShadowImage.Clone();
        /// <summary>
        /// Nine segments, one for each gauge value from 1 to 9, indexed by GaugeValue - 1.
        /// </summary>
        private readonly Kowaris_ex.DxUtility.DxImage[] GaugeImages = new DxImage[]
        {
            DxResources.ExGauge1Image.Clone(), DxResources.ExGauge2Image.Clone(), DxResources.ExGauge3Image.Clone(),
            DxResources.ExGauge4Image.Clone(), DxResources.ExGauge5Image.Clone(), DxResources.ExGauge6Image.Clone(),
            DxResources.ExGauge7Image.Clone(), DxResources.ExGauge8Image.Clone(), DxResources.ExGauge9Image.Clone(),
        };

        /* 音系 */

        private readonly Kowaris_ex.DxUtility.DxSound ChargeSound = DxResources.ChargeSound.Clone();

        /* コンストラクタ */

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ExSkillManager(Point blockPoolOrigin, Rectangle panelRect, bool isReversal, bool isOnlineMatch)
        {
            // Random activation and RunSkill both act on these same objects, so an effect started
            // either way is counted down by Update.
            Skills = new ExSkillItem[] { Acceleration, BombSet, ComboBoost, Refresh, Gigantic, Invisible };

            SkillRandAdj = new RandAdjustment(Skills.Length);

            Array.ForEach(Skills, skill => skill.BlockPoolOrigin = blockPoolOrigin);

            // The gauge sits on the panel's bottom edge, and the EX text sits directly above it.
            var gaugeLocation = new Point(0, panelRect.Bottom - GaugeShadow.Height);
            var textLocation = new Point(0, gaugeLocation.Y - ExText.Height);
            // Reversed panels align both images to the right edge, and DrawGauge then uses the
            // turned draw calls.
            if (isReversal)
            {
                textLocation.X = panelRect.Right - ExText.Width;
                gaugeLocation.X = panelRect.Right - GaugeShadow.Width;
            }
            else
            {
                textLocation.X = panelRect.Left;
                gaugeLocation.X = panelRect.Left;
            }

            ExText.Location = textLocation;
            GaugeShadow.Location = gaugeLocation;
            Array.ForEach(GaugeImages, img => img.Location = gaugeLocation);

            IsReversal = isReversal;
            IsOnlineMatch = isOnlineMatch;
        }

        /* メソッド */

        /// <summary>
        /// スキルの効果を初期化
        /// </summary>
        public void Init()
        {
            // A disabled manager keeps its previous gauge and skill state, because nothing is
            // reset here.
            if (Enabled)
            {
                GaugeValue = 0;
                ValueAlpha = 0;
                IsChargeFrame = false;
                SkillRandAdj.Init();
                ActivationSkill = ExSkillType.None;
                Array.ForEach(Skills, skill => skill.Init());
            }
        }

        /// <summary>
        /// 効果ターンを更新
        /// </summary>
        public void Update()
        {
            // IsChargeFrame is true only between a Charge call and the next Update; the
            // transmission manager reads it as IsExCharge.
            IsChargeFrame = false;
            Array.ForEach(Skills, skill => skill.UpdateEffectCount());
        }

        /// <summary>
        /// ゲージを溜める
        /// </summary>
        /// <returns>発動したか</returns>
        public bool Charge()
        {
            if (!Enabled) return false;

            // Set even when the charge triggers a skill, so the frame is reported as a charge
            // frame either way.
            IsChargeFrame = true;

            GaugeValue++;
            // Example: the ninth call leaves GaugeValue at 9 and plays the sound; the tenth makes
            // it 10, so the branch below runs.
            bool isRun = GaugeValue == 10;
            if (isRun)
            {
                GaugeValue = 0;
                // Full alpha with GaugeValue 0 makes DrawGauge fade all segments out, 15 per draw,
                // reaching 0 after 17 draws.
                ValueAlpha = 255;

                if (!IsOnlineMatch)
                {
                    // ActivationSkill keeps this type until the next activation or Init; it is not
                    // cleared by Update.
                    int skillIndex = SkillRandAdj.GetRandValue();
                    ActivationSkill = Skills[skillIndex].Type;
                    Skills[skillIndex].RunEffect();
                }
            }
            else
            {
                ValueAlpha = 0;
                // Volume grows with the gauge. Example: GaugeValue 1 gives 255 × 0.60 = 153, and
                // GaugeValue 9 gives 255 × 1.00 = 255.
                ChargeSound.Volume = (int)(255f * (0.55f + 0.05f * GaugeValue));
                ChargeSound.Play();
            }

            return isRun;
        }

        /// <summary>
        /// 対戦相手から送られたスキルを発動する
        /// </summary>
        /// <param name="type">スキルの種類</param>
        public void RunSkill(ExSkillType type)
        {
            // None and any unlisted type fall to default and do nothing.
            switch (type)
            {
                case ExSkillType.Acceleration: Acceleration.RunEffect(); break;
                case ExSkillType.BombSet: BombSet.RunEffect(); break;
                case ExSkillType.ComboBoost: ComboBoost.RunEffect(); break;
                case ExSkillType.Refresh: Refresh.RunEffect(); break;
                case ExSkillType.Gigantic: Gigantic.RunEffect(); break;
                case ExSkillType.Invisible: Invisible.RunEffect(); break;
                default: break;
            }
        }

        /// <summary>
        /// ゲージの描画
        /// </summary>
        public void DrawGauge()
        {
            // When disabled, neither the skills nor the gauge are drawn.
            if (!Enabled) return;

            Array.ForEach(Skills, skill => skill.Draw());

            ExText.Draw();

            if (IsReversal) GaugeShadow.DrawTurn();
            else GaugeShadow.Draw();

            // 溜まっていない
            if (GaugeValue == 0)
            {
                // Once the fade-out has finished, nothing further is drawn for an empty gauge.
                if (ValueAlpha == 0) return;

                ValueAlpha -= 15;
                if (ValueAlpha <= 0) ValueAlpha = 0;

                // Draws all nine segments at the fading alpha, so the full gauge fades out after
                // an activation.
                for (int i = 0; i < GaugeImages.Length; i++)
                {
                    GaugeImages[i].Alpha = ValueAlpha;
                    if (IsReversal) GaugeImages[i].DrawTurnAlpha();
                    else GaugeImages[i].DrawAlpha();
                }
            }
            else
            {
                // Segments below the newest one are drawn fully opaque. Example: GaugeValue 4
                // draws indices 0 to 2 normally and index 3 with alpha.
                for (int i = 0; i < GaugeValue - 1; i++)
                {
                    if (IsReversal) GaugeImages[i].DrawTurn();
                    else GaugeImages[i].Draw();
                }

                // Charge set ValueAlpha to 0, so the newest segment reaches full alpha after 17
                // draws.
                ValueAlpha += 15;
                if (255 <= ValueAlpha) ValueAlpha = 255;

                GaugeImages[GaugeValue - 1].Alpha = ValueAlpha;
                if (IsReversal) GaugeImages[GaugeValue - 1].DrawTurnAlpha();
                else GaugeImages[GaugeValue - 1].DrawAlpha();
            }
        }
    }
}
