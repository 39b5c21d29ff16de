/*
 * Keeps an integer setting within Min and Max by clamping in the ValueInt setter, so steps from
 * Increment, Decrement and any outside assignment all stay in range, and shows it through a
 * composite format string.
 */
using System;

namespace Kowaris_ex.Prameters
{
    /// <summary>
    /// 最小値から最大値まで一定の刻みで変わる整数の設定項目
    /// </summary>
    internal class ParamInt : Param
    {
        private readonly int DefaultValue;
        private readonly int Min;
        private readonly int Max;
        private readonly int Step;
        private readonly string Format;

        private int _ValueInt;
        public int ValueInt
        {
            get => _ValueInt;
            // Clamps at the ends instead of wrapping: with min 0, max 10 and step 3, an Increment
            // at 9 gives 12, stored as 10.
            set => _ValueInt = Math.Max(Min, Math.Min(Max, value));
        }

        public override object Value => ValueInt;
        public override string ValueToString => string.Format(Format, ValueInt);
        public override bool IsMinValue => ValueInt <= Min;
        public override bool IsMaxValue => Max <= ValueInt;
        public override bool IsDefaultValue => ValueInt == DefaultValue;

        public ParamInt(string name, int value, int min, int max, int step = 1, string format = "{0}") : base(name)
        {
            Min = min;
            Max = max;
            Step = step;
            Format = format;
            DefaultValue = value;
            // Must run after Min and Max are set, as the setter clamps with them; a starting value
            // outside the range is clamped here while DefaultValue keeps it as given.
            ValueInt = value;
        }

        public override void Increment()
        {
            ValueInt += Step;
        }

        public override void Decrement()
        {
            ValueInt -= Step;
        }
    }
}
