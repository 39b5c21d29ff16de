/*
 * Holds everything needed to replay one game and reads or writes it as JSON. That includes the
 * mode and option, training settings, the result, the recorded inputs, the mino sequence and the
 * metal-row hole positions. Load takes the full path of a listed file. Save takes only a name and
 * resolves it through ReplayDataFile.TryGetFilePath, so saving never overwrites an existing
 * replay.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security;
using Kowaris_ex.Game;
using Newtonsoft.Json;

namespace Kowaris_ex.PlayData.ReplayData
{
    /// <summary>
    /// リプレイデータ（JSON で保存する）
    /// </summary>
    internal class ReplayDetails
    {
        /// <summary>
        /// 保存したときのバージョン
        /// </summary>
        public string Version { get; set; }

        public GameMode Mode { get; set; }

        /// <summary>
        /// モードのオプション（分、ライン数、エンドレスのサブモード、コンボ数）。読み込むと数値になる
        /// </summary>
        public object Option { get; set; }

        /// <summary>
        /// トレーニングモードの設定
        /// </summary>
        public TrainingSettings Training { get; set; }

        /// <summary>
        /// ゲームの結果
        /// </summary>
        public GameData Game { get; set; }

        /// <summary>
        /// リプレイを終えるフレーム
        /// </summary>
        public long EndFrame { get; set; }

        public ReplayCode[] ReplayCodes { get; set; }

        public MinoHistory[] Minos { get; set; }

        /// <summary>
        /// メタルブロックの穴の位置
        /// </summary>
        public List<int> HolePositions { get; } = new List<int>();

        /// <summary>
        /// リプレイデータを読み込む。失敗したら null
        /// </summary>
        /// <param name="path">拡張子を含むファイルのパス</param>
        public static ReplayDetails Load(string path, out string errorMessage)
        {
            errorMessage = "";
            try
            {
                // Because HolePositions has no setter, the stored hole positions are added to the
                // list created by its initializer. Version is only read back; nothing here
                // compares it with anything.
                return JsonConvert.DeserializeObject<ReplayDetails>(File.ReadAllText(path));
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is NotSupportedException || e is SecurityException || e is JsonException)
            {
                errorMessage = e.Message;
                return null;
            }
        }

        /// <summary>
        /// リプレイデータフォルダに dataName の名前で保存する
        /// </summary>
        public bool Save(string dataName, out string errorMessage)
        {
            try
            {
                // When the name is empty, invalid or already taken, this returns TryGetFilePath's
                // message and writes nothing.
                if (!ReplayDataFile.TryGetFilePath(dataName, out string path, out errorMessage))
                    return false;
                // Every public property is written, including Version as the caller set it.
                File.WriteAllText(path, JsonConvert.SerializeObject(this));
                return true;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is NotSupportedException || e is SecurityException)
            {
                errorMessage = e.Message;
                return false;
            }
        }
    }
}
