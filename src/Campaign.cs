using System;
using System.Collections;
using System.Xml.Xsl;
using System.Xml.Serialization;
using System.IO;
using System.Windows.Forms;
using System.Security.Cryptography;
using Mp3Sharp;

namespace Arkanoid
{
	/// <summary>
	/// A Campaign is a set of Levels that the player can play one after another.
	/// It has infos about the game, the Levels, and their order.
	/// It can be serialized/deserialized to/from an xml file
	/// </summary>
	public class Campaign
	{
		/// <summary>
		/// Written into every saved campaign by the XmlSerializer, which keeps public read/write
		/// properties, so it travels with the file together with GAME_VERSION and CampaignVersion.
		/// </summary>
		private string mGAME = "EvraRel.Arkanoid";
		private string mGAME_VERSION = "1.1.8.3";
		private byte mCampaignVersion = 1;
		/// <summary>
		/// Only set from the hash Crypter reports while LoadFromFile decrypts; a campaign built in
		/// memory keeps null here.
		/// </summary>
		private byte[] mMD5Hash;

		// A Campaign can be serialized/deserialized to/from an xml file.
		// The xml file is specified by filename, which is passed
		// as paramter to the constructorof the campaign
		[XmlIgnore]
		public string filename = defaultfilename;

		// names of Levels that belong to this Campaign. They can be accessed with the this property
		[XmlArrayItem("Level", typeof(string))]
		public ArrayList levelNames = new ArrayList();

		/// <summary>
		/// Static, so every new Campaign starts with this path until SaveToFile or LoadFromFile
		/// replaces filename.
		/// </summary>
		public static string defaultfilename = Globals.CampaignsBasePath + "newCampaign.xml";


		/// <summary>
		/// Gets the uid of the game for which the campaign is valid. 
		/// It must be the same as the uid of the game trying to load it.
		/// </summary>
		public string GAME
		{
			get
			{
				return mGAME;
			}
			set
			{
				mGAME = value;
			}
		}

		/// <summary>
		/// Gets the Version of the game for which the campaign is valid. 
		/// It must be the same as the version of the game trying to load it. 
		/// </summary>
		public string GAME_VERSION
		{
			get
			{
				return mGAME_VERSION;
			}
			set
			{
				mGAME_VERSION = value;
			}
		}

		/// <summary>
		/// The version of this campaign class. 
		/// Will be increased if there is any change to this class
		/// </summary>
		public byte CampaignVersion
		{
			get
			{
				return mCampaignVersion;
			}
			set
			{
				mCampaignVersion = value;
			}
		}

		/// <summary>
		/// Gets the MD5 value of the campaign after the deserialization
		/// To verify that it hasn't been changed, the campaign has to be saved immediatly after the deserialization
		/// </summary>
		[XmlIgnore]
		public byte[] MD5Hash
		{
			get
			{
				return mMD5Hash;
			}
		}

		/// <summary>
		/// Gets the name of the campaign, based on its filename
		/// </summary>
		public string Name
		{
			get
			{
				// Derived from filename alone, so renaming the file renames the campaign;
				// "newCampaign.xml" gives "newCampaign".
				return Path.GetFileNameWithoutExtension(filename);
			}
		}

		/// <summary>
		/// Gets ans sets a Level of the campaign.
		/// </summary>
		[XmlIgnore]
		public Level this[int index]
		{
			set
			{
				// Stores only the level's filename, so changes to the Level object are not kept
				// unless that level is saved to its own file.
				levelNames[index] = value.filename;
			}
			get
			{
				// Loads from disk on every read, so each access returns a fresh Level; cache the
				// result when indexing in a loop.
				return Level.LoadFromFile(Globals.LevelsBasePath + levelNames[index].ToString());
			}
		}

		/// <summary>
		/// Gets the count of levels in the campaign
		/// </summary>
		[XmlIgnore]
		public int LevelCount
		{
			get
			{
				return levelNames.Count;
			}
		}

		public Campaign()
		{
			// Make an empty campaign
		}

		public Campaign(string filename)
		{
			this.filename = filename;
			// XmlSerializer cannot fill this instance, so what LoadFromFile read is copied over; a
			// missing file is written as a blank campaign first.
			Campaign loaded = LoadFromFile(filename);
			levelNames = loaded.levelNames;
			mGAME = loaded.mGAME;
			mGAME_VERSION = loaded.mGAME_VERSION;
			mCampaignVersion = loaded.mCampaignVersion;
			mMD5Hash = loaded.mMD5Hash;
		}

		/// <summary>
		/// Serializes a campaign into an xml file
		/// </summary>
		/// <param name="campaignFilename">Filename of the xml-file, that contains the serialized campaign</param>
		/// 
		public void SaveToFile(string campaignFilename)
		{
			// Set before writing, so Name and the parameterless SaveToFile point at the new file
			// even if serialization then throws.
			filename = campaignFilename;

			XmlSerializer xsCampaign = new XmlSerializer(typeof(Campaign));
			TextWriter writerWithEncryption = Crypter.GetEncryptingTextWriter(campaignFilename, false);
			try
			{
				xsCampaign.Serialize(writerWithEncryption, this);
			}
			finally
			{
				writerWithEncryption.Close();
			}
		}

		/// <summary>
		/// Serializes a campaign into an xml file
		/// </summary>
		public void SaveToFile()
		{
			SaveToFile(filename);
		}

		/// <summary>
		/// Deserializes a campaign from an xml file
		/// </summary>
		/// <returns>The Campaign, deserialized from the xml file</returns>
		public static Campaign LoadFromFile()
		{
			return LoadFromFile(defaultfilename);
		}

		/// <summary>
		/// Deserializes a campaign from an xml file 
		/// </summary>
		/// <param name="campaignFilename">Filename of the xml-file, that contains the serialized campaign</param>
		/// <returns>The Campaign, deserialized from the xml file</returns>
		public static Campaign LoadFromFile(string campaignFilename)
		{
			try
			{
				XmlSerializer xsCampaign = new XmlSerializer(typeof(Campaign));
					byte[] md5Hash;
					// The hash is produced during decryption, so it describes the file as read,
					// before any change made afterwards.
					TextReader readerWithEncryption = Crypter.GetDecryptingTextReader(campaignFilename, false, out md5Hash);

					Campaign campaign = (Campaign)xsCampaign.Deserialize(readerWithEncryption);
					readerWithEncryption.Close();

					// filename is marked XmlIgnore, so it must be restored after deserializing or
					// it would keep the static default.
					campaign.filename = campaignFilename;
					campaign.mMD5Hash = md5Hash;

				return campaign;
			}
			catch (FileNotFoundException)
			{
				// a campaign file doesnt exist, so make a blank campaign
				Campaign campaign = new Campaign();
				// A missing file is replaced at once by an empty campaign written to the same
				// path, so a later load finds a file; other exceptions reach the caller.
				campaign.SaveToFile(campaignFilename);
				return campaign;
			}
		}
	}
}
