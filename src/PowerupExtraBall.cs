/*
 * Spinning pickup that drops each frame and, once the shuttle catches it, activates its powerup
 * type with a zero time-to-live, plays the collect sound and spawns a star-textured ring burst;
 * Render draws it at its position under its own pushed matrix and attributes.
 */
using System.Windows.Forms;


using Tao.OpenGl;


namespace Arkanoid
{
	public class PowerupExtraBall : PowerupBase
	{
		private const float yRotPerSec = 360*2;
		private double mTimeToLive = 0;
		private float yRotation = 0;

		public PowerupExtraBall(Vector3 position, int type) : base(position, type)
		{
		}

		public override bool Update(double elapsedSeconds, Shuttle shuttle, Ball ball, PowerupManager manager)
		{
			mPosition.y -= (float)(mDropSpeed * elapsedSeconds);
			// Spins two turns per second and wraps at 360 degrees; e.g. from 300 a 0.1 s frame
			// adds 72 to reach 372, which wraps to 12.
			yRotation   += (float)(yRotPerSec * elapsedSeconds);
			if(yRotation > 360)
			{
				yRotation -= 360;
			}

			if(CollideWithGameFieldBottom())
				return false;
			if(CollideWithShuttle(shuttle))
			{
				// mTimeToLive stays 0, so the manager's alive-time slot for this type is set to
				// zero.
				manager.ActivatePowerup(mType, mTimeToLive, ball);
				Globals.Sounds.Play(Sounds.Event.Collect_Powerup, (int)((mPosition.x * 2000 / Globals.GameFieldSize[0]) - 1000));
				ExpandingRingEmitter emitter=new ExpandingRingEmitter();
				emitter.spawn(new Vector3(mPosition.x,shuttle.mShuttleSize[1],mPosition.z),1.4f,3f,300,ParticleSystemManager.Instance.GetOpenGLIndexForParticleTexture("star3"));
				ParticleSystemManager.Instance.AddOneTimeParticleSystem(emitter);
				return false;
			}
			return true;
		}

		public override void Render()
		{
			Gl.glPushMatrix();
			Gl.glPushAttrib(Gl.GL_ALL_ATTRIB_BITS);
			Gl.glTranslatef(mPosition.x, mPosition.y, mPosition.z);
			Gl.glRotatef(yRotation, 0, 1, 0);

			Gl.glMaterialfv(Gl.GL_FRONT_AND_BACK, Gl.GL_AMBIENT_AND_DIFFUSE, new float[] {0.5f, 0.5f, 0.5f, 1});
			Gl.glMaterialfv(Gl.GL_FRONT_AND_BACK, Gl.GL_SPECULAR, new float[] {1f, 1f, 1f, 1});
			Gl.glMaterialfv(Gl.GL_FRONT_AND_BACK, Gl.GL_SHININESS, new float[] {100});
			Gl.glMaterialfv(Gl.GL_FRONT_AND_BACK, Gl.GL_EMISSION, new float[] {0.1f, 0.1f, 0.9f, 0});
			Globals.Models.Render(Models.Model.PU_DestroyerBall);

			Gl.glPopAttrib();
			Gl.glPopMatrix();
		}
	}
}
