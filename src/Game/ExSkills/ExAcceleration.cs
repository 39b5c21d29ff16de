/*
 * Raises the owning game's chain speed from 1 to 5 when the skill runs, and sets it back to 1 when
 * the effect stops. The effect lasts up to 1800 counts of the base class's effect counter, and
 * ExSkillManager advances that counter once per Update. Game must be assigned before RunEffect,
 * because it is used without a null check.
 */
using Kowaris_ex.DxUtility;

namespace Kowaris_ex.Game.ExSkills
{
    /// <summary>
    /// Accelerationのスキルクラス
    /// </summary>
    internal class ExAcceleration : ExSkillItem
    {
        /* 固有プロパティ */

        /// <summary>
        /// スキルの種類
        /// </summary>
        public override ExSkillType Type => ExSkillType.Acceleration;

        /// <summary>
        /// ゲーム管理クラス
        /// </summary>
        public GameManager Game { get; set; }

        /* コンストラクタ */

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ExAcceleration()
        {
            Name = "Accelerate";
            Description = "連鎖速度アップ！";
            // 1800 counts at one UpdateEffectCount call per ExSkillManager.Update, the same length
            // as ExInvisible.
            MaxEffectCount = 1800;
            SilhouetteImage = DxResources.AccelerationSilhouetteImage.Clone();
        }

        /* 固有メソッド */

        /// <summary>
        /// スキルの効果を実行
        /// </summary>
        public override void RunEffect()
        {
            base.RunEffect();
            Game.ChainSpeed = 5;
        }

        /// <summary>
        /// スキルの効果を停止
        /// </summary>
        protected override void StopEffect()
        {
            // Writes 1 whatever the speed was before, so any other change to ChainSpeed made
            // during the effect is overwritten.
            Game.ChainSpeed = 1;
        }
    }
}
