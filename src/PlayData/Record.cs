/*
 * Owns the single MainData instance in Data and moves it between memory and Save.dat in the user
 * data folder, as JSON passed through Encrypt. Load must succeed before anything reads Data; a
 * false result means the user chose not to continue. Save writes the file and by default refreshes
 * trophies for the trophy notice, so InitTrophyNotice must run first. Clear resets progress but
 * keeps the Id.
 */
using Kowaris_ex.Game;
using Kowaris_ex.PlayData.Ranking;
using Kowaris_ex.PlayData.TrophyData;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace Kowaris_ex.PlayData {
	static class Record {
		static readonly string SaveDataFile = Path.Combine(Kowaris_ex.PublicFolders.UserDataFolder, "Save.dat");
		/// <summary>
		/// Members at their default value and null members are left out of the written JSON.
		/// </summary>
		static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings() {
			DefaultValueHandling = DefaultValueHandling.Ignore,
			NullValueHandling = NullValueHandling.Ignore,
			Formatting = Formatting.None,
		};

		public static MainData Data { get; set; }

		public static bool Load() {
			Version version = Assembly.GetExecutingAssembly().GetName().Version;
			try {
				if (File.Exists(SaveDataFile)) {
					string jsonData = File.ReadAllText(SaveDataFile);
					// An empty file yields a fresh MainData and returns right away, skipping the
					// Id and version stamping below.
					if (jsonData.Length == 0) {
						Data = new MainData();
						return true;
					}

					MainData loadData = JsonConvert.DeserializeObject<MainData>(Encrypt.DecryptString(jsonData), JsonSettings);
					// Assigns a new Id when the loaded data has none or only whitespace.
					if (string.IsNullOrWhiteSpace(loadData.Id)) {
						loadData.Id = Guid.NewGuid().ToString();
					}
					// The user is asked only when the running assembly's version compares lower
					// than the saved VersionInfo. Declining returns false without assigning Data.
					if ((version.CompareTo(loadData.VersionInfo) < 0)
						&& (MessageBox.Show("セーブデータの内容がこのバージョンより新しいバージョンのデータです。\n" +
						"このまま続行するとデータの一部が失われる可能性がありますがよろしいですか？",
						Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)) {
						return false;
					}
					Data = loadData;
				} else {
					Data = new MainData {
						Id = Guid.NewGuid().ToString(),
					};
				}
				// Both loaded and new data are stamped with the running version, so the next Save
				// records it.
				Data.VersionValue = version.ToString();
				return true;
			} catch (Exception e) when ((e is IOException) || (e is UnauthorizedAccessException) || (e is PathTooLongException) || (e is NotSupportedException) || (e is System.Security.SecurityException) || (e is JsonReaderException) || (e is JsonSerializationException)) {
				if (MessageBox.Show("セーブデータの読み込みに失敗しました。\n続行しますか？\n" + e.Message,
						Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes) {
					Data = new MainData {
						Id = Guid.NewGuid().ToString(),
						VersionValue = version.ToString(),
					};
					return true;
				}
				return false;
			}
		}

		public static bool Save() {
			 return Save(true);
		}

		public static bool Save(bool isTrophyUpdate) {
			// Serialization runs outside the try, so its exceptions do not reach the error dialog.
			// The trophy refresh runs only after the file write succeeds.
			string jsonData = JsonConvert.SerializeObject(Data, JsonSettings);
			try {
				string encryptedJsonData = Encrypt.EncryptString(jsonData);
				File.WriteAllText(SaveDataFile, encryptedJsonData);
				if(isTrophyUpdate) {
					TrophyDetails[] details = Trophy.Update();
					Notice.SetTrophy(details);
				}
				return true;
			} catch (Exception e) when ((e is IOException) || (e is UnauthorizedAccessException) || (e is PathTooLongException) || (e is NotSupportedException) || (e is System.Security.SecurityException)) {
				MessageBox.Show("セーブデータの保存に失敗しました。\n" + e.Message,
					Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}
		}

		public static void RepostRankingData() {
			// Mode and Option are JsonIgnore on GameData, so stored records come back from the
			// file without them; they are set here before posting.
			Data.ScoreAttack.HighScore1Minute.Mode  = GameMode.ScoreAttack;
			Data.ScoreAttack.HighScore1Minute.Option  = 1;
			Data.ScoreAttack.HighScore3Minutes.Mode = GameMode.ScoreAttack;
			Data.ScoreAttack.HighScore3Minutes.Option = 3;
			Data.ScoreAttack.HighScore10Minutes.Mode = GameMode.ScoreAttack;
			Data.ScoreAttack.HighScore10Minutes.Option = 10;
			Data.LineMarathon.HighScore50Lines.Mode = GameMode.LineMarathon;
			Data.LineMarathon.HighScore50Lines.Option = 50;
			Data.LineMarathon.HighScore300Lines.Mode = GameMode.LineMarathon;
			Data.LineMarathon.HighScore300Lines.Option = 300;
			Data.LineMarathon.HighScore1000Lines.Mode = GameMode.LineMarathon;
			Data.LineMarathon.HighScore1000Lines.Option = 1000;
			Data.Endless.HighScoreScoreAttack.Mode = GameMode.Endless;
			Data.Endless.HighScoreScoreAttack.Option = GameMode.ScoreAttack;
			Data.Endless.HighScoreLineMarathon.Mode = GameMode.Endless;
			Data.Endless.HighScoreLineMarathon.Option = GameMode.LineMarathon;
			Data.Endless.HighScoreComboSurvival.Mode = GameMode.ComboSurvival;
			Kowaris_ex.PlayData.Ranking.OnlineRanking.PostData(
				Data.ScoreAttack.HighScore1Minute, 
				Data.ScoreAttack.HighScore3Minutes, 
				Data.ScoreAttack.HighScore10Minutes,
				Data.LineMarathon.HighScore50Lines, 
				Data.LineMarathon.HighScore300Lines, 
				Data.LineMarathon.HighScore1000Lines,
				Data.Endless.HighScoreScoreAttack,
				Data.Endless.HighScoreLineMarathon,
				Data.Endless.HighScoreComboSurvival
				);
		}

		/// <summary>
		/// Assigned only by InitTrophyNotice; drawing, removing and trophy-updating saves all
		/// dereference it.
		/// </summary>
		private static TrophyNotice Notice;
		public static void InitTrophyNotice() {
			Notice = new TrophyNotice();
		}
		public static void DrawTrophyNotice() {
			Notice.Draw();
		}
		public static void RemoveTrophyNotice() {
			Notice.SetTrophy(null);
		}

		public static void Clear() {
			Version version = Assembly.GetExecutingAssembly().GetName().Version;
			string id = Data.Id;
			// Rebuilds Data with only the Id, the current version and a StartupCount of 1. It then
			// saves with trophy updates before reinitializing trophies.
			Data = new MainData {
				Id = id,
				VersionValue = version.ToString(),
				StartupCount = 1,
			};
			Save();
			Kowaris_ex.PlayData.TrophyData.Trophy.Init();
		}
	}
}
