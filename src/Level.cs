using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace Arkanoid
{
    /// <summary>
    /// A level is a 16x16x1 box inside GameFieldSize
    /// </summary>
    public class Level
    {
        public class LevelException : System.ApplicationException
        {
            public LevelException(String str) : base(str) {}
        }

        public const int Level_SIZE_X = 16;
        public const int Level_SIZE_Y = 16;
        public const int Level_SIZE_Z = 1;

        public static string defaultfilename = Globals.LevelsBasePath + @"newLevel.xml";

        /// <summary>
        /// The game this level is meant to be played with
        /// </summary>
        private string mGAME = "EvraRel.Arkanoid";
        public string GAME
        {
            get { return this.mGAME; }
            set { this.mGAME = value; }
        }
               
        /// <summary>
        /// The game version this level is meant to be played with
        /// </summary>
        private string mGAME_VERSION = "1.1.8.3";
        public string GAME_VERSION
        {
            get { return this.mGAME_VERSION; }
            set { this.mGAME_VERSION = value; }
        }

        /// <summary>
        /// Contains the filename of the level for use in the save and load methods
        /// </summary>
        [XmlIgnore]
        public string filename = defaultfilename;
        
        /// <summary>
        /// Contains the levelversion
        /// </summary>
        private byte mLevelVersion = 0;
        public byte LevelVersion
        {
            get{ return this.mLevelVersion; }
            set{ this.mLevelVersion = value; }
        }

        /// <summary>
        /// Contains the name of the skin folder which is used for this level
        /// </summary>
        private string mSkinname = "default";
        public string Skinname
        {
            get { return this.mSkinname; }
            set { this.mSkinname = value; }
        }

        /// <summary>
        /// Name of the music file
        /// </summary>
        private string mMusicname = "";
        public string Musicname
        {
            get { return this.mMusicname; }
            set { this.mMusicname = value; }
        }
        /// <summary>
        /// Contains the points to give for successfully finishing the level
        /// </summary>
        private int mLevelFinishBonusPoints = 200;
        public int LevelFinishBonusPoints
        {
            get { return this.mLevelFinishBonusPoints; }
            set { this.mLevelFinishBonusPoints = value; }
        }
        /// <summary>
        /// The linear field of blocks 
        /// </summary>
        public Block[] mLevelArray = new Block[Level_SIZE_X*Level_SIZE_Y*Level_SIZE_Z];

        /// <summary>
        /// The MD5-Hash of the encrypted file
        /// </summary>
        private byte[] mMD5Hash;
        [XmlIgnore]
        public byte[] MD5Hash
        {
          get { return this.mMD5Hash;}
        }

        /// <summary>
        /// Allows array access to the blocks
        /// </summary>
        public Block this[int index_x,int index_y]
        {
            get
            {
                // The getter does not clamp. An index_y of 16 with index_x 0 reads slot 16, which
                // is block (1,0). Indices outside the whole array throw.
                return mLevelArray[index_x * Level_SIZE_Y + index_y];
            }
            set
            {
                // The setter clamps to the border, so a write to (20,-3) lands on block (15,0) and
                // overwrites it.
                index_x = Math.Min(index_x, Level_SIZE_X-1);
                index_x = Math.Max(0, index_x);
                index_y = Math.Min(index_y, Level_SIZE_Y-1);
                index_y = Math.Max(0, index_y);
                mLevelArray[index_x * Level_SIZE_Y + index_y] = value;
            }
        }

        private int mNumBlocks = 0;

        /// <summary>
        /// The time used to calculate how long the a level is played in senconeds
        /// </summary>
        [XmlIgnore]
        public float RunningTime = 0;

        /// <summary>
        /// Distance from left edge in pixel
        /// </summary>
        private int x_offset = 12;
        /// <summary>
        /// Distance from upper edge in pixel
        /// </summary>
        private int y_offset = 100;

        /// <summary>
        /// Sets all blocks to their default state
        /// </summary>
        public void Clear()
        {
            for (int x = 0; x < Level_SIZE_X; x++)
            {
                for (int y = 0; y < Level_SIZE_Y; y++)
                {
                    /// The "Empty"-BlockType is always on index 0
                    mLevelArray[x * Level_SIZE_Y + y] = new Block(0, 0);
                }
            }
            mNumBlocks = 0;
        }
        
        /// <summary>
        /// Create new Level
        /// </summary>
        public Level()
        {
            this.Clear();
        }
        /// <summary>
        /// Create new Level and try to load blocks from the file
        /// </summary>
        /// <param name="filename"></param>
        public Level(string filename)
        {
            this.filename = filename;
            this.Clear();
            // XmlSerializer cannot fill this instance, so what LoadFromFile read is copied over.
            Level loaded = Level.LoadFromFile(filename);
            this.mGAME = loaded.mGAME;
            this.mGAME_VERSION = loaded.mGAME_VERSION;
            this.mLevelVersion = loaded.mLevelVersion;
            this.mSkinname = loaded.mSkinname;
            this.mMusicname = loaded.mMusicname;
            this.mLevelFinishBonusPoints = loaded.mLevelFinishBonusPoints;
            this.mLevelArray = loaded.mLevelArray;
            this.mMD5Hash = loaded.mMD5Hash;
        }

        /// <summary>
        /// Saves the level to an encrypted file under filename
        /// </summary>
        /// <param name="levelFilename"></param>
        public void SaveToFile(string levelFilename)
        {
            try
            {
                this.filename = levelFilename;
                XmlSerializer serializer =
                new XmlSerializer(typeof(Level));
                TextWriter t=Crypter.GetEncryptingTextWriter(levelFilename,false); 
                try
                {
                    serializer.Serialize(t, this);
                }
                finally
                {
                    t.Close();
                }
            }
            catch (Exception e)
            {
                // Only the inner message is kept in the wrapped exception.
                throw new LevelException("Error in Arkanoid.Level.SaveToFile \n" + e.Message);
            }
        }
        /// <summary>
        /// Saves the current level to file where it was loaded from
        /// </summary>
        public void SaveToFile()
        {
            this.SaveToFile(this.filename);
        }

        /// <summary>
        /// Loads the level from the defaultfilename
        /// </summary>
        public static Level LoadFromFile()
        {
            return LoadFromFile(defaultfilename);
        }
        /// <summary>
        /// Loads the level from the filename, might throw errors if not existing, the filename is stored into the returned object
        /// </summary>
        /// <param name="levelFilename"></param>
        public static Level LoadFromFile(string levelFilename)
        {
            try{
                byte[] md5;
                XmlSerializer deserializer =
                new XmlSerializer(typeof(Level));
                TextReader textReader = Crypter.GetDecryptingTextReader(levelFilename, false,out md5);
                Level result=(Level)deserializer.Deserialize(textReader);
                textReader.Close();
                result.filename = levelFilename;
                // The hash comes from the decrypting reader and is never written by the
                // serializer, because the property is XmlIgnore and read-only.
                result.mMD5Hash = md5;
                return result;
            }
            catch(FileNotFoundException) //In this case create a new default file
            { 
                // A missing file is not an error. An empty level is written under that name and
                // returned.
                Level result= new Level();
                result.SaveToFile(levelFilename);
                result.filename=levelFilename;
                return result;
            }
            catch (Exception e)
            {
                throw new LevelException("Error in Arkanoid.Level.LoadFromFile \n" + e.Message);
            }
        }

        /// <summary>
        /// Deletes the display list of the block and decreases mNumBlocks
        /// </summary>
        public void DecreaseLivingBlockCount(int blockx, int blocky)
        {
            Tao.OpenGl.Gl.glDeleteLists(this[blockx, blocky].DisplayList, 1);
            this[blockx, blocky].DisplayList = -1;
            // The count stays at zero if this is called again after every block is gone.
            if (this.mNumBlocks > 0)
            {
                this.mNumBlocks--;
            }
        }

        /// <summary>
        /// Returns wether all blocks are destoyed
        /// </summary>
        public bool LevelFinished()
        {
            if (mNumBlocks == 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Build display lists for later use
        /// </summary>
        public void InitForRendering()
        {
            // The count is rebuilt from the grid on every call, so a stale count from earlier play
            // is dropped.
            mNumBlocks = 0;
            for (int index_x = 0; index_x < Level_SIZE_X; index_x++)
            {
                for (int index_y = 0; index_y < Level_SIZE_Y; index_y++)
                {
                    // Only blocks with positive health are counted. A block with negative health
                    // still gets a display list and is drawn, but it is not counted, so it never
                    // keeps LevelFinished from returning true.
                    if (this[index_x,index_y].BlockType != 0 && this[index_x, index_y].CurrentHealth > 0)
                    {
                        mNumBlocks++;
                    }
                    // DisplayList -1 marks a list that has not been built yet, so lists that
                    // already exist are reused, not built again.
                    if (this[index_x, index_y].BlockType != 0 && this[index_x, index_y].CurrentHealth != 0 && this[index_x, index_y].DisplayList == -1)
                    {
                        BlockType temptype = Globals.BlockTypes[this[index_x, index_y].BlockType];

                        this[index_x, index_y].DisplayList = Tao.OpenGl.Gl.glGenLists(1);
                        Tao.OpenGl.Gl.glNewList(this[index_x, index_y].DisplayList, Tao.OpenGl.Gl.GL_COMPILE);
                            // Each cell is 36 wide, 18 high and 18 deep and starts at z 45. Block
                            // (2,3) starts at x 12+2*36=84 and y GameFieldSize[1]-100-54.
                            OpenGLHelper.DrawCuboid(new int[] { x_offset+index_x * Block.Size_X, Globals.GameFieldSize[1] - y_offset - index_y * Block.Size_Y, 45 }, new int[] { Block.Size_X, Block.Size_Y, Block.Size_Z }, new int[] { Globals.Textures.GetOpenGLIndex(temptype.Texture) }, System.Drawing.Color.Transparent);
                        Tao.OpenGl.Gl.glEndList();
                    }
                }
            }
        }

        /// <summary>
        /// Draw all blocks of the level
        /// </summary>
        public void render()
        {
            Tao.OpenGl.Gl.glMaterialfv(Tao.OpenGl.Gl.GL_FRONT_AND_BACK, Tao.OpenGl.Gl.GL_AMBIENT, new float[] { 0.5F, 0.5F, 0.5F, 1.0F });
            Tao.OpenGl.Gl.glMaterialfv(Tao.OpenGl.Gl.GL_FRONT_AND_BACK, Tao.OpenGl.Gl.GL_DIFFUSE, new float[] { 1f, 1f, 1f, 1.0F });
            Tao.OpenGl.Gl.glMaterialfv(Tao.OpenGl.Gl.GL_FRONT_AND_BACK, Tao.OpenGl.Gl.GL_SHININESS, new float[] {100f});
            Tao.OpenGl.Gl.glMaterialfv(Tao.OpenGl.Gl.GL_FRONT_AND_BACK, Tao.OpenGl.Gl.GL_SPECULAR, new float[] { 0.2F, 0.2F, 0.2F, 0F });

            int type;
            int index_x;
            int index_y;
            for (index_x = 0; index_x < Level_SIZE_X; index_x++)
            {
                for (index_y = 0; index_y < Level_SIZE_Y; index_y++)
                {
                    type = this[index_x, index_y].BlockType;
                    if (type != 0 && this[index_x, index_y].CurrentHealth != 0)
                    {
                        Tao.OpenGl.Gl.glCallList(this[index_x, index_y].DisplayList);
                    }
                }
            }
            this.RenderPowerUps();
        }
        /// <summary>
        /// Returns the coordinates of an ball (float) as integer which reference the block index (16x16) 
        /// </summary>
        public void PointToBlockIndex(float x, float y, out int lx, out int ly)
        {
            // This is the inverse of the layout in InitForRendering: x 84 to just under 120 gives
            // column 2. The result can fall outside 0..15, so callers must check the range before
            // using the getter.
            lx = (int)Math.Floor((x - x_offset) / Block.Size_X);
            // Ceiling makes row i cover y from its bottom edge, GameFieldSize[1]-100-18*i, up to
            // just under bottom+18, which matches Side.Top and Side.Bottom below.
            ly = (int)Math.Ceiling((Globals.GameFieldSize[1] - y_offset - y) / Block.Size_Y);
        }

        /// <summary>
        /// Returns the positions of one corner of the block with the given index
        /// </summary>
        /// <returns></returns>
        public int[] BlockIndexToPosition(int[] index, Corner corner)
        {
            switch (corner)
            {
                case Corner.BottomLeft: return new int[] { this.BlockIndexToPosition(index, Side.Left), this.BlockIndexToPosition(index, Side.Bottom) };
                case Corner.BottomRight: return new int[] { this.BlockIndexToPosition(index, Side.Right), this.BlockIndexToPosition(index, Side.Bottom) };
                case Corner.TopRight: return new int[] { this.BlockIndexToPosition(index, Side.Right), this.BlockIndexToPosition(index, Side.Top) };
                case Corner.TopLeft: return new int[] { this.BlockIndexToPosition(index, Side.Left), this.BlockIndexToPosition(index, Side.Top) };
                default: return new int[] { -1, -1 };
            }
        }
        /// <summary>
        /// Rows grow downward, so a higher index[1] gives a lower y, and Top is always Bottom+18.
        /// </summary>
        public int BlockIndexToPosition(int[] index, Side side)
        {
            switch (side)
            {
                case Side.Top: return Globals.GameFieldSize[1] - y_offset - index[1] * Block.Size_Y + Block.Size_Y;
                case Side.Bottom: return Globals.GameFieldSize[1] - y_offset - index[1] * Block.Size_Y;
                case Side.Left: return x_offset + index[0] * Block.Size_X;
                case Side.Right: return x_offset + index[0] * Block.Size_X + Block.Size_X;
                default: return -1;
            }
        }
        /// <summary>
        /// returns wether the neighbouring blocks around the given corner are free (no block is in the way)
        /// </summary>
        /// <returns></returns>
        public bool BlockCornerIsFree(Corner corner, int[] index)
        {
            // A neighbour that lies outside the grid counts as free, so corners on the border are
            // free on that side.
            bool result = true;

            switch (corner)
            {
                case Corner.TopLeft:
                    result &= (index[0] == 0 || this[index[0] - 1, index[1]].CurrentHealth == 0);
                    result &= (index[1] == 0 || this[index[0], index[1] - 1].CurrentHealth == 0);
                    result &= (index[0] == 0 || index[1] == 0 || this[index[0] - 1, index[1] - 1].CurrentHealth == 0);
                    break;
                case Corner.TopRight:
                    result &= (index[0] == Level_SIZE_X - 1 || this[index[0] + 1, index[1]].CurrentHealth == 0);
                    result &= (index[1] == 0 || this[index[0], index[1] - 1].CurrentHealth == 0);
                    result &= (index[0] == Level_SIZE_X - 1 || index[1] == 0 || this[index[0] + 1, index[1] - 1].CurrentHealth == 0);
                    break;
                case Corner.BottomLeft:
                    result &= (index[0] == 0 || this[index[0] - 1, index[1]].CurrentHealth == 0);
                    result &= (index[1] == Level_SIZE_Y - 1 || this[index[0], index[1] + 1].CurrentHealth == 0);
                    result &= (index[0] == 0 || index[1] == Level_SIZE_Y - 1 || this[index[0] - 1, index[1] + 1].CurrentHealth == 0);
                    break;
                case Corner.BottomRight:
                    result &= (index[0] == Level_SIZE_X - 1 || this[index[0] + 1, index[1]].CurrentHealth == 0);
                    result &= (index[1] == Level_SIZE_Y - 1 || this[index[0], index[1] + 1].CurrentHealth == 0);
                    result &= (index[0] == Level_SIZE_X - 1 || index[1] == Level_SIZE_Y - 1 || this[index[0] + 1, index[1] + 1].CurrentHealth == 0);
                    break;
                // An unknown corner is never reported as free.
                default: result = false; break;
            }

            return result;
        }

		ArrayList mActivePowerups = new ArrayList();
		public void SpawnPowerup(int x, int y, int type)
		{
			if (type > 0)
			{
                //Randomly choose between falling from front (50%) or back (50%)
                Random r = new Random();
                // The power-up falls either at depth 63 or at depth 35, each with about even odds.
                if (r.Next(0, 1000) < 500)
                {
                    this.mActivePowerups.Add(Powerups.SpawnPowerup(type, new Vector3(x, y, 63)));
                }
                else
                {
                    this.mActivePowerups.Add(Powerups.SpawnPowerup(type, new Vector3(x, y, 35)));
                }
			}
		}

		public void RenderPowerUps()
		{
			foreach(PowerupBase currpp in this.mActivePowerups)
			{
				currpp.Render();
			}
		}

		public void UpdatePowerUps(double elaspedSeconds,Ball ball, Shuttle shuttle, PowerupManager manager)
		{
			/// Since we must not delete items from the shared list
			/// while iterating the list we must store them here then 
			/// iterate again
			ArrayList toDelete = new ArrayList();
			foreach( PowerupBase currpp in this.mActivePowerups )
			{
				// Update returns false when the power-up is finished, and it is then removed.
				if(!currpp.Update(elaspedSeconds, shuttle, ball, manager))
				{
					toDelete.Add(currpp);
				}
			}
			foreach( PowerupBase currpp in toDelete)
			{
				this.mActivePowerups.Remove(currpp);
			}
		}

        /// <summary>
        /// Removes all display lists from memory
        /// </summary>
        ~Level()
        {
            try
            {
                // The finalizer runs on the garbage collector thread. Any exception, for example
                // from a window that is gone, is swallowed so the finalizer never throws.
                if (Globals.MainWindowInstance.OGLPanel.OpenGLEnabled)
                {
                    for (int index_x = 0; index_x < Level_SIZE_X; index_x++)
                    {
                        for (int index_y = 0; index_y < Level_SIZE_Y; index_y++)
                        {
                            if(this[index_x, index_y].DisplayList!=-1)
                                Tao.OpenGl.Gl.glDeleteLists(this[index_x, index_y].DisplayList, 1);
                        }
                    }
                }
            }
            catch
            {
            }
        }
    }
}
