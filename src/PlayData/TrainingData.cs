/*
 * Keeps the best training-mode results and folds each finished game into them through ApplyResult.
 * The three setting-specific records are raised only when the game reaches 10 combos or 50 lines
 * and the settings pass the matching check, while the overall combo and speed-line records are
 * raised from any game.
 */
using System;
using Kowaris_ex.Game;
using Newtonsoft.Json;

namespace Kowaris_ex.PlayData
{
  class TrainingData
  {
    /// <summary>
    /// 落下速度のみ変更して10コンボ以上したときの最高落下速度
    /// </summary>
    public long FallingSpeedCombos { get; set; }

    /// <summary>
    /// ゲームオーバーラインのみ変更して50Lines以上消したときの最高設定値
    /// </summary>
    public long GameoverLineLines { get; set; }

    /// <summary>
    /// ゲームオーバーラインのみ変更して10コンボ以上したときの最高設定値
    /// </summary>
    public long GameoverLineCombos { get; set; }

    /// <summary>
    /// ブロックの色数最小で10コンボ以上した記録
    /// </summary>
    public long BlockColorCountCombos { get; set; } = -1;

    /// <summary>
    /// 最高コンボ
    /// </summary>
    public long MaxCombos { get; set; }

    /// <summary>
    /// 開始1分以内に消したライン数の最高記録
    /// </summary>
    public long SpeedLines { get; set; }

    public void ApplyResult(Kowaris_ex.Game.TrainingSettings settings, GameData newData)
    {
      if (10 <= newData.MaxCombos)
      {
        // Each check copies one value from settings into a fresh TrainingSettings and tests it
        // with Equals against settings, so a record counts only when that comparison holds; e.g.
        // stored 4, a speed of 6 and 12 combos raise FallingSpeedCombos to 6.
        if (new TrainingSettings() { FallingSpeed = { ValueInt = settings.FallingSpeed.ValueInt } }.Equals(settings)
          && this.FallingSpeedCombos < settings.FallingSpeed.ValueInt)
        {
          this.FallingSpeedCombos = settings.FallingSpeed.ValueInt;
        }
        if (new TrainingSettings() { GameoverLine = { ValueInt = settings.GameoverLine.ValueInt } }.Equals(settings)
          && this.GameoverLineCombos < settings.GameoverLine.ValueInt)
        {
          this.GameoverLineCombos = settings.GameoverLine.ValueInt;
        }
        if (new TrainingSettings() { BlockColorCount = { ValueInt = settings.BlockColorCount.ValueInt } }.Equals(settings))
        {
          // -1 marks that there is no record yet; lower is better here, so with 5 stored a new
          // value of 4 is kept, while 6 is ignored.
          if (this.BlockColorCountCombos == -1
            || settings.BlockColorCount.ValueInt < this.BlockColorCountCombos)
          {
            this.BlockColorCountCombos = settings.BlockColorCount.ValueInt;
          }
        }
      }
      if (50 <= newData.Lines)
      {
        if (new TrainingSettings() { GameoverLine = { ValueInt = settings.GameoverLine.ValueInt } }.Equals(settings)
          && this.GameoverLineLines < settings.GameoverLine.ValueInt)
        {
          this.GameoverLineLines = settings.GameoverLine.ValueInt;
        }
      }
      // MaxCombos and SpeedLines are raised whatever the settings were and whether or not the
      // combo or line thresholds above were reached.
      if (this.MaxCombos < newData.MaxCombos)
      {
        this.MaxCombos = newData.MaxCombos;
      }
      if (this.SpeedLines < newData.SpeedLines)
      {
        this.SpeedLines = newData.SpeedLines;
      }
    }
  }
}
