/*
 * Keeps line-marathon records for the 50, 300 and 1000 line targets: the best run for each, clear
 * counts, the fastest no-rotation clear time and the fewest minos in a clear. ApplyResult routes a
 * finished run to its target and updates those stats. It then asks CheckNewRecordData whether the
 * run outranks the stored best, and only then replaces it and returns its display string through
 * the ref argument.
 */
using Kowaris_ex.Game;

namespace Kowaris_ex.PlayData {
	class LineMarathonData {
		#region ハイスコア50ライン
		public GameData HighScore50Lines { get; set; } = new GameData();
		#endregion

		#region ハイスコア300ライン
		public GameData HighScore300Lines { get; set; } = new GameData();
		#endregion

		#region ハイスコア1000ライン
		public GameData HighScore1000Lines { get; set; } = new GameData();
		#endregion

		#region クリア回数50ライン
		public long ClearCount50Lines { get; set; }
		#endregion

		#region クリア回数300ライン
		public long ClearCount300Lines { get; set; }
		#endregion

		#region クリア回数1000ライン
		public long ClearCount1000Lines { get; set; }
		#endregion

		#region 無回転ハイスコア50ライン
		public long NoRotateHighScore50Lines { get; set; }
		#endregion

		#region 無回転ハイスコア300ライン
		public long NoRotateHighScore300Lines { get; set; }
		#endregion

		#region 無回転ハイスコア1000ライン
		public long NoRotateHighScore1000Lines { get; set; }
		#endregion

		#region Nミノ少ないプレイ50ライン
		/// <summary>
		/// -1 means no clear yet, so the first clear always sets it; after that only a smaller
		/// TotalMino replaces it.
		/// </summary>
		public long FewMino50Lines { get; set; } = -1;
		#endregion

		#region Nミノ少ないプレイ300ライン
		public long FewMino300Lines { get; set; } = -1;
		#endregion

		#region Nミノ少ないプレイ1000ライン
		public long FewMino1000Lines { get; set; } = -1;
		#endregion

		#region ハイスコア50Linesの表示文字列
		public string HighScore50LinesString {
			get {
				return GetHighScoreString(50);
			}
		}
		#endregion

		#region ハイスコア300Linesの表示文字列
		public string HighScore300LinesString {
			get {
				return GetHighScoreString(300);
			}
		}
		#endregion

		#region ハイスコア1000Linesの表示文字列
		public string HighScore1000LinesString {
			get {
				return GetHighScoreString(1000);
			}
		}
		#endregion


		/// <summary>
		/// ハイスコア表示用文字列を取得
		/// </summary>
		/// <param name="line"></param>
		/// <returns></returns>
		public string GetHighScoreString(int line) {
			GameData data;
			switch (line) {
				case 50: {
						data = HighScore50Lines;
						break;
					}
				case 300: {
						data = HighScore300Lines;
						break;
					}
				case 1000: {
						data = HighScore1000Lines;
						break;
					}
				default: {
						return "";
					}
			}

			// A null entry and an unfinished run both show a line count: a run with 42 of 50 lines
			// shows "42 Lines". A run reaching 50 shows its ClearTime as
			// hours:minutes:seconds.milliseconds.
			if (data == null) {
				return "0 Lines";
			} else if (data.Lines < line) {
				return string.Format("{0} Lines", data.Lines);
			} else {
				System.TimeSpan ts = System.TimeSpan.FromMilliseconds(data.ClearTime);
				return string.Format("{0:D2}:{1:D2}:{2:D2}.{3:D3}", (int)ts.TotalHours, ts.Minutes, ts.Seconds, ts.Milliseconds);
			}
		}

		/// <summary>
		/// リザルトを反映
		/// </summary>
		/// <param name="line"></param>
		/// <param name="newData"></param>
		/// <param name="highScore"></param>
		/// <returns></returns>
		public bool ApplyResult(int line, GameData newData, ref string highScore) {
			// A run clears when it reaches at least the target line count. Any other target value
			// matches no case below, so the method returns false with nothing changed.
			bool isClear = (line <= newData.Lines);
			switch (line) {
				case 50: {
						if (isClear) {
							ClearCount50Lines++;

							if (newData.RotateCount == 0) {
								// 0 stands for no recorded no-rotation clear, so the first such
								// clear always sets it; after that only a shorter ClearTime
								// replaces it.
								if ((NoRotateHighScore50Lines == 0) || (newData.ClearTime < NoRotateHighScore50Lines)) {
									NoRotateHighScore50Lines = newData.ClearTime;
								}
							}

							if ((FewMino50Lines == -1) || (newData.TotalMino < FewMino50Lines)) {
								FewMino50Lines = newData.TotalMino;
							}
						}
						// Clear counts and side records above update even when the run is not a
						// new best. A new best stores the same GameData instance, not a copy, and
						// the returned string is built from it.
						if (CheckNewRecordData(line, HighScore50Lines, newData)) {
							HighScore50Lines = newData;
							highScore = HighScore50LinesString;
							return true;
						}
						break;
					}
				case 300: {
						if (isClear) {
							ClearCount300Lines++;

							if (newData.RotateCount == 0) {
								if ((NoRotateHighScore300Lines == 0) || (newData.ClearTime < NoRotateHighScore300Lines)) {
									NoRotateHighScore300Lines = newData.ClearTime;
								}
							}

							if ((FewMino300Lines == -1) || (newData.TotalMino < FewMino300Lines)) {
								FewMino300Lines = newData.TotalMino;
							}
						}
						if (CheckNewRecordData(line, HighScore300Lines, newData)) {
							HighScore300Lines = newData;
							highScore = HighScore300LinesString;
							return true;
						}
						break;
					}
				case 1000: {
						if (isClear) {
							ClearCount1000Lines++;

							if (newData.RotateCount == 0) {
								if ((NoRotateHighScore1000Lines == 0) || (newData.ClearTime < NoRotateHighScore1000Lines)) {
									NoRotateHighScore1000Lines = newData.ClearTime;
								}
							}

							if ((FewMino1000Lines == -1) || (newData.TotalMino < FewMino1000Lines)) {
								FewMino1000Lines = newData.TotalMino;
							}
						}
						if (CheckNewRecordData(line, HighScore1000Lines, newData)) {
							HighScore1000Lines = newData;
							highScore = HighScore1000LinesString;
							return true;
						}
						break;
					}
			}

			return false;
		}

		/// <summary>
		/// 新記録データか確認
		/// </summary>
		/// <param name="line"></param>
		/// <param name="rankData"></param>
		/// <param name="newData"></param>
		/// <returns></returns>
		private static bool CheckNewRecordData(int line, GameData rankData, GameData newData) {
			// Ranking order: a run that reached the target beats one that did not. Between cleared
			// runs the lower ClearTime wins, with ties going to more lines, then to a higher
			// score. An uncleared run can only replace an uncleared record, and needs more lines
			// or equal lines with a higher score. For a 50 line target, stored 40 lines at 4000
			// against new 40 lines at 5000 gives true.
			if (rankData == null) {
				return true;
			}
			if (line <= newData.Lines) {
				if (rankData.Lines < line) {
					return true;
				} else if (newData.ClearTime < rankData.ClearTime) {
					return true;
				} else if (newData.ClearTime == rankData.ClearTime) {
					if (rankData.Lines < newData.Lines) {
						return true;
					} else if ((rankData.Lines == newData.Lines) && (rankData.Score < newData.Score)) {
						return true;
					}
				}
			} else {
				if (rankData.Lines < line) {
					if (rankData.Lines < newData.Lines) {
						return true;
					} else if ((rankData.Lines == newData.Lines) && (rankData.Score < newData.Score)) {
						return true;
					}
				}
			}
			return false;
		}
	}
}
