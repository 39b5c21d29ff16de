/*
 * Queues newly earned trophies and shows them one after another in the top-right corner for
 * DisplayFrames frames each. SetTrophy adds trophies to the queue or clears it. Draw, called every
 * frame, lays out the front trophy on its first frame, draws it, and dequeues it once its time is
 * up. The queue and FrameCount are the state the two methods share.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Kowaris_ex.DxUtility;

namespace Kowaris_ex.PlayData.TrophyData
{
    /// <summary>
    /// 新しく達成したトロフィーを画面右上に順に通知するクラス
    /// </summary>
    internal class TrophyNotice
    {
        // 1つのトロフィーを表示するフレーム数（60fps で3秒）
        private const int DisplayFrames = 180;

        /// <summary>
        /// The front entry is the one on screen, and it stays queued until its display time ends.
        /// </summary>
        private readonly Queue<TrophyDetails> Details = new Queue<TrophyDetails>();
        private readonly DxString CaptionText = new DxString("トロフィー獲得", DxStringSize.Small);
        private readonly DxString NameText = new DxString(DxStringSize.Small);
        /// <summary>
        /// These are clones of the front trophy's images, positioned once per trophy.
        /// </summary>
        private DxImage PanelImage;
        private DxImage TrophyImage;
        private int FrameCount;

        /// <summary>
        /// 通知するトロフィーを追加する（null なら通知を消す）
        /// </summary>
        public void SetTrophy(TrophyDetails[] details)
        {
            if (details == null)
            {
                // Resetting FrameCount along with the queue makes the next trophy start with a
                // fresh layout.
                Details.Clear();
                FrameCount = 0;
                return;
            }
            Array.ForEach(details, Details.Enqueue);
        }

        /// <summary>
        /// 毎フレーム呼び、先頭のトロフィーを表示時間が過ぎるまで描画する
        /// </summary>
        public void Draw()
        {
            if (Details.Count == 0)
            {
                return;
            }

            // Layout runs only on a trophy's first frame; later frames reuse the positioned clones
            // and texts.
            if (FrameCount == 0)
            {
                var trophy = Details.Peek();
                PanelImage = trophy.ItemImage.Clone();
                PanelImage.Location = new Point(Program.WindowSize.Width - PanelImage.Width, 0);
                TrophyImage = trophy.TrophyImage.Clone();
                // The icon is centered vertically in the panel; for example, a 64-pixel panel and
                // a 48-pixel icon give Y = 8.
                TrophyImage.Location = new Point(PanelImage.X, (PanelImage.Height - TrophyImage.Height) / 2);
                CaptionText.Location = new Point(TrophyImage.X + TrophyImage.Width + 4, 4);
                NameText.DrawingString = trophy.Name;
                NameText.Location = new Point(CaptionText.X, CaptionText.Y + CaptionText.Height + 2);
            }

            PanelImage.Draw();
            TrophyImage.Draw();
            CaptionText.Draw();
            NameText.Draw();

            FrameCount++;
            // After 180 draws the front trophy is removed, so the next call lays out the following
            // one.
            if (FrameCount == DisplayFrames)
            {
                Details.Dequeue();
                FrameCount = 0;
            }
        }
    }
}
