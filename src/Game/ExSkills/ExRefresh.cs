using Kowaris_ex.DxUtility;
using Kowaris_ex.Game.MatchGame;

namespace Kowaris_ex.Game.ExSkills
{
    /// <summary>
    /// Refreshのスキルクラス
    /// </summary>
    internal class ExRefresh : ExSkillItem
    {
        /* 固有プロパティ */

        /// <summary>
        /// スキルの種類
        /// </summary>
        public override ExSkillType Type => ExSkillType.Refresh;

        /// <summary>
        /// おじゃまの管理クラス
        /// </summary>
        public JammingManager JammingMng { get; set; }

        /* コンストラクタ */

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ExRefresh()
        {
            Name = "Refresh";
            Description = "おじゃま消去！";
            MaxEffectCount = 1;
            // StopEffect is empty, since the reset to zero is a one-shot change with nothing to
            // undo.
            SilhouetteImage = DxResources.RefreshSilhouetteImage.Clone();
        }

        /* 固有メソッド */

        /// <summary>
        /// スキルの効果を実行
        /// </summary>
        public override void RunEffect()
        {
            base.RunEffect();
            // Clears all pending jamming at once. JammingMng must be set beforehand, as there is
            // no null check.
            JammingMng.JammingScore = 0;
        }

        /// <summary>
        /// スキルの効果を停止
        /// </summary>
        protected override void StopEffect()
        {
        }
    }
}
