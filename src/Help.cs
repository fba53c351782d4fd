/*
 * Shows a help window whose rich text box is filled from an RTF file passed to the constructor. An
 * OK button closes it as a dialog, and a link opens a registration page in the browser.
 */
namespace Arkanoid
{
	using System.Drawing;
	using System.Windows.Forms;

	public class Help : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Splitter splitter1;
		/// <summary>
		/// Being the AcceptButton with DialogResult OK, clicking it or pressing Enter closes the
		/// form when it is shown modally.
		/// </summary>
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.RichTextBox richTextBox1;
		private System.Windows.Forms.LinkLabel llbRegister;

		/// <summary>
		/// Read by no code in this class; the constructor loads whichever path it is given.
		/// </summary>
		public static string helpFilename="Help.rtf";
		private System.ComponentModel.Container components = null;

		public Help(string RTFfile)
		{
			InitializeComponent();
			// LoadFile parses the file as RTF, so a missing or non-RTF file makes the constructor
			// throw.
			richTextBox1.LoadFile(RTFfile);
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if ( components != null ) 
					components.Dispose();
			}
			base.Dispose( disposing );
		}
		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Help));
			this.panel1 = new System.Windows.Forms.Panel();
			this.llbRegister = new System.Windows.Forms.LinkLabel();
			this.btnOK = new System.Windows.Forms.Button();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.richTextBox1 = new System.Windows.Forms.RichTextBox();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.llbRegister);
			this.panel1.Controls.Add(this.btnOK);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panel1.Location = new System.Drawing.Point(0, 349);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(600, 32);
			this.panel1.TabIndex = 0;
			// 
			// llbRegister
			// 
			this.llbRegister.Location = new System.Drawing.Point(128, 8);
			this.llbRegister.Name = "llbRegister";
			this.llbRegister.Size = new System.Drawing.Size(336, 16);
			this.llbRegister.TabIndex = 1;
			this.llbRegister.TabStop = true;
			this.llbRegister.Text = "Click here to register your Nickname and get an EvraRel Account";
			this.llbRegister.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.llbRegister_LinkClicked);
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(520, 4);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 0;
			this.btnOK.Text = "OK";
			// 
			// splitter1
			// 
			this.splitter1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.splitter1.Location = new System.Drawing.Point(0, 346);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(600, 3);
			this.splitter1.TabIndex = 1;
			this.splitter1.TabStop = false;
			// 
			// richTextBox1
			// 
			this.richTextBox1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.richTextBox1.Location = new System.Drawing.Point(0, 0);
			this.richTextBox1.Name = "richTextBox1";
			this.richTextBox1.Size = new System.Drawing.Size(600, 346);
			this.richTextBox1.TabIndex = 2;
			this.richTextBox1.Text = "";
			// 
			// Help
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(600, 381);
			this.Controls.Add(this.richTextBox1);
			this.Controls.Add(this.splitter1);
			this.Controls.Add(this.panel1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "Help";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Arkanoid 3D.NET - Help";
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
		#region eventhandlers
		private void llbRegister_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			// Opens the registration page in the default browser. Where none is set up (Mono without
			// xdg-open) Process.Start throws, and the help window stays open.
			try
			{
				System.Diagnostics.Process.Start("http://forum.example/EvraRel/YetAnotherForum/default.aspx?g=register");
			}
			catch (System.ComponentModel.Win32Exception)
			{
			}
		}
		#endregion
	}
}
