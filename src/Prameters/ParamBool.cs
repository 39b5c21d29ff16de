/*
 * Holds an ON/OFF setting whose Increment and Decrement set the value rather than toggle it, so
 * repeating either one changes nothing, and IsDefaultValue compares with the constructor's value.
 */
namespace Kowaris_ex.Prameters
{
    /// <summary>
    /// ON / OFF を切り替える設定項目（OFF が最小値、ON が最大値）
    /// </summary>
    internal class ParamBool : Param
    {
        private readonly bool DefaultValue;

        public bool ValueBool { get; set; }

        public override object Value => ValueBool;
        public override string ValueToString => ValueBool ? "ON" : "OFF";
        public override bool IsMinValue => !ValueBool;
        public override bool IsMaxValue => ValueBool;
        public override bool IsDefaultValue => ValueBool == DefaultValue;

        public ParamBool(string name, bool value) : base(name)
        {
            DefaultValue = value;
            ValueBool = value;
        }

        /// <summary>
        /// Already at ON this changes nothing, and IsMaxValue stays true.
        /// </summary>
        public override void Increment()
        {
            ValueBool = true;
        }

        public override void Decrement()
        {
            ValueBool = false;
        }
    }
}
