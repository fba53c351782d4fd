#region Using Directives

using System;

using Tao.OpenGl;

using System.Collections;

#endregion

namespace Arkanoid
{    
    /// <summary>
    /// This class implements the particle system emitter (Taylor Expansion).
    /// Everything is time independent and also frame independent.
    /// </summary>
    public class AdvancedEmitter : ParticleSystem
    {
        /// <summary>
        /// Particles at or below this energy are treated as inactive: they are skipped when drawn
        /// and can be reused in Update.
        /// </summary>
        const float MIN_PARTICLE_ENERGY = 0.01f;
        const double C_180_OVER_PI = (180.0 / Math.PI);
        const double C_PI_OVER_2 = (Math.PI / 2.0);

        /// <summary>
        /// These types are added to every particle system, to faciliate texture choice.
        /// </summary>
        public enum PSType
        {
            PS_T_SMOKE = 1,
            PS_T_FIRE = 2,
            PS_T_EXPLOSION = 4,
            PS_T_WATER = 8,
            PS_T_BLOOD = 16,
            PS_T_GRASS = 32
        }

        /// <summary>
        /// The different kinds of shapes the emitter can have.
        /// </summary>
        public enum PSEmitterShape
        {
            PS_ES_POINT = 1,
            PS_ES_LINE = 2,
            PS_ES_SQUARE = 4,
            PS_ES_CIRCLE = 8
        }

        /// <summary>
        /// This struct contains all abstract information about the system. No state is kept 
        /// on this struct, it's just copied to the system. Emitter direction states in which
        /// direction the initial movement is directed (normalized). Emitter Up defines an
        /// important point for correct orientation of the emitter shape. Emitter angle just
        /// defines a rotation around the emitter direction vector, in deg. Up to 360 deg.
        /// The shootingFrequence is kept separated from the rest, cause if the particle system
        /// has a limited amount of particles, it can dynamicaly adjust the frequence (stop it...).
        /// </summary>
        public struct ParticleSystemInitInfo
        {
            public uint numParticles;
            public Vector3 emitterDir;
            public Vector3 emitterUp;
            public Vector3 emitterSide;
            public uint emitterAngle;
            public float emitterRadius;
            public float emitterVariance;            
            public int shootingFrequency;
            public float maxLifeTime;
            public float maxDistance;
            public PSEmitterShape emitterShape;
            public float forceMagnitude;
            public uint particleInitialRotation;
        }

        /// <summary>
        /// This struct contains all physical and optical relevant settings. The initial velocity 
        /// is just set by assosiating a starting point on a power function, which is also used
        /// for rendering the speed. The color depends also on this value, but can be set to ranodm
        /// to provide some variety.
        /// </summary>
        public struct ParticleSystemProperties
        {
            public PSType type;

            public Vector3 startColor, endColor;
            public bool emitRandomColor;
            
            public float initialEnergy;
            public float textureRotation;
            public float diffusionRate;
            public float energyLossRate;
            
            public float particleMass;
            public float particleWidth, particleHeight;

            public int[] TextureIDs;
        }

        ArrayList mParticles;

        float mCurrentLifeTime;

        uint mNumRestInitParticles;

        ParticleSystemInitInfo mPSInitInfo;
        ParticleSystemProperties mPSProperties;

        double TimeLeftOverFromLastFrame = 0;

        public AdvancedEmitter(ParticleSystemInitInfo PSInitInfo, ParticleSystemProperties PSProperties)
        {
            mPSInitInfo = PSInitInfo;
            mPSProperties = PSProperties;

            mParticles = new ArrayList();

            mCurrentLifeTime = 0.0f;

            // The emitter is alive until Update finds no particle alive or left to emit.
            mDead = false;
        }

        public void Init() 
        {
            // Limits how many reactivations may happen; when maxLifeTime is negative, particles
            // are reactivated without this limit.
            mNumRestInitParticles = mPSInitInfo.numParticles;

            for( uint i = 0; i < mPSInitInfo.numParticles; ++i ){
                mParticles.Add(new AdvancedParticle());
            }
        }

        /// <summary>
        /// Color is generated from the old energy before initialEnergy is set, so a non-random
        /// color here comes from the previous life's energy.
        /// </summary>
        private void reactivateParticle( AdvancedParticle particle )
        {           
            generateParticleColor(particle);
            generateParticlePosAndDir(particle);
            generateParticleWidthAndHeight(particle);

            particle.CurrentEnergy = mPSProperties.initialEnergy;
            particle.Mass = mPSProperties.particleMass;
            
            particle.Init();
        }

        /*
         * This is just a primitive approach to simulate how particles with different
         * energy look like. Maybe a little bit primitive, but at least it produces
         * good results - good enough for me.
         */
        private void generateParticleColor(AdvancedParticle particle)
        {
            float energy;
            if (mPSProperties.emitRandomColor)
                energy = RandomHelper.randZero2One();
            else
                energy = particle.CurrentEnergy;

            // Linear blend: energy 1 gives startColor, 0 gives endColor. With energy 0.25 the
            // color is 0.25*start + 0.75*end.
            particle.Color = ((mPSProperties.startColor) * energy) + ((mPSProperties.endColor) * (1.0f - energy));
        }

        private void generateParticlePosAndDir(AdvancedParticle particle)
        {
            Vector3 pos = new Vector3();
            Vector3 dir = new Vector3();
            quat rot;

            float rotXZ = 0.0f, rotYZ = 0.0f, rotXY = 0.0f;
            switch (mPSInitInfo.emitterShape)
            {
                case (PSEmitterShape.PS_ES_POINT):
                    rotXZ = RandomHelper.randMinusOne2One() * (float)mPSInitInfo.emitterAngle;
                    rotXY = (float)(RandomHelper.randZero2Pi() * 2.0f * C_180_OVER_PI * mPSInitInfo.emitterAngle);
                    rotYZ = (float)(RandomHelper.randMinusOne2One() * Math.PI);

                    // Point shape: a random point inside a disc of emitterRadius in the side/up
                    // plane, with emitterVariance as jitter.
                    pos = ( mSystemPosition
                          + mPSInitInfo.emitterSide 
                          * (float)(
                                (Math.Cos(rotYZ) * mPSInitInfo.emitterRadius * RandomHelper.randZero2One()) +
                                RandomHelper.randMinusOne2One() * mPSInitInfo.emitterVariance)
                          + mPSInitInfo.emitterUp 
                          * (float)(
                                (Math.Sin(rotYZ) * mPSInitInfo.emitterRadius * RandomHelper.randZero2One()) +
                                RandomHelper.randMinusOne2One() * mPSInitInfo.emitterVariance));
                    break;

                case (PSEmitterShape.PS_ES_CIRCLE):
                    rotXZ = RandomHelper.randMinusOne2One() * (float)mPSInitInfo.emitterAngle;
                    rotXY = (float)(RandomHelper.randZero2Pi() * 2.0f * C_180_OVER_PI * mPSInitInfo.emitterAngle);
                    rotYZ = (float)(RandomHelper.randMinusOne2One() * Math.PI);

                    // Circle shape: points on the rim of the disc rather than inside it, plus the
                    // same jitter.
                    pos = ( mSystemPosition
                          + mPSInitInfo.emitterSide * (float)(Math.Cos(rotYZ) * mPSInitInfo.emitterRadius + RandomHelper.randMinusOne2One() * mPSInitInfo.emitterVariance)
                          + mPSInitInfo.emitterUp * (float)(Math.Sin(rotYZ) * mPSInitInfo.emitterRadius + RandomHelper.randMinusOne2One() * mPSInitInfo.emitterVariance));
                    break;

                case (PSEmitterShape.PS_ES_SQUARE):
                    rotXZ = RandomHelper.randMinusOne2One() * (float)mPSInitInfo.emitterAngle;
                    rotXY = (float)(RandomHelper.randZero2Pi() * 2.0f * C_180_OVER_PI * mPSInitInfo.emitterAngle);

                    // Square shape: uniform in a 2*emitterRadius square on the side/up axes; no
                    // rotYZ is used.
                    pos = ( mSystemPosition
                          + mPSInitInfo.emitterSide * (RandomHelper.randMinusOne2One() * mPSInitInfo.emitterRadius + RandomHelper.randMinusOne2One() * mPSInitInfo.emitterVariance)
                          + mPSInitInfo.emitterUp * (RandomHelper.randMinusOne2One() * mPSInitInfo.emitterRadius + RandomHelper.randMinusOne2One() * mPSInitInfo.emitterVariance));
                    break;
            }

            // First tilts emitterDir about the up axis by up to emitterAngle, then spins it about
            // emitterDir by rotXY.
            rot = new quat(mPSInitInfo.emitterUp, rotXZ);
            dir = Vector3.rotate(dir, rot, mPSInitInfo.emitterDir);

            rot = new quat(mPSInitInfo.emitterDir, rotXY);
            dir = Vector3.rotate(dir, rot, dir);

            // Force varies by ±17.5% around forceMagnitude; with 10 the range is 8.25 to 11.75.
            dir *= mPSInitInfo.forceMagnitude + mPSInitInfo.forceMagnitude * RandomHelper.randMinusOne2One() * 0.175f;

            particle.Position = pos;
            particle.ForceDir = dir;
        }

        private void generateParticleWidthAndHeight(AdvancedParticle particle)
        {
            // The same random factor scales width and height, so the aspect ratio stays the same,
            // and size is within ±35% of the base.
            float rand = RandomHelper.randMinusOne2One() * 0.35f;

            float width = rand * mPSProperties.particleWidth;
            float height = rand * mPSProperties.particleHeight;

            particle.Width = width + mPSProperties.particleWidth;
            particle.Height = height + mPSProperties.particleHeight;
        }

        public override void Render()
        {
            // Only a positive maxLifeTime expires the system; zero or negative means it never
            // stops drawing.
            if (mCurrentLifeTime > mPSInitInfo.maxLifeTime && mPSInitInfo.maxLifeTime > 0)
                return; // don't render...

            // Additive blending with depth test off lets overlapping sprites brighten each other
            // without sorting.
            Gl.glBlendFunc(Gl.GL_SRC_ALPHA, Gl.GL_ONE);            
            Gl.glEnable(Gl.GL_BLEND);
            Gl.glDisable(Gl.GL_DEPTH_TEST);            
            Gl.glPushAttrib(Gl.GL_ALL_ATTRIB_BITS);

            // camera up and right vector
            float[] matrix;
            Vector3 camUp;
            Vector3 camRight;
            Vector3 camDir;           

            float[] v = { 0.0f, 0.0f, 0.0f, 0.0f, 
                           0.0f, 0.0f, 0.0f, 0.0f, 
                           0.0f, 0.0f, 0.0f, 0.0f, 
                           0.0f, 0.0f, 0.0f, 0.0f };

            matrix = v;
            Tao.OpenGl.Gl.glGetFloatv(Tao.OpenGl.Gl.GL_MODELVIEW_MATRIX, matrix);

            camRight = new Vector3(matrix[0], matrix[4], matrix[8]);
            camUp = new Vector3(matrix[1], matrix[5], matrix[9]);
            camDir = new Vector3(matrix[2], matrix[6], matrix[10]);

            // angleY and angleX come from the camera axes; AdvancedParticle.Render does not read
            // them, since it builds its quad from the matrix.
            float dot1 = Vector3.Dot(new Vector3(camRight.x, 0, -camRight.z), new Vector3(1,0,0));
            float dot2 = Vector3.Dot(new Vector3(camRight.x, 0, -camRight.z), new Vector3(0,0,1));
            float cosAngle = (float) Math.Acos(dot1);
            float angleY = (float)(cosAngle * C_180_OVER_PI);
            if (dot2 < 0.0f) angleY *= -1.0f;

            float dot3 = Vector3.Dot(new Vector3(0, camDir.y, -camDir.z), new Vector3(0,1,0));                                    
            float angleX = (float)(Math.Asin(dot3) * C_180_OVER_PI);

            int currentTextureNumber = 0;
            foreach (AdvancedParticle particle in mParticles)
            {                                
                if (particle.CurrentEnergy > MIN_PARTICLE_ENERGY)
                {
                    // Textures are handed out round-robin among the live particles, so TextureIDs
                    // must hold at least one entry.
                    Gl.glBindTexture(Gl.GL_TEXTURE_2D, mPSProperties.TextureIDs[currentTextureNumber]);

                    particle.YawAngle = angleY;
                    particle.PitchAngle = angleX;
                    particle.Render();
                    ++currentTextureNumber;

                    if (currentTextureNumber == mPSProperties.TextureIDs.Length)
                        currentTextureNumber = 0;
                }
            }            
            
            Gl.glPopAttrib();                        
            Gl.glEnable(Gl.GL_DEPTH_TEST);
            Gl.glDisable(Gl.GL_BLEND);
        }

        public override void Reset()
        {
            mCurrentLifeTime = 0.0f;
            mNumRestInitParticles = mPSInitInfo.numParticles;
            mDead = false;

            foreach (AdvancedParticle particle in mParticles)
                particle.Init();
        }

        public override void Update(double deltaTime)
        {
            bool tempDead = true;

            // determine max life time of system if intended for that
            mCurrentLifeTime += (float)deltaTime;
            // When lifetime is exceeded this returns before the particles are touched.
            if (mCurrentLifeTime > mPSInitInfo.maxLifeTime && mPSInitInfo.maxLifeTime > 0) 
            {
                mDead = true;
                return; // the system is set to dead in the case before restarting to be allowed
            }
            
            // normalize the shootingFrquency
            int sFreq = 0;
            // Leftover time builds up until at least one particle is due. At 50 per second and
            // 0.016 s frames, the first frame gives 0.8 → 0, the second 1.6 → 1, and then the
            // leftover resets.
            int shoot = (int)(mPSInitInfo.shootingFrequency * (deltaTime + TimeLeftOverFromLastFrame));
            TimeLeftOverFromLastFrame += deltaTime;
            if (shoot > 0)
            {
                TimeLeftOverFromLastFrame = 0;
                sFreq = shoot;
            }

            // Update the particles
            foreach (AdvancedParticle particle in mParticles)
            {
                if (particle.CurrentEnergy >= MIN_PARTICLE_ENERGY)
                {
                    tempDead = false;
                    // Adds a drag that opposes the current force and grows with forceMagnitude and
                    // 1/mass.
                    particle.addForce(particle.ForceDir * (-mPSInitInfo.forceMagnitude * particle.InvMass * (float)deltaTime));

                    float oldEnergy = particle.CurrentEnergy;
                    // Opacity peaks near mid energy and is zero at both energy 0 and energy 1; at
                    // 0.5 it is about 1.75*0.707*0.293 ≈ 0.36.
                    particle.CurrentOpacity = (float) (1.75 * Math.Sin(oldEnergy * C_PI_OVER_2) * (1 - Math.Cos((1.0f - oldEnergy) * C_PI_OVER_2)));

                    // Energy decays geometrically and is clamped at zero, so a large
                    // energyLossRate*dt cannot make it negative.
                    particle.CurrentEnergy = Math.Max(0.0f, oldEnergy * (float) (1 - mPSProperties.energyLossRate * deltaTime));
                    generateParticleColor(particle);

                    float oldWidth = particle.Width;
                    // Width and height grow by diffusionRate per second as a fraction; a rate of
                    // 0.5 at dt 0.1 grows them by 5%.
                    particle.Width = oldWidth * (float)(1.0f + mPSProperties.diffusionRate * deltaTime);

                    float oldHeight = particle.Height;
                    particle.Height = oldHeight * (float)(1.0f + mPSProperties.diffusionRate * deltaTime);                    

                    particle.Update((float)deltaTime);

                }
                else if (mNumRestInitParticles > 0 || mPSInitInfo.maxLifeTime < 0)
                { // reactivate particle if it's allowed to...                    
                    tempDead = false;
                    if (sFreq > 0)
                    {
                        this.reactivateParticle(particle);
                        --sFreq;
                        if (mNumRestInitParticles > 0)
                            --mNumRestInitParticles;
                    }
                    
                }
            }
            
            // Dead is set only when no particle is alive or left to be reactivated; Reset clears it.
            if (tempDead) mDead = true;
        }
    }
}
