/*
 * Lays out and draws the frame around the block pool: the main frame, optional left and right side
 * frames with a NEXT label, two gauges, a line-count box, and two black overlays sized to the
 * pool. The constructor derives every position from the pool origin, so nothing needs placing
 * later. Init resets the gauges and the front overlay for a new round. DrawBack shades behind the
 * pool, Draw paints the frame parts, and DrawFront fades the overlay over the pool.
 */
using Kowaris_ex.DxUtility;
using Kowaris_ex.Properties;
using System.Drawing;

namespace Kowaris_ex.Game
{
	internal class GameFrameImage
	{
		private readonly DxImage GameFrame = DxResources.GameFrameImage.Clone();

		private readonly DxRectangle BlockPoolRect = new DxRectangle();

		private readonly DxRectangle FrontPoolRect = new DxRectangle();

		public int BlockPoolAlpha
		{
			get
			{
				return BlockPoolRect.Alpha;
			}
			set
			{
				BlockPoolRect.Alpha = value;
			}
		}

		public GaugeManager Gauge
		{
			get;
			private set;
		}

		public GaugeManager Gauge2
		{
			get;
			private set;
		}

		public bool IsShowGauge2
		{
			get;
			set;
		}

		private readonly DxImage GameLeftSideFrameImage = DxResources.GameSideFrameImage.Clone();

		private readonly DxImage GameRightSideFrameImage = DxResources.GameSideFrameImage.Clone();

		public bool LeftFrameVisible
		{
			get;
			set;
		} = true;


		public bool RightFrameVisible
		{
			get;
			set;
		} = true;


		/// <summary>
		/// Inner area inset 10 px on every side; a 100x200 frame at (0,0) gives (10,10,80,180).
		/// </summary>
		public Rectangle LeftFrameRect => new Rectangle(GameLeftSideFrameImage.X + 10, GameLeftSideFrameImage.Y + 10, GameLeftSideFrameImage.Width - 20, GameLeftSideFrameImage.Height - 20);

		public Rectangle RightFrameRect => new Rectangle(GameRightSideFrameImage.X + 10, GameRightSideFrameImage.Y + 10, GameRightSideFrameImage.Width - 20, GameRightSideFrameImage.Height - 20);

		private readonly DxString NextText = new DxString("NEXT", DxStringSize.Default);

		public string LineCountText
		{
			get
			{
				return LineCountTextImage.DrawingString;
			}
			set
			{
				LineCountTextImage.DrawingString = value;
				// Re-centred after each change so text of a new width stays centred in the area
				// set from LineCountBack.
				LineCountTextImage.SetMiddleCenter();
			}
		}

		public bool LineCountVisible
		{
			get;
			set;
		}

		private DxRectangle LineCountBack = new DxRectangle();

		private DxString LineCountTextImage = new DxString("0000", DxStringSize.VerySmall);

		public Point Location => GameFrame.Location;

		public Size Size => GameFrame.Size;

		public GameFrameImage(Point blockPoolOrigin)
		{
			// The frame starts 40 px left of and 10 px above the pool origin.
			GameFrame.Location = new Point(blockPoolOrigin.X - 40, blockPoolOrigin.Y - 10);
			BlockPoolRect.Location = blockPoolOrigin;
			FrontPoolRect.Location = blockPoolOrigin;
			// Side frames sit flush against the main frame's left and right edges, top-aligned
			// with it.
			GameLeftSideFrameImage.Location = new Point(GameFrame.X - GameLeftSideFrameImage.Width, GameFrame.Y);
			GameRightSideFrameImage.Location = new Point(GameFrame.X + GameFrame.Width, GameFrame.Y);
			NextText.DrawingArea = new Rectangle(GameRightSideFrameImage.Location, GameRightSideFrameImage.Size);
			NextText.SetCenter(GameRightSideFrameImage.Y + 22);
			// 30 px left of the pool, which is 10 px inside the frame's left edge; both gauges
			// share this spot.
			Point progressBarLocation = new Point(blockPoolOrigin.X - 30, blockPoolOrigin.Y);
			Gauge = new GaugeManager(progressBarLocation);
			Gauge2 = new GaugeManager(progressBarLocation);
			Settings settings = Settings.Default;
			// Percentage mapped to alpha: 50 gives 2.55 * 50 = 127.5, truncated to 127.
			BlockPoolRect.Alpha = (int)(2.55f * settings.BlockPoolBackShadingRate);
			BlockPoolRect.Size = GameManager.BlockPoolSize;
			BlockPoolRect.RectangleColor = DxColor.Black;
			FrontPoolRect.Size = GameManager.BlockPoolSize;
			FrontPoolRect.RectangleColor = DxColor.Black;
			// Caps the front overlay at about half opacity.
			FrontPoolRect.MaxAlpha = 127;
			LineCountBack.Alpha = 204;
			LineCountBack.RectangleColor = DxColor.DefaultBlueBlock;
			// Sized from the initial "0000" text, so later text does not resize the box.
			LineCountBack.Size = LineCountTextImage.Size;
			// Its bottom edge touches the frame's top edge.
			LineCountBack.Location = new Point(GameFrame.Location.X, GameFrame.Location.Y - LineCountBack.Height);
			LineCountTextImage.DrawingArea = new Rectangle(LineCountBack.Location, LineCountBack.Size);
		}

		public void Init()
		{
			Gauge.SetProgress(0f);
			Gauge2.SetProgress(0f);
			// The front overlay fades in again from fully transparent.
			FrontPoolRect.Alpha = 0;
		}

		public void DrawBack()
		{
			BlockPoolRect.DrawAlpha();
		}

		public void DrawFront()
		{
			FrontPoolRect.FadeIn(5);
		}

		public void Draw()
		{
			GameFrame.Draw();
			Gauge.Draw();
			if (IsShowGauge2)
			{
				Gauge2.Draw();
			}
			if (LeftFrameVisible)
			{
				GameLeftSideFrameImage.Draw();
			}
			// The NEXT label belongs to the right frame and is hidden with it.
			if (RightFrameVisible)
			{
				GameRightSideFrameImage.Draw();
				NextText.Draw();
			}
			if (LineCountVisible)
			{
				LineCountBack.DrawAlpha();
				LineCountTextImage.Draw();
			}
		}
	}
}
