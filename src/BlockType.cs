using System;
using System.Collections;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Xml.Serialization;
using System.IO;
using System.Windows.Forms;

namespace Arkanoid
{
	/// <summary>
	/// The BlockTypes class is the set of all the different BlockTypes that a level can use.
	/// There is a always a default-BlockType, with index= 0. The blocks, that should be "empty" inthe level, have the BlockType=0
	/// </summary>
	public class BlockTypes : CollectionBase
	{
		#region Fields
		[XmlIgnore]
		public static string defaultfilename = "blockTypes.xml";

		/// <summary>
		/// Static, so all instances share one path; loading or saving any collection changes the
		/// file the others save to.
		/// </summary>
		private static string filename = defaultfilename;

		#endregion

		#region Constructors
		public BlockTypes()
		{}

		public BlockTypes(string SerializeFromFile)
		{
			// Loads into a temporary collection and copies the items, since XmlSerializer cannot
			// fill an existing instance.
			filename = SerializeFromFile;
			BlockTypes tmparray = LoadFromFile(filename);
			foreach (BlockType n in tmparray)
				List.Add(n);
		}
		#endregion

		#region Properties
		[XmlIgnore]
		public string Filename
		{
			get { return filename; }
		}

		public BlockType this[int index]
		{
			get { return (BlockType)List[index]; }
			set { List[index] = value; }
		}
		#endregion

		#region Methods

		/// <summary>
		/// Adds a new Blocktype to the collection
		/// </summary>
		/// <param name="newBlockType">The new blocktype</param>
		public void Add(BlockType newBlockType)
		{
			List.Add(newBlockType);
		}
		
		/// <summary>
		/// Removes a specific blocktype from the collection
		/// </summary>
		/// <param name="oldBlockType">The blocktype, that should be deleted</param>
		public void Remove(BlockType oldBlockType)
		{
			List.Remove(oldBlockType);		
		}

		#endregion

		#region Serialization

		/// <summary>
		/// Serializes (saves) the current collection into the defaultfile
		/// </summary>
		/// <param name="blockTypeFilename">The name of the xml file to serialize</param>
		public void SaveToFile(string blockTypeFilename)
		{ 
			filename = blockTypeFilename;
			SaveToFile();
		}

		/// <summary>
		/// Serializes (saves) the current collection into the defaultfile
		/// </summary>
		public void SaveToFile()
		{ 
			try
			{
											
				XmlSerializer xsBlockTypes = new XmlSerializer(typeof(BlockTypes));
				// Paths are relative to BlockTypesBasePath, unlike Campaign, which takes full
				// paths; the second argument to Crypter differs from Campaign's too.
				TextWriter writerWithEncryption = Crypter.GetEncryptingTextWriter(Globals.BlockTypesBasePath + filename, true);
				xsBlockTypes.Serialize(writerWithEncryption,this);
				writerWithEncryption.Close();
			}
			catch (Exception e)
			{ throw new BlockTypesException("Error in Arkanoid.Blocktypes.SaveToFile \n"+e.Message); }
		}

		public static BlockTypes LoadFromFile(string blockTypeFilename)
		{
			// Changes the shared static filename before loading, so a later parameterless
			// SaveToFile writes to this file.
			filename = blockTypeFilename;
			return LoadFromFile();
		}

		public static BlockTypes LoadFromFile()
		{
			try
			{
				XmlSerializer xsBlockTypes = new XmlSerializer(typeof(BlockTypes));
				TextReader readerWithEncryption = Crypter.GetDecryptingTextReader(Globals.BlockTypesBasePath + filename, true);
				BlockTypes myBlockTypes = (BlockTypes)xsBlockTypes.Deserialize(readerWithEncryption);
				readerWithEncryption.Close();
				return myBlockTypes;
			}
			catch (FileNotFoundException)
			{	// block types file not found, so make blank blocktypes
				BlockTypes bt = new BlockTypes();
				// Index 0 must always exist, because blocks with type 0 look it up; the new file
				// gets one default type.
				bt.Add( new BlockType() );
				bt.SaveToFile();
				return bt;
			}
			catch (Exception e)
			{	
				throw new BlockTypesException("Error in Arkanoid.Blocktypes.LoadFromFile \n"+e.Message);
			}
		}

		/// <summary>
		/// BlockTypesExceptions are "user" side exceptions only used for errors occurring in BlockTypes Serialization and Deserialization
		/// </summary>
		public class BlockTypesException : ApplicationException
		{
			public BlockTypesException(string str)
				: base(str)	{}
		}
		#endregion
	}

	/// <summary>
	/// One BlockType is a possible Block that can be in a level. It has a name, a number of Health points, ...
	/// </summary>
	public class BlockType
	{
		#region Fields
		private string mName = "new BlockType";
		/// <summary>
		/// Health 0 makes blocks of this type count as empty; the default type at index 0 relies on
		/// it.
		/// </summary>
		private int mHealth = 0;
		private int mPowerUp = 0;
		private int mPoints = 0;
		private string mTexture = "None";
		private string mDestroySound = "None";
		private string mBounceSound = "None";
		#endregion

		#region Constructors
		public BlockType()
		{}
		#endregion

		#region Properties
		public int Health
		{
			get { return mHealth; }
			set { mHealth = value; }
		}

		public string Name
		{
			get { return mName; }
			set { mName = value; }
		}

		public int PowerUp
		{
			get { return mPowerUp; }
			set { mPowerUp = value; }
		}

		public int Points
		{
			get { return mPoints; }
			set { mPoints = value; }
		}

		public string Texture
		{
			get { return mTexture; }
			set { mTexture = value; }
		}

		public string DestroySound
		{
			get { return mDestroySound; }
			set { mDestroySound = value; }
		}

		public string BounceSound
		{
			get { return mBounceSound; }
			set { mBounceSound = value; }
		}

		#endregion
	}
}
