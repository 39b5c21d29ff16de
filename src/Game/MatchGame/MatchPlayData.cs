using Kowaris_ex.Game.ExSkills;
using Kowaris_ex.OnlineMatch;
using Kowaris_ex.PlayData.ReplayData;
using Newtonsoft.Json;

namespace Kowaris_ex.Game.MatchGame
{
    /// <summary>
    /// マッチング試合(オンライン対戦)時にプレイヤー間で送受信する情報
    /// </summary>
    class MatchPlayData
    {
        /// <summary> 送信用ID </summary>
        [JsonProperty("I")]
        public string Id { get; set; } = "";

        /// <summary> 送信回数管理のフレーム数 </summary>
        [JsonProperty("F")]
        public int FrameCount { get; set; }

        /// <summary> 操作 </summary>
        [JsonProperty("C")]
        public ControlCode Code { get; set; } = ControlCode.None;

        /// <summary> 穴 </summary>
        [JsonProperty("H")]
        public int[] Holes { get; set; } = null;

        /// <summary> ミノ </summary>
        [JsonProperty("M")]
        public MinoHistory Mino { get; set; } = null;

        /// <summary> 相手から受け取ったスコアを送り終わったかどうか </summary>
        [JsonProperty("JA")]
        public bool JammingAddFrame { get; set; } = false;

        /// <summary> 送信する邪魔ブロックのスコア </summary>
        [JsonProperty("J")]
        public long SendingJammingScore { get; set; }

        /// <summary> チーム </summary>
        [JsonProperty("T")]
        public TeamColor Team { get; set; }

        /// <summary> 残っている邪魔ブロックのスコア </summary>
        [JsonProperty("RJ")]
        public long RemainingJammingScore { get; set; }

        /// <summary> 相手から受け取った邪魔ブロックの猶予 </summary>
        [JsonProperty("JG")]
        public long JammingGraceCount { get; set; }

        /// <summary> 相手から受け取った邪魔ブロックの猶予の経過時間 </summary>
        [JsonProperty("JT")]
        public int JammingGraceTimeLimit { get; set; }

        /// <summary> フィールドが落下中かどうか </summary>
        [JsonProperty("FJ")]
        public bool FallingJammingFrame { get; set; } = false;

        /// <summary> 邪魔ブロックの穴位置 </summary>
        [JsonProperty("JH")]
        public int[] JammingHoles { get; set; } = null;

        /// <summary> 邪魔ブロックの色 </summary>
        [JsonProperty("JC")]
        public BlockColor[] JammingColors { get; set; } = null;

        /// <summary> ExSkillの要求が行われたかどうか </summary>
        [JsonProperty("EC")]
        public bool IsExCharge { get; set; } = false;

        /// <summary> 相手に送信するスキルタイプ </summary>
        [JsonProperty("ST")]
        public ExSkillType SkillType { get; set; }

        /// <summary> 同時消しによって送られた行数 </summary>
        [JsonProperty("L")]
        public long Line { get; set; } = 0;

        /// <summary> 相殺数を送る際に送信するマイナスの行数 </summary>
        [JsonProperty("ML")]
        public long MinusLine { get; set; }

        /// <summary> ゲームオーバーかどうか </summary>
        [JsonProperty("G")]
        public bool IsGameover { get; set; } = false;

        /// <summary> 初期化データ </summary>
        [JsonProperty("ID")]
        public MatchInitializeData InitializeData { get; set; } = null;

        /// <summary>
        /// 更新分がこの時の値で作成可能かを確かめる
        /// </summary>
        /// <param name="beforeData">前回のデータ</param>
        /// <returns>更新分が作成可能ならtrue</returns>
        public bool HasUpdate(MatchPlayData beforeData)
        {
            // Holes must be non-null here, because its default of null throws on Length. A
            // MinusLine of -1 means there is nothing to send, so the default of 0 counts as an
            // update. Fields that persist between frames (remaining score, grace count, Line,
            // IsGameover) count only when they differ from beforeData. If beforeData is null, only
            // this frame's own events count. If beforeData carried no control code, this always
            // returns true.
            return Code != ControlCode.None
                || Holes.Length != 0
                || Mino != null
                || JammingAddFrame
                || 0 < SendingJammingScore
                || FallingJammingFrame
                || IsExCharge
                || MinusLine != -1
                || InitializeData != null
                || (beforeData != null && (beforeData.Code == ControlCode.None
                || beforeData.RemainingJammingScore != RemainingJammingScore
                || beforeData.JammingGraceCount != JammingGraceCount
                || beforeData.Line != Line
                || beforeData.IsGameover != IsGameover));
        }
    }
}
