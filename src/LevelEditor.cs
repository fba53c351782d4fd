/*
 * A Windows Forms editor for a grid of blocks and the shared table of block types they refer to.
 * Mouse input on panelLevel is turned into grid cells at a 22 by 12 pixel pitch: left places the
 * current block type, right selects a cell, and middle picks up the type under the cursor. The
 * grid is drawn into a DBGraphics buffer, which is then rendered onto the panel during Paint. The
 * combo boxes are filled from the Globals registries, and their handlers write straight into the
 * Level or Globals.BlockTypes. Whenever the Level object is replaced, GenerateComboboxItemLists
 * must run again so its bindings follow the new object.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;

namespace Arkanoid
{
	/// <summary>
	/// Summary description for LevelEditor.
	/// </summary>
	public class LevelEditor : System.Windows.Forms.Form
	{
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuItemLevel;
		private System.Windows.Forms.MenuItem menuItemLevelNew;
		private System.Windows.Forms.MenuItem menuItemLevelSave;
		private System.Windows.Forms.MenuItem menuItemLevelOpen;
		private System.Windows.Forms.MenuItem menuItemEvraRel;
		private System.Windows.Forms.MenuItem menuItemEvraRelSubmit;
		private System.Windows.Forms.MenuItem menuItemHelp;
		private System.Windows.Forms.MenuItem menuItemHelpAbout;
		private System.Windows.Forms.MenuItem menuItemHelpHelp;
		private System.Windows.Forms.MenuItem menuItemLevelSaveAs;
		private System.Windows.Forms.Panel panelLevel;
		/// <summary>
		/// The level being edited; New and Open replace this object, and every drawing and mouse
		/// handler reads from it.
		/// </summary>
		private Level level;
		/// <summary>
		/// Pixel size of one drawn block; adding space_X or space_Y gives the 22 by 12 pitch that
		/// is hard-coded in DrawLevel and the coordinate converters.
		/// </summary>
		private const int size_X = 20;
		private const int size_Y = 10;
		private const int space_X = 2;
		private const int space_Y = 2;
		/// <summary>
		/// Filled with the panel's background colour and used to erase the buffer before each
		/// redraw.
		/// </summary>
		System.Drawing.SolidBrush brush;
		/// <summary>
		/// Draws the violet ring that marks the selected cell.
		/// </summary>
		System.Drawing.Pen  pen;
		/// <summary>
		/// Off-screen buffer for panelLevel; DrawLevel paints into its g, and panelLevel_Paint
		/// copies it to the screen.
		/// </summary>
		private DBGraphics panelLevelGraphics;
		private System.Windows.Forms.OpenFileDialog openLevelDialog;
		private System.Windows.Forms.SaveFileDialog saveLevelDialog;
		private System.Windows.Forms.GroupBox groupBoxLevel;
		/// <summary>
		/// Index into Globals.BlockTypes of the type that a left click places; the block type combo
		/// handlers edit this entry.
		/// </summary>
		private int currentBlockType = 0;
		/// <summary>
		/// Grid coordinates of the selected cell; comboBoxBlockPowerup reads and writes this cell's
		/// SpecialPowerUp.
		/// </summary>
		private int selectedBlock_X = 0;
		private int selectedBlock_Y = 0;
		private System.Windows.Forms.MenuItem menuItemBlockTypes;
		private System.Windows.Forms.MenuItem menuItemBlockTypesOpen;
		private System.Windows.Forms.MenuItem menuItemBlockTypesSave;
		private System.Windows.Forms.MenuItem menuItemBlockTypesSaveAs;
		private System.Windows.Forms.MenuItem menuItemEvraRelExit;
		private System.Windows.Forms.MenuItem menuItem6;
		private System.Windows.Forms.MenuItem menuItemBlockTypesNew;
		private System.Windows.Forms.MenuItem menuItemBlockTypesAdd;
		private System.Windows.Forms.OpenFileDialog addTextureDialog;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.ComboBox comboBoxTexture;
		private System.Windows.Forms.ComboBox comboBoxHealth;
		private System.Windows.Forms.ComboBox comboBoxPowerUp;
		private System.Windows.Forms.ComboBox comboBoxBounceSound;
		private System.Windows.Forms.ComboBox comboBoxDestroySound;
		private System.Windows.Forms.Panel panelBlockDetails;
		private System.Windows.Forms.Panel panelLevelEditor;
		private System.Windows.Forms.ComboBox comboBoxBlockTypeName;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.ComboBox comboBoxPoints;
		private System.Windows.Forms.Label lblSkin;
		private System.Windows.Forms.ComboBox comboBoxSkin;
		private System.Windows.Forms.Label lblMusic;
		private System.Windows.Forms.ComboBox comboBoxMusic;
		private System.Windows.Forms.Label lblLevelPoints;
		private System.Windows.Forms.TextBox tbxLevelFinishPoints;
		private System.Windows.Forms.PictureBox pbCurrentBlockTypeTexture;
		private System.Windows.Forms.GroupBox groupBoxBlockType;
		private System.Windows.Forms.GroupBox groupBoxBlock;
		private System.Windows.Forms.ComboBox comboBoxBlockPowerup;
		private System.Windows.Forms.Label lblBlockPowerup;
		private System.ComponentModel.Container components = null;

		public LevelEditor()
		{
			InitializeComponent();
			this.Text += Globals.ApplicationBuildNumber;
	
			this.saveLevelDialog.InitialDirectory = Globals.LevelsBasePath;
			this.openLevelDialog.InitialDirectory = Globals.LevelsBasePath;
			this.addTextureDialog.InitialDirectory = Globals.TexBasePath;

			// Loads a level before the combo lists are built, because GenerateComboboxItemLists
			// reads this.level.
			this.level = Level.LoadFromFile();

			panelLevel.MouseDown += new MouseEventHandler(this.PanelLevel_MouseDown);
			// MouseMove uses the same handler, so moving with a button held paints or selects
			// every cell the cursor crosses; with no button held, e.Button matches no case.
			panelLevel.MouseMove += new MouseEventHandler(this.PanelLevel_MouseDown);
			
			comboBoxBlockTypeName.KeyUp += new KeyEventHandler(this.comboBoxBlockTypeName_KeyUp);

			this.brush = new System.Drawing.SolidBrush(panelLevel.BackColor);
			this.pen = new System.Drawing.Pen(Color.Violet,5);
			panelLevelGraphics = new DBGraphics();

			// The lists must exist before ChangeCurrentBlockType selects items in them, and index
			// 0 must exist in Globals.BlockTypes.
			GenerateComboboxItemLists();

			ChangeCurrentBlockType(0);
			
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.panelLevelEditor = new System.Windows.Forms.Panel();
			this.groupBoxBlock = new System.Windows.Forms.GroupBox();
			this.comboBoxBlockPowerup = new System.Windows.Forms.ComboBox();
			this.lblBlockPowerup = new System.Windows.Forms.Label();
			this.groupBoxBlockType = new System.Windows.Forms.GroupBox();
			this.panelBlockDetails = new System.Windows.Forms.Panel();
			this.pbCurrentBlockTypeTexture = new System.Windows.Forms.PictureBox();
			this.comboBoxPoints = new System.Windows.Forms.ComboBox();
			this.label5 = new System.Windows.Forms.Label();
			this.comboBoxBlockTypeName = new System.Windows.Forms.ComboBox();
			this.comboBoxDestroySound = new System.Windows.Forms.ComboBox();
			this.comboBoxBounceSound = new System.Windows.Forms.ComboBox();
			this.comboBoxPowerUp = new System.Windows.Forms.ComboBox();
			this.comboBoxHealth = new System.Windows.Forms.ComboBox();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.comboBoxTexture = new System.Windows.Forms.ComboBox();
			this.groupBoxLevel = new System.Windows.Forms.GroupBox();
			this.tbxLevelFinishPoints = new System.Windows.Forms.TextBox();
			this.lblLevelPoints = new System.Windows.Forms.Label();
			this.comboBoxMusic = new System.Windows.Forms.ComboBox();
			this.lblMusic = new System.Windows.Forms.Label();
			this.comboBoxSkin = new System.Windows.Forms.ComboBox();
			this.lblSkin = new System.Windows.Forms.Label();
			this.panelLevel = new System.Windows.Forms.Panel();
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuItemEvraRel = new System.Windows.Forms.MenuItem();
			this.menuItemEvraRelSubmit = new System.Windows.Forms.MenuItem();
			this.menuItem6 = new System.Windows.Forms.MenuItem();
			this.menuItemEvraRelExit = new System.Windows.Forms.MenuItem();
			this.menuItemLevel = new System.Windows.Forms.MenuItem();
			this.menuItemLevelNew = new System.Windows.Forms.MenuItem();
			this.menuItemLevelOpen = new System.Windows.Forms.MenuItem();
			this.menuItemLevelSave = new System.Windows.Forms.MenuItem();
			this.menuItemLevelSaveAs = new System.Windows.Forms.MenuItem();
			this.menuItemBlockTypes = new System.Windows.Forms.MenuItem();
			this.menuItemBlockTypesAdd = new System.Windows.Forms.MenuItem();
			this.menuItemBlockTypesNew = new System.Windows.Forms.MenuItem();
			this.menuItemBlockTypesOpen = new System.Windows.Forms.MenuItem();
			this.menuItemBlockTypesSave = new System.Windows.Forms.MenuItem();
			this.menuItemBlockTypesSaveAs = new System.Windows.Forms.MenuItem();
			this.menuItemHelp = new System.Windows.Forms.MenuItem();
			this.menuItemHelpAbout = new System.Windows.Forms.MenuItem();
			this.menuItemHelpHelp = new System.Windows.Forms.MenuItem();
			this.openLevelDialog = new System.Windows.Forms.OpenFileDialog();
			this.saveLevelDialog = new System.Windows.Forms.SaveFileDialog();
			this.addTextureDialog = new System.Windows.Forms.OpenFileDialog();
			this.panelLevelEditor.SuspendLayout();
			this.groupBoxBlock.SuspendLayout();
			this.groupBoxBlockType.SuspendLayout();
			this.panelBlockDetails.SuspendLayout();
			this.groupBoxLevel.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelLevelEditor
			// 
			this.panelLevelEditor.Controls.Add(this.groupBoxBlock);
			this.panelLevelEditor.Controls.Add(this.groupBoxBlockType);
			this.panelLevelEditor.Controls.Add(this.groupBoxLevel);
			this.panelLevelEditor.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelLevelEditor.Location = new System.Drawing.Point(0, 0);
			this.panelLevelEditor.Name = "panelLevelEditor";
			this.panelLevelEditor.Size = new System.Drawing.Size(608, 296);
			this.panelLevelEditor.TabIndex = 0;
			// 
			// groupBoxBlock
			// 
			this.groupBoxBlock.Controls.Add(this.comboBoxBlockPowerup);
			this.groupBoxBlock.Controls.Add(this.lblBlockPowerup);
			this.groupBoxBlock.Location = new System.Drawing.Point(384, 230);
			this.groupBoxBlock.Name = "groupBoxBlock";
			this.groupBoxBlock.Size = new System.Drawing.Size(212, 58);
			this.groupBoxBlock.TabIndex = 4;
			this.groupBoxBlock.TabStop = false;
			this.groupBoxBlock.Text = "Block";
			// 
			// comboBoxBlockPowerup
			// 
			this.comboBoxBlockPowerup.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxBlockPowerup.Location = new System.Drawing.Point(108, 20);
			this.comboBoxBlockPowerup.Name = "comboBoxBlockPowerup";
			this.comboBoxBlockPowerup.Size = new System.Drawing.Size(96, 21);
			this.comboBoxBlockPowerup.TabIndex = 10;
			this.comboBoxBlockPowerup.SelectedIndexChanged += new System.EventHandler(this.comboBoxBlockPowerup_SelectedIndexChanged);
			// 
			// lblBlockPowerup
			// 
			this.lblBlockPowerup.Location = new System.Drawing.Point(14, 24);
			this.lblBlockPowerup.Name = "lblBlockPowerup";
			this.lblBlockPowerup.Size = new System.Drawing.Size(84, 16);
			this.lblBlockPowerup.TabIndex = 9;
			this.lblBlockPowerup.Text = "PowerUp";
			// 
			// groupBoxBlockType
			// 
			this.groupBoxBlockType.Controls.Add(this.panelBlockDetails);
			this.groupBoxBlockType.Location = new System.Drawing.Point(384, 8);
			this.groupBoxBlockType.Name = "groupBoxBlockType";
			this.groupBoxBlockType.Size = new System.Drawing.Size(212, 223);
			this.groupBoxBlockType.TabIndex = 3;
			this.groupBoxBlockType.TabStop = false;
			this.groupBoxBlockType.Text = "Block Type";
			// 
			// panelBlockDetails
			// 
			this.panelBlockDetails.Controls.Add(this.pbCurrentBlockTypeTexture);
			this.panelBlockDetails.Controls.Add(this.comboBoxPoints);
			this.panelBlockDetails.Controls.Add(this.label5);
			this.panelBlockDetails.Controls.Add(this.comboBoxBlockTypeName);
			this.panelBlockDetails.Controls.Add(this.comboBoxDestroySound);
			this.panelBlockDetails.Controls.Add(this.comboBoxBounceSound);
			this.panelBlockDetails.Controls.Add(this.comboBoxPowerUp);
			this.panelBlockDetails.Controls.Add(this.comboBoxHealth);
			this.panelBlockDetails.Controls.Add(this.label3);
			this.panelBlockDetails.Controls.Add(this.label4);
			this.panelBlockDetails.Controls.Add(this.label1);
			this.panelBlockDetails.Controls.Add(this.label2);
			this.panelBlockDetails.Controls.Add(this.comboBoxTexture);
			this.panelBlockDetails.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelBlockDetails.Location = new System.Drawing.Point(3, 16);
			this.panelBlockDetails.Name = "panelBlockDetails";
			this.panelBlockDetails.Size = new System.Drawing.Size(206, 204);
			this.panelBlockDetails.TabIndex = 8;
			this.panelBlockDetails.Paint += new System.Windows.Forms.PaintEventHandler(this.PanelBlockDetails_Paint);
			// 
			// pbCurrentBlockTypeTexture
			// 
			this.pbCurrentBlockTypeTexture.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pbCurrentBlockTypeTexture.Location = new System.Drawing.Point(4, 40);
			this.pbCurrentBlockTypeTexture.Name = "pbCurrentBlockTypeTexture";
			this.pbCurrentBlockTypeTexture.Size = new System.Drawing.Size(72, 36);
			this.pbCurrentBlockTypeTexture.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pbCurrentBlockTypeTexture.TabIndex = 16;
			this.pbCurrentBlockTypeTexture.TabStop = false;
			// 
			// comboBoxPoints
			// 
			this.comboBoxPoints.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxPoints.Location = new System.Drawing.Point(104, 176);
			this.comboBoxPoints.Name = "comboBoxPoints";
			this.comboBoxPoints.Size = new System.Drawing.Size(96, 21);
			this.comboBoxPoints.TabIndex = 15;
			this.comboBoxPoints.SelectedIndexChanged += new System.EventHandler(this.comboBoxPoints_SelectedIndexChanged);
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(12, 176);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(84, 16);
			this.label5.TabIndex = 14;
			this.label5.Text = "Points";
			// 
			// comboBoxBlockTypeName
			// 
			this.comboBoxBlockTypeName.Location = new System.Drawing.Point(4, 8);
			this.comboBoxBlockTypeName.Name = "comboBoxBlockTypeName";
			this.comboBoxBlockTypeName.Size = new System.Drawing.Size(196, 21);
			this.comboBoxBlockTypeName.TabIndex = 13;
			this.comboBoxBlockTypeName.SelectedIndexChanged += new System.EventHandler(this.comboBoxBlockTypeName_SelectedIndexChanged);
			// 
			// comboBoxDestroySound
			// 
			this.comboBoxDestroySound.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxDestroySound.Location = new System.Drawing.Point(104, 152);
			this.comboBoxDestroySound.Name = "comboBoxDestroySound";
			this.comboBoxDestroySound.Size = new System.Drawing.Size(96, 21);
			this.comboBoxDestroySound.TabIndex = 10;
			this.comboBoxDestroySound.SelectedIndexChanged += new System.EventHandler(this.comboBoxDestroySound_SelectedIndexChanged);
			// 
			// comboBoxBounceSound
			// 
			this.comboBoxBounceSound.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxBounceSound.Location = new System.Drawing.Point(104, 128);
			this.comboBoxBounceSound.Name = "comboBoxBounceSound";
			this.comboBoxBounceSound.Size = new System.Drawing.Size(96, 21);
			this.comboBoxBounceSound.TabIndex = 9;
			this.comboBoxBounceSound.SelectedIndexChanged += new System.EventHandler(this.comboBoxBounceSound_SelectedIndexChanged);
			// 
			// comboBoxPowerUp
			// 
			this.comboBoxPowerUp.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxPowerUp.Location = new System.Drawing.Point(104, 104);
			this.comboBoxPowerUp.Name = "comboBoxPowerUp";
			this.comboBoxPowerUp.Size = new System.Drawing.Size(96, 21);
			this.comboBoxPowerUp.TabIndex = 8;
			this.comboBoxPowerUp.SelectedIndexChanged += new System.EventHandler(this.comboBoxPowerUp_SelectedIndexChanged);
			// 
			// comboBoxHealth
			// 
			this.comboBoxHealth.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxHealth.Location = new System.Drawing.Point(104, 80);
			this.comboBoxHealth.Name = "comboBoxHealth";
			this.comboBoxHealth.Size = new System.Drawing.Size(96, 21);
			this.comboBoxHealth.TabIndex = 7;
			this.comboBoxHealth.SelectedIndexChanged += new System.EventHandler(this.comboBoxHealth_SelectedIndexChanged);
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(12, 128);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(84, 16);
			this.label3.TabIndex = 5;
			this.label3.Text = "Bounce Sound";
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(12, 152);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(84, 16);
			this.label4.TabIndex = 6;
			this.label4.Text = "Destroy Sound";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(12, 80);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(84, 16);
			this.label1.TabIndex = 3;
			this.label1.Text = "Health";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(12, 104);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(84, 16);
			this.label2.TabIndex = 4;
			this.label2.Text = "PowerUp";
			// 
			// comboBoxTexture
			// 
			this.comboBoxTexture.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxTexture.Items.AddRange(new object[] {
																 "0",
																 "1",
																 "2"});
			this.comboBoxTexture.Location = new System.Drawing.Point(104, 44);
			this.comboBoxTexture.Name = "comboBoxTexture";
			this.comboBoxTexture.Size = new System.Drawing.Size(96, 21);
			this.comboBoxTexture.TabIndex = 4;
			this.comboBoxTexture.SelectedIndexChanged += new System.EventHandler(this.comboBoxTexture_SelectedIndexChanged);
			// 
			// groupBoxLevel
			// 
			this.groupBoxLevel.Controls.Add(this.tbxLevelFinishPoints);
			this.groupBoxLevel.Controls.Add(this.lblLevelPoints);
			this.groupBoxLevel.Controls.Add(this.comboBoxMusic);
			this.groupBoxLevel.Controls.Add(this.lblMusic);
			this.groupBoxLevel.Controls.Add(this.comboBoxSkin);
			this.groupBoxLevel.Controls.Add(this.lblSkin);
			this.groupBoxLevel.Controls.Add(this.panelLevel);
			this.groupBoxLevel.Location = new System.Drawing.Point(8, 8);
			this.groupBoxLevel.Name = "groupBoxLevel";
			this.groupBoxLevel.Size = new System.Drawing.Size(368, 280);
			this.groupBoxLevel.TabIndex = 1;
			this.groupBoxLevel.TabStop = false;
			this.groupBoxLevel.Text = "Level";
			// 
			// tbxLevelFinishPoints
			// 
			this.tbxLevelFinishPoints.Location = new System.Drawing.Point(72, 252);
			this.tbxLevelFinishPoints.MaxLength = 4;
			this.tbxLevelFinishPoints.Name = "tbxLevelFinishPoints";
			this.tbxLevelFinishPoints.TabIndex = 6;
			this.tbxLevelFinishPoints.Text = "100";
			// 
			// lblLevelPoints
			// 
			this.lblLevelPoints.Location = new System.Drawing.Point(6, 256);
			this.lblLevelPoints.Name = "lblLevelPoints";
			this.lblLevelPoints.Size = new System.Drawing.Size(70, 16);
			this.lblLevelPoints.TabIndex = 5;
			this.lblLevelPoints.Text = "Finish Points";
			// 
			// comboBoxMusic
			// 
			this.comboBoxMusic.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxMusic.Location = new System.Drawing.Point(72, 228);
			this.comboBoxMusic.Name = "comboBoxMusic";
			this.comboBoxMusic.Size = new System.Drawing.Size(100, 21);
			this.comboBoxMusic.TabIndex = 4;
			this.comboBoxMusic.SelectedIndexChanged += new System.EventHandler(this.comboBoxMusic_SelectedIndexChanged);
			// 
			// lblMusic
			// 
			this.lblMusic.Location = new System.Drawing.Point(6, 232);
			this.lblMusic.Name = "lblMusic";
			this.lblMusic.Size = new System.Drawing.Size(66, 16);
			this.lblMusic.TabIndex = 3;
			this.lblMusic.Text = "Level Music";
			// 
			// comboBoxSkin
			// 
			this.comboBoxSkin.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxSkin.Location = new System.Drawing.Point(240, 228);
			this.comboBoxSkin.Name = "comboBoxSkin";
			this.comboBoxSkin.Size = new System.Drawing.Size(120, 21);
			this.comboBoxSkin.TabIndex = 2;
			this.comboBoxSkin.SelectedIndexChanged += new System.EventHandler(this.comboBoxSkin_SelectedIndexChanged);
			// 
			// lblSkin
			// 
			this.lblSkin.Location = new System.Drawing.Point(178, 232);
			this.lblSkin.Name = "lblSkin";
			this.lblSkin.Size = new System.Drawing.Size(60, 16);
			this.lblSkin.TabIndex = 1;
			this.lblSkin.Text = "Level Skin";
			// 
			// panelLevel
			// 
			this.panelLevel.BackColor = System.Drawing.SystemColors.Control;
			this.panelLevel.Location = new System.Drawing.Point(8, 16);
			this.panelLevel.Name = "panelLevel";
			this.panelLevel.Size = new System.Drawing.Size(352, 204);
			this.panelLevel.TabIndex = 0;
			this.panelLevel.Paint += new System.Windows.Forms.PaintEventHandler(this.panelLevel_Paint);
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					   this.menuItemEvraRel,
																					   this.menuItemLevel,
																					   this.menuItemBlockTypes,
																					   this.menuItemHelp});
			// 
			// menuItemEvraRel
			// 
			this.menuItemEvraRel.Index = 0;
			this.menuItemEvraRel.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						   this.menuItemEvraRelSubmit,
																						   this.menuItem6,
																						   this.menuItemEvraRelExit});
			this.menuItemEvraRel.Text = "EvraRel";
			// 
			// menuItemEvraRelSubmit
			// 
			this.menuItemEvraRelSubmit.Index = 0;
			this.menuItemEvraRelSubmit.Text = "Submit Level to EvraRel...";
			this.menuItemEvraRelSubmit.Click += new System.EventHandler(this.menuItemEvraRelSubmit_Click);
			// 
			// menuItem6
			// 
			this.menuItem6.Index = 1;
			this.menuItem6.Text = "-";
			// 
			// menuItemEvraRelExit
			// 
			this.menuItemEvraRelExit.Index = 2;
			this.menuItemEvraRelExit.Text = "Exit";
			this.menuItemEvraRelExit.Click += new System.EventHandler(this.menuItemEvraRelExit_Click);
			// 
			// menuItemLevel
			// 
			this.menuItemLevel.Index = 1;
			this.menuItemLevel.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						   this.menuItemLevelNew,
																						   this.menuItemLevelOpen,
																						   this.menuItemLevelSave,
																						   this.menuItemLevelSaveAs});
			this.menuItemLevel.Text = "Level";
			// 
			// menuItemLevelNew
			// 
			this.menuItemLevelNew.Index = 0;
			this.menuItemLevelNew.Text = "New";
			this.menuItemLevelNew.Click += new System.EventHandler(this.menuItemLevelNew_Click);
			// 
			// menuItemLevelOpen
			// 
			this.menuItemLevelOpen.Index = 1;
			this.menuItemLevelOpen.Text = "Open...";
			this.menuItemLevelOpen.Click += new System.EventHandler(this.menuItemLevelOpen_Click);
			// 
			// menuItemLevelSave
			// 
			this.menuItemLevelSave.Index = 2;
			this.menuItemLevelSave.Text = "Save";
			this.menuItemLevelSave.Click += new System.EventHandler(this.menuItemLevelSave_Click);
			// 
			// menuItemLevelSaveAs
			// 
			this.menuItemLevelSaveAs.Index = 3;
			this.menuItemLevelSaveAs.Text = "Save as...";
			this.menuItemLevelSaveAs.Click += new System.EventHandler(this.menuItemLevelSaveAs_Click);
			// 
			// menuItemBlockTypes
			// 
			this.menuItemBlockTypes.Index = 2;
			this.menuItemBlockTypes.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																							   this.menuItemBlockTypesAdd,
																							   this.menuItemBlockTypesNew,
																							   this.menuItemBlockTypesOpen,
																							   this.menuItemBlockTypesSave,
																							   this.menuItemBlockTypesSaveAs});
			this.menuItemBlockTypes.Text = "BlockTypes";
			// 
			// menuItemBlockTypesAdd
			// 
			this.menuItemBlockTypesAdd.Index = 0;
			this.menuItemBlockTypesAdd.Text = "Add new BlockType";
			this.menuItemBlockTypesAdd.Click += new System.EventHandler(this.menuItemBlockTypesAdd_Click);
			// 
			// menuItemBlockTypesNew
			// 
			this.menuItemBlockTypesNew.Enabled = false;
			this.menuItemBlockTypesNew.Index = 1;
			this.menuItemBlockTypesNew.Text = "New";
			// 
			// menuItemBlockTypesOpen
			// 
			this.menuItemBlockTypesOpen.Enabled = false;
			this.menuItemBlockTypesOpen.Index = 2;
			this.menuItemBlockTypesOpen.Text = "Open...";
			// 
			// menuItemBlockTypesSave
			// 
			this.menuItemBlockTypesSave.Index = 3;
			this.menuItemBlockTypesSave.Text = "Save";
			this.menuItemBlockTypesSave.Click += new System.EventHandler(this.menuItemBlockTypesSave_Click);
			// 
			// menuItemBlockTypesSaveAs
			// 
			this.menuItemBlockTypesSaveAs.Enabled = false;
			this.menuItemBlockTypesSaveAs.Index = 4;
			this.menuItemBlockTypesSaveAs.Text = "Save as...";
			// 
			// menuItemHelp
			// 
			this.menuItemHelp.Index = 3;
			this.menuItemHelp.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						  this.menuItemHelpAbout,
																						  this.menuItemHelpHelp});
			this.menuItemHelp.Text = "Help";
			// 
			// menuItemHelpAbout
			// 
			this.menuItemHelpAbout.Index = 0;
			this.menuItemHelpAbout.Text = "About";
			this.menuItemHelpAbout.Click += new System.EventHandler(this.menuItemHelpAbout_Click);
			// 
			// menuItemHelpHelp
			// 
			this.menuItemHelpHelp.Index = 1;
			this.menuItemHelpHelp.Text = "Help";
			this.menuItemHelpHelp.Click += new System.EventHandler(this.menuItemHelpHelp_Click);
			// 
			// openLevelDialog
			// 
			this.openLevelDialog.DefaultExt = "*.xml";
			this.openLevelDialog.Filter = "xml |*.xml|XML|*.XML";
			// 
			// saveLevelDialog
			// 
			this.saveLevelDialog.DefaultExt = "*.xml";
			this.saveLevelDialog.Filter = "xml|*.xml|XML|*.XML";
			// 
			// addTextureDialog
			// 
			this.addTextureDialog.DefaultExt = "*.jpg";
			this.addTextureDialog.Filter = "Images (*.BMP;*.JPG;*.GIF)|*.BMP;*.JPG;*.GIF|Alle Dateien (*.*)|*.*";
			// 
			// LevelEditor
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(608, 296);
			this.Controls.Add(this.panelLevelEditor);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.Menu = this.mainMenu1;
			this.Name = "LevelEditor";
			this.Text = "EvraRel Arkanoid LevelEditor Build ";
			this.Load += new System.EventHandler(this.LevelEditor_Load);
			this.panelLevelEditor.ResumeLayout(false);
			this.groupBoxBlock.ResumeLayout(false);
			this.groupBoxBlockType.ResumeLayout(false);
			this.panelBlockDetails.ResumeLayout(false);
			this.groupBoxLevel.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void LevelEditor_Load(object sender, System.EventArgs e)
		{
			
			// The whole BlockTypes menu and the block type detail combos start disabled, so only
			// the name combo and the level-wide controls take input.
			this.menuItemBlockTypes.Enabled = false;
			this.comboBoxBlockTypeName.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxBounceSound.Enabled = false;
			this.comboBoxDestroySound.Enabled = false;
			this.comboBoxHealth.Enabled = false;
			this.comboBoxPoints.Enabled = false;
			this.comboBoxPowerUp.Enabled = false;
			this.comboBoxTexture.Enabled = false;

			// Creates the off-screen buffer at the panel's client size; DrawLevel needs it before
			// the first Paint.
			this.panelLevelGraphics.CreateDoubleBuffer(this.panelLevel.CreateGraphics(), this.panelLevel.ClientRectangle.Width, this.panelLevel.ClientRectangle.Height);

		}

		private void LevelEditor_Resize(object sender, System.EventArgs e)
		{
			// Rebuilds the buffer at the panel's current size and repaints.
			this.panelLevelGraphics.CreateDoubleBuffer(this.panelLevel.CreateGraphics(), this.panelLevel.ClientRectangle.Width, this.panelLevel.ClientRectangle.Height);
			this.Invalidate();
		}

		private void menuItemEvraRelSubmit_Click(object sender, System.EventArgs e)
		{
			// Moving focus off tbxLevelFinishPoints first lets its data binding push the typed
			// value into the level before it is saved and submitted.
			this.comboBoxMusic.Focus();

			this.level.SaveToFile();
			// Hands the file name set by the save above to the submit dialog.
			SubmitLevel frmSubmitLevel = new SubmitLevel(this.level.filename);
			frmSubmitLevel.ShowDialog();
		}

		private void menuItemEvraRelGetMoreLevels_Click(object sender, System.EventArgs e)
		{
			// Shows only a message box naming the action.
			MessageBox.Show(" EvraRel - Get More Levels", "Arkanoid LevelEditor");
		}

		private void menuItemLevelNew_Click(object sender, System.EventArgs e)
		{
			this.level = new Level();
			// The fresh level is cleared before the lists are rebuilt, so the skin, music and
			// bindings reflect the empty level.
			level.Clear();
			
			this.GenerateComboboxItemLists();
			
			this.panelLevel.Invalidate();

			// Reapplies the current block type so the detail combos repopulated above show its
			// values again.
			this.ChangeCurrentBlockType(this.currentBlockType);
			
			this.panelBlockDetails.Invalidate();
			MessageBox.Show(" Level - New", "Arkanoid LevelEditor");
		}

		private void menuItemLevelOpen_Click(object sender, System.EventArgs e)
		{
			
			if (openLevelDialog.ShowDialog() == DialogResult.OK)
			{
				// Replaces the level object; the rebuild below rebinds the finish-points box to
				// it.
				level = Level.LoadFromFile(openLevelDialog.FileName);

				GenerateComboboxItemLists();
				this.ChangeCurrentBlockType(this.currentBlockType);
		
				this.panelLevel.Invalidate();
				MessageBox.Show("Level " + level.filename + " loaded", "Arkanoid LevelEditor");

			}
		}

		private void menuItemLevelSave_Click(object sender, System.EventArgs e)
		{
			//Man könnte hier wieder die gleichen Probleme mit den Textboxen wie mit z.B. tbxLevelFinishPoints haben
			//Deshalb hier der Focus auf ein combobox
			this.comboBoxMusic.Focus();

			level.SaveToFile();
			MessageBox.Show("Level saved as " + level.filename, "Arkanoid LevelEditor");
		}

		private void menuItemLevelSaveAs_Click(object sender, System.EventArgs e)
		{
			if (this.saveLevelDialog.ShowDialog() == DialogResult.OK)
			{
				// Focus moves away so a pending edit in tbxLevelFinishPoints is committed before
				// writing to the chosen file.
				this.comboBoxMusic.Focus();
				level.SaveToFile(this.saveLevelDialog.FileName);
				MessageBox.Show("Level saved as " + level.filename, "Arkanoid LevelEditor");
			}
		}

		private void menuItemHelpAbout_Click(object sender, System.EventArgs e)
		{
			About frmAbout = new About();
			frmAbout.ShowDialog();
		}

		private void menuItemHelpHelp_Click(object sender, System.EventArgs e)
		{
			Help frmHelp = new Help(Application.StartupPath + "\\" + Help.helpFilename);
			frmHelp.ShowDialog();
		}

		private void menuItemBlockTypesSave_Click(object sender, System.EventArgs e)
		{
			// Saves the shared block type table, not the level.
			Globals.BlockTypes.SaveToFile();
			MessageBox.Show("BlockTypes saved as " + Globals.BlockTypes.Filename, "Arkanoid LevelEditor");
		}

		private void menuItemBlockTypesAdd_Click(object sender, System.EventArgs e)
		{
			Globals.BlockTypes.Add(new BlockType());
			// Selecting the last item raises comboBoxBlockTypeName_SelectedIndexChanged, which
			// makes the newly added type current.
			this.GenerateComboboxItemLists();		
			this.comboBoxBlockTypeName.SelectedIndex = this.comboBoxBlockTypeName.Items.Count - 1;
		}

		private void menuItemEvraRelExit_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void panelLevel_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			this.DrawLevel();
			panelLevelGraphics.Render(e.Graphics);
		}

		private void DrawLevel()
		{
			int cellBlockType = 0;
			String imageName = "None";

			// Erases the whole buffer so cells changed to a "None" texture do not keep their old
			// image.
			this.panelLevelGraphics.g.FillRectangle(this.brush, new Rectangle(
				0, 
				0, 
				this.panelLevel.Width, 
				this.panelLevel.Height));
			
			for (int i = 0; i < Level.Level_SIZE_X; i++)
			{
				for (int j = 0; j < Level.Level_SIZE_Y; j++)
				{
					cellBlockType = level[i, j].BlockType;
					//Wenn nicht das Default Block HasNoTexture, dann zeichne es
					imageName = Globals.BlockTypes[cellBlockType].Texture;
					// Cells whose type has the texture "None" are left as background.
					if (imageName != "None")
					{
						// Cell (i, j) is drawn at (22i, 12j); for example, cell (3, 2) covers x 66
						// to 86 and y 24 to 34.
						this.panelLevelGraphics.g.DrawImage(Globals.Textures[imageName], 
							new Rectangle(i * 22, j * 12, LevelEditor.size_X, LevelEditor.size_Y));
					}
				}
			}

			// The ellipse is 40 by 20 and offset by -10 and -5, so it is centred on the selected
			// cell; for cell (3, 2) the box spans x 56 to 96 and y 19 to 39, with its centre at
			// (76, 29), the cell's centre.
			this.panelLevelGraphics.g.DrawEllipse(this.pen, (22 * this.selectedBlock_X) - LevelEditor.size_Y, 
												(12 * this.selectedBlock_Y) - 5, 
												4 * LevelEditor.size_Y, 
												LevelEditor.size_X);
			
		}

		private void PanelLevel_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			//LeftButton: BlockType im Editor setzen
			//RightButton: Block erhält Powerup
			//MiddleButton: Wähle BlockTyp für weitere Verwendung.
			switch (e.Button)
			{
				case MouseButtons.Left:
					// Skips the work when the cell under the cursor already holds the current type
					// and is already selected, which avoids repainting on every mouse move while
					// dragging over one cell.
					if (!(this.level[this.GetLevelXFromPanelLevelX(e.X), this.GetLevelYFromPanelLevelY(e.Y)].BlockType == this.currentBlockType && 
						this.selectedBlock_X == this.GetLevelXFromPanelLevelX(e.X) && 
						this.selectedBlock_Y == this.GetLevelYFromPanelLevelY(e.Y)))
					{
						// Replaces the cell with a new Block of the current type, dropping any
						// powerup that was set on the old block.
						this.level[this.GetLevelXFromPanelLevelX(e.X), this.GetLevelYFromPanelLevelY(e.Y)] = 
							new Block(this.currentBlockType, 0);
						//BlockSelection übernehmen und Block-GroupBox initialisieren
						this.selectedBlock_X = this.GetLevelXFromPanelLevelX(e.X);
						this.selectedBlock_Y = this.GetLevelYFromPanelLevelY(e.Y);
						// The selection is stored before SelectedIndex is set, because this
						// assignment raises comboBoxBlockPowerup_SelectedIndexChanged, which
						// writes into the selected cell.
						this.comboBoxBlockPowerup.SelectedIndex = this.level[this.selectedBlock_X, this.selectedBlock_Y].SpecialPowerUp;
			
						this.panelLevel.Invalidate();
					}
					break;

				case MouseButtons.Right:
					// Changes only the selection and powerup display; the cell's block is
					// untouched.
					if (!(this.selectedBlock_X == this.GetLevelXFromPanelLevelX(e.X) && 
						this.selectedBlock_Y == this.GetLevelYFromPanelLevelY(e.Y)))
					{
						//BlockSelection übernehmen und Block-GroupBox initialisieren
						this.selectedBlock_X = this.GetLevelXFromPanelLevelX(e.X);
						this.selectedBlock_Y = this.GetLevelYFromPanelLevelY(e.Y);
						this.comboBoxBlockPowerup.SelectedIndex = this.level[this.selectedBlock_X, this.selectedBlock_Y].SpecialPowerUp;
					
						this.panelLevel.Invalidate();
					}
					break;

				case MouseButtons.Middle:
					// Copies the type under the cursor into currentBlockType and the detail
					// combos, then selects the cell the same way a right click does.
					this.ChangeCurrentBlockType(this.GetBlockTypeFromPanelLevel(e.X, e.Y));

					if (!(this.selectedBlock_X == this.GetLevelXFromPanelLevelX(e.X) && 
						this.selectedBlock_Y == this.GetLevelYFromPanelLevelY(e.Y)))
					{
						//BlockSelection übernehmen und Block-GroupBox initialisieren
						this.selectedBlock_X = this.GetLevelXFromPanelLevelX(e.X);
						this.selectedBlock_Y = this.GetLevelYFromPanelLevelY(e.Y);
						this.comboBoxBlockPowerup.SelectedIndex = this.level[this.selectedBlock_X, this.selectedBlock_Y].SpecialPowerUp;
					
						this.panelLevel.Invalidate();
					}
					break;

			}
		}

		/// <summary>
		/// Returns the level x coord from the panelLevel x coord
		/// </summary>
		/// <param name="x"></param>
		/// <returns></returns>
		private int GetLevelXFromPanelLevelX(int x)
		{
			// Integer division by the 22-pixel pitch; for example, x = 50 gives 2, and x = 400
			// gives 18, which the clamp lowers to 15.
			int helpX = x / 22;
			// Negative positions from a drag outside the panel are raised to 0; for example, -30 /
			// 22 = -1.
			helpX = Math.Max(helpX, 0);
			helpX = Math.Min(helpX, 15);
			return helpX;
		}

		/// <summary>
		/// Returns the level y coord from the panelLevel y coord
		/// </summary>
		/// <param name="y"></param>
		/// <returns></returns>
		private int GetLevelYFromPanelLevelY(int y)
		{
			// The same as the x conversion with the 12-pixel row pitch, also clamped to 0 through
			// 15.
			int helpY = y / 12;
			helpY = Math.Max(helpY, 0);
			helpY = Math.Min(helpY, 15);
			return helpY;
		}

		/// <summary>
		/// Returns the BlockType from the panelLevel coords
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <returns></returns>
		private int GetBlockTypeFromPanelLevel(int x, int y)
		{
			// Reads the block type index of the cell under the given panel pixel.
			return this.level[this.GetLevelXFromPanelLevelX(x), this.GetLevelYFromPanelLevelY(y)].BlockType;
		}

		private void comboBoxSkin_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Stores the item text as the level's skin name; this also runs when
			// GenerateComboboxItemLists selects the current skin.
			level.Skinname = this.comboBoxSkin.SelectedItem.ToString();		
		}

		private void comboBoxMusic_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			string selectedItem = this.comboBoxMusic.SelectedItem.ToString();

			// "Random" is stored as an empty music name; GenerateComboboxItemLists maps an empty
			// name back to "Random".
			if (selectedItem.Equals("Random"))
				level.Musicname = "";
			else
			level.Musicname = this.comboBoxMusic.SelectedItem.ToString();
		}

		private void GenerateComboboxItemLists()
		{
			//Comboboxen und das DataBinding leeren
			this.comboBoxBlockTypeName.Items.Clear();
			this.comboBoxTexture.Items.Clear();
			this.comboBoxHealth.Items.Clear();
			this.comboBoxPowerUp.Items.Clear();
			this.comboBoxBounceSound.Items.Clear();
			this.comboBoxDestroySound.Items.Clear();
			this.comboBoxSkin.Items.Clear();
			this.comboBoxMusic.Items.Clear();
			this.comboBoxPoints.Items.Clear();
			// Clearing before adding avoids binding the same property twice when the list is
			// rebuilt for a new level.
			this.tbxLevelFinishPoints.DataBindings.Clear(); //Da sich immer wieder ein neues Levelobjekt einfindet, müssen die Binings neugenertiert werden
			this.comboBoxBlockPowerup.Items.Clear();

			//Combobox SKINS FILLEN
			foreach (string skinName in Globals.Skins.skinnames)
			{
				this.comboBoxSkin.Items.Add(skinName);
			}
			//Combobox aktuellen selektieren
			this.comboBoxSkin.SelectedItem = level.Skinname;

			//Combobox MUSIc FILLEN
			this.comboBoxMusic.Items.Add("Random");
			foreach (string s in Globals.Music.musicnames)
			{
				// Music entries are file names without extension, so that is the form stored in
				// level.Musicname.
				this.comboBoxMusic.Items.Add(System.IO.Path.GetFileNameWithoutExtension(s));
			}
			//Combobox aktuellen selektieren
			if (level.Musicname.Equals(""))
				this.comboBoxMusic.SelectedItem = "Random";
			else
				this.comboBoxMusic.SelectedItem = level.Musicname;
				
			//Aktuelle Texturen in comboBoxTexture füllen
			this.comboBoxTexture.Items.Add("None");
			foreach (string textureName in Globals.Textures.Images.Keys)
			{
				this.comboBoxTexture.Items.Add(textureName);
			}
			//und in comboBoxSpecialPowerup
			this.comboBoxBlockPowerup.Items.AddRange(Powerups.PowerupNames);
			// Setting the index raises comboBoxBlockPowerup_SelectedIndexChanged, which writes the
			// same value back to the selected cell.
			this.comboBoxBlockPowerup.SelectedIndex = this.level[this.selectedBlock_X, this.selectedBlock_Y].SpecialPowerUp;

			//Sounds der comboBox hinzufügen
			this.comboBoxBounceSound.Items.AddRange(Globals.Sounds.GetAllSoundNames());
			this.comboBoxDestroySound.Items.AddRange(Globals.Sounds.GetAllSoundNames());

			int i;
			string blockName;
			
			//BlockTypenamen in Combobox einfügen
			for (i = 0; i < Globals.BlockTypes.Count; i++)
			{
				blockName = Globals.BlockTypes[i].Name;
				this.comboBoxBlockTypeName.Items.Add(blockName);
			}
			
			//Blockdetails in Comboboxen einfügen
			//Health von -1, 0, 1 bis 4
			for (i = -1; i < 5; i++)
			{
				// Items are boxed ints, which lets comboBoxHealth_SelectedIndexChanged cast
				// SelectedItem straight to int.
				this.comboBoxHealth.Items.Add(i);
			}
			//PowerUps
			this.comboBoxPowerUp.Items.AddRange(Powerups.PowerupNames);
			// Reads the current type's powerup, so currentBlockType must be a valid index into
			// Globals.BlockTypes at this point.
			this.comboBoxPowerUp.SelectedIndex = Globals.BlockTypes[this.currentBlockType].PowerUp;
			
			//Punkte 0 bis 10
			for (i = 0; i < 11; i++)
			{
				// The index equals the value, because the list starts at 0;
				// comboBoxPoints_SelectedIndexChanged relies on this and stores SelectedIndex as
				// Points.
				this.comboBoxPoints.Items.Add(i);
			}

			// Two-way binds the finish-points text box to the current level object's
			// LevelFinishBonusPoints property.
			this.tbxLevelFinishPoints.DataBindings.Add("Text", level, "LevelFinishBonusPoints");

		}

		private void ChangeCurrentBlockType(int newCurrentBlockType)
		{
			//Ändert den BlockTyp, der im LevelEditor platziert wird
			this.currentBlockType = newCurrentBlockType;
			// currentBlockType is set first because each assignment below can raise the matching
			// SelectedIndexChanged handler, which writes back into
			// Globals.BlockTypes[currentBlockType].
			this.comboBoxBlockTypeName.Text = Globals.BlockTypes[this.currentBlockType].Name;
			this.comboBoxTexture.Text = Globals.BlockTypes[this.currentBlockType].Texture;
			this.comboBoxHealth.Text = Globals.BlockTypes[this.currentBlockType].Health.ToString();
			// Converts the stored powerup index to its name to select it by text.
			this.comboBoxPowerUp.Text = Powerups.PowerupNames[Globals.BlockTypes[this.currentBlockType].PowerUp];
			this.comboBoxBounceSound.SelectedItem = Globals.BlockTypes[this.currentBlockType].BounceSound;
			this.comboBoxDestroySound.SelectedItem = Globals.BlockTypes[this.currentBlockType].DestroySound;
			this.comboBoxPoints.SelectedItem = Globals.BlockTypes[this.currentBlockType].Points;

			this.panelBlockDetails.Invalidate();

		}

		private void PanelBlockDetails_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			//Zeichne die aktuelle Textur des Blocktypes, falls BlockType nicht None
			String helpTextureName = Globals.BlockTypes[this.currentBlockType].Texture;
			// "None" clears the preview; any other name is looked up in Globals.Textures.
			if (helpTextureName.Equals("None"))
			{
				this.pbCurrentBlockTypeTexture.Image = null; 
			}
			else
			{
				this.pbCurrentBlockTypeTexture.Image = Globals.Textures[helpTextureName];
			}
		}

		private void comboBoxBlockTypeName_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			//Aktualisiere die BlockTypes, falls hinzugefügt wird

			//BlockTypes-Name aktualisieren
			Globals.BlockTypes[this.currentBlockType].Name = this.comboBoxBlockTypeName.Text;
			//BlockTypes-Combobox aktualisieren
			this.comboBoxBlockTypeName.Items[this.currentBlockType] = this.comboBoxBlockTypeName.Text;

		}

		private void comboBoxBlockTypeName_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			this.ChangeCurrentBlockType(this.comboBoxBlockTypeName.SelectedIndex);
			this.panelBlockDetails.Invalidate();
		}

		private void comboBoxTexture_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			//Ändere Texture für BlockTyp
			Globals.BlockTypes[this.currentBlockType].Texture = this.comboBoxTexture.SelectedItem.ToString();
			this.panelBlockDetails.Invalidate();
			this.panelLevel.Invalidate();
		}

		private void comboBoxHealth_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Casts SelectedItem to int; this works because the items were added as ints from -1
			// to 4.
			Globals.BlockTypes[this.currentBlockType].Health = (int)this.comboBoxHealth.SelectedItem;
		}

		private void comboBoxPowerUp_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// The index into Powerups.PowerupNames is stored as the powerup number; this is the
			// reverse of the lookup in ChangeCurrentBlockType.
			Globals.BlockTypes[this.currentBlockType].PowerUp = 
				this.comboBoxPowerUp.SelectedIndex;
		}

		private void comboBoxBounceSound_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Stores the sound by name, as listed by Globals.Sounds.GetAllSoundNames.
			Globals.BlockTypes[this.currentBlockType].BounceSound = 
				this.comboBoxBounceSound.SelectedItem.ToString();
		}

		private void comboBoxDestroySound_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			Globals.BlockTypes[this.currentBlockType].DestroySound = 
				this.comboBoxDestroySound.SelectedItem.ToString();
		}

		private void comboBoxPoints_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// For example, index 7 stores 7 points.
			Globals.BlockTypes[this.currentBlockType].Points = 
				this.comboBoxPoints.SelectedIndex;
		}

		private void comboBoxBlockPowerup_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			//Aktualisiere das Blockpowerup
			this.level[this.selectedBlock_X, this.selectedBlock_Y].SpecialPowerUp = this.comboBoxBlockPowerup.SelectedIndex;
		}
	}

}
