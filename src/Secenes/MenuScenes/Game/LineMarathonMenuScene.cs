/*
 * Menu for the line marathon mode, offering 50, 300 and 1000 lines plus a back entry. SetHighScore
 * maps the selected index to the stored record's text and details. CloseScene first honours the
 * tutorial and page flags, then starts a game with the chosen line count or goes back to the game
 * menu.
 */
using Kowaris_ex.DxUtility;
using Kowaris_ex.Game;
using Kowaris_ex.PlayData;
using Kowaris_ex.Secenes.MenuScenes.Help.HelpContent;

namespace Kowaris_ex.Secenes.MenuScenes.Game
{
	/// <summary>
	/// ラインマラソンのシーンを表します。
	/// </summary>
	internal class LineMarathonMenuScene : BaseGameMenuScene
	{
		protected override string[] MenuItemTexts { get; set; } = { "50 Lines", "300 Lines", "1000 Lines", "戻る" };
		protected override DxImage BackImage { get; set; } = DxResources.BlueBackImage.Clone();
		protected override DxImage MenuTitleImage { get; set; } = DxResources.BlueMenuImage.Clone();
		protected override DxString MenuTitleText { get; set; } = new DxString("ラインマラソン", DxStringSize.Default);

		public LineMarathonMenuScene() : this(0) { }

		public LineMarathonMenuScene(int selectedIndex) : base(selectedIndex)
		{
			SetHighScore();
		}

		protected override void SetHighScore()
		{
			switch(SelectedIndex)
			{
				case 0:
					HighScoreValue = Record.Data.LineMarathon.HighScore50LinesString;
					SetHighScoreData(Record.Data.LineMarathon.HighScore50Lines);
					break;
				case 1:
					HighScoreValue = Record.Data.LineMarathon.HighScore300LinesString;
					SetHighScoreData(Record.Data.LineMarathon.HighScore300Lines);
					break;
				case 2:
					HighScoreValue = Record.Data.LineMarathon.HighScore1000LinesString;
					SetHighScoreData(Record.Data.LineMarathon.HighScore1000Lines);
					break;
				// The back entry has no record, so the panel shows dashes and the details view
				// keeps its earlier data, which cannot be opened from this entry anyway.
				default:
					HighScoreValue = "---";
					break;
			}
		}
		public override void CloseScene()
		{
			if(IsTutorial)
			{
				NextScene = new HelpLineMarathonScene(true);
				return;
			}
			// The page keys lead to the score attack menu on the left and the endless menu on the
			// right.
			if(IsLeftPage)
			{
				NextScene = new ScoreAttackMenuScene();
				return;
			}
			if(IsRightPage)
			{
				NextScene = new EndlessMenuScene();
				return;
			}

			switch(SelectedIndex)
			{
				case 0:
					// The number passed with the mode is the line count shown in the menu text.
					NextScene = new GameScene(GameMode.LineMarathon, 50);
					break;
				case 1:
					NextScene = new GameScene(GameMode.LineMarathon, 300);
					break;
				case 2:
					NextScene = new GameScene(GameMode.LineMarathon, 1000);
					break;
				default:
					NextScene = new GameMenuScene(GameMenuScene.LineMarathonIndex);
					// Returning here skips the music stop, so the menu music keeps playing into
					// the game menu, which is reopened with this mode selected.
					return;
			}
			MenuBackgroundMusic.Stop();
		}
	}
}
