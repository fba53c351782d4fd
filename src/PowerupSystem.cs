using Tao.OpenGl;

namespace Arkanoid
{
    /// <summary>
    /// generic powerup base class which contains all methods, but update(),
    /// for collision detection and rendering
    /// </summary>
    public abstract class PowerupBase
    {
        protected int mType = 0;                // powerup type
        /// <summary>
        /// Passed to ActivatePowerup as the effect duration in seconds.
        /// </summary>
        protected double mDuration = 10;        // powerup time in seconds
        protected int[] mSize = { 10, 10, 10 };
        protected float mDropSpeed = 70.0f;     // fall speed

        protected Vector3 mPosition;            // position in the game field


        /// <summary>
        /// constructor for given position in the game field and the type
        /// </summary>
        /// <param name="position">position in the gamefield</param>
        /// <param name="type">powerup type</param>
        public PowerupBase( Vector3 position, int type )
        {
            mPosition = position;
            mType = type;
        }

        /// <summary>
        /// update method for falling dynamics and collision detection
        /// </summary>
        /// <param name="elapsedSeconds">elapsed time since last frame</param>
        /// <param name="shuttle">shuttle instance for collision detection</param>
        /// <param name="ball">ball instance to activate or deactivate the powerup</param>
        /// <param name="manager">powerup manager to activate the powerup</param>
        /// <returns>false when powerup hit the lower disc</returns>
        public abstract bool Update( double elapsedSeconds, Shuttle shuttle, Ball ball, PowerupManager manager );


        /// <summary>
        /// primitive rendering of the powerup
        /// </summary>
        public abstract void Render();


        /// <summary>
        /// test if the powerup has crossed the bottom edge of the game field
        /// </summary>
        /// <returns>true when powerup contacted the game field bottom</returns>
        protected virtual bool CollideWithGameFieldBottom()
        {
            if( mPosition.y <= 0 )
                return true;

            return false;
        }


        /// <summary>
        /// test if the powerup has hit the shuttle
        /// </summary>
        /// <param name="shuttle">shuttle instance</param>
        /// <returns>true when collided</returns>
        protected virtual bool CollideWithShuttle( Shuttle shuttle )
        {
            // The catch zone is below the shuttle height and strictly between the shuttle's left
            // edge and left edge plus width. Depth (z) is not checked.
            if( mPosition.y < shuttle.mShuttleSize[1] 
             && mPosition.x > shuttle.CurrentPos 
             && mPosition.x < shuttle.CurrentPos + shuttle.mShuttleSize[0] )
            {
                return true;
            }

            return false;
        }
    }


    /// <summary>
    /// powerup which instantly activates when caught and lets
    /// the ball destroy some bricks.
    /// </summary>
    public class PowerupDestroyerBall : PowerupBase
    {
        const float yRotPerSec = 360.0f;
        float yRotation = 0.0f;


        /// <summary>
        /// constructor which determines the powerup position
        /// </summary>
        /// <param name="position">position in the game field</param>
        /// <param name="type">powerup type</param>
        public PowerupDestroyerBall( Vector3 position, int type )
            : base( position, type )
        {
        }


        /// <summary>
        /// update method for falling dynamics and collision detection
        /// </summary>
        /// <param name="elapsedSeconds">elapsed time since last frame</param>
        /// <param name="shuttle">shuttle instance for collision detection</param>
        /// <param name="ball">ball instance to activate or deactivate the powerup</param>
        /// <param name="manager">powerup manager to activate the powerup</param>
        /// <returns>false when powerup hit the lower disc</returns>
        public override bool Update( double elapsedSeconds, Shuttle shuttle, Ball ball, PowerupManager manager )
        {
            // Falls at a constant 70 units per second. Movement happens before the collision
            // tests, so a catch is checked at the new position.
            mPosition.y -= (float)( mDropSpeed * elapsedSeconds );

            yRotation += (float)( yRotPerSec * elapsedSeconds );
            // Keeps the spin angle within one turn; at most 360 degrees are subtracted at a time.
            if( yRotation > yRotPerSec )
                yRotation -= yRotPerSec;


            // The bottom test comes first, so a powerup at y <= 0 is lost even if it is over the
            // shuttle.
            if( CollideWithGameFieldBottom() )
                return false;

            if( CollideWithShuttle( shuttle ) )
            {
                manager.ActivatePowerup( mType, mDuration, ball );
                // Maps x from 0–600 onto -1000–1000 for sound panning; x = 300 gives 0 (centre).
                Globals.Sounds.Play( Sounds.Event.Collect_Powerup, (int)( mPosition.x * 2000f / Globals.GameFieldSize[0] - 1000f ) );

				ExpandingRingEmitter emitter = new ExpandingRingEmitter();
				// Ring at the shuttle's top: 1.4 s life, size 3, 300 particles (100 per plane).
				emitter.spawn( new Vector3( mPosition.x, shuttle.mShuttleSize[1], mPosition.z ), 1.4f, 3, 300, ParticleSystemManager.Instance.GetOpenGLIndexForParticleTexture("blueParticle") );
                ParticleSystemManager.Instance.AddOneTimeParticleSystem( emitter );
                // Returns false after a catch as well, so the caller removes the powerup either
                // way.
                return false;
            }

            return true;
        }


        /// <summary>
        /// model rendering
        /// </summary>
        public override void Render()
        {
            Gl.glPushMatrix();
            Gl.glPushAttrib( Gl.GL_ALL_ATTRIB_BITS );

            Gl.glTranslatef( mPosition.x, mPosition.y, mPosition.z );
            Gl.glRotatef( yRotation, 0, 1, 0 );
            Gl.glMaterialfv( Gl.GL_FRONT_AND_BACK, Gl.GL_AMBIENT_AND_DIFFUSE, new float[] { 0.5f, 0.5f, 0.5f, 1.0f } );
            Gl.glMaterialfv( Gl.GL_FRONT_AND_BACK, Gl.GL_SPECULAR, new float[] { 1.0f, 1.0f, 1.0f, 1.0f } );
            Gl.glMaterialfv( Gl.GL_FRONT_AND_BACK, Gl.GL_SHININESS, new float[] { 100.0f } );
            Gl.glMaterialfv( Gl.GL_FRONT_AND_BACK, Gl.GL_EMISSION, new float[] { 0.2f, 0.2f, 0.1f, 0.0f } );

            Globals.Models.Render( Models.Model.PU_DestroyerBall );

            Gl.glPopAttrib();
            Gl.glPopMatrix();
        }
    }
}
