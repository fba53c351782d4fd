using System.Xml.XPath;
using System.Xml.Xsl;
using System.Xml.Serialization;
using System.Windows.Forms;
using Tao.OpenGl;

namespace Arkanoid
{
	/// <summary>
	/// Descibes a Block. It can be: normal (has a BlockType), a hole, or a den
	/// </summary>
	public class Block
	{
		/// <summary>
		/// Block footprint in game units; Ball uses these for explosion placement and Level for the
		/// grid layout.
		/// </summary>
		public const int Size_X = 36;
		public const int Size_Y = 18;
		public const int Size_Z = 18;

		/// <summary>
		/// Gets or Sets the CurrentHealth of the Block. That means, how many times it can be hit by the ball until it gets destroyed
		/// </summary>
		public int CurrentHealth
		{
			get	{ return mCurrentHealth; }
			set	{ mCurrentHealth = value; }
		}

		/// <summary>
		/// Gets or Sets the PowerUp, that the Block will give when it is destroyed (0=none)
		/// </summary>
		public int SpecialPowerUp
		{
			get	{ return mSpecialPowerUp; }
			set	{ mSpecialPowerUp = value; }
		}

		/// <summary>
		/// Gets or Sets the BlockType of the Block. (It has to be not-empty and not a hole)
		/// </summary>
		public int BlockType
		{
			get	{ return mBlockType;}
			set	{ mBlockType = value;
				  // Setting the type also resets health to that type's Health, so set BlockType
				  // before any custom CurrentHealth; the index must exist in Globals.BlockTypes.
				  mCurrentHealth = Globals.BlockTypes[BlockType].Health; }
		}

		//fields
		private int mBlockType = 0;
		/// <summary>
		/// 0 makes a block count as empty for Ball: it is skipped in collisions, and hitting it
		/// counts as destroying it.
		/// </summary>
		private int mCurrentHealth = 0;
		private int mSpecialPowerUp = 0;
		/// <summary>
		/// -1 means no display list has been compiled yet; it is XmlIgnore because OpenGL list ids
		/// do not outlive the context.
		/// </summary>
		private int mDisplayList = -1;

		//methods

		public Block()
		{}

		/// <summary>
		/// Constructs a block, but does not initialize the CurrentHealth
		/// </summary>
		/// <param name="BlockType">The BlockType to use for the new block</param>
		/// <param name="PowerUp">A powerup that will be given on destruction</param>
		public Block(int BlockType, int PowerUp)
		{
			// Health stays 0 until BlockType is set through the property, so this block counts as
			// empty until then.
			mBlockType = BlockType;
			mSpecialPowerUp = PowerUp;
		}

		/// <summary>
		/// Gets or Sets the OpenGl display list, in whichthe skin for this block is compiled to
		/// </summary>
		[XmlIgnore]
		public int DisplayList
		{
			get { return mDisplayList; }
			set { mDisplayList = value; }
		}
	}
}
