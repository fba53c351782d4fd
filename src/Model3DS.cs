using System;
using System.Collections;
using System.IO;
using Tao.OpenGl;

namespace Arkanoid
{
	/// <summary>
	/// Loads a 3DS model file and renders it with OpenGL.
	/// </summary>
	public class Model3DS
	{
		#region Constructors

		public Model3DS()
		{
			this.m_CurrentChunk = new tChunk();
			this.m_TempChunk = new tChunk();
			this.model = new t3DModel();
		}

		#endregion

		#region Public Methods

		public bool Load(System.String file)
		{
			// The file is opened before the try, so the finally below closes it on the early false
			// return and on any exception from parsing.
			FileStream fileStream  = new FileStream(file, FileMode.Open, FileAccess.Read);
			BufferedStream bufferedStream = new BufferedStream(fileStream);
			this.loader = new ByteLoader(bufferedStream);

			try
			{
				// Every chunk starts with a 2-byte ID and a 4-byte length. The length counts those
				// 6 header bytes too, so after ReadChunk bytesRead is already 6.
				this.ReadChunk(this.m_CurrentChunk);

				if (this.m_CurrentChunk.ID != MAIN3DS)
				{
					Console.Out.WriteLine("Unable to load PRIMARY chuck from file!");
					return false;
				}

				this.ProcessNextChunk(this.model, this.m_CurrentChunk);
				this.ComputeNormals(this.model);
			}
			finally
			{
				this.CleanUp();
			}

			// Textures are loaded only after a successful parse. They resolve relative to the
			// model's own folder.
			this.model.LoadTextures(Path.GetDirectoryName(file));
			return true;
		}

		public void CreateDisplayList()
		{
			this.model.CreateDisplayList();
		}

		public void Render()
		{
			this.model.RenderDisplayList();
		}

		#endregion

		#region Methoden

		private void CleanUp()
		{
			this.loader.close();
		}

		/// <summary>
		/// m_CurrentChunk is a shared field that each nested call replaces. Restoring it to the
		/// parent at the end lets the caller add the finished child's byte count to its own.
		/// </summary>
		private void ProcessNextChunk(t3DModel pModel, tChunk pPreviousChunk)
		{
			t3DObject newObject = new t3DObject();
			tMaterialInfo newTexture = new tMaterialInfo();
			int version = 0;
			this.m_CurrentChunk = new tChunk();

			// The loop ends once the children's byte counts reach the parent's length. A
			// miscounted child shifts every later read.
			while (pPreviousChunk.bytesRead < pPreviousChunk.length) 
			{
				this.ReadChunk(this.m_CurrentChunk);

				switch (this.m_CurrentChunk.ID)
				{
					case M3D_VERSION:
						version = this.loader.readShort();
						// The version chunk's remaining bytes are skipped, so bytesRead ends equal
						// to length.
						this.m_CurrentChunk.bytesRead += this.loader.readLength;
						this.loader.skip(this.m_CurrentChunk.length - this.m_CurrentChunk.bytesRead);
						this.m_CurrentChunk.bytesRead += this.m_CurrentChunk.length - this.m_CurrentChunk.bytesRead;
						if (version > 0x03)
						{
							Console.Out.WriteLine("This 3DS file is over version 3 so it may load incorrectly!");
						}
						break;
					case MDATA:
						// Read the mesh version, then process the nested material and object chunks
						this.ReadChunk(this.m_TempChunk);
						version = this.loader.readShort();
						this.m_TempChunk.bytesRead += this.loader.readLength;
						this.loader.skip(this.m_TempChunk.length - this.m_TempChunk.bytesRead);
						this.m_TempChunk.bytesRead += this.m_TempChunk.length - this.m_TempChunk.bytesRead;
						this.m_CurrentChunk.bytesRead += this.m_TempChunk.bytesRead;
						this.ProcessNextChunk(pModel, this.m_CurrentChunk);
						break;
					case MAT_ENTRY:
						// Extract material chunk
						newTexture = new tMaterialInfo();
						// The count is raised together with the Add, so numOfMaterials - 1 always
						// indexes the material being filled by ProcessNextMaterialChunk.
						pModel.numOfMaterials++;
						pModel.pMaterials.Add(newTexture);
						this.ProcessNextMaterialChunk(pModel, this.m_CurrentChunk);
						break;
					case NAMED_OBJECT:
						// Extract the name of the object
						newObject = new t3DObject();
						pModel.numOfObjects++;
						pModel.pObject.Add(newObject);
						
						// Get the name of the object and store it, then add the read bytes
						// to our byte counter
						newObject.strName = this.loader.readString();
						// readLength is the string's length without its terminator, hence the +1.
						// For "Box" plus its zero byte that is 3 + 1 = 4 bytes.
						this.m_CurrentChunk.bytesRead += this.loader.readLength + 1;
						this.ProcessNextObjectChunk(pModel, newObject, this.m_CurrentChunk);
						break;
					case EDIT_KEYFRAME:
						this.loader.skip(this.m_CurrentChunk.length - this.m_CurrentChunk.bytesRead);
						this.m_CurrentChunk.bytesRead += this.m_CurrentChunk.length - this.m_CurrentChunk.bytesRead;
						break;
					default:
						this.loader.skip(this.m_CurrentChunk.length - this.m_CurrentChunk.bytesRead);
						this.m_CurrentChunk.bytesRead += this.m_CurrentChunk.length - this.m_CurrentChunk.bytesRead;
						break;
				}
      			// The child chunk is fully consumed at this point, so its total is added to the
      			// parent's count.
      			pPreviousChunk.bytesRead += this.m_CurrentChunk.bytesRead;
			}
			this.m_CurrentChunk = pPreviousChunk;
		}

		private void ProcessNextObjectChunk(t3DModel pModel, t3DObject pObject, tChunk pPreviousChunk)
		{
			this.m_CurrentChunk = new tChunk();

			while (pPreviousChunk.bytesRead < pPreviousChunk.length) 
			{
				this.ReadChunk(this.m_CurrentChunk);

				switch (this.m_CurrentChunk.ID)
				{
						// Indicated a new mesh has started, must be processed recursively
						// to get all included objects
					case N_TRI_OBJECT:
						// A triangle mesh chunk holds the vertex, face, material and UV chunks. It
						// fills the same object rather than a new one.
						this.ProcessNextObjectChunk(pModel, pObject, this.m_CurrentChunk);
						break;
					case POINT_ARRAY:
						// Get the vertices of the object
						this.ReadVertices(pObject, this.m_CurrentChunk);
						break;
					case FACE_ARRAY:
						// Get the vertex indices of the object
						this.ReadVertexIndices(pObject, this.m_CurrentChunk);
						break;
					case MSH_MAT_GROUP:
						// Get the texture associated with this mesh
						this.ReadObjectMaterial(pModel, pObject, this.m_CurrentChunk);
						break;
					case TEX_VERTS:
						// Get the texture coordinates of the object
						this.ReadUVCoordinates(pObject, this.m_CurrentChunk);
						break;
					default:
						this.loader.skip(this.m_CurrentChunk.length - this.m_CurrentChunk.bytesRead);
						this.m_CurrentChunk.bytesRead += this.m_CurrentChunk.length - this.m_CurrentChunk.bytesRead;
						break;
				}
				pPreviousChunk.bytesRead += this.m_CurrentChunk.bytesRead;
			}
			this.m_CurrentChunk = pPreviousChunk;
		}

		private void ProcessNextMaterialChunk(t3DModel pModel, tChunk pPreviousChunk)
		{
			this.m_CurrentChunk = new tChunk();

			while (pPreviousChunk.bytesRead < pPreviousChunk.length) 
			{
				this.ReadChunk(this.m_CurrentChunk);

				switch (this.m_CurrentChunk.ID)
				{
						// If this is the material_name chunk
					case MAT_NAME:
						string material = this.loader.readString();
						((tMaterialInfo)pModel.pMaterials[pModel.numOfMaterials - 1]).strName = material;
						this.m_CurrentChunk.bytesRead += this.loader.readLength + 1;
						break;
					case MAT_DIFFUSE:
						this.ReadColorChunk((tMaterialInfo)pModel.pMaterials[pModel.numOfMaterials - 1], this.m_CurrentChunk);
						break;
					case MAT_MAP:
						// recursive, nested mat_map subchunk includes textures
						// path+name
						this.ProcessNextMaterialChunk(pModel, this.m_CurrentChunk);
						break;
					case MAT_MAPFILE:
						string name = this.loader.readString();
						((tMaterialInfo)pModel.pMaterials[pModel.numOfMaterials - 1]).strFile = name;
						this.m_CurrentChunk.bytesRead += this.loader.readLength + 1;
						break;
					default:
						this.loader.skip(this.m_CurrentChunk.length - this.m_CurrentChunk.bytesRead);
						this.m_CurrentChunk.bytesRead += this.m_CurrentChunk.length - this.m_CurrentChunk.bytesRead;
						break;
				}
				pPreviousChunk.bytesRead += this.m_CurrentChunk.bytesRead;
			}
			this.m_CurrentChunk = pPreviousChunk;
		}

		private void ReadChunk(tChunk pChunk)
		{
			// Both fields are little-endian. Bytes 0x02 0x00 give the ID 2.
			pChunk.ID = this.loader.readShort();
			pChunk.bytesRead = this.loader.readLength;
			pChunk.length = this.loader.readInt();
			pChunk.bytesRead += this.loader.readLength;
		}

		private void ReadColorChunk(tMaterialInfo pMaterial, tChunk pChunk)
		{
			// The diffuse chunk wraps a color subchunk, which is read as exactly three bytes. 6
			// header bytes + 3 = 9 are added to the material chunk.
			this.ReadChunk(this.m_TempChunk);
			pMaterial.color[0] = this.loader.readByte();
			pMaterial.color[1] = this.loader.readByte();
			pMaterial.color[2] = this.loader.readByte();
			this.m_TempChunk.bytesRead += 3 * this.loader.readLength;
			pChunk.bytesRead += this.m_TempChunk.bytesRead;
		}

		/// <summary>
		/// Each face is four shorts: three vertex indices and a flags word. The chunk body is 2 + 8
		/// bytes per face, e.g. 2 + 8 * 12 = 98 for 12 faces.
		/// </summary>
		private void ReadVertexIndices(t3DObject pObject, tChunk pPreviousChunk)
		{
			int index = 0; // This is used to read in the current face index

			// Next, we read in the number of faces that we have.
			// Remember, a face is a triangle made of 3 points (vertices).
			pObject.numOfFaces = this.loader.readShort();
			pPreviousChunk.bytesRead += this.loader.readLength;

			pObject.pFaces = new tFace[pObject.numOfFaces];

			// Go through all of the faces in this object
			for (int i = 0; i < pObject.numOfFaces; i++) 
			{
				pObject.pFaces[i] = new tFace();
				// Like the vertices, the faces are black boxes as well.
				// We read the face/vertex index that make up a triangle and
				// assign them to our face's variable (vertIndex[4]).
				// We also read in and discard visibilty flags

				for (int j = 0; j < 4; j++) 
				{
					// Read the first vertice index for the current face
					index = this.loader.readShort();
					pPreviousChunk.bytesRead += this.loader.readLength;
					if (j < 3)	// When j is 3 we are reading in the faces flags
					{
						pObject.pFaces[i].vertIndex[j] = index;
					}
				}
			}
		}

		private void ReadUVCoordinates(t3DObject pObject, tChunk pPreviousChunk)
		{
			// In order to read in the u, v coordinates for each vertex, we need to
			// find out how many UV coordinates are stored with this object.  This
			// will usually be the same amount as the number of vertices, but it
			// feels safer to read it in anyway.
			pObject.numTexVertex = this.loader.readShort();
			// Each UV pair is two 4-byte floats. Instead of counting them one by one, bytesRead is
			// set to the chunk length afterwards.
			pPreviousChunk.bytesRead += this.loader.readLength;

			// Allocate memory to hold the UV coordinates
			pObject.pTexVerts = new Vector2[pObject.numTexVertex];

			for (int i = 0; i < pObject.numTexVertex; i++) 
			{
				pObject.pTexVerts[i] = new Vector2(this.loader.readFloat(), this.loader.readFloat());
				// Notice that you only need to read in the U, V coordinates.  You
				// can discard the other W value which is for other types of mapping
			}
			pPreviousChunk.bytesRead += pPreviousChunk.length - pPreviousChunk.bytesRead;
		}

		/// <summary>
		/// Each vertex is three 4-byte floats (12 bytes). The count is a 2-byte short, so at most
		/// 65535 vertices.
		/// </summary>
		private void ReadVertices(t3DObject pObject, tChunk pPreviousChunk)
		{
			// Ok so we got into the POINT_ARRAY chunk which is the vertices
			// so let's read them in.

			// Next, we read in the number of vertices that we have
			pObject.numOfVerts = this.loader.readShort();
			pPreviousChunk.bytesRead += this.loader.readLength;
			
			// Allocate memory for the vertices and fill them with the chunk data
			pObject.pVerts = new Vector3[pObject.numOfVerts];

			// Go through all of the vertices that we just allocated and read them in
			for (int i = 0; i < pObject.numOfVerts; i++) 
			{
				pObject.pVerts[i] = new Vector3();
				// Read in the current vertex
				pObject.pVerts[i].x = this.loader.readFloat();
				pObject.pVerts[i].y = this.loader.readFloat();
				pObject.pVerts[i].z = this.loader.readFloat();
			}

			// Skip past the rest of the chunk since we read it all
			pPreviousChunk.bytesRead += pPreviousChunk.length - pPreviousChunk.bytesRead;
			// Here we swap the Y and Z values in each vertex. This is because
			// OpenGL uses the Y as the height while 3D Studio Max uses the Z.
			for (int i = 0; i < pObject.numOfVerts; i++) 
			{
				// (x, y, z) becomes (x, z, -y), e.g. (1, 2, 3) becomes (1, 3, -2). Negating the
				// new z makes this a rotation about x rather than a mirror, so triangle winding is
				// kept.
				float ftempSwap = pObject.pVerts[i].y;
				pObject.pVerts[i].y = pObject.pVerts[i].z;
				pObject.pVerts[i].z = -ftempSwap;
			}
		}

		private void ReadObjectMaterial(t3DModel pModel, t3DObject pObject, tChunk pPreviousChunk)
		{
			// strMaterial will hold the name of the material that is assigned to
			// this object (if any).
			string strMaterial = this.loader.readString();
			// The group's face list after the name is not read. The skip below consumes it.
			pPreviousChunk.bytesRead += this.loader.readLength + 1;

			// Now that we have the material name, let's go through all of our materials
			// and check the name of each until one matches.  Once we find the material that
			// is assigned to this object, we want to save the texture ID of the texture
			// for that material.  Since most 3DS model files usually only have one texture,
			// it's probably pointless to check if we have more than one material, but
			// just in case, we do.  Usually, the ID will be set to 0 by default, for the basic
			// white material.
			for (int i = 0; i < pModel.numOfMaterials; i++) 
			{
				// If the material we just read in matches the current texture name
				if (strMaterial.Equals(((tMaterialInfo)pModel.pMaterials[i]).strName)) 
				{
					// Set the material ID to the current index 'i' and stop checking
					pObject.materialID = i;

					// An object is textured only when its matched material names a map file.
					if (((tMaterialInfo)pModel.pMaterials[i]).strFile != null && ((tMaterialInfo)pModel.pMaterials[i]).strFile.Length > 0)
					{
						pObject.bHasTexture = true;
					}
					break;
				}
					// Otherwise, we haven't found the texture ID yet, so let's keep looking
				else 
				{
					// Set the materialID to -1 to show that we don't have a texture ID yet
					pObject.materialID = -1;
				}
			}

			// Finally, we need to read by this chunk.  Notice that I just set the bytes
			// read to the chunk's length.  If you want, you could make sure we call
			// ProcessNextChunk() before we finish up.  This may be something that you
			// want to do if you use other chunks like TRI_MATERIAL inside of this chunk.
			// I didn't need to, but I wanted to show that this may need to be done.
			this.loader.skip(pPreviousChunk.length - pPreviousChunk.bytesRead);
			pPreviousChunk.bytesRead += pPreviousChunk.length - pPreviousChunk.bytesRead;
		}

		/// <summary>
		/// Vector(a, b) returns a - b.
		/// </summary>
		private double Mag(Vector3 Normal)
		{
			return Math.Sqrt((Normal.x*Normal.x) + (Normal.y*Normal.y) + (Normal.z*Normal.z));
		}

		private Vector3 Vector(Vector3 vPoint1, Vector3 vPoint2)
		{
			Vector3 vVector = new Vector3();
			vVector.x = vPoint1.x - vPoint2.x;
			vVector.y = vPoint1.y - vPoint2.y;
			vVector.z = vPoint1.z - vPoint2.z;
			return vVector;
		}

		private Vector3 AddVector(Vector3 vVector1, Vector3 vVector2)
		{
			Vector3 vResult = new Vector3();
			vResult.x = vVector2.x + vVector1.x;
			vResult.y = vVector2.y + vVector1.y;
			vResult.z = vVector2.z + vVector1.z;
			return vResult;
		}

		private Vector3 DivideVectorByScaler(Vector3 vVector1, float Scaler)
		{
			Vector3 vResult = new Vector3();
			vResult.x = vVector1.x / Scaler;
			vResult.y = vVector1.y / Scaler;
			vResult.z = vVector1.z / Scaler;
			return vResult;
		}

		private Vector3 Cross(Vector3 vVector1, Vector3 vVector2)
		{
			Vector3 vCross = new Vector3();
			vCross.x = ((vVector1.y * vVector2.z) - (vVector1.z * vVector2.y));
			vCross.y = ((vVector1.z * vVector2.x) - (vVector1.x * vVector2.z));
			vCross.z = ((vVector1.x * vVector2.y) - (vVector1.y * vVector2.x));
			return vCross;
		}

		private Vector3 Normalize(Vector3 vNormal)
		{
			double Magnitude = Mag(vNormal);				// Get the magnitude

			vNormal.x /= (float)Magnitude;					// Divide the vector's X by the magnitude
			vNormal.y /= (float)Magnitude;					// Divide the vector's Y by the magnitude
			vNormal.z /= (float)Magnitude;					// Divide the vector's Z by the magnitude

			return vNormal;							// Return the normal vector
		}

		/// <summary>
		/// Face normals come from (p0 - p2) x (p2 - p1). The unnormalized cross products are summed
		/// per vertex, so larger faces weigh more in the average.
		/// </summary>
		private void ComputeNormals(t3DModel pModel)
		{
			Vector3 vVector1 = new Vector3();
			Vector3 vVector2 = new Vector3();
			Vector3 vNormal = new Vector3();
			Vector3[] vPoly = new Vector3[3];

			// If there are no objects, we can skip this part
			if (pModel.numOfObjects <= 0)
				return;

			// What are vertex normals?  And how are they different from other normals?
			// Well, if you find the normal to a triangle, you are finding a "Face Normal".
			// If you give OpenGL a face normal for lighting, it will make your object look
			// really flat and square.  If we find the normal for each vertex, it makes the
			// smooth lighting look.  This also covers up blocky looking objects and they appear
			// to have more polygons than they do.    Basically, what you do is first
			// calculate the face normals, then you take the average of all the normals around each
			// vertex.  It's just averaging.  That way you get a better approximation for that vertex.

			// Go through each of the objects to calculate their normals
			for (int index = 0; index < pModel.numOfObjects; index++)
			{
				// Get the current object
				t3DObject pObject = (t3DObject)pModel.pObject[index];

				// Here we allocate all the memory we need to calculate the normals
				Vector3[] pNormals      = new Vector3[pObject.numOfFaces];
				Vector3[] pTempNormals = new Vector3[pObject.numOfFaces];
				pObject.pNormals    = new Vector3[pObject.numOfVerts];

				// Go though all of the faces of this object
				for (int i=0; i < pObject.numOfFaces; i++)												
				{
					// To cut down LARGE code, we extract the 3 points of this face
					vPoly[0] = pObject.pVerts[pObject.pFaces[i].vertIndex[0]];
					vPoly[1] = pObject.pVerts[pObject.pFaces[i].vertIndex[1]];
					vPoly[2] = pObject.pVerts[pObject.pFaces[i].vertIndex[2]];

					// Now let's calculate the face normals (Get 2 vectors and find the cross product of those 2)

					vVector1 = Vector(vPoly[0], vPoly[2]);		// Get the vector of the polygon (we just need 2 sides for the normal)
					vVector2 = Vector(vPoly[2], vPoly[1]);		// Get a second vector of the polygon

					vNormal  = Cross(vVector1, vVector2);		// Return the cross product of the 2 vectors (normalize vector, but not a unit vector)
					pTempNormals[i] = vNormal;					// Save the un-normalized normal for the vertex normals
					vNormal  = Normalize(vNormal);				// Normalize the cross product to give us the polygons normal

					pNormals[i] = vNormal;						// Assign the normal to the list of normals
				}

				//////////////// Now Get The Vertex Normals /////////////////

				Vector3 vSum             = new Vector3();
				// AddVector always returns a new vector, so vZero keeps the zero it started with.
				Vector3 vZero            = vSum;
				int shared               = 0;
	
				// Every vertex is checked against every face, so the cost grows as vertices times
				// faces.
				for (int i = 0; i < pObject.numOfVerts; i++)					
				{
					for (int j = 0; j < pObject.numOfFaces; j++)	// Go through all of the triangles
					{												// Check if the vertex is shared by another face
						if (pObject.pFaces[j].vertIndex[0] == i || 
							pObject.pFaces[j].vertIndex[1] == i || 
							pObject.pFaces[j].vertIndex[2] == i)
						{
							vSum = AddVector(vSum, pTempNormals[j]);// Add the un-normalized normal of the shared face
							shared++;								// Increase the number of shared triangles
						}      
					}

					// Get the normal by dividing the sum by the shared.  We negate the shared so it has the normals pointing out.
					pObject.pNormals[i] = DivideVectorByScaler(vSum, (float)(-shared));

					// Normalize the normal for the final vertex normal
					pObject.pNormals[i] = Normalize(pObject.pNormals[i]);	

					vSum = vZero;									// Reset the sum
					shared = 0;										// Reset the shared
				}
			}
		}

		#endregion

		#region inner Classes

		private class tChunk 
		{
			public int ID;        // The chunk's ID
			public int length;    // The length of the chunk
			public int bytesRead;  // The amount of bytes read within that chunk
			public tChunk()
			{
			}
		}

		//This holds the information for a face
		private class tFace 
		{
			/// <summary>
			/// Holds three indices. The fourth short of each face record, the flags, is not stored.
			/// </summary>
			public int[] vertIndex = new int[3];   // indicies for the verts that make up this triangle
			public int[] coordIndex = new int[3];  // indicies for the tex coords to texture this face
			public tFace()
			{
			}
		}

		//This holds the information for a material.
		private class tMaterialInfo 
		{
			public String strName;		// The texture name
			public String strFile;		// The texture file name (If this is set it's a texture map)
			public int texureId;		// the texture ID 
			public sbyte[] color = new sbyte[3];

			public tMaterialInfo()
			{
			}
		}

		//This holds the information for an object that was read in from the 3DS file.
		private class t3DObject 
		{
			public int numOfVerts;					// The number of verts in the model
			public int numOfFaces;					// The number of faces in the model
			public int numTexVertex;        // The number of texture coordinates
			public int materialID;          // The texture ID to use, which is the index into our texture array
			public bool bHasTexture;        // This is TRUE if there is a texture map for this object
			public String strName;			// The name of the object
			public Vector3[] pVerts;					// The object's vertices
			public Vector3[] pNormals;				// The object's normals
			public Vector2[] pTexVerts;				// The texture's UV coordinates
			public tFace[] pFaces;                      // The faces information of the object

			public t3DObject()
			{
			}
		}

		//This holds our model information.
		private class t3DModel 
		{
			public int numOfObjects;				// The number of objects in the model
			public int numOfMaterials;				// The number of materials for the model
			public ArrayList pMaterials = new ArrayList(); // The list of material information (Textures and colors)
			public ArrayList pObject = new ArrayList();	   // The object list for our model
			public const int MAX_TEXTURES = 100;    // The maximum amount of textures to load
			/// <summary>
			/// A material's texture handle is stored at that material's own index in the model.
			/// </summary>
			public int[] g_Texture = new int[MAX_TEXTURES];	// The texture object array for our model

			private int displayListNr = -1;

			public t3DModel()
			{
			}

			//This loads our textures
			public void LoadTextures(System.String pathOfModelFile)
			{
				// Go through all the materials
				for (int i = 0; i < numOfMaterials; i++) 
				{
					// Check to see if there is a file name to load in this material
					if (((tMaterialInfo)pMaterials[i]).strFile != null && ((tMaterialInfo)pMaterials[i]).strFile.Length > 0)
					{
						// Use the name of the texture file to load the bitmap, with an alpha
						// and create a texture for it.
						g_Texture[i] = OpenGLHelper.LoadTexture(Path.Combine(pathOfModelFile, ((tMaterialInfo)pMaterials[i]).strFile));
					}
					// Set the texture ID for this material
					((tMaterialInfo)pMaterials[i]).texureId = i;
				}
			}

			public void CreateDisplayList()
			{
				// The list records the GL calls of RenderImmediate, so a current GL context is
				// needed here. Until it exists, displayListNr stays -1 and rendering goes through
				// RenderImmediate.
				displayListNr = Gl.glGenLists(1);
				Gl.glNewList(displayListNr, Gl.GL_COMPILE);
				RenderImmediate();
				Gl.glEndList();
			}

			public void RenderDisplayList()
			{
				if (displayListNr != -1)
				{
					Gl.glCallList(displayListNr);
				}
				else
				{
					RenderImmediate();
				}
			}

			public void RenderImmediate()
			{
				for (int i = 0; i < numOfObjects; i++)
				{
					if (pObject.Count <= 0)
						break;
					// Get the current object that we are displaying
					t3DObject currentObject = (t3DObject)this.pObject[i];
					// Check to see if this object has a texture map, if so bind the texture to it.
					if (currentObject.bHasTexture) 
					{
						// Turn on texture mapping and turn off color
						Gl.glEnable(Gl.GL_TEXTURE_2D);			
						// With the default modulate texture mode, white leaves the texture colours
						// unchanged.
						Gl.glColor3f(1, 1, 1);

						// Reset the texture information
						Gl.glBindTexture(Gl.GL_TEXTURE_2D, g_Texture[currentObject.materialID]);
					}
					else
					{
						// Turn off texture mapping
						Gl.glDisable(Gl.GL_TEXTURE_2D);
						Gl.glColor3f(1, 1, 1);
					}
					// This determines how the object will be rendered, in wireframe, vertices, or solid
					Gl.glBegin(Gl.GL_TRIANGLES);			

					for (int j = 0; j < currentObject.numOfFaces; j++) 
					{
						for (int whichVertex = 0; whichVertex < 3; whichVertex++) 
						{
							// Get the index for each point of the face
							int index = currentObject.pFaces[j].vertIndex[whichVertex];

							// Give OpenGL the normal for this vertex. 
							Gl.glNormal3f(currentObject.pNormals[index].x, currentObject.pNormals[index].y, currentObject.pNormals[index].z);

							// If the object has a texture associated with it, give it a texture coordinate.
							if(currentObject.bHasTexture) 
							{
								// Make sure there was a UVW map applied to the object or else it won't have tex coords.
								if (currentObject.pTexVerts != null) 
								{
									// UVs are indexed by vertex index, so pTexVerts is read as
									// parallel to pVerts.
									Gl.glTexCoord2f(currentObject.pTexVerts[index].x, currentObject.pTexVerts[index].y);
								}
							}
								// Otherwise, give it the color of its material
							else
							{
								// Make sure we have valid materials and a material name stored.
								if (pMaterials.Count > 0 && currentObject.materialID >= 0) 
								{
									// Get and set the color that the object is, since it must not have a texture
									sbyte[] pColor = ((tMaterialInfo)pMaterials[currentObject.materialID]).color;
									
									// Assign the current color to this model
									// We need to convert the sbyte having a value from -128 to 127, to a range 0 - 255 
									// for the gl command
									Gl.glColor3ub((byte)(pColor[0]), (byte)(pColor[1]), (byte)(pColor[2]));

								}
							}
							// Pass in the current vertex of the object (Remember, 3 vertices per face)
							Gl.glVertex3f(currentObject.pVerts[index].x, currentObject.pVerts[index].y, currentObject.pVerts[index].z);
						}
					}

					Gl.glEnd();
				}
			}
		}

		#endregion

		#region private variables

		// Main four digit hex indicator for 3DStudio Max File
		private const int MAIN3DS        = 0x4D4D;
		// 3DEditor Chunk, contains the mesh version and the material and object chunks
		private const int MDATA          = 0x3D3D;
		// Version of the 3DS file
		private const int M3D_VERSION    = 0x0002;
		// Keyframer Chunk - Contains Animation Info
		private const int EDIT_KEYFRAME  = 0xB000;
		// material Chunk..
		private const int MAT_ENTRY      = 0xAFFF;
		// Mesh/Object ..
		private const int NAMED_OBJECT   = 0x4000;
		// Contains Name of material
		private const int MAT_NAME       = 0xA000;
		// Diffuse color of material
		private const int MAT_DIFFUSE    = 0xA020;
		// Textured material
		private const int MAT_MAP        = 0xA200;
		// Material Filename
		private const int MAT_MAPFILE    = 0xA300;
		// Mesh object of some sort (triangular or otherwise).
		private const int N_TRI_OBJECT   = 0x4100;
		// The array which includes the X,Y,Z coords of our vertices.
		private const int POINT_ARRAY    = 0x4110;
		// Material/face linking indicator
		private const int FACE_ARRAY     = 0x4120;
		// Name of the material assigned to the mesh
		private const int MSH_MAT_GROUP  = 0x4130;
		// The array which includes the U,V texture mapping coordinates.
		private const int TEX_VERTS      = 0x4140;

		// The chunk currently being read
		private tChunk m_CurrentChunk;
		// This is our temporary chunk for storing data before it is put into our new structure
		private tChunk m_TempChunk;
		private t3DModel model;
		private ByteLoader loader;

		#endregion

		#region private classes

		/// <summary>This class reads bytes and converts them to other datatypes. 
		/// It also provides information on the number of bytes read.</summary>
		private class ByteLoader
		{
			private Stream inputStream = null;

			/// <summary>
			/// Holds the size of the last read only. Callers must add it to their chunk counter
			/// right after each read.
			/// </summary>
			public int readLength = 0;

			/// <summary>Creates a ByteLoader.</summary>
			/// <param name="inputStream">the InputStream to read from
			/// </param>
			public ByteLoader(Stream inputStream)
			{
				this.inputStream = inputStream;
			}

			/// <summary>Reads 1 byte from the inputstream.</summary>
			/// <returns> A byte containing the next byte in the inputstream
			/// </returns>
			/// <summary> Sets readLength equal to the amount of bytes that have been read (1)
			/// </summary>
			public sbyte readByte()
			{
				readLength = 1;
				return (sbyte) nextByte();
			}

			/// <summary>Reads 2 bytes from the inputstream.</summary>
			/// <returns> An int containing the next 2 bytes in the inputstream
			/// </returns>
			/// <summary> Sets readLength equal to the amount of bytes that have been read (2)
			/// </summary>
			public int readShort()
			{
				readLength = 2;
				int ls = nextByte();
                int lh = nextByte() << 8;
				int rs = (ls | lh);

				return rs;
			}

			/// <summary>Reads 4 bytes from the inputstream.</summary>
			/// <returns> An int containing the next 4 bytes in the inputstream
			/// </returns>
			/// <summary> Sets readLength equal to the amount of bytes that have been read (4)
			/// </summary>
			public int readInt()
			{
				readLength = 4;
				int ls = nextByte();
				int ms = nextByte() << 8;
				int m2 = nextByte() << 16;
				int hs = nextByte() << 24;
				int rs = (ls | ms | m2 | hs);

				return rs;
			}

			/// <summary>Reads 4 bytes from the inputstream.</summary>
			/// <returns> A float containing the next 4 bytes in the inputstream
			/// </returns>
			/// <summary> Sets readLength equal to the amount of bytes that have been read (4)
			/// </summary>
			public float readFloat()
			{
				readLength = 4;

				byte[] tmp = new byte[4];
				tmp[0] = (byte)nextByte();
				tmp[1] = (byte)nextByte();
				tmp[2] = (byte)nextByte();
				tmp[3] = (byte)nextByte();

				// BitConverter uses the machine's byte order. It matches the file's little-endian
				// floats only on little-endian hosts.
				return BitConverter.ToSingle(tmp, 0);
			}

			/// <summary>Reads a series of bytes (maximally 255) from the inputstream.
			/// Assumes the series is zero(0) terminated.</summary>
			/// <returns> A String containing the the next series of bytes in the inputstream.
			/// If the series is longer than 255 characters the 255 characters are returned
			/// </returns>
			/// <summary> Sets readLength equal to the index of the last byte read
			/// </summary>
			public System.String readString()
			{
				sbyte[] tmp = new sbyte[256];
				for (int l = 0; l < 255; l++)
				{
					tmp[l] = readByte();
					// After a terminator at index l, readLength is l, the string's length without
					// the zero byte.
					readLength = l;
					if (tmp[l] == 0)
					{
						return new System.String(SupportClass.ToCharArray(SupportClass.ToByteArray(tmp)), 0, l);
					}
				}
				return new System.String(SupportClass.ToCharArray(SupportClass.ToByteArray(tmp)));
			}

			/// <summary>Skips a number of bytes</summary>
			/// <param name="n">the number of bytes that should be skipped.
			/// </param>
			public void  skip(int n)
			{
				// A zero or negative n skips nothing.
				for (int i = 0; i < n; i++)
					nextByte();
			}

			/// <summary>Reads the next byte from the inputstream.</summary>
			/// <returns> The byte (as an int) read 
			/// </returns>
			public int nextByte()
			{
				int ch = 0;
				try
				{
					// An IOException is logged and leaves ch at 0, so reading continues with a
					// zero byte.
					ch = this.inputStream.ReadByte();
				}
				catch (System.IO.IOException ex)
				{
					System.Console.Error.WriteLine("IO Error, failed to read the next byte in the stream.");
					SupportClass.WriteStackTrace(ex, Console.Error);
				}
				// A file that ends inside a chunk would otherwise read as endless 255s.
				if (ch < 0)
					throw new EndOfStreamException("The model file ends before its chunks do.");
				return ch;
			}

			/// <summary>Closes the inputstream</summary>
			public void  close()
			{
				try
				{
					this.inputStream.Close();
				}
				catch (System.IO.IOException ex)
				{
					System.Console.Error.WriteLine("IO Error, failed to close the input file.");
					SupportClass.WriteStackTrace(ex, Console.Error);
				}
			}
		}

		#endregion
	}
}
