/*
 * Builds the paths the game uses for its files. Bundled images, sounds, fonts and other content
 * sit in relative folders, which are resolved against the current working directory. Per-user
 * background images, music and replays sit under the roaming application data folder.
 */
using System;
using System.IO;

namespace Kowaris_ex
{
    class PublicFolders
    {
        /// <summary>
        /// Const folder names are inlined at compile time, so these initializers can use them above
        /// their declarations; for example, SE ends up as Sound joined to SE with the platform
        /// separator.
        /// </summary>
        public static readonly string SoundEffectFolder = Path.Combine(SoundFolder,"SE");
        public static readonly string BackgroundMusicFolder = Path.Combine(SoundFolder, "BGM");
        public static readonly string TitleFolder = Path.Combine(ImageFolder, "Title");
        public static readonly string MenuFolder = Path.Combine(ImageFolder, "Menu");
        public static readonly string MainMenuFolder = Path.Combine(ImageFolder, "MainMenu");
        public static readonly string GameFolder = Path.Combine(ImageFolder, "Game");
        public static readonly string DefaultGameBackFolder = Path.Combine(ImageFolder, "GameBack");
        public static readonly string BlockFilterFolder = Path.Combine(ImageFolder, "BlockFilter");
        public static readonly string TrophyFolder = Path.Combine(ImageFolder, "Trophy");
        public readonly static string UserDataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Kowaris_ex");
        /// <summary>
        /// Static initializers run in text order, so fields built from UserDataFolder or
        /// BackgroundMusicFolder must stay below those fields; otherwise they would read null.
        /// </summary>
        public readonly static string GameBackFolder = Path.Combine(UserDataFolder, "GameBack");
        public readonly static string GameBgmFolder = Path.Combine(UserDataFolder, "GameBGM");
        public readonly static string DefaultGameBgmFolder = Path.Combine(BackgroundMusicFolder, "Game");
        public readonly static string ReplayDataFolder = Path.Combine(UserDataFolder, "ReplayData");

        public const string ImageFolder = "Image";
        public const string SoundFolder = "Sound";
        public const string FontFolder = "Font";
        public const string DemoFolder = "Demo";
        public const string HelpFolder = "Help";
        public const string MissionFolder = "Mission";
    }
}
