/*
 * Declares trophy ranks ordered None through Rainbow, valued zero to five.
 */
using Newtonsoft.Json;

namespace Kowaris_ex.PlayData.TrophyData
{
    internal enum TrophyRank
    {
        None,
        White,
        Bronze,
        Silver,
        Gold,
        Rainbow
    }
}
