/*
 * Keeps score-attack records for the 1, 3 and 10 minute limits: the best run for each, how often
 * each limit was played out, and the best score without rotation. ApplyResult maps a finished run
 * to its limit and updates these. GetHighScoreString renders a stored best as its score in points.
 */
using Kowaris_ex.Game;
using Newtonsoft.Json;

namespace Kowaris_ex.PlayData {
	class ScoreAttackData {
		#region ハイスコア1分
		public GameData HighScore1Minute { get; set; } = new GameData();
		#endregion

		#region ハイスコア3分
		public GameData HighScore3Minutes { get; set; } = new GameData();
		#endregion

		#region ハイスコア10分
		public GameData HighScore10Minutes { get; set; } = new GameData();
		#endregion

		#region クリア回数1分
		public long ClearCount1Minute { get; set; }
		#endregion

		#region クリア回数3分
		public long ClearCount3Minutes { get; set; }
		#endregion

		#region クリア回数10分
		public long ClearCount10Minutes { get; set; }
		#endregion

		#region 無回転ハイスコア1分
		public long NoRotateHighScore1Minute { get; set; }
		#endregion

		#region 無回転ハイスコア3分
		public long NoRotateHighScore3Minutes { get; set; }
		#endregion

		#region 無回転ハイスコア10分
		public long NoRotateHighScore10Minutes { get; set; }
		#endregion

		#region ハイスコア1分のスコア
		[JsonIgnore]
		public string HighScore1MinuteString {
			get {
				return GetHighScoreString(1);
			}
		}
		#endregion

		#region ハイスコア3分のスコア
		[JsonIgnore]
		public string HighScore3MinutesString {
			get {
				return GetHighScoreString(3);
			}
		}
		#endregion

		#region ハイスコア10分のスコア
		[JsonIgnore]
		public string HighScore10MinutesString {
			get {
				return GetHighScoreString(10);
			}
		}
		#endregion

		/// <summary>
		/// ハイスコア表示用文字列を取得
		/// </summary>
		/// <param name="minute"></param>
		/// <returns></returns>
		public string GetHighScoreString(int minute) {
			GameData data;
			switch (minute) {
				case 1: {
						data = HighScore1Minute;
						break;
					}
				case 3: {
						data = HighScore3Minutes;
						break;
					}
				case 10: {
						data = HighScore10Minutes;
						break;
					}
				default: {
						return "";
					}
			}

			// An unsupported limit returns an empty string above; a null record shows as "0 pt".
			return string.Format("{0} pt", data?.Score ?? 0);
		}

		/// <summary>
		/// リザルトを反映
		/// </summary>
		/// <param name="minute"></param>
		/// <param name="newData"></param>
		/// <param name="highScore"></param>
		/// <returns></returns>
		public bool ApplyResult(int minute, GameData newData, ref string highScore) {
			// The limit is in milliseconds, so 3 minutes gives 180000. A run counts as cleared
			// once its PlayTime reaches the limit, and its ClearTime is then set to the limit on
			// the caller's object.
			long timeLimit = minute * 60000;
			bool isClear = (timeLimit <= newData.PlayTime);
			if (isClear) {
				newData.ClearTime = timeLimit;
			}
			// Other minute values match no case, so only ClearTime may have changed before false
			// is returned.
			switch (minute) {
				case 1: {
						if (isClear) {
							ClearCount1Minute++;
						}
						// Unlike line marathon, the no-rotation record here is a score, so higher
						// wins and 0 is the starting floor.
						if ((newData.RotateCount == 0) && (NoRotateHighScore1Minute < newData.Score)) {
							NoRotateHighScore1Minute = newData.Score;
						}
						// Only a strictly higher score replaces the stored run, so a tie keeps the
						// older record. The new GameData instance is stored as is, and the display
						// string comes from it.
						if ((HighScore1Minute == null) || (HighScore1Minute.Score < newData.Score)) {
							HighScore1Minute = newData;
							highScore = HighScore1MinuteString;
							return true;
						}
						break;
					}
				case 3: {
						if (isClear) {
							ClearCount3Minutes++;
						}
						if ((newData.RotateCount == 0) && (NoRotateHighScore3Minutes < newData.Score)) {
							NoRotateHighScore3Minutes = newData.Score;
						}
						if ((HighScore3Minutes == null) || (HighScore3Minutes.Score < newData.Score)) {
							HighScore3Minutes = newData;
							highScore = HighScore3MinutesString;
							return true;
						}
						break;
					}
				case 10: {
						if (isClear) {
							ClearCount10Minutes++;
						}
						if ((newData.RotateCount == 0) && (NoRotateHighScore10Minutes < newData.Score)) {
							NoRotateHighScore10Minutes = newData.Score;
						}
						if ((HighScore10Minutes == null) || (HighScore10Minutes.Score < newData.Score)) {
							HighScore10Minutes = newData;
							highScore = HighScore10MinutesString;
							return true;
						}
						break;
					}
			}

			return false;
		}
	}
}
