/*
 * Maps numeric powerup types to pickup objects and applies or removes their effects. It also
 * tracks a wind power meter that drains while gravity is active and is drawn as a segmented bar.
 * The type number is shared by PowerupNames, SpawnPowerup, ActivatePowerup, StopPowerup and the
 * PowerupAliveTimes array, so their indices must stay in step. PowerupManager stores each
 * activated type's time-to-live and changes ball, shuttle or score state directly.
 */
using System;
using System.Drawing;


using Tao.OpenGl;


namespace Arkanoid
{
	public class Powerups
	{
		/// <summary>
		/// Index equals type number; PowerupCount, here 5, sizes the per-type timer array.
		/// </summary>
		public static string[] PowerupNames = new string[] {"None", "DestroyerBall", "Money", "Expand Shuttle", "Extra Ball"};
		public static int PowerupCount = PowerupNames.Length;

		/// <summary>
		/// Type 0 and any unknown type yield null, so callers must check for it.
		/// </summary>
		public static PowerupBase SpawnPowerup(int type, Vector3 posistion)
		{
			switch(type)
			{
				case 1:
				return new PowerupDestroyerBall(posistion, type);
				case 2:
				return new PowerupMoney(posistion, type);
				case 3:
				return new PowerupExpandShuttle(posistion, type);
				case 4:
				return new PowerupExtraBall(posistion, type);
				default:
				return null;
			}
		}
	}

	public partial class PowerupManager
	{
		private double[] PowerupAliveTimes = new double[Powerups.PowerupCount];

		private float mCurrentWindPower = mWindMaxPower;
		private const float mWindMaxPower = 100.0f; //Die maximal Kraft eines Windstoss
		private const float mWindRestoreRate = 1; //pro Sekunde
		private const float mWindTakedownRate = 25; //pro Sekunde

		public PowerupManager()
		{
			Array.Clear(PowerupAliveTimes, 0, Powerups.PowerupCount);
		}


		public void Render()
		{
			RenderWind();
		}

		public void StopPowerup(int type, Ball ball)
		{
			switch(type)
			{
				case 1:
				ball.IsDestroyerBall = false;
				break;
				case 3:
				Globals.GameInstance.SetShuttleSize(Shuttle.Size.medium);
				break;
				//Extra-Ball und Money brauchen nichts zu stoppen
			}
		}

		public void ActivatePowerup(int type, double timeToLive, Ball ball)
		{
			// A type of PowerupCount or more throws here before any effect is applied.
			PowerupAliveTimes[type] = timeToLive;
			switch(type)
			{
				case 1:
					ball.IsDestroyerBall = true;
				break;
				case 2:
					Globals.GameInstance.AddPoints(PowerupMoney.moneybonus);
				break;
				case 3:
					Globals.GameInstance.SetShuttleSize(Shuttle.Size.large);
				break;
				case 4:
					Globals.GameInstance.AddBall(1);
				break;
			}
		}


		public void StopAll(Ball ball)
		{
			Array.Clear(PowerupAliveTimes, 0, Powerups.PowerupCount);
			mCurrentWindPower = mWindMaxPower;
			Update(0, ball);
		}

		private void UpdateWind(double elapsedSeconds, Ball ball)
		{
			// Restoring runs before draining, so while wind is active power falls by a net 24 per
			// second; e.g. from 100 a 0.1 s step stays capped at 100, then drops to 97.5.
			mCurrentWindPower = (float)Math.Min(mCurrentWindPower + (elapsedSeconds * mWindRestoreRate), mWindMaxPower);

			// With zero gravity the method leaves before touching windAllowed, so the ball keeps
			// its previous flag while power only refills.
			if(Ball.gravity.x == 0 && Ball.gravity.y == 0 && Ball.gravity.z == 0)
				return; //Keine Schwerkraft-Keine Kraftanstiegserhöhung
			
			if(mCurrentWindPower >= mWindRestoreRate) //hast du genügend Kraft um einen Wind zu starten
			{
				mCurrentWindPower = (float)Math.Max(mCurrentWindPower - (elapsedSeconds * mWindTakedownRate), 0);
				ball.windAllowed = true;
			}
			else
				ball.windAllowed = false;
		}

		private void RenderWind()
		{
			Gl.glPushAttrib(Gl.GL_ALL_ATTRIB_BITS);

			Gl.glMaterialfv(Gl.GL_FRONT_AND_BACK, Gl.GL_AMBIENT_AND_DIFFUSE, new float[] {0.5f,0.5f,0.5f, 1}); 
			Gl.glMaterialfv(Gl.GL_FRONT_AND_BACK, Gl.GL_SPECULAR, new float[] {1f, 1f, 1f, 1}); 
			Gl.glMaterialfv(Gl.GL_FRONT_AND_BACK, Gl.GL_SHININESS, new float[] {100}); 
			Gl.glMaterialfv(Gl.GL_FRONT_AND_BACK, Gl.GL_EMISSION, new float[] {1,0,0,0});
			OpenGLHelper.Font3D.DrawString(630, 276, 101, Color.Red, "Wind", 20);

			Gl.glMaterialfv(Gl.GL_FRONT_AND_BACK, Gl.GL_EMISSION, new float[] {0,0,0,0}); 
			OpenGLHelper.DrawAxisAlignedTexturedRectangle(new int[] {619, 159, 101}, new int[] {22, 102, 0}, new float[]{0,0,1}, -1, Color.Black);
			for(int i=0; i<10; ++i)
			{
				// Lit segments equal power/10 rounded to even, e.g. 47 lights 5 segments and 45
				// lights 4.
				if(i >= Math.Round(mCurrentWindPower/10))
					break;
				Color col = Color.Green;
				if(i<6)
					col = Color.Yellow;
				if(i<3)
					col = Color.Red;
				// Integer division turns each nonzero channel of these colors into 1 (255/255, and
				// 255/128 for Green), so the emission is full red, yellow or green.
				Gl.glMaterialfv(Gl.GL_FRONT_AND_BACK, Gl.GL_EMISSION, new float[] {col.R==0? 0:255/col.R, col.G==0? 0:255/col.G, col.B==0? 0:255/col.B,0});
				OpenGLHelper.DrawAxisAlignedTexturedRectangle(new int[] {620, 160+(10*i), 101}, new int[] {20, 10, 0}, new float[]{0,0,1}, -1, col);
			}


			Gl.glPopAttrib();
		}
	}
}
