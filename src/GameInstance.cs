using static Arkanoid.OpenGLHelper;
using System;
using System.Windows.Forms;
using System.Collections;
using System.IO;
using Tao.OpenGl;

namespace Arkanoid
{
    /// <summary>
    /// Handles all game stuff
    /// </summary>
    public class GameInstance
    {
        #region GameState enum

        /// <summary>
        /// The state of the game
        /// </summary>
        public enum GameState
        {
            /// <summary>
            /// Waiting for player to release the ball
            /// </summary>
            BallOnShuttle,
            /// <summary>
            /// The ball is in the air
            /// </summary>
            BallInAir,
            /// <summary>
            /// The ball tut the ground
            /// </summary>
            BallHitGround,
            /// <summary>
            /// The game is over
            /// </summary>
            GameOver,
            /// <summary>
            /// The last block was destroyed
            /// </summary>
            LevelFinished,
            /// <summary>
            /// Countdown of points waiting for player to start the next level
            /// </summary>
            PointsCountdown
        };
        #endregion
        #region Private Fields

        /// <summary>Field for GameField</summary>
        private GameField mGameField;

        /// <summary>Field for Shuttle</summary>
        private Shuttle mShuttle;

        /// <summary>Field for SidePanel</summary>
        private SidePanel mSidePanel;

        /// <summary>Field for Ball</summary>
        private Ball mBall;

        /// <summary>Field for Level</summary>
        private Level mCurrentLevel;

        /// <summary>Field for  the current Campaign</summary>
        private Campaign mCurrentCampaign;

        /// <summary>field for the Powerupmanager</summary>
        private PowerupManager mPowerupManager;

        /// <summary>
        /// The state of the game
        /// </summary>
        private GameState mGameState = GameState.BallOnShuttle;

        /// <summary>
        /// The number of balls if there is one more after the next death the game is over
        /// </summary>
        private int mBallsTillDeath = Globals.BallsOnStart;

        /// <summary>
        /// Points for the player
        /// </summary>
        private int mPoints = 0;

        /// <summary>
        /// Keyboard input of the game
        /// </summary>
        private Hashtable mKeys = new Hashtable();

        /// <summary>
        /// timer for the game
        /// </summary>
        double mSecondTimer = 0.0;

        /// <summary>
        /// the frames from last 'one second' timer
        /// </summary>
        int mFramesLastSecond = 0;

        /// <summary>
        /// the frame of the current second
        /// </summary>
        int mFramesThisSecond = 0;

        /// <summary>
        /// bool that is true if the game is paused
        /// </summary>
        public bool Pause = false;

        /// <summary>
        /// the heading of the camera
        /// </summary>
        private float mHeading = 0.0f;

        /// <summary>
        /// the lookupdown of the camera
        /// </summary>
        private float mLookupdown = 0.0f;

        /// <summary>
        /// the x position of the camera
        /// </summary>
        private float mXpos = 400.0f;

        /// <summary>
        /// the y position of the camera
        /// </summary>
        private float mYpos = Globals.GameFieldSize[1] / 2;

        /// <summary>
        /// the z position of the camera
        /// </summary>
        private float mZpos = 400.0f;

        /// <summary>
        /// the number of the current level
        /// </summary>
        private int mCurrentLevelNumber = 0;

        /// <summary>
        /// time the program stopps to show the user how good he was
        /// </summary>
        private double mWaitTime = 0.0;

        /// <summary>
        /// bool that is true if level finish points are already given
        /// </summary>
        private bool mLevelFinishBonusHasBeenGiven = false;

        /// <summary>
        /// bool that is true if ballsleft points are already given
        /// </summary>
        private bool mBallsLeftPointsHaveBeenGiven = false;

        #endregion
        #region Constructor

        /// <summary>
        /// Creates a new game instance
        /// </summary>
        public GameInstance()
        {
            // setup the keytable
            mKeys[Keys.A] = false;
            // Every key read in GameUpdate must be preset, because unboxing a missing Hashtable
            // entry (null) to bool throws.
            mKeys[Keys.S] = false;
            mKeys[Keys.D] = false;
            mKeys[Keys.W] = false;
            mKeys[Keys.Q] = false;
            mKeys[Keys.E] = false;
            mKeys[Keys.NumPad4] = false;
            mKeys[Keys.NumPad6] = false;
            mKeys[Keys.NumPad8] = false;
            mKeys[Keys.NumPad2] = false;
            mKeys[Keys.F12] = false;
            mKeys[Keys.Up] = false;
            mKeys[Keys.Down] = false;
            mKeys[Keys.Left] = false;
            mKeys[Keys.Right] = false;
            mKeys[Keys.F2] = false;
        }
        #endregion
        #region Gameloop
        /// <summary>
        /// initialises the game
        /// </summary>
        /// <param name="DC"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="campaign"></param>
        public void GameInit(IntPtr DC, int width, int height, Campaign campaign)
        {
            // Resets state first so a second GameInit starts from the same values as a new
            // instance.
            InitVariables();

            Font3D.Init(DC, "", "Verdana", 0.4f, 0.0f, true, 0, 0, false, false, false, false);

            Globals.Textures.LoadAllTextureIntoOpenGL();
            ParticleSystemManager.Instance.LoadAllParticleTextureIntoOpenGL();
            Globals.Models.LoadIntoOpenGL();

            #region setup openGL

            if(Globals.Config.OpenGLLightingEnabled)
            {
                // enable OpenGl lighting
                Gl.glEnable(Gl.GL_LIGHTING);
                // set ambient lightningmodel
                Gl.glLightModeli(Gl.GL_LIGHT_MODEL_TWO_SIDE, Gl.GL_TRUE);
                // Separate specular colour adds highlights after texturing so they are not
                // darkened by the texture.
                Gl.glLightModeli(Gl.GL_LIGHT_MODEL_COLOR_CONTROL, Gl.GL_SEPARATE_SPECULAR_COLOR);
                Gl.glLightModelfv(Gl.GL_LIGHT_MODEL_AMBIENT, new[] { 0.15f, 0.15f, 0.15f, });
                // set the values of the light
                Gl.glLightfv(Gl.GL_LIGHT0, Gl.GL_AMBIENT, new[] { 0.0f, 0.0f, 0.0f, 1.0f, });
                Gl.glLightfv(Gl.GL_LIGHT0, Gl.GL_DIFFUSE, new[] { 0.5f, 0.5f, 0.5f, 1.0f, });
                Gl.glLightfv(Gl.GL_LIGHT0, Gl.GL_SPECULAR, new[] { 1.0f, 1.0f, 1.0f, 1.0f, });
                // This second specular value replaces the white one set just above, leaving light
                // 0 with black specular.
                Gl.glLightfv(Gl.GL_LIGHT0, Gl.GL_SPECULAR, new[] { 0.0f, 0.0f, 0.0f, 0.0f, });

                // set attenuation values
                Gl.glLightf(Gl.GL_LIGHT0, Gl.GL_CONSTANT_ATTENUATION, 0.5f);
                Gl.glLightf(Gl.GL_LIGHT0, Gl.GL_LINEAR_ATTENUATION, 0.001f);
                Gl.glLightf(Gl.GL_LIGHT0, Gl.GL_QUADRATIC_ATTENUATION, 0.00001f);
                Gl.glEnable(Gl.GL_LIGHT0);
            }

            // enable z buffering
            Gl.glEnable(Gl.GL_DEPTH_TEST);
            // enable 2d texturing
            Gl.glEnable(Gl.GL_TEXTURE_2D);
            Gl.glEnable(Gl.GL_COLOR_MATERIAL);
            // LEQUAL lets a surface drawn again at the same depth pass the test.
            Gl.glDepthFunc(Gl.GL_LEQUAL);
            Gl.glHint(Gl.GL_PERSPECTIVE_CORRECTION_HINT, Gl.GL_NICEST);
            Gl.glCullFace(Gl.GL_BACK);
            Gl.glEnable(Gl.GL_CULL_FACE);
            // setup black background
            Gl.glClearColor(0.0f, 0.0f, 0.0f, 0.0f);

            Gl.glClearDepth(1.0f);
            Gl.glShadeModel(Gl.GL_SMOOTH);
            Gl.glClear(Gl.GL_COLOR_BUFFER_BIT | Gl.GL_DEPTH_BUFFER_BIT);

            Gl.glViewport(0, 0, width, height);

            Globals.OGLPanelWidth = width;
            Globals.OGLPanelHeight = height;

            Gl.glMatrixMode(Gl.GL_PROJECTION);
            Gl.glLoadIdentity();
            // A 90 degree field of view; the ratio is cast to double because integer division
            // would lose the aspect.
            Glu.gluPerspective(90.0, width / (double)height, 0.3f, 8000
            );
            Gl.glMatrixMode(Gl.GL_MODELVIEW);
            Gl.glLoadIdentity();

            #endregion

            // setup the game
            mShuttle = new Shuttle();
            mSidePanel = new SidePanel();
            mBall = new Ball();
            mCurrentCampaign = campaign;
            // Always starts at level 0, as InitVariables reset the index above.
            mCurrentLevel = mCurrentCampaign[mCurrentLevelNumber];
            mCurrentLevel.InitForRendering();
            mCurrentLevel.RunningTime = 0;
            mGameField = new GameField(Globals.Skins[mCurrentLevel.Skinname]);
            mPowerupManager = new PowerupManager();
            Globals.Music.Play(mCurrentLevel.Musicname);

            // teststuff
            AdvancedEmitter.ParticleSystemInitInfo psInfo = new AdvancedEmitter.ParticleSystemInitInfo();
            AdvancedEmitter.ParticleSystemProperties psProp = new AdvancedEmitter.ParticleSystemProperties();
            psInfo.numParticles = 200;
            psInfo.emitterDir = new Vector3(0, 0, 1);
            psInfo.emitterUp = new Vector3(0, 1, 0);
            psInfo.emitterSide = new Vector3(-1, 0, 0);
            psInfo.emitterAngle = 180;
            psInfo.emitterRadius = 5;
            psInfo.emitterVariance = 5;
            psInfo.shootingFrequency = 50;
            psInfo.maxLifeTime = -1;
            psInfo.maxDistance = -1;
            psInfo.emitterShape = AdvancedEmitter.PSEmitterShape.PS_ES_CIRCLE;
            psInfo.particleInitialRotation = 0;
            psInfo.forceMagnitude = 100;
            psProp.type = AdvancedEmitter.PSType.PS_T_SMOKE;
            psProp.startColor = new Vector3(136f / 256f, 84f / 256f, 56f / 256f);
            psProp.endColor = new Vector3(136f / 256f, 84f / 256f, 56f / 256f);
            psProp.emitRandomColor = false;
            psProp.initialEnergy = 1.0f;
            psProp.textureRotation = 0;
            psProp.diffusionRate = 0.1f;
            psProp.energyLossRate = 2.0f;
            psProp.particleMass = -0.5f;
            psProp.particleWidth = 5;
            psProp.particleHeight = 5;
            psProp.TextureIDs = new int[1];
            psProp.TextureIDs[0] = ParticleSystemManager.Instance.GetOpenGLIndexForParticleTexture("Smoke");

            double lastTime = Globals.Timer.GetElapsedSeconds;             // get present time
        }
        /// <summary>
        /// updates the game
        /// </summary>
        /// <param name="elapsedSeconds"></param>
        public void GameUpdate(double elapsedSeconds)
        {
            mSecondTimer += elapsedSeconds;
            // Decrementing rather than zeroing keeps the overshoot, so 1.2 seconds leaves 0.2
            // toward the next second.
            if (mSecondTimer > 1.0)
            {
                mSecondTimer--;
                // Frame counts are copied once per second, so the side panel shows frames per
                // second.
                mFramesLastSecond = mFramesThisSecond;
                mFramesThisSecond = 0;
            }
            #region processkeys
            // analyse the keyboard
            if ((bool)mKeys[Keys.Down] == true)
            {
                // Arrow keys set a shared static gravity on Ball, so they affect every Ball
                // instance.
                Ball.gravity.y = -500.0f;
            }
            else if((bool)mKeys[Keys.Up] == true)
            {
                Ball.gravity.y = 500.0f;
            }
            else
            {
                Ball.gravity.y = 0.0f;
            }

            if((bool)mKeys[Keys.Right] == true)
            {
                Ball.gravity.x = 500.0f;
            }
            else if((bool)mKeys[Keys.Left] == true)
            {
                Ball.gravity.x = -500.0f;
            }
            else
            {
                Ball.gravity.x = 0.0f;
            }
            // Restart runs every frame F2 is held, not once per press.
            if ((bool)mKeys[Keys.F2] == true)
            {
                Restart();
            }
            #endregion
            #region Game Logic
            //set game state
            if (mGameState == GameState.BallInAir)
            {
                // Time only counts while the ball is moving, so waiting on the shuttle costs no
                // points in the countdown.
                mCurrentLevel.RunningTime += (float)elapsedSeconds;
            }
            if (mGameState == GameState.GameOver)
            {
                GameOver();
            }
            if(mGameState == GameState.PointsCountdown)
            {
                PointsCountdown(elapsedSeconds);
            }
            if(mGameState == GameState.LevelFinished)
            {
                // Once advanced past the last index the next pass takes the else branch, so the
                // campaign ends in GameOver and the next frame runs GameOver() to award ball
                // points.
                mCurrentLevelNumber++;
                if (mCurrentLevelNumber < mCurrentCampaign.LevelCount)
                {
                    mCurrentLevel = mCurrentCampaign[mCurrentLevelNumber];
                    mCurrentLevel.InitForRendering();
                    mGameField.ChangeSkin(Globals.Skins[mCurrentLevel.Skinname]);

                    mCurrentLevel.RunningTime = 0;
                    Globals.Music.Stop();
                    Globals.Music.Play(mCurrentLevel.Musicname);

                    mGameState = GameState.BallOnShuttle;
                }
                else
                {
                    mGameState = GameState.GameOver;
                }
            }
            // Guarded so a finished level enters PointsCountdown once; without the exclusions this
            // would reset the state every frame while the bonus countdown or level switch is
            // running.
            if(mCurrentLevel.LevelFinished() && (mGameState != GameState.LevelFinished && mGameState != GameState.PointsCountdown && mGameState != GameState.GameOver))
            {
                mGameState = GameState.PointsCountdown;
            }
            //update game objects
            if (mBall.update(elapsedSeconds, mShuttle, mCurrentLevel, mGameState, ref mPoints) == GameState.BallHitGround)
            {
                mBallsTillDeath--;
                // Reaching zero goes through PointsCountdown first so time points are still
                // drained; PointsCountdown then sees zero balls and switches to GameOver.
                if (mBallsTillDeath == 0)
                {
                    // Game Over
                    Globals.Sounds.Play(Sounds.Event.Game_Over);
                    mGameState = GameState.PointsCountdown;
                }
                else
                {
                    Globals.Sounds.Play(Sounds.Event.Ball_Lost);
                    mGameState = GameState.BallOnShuttle;
                }
            }


            // The shuttle is frozen during countdown and game over.
            if (mGameState == GameState.BallInAir || mGameState == GameState.BallOnShuttle)
            {
                mShuttle.update(elapsedSeconds);
            }

            mCurrentLevel.UpdatePowerUps(elapsedSeconds, mBall, mShuttle, mPowerupManager);

            mPowerupManager.Update(elapsedSeconds, mBall);
            ParticleSystemManager.Instance.Update(elapsedSeconds);

            #endregion
            #region Camera
            if ((bool)mKeys[Keys.Q] == true)
            {
                mYpos += 1;
            }
            if ((bool)mKeys[Keys.E] == true)
            {
                mYpos -= 1;
            }
            if ((bool)mKeys[Keys.W] == true)
            {
                // Headings are in degrees; W moves 0.5 units per frame along the view direction,
                // so speed depends on frame rate.
                mXpos -= (float)Math.Sin(mHeading * Math.PI / 180.0f) * 0.5f;
                mZpos -= (float)Math.Cos(mHeading * Math.PI / 180.0f) * 0.5f;
            }
            if ((bool)mKeys[Keys.S] == true)
            {
                mXpos += (float)Math.Sin(mHeading * Math.PI / 180.0f) * 0.5f;
                mZpos += (float)Math.Cos(mHeading * Math.PI / 180.0f) * 0.5f;
            }
            if ((bool)mKeys[Keys.NumPad6] == true)
            {
                mHeading += 1f;
            }
            if ((bool)mKeys[Keys.NumPad4] == true)
            {
                mHeading -= 1f;
            }
            if ((bool)mKeys[Keys.NumPad8] == true)
            {
                mLookupdown -= 1f;
            }
            if ((bool)mKeys[Keys.NumPad2] == true)
            {
                mLookupdown += 1f;
            }
            #endregion
        }
        /// <summary>
        /// renders the game
        /// </summary>
        public void GameRender()
        {
            // clear the buffers
            Gl.glClear(Gl.GL_COLOR_BUFFER_BIT | Gl.GL_DEPTH_BUFFER_BIT);

            // folow the ball
            Gl.glLightfv(Gl.GL_LIGHT0, Gl.GL_POSITION,
                new float[] 
                {
                    mBall.Position.x,mBall.Position.y,mBall.Position.z+40.0f, 1.0f,
                });
            // draw the sidepanel
            mSidePanel.render(mFramesLastSecond,mBallsTillDeath,mPoints,
                TimeSpan.FromSeconds(mCurrentLevel.RunningTime),
                Path.GetFileNameWithoutExtension(mCurrentLevel.filename),
                Globals.Skins[mCurrentLevel.Skinname]);

            mGameField.render();

            // render the level
            mCurrentLevel.render();
            // render the shuttle
            mShuttle.render();
            // render the ball
            mBall.render();

            // render powerups
            mPowerupManager.Render();

            ParticleSystemManager.Instance.Render();

            // load current modelview matrix
            Gl.glLoadIdentity();
            // setup camera
            Gl.glRotatef(mLookupdown, 1.0f, 0.0f, 0.0f);
            Gl.glRotatef(360 - mHeading, 0.0f, 1.0f, 0.0f);
            Gl.glTranslatef(-mXpos, -mYpos, -mZpos);

            // Counted here and copied once a second in GameUpdate.
            mFramesThisSecond++;
        }
        #endregion
        #region Key/Mousefunctions
        /// <summary>
        /// call on mousemove
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public void OnMouseMove(int x, int y)
        {
            mShuttle.SetDesiredPos(x);
        }
        /// <summary>
        /// call on keypress
        /// </summary>
        /// <param name="key"></param>
        public void OnKeyPress(Keys key)
        {
            // Keys not added in the constructor also get entries, but only those are read.
            mKeys[key] = true;
        }
        /// <summary>
        /// call on keyrelease
        /// </summary>
        /// <param name="key"></param>
        public void OnKeyRelease(Keys key)
        {
            mKeys[key] = false;
        }
        /// <summary>
        /// call on mousepress
        /// </summary>
        /// <param name="button"></param>
        public void OnMousePress(MouseButtons button)
        {

        }
        /// <summary>
        /// call on mouserelease
        /// </summary>
        /// <param name="button"></param>
        public void OnMouseRelease(MouseButtons button)
        {
            // Only the left button releases the ball, and only while it sits on the shuttle.
            if (button == MouseButtons.Left && mGameState == GameState.BallOnShuttle)
            {
                mGameState = GameState.BallInAir;
            }
        }
        #endregion
        #region help Methods

        /// <summary>
        /// restarts the game to the first level
        /// </summary>
        public void Restart()
        {
            mPoints = 0;
            mBallsTillDeath = Globals.BallsOnStart;
            mGameState = GameState.BallOnShuttle;
            mLevelFinishBonusHasBeenGiven = false;
            // Active powerups are stopped before the level switch so their effects do not carry
            // into the new game.
            mPowerupManager.StopAll(mBall);

            mCurrentLevelNumber = 0;
            mCurrentLevel = mCurrentCampaign[mCurrentLevelNumber];
            mCurrentLevel.InitForRendering();
            mGameField.ChangeSkin(Globals.Skins[mCurrentLevel.Skinname]);

            mCurrentLevel.RunningTime = 0;
            Globals.Music.Stop();
            Globals.Music.Play(mCurrentLevel.Musicname);

            double lastTime = Globals.Timer.GetElapsedSeconds;             // get present time

            mHeading = 0.0f;
            mLookupdown = 0.0f;

            mXpos = 400.0f;
            mYpos = Globals.GameFieldSize[1] / 2;
            mZpos = 400.0f;
        }

        /// <summary>
        /// shows the user what he gets for time and level finish
        /// </summary>
        /// <param name="elapsedSeconds">seconds since last render call</param>
        private void PointsCountdown(double elapsedSeconds)
        {
            // Runs once per countdown: the finish bonus is added only if the level was cleared,
            // and a one-second pause is armed before the time drain starts.
            if(!mLevelFinishBonusHasBeenGiven)
            {
                if(mCurrentLevel.LevelFinished() == true)
                {
                    mPoints += mCurrentLevel.LevelFinishBonusPoints;
                }
                mLevelFinishBonusHasBeenGiven = true;
                mWaitTime = 1.0;
            }
            if (mWaitTime > 0.0)
            {
                mWaitTime -= elapsedSeconds;
            }
            else
            {
                // Drains one second and one point per frame, so the deduction equals the whole
                // seconds of RunningTime rounded up: 12.3 seconds costs 13 points over 13 frames.
                if(mCurrentLevel.RunningTime > 0)
                {
                    mCurrentLevel.RunningTime -= 1;
                    mPoints -= 1;
                }
                else
                {
                    // Cleared so the next level's countdown awards its finish bonus again.
                    mLevelFinishBonusHasBeenGiven = false;
                    // Zero balls means the countdown was entered from a lost last ball, not a
                    // cleared level, so no further level is loaded.
                    if (mBallsTillDeath == 0)
                        mGameState = GameState.GameOver;
                    else
                        mGameState = GameState.LevelFinished;
                }
            }
        }

        /// <summary>
        /// waits till the user has seen what he got for his balls and after that shows highscore
        /// </summary>
        private void GameOver()
        {
            //the user gets points for his balls
            if (!mBallsLeftPointsHaveBeenGiven)
            {
                // Each remaining ball is worth 50 points, e.g. 2 balls give 100; the count is
                // zeroed so the side panel shows none left.
                mPoints += mBallsTillDeath * Ball.PointsForNotUsing;
                mBallsTillDeath = 0;
                // The dialog runs on the following frame, so the ball bonus is visible in the
                // score for one frame before submission.
                mBallsLeftPointsHaveBeenGiven = true;
            }
            else
            {
                // Game Over
                // Restart
                Pause = true;
                // The cursor is freed so the modal score dialog can be used, and clipped back
                // afterwards.
                if (Globals.MainWindowInstance.OGLPanel.CurserCaptured)
                {
                    Globals.MainWindowInstance.OGLPanel.FreeCursorFromPanel();
                }
                SubmitScore frm = new SubmitScore(mPoints, mCurrentCampaign);
                frm.ShowDialog(Globals.MainWindowInstance);
                // Restart runs after the dialog closes, so the submitted score is the final one
                // and the game starts again at the first level.
                Globals.GameInstance.Restart();
                Globals.MainWindowInstance.OGLPanel.ClipCursorToPanel();
                // Reset so the next game's GameOver awards ball points again.
                mBallsLeftPointsHaveBeenGiven = false;
                Pause = false;
            }
        }
        
        /// <summary>
        /// adds points
        /// </summary>
        /// <param name="points">the number of points to add</param>
        public void AddPoints(int points)
        {
            mPoints += points;
        }

        /// <summary>
        /// sets the shuttle size
        /// </summary>
        /// <param name="size">size</param>
        public void SetShuttleSize(Shuttle.Size size)
        {
            mShuttle.SetShuttleSize(size);
        }

        /// <summary>
        /// adds a ball
        /// </summary>
        /// <param name="balls">the number of balls to add</param>
        public void AddBall(int balls)
        {
            mBallsTillDeath += balls;
        }

        /// <summary>
        /// inits all variables
        /// </summary>
        private void InitVariables()
        {
            Pause = false;
            mGameState = GameState.BallOnShuttle;
            mBallsTillDeath = Globals.BallsOnStart;
            mPoints = 0;
            mLevelFinishBonusHasBeenGiven = false;
            mSecondTimer = 0.0;
            mFramesLastSecond = 0;
            mFramesThisSecond = 0;
            mHeading = 0.0f;
            mLookupdown = 0.0f;
            mXpos = 400.0f;
            mYpos = Globals.GameFieldSize[1] / 2;
            mZpos = 400.0f;
            mCurrentLevelNumber = 0;

        }
        #endregion
    }

}
