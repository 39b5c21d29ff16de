/*
 * Holds every image and sound the game uses as fixed static properties. Each one is built from a
 * folder held by PublicFolders and a file name. The runtime initializes the type before any static
 * member is first read. At that point every property initializer runs in textual order: each
 * DxImage constructor gets its folder and name, and each DxSound constructor gets a BGM flag.
 * Sound effects load at once, so the library must already be running before any member of this
 * class is touched, while the single BGM waits for an explicit Load or LoadAsync. Release frees
 * graphics and sounds in bulk through the library.
 */
using DxLibDLL;

namespace Kowaris_ex.DxUtility
{
    /// <summary>
    /// Static and never instantiated, so each resource exists once per process and every screen
    /// draws or plays the same object. Every property has a private setter and nothing in this
    /// class assigns to them again, so after type initialization each reference stays fixed.
    /// </summary>
    static class DxResources
    {
        // MENU用の画像
        public static DxImage MenuItemImage { get; private set; } = new DxImage(PublicFolders.MenuFolder, "MenuItem.png");
        public static DxImage LongMenuItemImage { get; private set; } = new DxImage(PublicFolders.MenuFolder, "LongMenuItem.png");
        public static DxImage LongEnableMenuItemImage { get; private set; } = new DxImage(PublicFolders.MenuFolder, "LongEnableMenuItem.png");
        public static DxImage SelectMenuItemImage { get; private set; } = new DxImage(PublicFolders.MenuFolder, "SelectMenuItem.png");
        public static DxImage LongSelectMenuItemImage { get; private set; } = new DxImage(PublicFolders.MenuFolder, "LongSelectMenuItem.png");
        public static DxImage LongSelectEnableMenuItemImage { get; private set; } = new DxImage(PublicFolders.MenuFolder, "LongSelectEnableMenuItem.png");
        public static DxImage PressLongMenuItemImage { get; private set; } = new DxImage(PublicFolders.MenuFolder, "PressLongMenuItem.png");
        public static DxImage SelectIconImage { get; private set; } = new DxImage(PublicFolders.MenuFolder, "SelectIcon.png");
        public static DxImage PressMenuItemImage { get; private set; } = new DxImage(PublicFolders.MenuFolder, "PressMenuItem.png");
        /// <summary>
        /// Each arrow direction has a normal and a Gray file. Both are created up front, so
        /// switching an arrow between them is only a change of reference.
        /// </summary>
        public static DxImage LeftArrow { get; private set; } = new DxImage(PublicFolders.MenuFolder, "LeftArrow.png");
        public static DxImage GrayLeftArrow { get; private set; } = new DxImage(PublicFolders.MenuFolder, "GrayLeftArrow.png");
        public static DxImage RightArrow { get; private set; } = new DxImage(PublicFolders.MenuFolder, "RightArrow.png");
        public static DxImage GrayRightArrow { get; private set; } = new DxImage(PublicFolders.MenuFolder, "GrayRightArrow.png");
        public static DxImage UpArrow { get; private set; } = new DxImage(PublicFolders.MenuFolder, "UpArrow.png");
        public static DxImage GrayUpArrow { get; private set; } = new DxImage(PublicFolders.MenuFolder, "GrayUpArrow.png");
        public static DxImage DownArrow { get; private set; } = new DxImage(PublicFolders.MenuFolder, "DownArrow.png");
        public static DxImage GrayDownArrow { get; private set; } = new DxImage(PublicFolders.MenuFolder, "GrayDownArrow.png");
        /// <summary>
        /// The scroll bar and the black panels come from the same menu folder as the items, so
        /// moving that folder moves all of them together.
        /// </summary>
        public static DxImage ScrollBar { get; private set; } = new DxImage(PublicFolders.MenuFolder, "ScrollBar.png");
        public static DxImage BlackPanel { get; private set; } = new DxImage(PublicFolders.MenuFolder, "BlackPanel.png");
        public static DxImage LongBlackPanel { get; private set; } = new DxImage(PublicFolders.MenuFolder, "LongBlackPanel.png");

        // TITLE用の画像
        public static DxImage TitleBackImage { get; private set; } = new DxImage(PublicFolders.TitleFolder, "Back.png");
        public static DxImage TitleBaseImage { get; private set; } = new DxImage(PublicFolders.TitleFolder, "Base.png");
        public static DxImage LeftBaseImage { get; private set; } = new DxImage(PublicFolders.TitleFolder, "Left.png");
        public static DxImage RightBaseImage { get; private set; } = new DxImage(PublicFolders.TitleFolder, "Right.png");
        public static DxImage CutLineImage { get; private set; } = new DxImage(PublicFolders.TitleFolder, "CutLine.png");
        public static DxImage KowarisImage { get; private set; } = new DxImage(PublicFolders.TitleFolder, "Kowaris.png");
        public static DxImage WhiteExImage { get; private set; } = new DxImage(PublicFolders.TitleFolder, "WhiteEx.png");
        public static DxImage BlackExImage { get; private set; } = new DxImage(PublicFolders.TitleFolder, "BlackEx.png");

        // MAIN MENU用の画像(共通)
        public static DxImage MenuBackImage { get; private set; } = new DxImage(PublicFolders.MenuFolder, "MenuBack.png");
        /// <summary>
        /// Unlike its neighbours, this panel is taken from PublicFolders.ImageFolder, not from a
        /// menu folder. Changing the folder here changes where the file is searched for.
        /// </summary>
        public static DxImage LongPanelImage { get; private set; } = new DxImage(PublicFolders.ImageFolder, "LongMessagePanel.png");
        /// <summary>
        /// The large menu items come in normal, select and press states. They are loaded from
        /// PublicFolders.MainMenuFolder, while the smaller item frames above come from MenuFolder.
        /// </summary>
        public static DxImage LargeMenuImage { get; private set; } = new DxImage(PublicFolders.MainMenuFolder, "LargeMenuItem.png");
        public static DxImage LargeSelectMenuImage { get; private set; } = new DxImage(PublicFolders.MainMenuFolder, "LargeSelectMenuItem.png");
        public static DxImage LargePressMenuImage { get; private set; } = new DxImage(PublicFolders.MainMenuFolder, "LargePressMenuItem.png");

        // MAIN MENU用の画像(ゲームメニュー)
        public static DxImage GameMenuImage { get; private set; } = new DxImage(PublicFolders.MainMenuFolder, "GameMenu.png");
        public static DxImage SelectGameMenuImage { get; private set; } = new DxImage(PublicFolders.MainMenuFolder, "SelectGameMenu.png");

        // MAIN MENU用の画像(オンランキング)
        public static DxImage OnlineRankingImage { get; private set; } = new DxImage(PublicFolders.MainMenuFolder, "OnlineRanking.png");
        public static DxImage SelectOnlineRankingImage { get; private set; } = new DxImage(PublicFolders.MainMenuFolder, "SelectOnlineRanking.png");

        // MAIN MENU用の画像(オンライン対戦)
        public static DxImage OnlineMatchImage { get; private set; } = new DxImage(PublicFolders.MainMenuFolder, "OnlineMatch.png");
        public static DxImage SelectOnlineMatchImage { get; private set; } = new DxImage(PublicFolders.MainMenuFolder, "SelectOnlineMatch.png");

        // MAIN MENU用の画像(コレクション)
        public static DxImage CollectionImage { get; private set; } = new DxImage(PublicFolders.MainMenuFolder, "Collection.png");
        public static DxImage SelectCollectionImage { get; private set; } = new DxImage(PublicFolders.MainMenuFolder, "SelectCollection.png");

        // MAIN MENU用の画像(オプション)
        public static DxImage OptionImage { get; private set; } = new DxImage(PublicFolders.MainMenuFolder, "Option.png");
        public static DxImage SelectOptionImage { get; private set; } = new DxImage(PublicFolders.MainMenuFolder, "SelectOption.png");

        // MAIN MENU用の画像(ヘルプ)
        public static DxImage HelpImage { get; private set; } = new DxImage(PublicFolders.MainMenuFolder, "Help.png");
        public static DxImage SelectHelpImage { get; private set; } = new DxImage(PublicFolders.MainMenuFolder, "SelectHelp.png");

        // MENU用の背景
        public static DxImage RedBackImage { get; private set; } = new DxImage(PublicFolders.MenuFolder, "RedMenuBack.png");
        public static DxImage RedMenuImage { get; private set; } = new DxImage(PublicFolders.MenuFolder, "RedMenuItem.png");
        public static DxImage PurpleBackImage { get; private set; } = new DxImage(PublicFolders.MenuFolder, "PurpleMenuBack.png");
        public static DxImage PurpleMenuImage { get; private set; } = new DxImage(PublicFolders.MenuFolder, "PurpleMenuItem.png");
        public static DxImage LongPurpleMenuImage { get; private set; } = new DxImage(PublicFolders.MenuFolder, "LongPurpleMenuItem.png");
        /// <summary>
        /// The two white panels sit inside the colour list but follow the Panel naming, not the
        /// Back and MenuItem pairing.
        /// </summary>
        public static DxImage LongWhitePanelImage { get; private set; } = new DxImage(PublicFolders.MenuFolder, "LongWhitePanel.png");
        public static DxImage LargeWhitePanelImage { get; private set; } = new DxImage(PublicFolders.MenuFolder, "LargeWhitePanel.png");
        public static DxImage BlueBackImage { get; private set; } = new DxImage(PublicFolders.MenuFolder, "BlueMenuBack.png");
        public static DxImage BlueMenuImage { get; private set; } = new DxImage(PublicFolders.MenuFolder, "BlueMenuItem.png");
        public static DxImage LongBlueMenuImage { get; private set; } = new DxImage(PublicFolders.MenuFolder, "LongBlueMenuItem.png");
        public static DxImage GreenBackImage { get; private set; } = new DxImage(PublicFolders.MenuFolder, "GreenMenuBack.png");
        public static DxImage GreenMenuImage { get; private set; } = new DxImage(PublicFolders.MenuFolder, "GreenMenuItem.png");
        public static DxImage LongGreenMenuImage { get; private set; } = new DxImage(PublicFolders.MenuFolder, "LongGreenMenuItem.png");
        public static DxImage YellowBackImage { get; private set; } = new DxImage(PublicFolders.MenuFolder, "YellowMenuBack.png");
        public static DxImage YellowMenuImage { get; private set; } = new DxImage(PublicFolders.MenuFolder, "YellowMenuItem.png");
        public static DxImage LongYellowMenuImage { get; private set; } = new DxImage(PublicFolders.MenuFolder, "LongYellowMenuItem.png");
        public static DxImage PinkBackImage { get; private set; } = new DxImage(PublicFolders.MenuFolder, "PinkMenuBack.png");
        public static DxImage PinkMenuImage { get; private set; } = new DxImage(PublicFolders.MenuFolder, "PinkMenuItem.png");
        /// <summary>
        /// The two-word colours such as EmeraldGreen and LightYellow keep the same Back and
        /// MenuItem pattern, with the colour name joined without a space.
        /// </summary>
        public static DxImage EmeraldGreenBackImage { get; private set; } = new DxImage(PublicFolders.MenuFolder, "EmeraldGreenMenuBack.png");
        public static DxImage EmeraldGreenMenuImage { get; private set; } = new DxImage(PublicFolders.MenuFolder, "EmeraldGreenMenuItem.png");
        public static DxImage LightYellowBackImage { get; private set; } = new DxImage(PublicFolders.MenuFolder, "LightYellowMenuBack.png");
        public static DxImage LightYellowMenuImage { get; private set; } = new DxImage(PublicFolders.MenuFolder, "LightYellowMenuItem.png");
        public static DxImage OrangeBackImage { get; private set; } = new DxImage(PublicFolders.MenuFolder, "OrangeMenuBack.png");
        public static DxImage OrangeMenuImage { get; private set; } = new DxImage(PublicFolders.MenuFolder, "OrangeMenuItem.png");
        public static DxImage CyanBackImage { get; private set; } = new DxImage(PublicFolders.MenuFolder, "CyanMenuBack.png");
        public static DxImage CyanMenuImage { get; private set; } = new DxImage(PublicFolders.MenuFolder, "CyanMenuItem.png");
        public static DxImage GrayBackImage { get; private set; } = new DxImage(PublicFolders.MenuFolder, "GrayMenuBack.png");
        public static DxImage GrayMenuImage { get; private set; } = new DxImage(PublicFolders.MenuFolder, "GrayMenuItem.png");
        /// <summary>
        /// The mixed-colour themes RedYellow, GreenBlue and PurplePink each have exactly one Back
        /// and one MenuItem file.
        /// </summary>
        public static DxImage RedYellowBackImage { get; private set; } = new DxImage(PublicFolders.MenuFolder, "RedYellowMenuBack.png");
        public static DxImage RedYellowMenuImage { get; private set; } = new DxImage(PublicFolders.MenuFolder, "RedYellowMenuItem.png");
        public static DxImage GreenBlueBackImage { get; private set; } = new DxImage(PublicFolders.MenuFolder, "GreenBlueMenuBack.png");
        public static DxImage GreenBlueMenuImage { get; private set; } = new DxImage(PublicFolders.MenuFolder, "GreenBlueMenuItem.png");
        public static DxImage PurplePinkBackImage { get; private set; } = new DxImage(PublicFolders.MenuFolder, "PurplePinkMenuBack.png");
        public static DxImage PurplePinkMenuImage { get; private set; } = new DxImage(PublicFolders.MenuFolder, "PurplePinkMenuItem.png");
        public static DxImage WhiteBackImage { get; private set; } = new DxImage(PublicFolders.MenuFolder, "WhiteMenuBack.png");
        /// <summary>
        /// This property is named WhiteMenuItem rather than WhiteMenuImage like the others. Callers
        /// must use that exact name.
        /// </summary>
        public static DxImage WhiteMenuItem { get; private set; } = new DxImage(PublicFolders.MenuFolder, "WhiteMenuItem.png");

        // 設定用の画像
        public static DxImage TrackBar { get; private set; } = new DxImage(PublicFolders.MenuFolder, "TrackBar.png");
        public static DxImage BrightTrackBar { get; private set; } = new DxImage(PublicFolders.MenuFolder, "BrightTrackBar.png");
        public static DxImage CheckIcon { get; private set; } = new DxImage(PublicFolders.MenuFolder, "CheckIcon.png");
        public static DxImage CircleCheckIcon { get; private set; } = new DxImage(PublicFolders.MenuFolder, "CircleCheckIcon.png");

        // ゲーム画面用画像
        public static DxImage GameFrameImage { get; private set; } = new DxImage(PublicFolders.GameFolder, "GameFrame.png");
        public static DxImage GameSideFrameImage { get; private set; } = new DxImage(PublicFolders.GameFolder, "GameSideFrame.png");
        public static DxImage ReadyTextImage { get; private set; } = new DxImage(PublicFolders.GameFolder, "Ready.png");
        public static DxImage GoTextImage { get; private set; } = new DxImage(PublicFolders.GameFolder, "Go.png");
        public static DxImage GaugeImage { get; private set; } = new DxImage(PublicFolders.GameFolder, "Gauge.png");
        public static DxImage Gauge2Image { get; private set; } = new DxImage(PublicFolders.GameFolder, "Gauge2.png");
        /// <summary>
        /// There are four jamming notice images, numbered 1, 5, 10 and 50 in their file names.
        /// Callers choose one of these four directly, since no other numbers exist here.
        /// </summary>
        public static DxImage JammingNotice1Image { get; private set; } = new DxImage(PublicFolders.GameFolder, "JammingNotice1.png");
        public static DxImage JammingNotice5Image { get; private set; } = new DxImage(PublicFolders.GameFolder, "JammingNotice5.png");
        public static DxImage JammingNotice10Image { get; private set; } = new DxImage(PublicFolders.GameFolder, "JammingNotice10.png");
        public static DxImage JammingNotice50Image { get; private set; } = new DxImage(PublicFolders.GameFolder, "JammingNotice50.png");
        /// <summary>
        /// The Ex gauge is a text image, a shadow and nine numbered fill images, ExGauge1 to
        /// ExGauge9. Code that steps through them by number has exactly nine to pick from.
        /// </summary>
        public static DxImage ExTextImage { get; private set; } = new DxImage(PublicFolders.GameFolder, "ExText.png");
        public static DxImage ExGaugeShadowImage { get; private set; } = new DxImage(PublicFolders.GameFolder, "ExGaugeShadow.png");
        public static DxImage ExGauge1Image { get; private set; } = new DxImage(PublicFolders.GameFolder, "ExGauge1.png");
        public static DxImage ExGauge2Image { get; private set; } = new DxImage(PublicFolders.GameFolder, "ExGauge2.png");
        public static DxImage ExGauge3Image { get; private set; } = new DxImage(PublicFolders.GameFolder, "ExGauge3.png");
        public static DxImage ExGauge4Image { get; private set; } = new DxImage(PublicFolders.GameFolder, "ExGauge4.png");
        public static DxImage ExGauge5Image { get; private set; } = new DxImage(PublicFolders.GameFolder, "ExGauge5.png");
        public static DxImage ExGauge6Image { get; private set; } = new DxImage(PublicFolders.GameFolder, "ExGauge6.png");
        public static DxImage ExGauge7Image { get; private set; } = new DxImage(PublicFolders.GameFolder, "ExGauge7.png");
        public static DxImage ExGauge8Image { get; private set; } = new DxImage(PublicFolders.GameFolder, "ExGauge8.png");
        public static DxImage ExGauge9Image { get; private set; } = new DxImage(PublicFolders.GameFolder, "ExGauge9.png");
        public static DxImage ExSkillBackImage { get; private set; } = new DxImage(PublicFolders.GameFolder, "ExSkillBack.png");
        public static DxImage ExplosionImage { get; private set; } = new DxImage(PublicFolders.GameFolder, "Explosion.png");
        /// <summary>
        /// There is one silhouette image for each of six named effects: Acceleration, Bomb,
        /// ComboBoost, Refresh, Gigantic and Invisible. A new effect needs its own file and
        /// property here.
        /// </summary>
        public static DxImage AccelerationSilhouetteImage { get; private set; } = new DxImage(PublicFolders.GameFolder, "AccelerationSilhouette.png");
        public static DxImage BombSilhouetteImage { get; private set; } = new DxImage(PublicFolders.GameFolder, "BombSilhouette.png");
        public static DxImage ComboBoostSilhouetteImage { get; private set; } = new DxImage(PublicFolders.GameFolder, "ComboBoostSilhouette.png");
        public static DxImage RefreshSilhouetteImage { get; private set; } = new DxImage(PublicFolders.GameFolder, "RefreshSilhouette.png");
        public static DxImage GiganticSilhouetteImage { get; private set; } = new DxImage(PublicFolders.GameFolder, "GiganticSilhouette.png");
        public static DxImage InvisibleSilhouetteImage { get; private set; } = new DxImage(PublicFolders.GameFolder, "InvisibleSilhouette.png");

        // トロフィー関連の画像
        public static DxImage NoneTrophy { get; private set; } = new DxImage(PublicFolders.TrophyFolder, "NoneTrophy.png");
        public static DxImage WhiteTrophy { get; private set; } = new DxImage(PublicFolders.TrophyFolder, "WhiteTrophy.png");
        public static DxImage BronzeTrophy { get; private set; } = new DxImage(PublicFolders.TrophyFolder, "BronzeTrophy.png");
        public static DxImage SilverTrophy { get; private set; } = new DxImage(PublicFolders.TrophyFolder, "SilverTrophy.png");
        public static DxImage GoldTrophy { get; private set; } = new DxImage(PublicFolders.TrophyFolder, "GoldTrophy.png");
        public static DxImage RainbowTrophy { get; private set; } = new DxImage(PublicFolders.TrophyFolder, "RainbowTrophy.png");
        public static DxImage NoneTrophyItem { get; private set; } = new DxImage(PublicFolders.TrophyFolder, "NoneItem.png");
        public static DxImage WhiteTrophyItem { get; private set; } = new DxImage(PublicFolders.TrophyFolder, "WhiteItem.png");
        public static DxImage BronzeTrophyItem { get; private set; } = new DxImage(PublicFolders.TrophyFolder, "BronzeItem.png");
        public static DxImage SilverTrophyItem { get; private set; } = new DxImage(PublicFolders.TrophyFolder, "SilverItem.png");
        public static DxImage GoldTrophyItem { get; private set; } = new DxImage(PublicFolders.TrophyFolder, "GoldItem.png");
        public static DxImage RainbowTrophyItem { get; private set; } = new DxImage(PublicFolders.TrophyFolder, "RainbowItem.png");
        public static DxImage ClearedText { get; private set; } = new DxImage(PublicFolders.TrophyFolder, "Cleared.png");

        // MENU用のSE
        public static DxSound CursorMoveSound { get; private set; } = new DxSound(PublicFolders.SoundEffectFolder, "CursorMove.mp3", false);
        public static DxSound SelectItemSound { get; private set; } = new DxSound(PublicFolders.SoundEffectFolder, "SelectItem.mp3", false);
        public static DxSound SubSelectSound { get; private set; } = new DxSound(PublicFolders.SoundEffectFolder, "SubSelect.mp3", false);

        // GAME用のSE
        public static DxSound GameStartSound { get; private set; } = new DxSound(PublicFolders.SoundEffectFolder, "GameStart.mp3", false);
        public static DxSound MinoMoveSound { get; private set; } = new DxSound(PublicFolders.SoundEffectFolder, "MinoMove.mp3", false);
        /// <summary>
        /// Three properties load DropBlock.mp3 separately, so three handles are created from one
        /// file. Each can play, stop and take its volume on its own, so the player's and the
        /// opponent's drops do not cut each other off.
        /// </summary>
        public static DxSound FallBlockSound { get; private set; } = new DxSound(PublicFolders.SoundEffectFolder, "DropBlock.mp3", false);
        public static DxSound OpponentFallBlockSound { get; private set; } = new DxSound(PublicFolders.SoundEffectFolder, "DropBlock.mp3", false);
        public static DxSound FallJammingBlockSound { get; private set; } = new DxSound(PublicFolders.SoundEffectFolder, "DropBlock.mp3", false);
        public static DxSound BombSound { get; private set; } = new DxSound(PublicFolders.SoundEffectFolder, "Bomb.mp3", false);
        public static DxSound ChimeSound { get; private set; } = new DxSound(PublicFolders.SoundEffectFolder, "Chime.mp3", false);
        public static DxSound PauseSound { get; private set; } = new DxSound(PublicFolders.SoundEffectFolder, "Pause.mp3", false);
        public static DxSound FinishSound { get; private set; } = new DxSound(PublicFolders.SoundEffectFolder, "Finish.mp3", false);
        public static DxSound GameoverSound { get; private set; } = new DxSound(PublicFolders.SoundEffectFolder, "Gameover.mp3", false);
        public static DxSound ReplayFinishSound { get; private set; } = new DxSound(PublicFolders.SoundEffectFolder, "ReplayFinish.mp3", false);
        public static DxSound NewRecordSound { get; private set; } = new DxSound(PublicFolders.SoundEffectFolder, "NewRecord.mp3", false);

        // GAME用のSE(消去関連)
        public static DxSound SingleLineSound { get; private set; } = new DxSound(PublicFolders.SoundEffectFolder, "SingleLine.mp3", false);
        public static DxSound LineBase1Sound { get; private set; } = new DxSound(PublicFolders.SoundEffectFolder, "LineBase1.mp3", false);
        public static DxSound LineBase2Sound { get; private set; } = new DxSound(PublicFolders.SoundEffectFolder, "LineBase2.mp3", false);
        public static DxSound LineSound00 { get; private set; } = new DxSound(PublicFolders.SoundEffectFolder, "Line00.mp3", false);
        public static DxSound LineSound01 { get; private set; } = new DxSound(PublicFolders.SoundEffectFolder, "Line01.mp3", false);
        public static DxSound LineSound02 { get; private set; } = new DxSound(PublicFolders.SoundEffectFolder, "Line02.mp3", false);
        public static DxSound LineSound03 { get; private set; } = new DxSound(PublicFolders.SoundEffectFolder, "Line03.mp3", false);
        public static DxSound LineSound04 { get; private set; } = new DxSound(PublicFolders.SoundEffectFolder, "Line04.mp3", false);
        public static DxSound LineSound05 { get; private set; } = new DxSound(PublicFolders.SoundEffectFolder, "Line05.mp3", false);
        public static DxSound LineSound06 { get; private set; } = new DxSound(PublicFolders.SoundEffectFolder, "Line06.mp3", false);
        public static DxSound LineSound07 { get; private set; } = new DxSound(PublicFolders.SoundEffectFolder, "Line07.mp3", false);
        public static DxSound LineSound08 { get; private set; } = new DxSound(PublicFolders.SoundEffectFolder, "Line08.mp3", false);
        public static DxSound LineSound09 { get; private set; } = new DxSound(PublicFolders.SoundEffectFolder, "Line09.mp3", false);
        public static DxSound LineSound10 { get; private set; } = new DxSound(PublicFolders.SoundEffectFolder, "Line10.mp3", false);
        public static DxSound LineSound11 { get; private set; } = new DxSound(PublicFolders.SoundEffectFolder, "Line11.mp3", false);
        public static DxSound LineSound12 { get; private set; } = new DxSound(PublicFolders.SoundEffectFolder, "Line12.mp3", false);
        public static DxSound LineSound13 { get; private set; } = new DxSound(PublicFolders.SoundEffectFolder, "Line13.mp3", false);
        public static DxSound LineSound14 { get; private set; } = new DxSound(PublicFolders.SoundEffectFolder, "Line14.mp3", false);
        public static DxSound LineSound15 { get; private set; } = new DxSound(PublicFolders.SoundEffectFolder, "Line15.mp3", false);
        /// <summary>
        /// ComboSound1 to ComboSound5 give five combo steps, followed by a separate ComboBoost
        /// sound.
        /// </summary>
        public static DxSound ComboSound1 { get; private set; } = new DxSound(PublicFolders.SoundEffectFolder, "ComboSound1.mp3", false);
        public static DxSound ComboSound2 { get; private set; } = new DxSound(PublicFolders.SoundEffectFolder, "ComboSound2.mp3", false);
        public static DxSound ComboSound3 { get; private set; } = new DxSound(PublicFolders.SoundEffectFolder, "ComboSound3.mp3", false);
        public static DxSound ComboSound4 { get; private set; } = new DxSound(PublicFolders.SoundEffectFolder, "ComboSound4.mp3", false);
        public static DxSound ComboSound5 { get; private set; } = new DxSound(PublicFolders.SoundEffectFolder, "ComboSound5.mp3", false);
        public static DxSound ComboBoostSound { get; private set; } = new DxSound(PublicFolders.SoundEffectFolder, "ComboBoost.mp3", false);

        // GAME用のSE(スキル関連)
        public static DxSound ChargeSound { get; private set; } = new DxSound(PublicFolders.SoundEffectFolder, "Charge.mp3", false);
        public static DxSound ActivationSound { get; private set; } = new DxSound(PublicFolders.SoundEffectFolder, "Activation.mp3", false);
        public static DxSound FailureSound { get; private set; } = new DxSound(PublicFolders.SoundEffectFolder, "Failure.mp3", false);
        public static DxSound NoticeSound { get; private set; } = new DxSound(PublicFolders.SoundEffectFolder, "Notice.mp3", false);

        // BGM
        public static DxSound MenuBgm { get; private set; } = new DxSound(PublicFolders.BackgroundMusicFolder, "MenuBgm.mp3", true);

        /// <summary>
        /// Frees all loaded resources at once through the library rather than by calling Release on
        /// each DxSound or DxImage.
        /// </summary>
        public static void Release()
        {
            DxString.Release();
            // DX.InitGraph deletes every graphic handle the library holds, which covers each
            // DxImage above at once. DX.InitSoundMem does the same for every sound handle.
            DX.InitGraph();
            DX.InitSoundMem();
        }
    }
}
