/*
 * Turns the saved play record into trophy progress and reports which trophies went up. Two static
 * instances share the same trophy definitions: Data follows the current record, while BeforeData
 * keeps the state from the last Init or Update. Load pulls each counter from Record.Data into its
 * trophy entry, and GetTrophies lists the entries in a fixed order. Update reloads Data, pairs
 * both lists by index to collect the raised entries, then reloads BeforeData so the next call
 * compares against this point.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Tracing;
using System.Linq;
using Kowaris_ex.PlayData.Missions;

namespace Kowaris_ex.PlayData.TrophyData
{
  internal class Trophy
  {
    /// <summary>
    /// Reloaded on every Update, and the instance that GetTrophyDetails exposes.
    /// </summary>
    private static readonly Trophy Data = new Trophy();
    /// <summary>
    /// Trails Data by one Update and is read only for comparison.
    /// </summary>
    private static readonly Trophy BeforeData = new Trophy();

    /// <summary>
    /// Both snapshots load from the same record here, so the first Update reports only progress
    /// made after this call.
    /// </summary>
    public static void Init()
    {
      Data.Load();
      BeforeData.Load();
    }

    private void Load()
    {
      // Load reads only Record.Data, so its results depend on that record being current when Init
      // or Update runs.
      GameData gameData = Record.Data.TotalRecord;
      // PlayTime is in milliseconds; the cast of TotalHours truncates, so 5,400,000 ms (1.5 hours)
      // counts as 1 hour against the hour thresholds.
      TimeSpan playTime = TimeSpan.FromMilliseconds(gameData.PlayTime);
      this.TotalPlayTime.SetTrophy((long)playTime.TotalHours);
      // The four parts fill the four slots of the entry's format string, so 3,723,004 ms gives 1,
      // 2, 3 and 4, shown as 01:02:03.004.
      this.TotalPlayTime.SetCurrentValues((long)playTime.TotalHours, playTime.Minutes, playTime.Seconds, playTime.Milliseconds);
      this.TotalScore.SetTrophy(gameData.Score);
      this.TotalLines.SetTrophy(gameData.Lines);
      this.MaxCombos.SetTrophy(gameData.MaxCombos);
      this.NoRotateMaxCombos.SetTrophy(gameData.NoRotateMaxCombos);
      this.ComboCount10.SetTrophy(gameData.Combo10Count);
      this.ComboCount20.SetTrophy(gameData.Combo20Count);
      this.TotalChains.SetTrophy(gameData.TotalChain);
      this.TotalMino.SetTrophy(gameData.TotalMino);
      this.TotalCrushBlock.SetTrophy(gameData.CrushBlock);
      this.TotalLineIncludeBlock.SetTrophy(gameData.LineIncludeBlock);
      this.FewMinoCombos.SetTrophy(gameData.FewMinoCombos);
      
      ScoreAttackData scoreAttackData = Record.Data.ScoreAttack;
      // The regular score attack records pass their Score, while the no-rotate records are passed
      // as stored values directly.
      this.ScoreAttack1MinuteScore.SetTrophy(scoreAttackData.HighScore1Minute.Score);
      this.ScoreAttack3MinutesScore.SetTrophy(scoreAttackData.HighScore3Minutes.Score);
      this.ScoreAttack10MinutesScore.SetTrophy(scoreAttackData.HighScore10Minutes.Score);
      this.NoRotateScoreAttack1MinuteScore.SetTrophy(scoreAttackData.NoRotateHighScore1Minute);
      this.NoRotateScoreAttack3MinutesScore.SetTrophy(scoreAttackData.NoRotateHighScore3Minutes);
      this.NoRotateScoreAttack10MinutesScore.SetTrophy(scoreAttackData.NoRotateHighScore10Minutes);
      
      LineMarathonData lineMarathonData = Record.Data.LineMarathon;
      // Clear times are stored in milliseconds and converted to TimeSpan to compare with the
      // TimeSpan thresholds of these entries.
      this.LineMarathon50LinesClearTime.SetTrophy(TimeSpan.FromMilliseconds(lineMarathonData.HighScore50Lines.ClearTime));
      this.LineMarathon300LinesClearTime.SetTrophy(TimeSpan.FromMilliseconds(lineMarathonData.HighScore300Lines.ClearTime));
      this.LineMarathon1000LinesClearTime.SetTrophy(TimeSpan.FromMilliseconds(lineMarathonData.HighScore1000Lines.ClearTime));
      this.NoRotateLineMarathon50LinesClearTime.SetTrophy(TimeSpan.FromMilliseconds(lineMarathonData.NoRotateHighScore50Lines));
      this.NoRotateLineMarathon300LinesClearTime.SetTrophy(TimeSpan.FromMilliseconds(lineMarathonData.NoRotateHighScore300Lines));
      this.NoRotateLineMarathon1000LinesClearTime.SetTrophy(TimeSpan.FromMilliseconds(lineMarathonData.NoRotateHighScore1000Lines));
      this.FewMinoLineMarathon50Lines.SetTrophy(lineMarathonData.FewMino50Lines);
      this.FewMinoLineMarathon300Lines.SetTrophy(lineMarathonData.FewMino300Lines);
      this.FewMinoLineMarathon1000Lines.SetTrophy(lineMarathonData.FewMino1000Lines);
      EndlessData endlessData = Record.Data.Endless;
      this.EndlessScoreAttackScore.SetTrophy(endlessData.HighScoreScoreAttack.Score);
      this.EndlessLineMarathonLines.SetTrophy(endlessData.HighScoreLineMarathon.Lines);
      this.EndlessComboSurvivalLines.SetTrophy(endlessData.HighScoreComboSurvival.Lines);
      
      // The out value is discarded; when the master data is null, MissionClearRate keeps its
      // earlier entry and no mission progress is set.
      MissionMasterData missionMaster = MissionMasterData.Load(out _);
      if(missionMaster != null)
      {
        int maxMissionCount = missionMaster.MissionData.Length;
        int[] missionClearTrophiesConditions = new int[5];
        for(int i = 0; i < missionClearTrophiesConditions.Length; i++)
        {
          // Thresholds split the mission count into fifths with integer division, so 23 missions
          // give 4, 9, 13, 18 and 23, and the last always equals the count.
          missionClearTrophiesConditions[i] = maxMissionCount * (i + 1) / 5;
        }
        // A new entry is built on every successful Load, so Data and BeforeData hold separate
        // objects here and Update compares only their Trophy values.
        this.MissionClearRate = new TrophyDetails(@"エージェント", MissionMode, @"{0}個", @"ミッションを{0}個クリアする", missionClearTrophiesConditions);
        MissionData missionData = Record.Data.Mission;
        this.MissionClearRate.SetTrophy(missionData.ClearedMissions.Count);
      }

      TrainingData trainingData = Record.Data.Training;
      this.TrainingFallingSpeed.SetTrophy(trainingData.FallingSpeedCombos);
      this.TrainingGameoverLineLines.SetTrophy(trainingData.GameoverLineLines);
      this.TrainingGameoverLineCombos.SetTrophy(trainingData.GameoverLineCombos);
      // BlockColorCountCombos may be -1 when no record exists, and it is passed on unchanged.
      this.TrainingBlockColorCount.SetTrophy(trainingData.BlockColorCountCombos);
      this.TrainingMaxCombos.SetTrophy(trainingData.MaxCombos);
      this.TrainingSpeedLines.SetTrophy(trainingData.SpeedLines);

      CpuMatchData cpuMatchData = Record.Data.CpuMatch;
      // A streak level of 0 or below is passed as -1 instead of its own value.
      this.CpuMatchWinningStreak.SetTrophy((0 < cpuMatchData.WinningStreakLevel) ? cpuMatchData.WinningStreakLevel : -1);
      
      MatchData matchData = Record.Data.Match;
      // Online counts add free and room matches together, for both played and won totals.
      this.OnlineMatchCount.SetTrophy(matchData.FreeMatchCount + matchData.RoomMatchCount);
      this.OnlineMatchWinCount.SetTrophy(matchData.FreeMatchWinCount + matchData.RoomMatchWinCount);
    }

    /// <summary>
    /// Returns the entries whose Trophy rose since the last Init or Update; e.g. TotalLines moving
    /// from 1 to 2 is returned, while an unchanged entry is not. The returned objects belong to
    /// Data.
    /// </summary>
    public static TrophyDetails[] Update()
    {
      Data.Load();
      TrophyDetails[] afterTrophyDetails = Data.GetTrophies();
      TrophyDetails[] beforeTrophyDetails = BeforeData.GetTrophies();
      List<TrophyDetails> updatedTrophyDetails = new List<TrophyDetails>();
      // Indexes pair up because both lists come from GetTrophies on the same class, so they have
      // the same length and order.
      for(int i = 0; i < afterTrophyDetails.Length; i++)
      {
        TrophyDetails beforeTrophy = beforeTrophyDetails[i];
        TrophyDetails afterTrophy = afterTrophyDetails[i];
        // Only a strict rise counts; an entry whose Trophy fell or stayed the same is left out.
        if(beforeTrophy.Trophy < afterTrophy.Trophy)
        {
          updatedTrophyDetails.Add(afterTrophy);
        }
      }
      // Reloading BeforeData after the comparison makes the next Update report only newer
      // progress; without it the same trophies would be returned again.
      BeforeData.Load();
      return updatedTrophyDetails.ToArray();
    }

    /// <summary>
    /// The array is built fresh on each call, but its entries are Data's live objects.
    /// </summary>
    public static TrophyDetails[] GetTrophyDetails()
    {
      return Data.GetTrophies();
    }

    /// <summary>
    /// This order is what Update pairs by index, so a new trophy needs its field, its place in this
    /// list and a step in Load that feeds it.
    /// </summary>
    private TrophyDetails[] GetTrophies()
    {
      return new TrophyDetails[]
      {
        TotalPlayTime,
        TotalScore,
        TotalLines,
        MaxCombos,
        NoRotateMaxCombos,
        ComboCount10,
        ComboCount20,
        TotalChains,
        TotalMino,
        TotalCrushBlock,
        TotalLineIncludeBlock,
        FewMinoCombos,
        ScoreAttack1MinuteScore,
        ScoreAttack3MinutesScore,
        ScoreAttack10MinutesScore,
        NoRotateScoreAttack1MinuteScore,
        NoRotateScoreAttack3MinutesScore,
        NoRotateScoreAttack10MinutesScore,
        LineMarathon50LinesClearTime,
        LineMarathon300LinesClearTime,
        LineMarathon1000LinesClearTime,
        NoRotateLineMarathon50LinesClearTime,
        NoRotateLineMarathon300LinesClearTime,
        NoRotateLineMarathon1000LinesClearTime,
        FewMinoLineMarathon50Lines,
        FewMinoLineMarathon300Lines,
        FewMinoLineMarathon1000Lines,
        EndlessScoreAttackScore,
        EndlessLineMarathonLines,
        EndlessComboSurvivalLines,
        MissionClearRate,
        TrainingFallingSpeed,
        TrainingGameoverLineLines,
        TrainingGameoverLineCombos,
        TrainingBlockColorCount,
        TrainingMaxCombos,
        TrainingSpeedLines,
        CpuMatchWinningStreak,
        OnlineMatchCount,
        OnlineMatchWinCount
      };
    }

    /// <summary>
    /// Category labels shared by the entries of one mode; e.g. all three 50-line marathon entries
    /// use LineMarathon50Lines.
    /// </summary>
    private const string Common = @"共通";
    private const string ScoreAttack1Minute = @"スコアアタック 1分";
    private const string ScoreAttack3Minutes = @"スコアアタック 3分";
    private const string ScoreAttack10Minutes = @"スコアアタック 10分";
    private const string LineMarathon50Lines = @"ラインマラソン 50Lines";
    private const string LineMarathon300Lines = @"ラインマラソン 300Lines";
    private const string LineMarathon1000Lines = @"ラインマラソン 1000Lines";
    private const string EndlessScoreAttack = @"エンドレスモード スコアアタック";
    private const string EndlessLineMarathon = @"エンドレスモード ラインマラソン";
    private const string Endless10CombosSurvival = @"エンドレスモード 10コンボサバイバル";
    private const string MissionMode = @"ミッションモード";
    private const string TrainingMode = @"トレーニングモード";
    private const string CpuMatchMode = @"CPU対戦";
    private const string OnlineMatchMode = @"オンライン対戦";

    /// <summary>
    /// Thresholds here are whole hours, matching the truncated TotalHours that Load passes in.
    /// </summary>
    public readonly TrophyDetails TotalPlayTime = new TrophyDetails
      (@"ファン", Common, @"{0:D2}:{1:D2}:{2:D2}.{3:D3}", @"プレイ時間が{0}時間以上になる", new int[] { 1, 2, 3, 5, 10 });
    public readonly TrophyDetails TotalScore = new TrophyDetails
      (@"スコアラー", Common, @"{0}pt", @"累計獲得スコアが{0}pt以上になる", new int[] { 100000, 300000, 500000, 1000000, 2000000 });
    public readonly TrophyDetails TotalLines = new TrophyDetails
      (@"ラインメーカー", Common, @"{0}Lines", @"累計ライン数が{0}Lines以上になる", new int[] { 3000, 5000, 10000, 20000, 30000 });
    public readonly TrophyDetails MaxCombos = new TrophyDetails
      (@"コンボマスター", Common, @"{0}コンボ", @"{0}コンボ以上する", new int[] { 5, 10, 15, 20, 25 });
    public readonly TrophyDetails NoRotateMaxCombos = new TrophyDetails
      (@"テクニカルコンボマスター", Common, @"{0}コンボ", @"ブロックを一度も回転させずに{0}コンボ以上する", new int[] { 3, 6, 9, 12, 15 });
    public readonly TrophyDetails ComboCount10 = new TrophyDetails
      (@"ベテラン", Common, @"{0}回", @"10コンボ以上した回数が{0}回になる", new int[] { 10, 50, 100, 500, 1000 });
    public readonly TrophyDetails ComboCount20 = new TrophyDetails
      (@"プロフェッショナル", Common, @"{0}回", @"20コンボ以上した回数が{0}回になる", new int[] { 5, 10, 30, 50, 100 });
    public readonly TrophyDetails TotalChains = new TrophyDetails
      (@"チェインメーカー", Common, @"{0}Chains", @"累計連鎖数が{0}Chains以上になる", new int[] { 5000, 10000, 20000, 30000, 50000 });
    public readonly TrophyDetails TotalMino = new TrophyDetails
      (@"コンシューマー", Common, @"{0}個", @"累計ミノ消費数が{0}個以上になる", new int[] { 1000, 3000, 5000, 10000, 20000 });
    public readonly TrophyDetails TotalCrushBlock = new TrophyDetails
      (@"ブレイカー", Common, @"{0}個", @"累計破壊ブロック数が{0}個以上になる", new int[] { 1000, 3000, 5000, 10000, 20000 });
    public readonly TrophyDetails TotalLineIncludeBlock = new TrophyDetails
      (@"イレイザー", Common, @"{0}個", @"累計ライン巻き込みブロック数が{0}個以上になる", new int[] { 1000, 3000, 5000, 10000, 20000 });
    /// <summary>
    /// The trailing false appears only on entries whose thresholds descend, such as 12 down to 8
    /// here, matching records where fewer is better.
    /// </summary>
    public readonly TrophyDetails FewMinoCombos = new TrophyDetails
      (@"ミニマムマスター", Common, @"{0}ミノ", @"ゲーム開始から{0}ミノ以内に10コンボ以上する", new int[] { 12, 11, 10, 9, 8 }, false);

    /// <summary>
    /// Score thresholds rise in equal steps of 1000 points here; the 3- and 10-minute entries step
    /// by 2000 and 5000.
    /// </summary>
    public readonly TrophyDetails ScoreAttack1MinuteScore = new TrophyDetails
      (@"ショートスコアラー", ScoreAttack1Minute, @"{0}pt", @"{0}pt以上のスコアを記録する", new int[] { 1000, 2000, 3000, 4000, 5000 });
    public readonly TrophyDetails ScoreAttack3MinutesScore = new TrophyDetails
      (@"ミドルスコアラー", ScoreAttack3Minutes, @"{0}pt", @"{0}pt以上のスコアを記録する", new int[] { 2000, 4000, 6000, 8000, 10000 });
    public readonly TrophyDetails ScoreAttack10MinutesScore = new TrophyDetails
      (@"ロングスコアラー", ScoreAttack10Minutes, @"{0}pt", @"{0}pt以上のスコアを記録する", new int[] { 5000, 10000, 15000, 20000, 25000 });
    public readonly TrophyDetails NoRotateScoreAttack1MinuteScore = new TrophyDetails
      (@"テクニカルショートスコアラー", ScoreAttack1Minute, @"{0}pt", @"ブロックを一度も回転させずに{0}pt以上のスコアを記録する", new int[] { 500, 1000, 1500, 2000, 2500 });
    public readonly TrophyDetails NoRotateScoreAttack3MinutesScore = new TrophyDetails
      (@"テクニカルミドルスコアラー", ScoreAttack3Minutes, @"{0}pt", @"ブロックを一度も回転させずに{0}pt以上のスコアを記録する", new int[] { 1000, 2000, 3000, 4000, 5000 });
    public readonly TrophyDetails NoRotateScoreAttack10MinutesScore = new TrophyDetails
      (@"テクニカルロングスコアラー", ScoreAttack10Minutes, @"{0}pt", @"ブロックを一度も回転させずに{0}pt以上のスコアを記録する", new int[] { 2500, 5000, 7500, 10000, 12500 });

    /// <summary>
    /// Thresholds are TimeSpans from 3 minutes down to 1 minute, compared with the clear time that
    /// Load converts from milliseconds.
    /// </summary>
    public readonly TrophyDetails LineMarathon50LinesClearTime = new TrophyDetails
      (@"ショートランナー", LineMarathon50Lines, @"{0:D2}:{1:D2}:{2:D2}.{3:D3}", @"{0}以内にクリアする", new TimeSpan[] { new TimeSpan(0, 3, 00), new TimeSpan(0, 2, 00), new TimeSpan(0, 1, 40), new TimeSpan(0, 1, 20), new TimeSpan(0, 1, 00) }, false);
    public readonly TrophyDetails LineMarathon300LinesClearTime = new TrophyDetails
      (@"ミドルランナー", LineMarathon300Lines, @"{0:D2}:{1:D2}:{2:D2}.{3:D3}", @"{0}以内にクリアする", new TimeSpan[] { new TimeSpan(0, 10, 00), new TimeSpan(0, 7, 30), new TimeSpan(0, 7, 00), new TimeSpan(0, 6, 30), new TimeSpan(0, 6, 00) }, false);
    public readonly TrophyDetails LineMarathon1000LinesClearTime = new TrophyDetails
      (@"ロングランナー", LineMarathon1000Lines, @"{0:D2}:{1:D2}:{2:D2}.{3:D3}", @"{0}以内にクリアする", new TimeSpan[] { new TimeSpan(0, 50, 00), new TimeSpan(0, 27, 30), new TimeSpan(0, 25, 00), new TimeSpan(0, 22, 30), new TimeSpan(0, 20, 00) }, false);
    public readonly TrophyDetails NoRotateLineMarathon50LinesClearTime = new TrophyDetails
      (@"テクニカルショートランナー", LineMarathon50Lines, @"{0:D2}:{1:D2}:{2:D2}.{3:D3}", @"ブロックを一度も回転させずに{0}以内にクリアする", new TimeSpan[] { new TimeSpan(0, 5, 00), new TimeSpan(0, 2, 10), new TimeSpan(0, 1, 50), new TimeSpan(0, 1, 30), new TimeSpan(0, 1, 10) }, false);
    public readonly TrophyDetails NoRotateLineMarathon300LinesClearTime = new TrophyDetails
      (@"テクニカルミドルランナー", LineMarathon300Lines, @"{0:D2}:{1:D2}:{2:D2}.{3:D3}", @"ブロックを一度も回転させずに{0}以内にクリアする", new TimeSpan[] { new TimeSpan(0, 12, 00), new TimeSpan(0, 8, 30), new TimeSpan(0, 8, 00), new TimeSpan(0, 7, 30), new TimeSpan(0, 7, 00) }, false);
    public readonly TrophyDetails NoRotateLineMarathon1000LinesClearTime = new TrophyDetails
      (@"テクニカルロングランナー", LineMarathon1000Lines, @"{0:D2}:{1:D2}:{2:D2}.{3:D3}", @"ブロックを一度も回転させずに{0}以内にクリアする", new TimeSpan[] { new TimeSpan(0, 60, 00), new TimeSpan(0, 30, 00), new TimeSpan(0, 28, 00), new TimeSpan(0, 26, 00), new TimeSpan(0, 24, 00) }, false);
    /// <summary>
    /// Mino-count thresholds descend like the clear times, from 50 down to 28 for 50 lines.
    /// </summary>
    public readonly TrophyDetails FewMinoLineMarathon50Lines = new TrophyDetails
      (@"ミニマムショートランナー", LineMarathon50Lines, @"{0}個", @"ミノ消費数{0}以下でクリアする", new int[] { 50, 40, 36, 32, 28 }, false);
    public readonly TrophyDetails FewMinoLineMarathon300Lines = new TrophyDetails
      (@"ミニマムミドルランナー", LineMarathon300Lines, @"{0}個", @"ミノ消費数{0}以下でクリアする", new int[] { 300, 250, 225, 200, 175 }, false);
    public readonly TrophyDetails FewMinoLineMarathon1000Lines = new TrophyDetails
      (@"ミニマムロングランナー", LineMarathon1000Lines, @"{0}個", @"ミノ消費数{0}以下でクリアする", new int[] { 1000, 800, 750, 700, 600 }, false);

    public readonly TrophyDetails EndlessScoreAttackScore = new TrophyDetails
      (@"レジェンドスコアラー", EndlessScoreAttack, @"{0}pt", @"{0}pt以上のスコアを記録する", new int[] { 3000, 6000, 9000, 12000, 15000 });
    public readonly TrophyDetails EndlessLineMarathonLines = new TrophyDetails
      (@"エースランナー", EndlessLineMarathon, @"{0}Lines", @"{0}Lines以上を記録する", new int[] { 40, 80, 120, 160, 200 });
    public readonly TrophyDetails EndlessComboSurvivalLines = new TrophyDetails
      (@"コンボマニア", Endless10CombosSurvival, @"{0}Lines", @"{0}Lines以上を記録する", new int[] { 20, 40, 60, 80, 100 });

    /// <summary>
    /// Not readonly because Load replaces it with thresholds derived from the mission count; this
    /// initial entry, with five zero thresholds and text saying the data cannot be read, stays only
    /// while no load of the mission master has succeeded.
    /// </summary>
    public TrophyDetails MissionClearRate = new TrophyDetails
      (@"エージェント", MissionMode, @"{0}個", @"データが読み込めません", new int[5]);

    /// <summary>
    /// Thresholds 2 to 10 line up with the falling speed value TrainingData records, which the text
    /// shows as ×N.0.
    /// </summary>
    public readonly TrophyDetails TrainingFallingSpeed = new TrophyDetails
      (@"スピードアタッカー", TrainingMode, @"×{0}.0", @"ミノの落下速度のみ×{0}.0に設定して10コンボ以上する", new int[] { 2, 4, 6, 8, 10 });
    /// <summary>
    /// Fed by TrainingData.GameoverLineLines, which is recorded only from games of 50 or more
    /// lines.
    /// </summary>
    public readonly TrophyDetails TrainingGameoverLineLines = new TrophyDetails
      (@"サバイバー", TrainingMode, @"{0}", @"ゲームオーバーラインのみ{0}以上に設定して50Lines以上消す", new int[] { 1, 2, 3, 4, 5 });
    public readonly TrophyDetails TrainingGameoverLineCombos = new TrophyDetails
      (@"パイオニア", TrainingMode, @"{0}", @"ゲームオーバーラインのみ{0}以上に設定して10コンボ以上する", new int[] { 1, 2, 3, 4, 5 });
    /// <summary>
    /// Matches TrainingData.BlockColorCountCombos, where lower is better and -1 means no record
    /// yet.
    /// </summary>
    public readonly TrophyDetails TrainingBlockColorCount = new TrophyDetails
      (@"マエストロ", TrainingMode, @"{0}", @"カラーブロックの色数のみ{0}以下に設定して10コンボ以上する", new int[] { 7, 6, 4, 3, 2 }, false);
    public readonly TrophyDetails TrainingMaxCombos = new TrophyDetails
      (@"クレイジー", TrainingMode, @"{0}コンボ", @"設定を自由に変更して{0}コンボ以上する", new int[] { 30, 60, 90, 120, 150 });
    public readonly TrophyDetails TrainingSpeedLines = new TrophyDetails
      (@"デストロイヤー", TrainingMode, @"{0}Lines", @"設定を自由に変更して開始1分以内に{0}Lines以上消す", new int[] { 60, 90, 120, 150, 180 });

    public readonly TrophyDetails CpuMatchWinningStreak = new TrophyDetails
      (@"ハットトリック", CpuMatchMode, @"Lv.{0}", @"Lv.{0}以上のCPUに3連勝する", new int[] { 1, 3, 5, 7, 9 });

    public readonly TrophyDetails OnlineMatchCount = new TrophyDetails
      (@"ファイター", OnlineMatchMode, @"{0}回", @"オンライン対戦を{0}回以上する", new int[] { 1, 10, 30, 50, 100 });
    public readonly TrophyDetails OnlineMatchWinCount = new TrophyDetails
      (@"グレートファイター", OnlineMatchMode, @"{0}回", @"オンライン対戦で{0}回以上勝利する", new int[] { 1, 5, 15, 25, 50 });
  }
}
