using System;
using System.Collections;
using System.Drawing;
using Tao.OpenGl;

namespace Arkanoid
{
	/// <summary>
	/// Descibes a Destroyer_Ball, it can be moved
	/// and collides with the gameField and some blocks
	/// </summary>
	public class Ball
	{
		public bool IsDestroyerBall = false;

		private Vector3 mPosition = new Vector3(100, 18, 50);

		public const int PointsForNotUsing = 50;

		public bool windAllowed = false;
		/// <summary>
		/// Static, so one wind vector acts on every ball; only balls with windAllowed set use it.
		/// </summary>
		public static Vector3 gravity = new Vector3(0, 0, 0);

		private Vector3 mWayToMove = new Vector3(0, 0, 0);
		private Vector3 mDirection = new Vector3(1, 1, 0);

		private float mSpeed = 500;

		private float radius = 8;

		private System.Drawing.Color color = System.Drawing.Color.RoyalBlue;

		// The quadric used to render the ball
		private Glu.GLUquadric mQuadric = Glu.gluNewQuadric();

		/// <summary>
		/// 15 degrees is about 0.2618 rad; the shuttle-speed and hit-position tilts can each add at
		/// most this much.
		/// </summary>
		private const float maxDrehwinkelShuttleSpeed = 15 * (float)Math.PI / 180; /*in Rad*/
		private const float maxDrehwinkelShuttleHitx = 15 * (float)Math.PI / 180; /*in Rad*/
		/// <summary>
		/// Bounce angles are clamped to 20..160 degrees so the ball never leaves the shuttle nearly
		/// flat.
		/// </summary>
		private const float minApprallwinkel = 20 * (float)Math.PI / 180; /*in Rad*/
		private const float maxApprallwinkel = 160 * (float)Math.PI / 180; /*in Rad*/

		public Ball()
		{
			mDirection = Vector3.Normalize( mDirection );	// This shouldnt be necessary here.
		}

		/// <summary>
		/// Renders the Ball in white
		/// </summary>
		public void render()
		{
			Gl.glPushMatrix();
				Gl.glPushAttrib(Gl.GL_ALL_ATTRIB_BITS);
					Gl.glTranslatef(mPosition.x, mPosition.y, mPosition.z);

					Gl.glDisable(Gl.GL_TEXTURE_2D);
					
					if ( IsDestroyerBall )
						Gl.glColor3ub(Color.Gold.R, Color.Gold.G, Color.Gold.B);
					else
						Gl.glColor3ub(color.R, color.G, color.B);

					Glu.gluSphere(mQuadric, radius, 20, 20);	// Render the ball
				Gl.glPopAttrib();
			Gl.glPopMatrix();
		}

		/// <summary>
		/// Gets the current 3 dimensional position of the ball.
		/// </summary>
		public Vector3 Position
		{
			get	{ return mPosition; }
		}

		/// <summary>
		/// Updates the Ball Position, trying to do some collision loops
		/// </summary>
		/// <param name="elapsedSeconds">The time that has passed since the last update</param>
		/// <param name="shuttle">The part, that the Ball hits now and then</param>
		/// <param name="level">Blocks</param>
		/// <param name="gameState">Current State of the game, determines e.g. if the ball is ina free fall</param>
		/// <returns>A new state of the game, like BallHitGround</returns>
		public GameInstance.GameState update( double elapsedSeconds, Shuttle shuttle, Level level, GameInstance.GameState gameState, ref int points )
		{	
			if ( gameState == GameInstance.GameState.BallOnShuttle )
			{
				// Keeps the ball centred on the shuttle and resting on its top while waiting to
				// launch.
				mPosition.x = shuttle.CurrentPos + shuttle.mShuttleSize[0]/2;
				mPosition.y = shuttle.mShuttleSize[1] + radius;

				mDirection = Vector3.Normalize(new Vector3(1, 1, 0 ));
			
				return GameInstance.GameState.BallOnShuttle;
			}
			else if ( gameState == GameInstance.GameState.BallInAir )
			{
				//the length of the movement, calculated from the speed an elapsed time 
				double movementLength = mSpeed * elapsedSeconds;

				// The update of the GameState and the MoveDirection is splittet if the ball has hit an object
				// and will move another way and have another direction; test again if it hit something

				if (windAllowed)
				{
					// Wind bends the direction only; after normalizing, speed stays mSpeed.
					mDirection = mDirection + gravity * elapsedSeconds;
					mDirection = Vector3.Normalize(mDirection);
				}

				// Distance for this frame, e.g. 500 * 0.016 s = 8 units along the unit direction.
				mWayToMove = mDirection * movementLength;

				int n_collision_loops = 0;
				// The negated direction is what a rollback restores, so a stuck ball moves back
				// the way it came.
				Vector3 OldDirection = new Vector3(-mDirection.x, -mDirection.y, -mDirection.z);
				Vector3 OldPosition = new Vector3(mPosition.x, mPosition.y, mPosition.z);

				bool CheckForCollisionsAgain;	// Just to make it all more obvious
				
				do
				{	
					CheckForCollisionsAgain = false;	// Dont test again until there was a collision

					// Test for collisions
					CheckForCollisionsAgain |= CollideWithBlocks(level, ref points);
					
					// Blocks and shuttle are tested before the walls, so a step long enough to pass
					// both the shuttle top and the ground still bounces off the shuttle; each handler
					// shortens mWayToMove to the remaining part, so later tests see only the rest of
					// the step.
					CheckForCollisionsAgain |= CollideWithShuttle(shuttle);

					Side hit = CollideWithGameCube();
					if (hit == Side.Bottom)	//ball fell to the ground
						return GameInstance.GameState.BallHitGround;
					CheckForCollisionsAgain |= (hit != Side.None);
					
					n_collision_loops++;
					// Each pass can consume a collision and reflect, so a ball wedged between
					// surfaces could loop forever; after 11 passes the step is undone.
					if ( n_collision_loops > 10 ) // try 10 times to find a way, and then, stop. Causes ball freeze, but prevents a crash
					{
						// rollback
						mPosition = OldPosition;
						mDirection = OldDirection;
						// Keeps the unspent length but points it along the reversed direction.
						mWayToMove = mDirection * mWayToMove.Length;

						CheckForCollisionsAgain = false;
					}
				}
				while(CheckForCollisionsAgain);

				// Now Update the ball Position to it's new place
				mPosition += mWayToMove;
			}

			return GameInstance.GameState.BallInAir;
		}

		/// <summary>
		/// Tests if the ball collided withthe game cube, and if it did, changes the 
		/// position of the ball and the movement
		/// </summary>
		/// <returns>The Side, on wich the ball hit the game cube</returns>
		private Side CollideWithGameCube()
		{
			Vector3 BallPositionAfter = mPosition + mWayToMove;
						
			// Collision with right wall?
			if (BallPositionAfter.x + radius > Globals.GameFieldSize[0])
			{
				mDirection.x = -Math.Abs(mDirection.x);						//reflect
				// Fraction of the step already used when the ball reaches the wall; e.g. 10 units
				// away and 40 to move gives 0.25, leaving 0.75 after the bounce.
				float moveFraction = ((Globals.GameFieldSize[0] - (mPosition.x + radius)) / mWayToMove.x);			// how deep the ball already is, relative to the position movement
				mPosition.x = Globals.GameFieldSize[0] - radius;
				mPosition.y = mPosition.y + (moveFraction * mWayToMove.y);
				mWayToMove = mWayToMove * (1 - moveFraction);									// move to a fitting new position
				mWayToMove.x = -Math.Abs(mWayToMove.x);						//reflect = change wayToMove

				// The second argument pans the sound: 1000 for the right wall, -1000 for the left.
				Globals.Sounds.Play(Sounds.Event.Bounce_Wall, 1000);

				return Side.Right;
			}

			// Collision with left wall?
			if (BallPositionAfter.x - radius < 0)
			{
				mDirection.x = Math.Abs(mDirection.x);						//reflect
				float moveFraction = ( 0 - (mPosition.x - radius) ) / mWayToMove.x;			// how deep the ball already is, relative to the position movement
				mPosition.x = radius;
				mPosition.y = mPosition.y + ( moveFraction * mWayToMove.y);
				mWayToMove = mWayToMove * (1 - moveFraction);									// move to a fitting new position
				mWayToMove.x = Math.Abs(mWayToMove.x);						//reflect = change wayToMove

				Globals.Sounds.Play(Sounds.Event.Bounce_Wall, -1000);
				return Side.Left;
			}

			// Collision with Top?
			if (BallPositionAfter.y + radius > Globals.GameFieldSize[1])
			{
				mDirection.y = -Math.Abs(mDirection.y);						//reflect
				float moveFraction = ( Globals.GameFieldSize[1] - (mPosition.y + radius) ) / mWayToMove.y;			// how deep the ball already is, relative to the position movement
				mPosition.y = Globals.GameFieldSize[1] - radius;
				mPosition.x = mPosition.x + ( moveFraction * mWayToMove.x);
				mWayToMove = mWayToMove * (1 - moveFraction);									// move to a fitting new position
				mWayToMove.y = -Math.Abs(mWayToMove.y);						//reflect = change wayToMove
				// Maps x in 0..600 onto a pan of -1000..1000; x = 300 gives 0.
				Globals.Sounds.Play(Sounds.Event.Bounce_Wall, (int)(mPosition.x*2000/Globals.GameFieldSize[0]-1000));
				return Side.Top;
			}

			// Collision with Bottom?
			if (BallPositionAfter.y - radius < 0)
			{
				// The bottom is reflected like the other walls, but update returns BallHitGround
				// at once, so that reflection is never used for movement.
				mDirection.y = Math.Abs(mDirection.y);					   //reflect = change direction
				float moveFraction = ( 0 - ( mPosition.y - radius)) / mWayToMove.y;			// how deep the ball already is, relative to the position movement
				mPosition.y = radius;
				mPosition.x = mPosition.x + (moveFraction * mWayToMove.x);
				mWayToMove = mWayToMove * (1 - moveFraction);									// move to a fitting new position
				mWayToMove.y = Math.Abs(mWayToMove.y);						//reflect = change wayToMove
				// No bounce sound for the bottom side
				return Side.Bottom;
			}

			// Ball does not Collide with game cube
			return Side.None;
		}

		/// <summary>
		/// Tests if the ball collided withthe Shuttle, and if it did, changes the 
		/// position of the ball and the movement
		/// </summary>
		/// <param name="shuttle">The Shuttle</param>
		/// <returns>True if the ball hit the shuttle</returns>
		private bool CollideWithShuttle(Shuttle shuttle)
		{
			// A ball moving up passes through the shuttle, so one hit cannot bounce twice.
			if (mDirection.y < 0)
			{	//shuttle Reflection only if ball is going down
				Vector3 BallPositionAfter = mPosition + mWayToMove;

				if ( BallPositionAfter.y - radius < (shuttle.mShuttleSize[1] + 0) )
				{
					// Fraction of the step at which the ball's underside reaches the shuttle's top
					// surface.
					float moveFraction = ( (shuttle.mShuttleSize[1]+0) - (mPosition.y - radius)) / mWayToMove.y;			// how deep the ball already is, relative to the position movement
					float xPosAtMoveFraction = mPosition.x + moveFraction*mWayToMove.x;

					if ( xPosAtMoveFraction + radius > shuttle.CurrentPos 
						&& xPosAtMoveFraction - radius < (shuttle.CurrentPos+shuttle.mShuttleSize[0]) )
					{
						//the ball middle is over or under shuttle and is lower than shuttle
						//and is between the left and right end of the shuttle => shuttle hit

						mDirection.y = -mDirection.y;
						
						// Angle measured from the negative x axis, so Cos/Sin below rebuild a
						// direction from it.
						float ApprallAngle = (float) Math.Acos(-mDirection.x); // in Rad

						float DrehwinkelShuttleSpeed = (maxDrehwinkelShuttleSpeed * shuttle.CurrentSpeed/shuttle.MaxSpeed);	// in Rad
						// Maps the hit point to -1 at the left end, 0 at the centre and +1 at the
						// right end; multiplied by 15 degrees this tilts the bounce by up to that
						// amount.
						float DrehwinkelShuttleHitx = (((xPosAtMoveFraction - shuttle.CurrentPos)/shuttle.mShuttleSize[0])*2 - 1) * maxDrehwinkelShuttleHitx; 	// in Rad

						ApprallAngle += DrehwinkelShuttleSpeed + DrehwinkelShuttleHitx;
						if (Math.Abs(ApprallAngle) < minApprallwinkel)
							ApprallAngle = Math.Sign(ApprallAngle) * minApprallwinkel;
						if (Math.Abs(ApprallAngle) > maxApprallwinkel)
							ApprallAngle = Math.Sign(ApprallAngle) * maxApprallwinkel;
					
						mDirection.x = -(float) Math.Cos(ApprallAngle);
						// Abs keeps y positive, so the ball always leaves the shuttle going up
						// even when the angle is negative.
						mDirection.y = +(float) Math.Sin(Math.Abs(ApprallAngle));

						mPosition.y = shuttle.mShuttleSize[1] + radius ;
						mPosition.x = xPosAtMoveFraction;

						// The new unit direction is scaled to the part of the step that is left.
						mWayToMove = mDirection * (mWayToMove.Length * (1 - moveFraction));						// move to a fitting new position
						
						Globals.Sounds.Play(Sounds.Event.Bounce_Shuttle, (int)(mPosition.x*2000/Globals.GameFieldSize[0]-1000));

						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Tests if the ball hits blocks in his way, and which
		/// </summary>
		/// <returns>True if there was a collision</returns>
		private bool CollideWithBlocks(Level level, ref int points)
		{
			//Blocks beeing near the ball
			ArrayList AffectedBlocks = GetAffectedBlocks(level);
			Side ClosestCollisionDirection = Side.None;
			Corner ClosestCollisionCorner = Corner.None;
			// Holds the smallest fraction of the step at which any side or corner is hit; only
			// values up to 1 happen within this frame.
			double WayToCollisionRelative = Double.MaxValue;
			int[] BlockToHit = {-1,-1};		
			foreach ( int[] currentIndex in AffectedBlocks )
			{
				double CollisionPointX, CollisionPointY;
				int CurrentBlockL = level.BlockIndexToPosition( currentIndex, Side.Left );
				int CurrentBlockR = level.BlockIndexToPosition( currentIndex, Side.Right );
				int CurrentBlockB = level.BlockIndexToPosition( currentIndex, Side.Bottom );
				int CurrentBlockT = level.BlockIndexToPosition( currentIndex, Side.Top );

				//vertical lines
				if ( mDirection.y >= 0 )
				{
					// Fraction of the move at which the ball's top reaches the block's lower edge;
					// negative means the edge is already behind the ball.
					double CurrentY = (CurrentBlockB - (mPosition.y + radius)) / mWayToMove.y;
					if ( CurrentY >= 0 )
					{
						CollisionPointX = mPosition.x + CurrentY * mWayToMove.x;
						if ( CollisionPointX >= CurrentBlockL && CollisionPointX <= CurrentBlockR
							&& CurrentY < WayToCollisionRelative )
						{	//the collision with ball is on the block and it is possibly a better collision
							WayToCollisionRelative = CurrentY;
							ClosestCollisionDirection = Side.Top;
							BlockToHit = currentIndex;
						}
					}
				}
				else
				{
					double CurrentY = (CurrentBlockT - (mPosition.y - radius)) / mWayToMove.y;
					if ( CurrentY >= 0 )
					{
						CollisionPointX = mPosition.x + CurrentY * mWayToMove.x;
						if ( CollisionPointX >= CurrentBlockL && CollisionPointX <= CurrentBlockR
							&& CurrentY < WayToCollisionRelative )
						{	//the collision with ball is on the block and it is possibly a better collision
							WayToCollisionRelative = CurrentY;
							ClosestCollisionDirection = Side.Bottom;
							BlockToHit = currentIndex;
						}
					}
				}

				//horizontal lines
				if ( mDirection.x >= 0 )
				{
					// Same test for the block's left face when the ball moves right; a hit there
					// is stored as Side.Right.
					double CurrentX = (CurrentBlockL - (mPosition.x + radius)) / mWayToMove.x;
					if ( CurrentX >= 0 )
					{	
						CollisionPointY = mPosition.y + CurrentX * mWayToMove.y;
						if ( CollisionPointY >= CurrentBlockB && CollisionPointY <= CurrentBlockT
							&& CurrentX < WayToCollisionRelative )
						{
							WayToCollisionRelative = CurrentX;
							ClosestCollisionDirection = Side.Right;
							BlockToHit = currentIndex;
						}
					}
				}
				else
				{
					double CurrentX = (CurrentBlockR - (mPosition.x - radius)) / mWayToMove.x;
					if ( CurrentX >= 0 )
					{
						CollisionPointY = mPosition.y + CurrentX * mWayToMove.y;
						if ( CollisionPointY >= CurrentBlockB && CollisionPointY <= CurrentBlockT
							&& CurrentX < WayToCollisionRelative )
						{
							WayToCollisionRelative = CurrentX;
							ClosestCollisionDirection = Side.Left;
							BlockToHit = currentIndex;
						}
					}
				}
/////--------------------------- test Corners ------------------
				Vector2 OldCenter = new Vector2(mPosition.x, mPosition.y);
				Vector2 Movement = new Vector2(mWayToMove.x, mWayToMove.y);
				double CollisionWhere;

					//BottomLeft
				if ( MovingCircleHitsPoint(radius, OldCenter, Movement, 
					new Vector2(CurrentBlockL,CurrentBlockB), out CollisionWhere )
					&& CollisionWhere < WayToCollisionRelative 
					&& level.BlockCornerIsFree(Corner.BottomLeft, currentIndex))
				{
					WayToCollisionRelative = CollisionWhere;
					ClosestCollisionDirection = Side.None;		//block Corners are exception 
					ClosestCollisionCorner = Corner.BottomLeft;
					BlockToHit = currentIndex;
				}
					//TopLeft
				if ( MovingCircleHitsPoint(radius, OldCenter, Movement, 
					new Vector2(CurrentBlockL,CurrentBlockT), out CollisionWhere )
					&& CollisionWhere < WayToCollisionRelative 
					&& level.BlockCornerIsFree(Corner.TopLeft, currentIndex))
				{
					WayToCollisionRelative = CollisionWhere;
					ClosestCollisionDirection = Side.None;		//block Corners are exception 
					ClosestCollisionCorner = Corner.TopLeft;
					BlockToHit = currentIndex;
				}
					//TopRight
				if ( MovingCircleHitsPoint(radius, OldCenter, Movement, 
					new Vector2(CurrentBlockR,CurrentBlockT), out CollisionWhere )
					&& CollisionWhere < WayToCollisionRelative 
					&& level.BlockCornerIsFree(Corner.TopRight, currentIndex))
				{
					WayToCollisionRelative = CollisionWhere;
					ClosestCollisionDirection = Side.None;		//block Corners are exception 
					ClosestCollisionCorner = Corner.TopRight;
					BlockToHit = currentIndex;
				}
					//BottomRight
				if ( MovingCircleHitsPoint(radius, OldCenter, Movement, 
					new Vector2(CurrentBlockR,CurrentBlockB), out CollisionWhere )
					&& CollisionWhere < WayToCollisionRelative 
					&& level.BlockCornerIsFree(Corner.BottomRight, currentIndex))
				{
					WayToCollisionRelative = CollisionWhere;
					ClosestCollisionDirection = Side.None;		//block Corners are exception 
					ClosestCollisionCorner = Corner.BottomRight;
					BlockToHit = currentIndex;
				}
			}/// End testing every block in AffectedBlocks
			
			if ( BlockToHit[0] != -1 
				&& WayToCollisionRelative <= 1 )
			{	//there is a block to hit and it is hit within this update 
				//so put the ball onto the edge of the block and change direction

				//Move the Ball to the position beu the edge of the block
				mPosition = mPosition + mWayToMove * WayToCollisionRelative;
				//Also change the Waytomove vector, the rest that should be movefd
				mWayToMove *= (1 - WayToCollisionRelative);

				if ( !IsDestroyerBall )
				{	// Change direction (reflect)
					switch (ClosestCollisionDirection)
					{
						case Side.Top:
						case Side.Bottom:
							mDirection.y = -mDirection.y;
							mWayToMove.y = -mWayToMove.y;
							break;
						case Side.Left:
						case Side.Right:
							mDirection.x = -mDirection.x;
							mWayToMove.x = -mWayToMove.x;
							break;
						case Side.None:
							// Here DestinationCenter is the hit corner's position; the vector from
							// the ball to it, turned 90 degrees, is combined with the old
							// direction to bounce off the corner.
							int[] DestinationCenter = level.BlockIndexToPosition(BlockToHit, ClosestCollisionCorner);
							Vector2 ApprallingDirection = new Vector2(DestinationCenter[1] - mPosition.y, mPosition.x - DestinationCenter[0]); /*change x and y for 99degreeangle*/
							ApprallingDirection = Vector2.Normalize(ApprallingDirection);

							mDirection.x = ApprallingDirection.x - mDirection.x;
							mDirection.y = ApprallingDirection.y - mDirection.y;
							mDirection = Vector3.Normalize( mDirection );

							// mWayToMove was already shortened to the rest of the step above.
							mWayToMove = mDirection * mWayToMove.Length;
							break;
					}
				} // end changing Ball direction

				// Read before the health change: a block already below zero counts as destroyed
				// and is not subtracted from the living-block count again.
				bool Destroy = (level[BlockToHit[0], BlockToHit[1]].CurrentHealth < 0);
				if (IsDestroyerBall)
					level[BlockToHit[0], BlockToHit[1]].CurrentHealth = 0;
				else
					level[BlockToHit[0], BlockToHit[1]].CurrentHealth -= 1;

				// Only exactly zero means destroyed; a block below zero keeps dropping and plays
				// only the bounce sound.
				if (level[BlockToHit[0], BlockToHit[1]].CurrentHealth != 0)//block has been hit
				{	
					Globals.Sounds.Play(Globals.BlockTypes[level[BlockToHit[0], BlockToHit[1]].BlockType].BounceSound, (int)(mPosition.x*2000/Globals.GameFieldSize[0]-1000));
				}
				else	//block is destroyed now
				{
					Globals.Sounds.Play(Globals.BlockTypes[level[BlockToHit[0], BlockToHit[1]].BlockType].DestroySound, (int)(mPosition.x*2000/Globals.GameFieldSize[0]-1000));

					points += Globals.BlockTypes[level[BlockToHit[0],BlockToHit[1]].BlockType].Points;

					// Decrease the living block count
					if (!Destroy)
						level.DecreaseLivingBlockCount( BlockToHit[0], BlockToHit[1] );

					// Get the Set the position for both the normal and the special powerup. This should actually be done by the powerup itself.
					level.SpawnPowerup( level.BlockIndexToPosition(BlockToHit, Side.Left), level.BlockIndexToPosition(BlockToHit, Side.Bottom), 
						Globals.BlockTypes[level[BlockToHit[0], BlockToHit[1]].BlockType].PowerUp );
					// Spawned a second time for the block's own power-up, in addition to the one
					// from its type.
					level.SpawnPowerup( level.BlockIndexToPosition(BlockToHit, Side.Left), level.BlockIndexToPosition(BlockToHit, Side.Bottom), 
						level[BlockToHit[0], BlockToHit[1]].SpecialPowerUp );

					// Lets see if we can add some particles,. :)
					ExplosionEmitter em = new ExplosionEmitter();
					Vector3 center = new Vector3(
						level.BlockIndexToPosition(BlockToHit,Side.Left)+Block.Size_X/2,
						level.BlockIndexToPosition(BlockToHit,Side.Top) -Block.Size_Y/2,
						3*Block.Size_Z
						);

					em.spawn( center, 0.5f, 1.5f, 5f, 30, ParticleSystemManager.Instance.GetOpenGLIndexForParticleTexture("explosionParticle") );
					ParticleSystemManager.Instance.AddOneTimeParticleSystem( em );
				}
				return true;	//Ball is hit a block
			}
			return false;	//Ball is hits no block
		}

		/// <summary>
		/// Gets all the blocks near the ball
		/// </summary>
		/// <param name="level"></param>
		/// <returns>An arraylist with all NOT EMPTY blocks</returns>
		private ArrayList GetAffectedBlocks(Level level)
		{
			Vector3 BallNewPosition = mPosition + mWayToMove;
			ArrayList AffectedBlocks = new ArrayList();

			int[] BlockToStart = new int[2];
			// 16 by 16 is the block grid size; the loop below rejects indices outside 0..15.
			int[] BlockToEnd = {Level.Level_SIZE_X, Level.Level_SIZE_Y};
			//get all blocks the Ball could go through on its way (between start and end)
			level.PointToBlockIndex(mPosition.x, mPosition.y, out BlockToStart[0], out BlockToStart[1]);													
			// The end point is pushed one radius ahead in the direction of travel so blocks
			// touched by the ball's edge are included.
			level.PointToBlockIndex(BallNewPosition.x + Math.Sign(mDirection.x)*radius, 
				BallNewPosition.y + Math.Sign(mDirection.y)*radius, out BlockToEnd[0], out BlockToEnd[1]);		
		
			// Sorting start and end lets the loops run upward whatever way the ball moves.
			if (BlockToStart[0] > BlockToEnd[0])
			{ int tmp = BlockToStart[0]; BlockToStart[0]=BlockToEnd[0]; BlockToEnd[0]=tmp; }
			if (BlockToStart[1] > BlockToEnd[1])
			{ int tmp = BlockToStart[1]; BlockToStart[1]=BlockToEnd[1]; BlockToEnd[1]=tmp; }

			for (int i = BlockToStart[0]; i <= BlockToEnd[0]; i++)
				for (int j = BlockToStart[1]; j <= BlockToEnd[1]; j++)
				{	//range in gameblocks could be out of range in level, so check
					//also check if block isnt a hole
					if (i >= 0 && i < Level.Level_SIZE_X && j >= 0 && j < Level.Level_SIZE_Y
						&& level[i, j].CurrentHealth != 0)
					{
						AffectedBlocks.Add(new int[2]{i,j});
					}
				}

			return AffectedBlocks;
		}


		/// <summary>
		/// Tests if a moving circle hits a point (a 2 dimensional Vector)
		/// </summary>
		/// <param name="MovingCircleRadius">Radius of the moving circle</param>
		/// <param name="OldCenter">Starting point of the circle</param>
		/// <param name="Movement">Movement vector. Endpoint = OldCener+Movement</param>
		/// <param name="PointP">The point to check for collision</param>
		/// <param name="WhereOnMoveVector">How far into the circle move the point is</param>
		/// <returns>True, if there is a collision</returns>
		/// <code>
		/// P Point to test on hit
		/// S Start of circle
		/// E End of circle
		/// K Circle radius
		/// 
		/// You know: P = S + (E-S) * x and | (E-S) * x | = K
		/// In order to determine x we use the following equation system:
		/// x^2 + px + q with:
		/// p = 2*dot((S-P),(E-S))/uv
		/// q = |S-P|^2 - K^2 / uv
		/// uv = |E-S|^2
		/// </code>
		private bool MovingCircleHitsPoint(float MovingCircleRadius, Vector2 OldCenter, Vector2 Movement, Vector2 PointP, out double WhereOnMoveVector)
		{
			WhereOnMoveVector = Double.MaxValue;
			
		//Make Circle Ball vectors point towards the Blocks
			Movement.x = -Movement.x;
			Movement.y = -Movement.y;

			double uv = Movement.x*Movement.x + Movement.y*Movement.y;
			double p = 2*((Movement.x * (PointP.x - OldCenter.x) 
				+ Movement.y * (PointP.y - OldCenter.y)))/uv;		
			double q = ( (PointP.x - OldCenter.x)*(PointP.x - OldCenter.x) 
				+ (PointP.y - OldCenter.y)*(PointP.y - OldCenter.y) 
				- MovingCircleRadius*MovingCircleRadius )/uv;
			double BigR = p*p-4*q;

			if (BigR >= 0)
			{				//first
				// x1 is the smaller root, the first contact; x2 is used only when x1 lies outside
				// this step.
				double x1 = (-p-Math.Sqrt(BigR))/2, x2 = (-p+Math.Sqrt(BigR))/2;
				if (x1 >= 0 && x1 <= 1)
				{
					WhereOnMoveVector = x1;
					return true;
				}
				if (x2 >= 0 && x2 <= 1)
				{
					WhereOnMoveVector = x2;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// This method tests if a moving circle cuts a line (infinite, colored)
		/// </summary>
		/// <param name="radius">Radius of the moving circle</param>
		/// <param name="OldCenter">The old position of the circle</param>
		/// <param name="NewCenter">The new position of the circle, if it doesn ot collide</param>
		/// <param name="LineNormal">Vector from orign to the point where it cuts the line</param>
		/// <param name="LineDistance">Distance from the Line towards the direction of the Normal vector</param>
		/// <param name="CollisionCenter">Contains the new position of the circle, if there is a collision.</param>
		/// <param name="WhereOnMoveVector">Contains the Fraction of the moving way until the collision.</param>
		/// <returns>True, if there is a collision.</returns>
		private bool MovingCircleHitsLine(float radius, Vector2 OldCenter, Vector2 NewCenter, Vector2 LineNormal, float LineDistance, out Vector2 CollisionCenter, out float WhereOnMoveVector)
		{
			CollisionCenter = new Vector2(0,0);
			WhereOnMoveVector = 0;

			float distanceOld = (Vector2.Dot(LineNormal, OldCenter) + LineDistance);
			float distanceNew = (Vector2.Dot(LineNormal, NewCenter) + LineDistance);

			// Overlapping already counts as a hit at fraction 0, so the ball is not moved further
			// into the line.
			if (Math.Abs(distanceOld) <= radius)
			{//Ball is in (or over) the line actually
				CollisionCenter.x = OldCenter.x;
				CollisionCenter.y = OldCenter.y;
				WhereOnMoveVector = 0;
				return true;
			}
			else if (distanceOld > radius && distanceNew < radius)
			{//Ball will be in the Line after the movement
				// Fraction at which the distance drops to the radius, e.g. old 20, new 0, radius 8
				// gives 12/20 = 0.6.
				WhereOnMoveVector = (distanceOld - radius) / (distanceOld - distanceNew);
				CollisionCenter = OldCenter*(1-WhereOnMoveVector) + NewCenter*WhereOnMoveVector;
				return true;
			}

			return false;
		}

		private bool DoubleEquals(double d1, double d2, double epsilon)
		{
			if (Math.Abs(d1-d2) < epsilon)
				return true;
			else
				return false;
		}

	}
}
