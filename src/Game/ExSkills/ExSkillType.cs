/*
 * Names the ex skill kinds.
 */
namespace Kowaris_ex.Game.ExSkills
{
    internal enum ExSkillType
    {
        /// <summary>
        /// At -1, so Acceleration takes 0 and is the default value.
        /// </summary>
        None = -1,

        Acceleration,

        /// <summary>
        /// ボムの設置
        /// </summary>

        BombSet,

        ComboBoost,

        Refresh,

        Gigantic,

        Invisible
    }
}
