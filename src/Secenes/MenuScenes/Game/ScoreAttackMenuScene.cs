/*
 * Menu for the score attack mode, offering 1, 3 and 10 minutes plus a back entry. SetHighScore
 * maps the selected index to the matching stored record's text and details. CloseScene honours the
 * tutorial and page flags first, then starts a timed game or goes back to the game menu.
 */
using Kowaris_ex.DxUtility;
using Kowaris_ex.Game;
using Kowaris_ex.PlayData;
using Kowaris_ex.Secenes.MenuScenes.Help.HelpContent;

namespace Kowaris_ex.Secenes.MenuScenes.Game
{
	/// <summary>
	/// スコアアタックのシーンを表します。
	/// </summary>
	internal class ScoreAttackMenuScene : BaseGameMenuScene
	{
		protected override string[] MenuItemTexts { get; set; } = { "1 分", "3 分", "10 分", "戻る" };
		protected override DxImage BackImage { get; set; } = DxResources.GreenBackImage.Clone();
		protected override DxImage MenuTitleImage { get; set; } = DxResources.GreenMenuImage.Clone();
		protected override DxString MenuTitleText { get; set; } = new DxString("スコアアタック", DxStringSize.Default);

		public ScoreAttackMenuScene() : this(0) { }
		public ScoreAttackMenuScene(int selectedIndex) : base(selectedIndex)
		{
			SetHighScore();
		}

		protected override void SetHighScore()
		{
			switch(SelectedIndex)
			{
				case 0:
					HighScoreValue = Record.Data.ScoreAttack.HighScore1MinuteString;
					SetHighScoreData(Record.Data.ScoreAttack.HighScore1Minute);
					break;
				case 1:
					HighScoreValue = Record.Data.ScoreAttack.HighScore3MinutesString;
					SetHighScoreData(Record.Data.ScoreAttack.HighScore3Minutes);
					break;
				case 2:
					HighScoreValue = Record.Data.ScoreAttack.HighScore10MinutesString;
					SetHighScoreData(Record.Data.ScoreAttack.HighScore10Minutes);
					break;
				// The back entry has no record, so the panel shows dashes and the details view is
				// left as it was.
				default:
					HighScoreValue = "---";
					break;
			}
		}
		public override void CloseScene()
		{
			if(IsTutorial)
			{
				NextScene = new HelpScoreAttackScene(true);
				return;
			}
			// The page keys lead to the CPU match menu on the left and the line marathon menu on
			// the right, which sends its own left page key back here.
			if(IsLeftPage)
			{
				NextScene = new CpuMatchMenuScene();
				return;
			}
			if(IsRightPage)
			{
				NextScene = new LineMarathonMenuScene();
				return;
			}

			switch(SelectedIndex)
			{
				case 0:
					// The number passed with the mode is the minute count shown in the menu text.
					NextScene = new GameScene(GameMode.ScoreAttack, 1);
					break;
				case 1:
					NextScene = new GameScene(GameMode.ScoreAttack, 3);
					break;
				case 2:
					NextScene = new GameScene(GameMode.ScoreAttack, 10);
					break;
				default:
					NextScene = new GameMenuScene(GameMenuScene.ScoreAttackIndex);
					// Returning here skips the music stop, so the menu music keeps playing into
					// the game menu, which is reopened with this mode selected.
					return;
			}
			MenuBackgroundMusic.Stop();
		}
	}
}
