/*
 * Wraps one DxLib graphic handle loaded from an image file, records its file name and creation
 * time, and draws it at the inherited position in several ways: plain, stretched, mirrored,
 * rotated, translucent, or cropped to a wipe rectangle. Clones share the same handle, so Release
 * on any copy frees the graphic for all of them.
 */
using System;
using System.Drawing;
using System.IO;
using DxLibDLL;

namespace Kowaris_ex.DxUtility
{
	internal class DxImage : DxDrawing
	{
		/// <summary>
		/// DxLib graph handle; LoadGraph yields -1 when loading fails, which is what Enabled
		/// checks.
		/// </summary>
		private int Handle;

		public string FilePath { get; set; }
		public string FileName { get; private set; }
		public DateTime CreateTime { get; private set; }
		public bool IsSelected { get; set; } = false;
		public bool Enabled => Handle != -1;

		/// <summary>
		/// Source rectangle for DrawWipe and DrawWipeAlpha; the constructor starts it at the full
		/// image, so a reveal must shrink WipeWidth or WipeHeight first.
		/// </summary>
		public int WipeLeft { get; set; }
		public int WipeTop { get; set; }
		public int WipeWidth { get; set; }
		public int WipeHeight { get; set; }

		private DxImage() { }

		public DxImage(string filePath)
		{
			this.FilePath = filePath;
			this.FileName = Path.GetFileName(filePath);
			this.CreateTime = File.GetCreationTime(filePath);
			this.Handle = DX.LoadGraph(FilePath);
			DX.GetGraphSize(Handle, out var width, out var height);
			this.Size = new Size(width, height);
			this.WipeWidth = width;
			this.WipeHeight = height;
		}

		public DxImage(string folderPath, string fileName) : this(Path.Combine(folderPath, fileName))
		{
		}

		public override void Draw()
		{
			if (EnabledDrawing)
			{
				DX.DrawGraph(X, Y, Handle, DX.TRUE);
			}
		}

		public void DrawExtend()
		{
			if (EnabledDrawing)
			{
				DX.DrawExtendGraph(X, Y, X + Width, Y + Height, Handle, DX.TRUE);
			}
		}

		public void DrawTurn()
		{
			if (EnabledDrawing)
			{
				DX.DrawTurnGraph(X, Y, Handle, DX.TRUE);
			}
		}

		public void DrawTurnAlpha()
		{
			if (EnabledDrawing)
			{
				// Alpha blending stays on until reset, so the mode is switched back to no-blend
				// afterwards to keep later draws opaque.
				DX.SetDrawBlendMode(DX.DX_BLENDMODE_ALPHA, Alpha);
				DX.DrawTurnGraph(X, Y, Handle, DX.TRUE);
				DX.SetDrawBlendMode(DX.DX_BLENDMODE_NOBLEND, 0);
			}
		}

		/// <summary>
		/// Grows the revealed height by value, clamps it to Height and draws that top strip; for
		/// example Height 100, WipeHeight 90 and value 20 give 110, clamped to 100, so it returns
		/// true.
		/// </summary>
		public bool WipeTopToBottom(int value)
		{

			WipeHeight += value;

			if (Height < WipeHeight)
			{
				WipeHeight = Height;
			}
			if (EnabledDrawing)
			{
				DX.DrawRectGraph(X, Y, 0, 0, WipeWidth, WipeHeight, Handle, DX.TRUE, DX.FALSE);
			}

			return Height == WipeHeight;
		}

		public void DrawWipe()
		{
			if (EnabledDrawing)
			{
				DX.DrawRectGraph(X, Y, WipeLeft, WipeTop, WipeWidth, WipeHeight, Handle, DX.TRUE, DX.FALSE);
			}
		}

		public void DrawWipeAlpha()
		{
			if (EnabledDrawing)
			{
				DX.SetDrawBlendMode(DX.DX_BLENDMODE_ALPHA, Alpha);
				DX.DrawRectGraph(X, Y, WipeLeft, WipeTop, WipeWidth, WipeHeight, Handle, DX.TRUE, DX.FALSE);
				DX.SetDrawBlendMode(DX.DX_BLENDMODE_NOBLEND, 0);
			}
		}

		public void Rotate(int value)
		{
			int centerX = X + (Width / 2);
			int centerY = Y + (Height / 2);

			if (EnabledDrawing)
			{
				// DrawRotaGraph centres the image on the given point; value is in degrees, so 90
				// becomes π/2 radians.
				DX.DrawRotaGraph(centerX, centerY, 1.0, Math.PI / 180 * value, Handle, DX.TRUE);
			}
		}

		/// <summary>
		/// The copy shares the handle instead of loading again; CreateTime, IsSelected, WipeLeft
		/// and WipeTop keep their defaults.
		/// </summary>
		public DxImage Clone()
		{
			return new DxImage()
			{
				Handle = Handle,
				FilePath = FilePath,
				FileName = FileName,
				Location = Location,
				Size = Size,
				WipeWidth = WipeWidth,
				WipeHeight = WipeHeight,
			};
		}

		public void Release()
		{
			DX.DeleteGraph(Handle);
		}
	}
}
