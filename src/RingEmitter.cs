using System.Collections;

using Tao.OpenGl;

namespace Arkanoid
{
	/// <summary>
	/// this particle is used by the ring emitter particle system
	/// </summary>
	public class RingParticle : Particle
	{
		private Vector3 mInitialOffset = new Vector3();
		public Vector3 InitialOffset
		{
			get { return mInitialOffset; }
			set { mInitialOffset = value; }
		}

		private Vector3 mVelocity = new Vector3();
		public Vector3 Velocity
		{
			get { return mVelocity; }
			set { mVelocity = value; }
		}
	}

	public class RingEmitter : ParticleSystem
	{
		private float TimeToLive;		// emitter time to live
		private float Radius;			// initial positioning radius
		/// <summary>
		/// Particles rise from SystemPosition.y and snap back once they pass this height above it.
		/// </summary>
		private float Height;			// max. height after min (when reaching max: resetting all to min height again)
		private float particleSize;		// particle quad size
		private int NumParticles;		// total number of the system particles
		private int Texture;			// texture id
		private System.Random rand = new System.Random();

		private ArrayList particleList;

		/// <summary>
		/// spawn the emitter with given variables
		/// </summary>
		/// <param name="pos">system center</param>
		/// <param name="radius">initial positioning radius</param>
		/// <param name="height">gap between min and max. height</param>
		/// <param name="psize">particles quad size</param>
		/// <param name="numParticles">total number of system particles</param>
		/// <param name="texture">openGL texture id</param>
		public void spawn( Vector3 pos, float radius, float height, float psize, int numParticles, int texture )
		{
			SystemPosition = pos;
			Radius = radius;
			Height = height;
			particleSize = psize;
			NumParticles = numParticles;
			particleList = new ArrayList( NumParticles );
			Texture = texture;

			initialize();
		}

		/// <summary>
		/// initialize the particles
		/// </summary>
		private void initialize()
		{
			for( int i = 0; i < NumParticles; i++ )
			{
				RingParticle p = new RingParticle();

				p.InitialOffset = new Vector3( -50 + rand.Next( 0, 100 ), 0, -50 + rand.Next( 0, 100 ) );
				p.InitialOffset = Vector3.Normalize( p.InitialOffset );
				// Points spread on a circle of Radius in the XZ plane, at the system's height.
				p.InitialOffset = p.InitialOffset * Radius;

				p.Position = new Vector3( SystemPosition.x + p.InitialOffset.x, SystemPosition.y, SystemPosition.z + p.InitialOffset.z );
				// Upward speed is 1 to 5 units per second, a whole number, so particles rise at
				// different rates.
				p.Velocity = new Vector3( 0, 1 + rand.Next( 0, 5 ), 0 );

				particleList.Add( p );
			}
		}

		/// <summary>
		/// Only height is reset; Dead is never set, so this system is meant for the looping list.
		/// </summary>
		public override void Reset()
		{
			for( int i = 0; i < particleList.Count; i++ )
			{
				RingParticle p = (RingParticle) particleList[i];
				p.Position = new Vector3( p.Position.x, SystemPosition.y, p.Position.z );
			}
		}

		public override void Update( double elapsedSeconds )
		{
			for( int i = 0; i < particleList.Count; i++ )
			{
				// Crossing the top costs one frame: the particle only snaps back and does not move
				// in that frame.
				if( ((RingParticle) particleList[i]).Position.y > SystemPosition.y + Height )
				{
					RingParticle p = (RingParticle) particleList[i];
					p.Position = new Vector3( p.Position.x, SystemPosition.y, p.Position.z );
				}
				else
				{
					((RingParticle) particleList[i]).Position += ((RingParticle) particleList[i]).Velocity * (float) elapsedSeconds;
				}
			}
		}

		public override void Render()
		{
			Gl.glBlendFunc( Gl.GL_SRC_ALPHA, Gl.GL_ONE );
			Gl.glEnable( Gl.GL_BLEND );
			Gl.glPushAttrib( Gl.GL_ALL_ATTRIB_BITS );
			Gl.glDisable( Gl.GL_DEPTH_TEST );
			Gl.glBindTexture( Gl.GL_TEXTURE_2D, Texture );

			for( int i = 0; i < particleList.Count; i++ )
			{
				((Particle) particleList[i]).Render( particleSize );
			}

			Gl.glPopAttrib();
			Gl.glEnable( Gl.GL_DEPTH_TEST );
			Gl.glDisable( Gl.GL_BLEND );
		}
	}
}
