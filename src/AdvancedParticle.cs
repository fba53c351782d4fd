/*
 * Holds one particle's physics state and quad size, and draws the particle as a camera-facing
 * textured quad. The owning emitter adds force through ForceDir and addForce, then calls Update.
 * Update turns that force into acceleration, velocity and position, then clears the force. Force
 * must therefore be added again before each step, while velocity carries over. Render rereads the
 * modelview matrix on every call to orient the quad.
 */
using Tao.OpenGl;

namespace Arkanoid
{
    /// <summary>
    /// This is a particle used by the particle system. This needs also be 
    /// updated by the range particle system if this one is used.
    /// </summary>
    public class AdvancedParticle : Particle
    {
        private Vector3 mVel;
        private Vector3 mAccel;
        private Vector3 mForceDir;

        private float mMass;
        private float mInvMass;

        private float mYawAngle;
        private float mPitchAngle;

        private float mCurrentEnergy;

        private float mWidth;
        private float mHeight;

        /// <summary>
        /// Starts with zero energy, so an emitter treats a fresh particle as inactive until it
        /// assigns energy.
        /// </summary>
        public AdvancedParticle()
        {
            mPosition = new Vector3(0.0f, 0.0f, 0.0f);
            mWidth = 1.0f;
            mHeight = 1.0f;
            mCurrentOpacity = 1.0f;
            mCurrentEnergy = 0.0f;
        }

        /// <summary>
        /// Clears only velocity and acceleration; position, force, energy, size and color keep
        /// their values.
        /// </summary>
        public void Init()
        {
            mVel = new Vector3(0.0f, 0.0f, 0.0f);
            mAccel = new Vector3(0.0f, 0.0f, 0.0f);
        }

        public float Mass
        {
            // A zero mass leaves mInvMass at its previous value. That is 0 for a particle never
            // given a nonzero mass, so force then causes no acceleration.
            set 
            {                                    
                mMass = value;

                if(value != 0.0f)
                    mInvMass = 1.0f / value;
            }
        }

        public float InvMass
        {
            get { return mInvMass; }
        }

        public Vector3 ForceDir
        {
            get { return mForceDir; }
            set { mForceDir = value; }
        }

        public float CurrentEnergy
        {
            get { return mCurrentEnergy; }
            set { mCurrentEnergy = value; }
        }
        
        public float Width
        {
            get { return mWidth; }
            set { mWidth = value; }
        }

        public float Height
        {
            get { return mHeight; }
            set { mHeight = value; }
        }

        public float YawAngle
        {
            get { return mYawAngle; }
            set { mYawAngle = value; }
        }

        public float PitchAngle
        {
            get { return mPitchAngle; }
            set { mPitchAngle = value; }
        }

        public void addForce(Vector3 force)
        {
            mForceDir += force;
        }

        /// <summary>
        /// Velocity is updated before position, so the step uses the new velocity. Example: force
        /// (2,0,0), inverse mass 0.5 and deltaTime 0.1 give acceleration (1,0,0), velocity +0.1 and
        /// position +0.01 on x.
        /// </summary>
        public void Update(float deltaTime)
        {
            mAccel = mForceDir * mInvMass;
            mVel += mAccel * deltaTime;

            mPosition = mPosition + (mVel * deltaTime);
            
            mForceDir.x = mForceDir.y = mForceDir.z = 0.0f;
        }

        /*
         * Rendering takes the current camera orientation from the
         * modelview matrix and calculates the four vertices of the
         * particle quad.
         */
        public void Render() 
        { 
            Vector3 C = new Vector3();
            Vector3 D = new Vector3();
            Vector3 E = new Vector3();
            Vector3 F = new Vector3();
            Vector3 right = new Vector3();
            Vector3 up = new Vector3();
            
            float[] matrix = { 0.0f, 0.0f, 0.0f, 0.0f, 
                                0.0f, 0.0f, 0.0f, 0.0f, 
                                0.0f, 0.0f, 0.0f, 0.0f, 
                                0.0f, 0.0f, 0.0f, 0.0f };

            Tao.OpenGl.Gl.glGetFloatv(Tao.OpenGl.Gl.GL_MODELVIEW_MATRIX, matrix);

            // Elements 0, 4 and 8 of the column-major modelview matrix form its first row, the
            // camera's right axis in world space; elements 1, 5 and 9 give the up axis.
            right.x = matrix[0];
            right.y = matrix[4];
            right.z = matrix[8];

            // Width and Height act as half extents, so the quad spans twice each value.
            right *= mWidth;

            up.x = matrix[1];            
            up.y = matrix[5];
            up.z = matrix[9];
            
            up *= mHeight;

            // C, D, E and F are the bottom-left, bottom-right, top-right and top-left corners as
            // seen from the camera.
            C = Position - (right + up);
            D = Position + (right - up);
            E = Position + (right + up);
            F = Position - (right - up);

            Gl.glColor4f(mColor.x, mColor.y, mColor.z, mCurrentOpacity);
            // The strip order E, F, D, C yields the two triangles E-F-D and F-D-C, which together
            // cover the quad.
            Tao.OpenGl.Gl.glBegin(Tao.OpenGl.Gl.GL_TRIANGLE_STRIP);
            Tao.OpenGl.Gl.glTexCoord2d(1.0, 1.0);
            Tao.OpenGl.Gl.glVertex3f(E.x, E.y, E.z);
            Tao.OpenGl.Gl.glTexCoord2d(0.0, 1.0);
            Tao.OpenGl.Gl.glVertex3f(F.x, F.y, F.z);
            Tao.OpenGl.Gl.glTexCoord2d(1.0, 0.0);
            Tao.OpenGl.Gl.glVertex3f(D.x, D.y, D.z);            
            Tao.OpenGl.Gl.glTexCoord2d(0.0, 0.0);
            Tao.OpenGl.Gl.glVertex3f(C.x, C.y, C.z);
            Tao.OpenGl.Gl.glEnd();
        }

    }
}
