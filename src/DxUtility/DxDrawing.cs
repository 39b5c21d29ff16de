/*
 * Holds the shared position, size and transition state for drawable objects, and each subclass
 * supplies Draw. The slide, fade and blink methods each move one value a step toward a limit,
 * clamp it, call Draw under the matching blend mode and return whether the limit was reached.
 * Callers therefore invoke them once per frame until they return true. The centering helpers
 * derive X and Y from DrawingArea and the current Width and Height, so the size must be set before
 * centering. WaitCount and Bright are static and shared by every instance, and the bright methods
 * also change the library's global draw brightness.
 */
using System.Drawing;
using DxLibDLL;

namespace Kowaris_ex.DxUtility
{
    /// <summary>
    /// 各描画用クラスの基底クラスです。
    /// このクラスは継承して使用します。
    /// </summary>
    internal abstract class DxDrawing
    {
        /// <summary>
        /// This is static, so setting it lets every instance draw even when the frame is not a
        /// drawing frame; see EnabledDrawing.
        /// </summary>
        public static bool ForcedDrawing { get; set; } = false;

        /// <summary>
        /// 描画座標を取得・設定します。
        /// </summary>
        public Point Location
        {
            // Location has no storage of its own: it is built from X and Y, and writing it splits
            // the point back into them.
            get { return new Point(X, Y); }
            set { X = value.X; Y = value.Y; }
        }
        /// <summary>
        /// 描画領域を取得・設定します。
        /// </summary>
        public Rectangle DrawingArea { get; set; } = new Rectangle(new Point(), Program.WindowSize);
        /// <summary>
        /// 描画可能かを取得します。
        /// </summary>
        protected bool EnabledDrawing => Program.IsDrawingFrame || ForcedDrawing;
        /// <summary>
        /// 描画座標X軸値を取得・設定します。
        /// </summary>
        public int X { get; set; } = 0;
        /// <summary>
        /// 描画座標Y軸値を取得・設定します。
        /// </summary>
        public int Y { get; set; } = 0;

        /// <summary>
        /// 描画サイズを取得・設定します。
        /// </summary>
        public Size Size
        {
            get { return new Size(Width, Height); }
            set { Width = value.Width; Height = value.Height; }
        }
        /// <summary>
        /// 描画サイズ横幅を取得・設定します。
        /// </summary>
        public int Width { get; set; } = 0;
        /// <summary>
        /// 描画サイズ高さを取得・設定します。
        /// </summary>
        public int Height { get; set; } = 0;

        /// <summary>
        /// 境界値を取得・設定します。
        /// 主にスライドで使用されます。
        /// </summary>
        public int BoundaryValue { get; set; } = 0;

        /// <summary>
        /// 透明度を取得・設定します。
        /// </summary>
        public int Alpha { get; set; } = 0;
        /// <summary>
        /// 透明度の最大値を取得・設定します。
        /// </summary>
        public int MaxAlpha { get; set; } = 255;
        /// <summary>
        /// 透明度の最小値を取得・設定います。
        /// </summary>
        public int MinAlpha { get; set; } = 0;

        /// <summary>
        /// 加算合成度を取得・設定します。
        /// </summary>
        public int Blend { get; set; } = 0;
        /// <summary>
        /// 加算合成度の最大値を取得・設定します。
        /// </summary>
        public int MaxBlend { get; set; } = 255;
        /// <summary>
        /// 加算合成度の最小値を取得・設定します。
        /// </summary>
        public int MinBlend { get; set; } = 0;

        /// <summary>
        /// 時間を計るためのカウンタを取得・設定します。
        /// </summary>
        public static int WaitCount { get; set; } = 0;
        /// <summary>
        /// 明度を取得・設定します。
        /// </summary>
        public static int Bright { get; set; } = 255;

        /// <summary>
        /// 上下中央に描画するためのy座標を設定します。
        /// </summary>
        /// <param name="y">中央に描画するy座標を指定します。</param>
        public void SetCenter(int y) => Location = new Point(DrawingArea.X + ((DrawingArea.Width - Width) / 2), y);
        /// <summary>
        /// 左右中央に描画するためのx座標を設定します。
        /// </summary>
        /// <param name="x">中央に描画するx座標を指定します。</param>
        public void SetMiddle(int x) => Location = new Point(x, DrawingArea.Y + ((DrawingArea.Height - Height) / 2));
        /// <summary>
        /// 座標を中央にします。
        /// </summary>
        public void SetMiddleCenter() => Location = new Point(DrawingArea.X + ((DrawingArea.Width - Width) / 2), DrawingArea.Y + ((DrawingArea.Height - Height) / 2));

        /// <summary>
        /// 指定した値分、スライドさせます。
        /// 境界値を過ぎると境界値に設定され移動が停止します。
        /// 右から左にスライドします。
        /// </summary>
        /// <param name="value">どれくらいのスピードでスライドさせるかを指定します</param>
        /// <returns>境界値まで到達したかを返します。</returns>
        public bool SlideRightToLeft(int value)
        {
            // Moves left by value; for example, with X at 100, BoundaryValue 0 and value 30, calls
            // give 70, 40, 10, then -20 clamped to 0, returning true on the fourth call.
            X -= value;

            // Clamping stops overshoot, so the final position is exactly BoundaryValue and the
            // equality test below can succeed.
            if (X <= BoundaryValue)
            {
                X = BoundaryValue;
            }

            // Drawing happens on every call, including the one that reaches the boundary, so
            // callers need not draw separately while sliding.
            Draw();

            return X == BoundaryValue;
        }
        /// <summary>
        /// 指定した値分、スライドさせます。
        /// 境界値を過ぎると境界値に設定され移動が停止します。
        /// 左から右にスライドします。
        /// </summary>
        /// <param name="value">どれくらいのスピードでスライドさせるかを指定します</param>
        /// <returns">境界値まで到達したかを返します。</returns>
        public bool SlideLeftToRight(int value)
        {
            X += value;

            // This mirrors the right-to-left case, but the boundary is an upper limit here, so any
            // X past it is pulled back.
            if (BoundaryValue < X)
            {
                X = BoundaryValue;
            }

            Draw();

            return X == BoundaryValue;
        }
        /// <summary>
        /// 指定した値分、スライドさせます。
        /// 境界値を過ぎると境界値に設定され移動が停止します。
        /// 上から下にスライドします。
        /// </summary>
        /// <param name="value">どれくらいのスピードでスライドさせるかを指定します</param>
        /// <returns">境界値まで到達したかを返します。</returns>
        public bool SlideTopToBottom(int value)
        {
            Y += value;

            if (BoundaryValue < Y)
            {
                Y = BoundaryValue;
            }

            Draw();

            return Y == BoundaryValue;
        }
        /// <summary>
        /// 指定した値分、スライドさせます。
        /// 境界値を過ぎると境界値に設定され移動が停止します。
        /// 下から上にスライドします。
        /// </summary>
        /// <param name="value">どれくらいのスピードでスライドさせるかを指定します</param>
        /// <returns">境界値まで到達したかを返します。</returns>
        public bool SlideBottomToTop(int value)
        {
            Y -= value;

            if (Y < BoundaryValue)
            {
                Y = BoundaryValue;
            }

            Draw();

            return Y == BoundaryValue;
        }

        /// <summary>
        /// フェード用
        /// </summary>
        public void DrawAlpha()
        {
            // Alpha is passed as the blend parameter, so 0 draws nothing visible and the default
            // MaxAlpha of 255 draws fully opaque.
            DX.SetDrawBlendMode(DX.DX_BLENDMODE_ALPHA, Alpha);
            Draw();
            DX.SetDrawBlendMode(DX.DX_BLENDMODE_NOBLEND, 0);
        }
        /// <summary>
        /// フェードインします。
        /// </summary>
        /// <param name="value">フェードのスピードを指定します。</param>
        /// <returns>トランジションを終了するかを返します。</returns>
        public bool FadeIn(int value)
        {
            // Each call raises Alpha by value and clamps at MaxAlpha; for example, value 60 from 0
            // gives 60, 120, 180, 240, then 300 clamped to 255 and returns true.
            Alpha += value;

            if (MaxAlpha < Alpha)
            {
                Alpha = MaxAlpha;
            }

            DrawAlpha();

            return Alpha == MaxAlpha;
        }
        /// <summary>
        /// フェードアウトします。
        /// </summary>
        /// <param name="value">フェードのスピードを指定します。</param>
        /// <returns">トランジションを終了するかを返します。</returns>
        public bool FadeOut(int value)
        {
            Alpha -= value;

            if (Alpha < MinAlpha)
            {
                Alpha = MinAlpha;
            }

            DrawAlpha();

            return Alpha == MinAlpha;
        }

        /// <summary>
        /// 加算合成で描画します。
        /// </summary>
        public void DrawBlendAdd()
        {
            // Same pattern as DrawAlpha, but with additive blending at strength Blend, and no
            // blending restored afterwards.
            DX.SetDrawBlendMode(DX.DX_BLENDMODE_ADD, Blend);
            Draw();
            DX.SetDrawBlendMode(DX.DX_BLENDMODE_NOBLEND, 0);
        }
        /// <summary>
        /// 加算合成変化させます。
        /// </summary>
        /// <param name="value">加算合成度のスピードを指定します。</param>
        /// <returns>加算合成度の変化を終了するかを返します。</returns>
        public bool Blink(int value)
        {
            var flag = false;
            // Value may be positive or negative, and either limit sets flag, so the sign of value
            // decides which end is approached; a caller can reverse it when true is returned to
            // make the blend pulse.
            Blend += value;

            // The lower bound is checked first and uses <=, so landing exactly on MinBlend also
            // counts as finished.
            if (Blend <= MinBlend)
            {
                Blend = MinBlend;
                flag = true;
            }
            else if (MaxBlend <= Blend)
            {
                Blend = MaxBlend;
                flag = true;
            }

            DrawBlendAdd();

            return flag;
        }

        /// <summary>
        /// 時間を計ります。
        /// </summary>
        /// <param name="max">時間を計る最大値を指定します。</param>
        /// <returns>指定した時間が経ったかを返します。</returns>
        public static bool Wait(int max)
        {
            // WaitCount is static, so all callers share one counter; for example, Wait(3) returns
            // false, false, then true and resets the counter to 0.
            WaitCount++;
            if (WaitCount == max)
            {
                WaitCount = 0;
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 明度を最大に設定して描画します。
        /// </summary>
        public static void SetMaxBright()
        {
            // Also resets the stored Bright so later SetBrightUp or SetBrightDown steps start from
            // 255.
            DX.SetDrawBright(255, 255, 255);
            Bright = 255;
        }
        /// <summary>
        /// 明度を最小に設定して描画します。
        /// </summary>
        public static void SetMinBright()
        {
            // Everything drawn afterwards is black until brightness is raised, and Bright is set
            // to 0 to match.
            DX.SetDrawBright(0, 0, 0);
            Bright = 0;
        }
        /// <summary>
        /// 明度を上昇させます。
        /// </summary>
        /// <param name="value">上昇させる明度を指定します。</param>
        /// <returns>明度が最大に達したかを返します。</returns>
        public static bool SetBrightUp(int value)
        {
            // Steps the shared brightness up and clamps at 255; for example, from 0 with value 100
            // it gives 100, 200, then 300 clamped to 255, returning true.
            Bright += value;
            if (255 < Bright)
            {
                Bright = 255;
            }
            // The same level goes to red, green and blue, so the change evenly dims or brightens
            // all later drawing.
            DX.SetDrawBright(Bright, Bright, Bright);

            return Bright == 255;
        }
        /// <summary>
        /// 明度を降下させます。
        /// </summary>
        /// <param name="value">降下させる明度を指定します。</param>
        /// <returns>明度が最小に達したかを返します。</returns>
        public static bool SetBrightDown(int value)
        {
            Bright -= value;
            if (Bright < 0)
            {
                Bright = 0;
            }
            DX.SetDrawBright(Bright, Bright, Bright);

            return Bright == 0;
        }

        /// <summary>
        /// 抽象メソッドです。
        /// 描画処理に使用します。
        /// </summary>
        public abstract void Draw();
    }
}
