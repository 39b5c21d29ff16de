/*
 * Represents one replay file in the replay folder and handles listing, renaming and deleting it.
 * GetDataFiles and TryGetFilePath both create the folder when it is missing. TryGetFilePath is the
 * shared check that RenameFile and ReplayDetails.Save use to turn a name into a path, and it
 * accepts only a valid file name that is not yet taken. Errors come back as false with a message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;

namespace Kowaris_ex.PlayData.ReplayData
{
    /// <summary>
    /// リプレイデータフォルダにあるリプレイデータのファイル
    /// </summary>
    internal class ReplayDataFile
    {
        /// <summary>
        /// Only files with this extension are listed, and it is appended to every new name.
        /// </summary>
        private const string Extension = ".dat";

        /// <summary>
        /// リプレイデータ名（拡張子を除くファイル名）
        /// </summary>
        public string DataName => Path.GetFileNameWithoutExtension(FilePath);

        public string FilePath { get; private set; }

        public DateTime CreateTime { get; }

        /// <summary>
        /// 一覧で選ばれているか
        /// </summary>
        public bool IsSelected { get; set; }

        private ReplayDataFile(FileInfo file)
        {
            FilePath = file.FullName;
            // The creation time is read once here and is not refreshed after a rename.
            CreateTime = file.CreationTime;
        }

        /// <summary>
        /// リプレイデータフォルダ（無ければ作る）のリプレイデータを全て取得する
        /// </summary>
        public static IEnumerable<ReplayDataFile> GetDataFiles()
        {
            // The folder is scanned when this is called, but objects are created only as the
            // sequence is enumerated. Enumerating again creates new objects, so IsSelected does
            // not carry over.
            return Directory.CreateDirectory(PublicFolders.ReplayDataFolder)
                .GetFiles("*" + Extension)
                .Select(file => new ReplayDataFile(file));
        }

        public bool RenameFile(string newName, out string errorMessage)
        {
            try
            {
                // The new name goes through the same checks as saving, so renaming to a taken
                // name, including the file's own current name, fails with a message.
                if (!TryGetFilePath(newName, out string newPath, out errorMessage))
                    return false;
                File.Move(FilePath, newPath);
                // FilePath changes only after the move succeeds, so DataName then follows the new
                // name.
                FilePath = newPath;
                return true;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is NotSupportedException || e is SecurityException)
            {
                errorMessage = e.Message;
                return false;
            }
        }

        public bool DeleteFile(out string errorMessage)
        {
            errorMessage = "";
            try
            {
                // File.Delete does not throw when the file itself is already gone, so that case
                // returns true.
                File.Delete(FilePath);
                return true;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is NotSupportedException || e is SecurityException)
            {
                errorMessage = e.Message;
                return false;
            }
        }

        /// <summary>
        /// リプレイデータ名から保存先のパスを作る。名前が使えないか、既にあれば false
        /// </summary>
        internal static bool TryGetFilePath(string dataName, out string filePath, out string errorMessage)
        {
            errorMessage = "";
            filePath = null;
            // Names that are empty, only whitespace, or that contain a character the file system
            // forbids in names, such as /, are refused.
            if (string.IsNullOrWhiteSpace(dataName) || dataName.IndexOfAny(Path.GetInvalidFileNameChars()) != -1)
            {
                errorMessage = "リプレイデータ名が空か、名前に使えない文字が含まれています。";
                return false;
            }
            // A name like best becomes best.dat in the replay folder, which is created here when
            // missing.
            filePath = Path.Combine(Directory.CreateDirectory(PublicFolders.ReplayDataFolder).FullName, dataName + Extension);
            // Existing files are never overwritten, so the caller must choose another name.
            if (File.Exists(filePath))
            {
                errorMessage = "同じ名前のリプレイデータが既にあります。";
                return false;
            }
            return true;
        }
    }
}
