/*
 * Falling, spinning pickup that, when caught by the shuttle, asks the powerup manager to activate
 * its type, plays a collect sound panned by its horizontal position and spawns a one-shot ring of
 * particles at shuttle height.
 */
using System.Windows.Forms;


using Tao.OpenGl;


namespace Arkanoid
{
	public class PowerupExpandShuttle : PowerupBase
	{
		private const float yRotPerSec = 360;

		private float yRotation = 0;

		public PowerupExpandShuttle(Vector3 position, int type) : base(position, type)
		{
		}

		/// <summary>
		/// Returns false once the pickup reaches the field bottom or is caught, and true while it
		/// is still falling; the bottom test runs first, so a pickup that touches both in one frame
		/// is dropped without activating.
		/// </summary>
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
				// The time-to-live passed here comes from mDuration, which is not set in this class.
				manager.ActivatePowerup(mType, mDuration, ball);
				// Maps x from 0..GameFieldSize[0] to a pan of -1000..1000; a pickup at the field
				// center gives 0.
				Globals.Sounds.Play(Sounds.Event.Collect_Powerup, (int)((mPosition.x * 2000 / Globals.GameFieldSize[0]) - 1000));
				ExpandingRingEmitter emitter=new ExpandingRingEmitter();
				emitter.spawn(new Vector3(mPosition.x,shuttle.mShuttleSize[1],mPosition.z),1.4f,3f,300,ParticleSystemManager.Instance.GetOpenGLIndexForParticleTexture("ringParticle"));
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
			Gl.glMaterialfv(Gl.GL_FRONT_AND_BACK, Gl.GL_EMISSION, new float[] {0.1f, 0.5f, 0.5f, 0});
			Globals.Models.Render(Models.Model.PU_DestroyerBall);

			Gl.glPopAttrib();
			Gl.glPopMatrix();
		}
	}
}
