/*
 * Singleton that loads each .bmp in the particle folder as an image keyed by its lowercase name
 * without extension, uploads the images to OpenGL on request, and drives two lists of particle
 * systems. LoadAllParticleTextureIntoOpenGL must run before GetOpenGLIndexForParticleTexture,
 * since an unknown key yields null and the int cast then throws. Each Update advances every
 * system; dead looping systems are reset in place, and dead one-time systems are dropped.
 */
using System.Collections;
using System.IO;
using System.Drawing;

namespace Arkanoid
{
    public class ParticleSystemManager
    {
        private static ParticleSystemManager mInstance;

        private ArrayList mLoopingParticleSystems = new ArrayList();
        private ArrayList mOneTimeParticleSystems = new ArrayList();

        private Hashtable OpenGLIndices = new Hashtable();
        private readonly Hashtable Images = new Hashtable();

        private ParticleSystemManager()
        {
            string[] textureFiles = Directory.GetFiles(Globals.ParticlesBasePath, "*.bmp");
            foreach (string file in textureFiles)
                Images.Add(Path.GetFileNameWithoutExtension(file).ToLower(), Image.FromStream(new MemoryStream(File.ReadAllBytes(file))));
        }

        public int GetOpenGLIndexForParticleTexture(string name)
        {
            // The lookup is case-insensitive because keys were lowered when the images were
            // loaded.
            return (int)OpenGLIndices[name.ToLower()];
        }

        /// <summary>
        /// needed as loading the textures can be only done after
        /// creating OpenGL context
        /// </summary>
        public void LoadAllParticleTextureIntoOpenGL()
        {
            // Clearing first lets this method run again without Add throwing on duplicate keys.
            OpenGLIndices.Clear();
            foreach (string key in Images.Keys)
                OpenGLIndices.Add(key, OpenGLHelper.LoadTexture((Bitmap)Images[key], TextureType.Billboard));
        }
        
        #region // singleton stuff

        public static ParticleSystemManager Instance
        {
            get
            {
                // Uses lazy initialization.
                // Note: this is not thread-safe.
                if (mInstance == null)
                {
                    mInstance = new ParticleSystemManager();
                }
                return mInstance;
            }
        }
        #endregion

        public void AddLoopingParticleSystem(ParticleSystem ps)
        {
            // With effects disabled, the system is discarded and never updated or rendered.
            if (Globals.Config.ParticleEffectsEnabled)
                mLoopingParticleSystems.Add(ps);
        }

        public void AddOneTimeParticleSystem(ParticleSystem ps)
        {
            if (Globals.Config.ParticleEffectsEnabled)
                mOneTimeParticleSystems.Add(ps);
        }

        public void Update(double elapsedSeconds)
        {
            ArrayList deadList = new ArrayList();


            foreach (ParticleSystem ps in mLoopingParticleSystems)
            {
                ps.Update(elapsedSeconds);
                if (ps.Dead)
                    ps.Reset();
            }

            foreach (ParticleSystem ps in mOneTimeParticleSystems)
            {
                ps.Update(elapsedSeconds);
                if (ps.Dead)
                    deadList.Add(ps);
            }

            // Removal waits until after the loop because changing an ArrayList while enumerating
            // it throws.
            foreach (ParticleSystem ps in deadList)
                mOneTimeParticleSystems.Remove(ps);
        }

        public void Render()
        {
            foreach (ParticleSystem ps in mLoopingParticleSystems)
                ps.Render();

            foreach (ParticleSystem ps in mOneTimeParticleSystems)
                ps.Render();
        }
    }
}
