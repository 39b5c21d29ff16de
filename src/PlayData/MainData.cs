/*
 * Holds the whole play record as one Json-serialized object: an id, a version string, startup
 * counters and timestamps, and one sub-record per game mode plus a running total. The static
 * StartupDateTime is taken once when the type initializes, so every MainData created afterwards
 * seeds FirstStartup with that same moment.
 */
using System;
using System.ComponentModel;
using Newtonsoft.Json;

namespace Kowaris_ex.PlayData
{
  /// <summary>
  /// プレイ記録全体を保持するクラス
  /// </summary>
  internal class MainData
	{

#pragma warning disable IDE1006 // 命名スタイル
    public MainData() { }
#pragma warning restore IDE1006 // 命名スタイル

    [JsonProperty("Id")]
    public string Id { get; set; }

    [JsonProperty("Version")]
    public string VersionValue { get; set; }

    /// <summary>
    /// Version.Parse throws when VersionValue is null or not a valid version string, so read this
    /// only after a version has been set.
    /// </summary>
    [JsonIgnore]
    public Version VersionInfo
    {
      get { return Version.Parse(this.VersionValue); }
    }

    public long StartupCount { get; set; } = 0;

    [DefaultValue(typeof(DateTime), "2000/01/01")]
    public DateTime FirstStartup { get; set; } = StartupDateTime;

    [JsonIgnore]
    public string FirstStartupString { get { return this.FirstStartup.ToString("yyyy/MM/dd HH:mm:ss"); } }

    [JsonIgnore]
    public readonly static DateTime DefaultDateTime = new DateTime(2000, 1, 1, 0, 0, 0);

    [DefaultValue(typeof(DateTime), "2000/01/01")]
    public DateTime RecentStartup { get; set; } = DefaultDateTime;

    [JsonIgnore]
    public string RecentStartupString
    {
      get
      {
        // A RecentStartup still equal to DefaultDateTime means no recent startup was recorded, and
        // it is shown as a dash.
        return (this.RecentStartup.Equals(DefaultDateTime)) ? @"-" : this.RecentStartup.ToString("yyyy/MM/dd HH:mm:ss");
      }
    }

    [JsonIgnore]
    public static DateTime StartupDateTime { get; set; } = DateTime.Now;

    public ScoreAttackData ScoreAttack { get; set; } = new ScoreAttackData();

    public LineMarathonData LineMarathon { get; set; } = new LineMarathonData();

    public EndlessData Endless { get; set; } = new EndlessData();

    public TrainingData Training { get; set; } = new TrainingData();

    public MissionData Mission { get; set; } = new MissionData();

    public CpuMatchData CpuMatch { get; set; } = new CpuMatchData();

    public MatchData Match { get; set; } = new MatchData();

    public GameData TotalRecord { get; set; } = new GameData();
  }
}
