/*
 * Runs the title and lobby menus before a match. Update steps either the title screen, where a
 * join press moves on to the join screen, or the join screen, where up to four local players join,
 * cycle through five ships, ready up and start. Draw follows the same choice: it paints the title
 * image, or the controls image once everyone is ready and Start is held, or each player's viewport
 * with a background, a 3D view and overlay icons. Per-player progress lives in each Player's state
 * (waiting, choosing, ready), and every check here reads those states instead of keeping its own
 * copy. Starting builds a new PlayingGame_GameState, gives each ready player a new ship object,
 * and stores the new state in gameStateSwitch.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;


using TronGame.Classes.Game_State_Manager_Classes;
using TronGame.Classes.Player_Classes;
using TronGame.Classes.Stage_Classes;

namespace TronGame.Classes.Game_State_Manager_Classes
{
    /// <summary>
    /// The players, sprite batch, graphics, content manager and song manager used here come from
    /// Basic_GameState. This class only holds the menu's own screen, timers and assets.
    /// </summary>
    class MainMenu_GameState : Basic_GameState
    {

        //
        //Variables
        //
        private enum MainMenuState
        {
            /// <summary>
            /// This is the first member, so a new instance starts on the title screen, because
            /// mainMenuState defaults to it.
            /// </summary>
            StartScreen,
            PlayerJoinScreen,
            LevelSelectScreen
        }
        /// <summary>
        /// Update and Draw both branch on this field. Only StartScreen and PlayerJoinScreen have
        /// branches, so any other value makes both of them do nothing.
        /// </summary>
        private MainMenuState mainMenuState;
        /// <summary>
        /// Counts updates spent on the join screen, up to 61. It is reset whenever the menu enters
        /// either screen, so ship selection always waits again after a fresh join.
        /// </summary>
        private int mSwitchTimer;

        /// <summary>
        /// The stage bounds given to ready players' ships so they can move in place.
        /// SetUpTitleScreen fills in the radius and height limits, and ShipSelection re-centres
        /// them on each player every update.
        /// </summary>
        private StageLimits readyZoneStageLimits;

        private Texture2D startScreen_Texture;
        private Texture2D charSelect_Texture;
        private Texture2D leftArrow_Texture;
        private Texture2D rightArrow_Texture;
        private Texture2D pressToJoin_Texture;
        private Texture2D selectAJet_Texture;
        private Texture2D pressX_TextureNotInverted;
        private Texture2D pressX_TextureInverted;

        private Song introMenuSong;
        private Song menuSong;

        /// <summary>
        /// Indexed by (int)ShipType, with one slot for each of the five ships loaded in
        /// LoadSpecificContent.
        /// </summary>
        private Texture2D[] shipStats_Texture = new Texture2D[5];

        private Texture2D controlScreen_Texture;


        /// <summary>
        /// A per-player cooldown, counted in ShipSelection calls, that limits how fast a held stick
        /// cycles ships.
        /// </summary>
        int[] shipSwitchWaitTime = new int[4];

        /// <summary>
        /// Voice clips indexed by (int)ShipType. A clip plays when its ship is locked in.
        /// </summary>
        SoundEffect[] shipSelected_SoundEffect = new SoundEffect[5];

        /// <summary>
        /// Recomputed on each update while every joined player is ready. It is true when at least
        /// one ready player is pressing Start on their own pad, or when Enter is down on the
        /// keyboard.
        /// </summary>
        bool startGame;
        /// <summary>
        /// Set only by Draw, the first time it shows the controls image, and never cleared in this
        /// class. Once it is true, any later Start press by an all-ready lobby begins the match in
        /// the same update.
        /// </summary>
        bool ControlScreenDrawn;


        //
        //Functions
        //

        public MainMenu_GameState()
        {
        }

        public override void Update( float deltaTime)
        {
            // The song manager advances on every update, whichever menu screen is active.
            mSongManager.Update();

            if (mainMenuState == MainMenuState.StartScreen)
            {
                // The screens are exclusive: only one handler runs per update.
                StartScreen();
            }
            else if (mainMenuState == MainMenuState.PlayerJoinScreen)
            {
                PlayerJoiningScreen(deltaTime);
            }
        }

        public override void Draw(bool IsRunningSlowly)
        {
            if (mainMenuState == MainMenuState.StartScreen)
            {
                // Starts a sprite batch with alpha blending for the 2D title image. The device
                // states below are then put back so later 3D drawing is not left with sprite-batch
                // settings.
                mSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, SamplerState.LinearWrap, DepthStencilState.None, RasterizerState.CullCounterClockwise);

                mSpriteBatch.Draw(startScreen_Texture, new Vector2(0.0f, 0.0f), Color.White);

                mSpriteBatch.End();

                mGraphics.GraphicsDevice.BlendState = BlendState.Opaque;
                mGraphics.GraphicsDevice.DepthStencilState = DepthStencilState.Default;
                mGraphics.GraphicsDevice.SamplerStates[0] = SamplerState.LinearWrap;
            }
            else if (mainMenuState == MainMenuState.PlayerJoinScreen)
            {
                // Update sets startGame before Draw runs, so the first frame where it is true
                // shows the controls image and sets ControlScreenDrawn. The match can then start
                // on the next update if Start is still held.
                if (CheckIfAllPlayersAreReady() == true && startGame == true)
                {
                    //ControlScreen
                    if( ControlScreenDrawn == false)
                    {
                        ControlScreenDrawn = true;
                    }
                    // Each per-player viewport was left active by earlier frames, so the full
                    // window is selected before the controls image is drawn at the origin.
                    mGraphics.GraphicsDevice.Viewport = mFullWindowViewport;

                    mSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, SamplerState.LinearWrap, DepthStencilState.None, RasterizerState.CullCounterClockwise);

                    mSpriteBatch.Draw(controlScreen_Texture, new Vector2(0.0f, 0.0f), Color.White);

                    mSpriteBatch.End();
                }
                else
                {
                    // The order matters: the background goes first, the 3D ships are drawn over
                    // it, and the icons come last so they sit on top of the ships.
                    DrawViewportBackground();
                    DrawPlayerViewports(EffectTechniques.Color);
                    DrawViewportIcons();
                }
            }         
            
        }

        public override void LoadSpecificContent()
        {
            // Content paths are relative to the content manager's root. Any missing asset makes
            // Load throw, so the menu cannot run without all of them.
            startScreen_Texture = mContentManager.Load<Texture2D>("GUI\\Title");
            charSelect_Texture = mContentManager.Load<Texture2D>("GUI\\CharacterSelect2");
            leftArrow_Texture = mContentManager.Load<Texture2D>( "GUI\\LeftArrow");
            rightArrow_Texture = mContentManager.Load<Texture2D>("GUI\\RightArrow");
            pressToJoin_Texture = mContentManager.Load<Texture2D>("GUI\\PressAToJoin");
            selectAJet_Texture = mContentManager.Load<Texture2D>("GUI\\SelectAJet");
            controlScreen_Texture = mContentManager.Load<Texture2D>("GUI\\Controls");

            pressX_TextureNotInverted = mContentManager.Load<Texture2D>("GUI\\PressXNonInverted");
            pressX_TextureInverted = mContentManager.Load<Texture2D>("GUI\\PressXInverted");

            // Casting ShipType to int makes each array slot match its ship. This stays correct
            // only while these five values are 0 to 4.
            shipStats_Texture[(int)ShipType.Virus] = mContentManager.Load<Texture2D>("GUI\\virusStats");
            shipStats_Texture[(int)ShipType.BlackGuard] = mContentManager.Load<Texture2D>("GUI\\blackguardStats");
            shipStats_Texture[(int)ShipType.Iso] = mContentManager.Load<Texture2D>("GUI\\isoStats");
            shipStats_Texture[(int)ShipType.Tron] = mContentManager.Load<Texture2D>("GUI\\tronStats");
            shipStats_Texture[(int)ShipType.Clu] = mContentManager.Load<Texture2D>("GUI\\cluStats");

            introMenuSong = mContentManager.Load<Song>("Audio\\Music\\MenuIntro");
            menuSong = mContentManager.Load<Song>("Audio\\Music\\MenuRepeat");
            // The intro song is added before the repeating menu song, with false for the intro and
            // true for the repeating song.
            mSongManager.AddSong(introMenuSong, false);
            mSongManager.AddSong(menuSong, true);

            shipSelected_SoundEffect[(int)ShipType.Virus] = mContentManager.Load<SoundEffect>("Audio\\Sound Effects\\VO\\virus10");
            shipSelected_SoundEffect[(int)ShipType.BlackGuard] = mContentManager.Load<SoundEffect>("Audio\\Sound Effects\\VO\\blackGuard3");
            shipSelected_SoundEffect[(int)ShipType.Iso] = mContentManager.Load<SoundEffect>("Audio\\Sound Effects\\VO\\iso8");
            shipSelected_SoundEffect[(int)ShipType.Tron] = mContentManager.Load<SoundEffect>("Audio\\Sound Effects\\VO\\tron6");
            shipSelected_SoundEffect[(int)ShipType.Clu] = mContentManager.Load<SoundEffect>("Audio\\Sound Effects\\VO\\clu4");
        }

        /// <summary>
        /// Nothing is released here, so the loaded textures, songs and sounds are not released by
        /// this class.
        /// </summary>
        public override void UnloadSpecificContent()
        { }

        //
        //NON BASIC FUNCTIONS
        //
        public void DrawViewportBackground()
        {
            // Draws into the first four players' viewports, one sprite batch per viewport. Because
            // the Rectangle is relative to the active viewport, the image stretches to each
            // player's own screen area.
            for (int x = 0; x < 4; ++x)
            {
                mGraphics.GraphicsDevice.Viewport = mLocalPlayers[x].GetViewport();

                mSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, SamplerState.LinearWrap, DepthStencilState.None, RasterizerState.CullCounterClockwise);

                //draw the character select background over the player's viewport
                mSpriteBatch.Draw(charSelect_Texture, new Rectangle(0, 0, mLocalPlayers[x].GetViewport().Width, mLocalPlayers[x].GetViewport().Height), Color.White);

                mSpriteBatch.End();
            }

            // Puts back opaque blending, default depth testing and the sampler, because
            // SpriteBatch changes them and DrawPlayerViewports draws 3D right after this.
            mGraphics.GraphicsDevice.BlendState = BlendState.Opaque;
            mGraphics.GraphicsDevice.DepthStencilState = DepthStencilState.Default;
            mGraphics.GraphicsDevice.SamplerStates[0] = SamplerState.LinearWrap;
        }

        public void DrawViewportIcons()
        {
            // Draws each player's overlay in that player's own viewport. Which icons appear
            // depends only on that player's state.
            for (int x = 0; x < 4; ++x)
            {
                mGraphics.GraphicsDevice.Viewport = mLocalPlayers[x].GetViewport();

                mSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, SamplerState.LinearWrap, DepthStencilState.None, RasterizerState.CullCounterClockwise);

                //draw the scroll button
                if (mLocalPlayers[x].GetState() == PlayerStates.MainMenu_Choosing)
                {
                    // Positions are fractions of the viewport. In a 640x360 viewport the left
                    // arrow is drawn at (32, 180) with size 64x36, and the right arrow at (544,
                    // 180).
                    mSpriteBatch.Draw(leftArrow_Texture, new Rectangle((int)(mLocalPlayers[x].GetViewport().Width * 0.05), mLocalPlayers[x].GetViewport().Height / 2, (int)(mLocalPlayers[x].GetViewport().Width * 0.1), (int)(mLocalPlayers[x].GetViewport().Height * 0.1)), Color.White);

                    mSpriteBatch.Draw(rightArrow_Texture, new Rectangle((int)(mLocalPlayers[x].GetViewport().Width * .85), mLocalPlayers[x].GetViewport().Height / 2, (int)(mLocalPlayers[x].GetViewport().Width * 0.1), (int)(mLocalPlayers[x].GetViewport().Height * 0.1)), Color.White);

                    // The two press-X images swap with the player's inversion flag. Both are
                    // centred horizontally, placed at 80% of the height, and drawn at 70% of their
                    // texture size.
                    if (mLocalPlayers[x].GetInverted() == true)
                    {
                        mSpriteBatch.Draw(pressX_TextureNotInverted, new Rectangle((int)(mLocalPlayers[x].GetViewport().Width / 2 - pressX_TextureNotInverted.Width * .7f / 2), (int)(mLocalPlayers[x].GetViewport().Height * .8), (int)(pressX_TextureNotInverted.Width * 0.7f), (int)(pressX_TextureNotInverted.Height * 0.7f)), Color.White);
                    }
                    else
                    {
                        mSpriteBatch.Draw(pressX_TextureInverted, new Rectangle((int)(mLocalPlayers[x].GetViewport().Width / 2 - pressX_TextureInverted.Width * .7f / 2), (int)(mLocalPlayers[x].GetViewport().Height * .8), (int)(pressX_TextureInverted.Width * 0.7f), (int)(pressX_TextureInverted.Height * 0.7)), Color.White);
                    }

                }
                else if (mLocalPlayers[x].GetState() == PlayerStates.MainMenu_WaitForInitalInput)
                {
                    // A player who has not joined sees only the join prompt: centred horizontally,
                    // its top at mid-height, and scaled to 70%.
                    mSpriteBatch.Draw(pressToJoin_Texture, new Rectangle((int)(mLocalPlayers[x].GetViewport().Width / 2 - pressToJoin_Texture.Width * .7f / 2), (mLocalPlayers[x].GetViewport().Height / 2), (int)(pressToJoin_Texture.Width * 0.7f), (int)(pressToJoin_Texture.Height * 0.7f)), Color.White);
                }

                if (mLocalPlayers[x].GetState() == PlayerStates.MainMenu_Choosing || mLocalPlayers[x].GetState() == PlayerStates.MainMenu_Ready)
                {
                    // The stats panel sits against the top right. For example, a 400x300 texture
                    // is drawn 220x105 at x = viewport width − 220, y = 0.
                    mSpriteBatch.Draw(shipStats_Texture[(int)mLocalPlayers[x].GetShipType()], new Rectangle((int)(mLocalPlayers[x].GetViewport().Width - shipStats_Texture[(int)mLocalPlayers[x].GetShipType()].Width * 0.55f), (int)(mLocalPlayers[x].GetViewport().Height * 0f), (int)(shipStats_Texture[(int)mLocalPlayers[x].GetShipType()].Width * 0.55f), (int)(shipStats_Texture[(int)mLocalPlayers[x].GetShipType()].Height * 0.35f)), Color.White);


                }

                mSpriteBatch.End();
            }

            mGraphics.GraphicsDevice.BlendState = BlendState.Opaque;
            mGraphics.GraphicsDevice.DepthStencilState = DepthStencilState.Default;
            mGraphics.GraphicsDevice.SamplerStates[0] = SamplerState.LinearWrap;
        }

        /// <summary>
        /// Must run before ready players move in ShipSelection, because the radius and height
        /// limits are set only here. The centre is filled in each update instead.
        /// </summary>
        public void SetUpTitleScreen()
        {
            readyZoneStageLimits.stageRadius = 1000.0f;
            readyZoneStageLimits.stageLowerLimit = -1000.0f;
            readyZoneStageLimits.stageUpperLimit = 1000.0f;
        }

        private void StartScreen()
        {
            // The same join press that leaves the title screen also joins that player, because
            // CheckForInitialPlayerInput changes player states as it checks.
            if (CheckForInitialPlayerInput() == true)
            {
                // Entering the join screen clears every ship-switch cooldown and the selection
                // delay, so each lobby starts with the same waiting period.
                mainMenuState = MainMenuState.PlayerJoinScreen;
                shipSwitchWaitTime[0] = 0;
                shipSwitchWaitTime[1] = 0;
                shipSwitchWaitTime[2] = 0;
                shipSwitchWaitTime[3] = 0;
                mSwitchTimer = 0;
            }
        }

        private void PlayerJoiningScreen(float deltaTime)
        {
            // Lets more players join at any time on this screen. The return value is ignored, and
            // players who have already joined are left untouched.
            CheckForInitialPlayerInput();
            // For the first 61 updates on this screen ShipSelection is skipped, so no A, B, X or
            // stick input is read for selection. During that time players can still join and their
            // cameras still update.
            if( mSwitchTimer > 60)
            {
                ShipSelection( deltaTime);
            }
            else
            {
                mSwitchTimer++;
            }

            // Cameras update for every player, but orientation is updated here only for choosing
            // players. After the delay, ShipSelection also updates every player's orientation.
            for (int x = 0; x < mLocalPlayers.Count; ++x)
            {
                mLocalPlayers[x].UpdateCamera(deltaTime);
                if ( mLocalPlayers[x].GetState() == PlayerStates.MainMenu_Choosing)
                {
                    mLocalPlayers[x].UpdateOrientation(deltaTime);
                }
            }

            // True also when nobody has joined. In that case no player is Ready, so startGame
            // stays false and nothing starts.
            if (CheckIfAllPlayersAreReady() == true)
            {
                startGame = false;
                for (int x = 0; x < 4; ++x)
                {
                    if (mLocalPlayers[x].GetState() == PlayerStates.MainMenu_Ready)
                    {
                        // Only ready players' Start buttons are checked, each on that player's own
                        // pad. Enter is a shared keyboard key, so one Enter press counts for
                        // whichever ready player is checked.
                        if (!(GamePad.GetState(mLocalPlayers[x].GetPlayerIndex()).Buttons.Start == ButtonState.Pressed ||
                             Keyboard.GetState().IsKeyDown(Keys.Enter)))
                        { continue;}
                        else 
                        {
                            startGame = true;
                        }
                    }
                }

                // Both flags are needed. The first update with Start held only lets Draw show the
                // controls. The match starts on a later update once ControlScreenDrawn is true and
                // Start or Enter is still down.
                if( startGame == true && ControlScreenDrawn == true)
                {
                    long disappear = 1500000000;
                    // let the show sleep a bit
                    for (long l = 0; l < disappear; l++)
                    {}

                    PlayingGame_GameState newGameState = new PlayingGame_GameState();
                    newGameState.SetUpGameState(this);

                    // At this point every joined player is Ready, so the count of non-waiting
                    // players equals the number of players entering the match.
                    SetupViewports( GetNumberOfPlayers());
                    for (int x = 0; x < 4; ++x)
                    {
                        if (mLocalPlayers[x].GetState() == PlayerStates.MainMenu_Ready)
                        {
                            // Holding the right trigger together with Y, or the minus key, while
                            // the match starts turns dangerZoneMode on for the whole match, not
                            // only for that player.
                            if( (mLocalPlayers[x].GetInputHandler().GetRightTrigger() != 0f && mLocalPlayers[x].GetInputHandler().GetY()) || Keyboard.GetState().IsKeyDown(Keys.OemMinus) == true)
                            {
                                newGameState.dangerZoneMode = true;
                            }
                            // Each ready player is moved into play and given a new ship object of
                            // the chosen type, built with that player's pad index. Players who
                            // never joined are left in the waiting state.
                            mLocalPlayers[x].SetState(PlayerStates.PlayingGame_Alive);
                            mLocalPlayers[x].mShip.SetPosition(new Vector3(0.0f, 0.0f, 0.0f));
                            if (mLocalPlayers[x].GetShipType() == ShipType.Virus)
                            {
                                mLocalPlayers[x].mShip = new Player_Classes.Ship_Componets.VirusShip(mLocalPlayers[x].GetPlayerIndex());
                            }
                            else if (mLocalPlayers[x].GetShipType() == ShipType.Iso)
                            {
                                mLocalPlayers[x].mShip = new Player_Classes.Ship_Componets.IsoShip(mLocalPlayers[x].GetPlayerIndex());
                            }
                            else if (mLocalPlayers[x].GetShipType() == ShipType.BlackGuard)
                            {
                                mLocalPlayers[x].mShip = new Player_Classes.Ship_Componets.BlackGuardShip(mLocalPlayers[x].GetPlayerIndex());
                            }
                            else if (mLocalPlayers[x].GetShipType() == ShipType.Tron)
                            {
                                mLocalPlayers[x].mShip = new Player_Classes.Ship_Componets.TronShip(mLocalPlayers[x].GetPlayerIndex());
                            }
                            else if (mLocalPlayers[x].GetShipType() == ShipType.Clu)
                            {
                                mLocalPlayers[x].mShip = new Player_Classes.Ship_Componets.CluShip(mLocalPlayers[x].GetPlayerIndex());
                            }
                            else if( mLocalPlayers[x].GetShipType() == ShipType.DataWraith)
                            {
                                mLocalPlayers[x].mShip = new Player_Classes.Ship_Componets.DataWraithShip( mLocalPlayers[x].GetPlayerIndex() );
                            }
                        }
                    }


                    // Runs only after every ready player has the PlayingGame_Alive state and a new
                    // ship object.
                    newGameState.SpawnPlayers();
                    // Setting gameStateSwitch is how this state names its successor. Nothing in
                    // this class reads it back.
                    gameStateSwitch = newGameState;
                }

            }



        }

        /// <summary>
        /// Checks each of the four pads for A, and also accepts Space for player one only. A newly
        /// joining player starts choosing with a default ship of their own: One gets Virus, Two
        /// BlackGuard, Three Iso, Four Tron.
        /// </summary>
        private bool CheckForInitialPlayerInput()
        {
            bool playerHasJoined = false;

            GamePadState g = GamePad.GetState(PlayerIndex.One);
            GamePadButtons b = g.Buttons;
            if (b.A == ButtonState.Pressed || Keyboard.GetState().IsKeyDown(Keys.Space))
            {
                if (CheckIfPlayerHasJoined(PlayerIndex.One) == false)
                {
                    GetPlayer(PlayerIndex.One).SetState(PlayerStates.MainMenu_Choosing);
                    // Button flags are reset on join, so the press that joined does not also count
                    // as a tap later.
                    GetPlayer(PlayerIndex.One).GetInputHandler().ResetButtonFlags();
                    GetPlayer(PlayerIndex.One).ResetPlayer();
                    GetPlayer(PlayerIndex.One).SetShipType(ShipType.Virus);
                }
                // Set even when this player had already joined, so the result means an A press was
                // seen, not that someone new joined.
                playerHasJoined = true;
            }

            g = GamePad.GetState(PlayerIndex.Two);
            b = g.Buttons;
            if (b.A == ButtonState.Pressed)
            {
                if (CheckIfPlayerHasJoined(PlayerIndex.Two) == false)
                {
                    GetPlayer(PlayerIndex.Two).SetState(PlayerStates.MainMenu_Choosing);
                    GetPlayer(PlayerIndex.Two).GetInputHandler().ResetButtonFlags();
                    GetPlayer(PlayerIndex.Two).ResetPlayer();
                    GetPlayer(PlayerIndex.Two).SetShipType(ShipType.BlackGuard);
                }
                playerHasJoined = true;
            }

            g = GamePad.GetState(PlayerIndex.Three);
            b = g.Buttons;
            if (b.A == ButtonState.Pressed)
            {
                if (CheckIfPlayerHasJoined(PlayerIndex.Three) == false)
                {
                    GetPlayer(PlayerIndex.Three).SetState(PlayerStates.MainMenu_Choosing);
                    GetPlayer(PlayerIndex.Three).GetInputHandler().ResetButtonFlags();
                    GetPlayer(PlayerIndex.Three).ResetPlayer();
                    GetPlayer(PlayerIndex.Three).SetShipType(ShipType.Iso);
                }
                playerHasJoined = true;
            }

            if (GamePad.GetState(PlayerIndex.Four).Buttons.A == ButtonState.Pressed)
            {
                if (CheckIfPlayerHasJoined(PlayerIndex.Four) == false)
                {
                    GetPlayer(PlayerIndex.Four).SetState(PlayerStates.MainMenu_Choosing);
                    GetPlayer(PlayerIndex.Four).GetInputHandler().ResetButtonFlags();
                    GetPlayer(PlayerIndex.Four).ResetPlayer();
                    GetPlayer(PlayerIndex.Four).SetShipType(ShipType.Tron);
                }
                playerHasJoined = true;
            }
            return playerHasJoined;
        }

        private bool CheckIfPlayerHasJoined( PlayerIndex comparablePlayerIndex )
        {
            // Uses the PlayerIndex value as a list index (One is 0, Four is 3). Any state other
            // than waiting counts as joined, including Ready.
            if( mLocalPlayers[(int)comparablePlayerIndex].GetState() != PlayerStates.MainMenu_WaitForInitalInput)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Waiting players are ignored. For example, the states Ready, Wait, Wait, Wait give true,
        /// while Ready, Choosing, Wait, Wait give false.
        /// </summary>
        private bool CheckIfAllPlayersAreReady()
        {
            bool allPlayersAreReady = true;
            for (int x = 0; x < mLocalPlayers.Count; ++x)
            {
                if (mLocalPlayers[x].GetState() == PlayerStates.MainMenu_WaitForInitalInput)
                {continue;}

                else if (mLocalPlayers[x].GetState() == PlayerStates.MainMenu_Ready)
                {continue;}
                
                else {allPlayersAreReady = false;}
            }
            return allPlayersAreReady;
        }

        protected void ShipSelection(float deltaTime)
        {
            // Each player is handled in list order. If two choosing players press A on the same
            // ship in one update, the lower index becomes Ready first, and the other then sees
            // that ship as taken.
            int i = 0;
            for (i = 0; i < mLocalPlayers.Count; ++i)
            {
                mLocalPlayers[i].UpdateInput();
                mLocalPlayers[i].UpdateOrientation(deltaTime);
                // The cooldown is decremented before the stick check. After a switch sets it to
                // 20, the next switch happens 20 calls later, when the decrement brings it back to
                // 0.
                if( shipSwitchWaitTime[i] > 0)
                {
                    shipSwitchWaitTime[i]--;
                }



                InputHandler inputHandler = mLocalPlayers[i].GetInputHandler();

                if (mLocalPlayers[i].GetState() == PlayerStates.MainMenu_Choosing)
                {
                    // A, B, left and right are checked in an else-if chain, so at most one of them
                    // acts per update. Only X is checked separately.
                    if (inputHandler.GetATap())
                    {
                        // Only players who are already ready lock a ship, so several choosing
                        // players may browse the same ship.
                        if (CheckIfShipIsAlreadyTaken(mLocalPlayers[i].GetShipType()) == false)
                        {
                            mLocalPlayers[i].SetState(PlayerStates.MainMenu_Ready);
                            shipSelected_SoundEffect[(int)mLocalPlayers[i].GetShipType()].Play();
                        }
                    }
                    else if (inputHandler.GetBTap())
                    {
                        // B while choosing leaves the lobby, and the player returns to the join
                        // prompt.
                        mLocalPlayers[i].SetState(PlayerStates.MainMenu_WaitForInitalInput);
                        mLocalPlayers[i].ResetPlayer();
                    }
                    else if (inputHandler.GetLeftStick().X < -.5f)
                    {
                        // Pushing the stick left steps forward through Virus, BlackGuard, Iso,
                        // Tron, Clu and then back to Virus.
                        if (shipSwitchWaitTime[i] == 0)
                        {
                            NextShip(mLocalPlayers[i]);
                            shipSwitchWaitTime[i] = 20;
                        }
                    }
                    else if (inputHandler.GetLeftStick().X > .5f)
                    {
                        // Pushing the stick right steps through the same cycle in reverse.
                        if (shipSwitchWaitTime[i] == 0)
                        {
                            PreviousShip(mLocalPlayers[i]);
                            shipSwitchWaitTime[i] = 20;
                        }
                    }


                    if (inputHandler.GetXTap())
                    {
                        mLocalPlayers[i].ToggleInversion();
                    }
                }
                else if (mLocalPlayers[i].GetState() == PlayerStates.MainMenu_Ready)
                {
                    // Re-centring the limits on the player's own position each update keeps a
                    // ready ship inside a 1000-unit zone around where it is.
                    readyZoneStageLimits.stageCenter = mLocalPlayers[i].GetPosition();
                    mLocalPlayers[i].UpdateVelocity(readyZoneStageLimits, deltaTime);
                    if (inputHandler.GetBTap())
                    {
                        // B while ready unlocks the ship and returns to choosing, which frees that
                        // ship for others.
                        mLocalPlayers[i].SetState(PlayerStates.MainMenu_Choosing);
                        mLocalPlayers[i].ResetPlayer();
                    }
                }
            }

            // When all four players are back to waiting, the menu returns to the title screen. The
            // full window viewport is set first, because the title draw does not set one.
            if (GetNumberOfWaitingPlayers() == 4)
            {
                mGraphics.GraphicsDevice.Viewport = mFullWindowViewport;
                mainMenuState = MainMenuState.StartScreen;
                mSwitchTimer = 0;
            }

        }

        /// <summary>
        /// Counts players still at the join prompt. It returns 4 only when nobody has joined.
        /// </summary>
        private int GetNumberOfWaitingPlayers()
        {
            int waitingPlayers = 0;
            for (int x = 0; x < mLocalPlayers.Count; ++x)
            {
                if (mLocalPlayers[x].GetState() == PlayerStates.MainMenu_WaitForInitalInput)
                {waitingPlayers++;}
            }
            return waitingPlayers;
        }

        /// <summary>
        /// Counts every player not at the join prompt, whatever other state they are in.
        /// </summary>
        private int GetNumberOfPlayers()
        {
            int numPlayers = 0;
            for (int x = 0; x < mLocalPlayers.Count; ++x)
            {
                if (mLocalPlayers[x].GetState() == PlayerStates.MainMenu_WaitForInitalInput)
                { continue; }
                else
                 {   numPlayers++;}
            }
            return numPlayers;
        }

        /// <summary>
        /// Any ship type outside the five listed is left unchanged.
        /// </summary>
        protected void NextShip( Player playerReference)
        {
            if (playerReference.GetShipType() == ShipType.Virus)
            {
                playerReference.SetShipType(ShipType.BlackGuard);
            }
            else if (playerReference.GetShipType() == ShipType.BlackGuard)
            {
                playerReference.SetShipType(ShipType.Iso);
            }
            else if (playerReference.GetShipType() == ShipType.Iso)
            {
                playerReference.SetShipType(ShipType.Tron);
            }
            else if (playerReference.GetShipType() == ShipType.Tron)
            {
                playerReference.SetShipType(ShipType.Clu);
            }
            else if (playerReference.GetShipType() == ShipType.Clu)
            {
                playerReference.SetShipType(ShipType.Virus);
            }
        }

        /// <summary>
        /// Exactly the reverse of NextShip, so Virus steps back to Clu.
        /// </summary>
        protected void PreviousShip( Player playerReference)
        {
            if (playerReference.GetShipType() == ShipType.Virus)
            {
                playerReference.SetShipType(ShipType.Clu);
            }
            else if (playerReference.GetShipType() == ShipType.BlackGuard)
            {
                playerReference.SetShipType(ShipType.Virus);
            }
            else if (playerReference.GetShipType() == ShipType.Iso)
            {
                playerReference.SetShipType(ShipType.BlackGuard);
            }
            else if (playerReference.GetShipType() == ShipType.Tron)
            {
                playerReference.SetShipType(ShipType.Iso);
            }
            else if (playerReference.GetShipType() == ShipType.Clu)
            {
                playerReference.SetShipType(ShipType.Tron);
            }
        }




        /// <summary>
        /// Only Ready players count, so the player asking is never counted against itself while
        /// still choosing. Duplicates among choosing players are allowed.
        /// </summary>
        protected bool CheckIfShipIsAlreadyTaken(ShipType playerType)
        {
            bool shipIsAlreadyTaken = false;

            for (int x = 0; x < mLocalPlayers.Count; ++x)
            {
                if (mLocalPlayers[x].GetState() == PlayerStates.MainMenu_Ready && playerType == mLocalPlayers[x].GetShipType())
                {
                    shipIsAlreadyTaken = true;
                }
            }

            return shipIsAlreadyTaken;
        }

    }
}
