using System.Collections;

namespace Arkanoid
{
	/// <summary>
	/// Loads and renders the 3D models used in this game.
	/// </summary>
	public class Models
	{
		/// <summary>
		/// Model enum to access the models by a more convenient way, instead of using their index in the arraylist.
		/// </summary>
		public enum Model
		{
			/// <summary>
			/// The order must match modelNames, because Render uses the enum value as the list
			/// index.
			/// </summary>
			PU_DestroyerBall, PU_Money
		}

		/// <summary>
		/// All models that are used in this game.
		/// </summary>
		public readonly string[] modelNames = new string[]
		{
			"PU_DestroyerBall", 
			"PU_Money"
		};

		/// <summary>
		/// List of loaded models.
		/// </summary>
		ArrayList models;

		public Models()
		{
			models = new ArrayList();

			foreach (string modelName in modelNames)
			{
				Model3DS model = new Model3DS();
				// The result of Load is not checked. A file whose first chunk is wrong is still
				// added to the list.
				model.Load(Globals.ModelBasePath + modelName + ".3ds");
				models.Add(model);
			}
		}


		/// <summary>
		/// Loads loaded models into OpenGL.
		/// </summary>
		public void LoadIntoOpenGL()
		{
			// Compiling display lists needs a current OpenGL context, so this runs after the
			// constructor has loaded the files.
			foreach (Model3DS model in models)
			{
				model.CreateDisplayList();
			}
		}

		/// <summary>
		/// Renders a model.
		/// </summary>
		public void Render(Model model)
		{
			((Model3DS) models[(int) model]).Render();
		}
	}
}
