/*
 * Edits four settings as a modal dialog: Configure_Load copies the current values from
 * Globals.Config into the controls each time the form is shown, and btnOK_Click copies them back
 * and saves. Because btnOK carries DialogResult.OK, the form closes after its Click handler has
 * run.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Arkanoid
{
	/// <summary>
	/// Edits the settings of Globals.Config that have no other editor: particle effects, OpenGL
	/// lighting, the maximum texture size and the web service timeout. OK writes them back and
	/// saves the config; Cancel leaves it unchanged.
	/// </summary>
	public class Configure : System.Windows.Forms.Form
	{
		private System.Windows.Forms.CheckBox cbxParticleEffects;
		private System.Windows.Forms.CheckBox cbxLighting;
		private System.Windows.Forms.Label lblMaxTexSize;
		private System.Windows.Forms.ComboBox cbMaxTexSize;
		private System.Windows.Forms.Label lblTimeout;
		private System.Windows.Forms.NumericUpDown nudTimeout;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public Configure()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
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
			this.cbxParticleEffects = new System.Windows.Forms.CheckBox();
			this.cbxLighting = new System.Windows.Forms.CheckBox();
			this.lblMaxTexSize = new System.Windows.Forms.Label();
			this.cbMaxTexSize = new System.Windows.Forms.ComboBox();
			this.lblTimeout = new System.Windows.Forms.Label();
			this.nudTimeout = new System.Windows.Forms.NumericUpDown();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.nudTimeout)).BeginInit();
			this.SuspendLayout();
			// 
			// cbxParticleEffects
			// 
			this.cbxParticleEffects.Location = new System.Drawing.Point(16, 12);
			this.cbxParticleEffects.Name = "cbxParticleEffects";
			this.cbxParticleEffects.Size = new System.Drawing.Size(232, 20);
			this.cbxParticleEffects.TabIndex = 0;
			this.cbxParticleEffects.Text = "Particle effects";
			// 
			// cbxLighting
			// 
			this.cbxLighting.Location = new System.Drawing.Point(16, 36);
			this.cbxLighting.Name = "cbxLighting";
			this.cbxLighting.Size = new System.Drawing.Size(232, 20);
			this.cbxLighting.TabIndex = 1;
			this.cbxLighting.Text = "OpenGL lighting";
			// 
			// lblMaxTexSize
			// 
			this.lblMaxTexSize.Location = new System.Drawing.Point(16, 67);
			this.lblMaxTexSize.Name = "lblMaxTexSize";
			this.lblMaxTexSize.Size = new System.Drawing.Size(136, 20);
			this.lblMaxTexSize.TabIndex = 2;
			this.lblMaxTexSize.Text = "Max. texture size (pixel)";
			// 
			// cbMaxTexSize
			// 
			this.cbMaxTexSize.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbMaxTexSize.Items.AddRange(new object[] {
															  "128",
															  "256",
															  "512",
															  "1024",
															  "2048"});
			this.cbMaxTexSize.Location = new System.Drawing.Point(160, 64);
			this.cbMaxTexSize.Name = "cbMaxTexSize";
			this.cbMaxTexSize.Size = new System.Drawing.Size(88, 21);
			this.cbMaxTexSize.TabIndex = 3;
			// 
			// lblTimeout
			// 
			this.lblTimeout.Location = new System.Drawing.Point(16, 99);
			this.lblTimeout.Name = "lblTimeout";
			this.lblTimeout.Size = new System.Drawing.Size(136, 20);
			this.lblTimeout.TabIndex = 4;
			this.lblTimeout.Text = "Web service timeout (ms)";
			// 
			// nudTimeout
			// 
			this.nudTimeout.Increment = new System.Decimal(new int[] {
																		 1000,
																		 0,
																		 0,
																		 0});
			this.nudTimeout.Location = new System.Drawing.Point(160, 96);
			this.nudTimeout.Maximum = new System.Decimal(new int[] {
																	   600000,
																	   0,
																	   0,
																	   0});
			this.nudTimeout.Minimum = new System.Decimal(new int[] {
																	   1000,
																	   0,
																	   0,
																	   0});
			this.nudTimeout.Name = "nudTimeout";
			this.nudTimeout.Size = new System.Drawing.Size(88, 20);
			this.nudTimeout.TabIndex = 5;
			this.nudTimeout.Value = new System.Decimal(new int[] {
																	 20000,
																	 0,
																	 0,
																	 0});
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(40, 136);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 6;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(144, 136);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 7;
			this.btnCancel.Text = "Cancel";
			// 
			// Configure
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(266, 176);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.nudTimeout);
			this.Controls.Add(this.lblTimeout);
			this.Controls.Add(this.cbMaxTexSize);
			this.Controls.Add(this.lblMaxTexSize);
			this.Controls.Add(this.cbxLighting);
			this.Controls.Add(this.cbxParticleEffects);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Configure";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Settings";
			this.Load += new System.EventHandler(this.Configure_Load);
			((System.ComponentModel.ISupportInitialize)(this.nudTimeout)).EndInit();
			this.ResumeLayout(false);

		} // InitializeComponent
		#endregion

		private void Configure_Load(object sender, System.EventArgs e)
		{
			cbxParticleEffects.Checked = Globals.Config.ParticleEffectsEnabled;
			cbxLighting.Checked = Globals.Config.OpenGLLightingEnabled;

			// A size from an edited config.xml that is not in the list is added, so it is shown
			// and kept unless another size is chosen.
			string texSize = Globals.Config.MaxTexSize.ToString();
			// For example, a stored 4096 is not among the listed sizes, so "4096" is appended at
			// the end (the list is not sorted) and then selected.
			if(!cbMaxTexSize.Items.Contains(texSize))
				cbMaxTexSize.Items.Add(texSize);
			cbMaxTexSize.SelectedItem = texSize;

			// Value throws outside Minimum..Maximum, so the stored timeout is clamped first.
			nudTimeout.Value = Math.Max(nudTimeout.Minimum, Math.Min(nudTimeout.Maximum, Globals.Config.WebServiceTimeout));
		} // Configure_Load

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			Globals.Config.ParticleEffectsEnabled = cbxParticleEffects.Checked;
			Globals.Config.OpenGLLightingEnabled = cbxLighting.Checked;
			// SelectedItem cannot be null here, since Load always selects the stored size, and
			// every entry is a digit string, so Parse gets for example "512" and yields 512.
			Globals.Config.MaxTexSize = UInt32.Parse(cbMaxTexSize.SelectedItem.ToString());
			// The decimal fits an int, because the control keeps it between 1000 and 600000.
			Globals.Config.WebServiceTimeout = (int)nudTimeout.Value;
			// Save runs once, after all four values are set.
			Globals.Config.Save();
		} // btnOK_Click
	} // Configure
} // Arkanoid
