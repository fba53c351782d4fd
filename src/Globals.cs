using System;
using System.IO;


namespace Arkanoid
{
    /// <summary>
    /// Helpclass containing all the global variables and methods
    /// </summary>
    public class Globals
    {
        public static HiPerfTimer Timer = new HiPerfTimer();
        public const string ApplicationName = "EvraRel.Arkanoid";
        public const string ApplicationVersion = "1.1.8.3";
        public const string ApplicationBuildNumber = "2004.11.0001";
        public const int InfoFieldWidth = 200;
        public const int InfoFieldHight = 600;
        public const int FontListBase = 1000;
        public const int Font2DHeight = 10;
        public static int OGLPanelHeight = 0;
        public static int OGLPanelWidth = 0;
        public const int BallsOnStart = 3;
        /// <summary>
        /// Loaded when Globals is first touched, so the config file is read before any other use of
        /// Globals.
        /// </summary>
        public static Config Config = Config.Load();

        #region BasePaths
        public static string TexBasePath;
        public static string SoundBasePath;
        public static string MusicBasePath;
        public static string SkinBasePath;
        public static string ModelBasePath;
        public static string LevelsBasePath;
        public static string BlockTypesBasePath;
        public static string CampaignsBasePath;
        public static string ParticlesBasePath;

        #endregion
        #region Instances
        /// <summary>
        /// Instance of the main window where the openGl panel is in
        /// </summary>
        public static Arkanoid MainWindowInstance;
        /// <summary>
        /// Instance of the Soundmanager
        /// </summary>
        public static Sounds Sounds;
        /// <summary>
        /// Instance of the Texturemanager
        /// </summary>
        public static Textures Textures;
        /// <summary>
        /// Instance of the Modellmanager
        /// </summary>
        public static Models Models;
        /// <summary>
        /// Instance of the BlockTypemanager
        /// </summary>
        public static BlockTypes BlockTypes;
        /// <summary>
        /// Instance of the Skinmanager
        /// </summary>
        public static Skins Skins;
        /// <summary>
        /// Instance of the Game
        /// </summary>
        public static GameInstance GameInstance;
        /// <summary>
        /// Instance of the Musicmanager
        /// </summary>
        public static Music Music;
        #endregion

        /// <summary>
        /// Index 1 is used as the height when placing the camera, which starts at 300.
        /// </summary>
        public static readonly int [] GameFieldSize = new int[] {600,600,100};
    }

    /// <summary>
    /// Stores config information
    /// </summary>
    public class Config
    {
        private bool mParticleEffectsEnabled = true;
        private bool mOpenGLLightingEnabled = true;
        private uint mMaxTexSize = 1024;
        private int mWebServiceTimeout = 20000;
        private string mUserName = "New Player";
        private byte[] mUserPassword;

        /// <summary>
        /// constructor
        /// </summary>
        public Config()
        {
        }
        /// <summary>
        /// returns a singelton
        /// </summary>
        /// <returns></returns>
        public static Config Load()
        {
            try
            {
                System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(Config));
                TextReader st =
                    Crypter.GetDecryptingTextReader(System.Windows.Forms.Application.StartupPath + "\\config.xml", false);
                // Any failure to read, decrypt or parse the file falls back to defaults below.
                Config ReturnValue = (Config) serializer.Deserialize(st);
                st.Close();
                return ReturnValue;
            }
            catch
            {
                Config ReturnValue = new Config();
                try
                {
                    // The default user name comes from the Windows logon name if the registry
                    // value exists; otherwise "New Player" stays.
                    ReturnValue.mUserName = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Explorer").GetValue("Logon User Name").ToString();
                }
                catch{}
                return ReturnValue;
            }
        }
        /// <summary>
        /// saves the config to the hard drive.
        /// </summary>
        public void Save()
        {
            System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(Config));
            TextWriter st = 
                Crypter.GetEncryptingTextWriter(System.Windows.Forms.Application.StartupPath + "\\config.xml", false);
            // Only public read/write properties are written; UserPasswordPlain is excluded, so
            // only the encrypted bytes are stored.
            serializer.Serialize(st,this);
            st.Close();
        }
        /// <summary>
        /// enable/disable particylseffects
        /// </summary>
        public bool ParticleEffectsEnabled
        {
            get
            {
                return mParticleEffectsEnabled;
            }
            set
            {
                mParticleEffectsEnabled = value;
            }
        }
        /// <summary>
        /// enable/disable openGlLightning
        /// </summary>
        public bool OpenGLLightingEnabled
        {
            get
            {
                return mOpenGLLightingEnabled;
            }
            set
            {
                mOpenGLLightingEnabled = value;
            }
        }
        /// <summary>
        /// maximum texture size
        /// </summary>
        public uint MaxTexSize
        {
            get
            {
                return mMaxTexSize;
            }
            set
            {
                mMaxTexSize = value;
            }
        }
        /// <summary>
        /// timeout of result form webservices
        /// </summary>
        public int WebServiceTimeout
        {
            get
            {
                return mWebServiceTimeout;
            }
            set
            {
                mWebServiceTimeout = value;
            }
        }
        /// <summary>
        /// the last registered name of the user
        /// </summary>
        public string UserName
        {
            get
            {
                return mUserName;
            }
            set
            {
                mUserName = value;
            }
        }
        /// <summary>
        /// the encrypts user password
        /// </summary>
        public byte[] UserPassword
        {
            get
            {
                return mUserPassword;
            }
            set
            {
                mUserPassword = value;
            }
        }
        /// <summary>
        /// the user password in plaintext
        /// </summary>
        [System.Xml.Serialization.XmlIgnore()]
        public string UserPasswordPlain
        {
            get
            {
                // The plaintext is never stored; each get decrypts mUserPassword and each set
                // replaces it.
                return Crypter.GetDecryptedString(mUserPassword);
            }
            set
            {
                mUserPassword = Crypter.GetEncryptedArray(value);
            }
        }
    }

    public class quat
    {
        private const double C_PI_OVER_360 = 0.008726646259971648; // PI / 360

        /// <summary>
        /// x,y,z values
        /// </summary>
        public float x;
        /// <summary>
        /// x,y,z values
        /// </summary>
        public float y;
        /// <summary>
        /// x,y,z values
        /// </summary>
        public float z;
        /// <summary>
        /// w value
        /// </summary>
        public float s;
        /// <summary>
        /// Constructor
        /// </summary>
        public quat()
        {
            x = 0; y = 0; z = 0; s = 0;
        }

        /// <summary>
        /// quat::rotation
        /// Create a quat from an axis and an angle
        /// </summary>
        public quat(Vector3 axis, float angle)
        {
            rotation(this,axis,angle);
        }

        public static quat rotation(quat q, Vector3 axis, float angle)
        {
            // Halves the angle and converts it to radians in one step, because a quaternion stores
            // the cosine and sine of half the rotation: 180 degrees gives s = 0.
            angle *= (float)C_PI_OVER_360;

            float sine = (float) Math.Sin(angle);

            q.s = (float)Math.Cos(angle);
            // The axis is used as given; it must be unit length for a unit quaternion.
            q.x = axis.x * sine;
            q.y = axis.y * sine;
            q.z = axis.z * sine;

            return q;
        }
    }

    public class RandomHelper
    {
        private static System.Random rand = new Random();
        /// <summary>
        /// Random float between 0 and 1
        /// </summary>
        /// <returns>Random float between 0 and 1</returns>
        public static float randZero2One()
        {
            return (float)(rand.NextDouble());
        }
        /// <summary>
        /// Random flaot between -1 and 1
        /// </summary>
        /// <returns>Random flaot between -1 and 1</returns>
        public static float randMinusOne2One()
        {
            // Returns steps of 0.01 from -1.00 to 0.99; 1 itself is never produced.
            return (rand.Next(200) - 100) / 100.0f;
        }

        public static float randZero2Pi()
        {
            // Despite the name, the range is 0 up to pi, not 2 pi.
            return (float)(rand.NextDouble() * Math.PI);
        }
    }
}
