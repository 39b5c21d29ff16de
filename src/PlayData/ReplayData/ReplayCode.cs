namespace Kowaris_ex.PlayData.ReplayData
{
    /// <summary>
    /// リプレイの操作コード1つ
    /// </summary>
    internal class ReplayCode
    {
        /// <summary>
        /// 操作したフレーム
        /// </summary>
        public long Frame { get; }

        /// <summary>
        /// 操作
        /// </summary>
        public ControlCode Code { get; }

        public ReplayCode(long frame, ControlCode code)
        {
            Frame = frame;
            Code = code;
        }
    }
}
