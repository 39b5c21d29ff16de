/*
 * Holds the statistics of one play, or totals summed over many plays, and derives formatted rates
 * from them. Properties marked JsonIgnore are not written to the save JSON. UpdateRecord folds a
 * finished play into a running record, summing counters and keeping maxima.
 * UpdateRecordForTrainingData merges only the summed counters. Each rate property returns "-" when
 * its divisor is zero rather than dividing by zero.
 */
using Kowaris_ex.Game;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Kowaris_ex.PlayData {
	class GameData {
		[JsonIgnore]
		const long MillisecondsPerMinute = 60 * 1000;

		#region プレイヤー名
		[JsonIgnore]
		public string PlayerName { get; set; }
		#endregion

		#region ゲームモード
		[JsonIgnore]
		public Game.GameMode Mode { get; set; }
		#endregion

		#region モードオプション
		[JsonIgnore]
		public object Option { get; set; }
		#endregion

		#region 開始日時
		public DateTime GameStartDateTime { get; set; }
		#endregion

		#region プレイ時間
		/// <summary>
		/// Stored in milliseconds; the time strings and per-minute rates all read it that way.
		/// </summary>
		public long PlayTime { get; set; }
		[JsonIgnore]
		public string PlayTimeString {
			get {
				TimeSpan ts = TimeSpan.FromMilliseconds(PlayTime);
				// Hours come from TotalHours, so they keep counting past a day instead of
				// wrapping: 90061001 ms gives 25:01:01.001.
				return string.Format("{0:D2}:{1:D2}:{2:D2}.{3:D3}", (int)ts.TotalHours, ts.Minutes, ts.Seconds, ts.Milliseconds);
			}
		}
		#endregion

		#region 定められた条件を満たして完了するまでにかかった時間
		public long ClearTime { get; set; }
		[JsonIgnore]
		public string ClearTimeString {
			get {
				TimeSpan ts = TimeSpan.FromMilliseconds(ClearTime);
				return string.Format("{0:D2}:{1:D2}:{2:D2}.{3:D3}", (int)ts.TotalHours, ts.Minutes, ts.Seconds, ts.Milliseconds);
			}
		}
		#endregion

		#region 獲得スコア
		public long Score { get; set; }
		#endregion

		#region 消去ライン数
		public long Lines { get; set; }
		#endregion

		#region 最大コンボ数
		public long MaxCombos { get; set; }
		#endregion

		#region 10コンボ以上、20コンボ以上、30コンボ以上の回数
		public long Combo10Count { get; set; }
		public long Combo20Count { get; set; }
		public long Combo30Count { get; set; }
		#endregion

		#region 合計連鎖数
		public long TotalChain { get; set; }
		#endregion

		#region 最大連鎖数
		public long MaxChain { get; set; }
		#endregion

		#region 合計ミノ数
		public long TotalMino { get; set; }
		#endregion

		#region 消えたブロック数
		public long CrushBlock { get; set; }
		#endregion

		#region ライン消去に含まれたブロック数
		public long LineIncludeBlock { get; set; }
		#endregion

		#region 回転回数
		public long RotateCount { get; set; }
		#endregion

		#region 無回転で出した最大コンボ数
		public long NoRotateMaxCombos { get; set; }
		#endregion

		#region Nミノ少ないプレイで出したコンボ数
		/// <summary>
		/// -1 marks no value yet; UpdateRecord treats it as unset and otherwise keeps the smaller
		/// count.
		/// </summary>
		public long FewMinoCombos { get; set; } = -1;
		#endregion

		#region スピードなら途中経過
		[JsonIgnore]
		public long SpeedLines { get; set; }
		#endregion

		#region 出現ミノ種
		public HashSet<MinoType> AppearedMinos { get; set; } = new HashSet<MinoType>();
		#endregion

		#region スコア/分
		[JsonIgnore]
		public string ScorePerMinute {
			get {
				if (PlayTime == 0) {
					return "-";
				} else {
					// The float cast turns milliseconds into fractional minutes before dividing;
					// for Score 3000 and PlayTime 90000 that is 3000 / 1.5 = 2000.000.
					float val = Score / (PlayTime / (float)MillisecondsPerMinute);
					return string.Format("{0:f3}", val);
				}
			}
		}
		#endregion

		#region スコア/ミノ
		[JsonIgnore]
		public string ScorePerMino {
			get {
				if (TotalMino == 0) {
					return "-";
				} else {
					// Casting the divisor makes this float division, so 7 points over 2 minos
					// gives 3.500 rather than a truncated 3.
					return string.Format("{0:f3}", Score / (float)TotalMino);
				}
			}
		}
		#endregion

		#region ライン/分
		[JsonIgnore]
		public string LinePerMinute {
			get {
				if (PlayTime == 0) {
					return "-";
				} else {
					float val = Lines / (PlayTime / (float)MillisecondsPerMinute);
					return string.Format("{0:f3}", val);
				}
			}
		}
		#endregion

		#region ライン/ミノ
		[JsonIgnore]
		public string LinePerMino {
			get {
				if (TotalMino == 0) {
					return "-";
				} else {
					return string.Format("{0:f3}", Lines / (float)TotalMino);
				}
			}
		}
		#endregion

		#region ミノ/分
		[JsonIgnore]
		public string MinoPerMinute {
			get {
				if (PlayTime == 0) {
					return "-";
				} else {
					float val = TotalMino / (PlayTime / (float)MillisecondsPerMinute);
					return string.Format("{0:f3}", val);
				}
			}
		}
		#endregion

		#region 消えたブロック数/ミノ
		[JsonIgnore]
		public string CrushPerMino {
			get {
				if (TotalMino == 0) {
					return "-";
				} else {
					return string.Format("{0:f3}", CrushBlock / (float)TotalMino);
				}
			}
		}
		#endregion

		#region ライン消去に含まれたブロック数/ライン
		[JsonIgnore]
		public string LineIncludePerLine {
			get {
				if (Lines == 0) {
					return "-";
				} else {
					return string.Format("{0:f3}", LineIncludeBlock / (float)Lines);
				}
			}
		}
		#endregion

		/// <summary>
		/// Sums the additive counters and time, and keeps the larger of MaxCombos, MaxChain and
		/// NoRotateMaxCombos. It also merges the seen mino types. ClearTime, RotateCount and
		/// GameStartDateTime are left as they are.
		/// </summary>
		public void UpdateRecord(GameData newData) {
			PlayTime += newData.PlayTime;
			Score += newData.Score;
			Lines += newData.Lines;
			if (MaxCombos < newData.MaxCombos) {
				MaxCombos = newData.MaxCombos;
			}
			Combo10Count += newData.Combo10Count;
			Combo20Count += newData.Combo20Count;
			Combo30Count += newData.Combo30Count;
			TotalChain += newData.TotalChain;
			if (MaxChain < newData.MaxChain) {
				MaxChain = newData.MaxChain;
			}
			TotalMino += newData.TotalMino;
			CrushBlock += newData.CrushBlock;
			LineIncludeBlock += newData.LineIncludeBlock;
			if (NoRotateMaxCombos < newData.NoRotateMaxCombos) {
				NoRotateMaxCombos = newData.NoRotateMaxCombos;
			}
			// A -1 in newData adds nothing. Otherwise it replaces an unset -1 here or any larger
			// stored count, so the smallest known value survives.
			if (newData.FewMinoCombos != -1) {
				if ((FewMinoCombos == -1) || (newData.FewMinoCombos < FewMinoCombos)) {
					FewMinoCombos = newData.FewMinoCombos;
				}
			}
			// Set union, so a type seen in several plays is kept once.
			AppearedMinos.UnionWith(newData.AppearedMinos);
		}

		/// <summary>
		/// Unlike UpdateRecord, merges only the summed totals and seen types; maxima,
		/// combo-threshold counts and FewMinoCombos stay untouched.
		/// </summary>
		public void UpdateRecordForTrainingData(GameData newData) {
			PlayTime += newData.PlayTime;
			Score += newData.Score;
			Lines += newData.Lines;
			TotalChain += newData.TotalChain;
			TotalMino += newData.TotalMino;
			CrushBlock += newData.CrushBlock;
			LineIncludeBlock += newData.LineIncludeBlock;
			AppearedMinos.UnionWith(newData.AppearedMinos);
		}
	}
}
