namespace Kowaris_ex.PlayData.Missions
{
    enum MissionRequirement
    {
        /// <summary>
        /// None is 0, the default for an unassigned requirement.
        /// </summary>
        None,

        /// <summary>
        /// 指定連鎖
        /// </summary>
        Combo,

        /// <summary>
        /// 同時消し
        /// </summary>
        Line
    }
}
