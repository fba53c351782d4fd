using Tao.OpenGl;


namespace Arkanoid
{
	/// <summary>
	/// Holds one OpenGL texture id for each side of the play field, in SkinSide order.
	/// </summary>
	public class Skin
	{
		private int[] sidesTexIDs;

		public enum SkinSide
		{
			/// <summary>
			/// The order must match the indices used in the constructor, because the indexer casts
			/// the enum straight to an array index.
			/// </summary>
			GameFieldBottom, GameFieldTop, GameFieldLeft, GameFieldRight, GameFieldBack, SidePanel
		};

		public Skin(string basepath)
		{
			sidesTexIDs = new int[6];

			sidesTexIDs[0] = OpenGLHelper.LoadTexture(basepath+@"\GameFieldBottom.jpg", TextureType.Sky);

			//Wird das Bild für die GameFieldTop nicht gefunden wird die Textur des GameFieldBottom genommen
			sidesTexIDs[1] = OpenGLHelper.LoadTexture(basepath+@"\GameFieldTop.jpg", TextureType.Sky);
			// LoadTexture returns -1 when the file is missing; only the top and right sides have a
			// fallback.
			if(sidesTexIDs[1] == -1)
				sidesTexIDs[1] = sidesTexIDs[0];
			
			sidesTexIDs[2] = OpenGLHelper.LoadTexture(basepath+@"\GameFieldLeft.jpg", TextureType.Sky);
			
			//Wird das Bild für die GameFieldRight nicht gefunden wird die Textur des GameFieldLeft genommen
			sidesTexIDs[3] = OpenGLHelper.LoadTexture(basepath+@"\GameFieldRight.jpg", TextureType.Sky);
			if(sidesTexIDs[3] == -1)
				sidesTexIDs[3] = sidesTexIDs[2];
			
			sidesTexIDs[4] = OpenGLHelper.LoadTexture(basepath+@"\GameFieldBack.jpg", TextureType.Sky);
			
			sidesTexIDs[5] = OpenGLHelper.LoadTexture(basepath+@"\SidePanel.jpg", TextureType.Sky);
		}

		public int this[SkinSide side]
		{
			get { return sidesTexIDs[(int)side]; }
		}
	}
}
