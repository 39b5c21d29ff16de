using Kowaris_ex.DxUtility;

namespace Kowaris_ex.Game.ExSkills
{
    /// <summary>
    /// Giganticのスキルクラス
    /// </summary>
    internal class ExGigantic : ExSkillItem
    {
        /* 固有プロパティ */

        /// <summary>
        /// スキルの種類
        /// </summary>
        public override ExSkillType Type => ExSkillType.Gigantic;

        /// <summary>
        /// ミノ管理クラス
        /// </summary>
        public MinoManager MinoMng { get; set; }

        /* コンストラクタ */

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ExGigantic()
        {
            Name = "Gigantic";
            Description = "巨大ミノ召喚！";
            // StopEffect clears nothing, so ExSkillMino stays true after the effect ends.
            MaxEffectCount = 1;
            SilhouetteImage = DxResources.GiganticSilhouetteImage.Clone();
        }

        /* 固有メソッド */

        /// <summary>
        /// スキルの効果を実行
        /// </summary>
        public override void RunEffect()
        {
            base.RunEffect();
            // Unlike the other single-use skills, a missing MinoMng is skipped silently, and the
            // call then only runs the base effect.
            if (MinoMng != null) MinoMng.ExSkillMino = true;
        }

        /// <summary>
        /// スキルの効果を停止
        /// </summary>
        protected override void StopEffect()
        {
        }
    }
}
