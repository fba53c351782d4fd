/*
 * Holds a particle's position, RGB color and opacity, and draws it as a square that always faces
 * the viewer. Render reads the current modelview matrix, takes the camera's right and up
 * directions from it, and places four corners around the position. It draws with whatever texture
 * and blend state are already set.
 */
using System.Drawing;
using System.Windows.Forms;
using Tao.OpenGl;

namespace Arkanoid
{
	/// <summary>
	/// A single particle, drawn as a textured quad facing the camera.
	/// </summary>
	public class Particle
	{
		protected Vector3 mPosition = new Vector3();
		protected Vector3 mColor = new Vector3(1.0f, 1.0f, 1.0f);
		protected float mCurrentOpacity = 1.0f;

		public Vector3 Position
		{
			get 
			{
				return mPosition;
			}
			set
			{
				mPosition = value;
			}
		}


		public Vector3 Color
		{
			get 
			{
				return mColor;
			}
			set
			{
				mColor = value;
			}
		}

		public float CurrentOpacity
		{
			get
			{
				return mCurrentOpacity;
			}
			set
			{
				mCurrentOpacity = value;
			}
		}
		public void Render(float size)
		{
			Vector3 A = new Vector3();
			Vector3 B = new Vector3();
			Vector3 C = new Vector3();
			Vector3 D = new Vector3();
			Vector3 Right = new Vector3();
			Vector3 Up = new Vector3();

			float[] modelview = new float[16];
			
			Gl.glGetFloatv(Gl.GL_MODELVIEW_MATRIX, modelview);

			// In the column-major matrix, elements 0, 4, 8 form the first row (right axis) and 1,
			// 5, 9 the second row (up axis).
			Right.x = modelview[0];
			Right.y = modelview[4];
			Right.z = modelview[8];
			Up.x = modelview[1];
			Up.y = modelview[5];
			Up.z = modelview[9];

			// Size is half the side. With Right=(1,0,0), Up=(0,1,0), size 0.5 and position at the
			// origin, A=(-0.5,-0.5,0), B=(0.5,-0.5,0), C=(0.5,0.5,0), D=(-0.5,0.5,0).
			A = (this.Position - (Right + Up) * size);
			B = (this.Position + (Right - Up) * size);
			C = (this.Position + (Right + Up) * size);
			D = (this.Position - (Right - Up) * size);

			Gl.glColor4f(this.Color.x, this.Color.y, this.Color.z, this.CurrentOpacity);

			// The order C, D, B, A yields triangles CDB and DBA, which together cover the square.
			Gl.glBegin(Gl.GL_TRIANGLE_STRIP);
			Gl.glTexCoord2d(1, 1);
			Gl.glVertex3f(C.x, C.y, C.z);
			Gl.glTexCoord2d(0, 1);
			Gl.glVertex3f(D.x, D.y, D.z);
			Gl.glTexCoord2d(1, 0);
			Gl.glVertex3f(B.x, B.y, B.z);
			Gl.glTexCoord2d(0, 0);
			Gl.glVertex3f(A.x, A.y, A.z);
			Gl.glEnd();
		}

	}
}
