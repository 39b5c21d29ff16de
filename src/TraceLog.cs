/*
 * Appends timestamped lines to a log file for each day in the current working directory, and drops
 * write failures silently.
 */
using System;
using System.IO;

namespace Kowaris_ex
{
    /// <summary>
    /// エラー情報を記録するクラス
    /// </summary>
    class TraceLog
    {
        private const string FileNameFormat = "yyyy-MM-dd";

        /// <summary>
        /// ログを記録する
        /// </summary>
        /// <param name="msg">ログに記録するテキスト</param>
        public static void AppendLog(string msg)
        {
            var d = DateTime.Now;
            // The file name comes from the local date, so all calls on one day share a file.
            var fileName = $"{d.ToString(FileNameFormat)}.log";

            // A failed write is swallowed, so logging does not throw to the caller.
            try
            {
                var text = $"{d:HH:mm:ss.fff} {msg}{Environment.NewLine}";
                File.AppendAllText(fileName, text);
            }
            catch
            {
                // ここでハンドルされない例外が発生した場合は正常な状態ではないため何もしない
            }
        }
    }
}
