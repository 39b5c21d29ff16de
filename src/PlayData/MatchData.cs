namespace Kowaris_ex.PlayData {
	class MatchData {
		public long FreeMatchCount { get; set; }
		public long FreeMatchWinCount { get; set; }
		public long RoomMatchCount { get; set; }
		public long RoomMatchWinCount { get; set; }

		public void ApplyResult(bool isRoomMatch, bool isWin) {
			if (isRoomMatch) {
				long tmp = RoomMatchCount + 1;
				RoomMatchCount = tmp;
				if (isWin) {
					tmp = RoomMatchWinCount + 1;
					RoomMatchWinCount = tmp;
				}
			} else {
				long tmp = FreeMatchCount + 1;
				FreeMatchCount = tmp;
				if (isWin) {
					tmp = FreeMatchWinCount + 1;
					FreeMatchWinCount = tmp;
				}
			}
		}
	}
}
