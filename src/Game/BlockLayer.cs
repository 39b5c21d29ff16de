/*
 * Marks a block's layer; None, listed first, is the default.
 */
namespace Kowaris_ex.Game
{
    internal enum BlockLayer
    {
        None,
        Fixed, 
        Floating 
    }
}
