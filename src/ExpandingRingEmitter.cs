using System.Collections;
using System.Drawing;
using Tao.OpenGl;

namespace Arkanoid
{
	/// <summary>
	/// this particle is used by the expanding ring emitter particle system
	/// </summary>
	public class ExpandingRingParticle : Particle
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


	/// <summary>
	/// expanding ring emitter particle system that emits a star-like explosion of particles
	/// </summary>
	public class ExpandingRingEmitter : ParticleSystem
	{
		/// <summary>
		/// Seconds until Update marks the system dead.
		/// </summary>
		private float TimeToLive;		// emitter time to live
		private float life;				// current life time
		private float ParticleSize;		// particle quad size
		private int NumParticles;		// total number of the system particles
		private int Texture;			// texture id
		private System.Random rand = new System.Random();

		private ArrayList particleList;

		private Color mColor = Color.White;
		public Color Color
		{
			get { return mColor; }
			set { mColor = value; }
		}

		/// <summary>
		/// initialize the particles, alternate between planes
		/// </summary>
		private void initialize()
		{
			// Each third lies in one plane (XZ, XY, YZ). Integer division drops the remainder, so
			// 100 gives 99 particles.
			for( int i = 0; i < NumParticles / 3; i++ )
			{
				ExpandingRingParticle p = new ExpandingRingParticle();

				// A random direction in the plane, made unit length. If both random parts come out
				// as zero the vector is zero before normalizing.
				p.InitialOffset = new Vector3( -50 + rand.Next( 0, 100 ), 0, -50 + rand.Next( 0, 100 ) );
				p.InitialOffset = Vector3.Normalize( p.InitialOffset );

				// All particles move outward at 16 units per second and start 1 unit from the
				// centre.
				p.Velocity = p.InitialOffset * 16;

				p.Position = SystemPosition + p.InitialOffset;

				particleList.Add( p );
			}

			for( int i = 0; i < NumParticles / 3; i++ )
			{
				ExpandingRingParticle p = new ExpandingRingParticle();
				
				p.InitialOffset = new Vector3(  -50 + rand.Next(0,100), -50 + rand.Next(0,100), 0 );
				p.InitialOffset = Vector3.Normalize( p.InitialOffset );

				p.Velocity = p.InitialOffset*16;

				p.Position = SystemPosition + p.InitialOffset;
				particleList.Add( p );
			}

			for( int i = 0; i < NumParticles / 3; i++ )
			{
				ExpandingRingParticle p = new ExpandingRingParticle();

				p.InitialOffset = new Vector3( 0, -50 + rand.Next( 0, 100 ), -50 + rand.Next( 0, 100 ) );
				p.InitialOffset = Vector3.Normalize( p.InitialOffset );

				p.Velocity = p.InitialOffset * 16;

				p.Position = SystemPosition + p.InitialOffset;
				particleList.Add( p );
			}
		}

		/// <summary>
		/// spawn the emitter with given variables
		/// </summary>
		/// <param name="pos">system center</param>
		/// <param name="TTL">total system time to live</param>
		/// <param name="pSize">particles quad size</param>
		/// <param name="numParticles">total number of system particles</param>
		/// <param name="texture">openGL texture id</param>
		public void spawn( Vector3 pos, float TTL, float pSize, int numParticles, int texture )
		{
			SystemPosition = pos;
			TimeToLive = TTL;
			ParticleSize = pSize;
			NumParticles = numParticles;
			Texture = texture;
			// spawn builds a new list each time, so calling it again drops the old particles.
			particleList = new ArrayList( NumParticles );

			life = 0;

			initialize();
		}

		public override void Reset()
		{
			mDead = false;
			life = 0;

			for( int i = 0; i < particleList.Count; i++ )
			{
				((ExpandingRingParticle)particleList[i]).Position = SystemPosition + ((ExpandingRingParticle)particleList[i]).InitialOffset;
			}
		}

		public override void Update( double elapsedSeconds )
		{
			life += (float)elapsedSeconds;
			if( life > TimeToLive )
			{
				mDead = true;
				return;
			}

			for( int i = 0; i < particleList.Count; i++ )
			{
				((ExpandingRingParticle)particleList[i]).Position += ((ExpandingRingParticle)particleList[i]).Velocity * elapsedSeconds;
			}
		}

		public override void Render()
		{
			Gl.glBlendFunc( Gl.GL_SRC_ALPHA, Gl.GL_ONE );
			Gl.glEnable( Gl.GL_BLEND );
			Gl.glPushAttrib( Gl.GL_ALL_ATTRIB_BITS );
			Gl.glDisable( Gl.GL_DEPTH_TEST );
			Gl.glBindTexture( Gl.GL_TEXTURE_2D, Texture );
			// Color components run from 0 to 255, as glColor3ub takes them.
			Gl.glColor3ub( Color.R, Color.G, Color.B );

			for( int i = 0; i < particleList.Count; i++ )
			{
				((Particle)particleList[i]).Render( ParticleSize );
			}

			Gl.glPopAttrib();
			Gl.glEnable( Gl.GL_DEPTH_TEST );
			Gl.glDisable( Gl.GL_BLEND );
		}
	}   
}
