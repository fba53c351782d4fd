using System.Collections;

using Tao.OpenGl;

namespace Arkanoid
{
    /// <summary>
    /// particle for the explosion emitter particle system
    /// </summary>
    public class ExplosionParticle : Particle
    {
        /// <summary>
        /// Constant per particle; no drag or gravity is applied.
        /// </summary>
        private Vector3 mVelocity;
        public Vector3 Velocity
        {
            get { return mVelocity; }
            set { mVelocity = value; }
        }

        private float mSize;
        public float Size
        {
            get { return mSize; }
            set { mSize = value; }
        }
    }
    
    
    /// <summary>
    /// an initial star-like blast emitter particle system with many particles
    /// </summary>
    public class ExplosionEmitter : ParticleSystem
    {
        /// <summary>
        /// Matches the classic C RAND_MAX so that the formulas below give results in [0,1).
        /// </summary>
        private const int RAND_MAX = 32767;

        private float TimeToLive;               // emitter's time to live
        private float life;                     // current life time
        private int Texture;                    // texture id
        private System.Random rand = new System.Random();
    
        private float ParticleSizeScale;        // particle quad scale
        private float ParticleSpeedScale;       // particle velocity scale
        private int NumParticles;               // total number of system particles

        private ArrayList particleList;


        /// <summary>
        /// spawn the emitter with given variables
        /// </summary>
        /// <param name="pos">system center</param>
        /// <param name="TTL">total system time to live</param>
        /// <param name="pSizeScale">particles quad size scale</param>
        /// <param name="pSpeedScale">particle velocity scale</param>
        /// <param name="numParticles">total number of system particles</param>
        /// <param name="texture">openGL texture id</param>
        public void spawn( Vector3 pos, float TTL, float pSizeScale, float pSpeedScale, int numParticles, int texture )
        {            
            SystemPosition = pos;
            TimeToLive = TTL;
            ParticleSizeScale = pSizeScale;
            ParticleSpeedScale = pSpeedScale;
            NumParticles = numParticles;
            Texture = texture;
            life = 0;

            particleList = new ArrayList( NumParticles );

            initialize();
        }


        /// <summary>
        /// initialize the particles
        /// </summary>
        private void initialize()
        {
            for( int i = 0; i < NumParticles; i++ )
            {
                ExplosionParticle p = new ExplosionParticle();

                // Size is 1 to 5 times ParticleSizeScale, because Next's upper bound is exclusive.
                p.Size = ( 1 + rand.Next( 0, 5 ) ) * ParticleSizeScale;
                p.Position = SystemPosition;
                // Each axis gets a speed in [-5,5) times ParticleSpeedScale; 10*r/32768 - 5 with r
                // = 16384 gives 0. The blast fills a cube of directions, not a sphere.
                p.Velocity = new Vector3(( ( 10.0f * rand.Next( 0, RAND_MAX ) / ( RAND_MAX + 1 ) ) - 5 ) * ParticleSpeedScale,
                                         ( ( 10.0f * rand.Next( 0, RAND_MAX ) / ( RAND_MAX + 1 ) ) - 5 ) * ParticleSpeedScale,
                                         ( ( 10.0f * rand.Next( 0, RAND_MAX ) / ( RAND_MAX + 1 ) ) - 5 ) * ParticleSpeedScale);

                particleList.Add( p );
            }
        }

        public override void Reset()
        {
            mDead = false;
            life = 0;
            
            for( int i = 0; i < particleList.Count; i++ )
            {
                ((ExplosionParticle)particleList[i]).Position = SystemPosition;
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
                ((ExplosionParticle)particleList[i]).Position += ((ExplosionParticle)particleList[i]).Velocity * elapsedSeconds;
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
                ((Particle)particleList[i]).Render( ((ExplosionParticle)particleList[i]).Size );
            }

			Gl.glPopAttrib();
			Gl.glEnable( Gl.GL_DEPTH_TEST );
			Gl.glDisable( Gl.GL_BLEND );
        }
    }
}
