/*
 * Money pickup that falls and spins until it hits the field bottom or the shuttle. Catching it
 * activates its type through the powerup manager, which for type 2 adds moneybonus points, then
 * plays the collect sound and spawns a smaller ring burst than the other pickups use.
 */
using System.Windows.Forms;


using Tao.OpenGl;


namespace Arkanoid
{
	public class PowerupMoney : PowerupBase
	{
		private const float yRotPerSec = 360;
		/// <summary>
		/// Value of the money bonus, added by ActivatePowerup.
		/// </summary>
		public const int moneybonus = 10;

		protected double mTimeToLive = 0;
		private float yRotation = 0;

		public PowerupMoney(Vector3 position, int type) : base(position, type)
		{
		}

		public override bool Update(double elapsedSeconds, Shuttle shuttle, Ball ball, PowerupManager manager)
		{
			mPosition.y -= (float)(mDropSpeed * elapsedSeconds);
			yRotation   += (float)(yRotPerSec * elapsedSeconds);
			if(yRotation > yRotPerSec)
			{
				yRotation -= yRotPerSec;
			}

			if(CollideWithGameFieldBottom())
				return false;
			if(CollideWithShuttle(shuttle))
			{
				manager.ActivatePowerup(mType, mTimeToLive, ball);
				Globals.Sounds.Play(Sounds.Event.Collect_Powerup, (int)((mPosition.x * 2000 / Globals.GameFieldSize[0]) - 1000));
				ExpandingRingEmitter emitter=new ExpandingRingEmitter();
				// Half the ring size and particle count of the other pickups' bursts: 0.7 and 150
				// against 1.4 and 300.
				emitter.spawn(new Vector3(mPosition.x,shuttle.mShuttleSize[1],mPosition.z),.7f,3f,150,ParticleSystemManager.Instance.GetOpenGLIndexForParticleTexture("ringParticle"));
				ParticleSystemManager.Instance.AddOneTimeParticleSystem(emitter);
				return false;
			}
			return true;
		}

		public override void Render()
		{
			Gl.glPushMatrix();
			// Pushing all attributes lets the matching pop undo the material changes below, so
			// later draws keep their own material.
			Gl.glPushAttrib(Gl.GL_ALL_ATTRIB_BITS);
			Gl.glTranslatef(mPosition.x, mPosition.y, mPosition.z);
			// The negated angle makes this model spin the opposite way to the other pickups.
			Gl.glRotatef(-yRotation, 0, 1, 0);

			Gl.glMaterialfv(Gl.GL_FRONT_AND_BACK, Gl.GL_AMBIENT_AND_DIFFUSE, new float[] {0.5f, 0.5f, 0.5f, 1});
			Gl.glMaterialfv(Gl.GL_FRONT_AND_BACK, Gl.GL_SPECULAR, new float[] {1f, 1f, 1f, 1});
			Gl.glMaterialfv(Gl.GL_FRONT_AND_BACK, Gl.GL_SHININESS, new float[] {100});
			Gl.glMaterialfv(Gl.GL_FRONT_AND_BACK, Gl.GL_EMISSION, new float[] {0.2f, 0.2f, 0.1f, 0});
			Globals.Models.Render(Models.Model.PU_Money);

			Gl.glPopAttrib();
			Gl.glPopMatrix();
		}
	}
}
