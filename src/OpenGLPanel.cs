using System;
using System.Drawing;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;

using Tao.OpenGl;
using Tao.Platform.Windows;

namespace Arkanoid
{
    /// <summary>
    /// Panel that hosts the game's OpenGL context. While RC is set, painting is the render loop and
    /// mouse input goes to Globals.GameInstance. With RC zero it behaves as a plain panel.
    /// </summary>
    public class OpenGLPanel : Panel
    {
        public bool OpenGLEnabled = false;
        public bool CurserCaptured = false;

        private System.ComponentModel.Container components = null;

        private IntPtr RC = IntPtr.Zero;
        private IntPtr DC = IntPtr.Zero;


        #region Initialization
        /// <summary>
        /// Create a new OpenGL panel.
        /// </summary>
        /// <param name="container">The container for our window</param>
        public OpenGLPanel(IContainer container)
        {
            ///
            /// Required for Windows.Forms Class Composition Designer support
            ///
            container.Add(this);
            InitializeComponent();
        }

        /// <summary>
        /// Create a new OpenGL panel.
        /// </summary>
        /// <remarks>
        ///	Does not create a Component Container.
        /// </remarks>
        public OpenGLPanel()
        {

            InitializeComponent();

            //Style the control to disable background and naive drawing
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.ResizeRedraw, true);
            // OpenGL double-buffers through the pixel format, so WinForms buffering would only
            // paint over the frame. Only the parameterless constructor applies these styles.
            SetStyle(ControlStyles.DoubleBuffer, false);
        }


        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
                if (components != null)
                    components.Dispose();
            base.Dispose( disposing );
        }
        #endregion
		
        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        #endregion

        #region OpenGL Operation
        /// <summary>
        /// The context must exist and be current before GameInit. ClipCursorToPanel comes last
        /// because it unpauses the game and starts the paint loop.
        /// </summary>
        public void enableOpenGL(String campaign)
        {
            Cursor origcursor = Globals.MainWindowInstance.Cursor;
            try
            {
                this.Cursor = Cursors.WaitCursor;

                //Create a rendering context for our panel
                OpenGLHelper.WindowCreator.CreateRenderingContext(this.Handle, ref DC, ref RC);
                // The return value of CreateRenderingContext is not read; a zero RC is taken as
                // failure.
                if (RC == IntPtr.Zero) //If an error occurs, exit the app with an error message 
                {
                    MessageBox.Show("OpenGL Initialization Error!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    Application.Exit();
                    return;
                } // if

                OpenGLEnabled = true;

                Globals.GameInstance.GameInit(
                    DC,
                    this.Width,
                    this.Height,
                    Campaign.LoadFromFile(campaign));

                ClipCursorToPanel();

                Invalidate(false);

                // This applies to the calling thread, which runs the paint loop; disableOpenGL
                // sets it back.
                Thread.CurrentThread.Priority = ThreadPriority.AboveNormal;
            }
            finally
            {
                this.Cursor = origcursor;
            }
        } // enableOpenGL

        /// <summary>
        /// Once RC is zero, the paint, resize and mouse handlers fall back to plain panel
        /// behaviour.
        /// </summary>
        public void disableOpenGL()
        {
            Wgl.wglDeleteContext(RC);
            RC = IntPtr.Zero;
            OpenGLEnabled = false;
            Invalidate(false);
            Thread.CurrentThread.Priority = ThreadPriority.Normal;
        } // disableOpenGL
        #endregion // OpenGL Operation

        #region Drawing
        //Redefine onPaintBackground to not overdraw our opengl scene, since it wastes time
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // Erasing the background before each OpenGL frame would cost time and flicker, so it
            // is only done without a context.
            if (RC == IntPtr.Zero)
            {
                base.OnPaintBackground(e);
            }
        } // OnPaintBackground

        //Redefine OnPaint
        protected override void OnPaint(PaintEventArgs e)
        {
            // Each paint updates, renders and swaps, then invalidates again, so frames follow one
            // another through the message loop. While paused, the frame is still drawn but not
            // queued again, so the loop stops until something invalidates.
            if (RC != IntPtr.Zero)   //If rendering context exists and is not empty
            {
                //Calculate time passed since last frame
                double seconds = Globals.Timer.GetElapsedSeconds;

                //Update the game and render each frame as rapidly as possible
                if (!Globals.GameInstance.Pause) Globals.GameInstance.GameUpdate(seconds);
                Globals.GameInstance.GameRender();

                //Swap buffers
                Wgl.wglSwapLayerBuffers(DC, Wgl.WGL_SWAP_MAIN_PLANE);

                if (!Globals.GameInstance.Pause) Invalidate(true);
                // Gives up the rest of the time slice to other ready threads between frames.
                Thread.Sleep(0);
            }
            else
            {
                base.OnPaint(e); //Redraw only the controls if we have no need to draw
            }
        } // OnPaint

        protected override void OnResize(EventArgs e)
        {
            if (RC != IntPtr.Zero)
            {
                //Reset viewport
                Gl.glViewport(0, 0, this.Width, this.Height);

                // Font2D.PositionText reads OGLPanelHeight to flip y.
                Globals.OGLPanelWidth = this.Width;
                Globals.OGLPanelHeight = this.Height;

                Invalidate(true);
            }
            base.OnResize(e);
        } // OnResize
        #endregion // Drawing

        #region Cursor Control
        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (RC != IntPtr.Zero)
            {
                //Register the last mouse position across any derived classes
                Globals.GameInstance.OnMouseMove(PointToClient(Cursor.Position).X,
                    PointToClient(Cursor.Position).Y);
            }

            base.OnMouseMove(e);
        }

        //Set the cursor to the panel area
        public void ClipCursorToPanel()
        {
            //Sets the cursor so that it won't leave the panel
            Cursor.Clip = new Rectangle(PointToScreen(Point.Empty), Size);
            // Hide and Show keep a count, so each call here must be matched by one
            // FreeCursorFromPanel before the cursor shows again.
            Cursor.Hide();

            //Keys go to the main window: take back the focus that a closed dialog or
            //the hidden synchronizer left on no control
            Globals.MainWindowInstance.Focus();

            //Keep track of whether the cursor is over the panel
            CurserCaptured = true;
            // Unpausing alone does not restart the paint loop; the Invalidate below does.
            Globals.GameInstance.Pause = false;

            double time = Globals.Timer.GetElapsedSeconds;

            Invalidate(true); //Force redraw of panel
        } // ClipCursorToPanel

        //Releases the cursor from the panel
        public void FreeCursorFromPanel()
        {
            //Restore the cursor for the whole screen and notify it isn't clipped
            Cursor.Clip = Screen.GetBounds(this);
            // The clip becomes the bounds of the screen holding the panel rather than being
            // removed.
            Cursor.Show();
            CurserCaptured = false;

            //Set the pause boolean
            Globals.GameInstance.Pause = true;
        } // FreeCursorFromPanel


        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (RC != IntPtr.Zero) //If opengl is enabled, record the mouse pressed state
            {
                //If opengl is enabled but the user un-captured the cursor, re-enable it
                if ((OpenGLEnabled == true) && (CurserCaptured == false))
                {
                    // The click that recaptures the cursor is also passed to the game as a press.
                    ClipCursorToPanel();
                } // if

                //Record the state of the pressed mouse
                Globals.GameInstance.OnMousePress(e.Button);
            } // if

            base.OnMouseDown(e);
        } // OnMouseDown

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (RC != IntPtr.Zero) //If opengl is enabled, record the mouse released state
            {
                Globals.GameInstance.OnMouseRelease(e.Button);
            } // if

            base.OnMouseUp(e);
        } // OnMouseUp
        #endregion // Cursor Control
    } // OpenGLPanel
} // Arkanoid
