/*
 * Enums for corners, sides and texture kinds; Corner and Side default to None.
 */
namespace Arkanoid
{
#region enums, Structs and things
	public enum Corner { None, BottomLeft, BottomRight, TopRight, TopLeft };
	public enum Side { None, Top, Bottom, Left, Right };
	// Texture type identifier
	public enum TextureType { Repeating, Sky, Billboard };
#endregion
}
