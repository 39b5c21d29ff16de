/*
 * Checks for a newer release and offers to open its download page. Execute calls GetVersionInfo,
 * which opens a connection through Login, sends the platform number, waits for one reply,
 * deserializes it and closes the connection in a finally block through Logout. Execute then
 * compares the reply's version with the running assembly's version and, if the server's is higher,
 * shows UpdateForm and opens Url when the user confirms. Failures along this path end in null or
 * false.
 */
using DxLibDLL;
using Kowaris_ex.OnlineMatch;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace Kowaris_ex.VersionUpdate
{
    class UpdateChecker
    {
        /// <summary>
        /// サーバーに接続して最新バージョンとお知らせテキストを取得し、ユーザーバージョンより新しい
        /// ならバージョン情報を通知して、ダウンロードページを開いたらtrueを、それ以外はfalseを返す。
        /// </summary>
        public static bool Execute()
        {
            var info = GetVersionInfo();
            if (info == null)
            {
                // info取得失敗時は中断しません
                return false;
            }

            try
            {
                // An empty or one-part string such as "2" throws ArgumentException, which is
                // caught below and yields false.
                var newVersion = new Version(info.Version);
                var userVersion = Assembly.GetExecutingAssembly().GetName().Version;
                if (userVersion < newVersion)
                {
                    using (var form = new UpdateForm(userVersion, newVersion, info.UpdateInfo))
                    {
                        if (form.ShowDialog() == DialogResult.OK)
                        {
                            // Opening the URL goes through the shell; if it cannot be opened, the
                            // Win32Exception handler below reports it.
                            Process.Start(info.Url);
                            return true;
                        }
                    }
                }
                return false;
            }
            catch (ArgumentException)
            {
                return false;
            }
            catch (Win32Exception e)
            {
                MessageBox.Show("ページが開けません。\n\n" + e.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        const int ServerPortNumber = 57350;

        /// <summary>
        /// NullValueHandling.Ignore keeps a JSON null from overwriting the empty-string defaults of
        /// PlatformVersionInfo.
        /// </summary>
        static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings
        {
            DefaultValueHandling = DefaultValueHandling.Ignore,
            NullValueHandling = NullValueHandling.Ignore,
            Formatting = Formatting.None
        };

        /// <summary>
        /// Looked up relative to the current working directory.
        /// </summary>
        const string VectorFile = "Vector.dat";

        /// <summary>
        /// ログインしてサーバーから最新情報を取得して返す。
        /// </summary>
        /// <returns>バージョンを取得できたら値を返す。</returns>
        static PlatformVersionInfo GetVersionInfo()
        {
            var match = Login();
            if (match == null)
            {
                return null;
            }

            try
            {
                // プラットフォームに合わせたバージョンを要求する
                var platform =
                    // ベクターDLLはベクター専用なので存在したらベクター
                    File.Exists(VectorFile) ? DownloadPlatform.Vector :
                    // それ以外はフリーム
                    DownloadPlatform.Freem;
                // The request is just the enum's underlying number written as decimal text.
                var request = $"{(int)platform}";

                if (!match.SendData(request))
                {
                    // 送信失敗による中断
                    return null;
                }
                // Blocks until a reply arrives; an empty or null reply ends the check with null.
                var data = match.ReceiveDataWait();
                if (string.IsNullOrEmpty(data))
                {
                    // バージョン情報受信失敗による中断
                    return null;
                }
                return JsonConvert.DeserializeObject<PlatformVersionInfo>(data, JsonSettings);
            }
            // Jsonパース失敗時は中断しません
            catch (Exception e) when (e is JsonReaderException || e is JsonSerializationException)
            {
                return null;
            }
            finally
            {
                // Runs on every exit after a successful login, so the connection is closed even on
                // a failed send or parse.
                Logout(match);
            }
        }

        /// <summary>
        /// ネットワークに接続して socket id を得る。
        /// NULL なら失敗。
        /// </summary>
        /// <returns>成功したら値を返す。失敗したらnull。</returns>
        static MatchConnector Login()
        {
            return MatchConnector.Connect(ServerPortNumber);
        }

        public static void Logout(MatchConnector connector)
        {
            // A null connector is ignored.
            connector?.CloseConnection();
        }
    }
}
