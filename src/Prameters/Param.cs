namespace Kowaris_ex.Prameters
{
    /// <summary>
    /// メニューで値を変更できる設定項目の基底クラス
    /// </summary>
    internal abstract class Param
    {
        /// <summary>
        /// 項目名
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// 項目の説明
        /// </summary>
        public string Description { get; set; } = "";

        /// <summary>
        /// 現在の値（int または bool をボックス化したもの）
        /// </summary>
        public abstract object Value { get; }

        /// <summary>
        /// 画面に表示する値の文字列
        /// </summary>
        public abstract string ValueToString { get; }

        public abstract bool IsMinValue { get; }
        public abstract bool IsMaxValue { get; }

        /// <summary>
        /// 値がコンストラクタで指定した初期値かどうか
        /// </summary>
        public abstract bool IsDefaultValue { get; }

        public abstract void Increment();
        public abstract void Decrement();

        protected Param(string name)
        {
            Name = name;
        }
    }
}
