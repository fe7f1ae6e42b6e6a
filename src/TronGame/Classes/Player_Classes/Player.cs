/*
 * Holds one player's input handler, camera, ship, score, death and respawn counters, and a state
 * value that gates most per-frame behaviour. In each frame, UpdateInput reads the pad into the
 * shared ControlActions, zeroing steering and thrust while dead. UpdateShip then passes the state
 * to the ship, steers it from those actions, moves it only while alive, and advances bullets and
 * ribbon in every state. UpdateCamera places the camera by state. The state changes only through
 * SetState, so the caller drives the menu, alive and dead transitions.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TronGame.Classes.Player_Classes.Ship_Componets;
using TronGame.Classes.Stage_Classes;

namespace TronGame.Classes.Player_Classes
{
    class Player
    {
        
        /**The ship type */
        private ShipType mShipType;

        /** Describes the current state of the player */
        private PlayerStates mPlayerState;

        /**The player's individual score */
        private uint mScore;

        /**The amount of times this player has died*/
        private uint mDeaths;

        /** Timer used to wait until player respawns after death */
        private uint mRespawnTimer;

        /**The total amount of time a player has waited since the last death */
        private uint mRespawnTotalWaitTime;

        /**The camera associated with this player */
        private Camera mCamera;

        /**The viewport this user currently uses */
        public Viewport mViewport;

        /**The InputHandler used to dispense all Input functions */
        private InputHandler mInputHandler;

        /**ControlActions class is used to send player input to modify several in game actions */
        private ControlActions myActions;
        
        /**The type of Ship this player is currently using */
        public Ship mShip;

        /** Setting that controls if it controls should be inverted */
        private bool mInverted = true;

        /**Timer used to control the invincible state of a player ship*/
        private int mInvincibleTimer;
        
        /// <summary>
        /// Chooses the mapping in UpdateControlActions: 0 puts yaw on the bumpers and roll on the
        /// stick X, 1 swaps them, and any other value leaves the actions as they were. It starts at
        /// 0.
        /// </summary>
        private int controlOptions;
        
        /** Constructor that takes the player number */
        public Player(PlayerIndex newPlayerIndex)
        {
            // Starting in the choosing state makes UpdateOrientation spin the ship and
            // UpdateCamera use the fixed menu offset.
            mPlayerState = PlayerStates.MainMenu_Choosing;
            mInputHandler = new InputHandler(newPlayerIndex);
            mCamera = new Camera();
            mShip = new Ship();
            myActions = new ControlActions();
            // An aspect ratio of 1.0 is used until SetViewport rebuilds the projection with the
            // real viewport ratio; the field of view is 60 degrees, near plane 0.1, far plane
            // 16000.
            mCamera.mProjectionMatrix = Matrix.CreatePerspectiveFieldOfView(
                                                MathHelper.ToRadians(60.0f),
                                                1.0f,
                                                0.1f, 16000.0f);
            // This is built before ResetPlayer moves ship and camera, and nothing else in this
            // class rebuilds the view matrix.
            mCamera.mViewMatrix = Matrix.CreateLookAt(mCamera.mPosition, mShip.GetPosition(), new Vector3(0, 1, 0));
            // Must follow the input handler's creation, because ResetPlayer picks the spawn height
            // from GetPlayerIndex.
            ResetPlayer();
        }




        public void UpdateShip(float deltaTime)
        {
            // The ship receives the current state before any of its updates run this frame.
            mShip.SetPlayerState(mPlayerState);
            UpdateOrientation(deltaTime);
            if (mPlayerState == PlayerStates.PlayingGame_Alive)
            {
                
                // Only a living ship moves here; bullets and ribbon below keep advancing in every
                // state, so shots already fired continue after death.
                mShip.UpdateVelocity(deltaTime);
            }
            UpdateBullets(deltaTime);
            UpdateRibbon(deltaTime);

            

            
        }


        public void UpdateInput()
        {
            mInputHandler.Update();

            if (mPlayerState == PlayerStates.PlayingGame_Dead)
            {
                // Dead players get no thrust or steering, whatever the pad reports.
                myActions.mBoostAmount = 0.0f;
                myActions.mBrakeAmount = 0.0f;
                myActions.mIncreasePitch = 0.0f;
                myActions.mIncreaseRoll = 0.0f;
                myActions.mIncreaseYaw = 0.0f;
            }
            else
            {
                UpdateControlActions();
            }

        }

        public void UpdateControlActions()
        {
            if (controlOptions == 0)
            {


                myActions.mBoostAmount = mInputHandler.GetRightTrigger();
                myActions.mBrakeAmount = mInputHandler.GetLeftTrigger();
                if (mInverted == true)
                {
                    // With inversion on, stick Y passes through unchanged: pushing up at 0.5 gives
                    // pitch 0.5, and with inversion off the same push gives -0.5.
                    myActions.mIncreasePitch = 1.0f * mInputHandler.GetLeftStick().Y;
                }
                else
                {
                    myActions.mIncreasePitch = -1.0f * mInputHandler.GetLeftStick().Y;
                }
                // The right bumper is checked first, so holding both bumpers yaws at -1.
                if (mInputHandler.GetRightBumper())
                {
                    myActions.mIncreaseYaw = -1.0f;
                }
                else if (mInputHandler.GetLeftBumper())
                {
                    myActions.mIncreaseYaw = 1.0f;
                }
                else
                {
                    myActions.mIncreaseYaw = 0.0f;
                }

                myActions.mIncreaseRoll = mInputHandler.GetLeftStick().X;

                // Cleared every call, so the fire action is true only on frames where X is held.
                myActions.mGunFired = false;
                if (mInputHandler.GetX())
                {
                    myActions.mGunFired = true;
                }

            }
            else if (controlOptions == 1)
            {

                myActions.mBoostAmount = mInputHandler.GetRightTrigger();
                myActions.mBrakeAmount = mInputHandler.GetLeftTrigger();
                if (mInverted == true)
                {
                    myActions.mIncreasePitch = 1.0f * mInputHandler.GetLeftStick().Y;
                }
                else
                {
                    myActions.mIncreasePitch = -1.0f * mInputHandler.GetLeftStick().Y;
                }
                if (mInputHandler.GetRightBumper())
                {
                    myActions.mIncreaseRoll = -1.0f;
                }
                else if (mInputHandler.GetLeftBumper())
                {
                    myActions.mIncreaseRoll = 1.0f;
                }
                else
                {
                    myActions.mIncreaseRoll = 0.0f;
                }

                // Stick X is negated, so a full right push of 1.0 gives yaw -1, the same sign the
                // right bumper gives in scheme 0.
                myActions.mIncreaseYaw = mInputHandler.GetLeftStick().X * (-1.0f);


                myActions.mGunFired = false;
                // Only this scheme also clears the ship's own fired flag directly.
                mShip.SetGunFired(false);
                if (mInputHandler.GetX())
                {
                    myActions.mGunFired = true;
                }

            }
        }

        
        
        // GETTERS AND SETTERS

        public bool GetInverted()
        {
            return mInverted;
        }

        public void SetInverted(bool newInverted)
        {
            mInverted = newInverted;
        }

        public void ToggleInversion()
        {
            if (mInverted)
                mInverted = false;
            else
                mInverted = true;
        }

        /// <summary>
        /// Updates the camera in relation to the ship's position in the game
        /// </summary>
        /// <param name="deltaTime">time between current frame and last</param>
        public void UpdateCamera(float deltaTime)
        {
            if (mPlayerState == PlayerStates.PlayingGame_Alive || mPlayerState == PlayerStates.MainMenu_Ready || mPlayerState == PlayerStates.PlayingGame_OutOfBoundsHorizontal)
            {
                // Chase view: the camera sits 40 units back along the ship's forward axis and 10
                // units up along its up axis. With an identity orientation and the ship at the
                // origin, the camera lands at (0, 10, 40).
                mCamera.mPosition = mShip.GetPosition() - (40.0f * mShip.GetOrientation().Forward + -10.0f*mShip.GetOrientation().Up);
            }
            else if(mPlayerState == PlayerStates.MainMenu_Choosing || mPlayerState == PlayerStates.MainMenu_WaitForInitalInput)
            {
                // The menu offset is fixed in world space, so the camera does not turn while the
                // ship spins. Any other state leaves the camera where it was.
                mCamera.mPosition = mShip.GetPosition() + new Vector3(0, 20, -20);
            }
        }

         public void UpdateVelocity(StageLimits stageLimits, float deltaTime)
        {
            // Unlike UpdateShip, this also moves the ship in the ready and horizontal
            // out-of-bounds states.
            if (mPlayerState == PlayerStates.PlayingGame_Alive || mPlayerState == PlayerStates.MainMenu_Ready || mPlayerState == PlayerStates.PlayingGame_OutOfBoundsHorizontal)
            {
                mShip.UpdateVelocity(deltaTime);
            }
        }

         public void UpdateOrientation(float deltaTime)
         {
             if (mPlayerState == PlayerStates.PlayingGame_Alive || mPlayerState == PlayerStates.MainMenu_Ready)
             {
                 // Steering comes from the ControlActions filled by UpdateInput, so input should
                 // be read first to act on this frame's pad state.
                 mShip.UpdateOrientation(deltaTime, myActions);
             }
             else if (mPlayerState == PlayerStates.MainMenu_Choosing)
             {
                 // Spins 0.01 rad about world Y per call and ignores deltaTime, so a full turn
                 // takes about 628 calls, however long those frames are.
                 mShip.IncreaseOrientation(Matrix.CreateFromAxisAngle(new Vector3(0, 1, 0), 0.01f));
             }
         }
         
        /// <summary>
         /// Handles updating the player's ribbon. Determines when to modify the ribbon positioning, or to add a new ribbon
        /// </summary>
        /// <param name="deltaTime"></param>
        public void UpdateRibbon(float deltaTime)
        {

            if (mPlayerState == PlayerStates.PlayingGame_Alive)
            {
                // Counts down one per call while alive. After SetInvincibleTimer(3), the third
                // call brings it to 0, and from then on ResetRibbon runs on every call. A negative
                // value is never decremented and never equals 0, so the ribbon is not reset until
                // the timer is set again.
                if(mInvincibleTimer > 0)
                    mInvincibleTimer--;
            
                if(mInvincibleTimer == 0)
                    mShip.ResetRibbon(deltaTime);
            }

           
            // Existing segments are updated in every state, including dead and menu.
            mShip.UpdateRibbonSegments(deltaTime);

        }

        public void ResetPlayer()
        {
            mShip.SetPosition(new Vector3(0, -10, 0));

            // Each of the four player indices parks its ship at its own height, 100000 times the
            // player number, far above the stage's upper limit of 750.
            if(GetPlayerIndex() == PlayerIndex.One){
                mShip.SetPosition(new Vector3(0, 100000, 0));
            }else if(GetPlayerIndex() == PlayerIndex.Two){
                mShip.SetPosition(new Vector3(0, 200000, 0));
            }else if(GetPlayerIndex() == PlayerIndex.Three){
                mShip.SetPosition(new Vector3(0, 300000, 0));
            }else if(GetPlayerIndex() == PlayerIndex.Four){
                mShip.SetPosition(new Vector3(0, 400000, 0));
            }
            // The camera starts 10 units above the ship and 50 units along +Z.
            mCamera.mPosition = mShip.GetPosition() + new Vector3(0, 10, 50);
            mShip.SetOrientation(Matrix.Identity);
            mShip.SetVelocity(new Vector3(0, 0, 0));
            // Orientation, velocity and ribbon are cleared too, so no motion or trail carries over
            // from before the reset.
            mShip.ResetRibbon();
        }



        public void IncreaseScore()
        {
            mScore++;
        }

        public void IncreaseDeaths()
        {
            mDeaths++;
            // Each death restarts the total wait count from zero.
            mRespawnTotalWaitTime = 0;
        }

        public void DecreaseRespawnTimer()
        {
            // The guard stops the unsigned counter from wrapping to its maximum value below zero.
            if (mRespawnTimer > 0)
            {
                mRespawnTimer--;
            }
        }

        public uint GetRespawnTimer()
        {
            return mRespawnTimer;
        }

        public void ResetRespawnTimer()
        {
            // After a reset, it takes 200 calls to DecreaseRespawnTimer to reach 0.
            mRespawnTimer = 200;
        }

        public void IncreaseTotalRespawnWait()
        {
            mRespawnTotalWaitTime++;
        }

        public uint GetTotalRespawnWaitTime()
        {
            return mRespawnTotalWaitTime;
        }
        
        public Ship GetShip()
        {
            return mShip;
        }

        public PlayerIndex GetPlayerIndex()
        {
            // The index lives in the input handler, set once at construction.
            return mInputHandler.GetPlayerIndex();
        }

        public PlayerStates GetState()
        {
            return mPlayerState;
        }

        public InputHandler GetInputHandler()
        {
            return mInputHandler;
        }

        public Viewport GetViewport()
        {
            return mViewport;
        }

        public Camera GetCamera()
        {
            return mCamera;
        }

        public Vector3 GetPosition()
        {
            return mShip.GetPosition();
        }

        public Matrix GetOrientationMatrix()
        {
            return mShip.GetOrientation();
        }

        public Vector3 GetVelocity()
        {
            return mShip.GetVelocity();
        }

        //ribbon stuff
        public List<RibbonSegment> GetRibbonSegments()
        {
            return mShip.GetRibbonSegments();
        }

        public ShipType GetShipType()
        {
            return mShipType;
        }

        public bool GetIfRibbonOn()
        {
            return mShip.GetIsRibbonOn();
        }

        public uint GetScore()
        {
            return mScore;
        }

        public bool GetIsFiring()
        {
            return mShip.GetIsFiring();
        }

        public void SetState(PlayerStates newPlayerState)
        {
            mPlayerState = newPlayerState;
        }

        public void SetViewport(Viewport newPlayerViewport)
        {
            mViewport = newPlayerViewport;
            // The projection is rebuilt with the new viewport's aspect ratio; for example, a 640
            // by 360 split-screen pane gives about 1.78.
            mCamera.mProjectionMatrix = Matrix.CreatePerspectiveFieldOfView(
                                                MathHelper.ToRadians(60.0f),
                                                mViewport.AspectRatio,
                                                0.1f, 16000.0f);
        }

        public void SetShipType(ShipType newPlayerType)
        {
            mShipType = newPlayerType;
        }

        public void UpdateBullets(float deltaTime)
        {
            // Bullets read the fire flag from the same actions that UpdateInput fills.
            mShip.UpdateBullets(deltaTime, myActions);
        }

        public List<Bullet> GetBullets()
        {
            return mShip.GetBullets();
        }

        public int GetInvincibleTimer()
        {
            return mInvincibleTimer;
        }

        public void SetInvincibleTimer(int newInvincibleTimer)
        {
            // Read and counted down by UpdateRibbon while the player is alive.
            mInvincibleTimer = newInvincibleTimer;
        }

      
       
    }
}
