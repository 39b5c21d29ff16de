/*
 * Holds every training-mode setting as a labelled parameter object with a description. ToArray
 * fixes one order for all twenty-five parameters, and GetChangedParams relies on that order when
 * it pairs them by position with a fresh instance holding the initial values. CheckRecordable and
 * CheckValid judge a configuration against those defaults and against cross-field limits. Clone
 * and Equals copy or compare the values field by field, so a new parameter has to be added to each
 * of these methods.
 */
using Kowaris_ex.Prameters;

namespace Kowaris_ex.Game
{
    internal class TrainingSettings
    {
        /// <summary>
        /// The values given here are what a fresh instance holds, and GetChangedParams treats them
        /// as the defaults; "× {0:F1}" formats the value with one decimal place.
        /// </summary>
        public ParamBool CpuAssist { get; private set; } = new ParamBool("CPUアシスト", false);
        public ParamInt FallingSpeed { get; private set; } = new ParamInt("ミノ落下速度", 1, 1, 10, 1, "× {0:F1}");
        public ParamInt ChainSpeed { get; private set; } = new ParamInt("連鎖演出速度", 1, 1, 10, 1,"× {0:F1}");
        public ParamInt GameoverLine { get; private set; } = new ParamInt("ゲームオーバーライン", 0, -3, 19, 1);
        public ParamInt MetalLineCount { get; private set; } = new ParamInt("メタルブロックの段数", 10, 0, 20, 1);
        public ParamBool EnabledAddingMetal { get; private set; } = new ParamBool("メタルブロックの追加", true);
        public ParamInt BlockColorCount { get; private set; } = new ParamInt("カラーブロックの色数", 5, 1, 7, 1);
        /// <summary>
        /// The default HP comes from BlockData.DefaultBlockMaxHP, so changing that constant moves
        /// this default too.
        /// </summary>
        public ParamInt BlockHP { get; private set; } = new ParamInt("カラーブロックのHP", BlockData.DefaultBlockMaxHP, 100, 10000, 100);
        public ParamBool BlockDamageEnabled { get; private set; } = new ParamBool("落下ダメージ", true);
        /// <summary>
        /// "{0}%" shows the value followed by a percent sign.
        /// </summary>
        public ParamInt BlockDisconnectParcentage { get; private set; } = new ParamInt("連結解除するHPの割合", 40, 0, 100, 1, "{0}%");
        public ParamBool BlockCrushEnabled { get; private set; } = new ParamBool("ダメージ消滅", true);
        public ParamBool LineIncludeEnabled { get; private set; } = new ParamBool("ライン巻き込み", true);
        public ParamBool EnabledColorLine { get; private set; } = new ParamBool("カラーブロックライン", true);
        public ParamInt NextShowingCount { get; private set; } = new ParamInt("ネクスト表示数", 5, 0, 5, 1);

        /// <summary>
        /// CheckValid requires at least one of these seven shape switches, or pentomino or
        /// hexomino, to be on.
        /// </summary>
        public ParamBool MinoI { get; private set; } = new ParamBool("Iミノ", true);
        public ParamBool MinoO { get; private set; } = new ParamBool("Oミノ", true);
        public ParamBool MinoL { get; private set; } = new ParamBool("Lミノ", true);
        public ParamBool MinoJ { get; private set; } = new ParamBool("Jミノ", true);
        public ParamBool MinoS { get; private set; } = new ParamBool("Sミノ", true);
        public ParamBool MinoZ { get; private set; } = new ParamBool("Zミノ", true);
        public ParamBool MinoT { get; private set; } = new ParamBool("Tミノ", true);
        public ParamBool PentoMino { get; private set; } = new ParamBool("ペントミノ", false);
        public ParamBool HexoMino { get; private set; } = new ParamBool("ヘキソミノ", false);
        /// <summary>
        /// RareMino does not count toward that minimum, so rare pieces alone cannot make a
        /// configuration valid.
        /// </summary>
        public ParamBool RareMino { get; private set; } = new ParamBool("レアミノ", false);
        public ParamBool MinoRotate { get; private set; } = new ParamBool("ミノ回転", true);

        public TrainingSettings()
        {
            // Descriptions are set here rather than in the initializers; Clone keeps them because
            // it starts from a new instance.
            CpuAssist.Description = "CPUによる落下位置の指示表示を設定します。\nこの設定を変更すると一部の記録は付きません。";
            FallingSpeed.Description = "ミノを操作しない時の落下速度を設定します。";
            ChainSpeed.Description = "連鎖中のブロックの落下と消滅の演出速度を設定します。\nこの設定を変更すると一部の記録は付きません。";
            GameoverLine.Description = "ブロックをどの高さまで積むと\nゲームオーバーとするかのラインを設定します。\nこの設定を変更すると一部の記録は付きません。";
            MetalLineCount.Description = "メタルブロックが積まれる高さを設定します。\nこの設定を変更すると一部の記録は付きません。。";
            EnabledAddingMetal.Description =
                "メタルブロックのラインを消した時に\nメタルブロックが追加されるかどうかを設定します。\nこの設定を変更すると一部の記録は付きません。";
            BlockColorCount.Description = "カラーブロックの色数を設定します。\nこの設定を変更すると一部の記録は付きません。";
            BlockHP.Description = "カラーブロックのHPを設定します。\nこの設定を変更すると一部の記録は付きません。";
            BlockDamageEnabled.Description =
                "ミノを落下させた時、および連鎖でブロックが落下した時に\nブロックにダメージが入るようにするかどうかを設定します。\nこの設定を変更すると一部の記録は付きません。";
            BlockDisconnectParcentage.Description = "ブロックのHPがどれだけ減ると\nブロック同士の連結が外れるかを設定します。\nこの設定を変更すると一部の記録は付きません。";
            BlockCrushEnabled.Description =
                "ブロックが残りHP以上のダメージを受けた時、\nそのブロックが消滅するかどうかを設定します。\nこの設定を変更すると一部の記録は付きません。";
            LineIncludeEnabled.Description = "コンボ時にライン巻き込みが発生するかどうかを設定します。\nこの設定を変更すると一部の記録は付きません。";
            EnabledColorLine.Description = "カラーブロックのみでラインを揃えた時に\nラインが消滅するかどうかを設定します。\nこの設定を変更すると一部の記録は付きません。";
            NextShowingCount.Description = "ネクスト表示するミノの数を設定します。";
            MinoI.Description = "I型ミノが出現するかどうかを設定します。\nこの設定を変更すると一部の記録は付きません。";
            MinoO.Description = "O型ミノが出現するかどうかを設定します。\nこの設定を変更すると一部の記録は付きません。";
            MinoL.Description = "L型ミノが出現するかどうかを設定します。\nこの設定を変更すると一部の記録は付きません。";
            MinoJ.Description = "J型ミノが出現するかどうかを設定します。\nこの設定を変更すると一部の記録は付きません。";
            MinoS.Description = "S型ミノが出現するかどうかを設定します。\nこの設定を変更すると一部の記録は付きません。";
            MinoZ.Description = "Z型ミノが出現するかどうかを設定します。\nこの設定を変更すると一部の記録は付きません。";
            MinoT.Description = "T型ミノが出現するかどうかを設定します。\nこの設定を変更すると一部の記録は付きません。";
            PentoMino.Description =
                "ペントミノ（ブロック5個のミノ）が\n出現するかどうかを設定します。\nこの設定を変更すると一部の記録は付きません。";
            HexoMino.Description =
                "ヘキソミノ（ブロック6個のミノ）が\n出現するかどうかを設定します。\nこの設定を変更すると一部の記録は付きません。";
            RareMino.Description =
                "レアミノが出現するかどうかを設定します。\n（レアミノのみを出現させる設定にはできません。）\nこの設定を変更すると一部の記録は付きません。";
            MinoRotate.Description = "ミノの回転操作を使用できるようにするかどうかを設定します。";
        }

        public Param[] ToArray()
        {
            // Every instance returns the same order, and GetChangedParams pairs entries by
            // position, so an added parameter must go in here and also into Clone, Equals and the
            // checks.
            return new Param[]
            {
                CpuAssist, FallingSpeed, ChainSpeed, GameoverLine, MetalLineCount,
                EnabledAddingMetal, BlockColorCount, BlockHP, BlockDamageEnabled,
                BlockDisconnectParcentage, BlockCrushEnabled, LineIncludeEnabled, 
                EnabledColorLine, NextShowingCount, MinoI, MinoO, MinoL, MinoJ, MinoS, 
                MinoZ, MinoT, PentoMino, HexoMino, RareMino, MinoRotate
            };
        }

        public bool CheckRecordable()
        {
            // Every parameter except FallingSpeed, NextShowingCount and MinoRotate must be at its
            // default for records to count; those three are also the ones whose descriptions lack
            // the records notice.
            return CpuAssist.IsDefaultValue && ChainSpeed.IsDefaultValue && GameoverLine.IsDefaultValue && 
                   MetalLineCount.IsDefaultValue && EnabledAddingMetal.IsDefaultValue && BlockColorCount.IsDefaultValue && 
                   BlockHP.IsDefaultValue && BlockDamageEnabled.IsDefaultValue && BlockDisconnectParcentage.IsDefaultValue && 
                   BlockCrushEnabled.IsDefaultValue && LineIncludeEnabled.IsDefaultValue && EnabledColorLine.IsDefaultValue &&
                   MinoI.IsDefaultValue && MinoO.IsDefaultValue && MinoL.IsDefaultValue && MinoJ.IsDefaultValue && 
                   MinoS.IsDefaultValue && MinoZ.IsDefaultValue && MinoT.IsDefaultValue && PentoMino.IsDefaultValue &&
                   HexoMino.IsDefaultValue && RareMino.IsDefaultValue;
        }

        public bool CheckValid(out string errMsg)
        {
            // Checks run in order and only the first failing message is returned; on success
            // errMsg stays empty.
            errMsg = "";
            if (CpuAssist.ValueBool)
            {
                // With CPU assist on, the rule settings and MinoRotate must stay at their
                // defaults; falling speed, chain speed, next count and the shape switches may
                // still change.
                if (!GameoverLine.IsDefaultValue || !MetalLineCount.IsDefaultValue ||
                    !EnabledAddingMetal.IsDefaultValue || !BlockColorCount.IsDefaultValue ||
                    !BlockHP.IsDefaultValue || !BlockDamageEnabled.IsDefaultValue ||
                    !BlockDisconnectParcentage.IsDefaultValue || !BlockCrushEnabled.IsDefaultValue ||
                    !LineIncludeEnabled.IsDefaultValue || !EnabledColorLine.IsDefaultValue ||
                    !MinoRotate.IsDefaultValue)
                {
                    errMsg = "CPUアシストをONにするときは\nゲームの基本ルールとなる設定は変更できません。";
                    return false;
                }
            }
            // The two heights together may not exceed 20: the defaults 0 + 10 pass, while
            // GameoverLine 12 with 10 metal rows gives 22 and fails.
            if (20 < GameoverLine.ValueInt + MetalLineCount.ValueInt)
            {
                errMsg = "メタルブロックの段数は\nゲームオーバーラインを超えないようにしてください。";
                return false;
            }
            // RareMino is left out of this test, so rare pieces alone do not satisfy it.
            if (!MinoI.ValueBool && !MinoO.ValueBool && !MinoL.ValueBool && !MinoJ.ValueBool &&
                !MinoS.ValueBool && !MinoZ.ValueBool && !MinoT.ValueBool && !PentoMino.ValueBool &&
                !HexoMino.ValueBool)
            {
                errMsg = "出現するミノ形状を1つ以上ONにしてください。";
                return false;
            }
            return true;
        }

        public TrainingSettings Clone()
        {
            // Starts from a fresh instance and uses nested initializers, which set ValueBool or
            // ValueInt on that instance's own parameter objects instead of replacing them, so
            // labels, formats and descriptions come from the constructor.
            return new TrainingSettings()
            {
                CpuAssist = {ValueBool = CpuAssist.ValueBool },
                FallingSpeed = {ValueInt = FallingSpeed.ValueInt },
                ChainSpeed = {ValueInt = ChainSpeed.ValueInt },
                GameoverLine = {ValueInt = GameoverLine.ValueInt },
                MetalLineCount = {ValueInt = MetalLineCount.ValueInt},
                EnabledAddingMetal = { ValueBool = EnabledAddingMetal.ValueBool },
                BlockColorCount = { ValueInt = BlockColorCount.ValueInt },
                BlockHP = { ValueInt = BlockHP.ValueInt },
                BlockDamageEnabled = { ValueBool = BlockDamageEnabled.ValueBool },
                BlockDisconnectParcentage = { ValueInt = BlockDisconnectParcentage.ValueInt },
                BlockCrushEnabled = { ValueBool = BlockCrushEnabled.ValueBool },
                LineIncludeEnabled = {ValueBool = LineIncludeEnabled.ValueBool},
                NextShowingCount = { ValueInt = NextShowingCount.ValueInt },
                EnabledColorLine = { ValueBool = EnabledColorLine.ValueBool },
                MinoI = { ValueBool = MinoI.ValueBool },
                MinoO = { ValueBool = MinoO.ValueBool },
                MinoL = { ValueBool = MinoL.ValueBool },
                MinoJ = { ValueBool = MinoJ.ValueBool },
                MinoS = { ValueBool = MinoS.ValueBool },
                MinoZ = { ValueBool = MinoZ.ValueBool },
                MinoT = { ValueBool = MinoT.ValueBool },
                PentoMino = { ValueBool = PentoMino.ValueBool },
                HexoMino = {ValueBool = HexoMino.ValueBool},
                RareMino = { ValueBool = RareMino.ValueBool },
                MinoRotate = { ValueBool = MinoRotate.ValueBool },
            };
        }

        public bool Equals(TrainingSettings setting)
        {
            // Compares all twenty-five values; a null argument throws NullReferenceException, and
            // this overload does not override object.Equals.
            return CpuAssist.ValueBool == setting.CpuAssist.ValueBool &&
                   FallingSpeed.ValueInt == setting.FallingSpeed.ValueInt &&
                   ChainSpeed.ValueInt == setting.ChainSpeed.ValueInt &&
                   GameoverLine.ValueInt == setting.GameoverLine.ValueInt &&
                   MetalLineCount.ValueInt == setting.MetalLineCount.ValueInt &&
                   EnabledAddingMetal.ValueBool == setting.EnabledAddingMetal.ValueBool &&
                   BlockColorCount.ValueInt == setting.BlockColorCount.ValueInt &&
                   BlockHP.ValueInt == setting.BlockHP.ValueInt &&
                   BlockDamageEnabled.ValueBool == setting.BlockDamageEnabled.ValueBool &&
                   BlockDisconnectParcentage.ValueInt == setting.BlockDisconnectParcentage.ValueInt &&
                   BlockCrushEnabled.ValueBool == setting.BlockCrushEnabled.ValueBool &&
                   LineIncludeEnabled.ValueBool == setting.LineIncludeEnabled.ValueBool &&
                   EnabledColorLine.ValueBool == setting.EnabledColorLine.ValueBool &&
                   NextShowingCount.ValueInt == setting.NextShowingCount.ValueInt &&
                   MinoI.ValueBool == setting.MinoI.ValueBool && MinoO.ValueBool == setting.MinoO.ValueBool &&
                   MinoL.ValueBool == setting.MinoL.ValueBool && MinoJ.ValueBool == setting.MinoJ.ValueBool &&
                   MinoS.ValueBool == setting.MinoS.ValueBool && MinoZ.ValueBool == setting.MinoZ.ValueBool &&
                   MinoT.ValueBool == setting.MinoT.ValueBool && PentoMino.ValueBool == setting.PentoMino.ValueBool &&
                   HexoMino.ValueBool == setting.HexoMino.ValueBool && RareMino.ValueBool == setting.RareMino.ValueBool &&
                   MinoRotate.ValueBool == setting.MinoRotate.ValueBool;
        }

        public Param[] GetChangedParams()
        {
            // A fresh instance supplies the defaults, and both arrays come from ToArray, so index
            // i is the same setting on both sides.
            var defaultSetting = new TrainingSettings();
            var defaultValues = defaultSetting.ToArray();
            var currentValues = ToArray();
            var changedParams = new System.Collections.Generic.List<Param>();

            for (int i = 0; i < currentValues.Length; i++)
            {
                bool changed = false;

                if (currentValues[i] is ParamInt paramInt)
                {
                    // The default is read through the base Value and unboxed to the matching type
                    // before comparing.
                    int defaultInt = (int)defaultValues[i].Value;
                    if (paramInt.ValueInt != defaultInt)
                    {
                        changed = true;
                    }
                }
                else if (currentValues[i] is ParamBool paramBool)
                {
                    bool defaultBool = (bool)defaultValues[i].Value;
                    if (paramBool.ValueBool != defaultBool)
                    {
                        changed = true;
                    }
                }
                else
                {
                    // Any parameter of another kind is reported as changed.
                    changed = true;
                }

                if (changed)
                {
                    // The current instance's own objects are returned, in ToArray order.
                    changedParams.Add(currentValues[i]);
                }
            }

            return changedParams.ToArray();
        }
    }
}
