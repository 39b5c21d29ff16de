/*
 * Wraps one DxLib sound handle with its file metadata, a 0 to 255 volume, and a BGM or
 * sound-effect role. Two static lists track every loaded instance of each role. The static
 * BgmVolumeRatio and SeVolumeRatio percentages scale each handle's volume, so the volume actually
 * used is Volume times ratio divided by 100. Sound effects load in the constructor, while BGMs
 * load later through Load or LoadAsync, possibly on a worker thread. For that reason the BGM list
 * is locked. Release frees the handle and removes the sound from its list.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DxLibDLL;

namespace Kowaris_ex.DxUtility
{
    class DxSound
    {
        /// <summary>
        /// 作成したBGMを保存する場所
        /// </summary>
        private static readonly List<DxSound> BGMs = new List<DxSound>();

        /// <summary>
        /// 作成したSEを保存する場所
        /// </summary>
        private static readonly List<DxSound> SEs = new List<DxSound>();

        private DxSound() { }
        /// <summary>
        /// -1 means no sound is loaded; Enabled is derived from this value.
        /// </summary>
        int Handle = -1;

        bool IsBgm;
        /// <summary>
        /// The volume before the role ratio is applied. Example: with _Volume 255 and a ratio of
        /// 50, 255 * 0.01 * 50 = 127.5, and the cast truncates it to 127.
        /// </summary>
        private int _Volume = 255;

        private static int _BgmVolumeRatio = 100;
        private static int _SeVolumeRatio = 100;

        /// <summary>
        /// 音源ファイルまでのパス
        /// </summary>
        public string FilePath { get; set; }

        /// <summary>
        /// 音源ファイルの名前
        /// </summary>
        public string FileName { get; private set; }

        /// <summary>
        /// 拡張子を覗いた音源ファイルの名前
        /// </summary>
        public string FileNameWithoutExtension { get; private set; }

        /// <summary>
        /// ファイルが作成された時間
        /// </summary>
        public DateTime CreateTime { get; private set; }

        public bool IsSelected { get; set; }

        /// <summary>
        /// このサウンドに読み込んだファイルがあるか
        /// </summary>
        public bool Enabled => Handle != -1;

        /// <summary>
        /// BGMのボリューム調整用のバー
        /// </summary>
        public static int BgmVolumeRatio
        {
            get => _BgmVolumeRatio;
            set
            {
                // Values outside 0 to 100 are ignored with no error, and the previous ratio stays
                // in place.
                if (0 <= value && value <= 100)
                {
                    _BgmVolumeRatio = value;
                    lock (BGMs)
                    {
                        // Recomputes each registered BGM from its own _Volume, so the per-sound
                        // volumes are kept and only the shared scale changes.
                        BGMs.ForEach(bgm => DX.ChangeVolumeSoundMem((int)(bgm._Volume * 0.01f * value), bgm.Handle));
                    }
                }
            }
        }

        /// <summary>
        /// SEのボリューム調整用のバー
        /// </summary>
        public static int SeVolumeRatio
        {
            get => _SeVolumeRatio;
            set
            {
                if (0 <= value && value <= 100)
                {
                    _SeVolumeRatio = value;
                    // Sound effects are only added in the constructor, so this loop runs without
                    // the lock that the BGM list uses.
                    SEs.ForEach(se => DX.ChangeVolumeSoundMem((int)(se._Volume * 0.01f * value), se.Handle));
                }
            }
        }

        /// <summary>
        /// 音源の音量調整
        /// </summary>
        public int Volume
        {
            get => _Volume;
            set
            {
                _Volume = value;
                // Applies the new volume to the handle at once, scaled by the ratio of this
                // sound's role.
                DX.ChangeVolumeSoundMem((int)(value * 0.01f * (IsBgm ? _BgmVolumeRatio : _SeVolumeRatio)), Handle);
            }
        }

        /// <summary>
        /// フォルダへのパスとファイル名を指定して使用
        /// </summary>
        /// <param name="folderPath">フォルダまでのパス</param>
        /// <param name="fileName">ファイル名</param>
        /// <param name="isBgm">BGMかSEか</param>
        public DxSound(string folderPath, string fileName, bool isBgm) : this(System.IO.Path.Combine(folderPath, fileName), isBgm) { }
        /// <summary>
        /// 音源ファイルへのパスを指定して使用
        /// </summary>
        /// <param name="filePath">音源ファイルへのパス</param>
        /// <param name="isBgm">BGMかSEか</param>
        public DxSound(string filePath, bool isBgm)
        {
            FilePath = filePath;
            FileName = System.IO.Path.GetFileName(filePath);
            FileNameWithoutExtension = System.IO.Path.GetFileNameWithoutExtension(filePath);
            CreateTime = System.IO.File.GetCreationTime(filePath);
            IsBgm = isBgm;

            // Sound effects load synchronously here. A BGM only records its path and role, and
            // waits for Load.
            if (!IsBgm)
            {
                Handle = DX.LoadSoundMem(FilePath);
                // LoadCompleted becomes true even when loading failed. Enabled is what tells
                // whether a handle exists.
                LoadCompleted = true;
                if (Enabled)
                {
                    SEs.Add(this);
                }
                // Set after registration. With the default ratio of 100 this gives 255 * 0.01 *
                // 100 = 255.
                Volume = 255;
            }
        }

        /// <summary>
        /// 音量調整
        /// </summary>
        public static void LoadSetting()
        {
            var settings = Properties.Settings.Default;
            // Assigning through the properties range-checks the saved values and pushes them to
            // every registered sound.
            BgmVolumeRatio = settings.BGMVolume;
            SeVolumeRatio = settings.SEVolume;
        }

        public bool LoadCompleted { get; set; }

        /// <summary>
        /// 音源ファイルからサウンド作成。
        /// 初期化時に行うのがおすすめ
        /// </summary>
        public void Load()
        {
            try
            {
                // If the call throws AccessViolationException, Handle keeps its previous value and
                // loading carries on.
                Handle = DX.LoadSoundMem(FilePath);
            }
            catch (AccessViolationException) { }
            // Reapplies the volume stored before loading, so a volume set on an unloaded BGM takes
            // effect now.
            Volume = _Volume;
            LoadCompleted = true;
            if (Enabled)
            {
                lock (BGMs)
                {
                    BGMs.Add(this);
                }
            }
        }

        /// <summary>
        /// 音源ファイルから非同期にサウンド作成。
        /// 任意の場所で使用可能
        /// </summary>
        public System.Threading.Tasks.Task LoadAsync() => Task.Run(() => Load());

        /// <summary>
        /// 再生
        /// </summary>
        public void Play()
        {
            // Sets the volume for the next playback right before playing, so the current ratio is
            // applied even to handles not in either list.
            DX.ChangeNextPlayVolumeSoundMem((int)(Volume * 0.01f * (IsBgm ? BgmVolumeRatio : SeVolumeRatio)), Handle);
            DX.PlaySoundMem(Handle, DX.DX_PLAYTYPE_BACK);
        }

        /// <summary>
        /// ストップ地点から再生
        /// </summary>
        public void PlayContinue()
        {
            DX.ChangeNextPlayVolumeSoundMem((int)(Volume * 0.01f * (IsBgm ? BgmVolumeRatio : SeVolumeRatio)), Handle);
            // The third argument 0 tells DxLib not to restart from the top, so playback resumes
            // where Stop left off.
            DX.PlaySoundMem(Handle, DX.DX_PLAYTYPE_BACK, 0);
        }

        /// <summary>
        /// ループ再生
        /// </summary>
        public void PlayLoop()
        {
            DX.ChangeNextPlayVolumeSoundMem((int)(Volume * 0.01f * (IsBgm ? BgmVolumeRatio : SeVolumeRatio)), Handle);
            DX.PlaySoundMem(Handle, DX.DX_PLAYTYPE_LOOP);
        }

        /// <summary>
        /// ストップ地点からループ再生
        /// </summary>
        public void PlayLoopContinue()
        {
            DX.ChangeNextPlayVolumeSoundMem((int)(Volume * 0.01f * (IsBgm ? BgmVolumeRatio : SeVolumeRatio)), Handle);
            // Loops like PlayLoop, but resumes from the stop point instead of the beginning.
            DX.PlaySoundMem(Handle, DX.DX_PLAYTYPE_LOOP, 0);
        }

        /// <summary>
        /// このサウンドが再生中かどうか
        /// </summary>
        public bool IsPlaying => DX.CheckSoundMem(Handle) == 1;

        /// <summary>
        /// 再生をストップ
        /// </summary>
        public void Stop() => DX.StopSoundMem(Handle);

        /// <summary>
        /// 同じハンドルと音源を使うサウンドを作成
        /// </summary>
        public DxSound Clone() => new DxSound() { Handle = Handle, FilePath = FilePath, FileName = FileName, IsBgm = IsBgm };

        /// <summary>
        /// サウンドを解放
        /// </summary>
        public void Release()
        {
            // Does nothing if no handle exists, so calling it twice is harmless.
            if (Enabled)
            {
                DX.DeleteSoundMem(Handle);
                LoadCompleted = false;
                Handle = -1;
                // Removing the sound from its list keeps later ratio changes from touching a
                // deleted handle.
                if (IsBgm)
                {
                    lock (BGMs)
                    {
                        BGMs.Remove(this);
                    }
                }
                else
                {
                    SEs.Remove(this);
                }
            }
        }
    }
}
