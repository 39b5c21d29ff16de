/*
 * Counts matches and wins separately for free and room matches; ApplyResult adds one match, and
 * one win when won, to the chosen pair.
 */
namespace Kowaris_ex.PlayData {
	class MatchData {
		public long FreeMatchCount { get; set; }
		public long FreeMatchWinCount { get; set; }
		public long RoomMatchCount { get; set; }
		public long RoomMatchWinCount { get; set; }

		public void ApplyResult(bool isRoomMatch, bool isWin) {
			if (isRoomMatch) {
				RoomMatchCount++;
				if (isWin) {
					RoomMatchWinCount++;
				}
			} else {
				FreeMatchCount++;
				if (isWin) {
					FreeMatchWinCount++;
				}
			}
		}
	}
}
