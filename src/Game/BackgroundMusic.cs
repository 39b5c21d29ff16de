/*
 * Keeps two playlists, the bundled tracks and the user's tracks copied into the game BGM folder,
 * and IsBgmDefault picks which one is active. The static BackMusic instance loads both lists and
 * applies the saved settings when it is created. Play is meant to be called repeatedly: it picks a
 * track, starts an asynchronous load, and starts playback only on a later call once the load has
 * finished. It then either loops a single track or steps through the active list. Deleting,
 * importing and sorting touch only the user list.
 */
using Kowaris_ex.Properties;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace Kowaris_ex.Game
{
    /// <summary>
    /// ゲームのBGMを管理するクラスです。
    /// </summary>
    internal class BackgroundMusic
    {
        /// <summary>
        /// Next track to play in the active list. Play advances it after each non-looping start. It
        /// can end up past the end of the list, and Play and Init reset it to 0 when that happens.
        /// </summary>
        private int _SelectedIndex = 0;
        /// <summary>
        /// Set while LoadAsync is pending so that repeated Play calls do not start a second load of
        /// the same track.
        /// </summary>
        private bool NowLoading = false;
        private List<DxUtility.DxSound> SelectedBackMusics => IsBgmDefault ? DefaultBackMusics : BackMusics;
        public DxUtility.DxSound PlayingNow { get; private set; } = null;
        public bool IsPlayingNow => PlayingNow != null;
        public int MusicCount => SelectedBackMusics.Count;
        public List<DxUtility.DxSound> DefaultBackMusics { get; private set; } = new List<DxUtility.DxSound>();
        public List<DxUtility.DxSound> BackMusics { get; private set; } = new List<DxUtility.DxSound>();
        public bool IsBgmDefault { get; set; } = false;
        public int SelectedIndex
        {
            get => _SelectedIndex;
            // Releases PlayingNow only if the old index still fits the active list, then points
            // PlayingNow at the new index, or at null when the new index is past the end.
            set
            {
                if (_SelectedIndex < MusicCount)
                {
                    PlayingNow?.Release();
                }
                _SelectedIndex = value;
                NowLoading = false;
                PlayingNow = value < MusicCount ? SelectedBackMusics[value] : null;
            }
        }

        /// <summary>
        /// Index in the active list of one track to loop, or -1 to rotate through the whole list.
        /// </summary>
        public int SingleBgm { get; set; } = -1;

        private BackgroundMusic()
        {
            InitMusics();
            SetBgmSetting();
        }

        /// <summary>
        /// One try covers both folders, so a listed exception ends loading at that point. Tracks
        /// already added stay, and the user folder is skipped if reading the default folder fails.
        /// Only the user folder is created when it does not exist.
        /// </summary>
        private void InitMusics()
        {
            try
            {
                foreach (string file in Directory.GetFiles(PublicFolders.DefaultGameBgmFolder))
                {
                    DxUtility.DxSound sound = new DxUtility.DxSound(file, true);
                    DefaultBackMusics.Add(sound);
                }
                if (!Directory.Exists(PublicFolders.GameBgmFolder))
                {
                    Directory.CreateDirectory(PublicFolders.GameBgmFolder);
                }
                foreach (string file in Directory.GetFiles(PublicFolders.GameBgmFolder))
                {
                    DxUtility.DxSound sound = new DxUtility.DxSound(file, true);
                    BackMusics.Add(sound);
                }
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is PathTooLongException || ex is NotSupportedException)
            {
                MessageBox.Show(ex.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Forces the default list when the user has no tracks and writes that choice into the
        /// settings object, without calling Save. SingleBgm becomes the index of the track whose
        /// FileName equals the stored name for the active list, or -1 when no track matches.
        /// </summary>
        public void SetBgmSetting()
        {
            Settings settings = Settings.Default;
            IsBgmDefault = settings.IsBgmDefault || BackMusics.Count == 0;
            settings.IsBgmDefault = IsBgmDefault;

            SingleBgm = -1;
            string fileName = (IsBgmDefault ? settings.SelectedDefaultBgm : settings.SelectedBgm) ?? "";
            for (int index = 0; index < SelectedBackMusics.Count; index++)
            {
                if (fileName == SelectedBackMusics[index].FileName)
                {
                    SingleBgm = index;
                    return;
                }
            }
        }

        /// <summary>
        /// index is into BackMusics, not the active list. The entry is removed from the list even
        /// when deleting the file failed and only an error box was shown.
        /// </summary>
        public void DeleteMusicFile(int index)
        {
            DxUtility.DxSound msc = BackMusics[index];
            msc.Release();
            try
            {
                if (File.Exists(msc.FilePath))
                {
                    File.Delete(msc.FilePath);
                }
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is PathTooLongException || ex is NotSupportedException)
            {
                MessageBox.Show(ex.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            BackMusics.RemoveAt(index);
        }

        /// <summary>
        /// Keeps only entries whose IsSelected is false. Each selected entry is released, its file
        /// is deleted, and it is dropped from the list even if deletion fails.
        /// </summary>
        public void DeleteSelectedMusicFiles()
        {
            List<DxUtility.DxSound> newBackMusics = new List<DxUtility.DxSound>();
            foreach (DxUtility.DxSound msc in BackMusics)
            {
                if (msc.IsSelected)
                {
                    msc.Release();
                    try
                    {
                        if (File.Exists(msc.FilePath))
                        {
                            File.Delete(msc.FilePath);
                        }
                    }
                    catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is PathTooLongException || ex is NotSupportedException)
                    {
                        MessageBox.Show(ex.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                else
                {
                    newBackMusics.Add(msc);
                }
            }
            BackMusics.Clear();
            BackMusics.AddRange(newBackMusics);
        }

        public void DeleteAllMusicFiles()
        {
            foreach (DxUtility.DxSound msc in BackMusics)
            {
                msc.Release();
                try
                {
                    if (File.Exists(msc.FilePath))
                    {
                        File.Delete(msc.FilePath);
                    }
                }
                catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is PathTooLongException || ex is NotSupportedException)
                {
                    MessageBox.Show(ex.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            BackMusics.Clear();
        }

        /// <summary>
        /// Copies each picked file into the user BGM folder under the current directory and appends
        /// it to BackMusics. Each file has its own try, and true is returned when at least one copy
        /// succeeded.
        /// </summary>
        public bool OpenMusicFile()
        {
            bool isChanged = false;
            using (OpenFileDialog selOpenFileDialog = new OpenFileDialog
            {
                Filter = "音楽ファイル|*.mp3;*.wav;*.ogg",
                Multiselect = true
            })
            {
                if (selOpenFileDialog.ShowDialog() == DialogResult.OK)
                {
                    foreach (string fullPath in selOpenFileDialog.FileNames)
                    {
                        try
                        {
                            string filename = Path.GetFileName(fullPath);
                            string directory = Path.Combine(Directory.GetCurrentDirectory(), PublicFolders.GameBgmFolder);
                            string path = Path.Combine(directory, filename);
                            int n = 1;
                            string name = Path.GetFileNameWithoutExtension(fullPath);
                            string extn = Path.GetExtension(fullPath);
                            // Avoids overwriting an existing file: if "song.mp3" exists,
                            // "song(2).mp3" is tried next, then "song(3).mp3", until the name is
                            // free.
                            while (File.Exists(path))
                            {
                                n++;
                                string newFilename = $"{name}({n}){extn}";
                                path = Path.Combine(directory, newFilename);
                            }
                            File.Copy(fullPath, path, true);
                            DxUtility.DxSound newFile = new DxUtility.DxSound(path, true);
                            BackMusics.Add(newFile);
                            isChanged = true;
                        }
                        catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is PathTooLongException || ex is NotSupportedException)
                        {
                            MessageBox.Show(ex.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                }
            }
            return isChanged;
        }

        public string[] GetFileNames()
        {
            List<string> fileNames = new List<string>();
            BackMusics.ForEach(file => fileNames.Add(file.FileName));
            return fileNames.ToArray();
        }

        /// <summary>
        /// OrderBy and ToList assign a new list, so a reference taken earlier keeps the old order.
        /// </summary>
        public void SortMusicsForCreateTime() => BackMusics = BackMusics.OrderBy(msc => msc.CreateTime).ToList();

        public void SortMusicsForName() => BackMusics = BackMusics.OrderBy(msc => msc.FileName).ToList();

        /// <summary>
        /// Releases all sounds and shuffles both lists by ordering on a fresh Guid per entry.
        /// SetBgmSetting is run again because SingleBgm is a position, and the shuffle changes
        /// positions.
        /// </summary>
        public void Init()
        {
            Release();
            DefaultBackMusics = DefaultBackMusics.OrderBy(msc => Guid.NewGuid()).ToList();
            BackMusics = BackMusics.OrderBy(msc => Guid.NewGuid()).ToList();
            if (MusicCount <= SelectedIndex)
            {
                SelectedIndex = 0;
            }
            SetBgmSetting();
        }

        /// <summary>
        /// Returns while a track is still playing, so in rotation a track is replaced only after it
        /// ends. Playback starts only on a call where LoadCompleted is already true.
        /// </summary>
        public void Play(bool isResetStart)
        {
            if (PlayingNow != null && PlayingNow.IsPlaying)
            {
                return;
            }

            if (0 < MusicCount & isResetStart)
            {
                // Rotation mode: the index wraps to 0 when it is out of range, and the previous
                // track is released only if a different one was picked.
                if (SingleBgm == -1)
                {
                    DxUtility.DxSound befBgm = PlayingNow;
                    if (MusicCount <= _SelectedIndex)
                    {
                        SelectedIndex = 0;
                    }
                    PlayingNow = SelectedBackMusics[_SelectedIndex];
                    if (befBgm != PlayingNow)
                    {
                        befBgm?.Release();
                    }
                }
                else
                {
                    PlayingNow = SelectedBackMusics[SingleBgm];
                }
            }
            if (!NowLoading && PlayingNow?.LoadCompleted == false)
            {
                NowLoading = true;
                PlayingNow.LoadAsync();
            }
            if (PlayingNow?.LoadCompleted == true)
            {
                NowLoading = false;
                // With several tracks and no single choice, the track plays once and the index
                // advances. For example, with 3 tracks, index 2 plays and then becomes (2 + 1) % 3
                // = 0. Otherwise the one track loops.
                if (SingleBgm == -1 && 1 < MusicCount)
                {
                    if (isResetStart)
                    {
                        PlayingNow.Play();
                        _SelectedIndex = (_SelectedIndex + 1) % MusicCount;
                    }
                    else
                    {
                        PlayingNow.PlayContinue();
                    }
                }
                else if (PlayingNow != null)
                {
                    if (isResetStart)
                    {
                        PlayingNow.PlayLoop();
                    }
                    else
                    {
                        PlayingNow.PlayLoopContinue();
                    }
                }
            }
        }

        /// <summary>
        /// PlayingNow is kept, so a later Play(false) calls the continue variant on the same track.
        /// </summary>
        public void Stop()
        {
            if (PlayingNow != null && PlayingNow.IsPlaying == true)
            {
                PlayingNow.Stop();
            }
        }

        public void Release()
        {
            DefaultBackMusics.ForEach(msc => msc.Release());
            BackMusics.ForEach(msc => msc.Release());
            PlayingNow = null;
            NowLoading = false;
        }

        public static BackgroundMusic BackMusic { get; private set; } = new BackgroundMusic();
    }
}
