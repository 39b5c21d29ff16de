/*
 * Draws values from 0 to ValueCount - 1 so that no value comes twice in a row and each stays near
 * an even share. Records keeps the last 2 × ValueCount outputs, and Counter keeps how often each
 * value occurs among them. A value can be drawn only if it occurs fewer than 3 times there. A
 * value whose count falls to 0 as old entries leave becomes the next output. Init seeds that
 * history.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Kowaris_ex.Game
{
    /// <summary>
    /// 乱数を調整する
    /// </summary>
    class RandAdjustment
    {
        /// <summary>
        /// 乱数範囲
        /// </summary>
        public int ValueCount { get; set; }

        /// <summary>
        /// 直近の乱数の値
        /// </summary>
        int RecentValue;

        /// <summary>
        /// 次の乱数を指定する
        /// </summary>
        int NextValue = -1;

        /// <summary>
        /// 乱数の出力記録
        /// </summary>
        Queue<int> Records = new Queue<int>();

        /// <summary>
        /// 各乱数の値が何個あるかを保存する
        /// </summary>
        List<int> Counter = new List<int>();

        /// <summary>
        /// <see cref="RandAdjustment"/> クラスの新しいインスタンスを初期化する
        /// </summary>
        /// <param name="valueCount">乱数範囲</param>
        public RandAdjustment(int valueCount)
        {
            ValueCount = valueCount;
        }

        /// <summary>
        /// 初期化する
        /// </summary>
        public void Init()
        {
            Counter.Clear();
            // Seeding with two of each value in random order (sorted by new GUIDs) fills the
            // history and sets every count to 2; the last seeded value counts as the previous
            // output.
            Counter.AddRange(Enumerable.Repeat(2, ValueCount).ToArray());

            int[] originArray = new int[ValueCount * 2];
            for (int i = 0; i < originArray.Length; i++)
            {
                originArray[i] = i % ValueCount;
            }
            Records = new Queue<int>(originArray.OrderBy(i => Guid.NewGuid()));
            RecentValue = Records.Last();

            NextValue = -1;
        }

        /// <summary>
        /// 乱数を取得する
        /// </summary>
        /// <returns>乱数</returns>
        public int GetRandValue()
        {
            // A range of 1 always yields 0 and leaves the history untouched.
            if (ValueCount == 1)
            {
                return 0;
            }

            // 次の乱数が指定されているか
            if (NextValue == -1)
            {
                // カウンターの初期化
                while (Counter.Count < ValueCount)
                {
                    Counter.Add(0);
                }

                // ValueCountが減った際などに発生するので対策
                while (ValueCount < Counter.Count)
                {
                    Counter.RemoveAt(Counter.Count - 1);
                }

                // 出現可能な乱数値がカウンターの3未満で
                // 直近の出力値とは別の値
                List<int> valueList = new List<int>();
                for (int i = 0; i < Counter.Count; i++)
                {
                    if (Counter[i] < 3 && i != RecentValue)
                    {
                        valueList.Add(i);
                    }
                }

                // 取り出した値から任意の添字を取得
                int index = DxLibDLL.DX.GetRand(valueList.Count - 1);
                // DX.GetRand(n) returns 0 to n inclusive, so every candidate index can come out.
                RecentValue = valueList[index];
            }
            else
            {
                RecentValue = NextValue;
                NextValue = -1;
            }

            // 乱数値に対応したカウンターを増やし記録に追加
            int maxCount = ValueCount * 2;
            Counter[RecentValue]++;
            Records.Enqueue(RecentValue);

            // Trimming the oldest entries keeps the history at 2 × ValueCount. A value that drops
            // out entirely is returned next, without the check against repeating the previous
            // value.
            while (maxCount < Records.Count)
            {
                var removeValue = Records.Dequeue();
                Counter[removeValue]--;
                // 出現回数が0になったら次に出力するよう指定する
                if (Counter[removeValue] == 0)
                {
                    NextValue = removeValue;
                }
            }

            return RecentValue;
        }
    }
}
