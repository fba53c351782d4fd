/*
 * Draws the information panel beside the game field: a textured background rectangle, then red 3D
 * text for level name, remaining balls, score, elapsed time and frame rate. Every position is a
 * fixed offset from Globals.GameFieldSize, computed when the panel is constructed, so render only
 * sets material state and draws.
 */
using System;
using System.Drawing;

namespace Arkanoid
{
    public class SidePanel
    {
        /// <summary>
        /// The lower-left corner sits at x = GameFieldSize[0], so the panel begins where that x
        /// extent ends, at the field's depth.
        /// </summary>
        private int[] lowerleft = new int[] { Globals.GameFieldSize[0], 0, Globals.GameFieldSize[2] };
        private int[] size = new int[] { Globals.InfoFieldWidth, Globals.InfoFieldHight, 0 };

        /// <summary>
        /// Text rows step downward from GameFieldSize[1] and sit 5 units in front of the background
        /// plane in z.
        /// </summary>
        private int[] positionLevelname = new int[] { Globals.GameFieldSize[0] + 120, Globals.GameFieldSize[1] - 130, Globals.GameFieldSize[2] + 5 };
        private int[] positionBalls = new int[] { Globals.GameFieldSize[0] + 120, Globals.GameFieldSize[1] - 156, Globals.GameFieldSize[2] + 5 };
        private int[] positionScore = new int[] { Globals.GameFieldSize[0] + 120, Globals.GameFieldSize[1] - 186, Globals.GameFieldSize[2] + 5 };
        private int[] positionTime = new int[] { Globals.GameFieldSize[0] + 120, Globals.GameFieldSize[1] - 216, Globals.GameFieldSize[2] + 5 };

        private int[] positionFPS = new int[] { Globals.GameFieldSize[0] + 165, Globals.GameFieldSize[1] - 580, Globals.GameFieldSize[2] + 5 };

        public void render(int FPS, int BallsTillDeath, int Points, TimeSpan levelRunTime, string levelName, Skin skin)
        {
            Tao.OpenGl.Gl.glMaterialfv(Tao.OpenGl.Gl.GL_FRONT_AND_BACK, Tao.OpenGl.Gl.GL_AMBIENT, new float[] { 0.5f, 0.5f, 0.5f, 1.0f });
            Tao.OpenGl.Gl.glMaterialfv(Tao.OpenGl.Gl.GL_FRONT_AND_BACK, Tao.OpenGl.Gl.GL_DIFFUSE, new float[] { 1.0f, 1.0f, 1.0f, 1.0f });
            Tao.OpenGl.Gl.glMaterialfv(Tao.OpenGl.Gl.GL_FRONT_AND_BACK, Tao.OpenGl.Gl.GL_SHININESS, new float[] {100f});
            Tao.OpenGl.Gl.glMaterialfv(Tao.OpenGl.Gl.GL_FRONT_AND_BACK, Tao.OpenGl.Gl.GL_SPECULAR, new float[] { 0.4f, 0.4f, 0.4f, 0.0f });

            // Texture repeat factor for the background: 10 when lighting is enabled, otherwise 1.
            int TextureScale=1;
            if (Globals.Config.OpenGLLightingEnabled)
                TextureScale = 10;
            OpenGLHelper.DrawTexturedRectangle(lowerleft, size, new float[] { 0,0,-1f }, skin[Skin.SkinSide.SidePanel], Color.Transparent, TextureScale, false);

            // Material is set again before the text, with a red-only specular term that gives the
            // red glyphs a red highlight.
            Tao.OpenGl.Gl.glMaterialfv(Tao.OpenGl.Gl.GL_FRONT_AND_BACK, Tao.OpenGl.Gl.GL_AMBIENT, new float[] { 0.5f, 0.5f, 0.5f, 1.0f });
            Tao.OpenGl.Gl.glMaterialfv(Tao.OpenGl.Gl.GL_FRONT_AND_BACK, Tao.OpenGl.Gl.GL_DIFFUSE, new float[] { 1.0f, 1.0f, 1.0f, 1.0f });
            Tao.OpenGl.Gl.glMaterialfv(Tao.OpenGl.Gl.GL_FRONT_AND_BACK, Tao.OpenGl.Gl.GL_SHININESS, new float[] { 100f });
            Tao.OpenGl.Gl.glMaterialfv(Tao.OpenGl.Gl.GL_FRONT_AND_BACK, Tao.OpenGl.Gl.GL_SPECULAR, new float[] { 0.7f, 0.0f, 0.0f, 0.0f });

            OpenGLHelper.Font3D.DrawString(positionLevelname[0], positionLevelname[1], positionLevelname[2],Color.Red, levelName,25);

            OpenGLHelper.Font3D.DrawString(positionBalls[0], positionBalls[1], positionBalls[2], Color.Red, BallsTillDeath.ToString(), 30);
            // Score is padded to five digits, e.g. 42 becomes "00042"; longer values are drawn
            // unchanged.
            OpenGLHelper.Font3D.DrawString(positionScore[0], positionScore[1], positionScore[2], Color.Red, Points.ToString().PadLeft(5,'0'), 30);
            // Only the Minutes and Seconds components are shown, so 1 h 2 min 5 s displays as
            // "02:05".
            OpenGLHelper.Font3D.DrawString(positionTime[0], positionTime[1], positionTime[2], Color.Red, levelRunTime.Minutes.ToString().PadLeft(2,'0') + ":" + levelRunTime.Seconds.ToString().PadLeft(2,'0'), 30);

            OpenGLHelper.Font3D.DrawString(positionFPS[0], positionFPS[1], positionFPS[2], Color.Red, FPS.ToString(), 30);
        }
    }
}
