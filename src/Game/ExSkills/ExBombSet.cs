using Kowaris_ex.DxUtility;

namespace Kowaris_ex.Game.ExSkills
{
    /// <summary>
    /// BombSetのスキルクラス
    /// </summary>
    internal class ExBombSet : ExSkillItem
    {
        /* 固有プロパティ */

        /// <summary>
        /// スキルの種類
        /// </summary>
        public override ExSkillType Type => ExSkillType.BombSet;

        /// <summary>
        /// ミノ管理クラス
        /// </summary>
        public MinoManager MinoMng { get; set; }

        /* コンストラクタ */

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ExBombSet()
        {
            Name = "Bomb Set";
            Description = "爆弾装填！";
            // Single use. StopEffect clears nothing, so Bomb stays true after the effect ends
            // unless something outside this class resets it.
            MaxEffectCount = 1;
            SilhouetteImage = DxResources.BombSilhouetteImage.Clone();
        }

        /* 固有メソッド */

        /// <summary>
        /// スキルの効果を実行
        /// </summary>
        public override void RunEffect()
        {
            base.RunEffect();
            // MinoMng must be assigned before RunEffect, because it is dereferenced without a null
            // check.
            MinoMng.Bomb = true;
        }

        /// <summary>
        /// スキルの効果を停止
        /// </summary>
        protected override void StopEffect()
        {
        }
    }
}
