/*
 * Names the seven block colors and three further block kinds.
 */
using Kowaris_ex.DxUtility;

namespace Kowaris_ex.Game
{
    internal enum BlockColor
    {
        /// <summary>
        /// Zero, so a default BlockColor reads as None.
        /// </summary>
        None = 0,
        Color1,
        Color2,
        Color3,
        Color4,
        Color5,
        Color6,
        Color7,
        Metal,
        Bomb,
        Boost
    }
}
