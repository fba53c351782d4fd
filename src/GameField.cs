using Tao.OpenGl;
using System.Drawing;

namespace Arkanoid
{
	/// <summary>
	/// The GameField is a cube, that contains the movable parts, like a cube ( the cuboid should be without a "front", so
	/// that the player can see the edges of the Gamefield
	/// </summary>
	public class GameField
	{
		int displayListNr = -1;
		
		/// <summary>
		/// Constructs a GameField, renders it to the displaylist
		/// </summary>
		/// <param name="skin">The skin used to render the Gamefield</param>
		public GameField(Skin skin)
		{
			// Compiled once into a display list, so later render calls skip the per-face drawing
			// work.
			displayListNr = Gl.glGenLists(1);
				Gl.glNewList(displayListNr, Gl.GL_COMPILE);
					RenderImmediate(skin);
				Gl.glEndList();
		}

		/// <summary>
		/// Renders the GameField
		/// </summary>
		public void render()
		{
			Gl.glCallList(displayListNr);
		}

		/// <summary>
		/// Changes the skin used to render the GameField
		/// </summary>
		/// <param name="newSkin">Skin that should be used to rendered the GameField</param>
		public void ChangeSkin(Skin newSkin)
		{
			// The old list is freed before a new one is made, so skin changes do not leak list
			// ids.
			Gl.glDeleteLists(displayListNr, 1);
			displayListNr = Gl.glGenLists(1);
			Gl.glNewList(displayListNr, Gl.GL_COMPILE);
				RenderImmediate(newSkin);
			Gl.glEndList();
		}

		/// <summary>
		/// Renders the GameField. Only called my GameField.ChangeSkin and GameField.constructor
		/// </summary>
		/// <param name="skin">Skin that should be used to rendered the GameField</param>
		public void RenderImmediate(Skin skin)
		{
			Gl.glMaterialfv(Gl.GL_FRONT_AND_BACK, Gl.GL_AMBIENT_AND_DIFFUSE, new float[]{0.5f,0.5f,0.5f,1});
			Gl.glMaterialfv(Gl.GL_FRONT_AND_BACK, Gl.GL_SPECULAR, new float[]{1,1,1,1});
			Gl.glMaterialfv(Gl.GL_FRONT_AND_BACK, Gl.GL_SHININESS, new[]{100.0f});
			Gl.glMaterialfv(Gl.GL_FRONT_AND_BACK, Gl.GL_EMISSION, new float[]{0,0,0,0});
			// With lighting on, the last argument to the draw helper is 10 instead of 1; what that
			// does is up to DrawTexturedRectangle.
			int TextureSizeReduced = 1;
			if (Globals.Config.OpenGLLightingEnabled) TextureSizeReduced = 10;

			// The front face is not drawn, so the camera looks into the box.
			OpenGLHelper.DrawTexturedRectangle(new int[]{0,0,0}, 
				new int[]{Globals.GameFieldSize[0],Globals.GameFieldSize[1],0}, new float[]{0,0,1},
				skin[Skin.SkinSide.GameFieldBack], Color.Transparent, TextureSizeReduced, false);
			
			OpenGLHelper.DrawTexturedRectangle(new int[]{0,0,Globals.GameFieldSize[2]},
				new int[]{0,Globals.GameFieldSize[1],-Globals.GameFieldSize[2]}, new float[]{1,0,0},
				skin[Skin.SkinSide.GameFieldLeft], Color.Transparent, TextureSizeReduced, true);

			OpenGLHelper.DrawTexturedRectangle(new int[]{Globals.GameFieldSize[0],0,0}, 
				new int[]{0,Globals.GameFieldSize[1],Globals.GameFieldSize[2]}, new float[]{-1,0,0},
				skin[Skin.SkinSide.GameFieldRight], Color.Transparent, TextureSizeReduced, true);
			
			OpenGLHelper.DrawTexturedRectangle(new int[]{0,Globals.GameFieldSize[1],Globals.GameFieldSize[2]}, 
				new int[]{Globals.GameFieldSize[0],0,-Globals.GameFieldSize[2]}, new float[]{0,-1,0},
				skin[Skin.SkinSide.GameFieldTop], Color.Transparent, TextureSizeReduced, false);
			
			OpenGLHelper.DrawTexturedRectangle(new int[]{0,0,0}, 
				new int[]{Globals.GameFieldSize[0],0,Globals.GameFieldSize[2]}, new float[]{0,1,0},
				skin[Skin.SkinSide.GameFieldBottom], Color.Transparent, TextureSizeReduced, false);
		}
	}
}
