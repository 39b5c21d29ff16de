/*
 * Turns off block-rectangle drawing in every listed game while the skill is active, and turns it
 * back on when the effect stops. Games starts as an empty list, so running the skill before any
 * game is added changes nothing. The null checks also cover the property being set to null.
 */
using Kowaris_ex.DxUtility;
using System.Collections.Generic;

namespace Kowaris_ex.Game.ExSkills
{
    /// <summary>
    /// Invisibleのスキルクラス
    /// </summary>
    internal class ExInvisible : ExSkillItem
    {
        /* 固有プロパティ */

        /// <summary>
        /// スキルの種類
        /// </summary>
        public override ExSkillType Type => ExSkillType.Invisible;

        /// <summary>
        /// ゲーム管理クラス
        /// </summary>
        public List<GameManager> Games { get; set; } = new List<GameManager>();

        /* コンストラクタ */

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ExInvisible()
        {
            Name = "Invisible";
            Description = "相手ブロック透明化！";
            // Same 1800-count length as ExAcceleration, counted by the base class through
            // UpdateEffectCount.
            MaxEffectCount = 1800;
            SilhouetteImage = DxResources.InvisibleSilhouetteImage.Clone();
        }

        /* 固有メソッド */

        /// <summary>
        /// スキルの効果を実行
        /// </summary>
        public override void RunEffect()
        {
            base.RunEffect();
            // Acts on each game held in the list at this moment, so games added later are not
            // hidden by this activation.
            if (Games != null) Games.ForEach(game => game.BlockRectDrawingEnabled = false);
        }

        /// <summary>
        /// スキルの効果を停止
        /// </summary>
        protected override void StopEffect()
        {
            // Re-enables drawing on whatever the list holds at stop time, which may differ from
            // the games hidden at start.
            if (Games != null) Games.ForEach(game => game.BlockRectDrawingEnabled = true);
        }
    }
}
