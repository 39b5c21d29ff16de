/*
 * Lets tests run the game without its window loop. Start builds the global state that scenes read,
 * and Run advances a scene one frame at a time with chosen keys held. The other helpers capture
 * drawn text, answer dialogs, restore Save.dat and read private fields. Scene-driving tests call
 * Start before Run, since scenes use the record, block designs, sounds and trophies it prepares.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DxLibDLL;
using Kowaris_ex.DxUtility;
using Kowaris_ex.Game;
using Kowaris_ex.Game.BlockDesign;
using Kowaris_ex.KeyInput;
using Kowaris_ex.PlayData;
using Kowaris_ex.PlayData.TrophyData;
using Kowaris_ex.Secenes;

namespace Kowaris_ex.Tests
{
    /// <summary>
    /// テストからゲームを Program.Main と同じ順に準備し、SceneManager と同じ 1 フレームを回す
    /// </summary>
    internal static class TestProgram
    {
        /// <summary>Record が読み書きするユーザーの Save.dat</summary>
        public static readonly string SaveFile = Path.Combine(PublicFolders.UserDataFolder, "Save.dat");

        /// <summary>Program.Main が最初のシーンの前にすること（新しい記録、ブロックの見た目、サウンド設定、トロフィー）</summary>
        public static void Start()
        {
            Directory.CreateDirectory(PublicFolders.UserDataFolder);
            // A fresh record whose version matches the running assembly.
            Record.Data = new MainData { Id = "test-player", VersionValue = typeof(Record).Assembly.GetName().Version.ToString() };
            Record.InitTrophyNotice();
            BlockDesignTemplate.LoadBlockDesign();
            DxSound.LoadSetting();
            BlockData.Init();
            Trophy.Init();
        }

        /// <summary>Program と SceneManager の 1 フレーム: 押されているキー、シーンの切り替えと更新、画面の反映</summary>
        public static BaseScene Run(BaseScene scene, int frames, params int[] keys)
        {
            for (int i = 0; i < frames; i++)
            {
                // The same keys are held for every frame of this call.
                DX.SetHitKeyState(keys);
                // KeyManager reads the state before the scene updates, so the scene sees this
                // frame's keys.
                KeyManager.Update();
                // A pending change is applied before Update, so the next scene updates in the same
                // frame. The caller must use the returned scene.
                if (scene.NeedsChangeScene)
                {
                    scene.CloseScene();
                    scene = scene.NextScene;
                }

                scene.Update();
                DX.ScreenFlip();
            }

            // Releasing all keys after the loop means the next Run starts with keys up.
            DX.SetHitKeyState();
            return scene;
        }

        /// <summary>キーを 1 フレーム押して 1 フレーム離す</summary>
        public static BaseScene Press(BaseScene scene, int key) => Run(Run(scene, 1, key), 1);

        /// <summary>DX の代役の画面テキストの記録をとる</summary>
        public static string WithScreenLog(Action action)
        {
            string path = Path.GetTempFileName();
            // The DX library the tests use writes drawn text to the path in this variable.
            Environment.SetEnvironmentVariable("DXLIB_TEXT_LOG", path);
            try
            {
                action();
            }
            finally
            {
                // Cleared even when action throws, so later code does not keep logging to a file
                // that is about to be deleted.
                Environment.SetEnvironmentVariable("DXLIB_TEXT_LOG", null);
            }

            string log = File.ReadAllText(path);
            File.Delete(path);
            return log;
        }

        /// <summary>action の間、開いたフォーム（メッセージボックスやダイアログ）に answer で答える</summary>
        public static void AnswerDialogs(Action<Form> answer, Action action)
        {
            // A WinForms Timer ticks on the message loop, so it fires while a modal dialog opened
            // by action pumps messages. It is disposed once action returns.
            using (var timer = new Timer { Interval = 100 })
            {
                // ToArray copies the list first, because answering a form closes it and changes
                // OpenForms.
                timer.Tick += (sender, e) => Array.ForEach(Application.OpenForms.Cast<Form>().ToArray(), answer);
                timer.Start();
                action();
            }
        }

        /// <summary>今の Save.dat を読んでおき、テストの後でそれに戻す（無かったなら消す）処理を返す</summary>
        public static Action KeepSaveFile()
        {
            // The snapshot is taken at call time; the returned action writes those bytes back.
            byte[] saved = File.Exists(SaveFile) ? File.ReadAllBytes(SaveFile) : null;
            return () =>
            {
                if (saved != null)
                    File.WriteAllBytes(SaveFile, saved);
                else
                    File.Delete(SaveFile);
            };
        }

        /// <summary>type で宣言された非公開フィールドの値</summary>
        public static object Field(Type type, object target, string name)
        {
            // Only non-public instance fields are searched. An unknown name gives null, so
            // GetValue then throws a NullReferenceException.
            return type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
        }
    }
}
