using System;
using System.Drawing;

namespace Arkanoid
{
	/// <summary>
	/// Double buffer for flicker-free drawing: draw into g, then Render copies the back buffer to
	/// the screen in one step.
	/// </summary>
	public class DBGraphics
	{
		private Bitmap mBackBuffer;
		/// <summary>
		/// Graphics of the back buffer; null until CreateDoubleBuffer is called.
		/// </summary>
		public Graphics g;

		/// <summary>
		/// (Re)creates the back buffer in the given size, compatible with the target graphics.
		/// </summary>
		public void CreateDoubleBuffer(Graphics g, int width, int height)
		{
			if (this.g != null)
			{
				this.g.Dispose();
				mBackBuffer.Dispose();
			}
			mBackBuffer = new Bitmap(Math.Max(width, 1), Math.Max(height, 1), g);
			this.g = Graphics.FromImage(mBackBuffer);
		}

		/// <summary>
		/// Copies the back buffer to the target graphics.
		/// </summary>
		public void Render(Graphics g)
		{
			if (mBackBuffer != null)
				g.DrawImageUnscaled(mBackBuffer, 0, 0);
		}
	}
}
