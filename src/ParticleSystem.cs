/*
 * Abstract base for every emitter: holds the world position and the dead flag that each subclass
 * sets in Update, which the manager reads to reset or drop a system.
 */
namespace Arkanoid
{
    /// <summary>
    /// base class of all particle systems
    /// </summary>
    public abstract class ParticleSystem
    {
        protected Vector3 mSystemPosition = new Vector3();
        protected bool mDead = false;

        public abstract void Render();
        public abstract void Update(double elapsedSeconds);
        public abstract void Reset();

        public Vector3 SystemPosition
        {
            get { return mSystemPosition; }
            set { mSystemPosition = value; }
        }

        public bool Dead
        {
            get { return mDead; }
        }
    }
}
