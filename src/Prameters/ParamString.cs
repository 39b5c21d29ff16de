/*
 * Moves a string setting through a fixed list of choices, finding its position again with IndexOf
 * on every step and stopping at either end rather than wrapping.
 */
using System;

namespace Kowaris_ex.Prameters
{
    /// <summary>
    /// 候補の文字列から1つを選ぶ設定項目
    /// </summary>
    internal class ParamString : Param
    {
        private readonly string DefaultValue;
        private readonly string[] Items;
        private string ValueString;

        /// <summary>
        /// 選ばれている候補の位置（候補に無い値なら -1）
        /// </summary>
        public int Index => Array.IndexOf(Items, ValueString);

        public override object Value => ValueString;
        public override string ValueToString => ValueString;
        public override bool IsMinValue => Index <= 0;
        public override bool IsMaxValue => Items.Length - 1 <= Index;
        public override bool IsDefaultValue => ValueString == DefaultValue;

        public ParamString(string name, string value, string[] items) : base(name)
        {
            Items = items;
            DefaultValue = value;
            ValueString = value;
        }

        public override void Increment()
        {
            // A value not in Items has Index -1, so Increment and Decrement both land on Items[0];
            // with duplicate strings IndexOf always finds the first one.
            ValueString = Items[Math.Min(Index + 1, Items.Length - 1)];
        }

        public override void Decrement()
        {
            ValueString = Items[Math.Max(Index - 1, 0)];
        }
    }
}
