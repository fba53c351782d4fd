using System;
using System.Drawing;
using System.Windows.Forms;
using Tao.OpenGl;

namespace Arkanoid
{
	/// <summary>
	/// The Shuttle is the "normal" part of the game, that the player controlles to keep the ball inthe level.
	/// </summary>
	public class Shuttle
	{
		#region Fields
		/// <summary>
		/// Hight of the ground of the Level
		/// </summary>
		public const int mShuttleAboveGround = 0;

		/// <summary>
		/// Z-dimension of the shuttle
		/// </summary>
		public const int mShuttleDepth = 30;
		
		/// <summary>
		/// the maximum speed the shuttle can achieve
		/// </summary>		
		private const float maxSpeed = 600;

		private const float SpeedFactor = 25;

		private int mTexID;			// OpenGL Texture ID

		/// <summary>
		/// Size of the three dimensional shuttle, as int[3] array (size_x, size_y, size_z)
		/// </summary>
		public int[] mShuttleSize = shuttleSizeMedium;

		/// <summary>
		/// Size of a small Shuttle
		/// </summary>
		static int[] shuttleSizeSmall = {50, 5, 20};

		/// <summary>
		/// Size of a medium sized Shuttle (normal)
		/// </summary>
		static int[] shuttleSizeMedium = {100, 10, 40};

		/// <summary>
		/// Size of a large Shuttle
		/// </summary>
		static int[] shuttleSizeLarge = {150, 15, 50};

		/// <summary>
		/// Size of an extra large Shuttle
		/// </summary>
		static int[] shuttleSizeXLarge = {200, 20, 60};

		public enum Size : int { small=0, medium=1, large=2, xlarge=3 };

		private Model3DS model = new Model3DS();

		private float desiredPos = 0;
		private float currentPos = 0;

		private float currentSpeed = 0;

		#endregion

		#region Methods
		public Shuttle()
		{
			mTexID = OpenGLHelper.LoadTexture( Globals.TexBasePath + "Shuttle.jpg" );
		}

		/// <summary>
		/// Sets the Size of the shuttle (height and width)
		/// </summary>
		/// <param name="size">new size</param>
		public void SetShuttleSize(Size size)
		{
			switch ( size )
			{
				case Size.small:
					mShuttleSize = shuttleSizeSmall;
					break;
				case Size.medium:
					mShuttleSize = shuttleSizeMedium;	
					break;
				case Size.large:
					mShuttleSize = shuttleSizeLarge;
					break;
				case Size.xlarge:
					mShuttleSize = shuttleSizeXLarge;
					break;
			}
		}

		/// <summary>
		/// Sets the new desired position of the shuttle
		/// </summary>
		/// <param name="x">Mouse X-Position; X-Position the Shuttle will be moved to</param>
		public void SetDesiredPos( int x )
		{
			// Maps the mouse x over the panel width to the range the shuttle's left edge can
			// reach; e.g. field 600, shuttle 100, panel 800, mouse 400 gives 250.
			int newPos = ( Globals.GameFieldSize[0] - mShuttleSize[0] ) * x / Globals.OGLPanelWidth; 
			// Clamps the right edge; a negative x is not clamped at the left.
			if ( newPos + mShuttleSize[0] >= Globals.GameFieldSize[0]  )
				desiredPos = Globals.GameFieldSize[0] - mShuttleSize[0];
			else
				desiredPos = newPos;
		}

		/// <summary>
		/// Gets the current speed of the Shuttle
		/// </summary>
		public float CurrentSpeed
		{
			get { return currentSpeed; }
		}

		/// <summary>
		/// Gets the maximum speed the Shuttle can achieve
		/// </summary>
		public float MaxSpeed
		{
			get { return maxSpeed; }
		}

		/// <summary>
		/// Gets the the current position of the Shuttle
		/// </summary>
		public float CurrentPos
		{
			get { return currentPos; }
		}

		/// <summary>
		/// Updates the position of the shuttle (moves the shuttle)
		/// </summary>
		public void update(double elapsedSeconds)
		{
			float PositionDifference = desiredPos - CurrentPos ;	// in units (px)
			
			// Calculate the desired speed, at most maxSpeed either way.
			currentSpeed = PositionDifference * SpeedFactor;
			currentSpeed = Math.Max( -maxSpeed, Math.Min( maxSpeed, currentSpeed ) );

			// The new position depends on the time that has past since the last update,
			// as well as on the current speed.
			currentPos += (float)( currentSpeed * elapsedSeconds );
		}

		/// <summary>
		/// Renders the shuttle in brown
		/// </summary>
		public void render()
		{	
			OpenGLHelper.DrawCuboid( new int[3]{(int) Math.Round( CurrentPos ), 
												mShuttleAboveGround, mShuttleDepth},
									   mShuttleSize, new int[1]{mTexID}, Color.Transparent );
		}
		#endregion
	}
}
