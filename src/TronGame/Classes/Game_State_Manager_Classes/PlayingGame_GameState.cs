/*
 * Runs a split-screen match. Each Update advances a scaled match clock, steps every joined player,
 * tests ships against the city model, ribbons and other players' bullets, and plays per-player
 * sounds, then hands over to a results state once the time or score limit is reached. Drawing
 * renders each joined player's view in colour into a shared scene target and as glow that is
 * blurred and fitted into that player's rectangle, merges both with a bloom-combine pass, then
 * adds particles and HUD. SetUpCityShaderMode maps city mesh names to techniques and textures, and
 * LoadSpecificContent must run first because it creates what Update and Draw use.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using TronGame.Classes.Player_Classes;
using TronGame.Classes.Helper_Classes;
using Particle3DSample;

namespace TronGame.Classes.Game_State_Manager_Classes
{
    /// <summary>
    /// mLocalPlayers is indexed from 0 to NUMBER_OF_LOCAL_PLAYERS_IN_GAME - 1 by several loops
    /// here, so it must hold at least four entries even when fewer players have joined. Unjoined
    /// players are told apart only by the MainMenu_WaitForInitalInput state.
    /// </summary>
    class PlayingGame_GameState : Basic_GameState
    {
        // The player list, the viewports and the sound arrays all hold four slots.
        private const int NUMBER_OF_LOCAL_PLAYERS_IN_GAME = 4;

        // ENVIROMENT RELATED
        public Boolean dangerZoneMode;
        /// <summary>
        /// Loaded in LoadSpecificContent and handed to the collision manager there, so the meshes
        /// drawn and the meshes collided against come from one model.
        /// </summary>
        Model mEnvironmentModel;

        private Dictionary<string, Material> mMaterialDictionary = new Dictionary<string, Material>();

        /// <summary>
        /// Texture sets per city material, filled in LoadSpecificContent and bound by
        /// SetUpCityShaderMode. A slot a material has no file for stays null; bridgeEnd, for
        /// example, has no specular texture and is drawn with a technique that takes none.
        /// </summary>
        private Material mBridgeCordLongMaterial = new Material();
        private Material mBridgeCordSmallMaterial = new Material();
        private Material mBridgeEndMaterial = new Material();
        private Material mBridgeEndPillarMaterial = new Material();
        private Material mBridgeFloorMaterial = new Material();
        private Material mBridgePillarMaterial = new Material();
        private Material mBridgeRailMaterial = new Material();
        private Material mBuildingAMaterial = new Material();
        private Material mBuildingBMaterial = new Material();
        private Material mBuildingCMaterial = new Material();
        private Material mBuildingDMaterial = new Material();
        private Material mBuildingEMaterial = new Material();
        private Material mCityFloorGridMaterial = new Material();
        private Material mCityPillarMaterial = new Material();
        private Material mFloatingPillarAMaterial = new Material();
        private Material mFloatingPillarBMaterial = new Material();
        private Material mFloatPillarBeamMaterial = new Material();
        private Material mMountainRangeMaterial = new Material();

        /// <summary>
        /// Name of the mesh handled by the previous SetUpCityShaderMode call. It starts as a name
        /// that matches none of the prefixes tested there, so the first mesh always binds its
        /// textures.
        /// </summary>
        string previousModelMeshName = "Hi";
        // ENDOF ENVIROMENT RELATED

        // MATCH RELATED
        private TimeSpan mMatchTimeLimit = new System.TimeSpan(0, 4, 0);
        /// <summary>
        /// Match time used so far, in ticks of 100 ns, compared against mMatchTimeLimit.Ticks in
        /// Update and subtracted from it for the HUD clock.
        /// </summary>
        private long mCurrentMatchTime = 0;

        /// <summary>
        /// The match ends as soon as GetHighestScore reaches this value. The test runs once per
        /// Update, after all players have been handled.
        /// </summary>
        private int mScoreLimit = 10;
        // ENDOF MATCH RELATED

        // SOUND RELATIONS
        private SoundEffect lightJetIdle;
        /// <summary>
        /// One instance per player slot lets each player's idle loop, gunshot and boost cues be
        /// started and stopped without touching the others. All four arrays are filled in
        /// LoadSpecificContent, and Update and the round end use them without null checks.
        /// </summary>
        private SoundEffectInstance[] lightJetIdleInstance = new SoundEffectInstance[NUMBER_OF_LOCAL_PLAYERS_IN_GAME];
        /// <summary>
        /// Played through SoundEffect.Play rather than an instance, so explosions from several
        /// players in one frame each get their own playback.
        /// </summary>
        private SoundEffect lightJetExplode;
        private SoundEffect lightJetGunsShoot;
        private SoundEffectInstance[] lightJetGunsShootInstance = new SoundEffectInstance[NUMBER_OF_LOCAL_PLAYERS_IN_GAME];
        private SoundEffect lightJetBoostEmpty;
        private SoundEffectInstance[] lightJetBoostEmptyInstance = new SoundEffectInstance[NUMBER_OF_LOCAL_PLAYERS_IN_GAME];
        private SoundEffect lightJetBoostRecharged;
        private SoundEffectInstance[] lightJetBoostRechargedInstance = new SoundEffectInstance[NUMBER_OF_LOCAL_PLAYERS_IN_GAME];
        // ENDOF SOUND RELATED

        // PARTICLE RELATED
        private ParticleSystem shockWaveParticleSystem;
        /// <summary>
        /// Active derezz effects. CreateDerezzExplosion adds entries and UpdateDerezzSystems
        /// removes each once its Update returns false.
        /// </summary>
        private List<Derezz> mDerezzSystems = new List<Derezz>();
        /// <summary>
        /// Both particle arrays are indexed by (int)ShipType. LoadSpecificContent fills only four
        /// slots of each, and the rest stay null.
        /// </summary>
        private ParticleSystem[] mImplode_ParticleSystem = new ParticleSystem[5];
        private ParticleSystem[] mExplode_ParticleSystem = new ParticleSystem[5];

        /// <summary>
        /// Units of accumulated deltaTime between derezz updates; with deltaTime 1 per frame the
        /// derezz list advances on every 20th Update.
        /// </summary>
        float derezzUpdateLimit = 20.0f;
        float currentDerezzUpdateTimer = 0.0f;

        /// <summary>
        /// Same scheme for the song manager: with deltaTime 1 it is updated on every 50th Update.
        /// </summary>
        float soundUpdateLimit = 50.0f;
        float currentSoundUpdateTimer = 0.0f;
        // ENDOF PARTICLE RELATED

        //UI RELATED
        private Texture2D mHealthShellTexture;
        /// <summary>
        /// Its pixel size sets both the score panel rectangle and the x position of the score and
        /// timer text in DrawUI.
        /// </summary>
        private Texture2D mScoreShellTexture;
        private Texture2D mUITargetingReticule;
        private Texture2D mVirusHealthIcon;
        private Texture2D mBlackGuardHealthIcon;
        private Texture2D mIsoHealthIcon;
        private Texture2D mTronHealthIcon;
        private Texture2D mCluHealthIcon;
        private Texture2D mDataWraithHealthIcon;

        private Texture2D miniMapTexture;
        /// <summary>
        /// Edge-of-screen markers that DrawUI draws for opponents outside this player's view. The
        /// texture is chosen by the opponent's ship type.
        /// </summary>
        private Texture2D virusIcon;
        private Texture2D blackGuardIcon;
        private Texture2D isoIcon;
        private Texture2D tronIcon;
        private Texture2D cluIcon;
        //ENDOF UI RELATED

        //GLOW RELATED
        private Texture2D targetTexture;
        /// <summary>
        /// Unlit textured effect shared by every quad drawn in DrawUI. View, Projection and Texture
        /// are overwritten per player before use, so its values only hold for the viewport
        /// currently being drawn.
        /// </summary>
        private BasicEffect targetEffect;

        /// <summary>
        /// Custom effect for the city meshes. SetUpCityShaderMode switches its technique and
        /// textures per mesh, and DrawPlayerViewportCity sets its matrices.
        /// </summary>
        Effect mCityEffect;

        Texture2D skyDomeColorTexture;

        Texture2D simulationSeaColorTexture;
        Texture2D simulationSeaNormalTexture;
        Texture2D simulationSeaSpecularTexture;

        /// <summary>
        /// Bound as GlowTexture for every mesh that has no glow map of its own and is not a light
        /// beam.
        /// </summary>
        Texture2D defaultGlowTexture;

        /// <summary>
        /// Starts false, so the first Update skips environment collisions and the second runs them.
        /// </summary>
        protected bool collisionUpdate = false;
        /// <summary>
        /// Incremented in Update on environment hits that pass its invincibility or collision-type
        /// test.
        /// </summary>
        protected int eHitCount = 0;
        //ENDOF GLOW RELATED

        //DEATH RELATED
        protected Boolean pillarBeam = false;
        //ENDOF DEATH RELATED

        public PlayingGame_GameState()
            : base() { }

        /// <summary>
        /// Allows the game to run logic.
        /// </summary>
        public override void Update(float deltaTime)
        {
            // Create the elapsed time including the timescale scalar.
            TimeSpan elapsedTime = new TimeSpan(0, 0, 0, 0, (int)(deltaTime * 15.0f));
            // One Update advances the match clock by deltaTime * 15 milliseconds, truncated to
            // whole milliseconds. With deltaTime 1 that is 15 ms, or 150,000 ticks. Against the
            // four-minute limit of 2,400,000,000 ticks, the match then ends after 16,000
            // updates. A deltaTime below about 0.067 adds nothing.
            mCurrentMatchTime += elapsedTime.Ticks;

            // Derezz effects are stepped on a slower cadence than the frame. Resetting to zero
            // drops any overshoot: with deltaTime 3 the sum reaches 21 on the seventh Update, the
            // list runs once, and the extra 1 is lost. The call receives only this frame's
            // elapsedTime, not the time accumulated since its last run.
            currentDerezzUpdateTimer += deltaTime;
            if (currentDerezzUpdateTimer >= derezzUpdateLimit)
            {
                UpdateDerezzSystems(elapsedTime);
                currentDerezzUpdateTimer = 0.0f;
            }

            // Song manager cadence, with the same reset-to-zero rule as the derezz timer.
            currentSoundUpdateTimer += deltaTime;
            if (currentSoundUpdateTimer >= soundUpdateLimit)
            {
                mSongManager.Update();
                currentSoundUpdateTimer = 0.0f;
            }

            // Players are handled in list order, and each one is moved and has respawn, sound and
            // collisions resolved before the next player starts.
            for (int i = 0; i < mLocalPlayers.Count; ++i)
            {
                // Update all the local players.
                if (mLocalPlayers[i].GetState() != PlayerStates.MainMenu_WaitForInitalInput)
                {
                    // Update loop
                    UpdatePlayer(i, deltaTime);

                    // Dead players count down once per Update. The timer is unsigned and is tested
                    // for exactly zero right after the decrement, so RespawnPlayer runs on the
                    // Update in which it reaches zero.
                    if (mLocalPlayers[i].GetState() == PlayerStates.PlayingGame_Dead)
                    {
                        // Decrement the respawn timer.
                        mLocalPlayers[i].DecreaseRespawnTimer();
                        // Increment the total wait time during in-game
                        mLocalPlayers[i].IncreaseTotalRespawnWait();
                        if (mLocalPlayers[i].GetRespawnTimer() == 0)
                        {
                            // Time to respawn.
                            RespawnPlayer(mLocalPlayers[i]);
                        }
                    }

                    // The state is read again after the dead branch, so if RespawnPlayer set the
                    // player alive, the sound and collision checks below already run in that same
                    // Update.
                    if (mLocalPlayers[i].GetState() == PlayerStates.PlayingGame_Alive)
                    {
                        // The idle loop restarts whenever it is found stopped. This covers the
                        // first frame alive and every respawn after a death has stopped it.
                        if (lightJetIdleInstance[i].State == SoundState.Stopped)
                            lightJetIdleInstance[i].Play();
                        if (mLocalPlayers[i].GetIsFiring())
                        {
                            // Each player has a single gunshot instance, so one player's shots
                            // never play on top of each other.
                            lightJetGunsShootInstance[i].Play();
                            mLocalPlayers[i].GetShip().SetGunFired(false);
                        }

                        // Both vectors are filled by PlayerEnvironmentCollisionCheck through ref.
                        // On a hit, triangleNormal times 10 is added to the ship's velocity,
                        // moving it along the normal of the surface it struck.
                        Vector3 triangleNormal = new Vector3(0.0f, 0.0f, 0.0f);
                        Vector3 closestPoint = new Vector3(0.0f, 0.0f, 0.0f);
                        // Environment collisions run only on frames where collisionUpdate is true.
                        // The flag flips at the end of every Update, so each player is tested
                        // against the city every other frame.
                        if(collisionUpdate)
                        {
                            Matrix playerShipMatrix = mLocalPlayers[i].GetOrientationMatrix();
                            // Thirty-character buffer passed by ref;
                            // PlayerEnvironmentCollisionCheck fills it with the name of the mesh
                            // that was hit.
                            string collisionObjectName = new string('\0', 30);

                            // A hit kills the player whatever the invincibility timer says: the
                            // death is counted, the state set to Dead and the respawn timer reset.
                            // PlayKillSoundEffects gets ShipType.Iso as its first argument and
                            // false as its last, whereas bullet kills pass the shooter's type and
                            // true.
                            if (mCollisionManager.PlayerEnvironmentCollisionCheck(mLocalPlayers[i], playerShipMatrix, ref triangleNormal, ref closestPoint, ref collisionObjectName))
                            {
                                // eHitCount rises only when the player is not invincible, or when
                                // the mesh hit maps to collision type 6 in ReturnCollisionType,
                                // which is the lightBeam prefix.
                                if (mLocalPlayers[i].GetInvincibleTimer() == 0 || ReturnCollisionType(collisionObjectName) == 6)
                                    eHitCount++;
                                mLocalPlayers[i].IncreaseDeaths();
                                mLocalPlayers[i].SetState(PlayerStates.PlayingGame_Dead);

                                mLocalPlayers[i].ResetRespawnTimer();
                                PlayKillSoundEffects(ShipType.Iso, mLocalPlayers[i].GetShipType(), false);
                                mLocalPlayers[i].mShip.IncreaseVelocity(triangleNormal * 10.0f);
                               
                                // A skyDome hit still kills the player and counts a death above.
                                // Only a hit on anything else ends the ribbon, stops the idle loop
                                // and spawns the derezz explosion. The comparison is exact, so it
                                // relies on the collision check writing just the mesh name into
                                // collisionObjectName.
                                if (string.Compare(collisionObjectName, "skyDome") != 0)
                                {
                                    mLocalPlayers[i].SetState(PlayerStates.PlayingGame_Dead);
                                    mLocalPlayers[i].mShip.EndRibbon();
                                    // Stop the idle sound and play the explosion sound.
                                    lightJetIdleInstance[i].Stop();
                                    lightJetExplode.Play();
                                    CreateDerezzExplosion(mLocalPlayers[i]);
                                }
                            }
                        }

                        // Ribbon and bullet hits are skipped entirely while the invincibility
                        // timer is above zero, unlike the environment check above.
                        if (mLocalPlayers[i].GetInvincibleTimer() == 0)
                        {
                            // not invinable
                            if (PlayerRibbonCollisionCheck(mLocalPlayers[i]))
                            {
                                // On a ribbon hit this block handles only the sound and the derezz
                                // effect. Unlike the environment and bullet paths, it does not
                                // change score, deaths, state or respawn timer itself.
                                lightJetIdleInstance[i].Stop();
                                lightJetExplode.Play();
                                CreateDerezzExplosion(mLocalPlayers[i]);
                            }

                            // Tests this player against every other player's bullets and applies
                            // damage and kills there.
                            BulletCollisions(mLocalPlayers[i]);
                        }
                    }
                }
            }

            // Check if the round has ended.
            if ((mCurrentMatchTime >= mMatchTimeLimit.Ticks) || (GetHighestScore() >= mScoreLimit))
            {
                // The end check comes after the player loop, so hits resolved in this last Update
                // still count toward the results. Either limit is enough: four minutes of scaled
                // match time, or a top score of mScoreLimit.
                Results_GameState resultsGameState = new Results_GameState();
                // SetUpGameState receives this state after the final scores of this Update are in.
                resultsGameState.SetUpGameState(this);
                // Viewports are set to one full view while the sounds are stopped and the song
                // manager is cleaned, then set back to four at the end of the block.
                SetupViewports(1);
                //Stop All Sounds
                for (int i = 0; i < NUMBER_OF_LOCAL_PLAYERS_IN_GAME; ++i)
                {
                    // All four slots are stopped, joined or not. LoadSpecificContent creates
                    // instances for every slot, so none of them is null here.
                    lightJetIdleInstance[i].Stop();
                    lightJetGunsShootInstance[i].Stop();
                    lightJetBoostEmptyInstance[i].Stop();
                    lightJetBoostRechargedInstance[i].Stop();
                }
                mSongManager.Clean();
                // This only assigns gameStateSwitch. The switch itself is carried out by whatever
                // reads that field, and the rest of this Update still runs.
                gameStateSwitch = resultsGameState;
                SetupViewports(NUMBER_OF_LOCAL_PLAYERS_IN_GAME);
            }

            // Toggles the environment-collision frame; the else-if branch is simply the negation
            // of the first test.
            if (collisionUpdate)
                collisionUpdate = false;
            else if (!collisionUpdate)
                collisionUpdate = true;
        }

        /// <summary>
        /// Tests one victim against the bullets of each other player slot. Players are compared by
        /// PlayerIndex, not by list position, so nobody is hit by their own bullets. Indexing
        /// mLocalPlayers[j] up to the constant requires all four slots to exist.
        /// </summary>
        protected void BulletCollisions(Player_Classes.Player playerReference)
        {
            //Cycle through all Players who arent me
            for (int j = 0; j < NUMBER_OF_LOCAL_PLAYERS_IN_GAME; ++j)
            {
                if (playerReference.GetPlayerIndex() != mLocalPlayers[j].GetPlayerIndex())
                {
                    //Player is not me
                    List<Bullet> tempBulletVector = mLocalPlayers[j].GetBullets();
                    for (int k = 0; k < tempBulletVector.Count; ++k)
                    {
                        if (mCollisionManager.PlayerBulletCollisionCheck(playerReference, mBulletModel, tempBulletVector[k]))
                        {
                            // The hit bullet is removed from the list GetBullets returned, and k
                            // is stepped back so the bullet that slid into slot k is still tested.
                            tempBulletVector.RemoveAt(k);
                            --k;
                            // Each hit costs one DecreaseHealth call, and a kill is decided only
                            // by the GetHealth() <= 0 test after it.
                            playerReference.mShip.DecreaseHealth();

                            // Ten particles are added at the victim's position, each with a zero
                            // velocity argument.
                            for (int l = 0; l < 10; ++l)
                            {
                                // Particle arrays are indexed by ship type. Only Virus, Iso,
                                // BlackGuard and Tron get systems at load, so a hit on any other
                                // ship throws no cubes.
                                mExplode_ParticleSystem[(int)playerReference.GetShipType()]?.AddParticle(playerReference.GetPosition(), new Vector3(0.0f, 0.0f, 0.0f));
                            }

                            // On a kill, the shooter mLocalPlayers[j] scores one point, and the
                            // victim's death, Dead state, ribbon end and respawn timer are set
                            // here. The victim's idle slot is picked by (int)PlayerIndex, with One
                            // through Four giving 0 through 3.
                            if (playerReference.mShip.GetHealth() <= 0)
                            {
                                PlayKillSoundEffects(mLocalPlayers[j].GetShipType(), playerReference.GetShipType(), true);

                                mLocalPlayers[j].IncreaseScore();
                                playerReference.IncreaseDeaths();
                                playerReference.SetState(PlayerStates.PlayingGame_Dead);
                                playerReference.mShip.EndRibbon();
                                playerReference.ResetRespawnTimer();
                                lightJetIdleInstance[(int)playerReference.GetPlayerIndex()].Stop();
                                lightJetExplode.Play();

                                CreateDerezzExplosion(playerReference);
                            }
                        }
                    }
                }
            }
        }

        public override void Draw(bool IsRunningSlowly)
        {
            // The per-player glow path (DrawWithViewportGlow) is the one in use;
            // DrawWithWindowGlow is not called from here.
            DrawWithViewportGlow();
        }

        /// <summary>
        /// Renders every joined player's colour view into sceneRenderTarget and glow view into
        /// glowRenderTarget, then blurs the whole glow target once. It lays the blurred glow over
        /// the scene with mClearBlendState, draws the HUD, and copies the scene to the back buffer.
        /// Unlike DrawWithViewportGlow it has no bloom-combine pass and draws no particles.
        /// </summary>
        public void DrawWithWindowGlow()
        {
            mGraphics.GraphicsDevice.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, Color.Black, 10.0f, 0);

            // Run through each player and draw his/her viewport.
            
            mGraphics.GraphicsDevice.SetRenderTarget(sceneRenderTarget);
            // The scene target is cleared to purple, so any area that no viewport covers shows
            // that colour.
            mGraphics.GraphicsDevice.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, Color.Purple, 10.0f, 0);


            mGraphics.GraphicsDevice.SetRenderTarget(glowRenderTarget);
            mGraphics.GraphicsDevice.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, Color.Black, 10.0f, 0);

            for (int i = 0; i < NUMBER_OF_LOCAL_PLAYERS_IN_GAME; ++i)
            {
                if (mLocalPlayers[i].GetState() != PlayerStates.MainMenu_WaitForInitalInput)
                {
                    mGraphics.GraphicsDevice.SetRenderTarget(sceneRenderTarget);
                    mGraphics.GraphicsDevice.BlendState = mRegularBlendState;
                    DrawPlayerViewport(mLocalPlayers[i].GetPlayerIndex(), EffectTechniques.Color);
                    DrawPlayerViewportCity(mLocalPlayers[i].GetPlayerIndex(), EffectTechniques.Color);

                    mGraphics.GraphicsDevice.SetRenderTarget(glowRenderTarget);
                    DrawPlayerViewport(mLocalPlayers[i].GetPlayerIndex(), EffectTechniques.Glow);
                    DrawPlayerViewportCity(mLocalPlayers[i].GetPlayerIndex(), EffectTechniques.Glow);

                    mGraphics.GraphicsDevice.BlendState = mRegularBlendState;
                }
            }

            // Separable Gaussian blur. The horizontal pass samples one texel apart along x (1 /
            // width) into renderTarget2, and the vertical pass one texel apart along y back into
            // renderTarget1. A 1280-pixel-wide target gives a step of 1/1280.
            SetBlurEffectParameters(1.0f / renderTarget1.Width, 0);
            DrawFullscreenQuad(glowRenderTarget, renderTarget2, mGaussianBlurEffect, IntermediateBuffer.BlurredHorizontally);

            SetBlurEffectParameters(0, 1.0f / renderTarget1.Height);
            DrawFullscreenQuad(renderTarget2, renderTarget1, mGaussianBlurEffect, IntermediateBuffer.BlurredBothWays);


            mGraphics.GraphicsDevice.SetRenderTarget(sceneRenderTarget);
            mGraphics.GraphicsDevice.BlendState = mClearBlendState;

            mSpriteBatch.Begin(0, mClearBlendState);
            // The blurred glow is stretched over the full window rectangle on top of the scene.
            mSpriteBatch.Draw(renderTarget1, new Rectangle(0, 0,
                                                          mFullWindowViewport.Width,
                                                          mFullWindowViewport.Height), Color.White);
            mSpriteBatch.End();

            // HUD for each slot. DrawUI returns without drawing for players still waiting to join.
            for (int i = 0; i < NUMBER_OF_LOCAL_PLAYERS_IN_GAME; ++i)
            {
                DrawUI(mLocalPlayers[i]);
            }

           

            //Reset to render the game onto the back buffer
            mGraphics.GraphicsDevice.SetRenderTarget(null);

            mSpriteBatch.Begin();

            // The finished scene is copied unscaled to the back buffer, starting at its top-left
            // corner.
            mSpriteBatch.Draw(sceneRenderTarget, new Vector2(0.0f, 0.0f), Color.White);

            mSpriteBatch.End();
        }

        /// <summary>
        /// For each joined player, the colour view goes into the shared sceneRenderTarget and the
        /// glow view into renderTarget1, which is cleared for that player. Two blur passes follow,
        /// and the blurred image is drawn into the player's rectangle on glowRenderTarget. After
        /// the loop, mBloomCombineEffect merges glow and scene onto the back buffer, and particles
        /// and HUD are drawn over the result so they get no blur.
        /// </summary>
        public void DrawWithViewportGlow()
        {
            // DrawPlayerViewportCity reads mGlowUpdate. At 0 the glow pass leaves the viewport
            // that setting the render target gave, which covers all of renderTarget1, so the city
            // glow fills that target and is later scaled into the player's rectangle.
            mGlowUpdate = 0;

            // Depth is cleared to 1.0, the far plane. MonoGame's desktop OpenGL passes any other
            // clear depth to the driver wrongly, which leaves every later depth test failing.
            mGraphics.GraphicsDevice.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, Color.Black, 1.0f, 0);

            mGraphics.GraphicsDevice.SetRenderTarget(sceneRenderTarget);
            mGraphics.GraphicsDevice.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, Color.Black, 1.0f, 0);

            // glowRenderTarget is cleared once, before the loop. Each player then adds only their
            // own rectangle, so it ends up as a mosaic of all the blurred glow views.
            mGraphics.GraphicsDevice.SetRenderTarget(glowRenderTarget);
            mGraphics.GraphicsDevice.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, Color.Black, 1.0f, 0);

            // Run through each player and draw his/her viewport.
            for (int _playerNumber = 0; _playerNumber < NUMBER_OF_LOCAL_PLAYERS_IN_GAME; ++_playerNumber)
            {
                if (mLocalPlayers[_playerNumber].GetState() != PlayerStates.MainMenu_WaitForInitalInput)
                {
                    mGraphics.GraphicsDevice.SetRenderTarget(null);
                    
                    // In the colour pass DrawPlayerViewportCity sets the player's viewport, so
                    // each view lands in its own part of sceneRenderTarget, which is also cleared
                    // only once.
                    mGraphics.GraphicsDevice.SetRenderTarget(sceneRenderTarget);
                    mGraphics.GraphicsDevice.BlendState = mRegularBlendState;
                    DrawPlayerViewport(mLocalPlayers[_playerNumber].GetPlayerIndex(), EffectTechniques.Color);
                    DrawPlayerViewportCity(mLocalPlayers[_playerNumber].GetPlayerIndex(), EffectTechniques.Color);

                    mGraphics.GraphicsDevice.SetRenderTarget(renderTarget1);
                    // Cleared per player so the previous player's glow does not remain in this
                    // shared intermediate target.
                    mGraphics.GraphicsDevice.Clear(ClearOptions.Target | ClearOptions.DepthBuffer, Color.Black, 1.0f, 0);
                    DrawPlayerViewport(mLocalPlayers[_playerNumber].GetPlayerIndex(), EffectTechniques.Glow);
                    DrawPlayerViewportCity(mLocalPlayers[_playerNumber].GetPlayerIndex(), EffectTechniques.Glow);

                    // The same two-pass blur as in DrawWithWindowGlow, run once per player on that
                    // player's glow image.
                    SetBlurEffectParameters(1.0f / renderTarget1.Width, 0);
                    DrawFullscreenQuad(renderTarget1, renderTarget2, mGaussianBlurEffect, IntermediateBuffer.BlurredHorizontally);

                    SetBlurEffectParameters(0, 1.0f / renderTarget1.Height);
                    DrawFullscreenQuad(renderTarget2, renderTarget1, mGaussianBlurEffect, IntermediateBuffer.BlurredBothWays);

                    mGraphics.GraphicsDevice.SetRenderTarget(glowRenderTarget);
                    // mClearBlendState is set on the device and also passed to SpriteBatch.Begin,
                    // since the sprite batch applies its own blend state when it draws.
                    mGraphics.GraphicsDevice.BlendState = mClearBlendState;

                    mSpriteBatch.Begin(0, mClearBlendState);
                    // The destination is the player's viewport rectangle. With a viewport at X 640
                    // in a 1280-wide window, the full-size glow image is squeezed into the right
                    // half.
                    mSpriteBatch.Draw(renderTarget1, new Rectangle(mLocalPlayers[_playerNumber].GetViewport().X,
                                                                  mLocalPlayers[_playerNumber].GetViewport().Y,
                                                                  mLocalPlayers[_playerNumber].GetViewport().Width,
                                                                  mLocalPlayers[_playerNumber].GetViewport().Height), Color.White);
                    mSpriteBatch.End();
                    mGraphics.GraphicsDevice.BlendState = mRegularBlendState;
                }
            }

            //Reset to render the game onto the back buffer
            mGraphics.GraphicsDevice.SetRenderTarget(null);

            mGraphics.GraphicsDevice.BlendState = mClearBlendState;
            // The scene goes into texture slot 1 while glowRenderTarget is drawn as the quad's own
            // texture, so the combine effect receives both images. The quad is sized to the
            // current device viewport.
            mGraphics.GraphicsDevice.Textures[1] = sceneRenderTarget;

            DrawFullscreenQuad(glowRenderTarget, mGraphics.GraphicsDevice.Viewport.Width, mGraphics.GraphicsDevice.Viewport.Height, mBloomCombineEffect, IntermediateBuffer.FinalResult);

            // Both methods are called for all four slots and skip players still waiting to join.
            for (int j = 0; j < NUMBER_OF_LOCAL_PLAYERS_IN_GAME; ++j)
            {
                DrawParticles(mLocalPlayers[j]);
                DrawUI(mLocalPlayers[j]);
            }

            mGraphics.GraphicsDevice.BlendState = mRegularBlendState;
        }

        /// <summary>
        /// The particle systems are shared and drawn once per viewport, each time with this
        /// player's view and projection, so every player sees all effects from their own camera.
        /// The device viewport is narrowed to the player's rectangle for these draws and reset to
        /// the full window afterwards.
        /// </summary>
        protected void DrawParticles(Player_Classes.Player playerReference)
        {
            if (playerReference.GetState() != PlayerStates.MainMenu_WaitForInitalInput)
            {
                mGraphics.GraphicsDevice.Viewport = playerReference.GetViewport();

                mGraphics.GraphicsDevice.BlendState = mClearBlendState;

                // Set the particle system to use the correct camera.
                shockWaveParticleSystem.SetCamera(playerReference.GetCamera().mViewMatrix, playerReference.GetCamera().mProjectionMatrix);
                // Draw the particle system.
                shockWaveParticleSystem.DrawParticles();

                // Slots 0 to 3 of both arrays are drawn, and SetCamera is called on them without a
                // null check, so those slots must be filled.
                for (uint z = 0; z < 4; ++z)
                {
                    // Set the particle system to use the correct camera.
                    mImplode_ParticleSystem[z].SetCamera(playerReference.GetCamera().mViewMatrix, playerReference.GetCamera().mProjectionMatrix);
                    // Draw the particle system.
                    mImplode_ParticleSystem[z].DrawParticles();
                }

                for (uint x = 0; x < 4; ++x)
                {
                    // Set the particle system to use the correct camera.
                    mExplode_ParticleSystem[x].SetCamera(playerReference.GetCamera().mViewMatrix, playerReference.GetCamera().mProjectionMatrix);
                    // Draw the particle system.
                    mExplode_ParticleSystem[x].DrawParticles();
                }

                mGraphics.GraphicsDevice.BlendState = mRegularBlendState;

                // Reset the graphics device viewport.
                mGraphics.GraphicsDevice.Viewport = mFullWindowViewport;
            }
        }

        /// <summary>
        /// Draws one player's HUD inside that player's viewport. While alive, it shows the health
        /// bar, score panel and time left; while dead or while the respawn timer is nonzero, it
        /// shows the respawn countdown. For living players it then draws, in 3D, the opponent
        /// markers, edge icons for opponents out of view, and the targeting reticle.
        /// </summary>
        protected void DrawUI(Player_Classes.Player playerReference)
        {
            // Draw the HUD if and only if the player is in-game or dead.            
            if (playerReference.GetState() != PlayerStates.MainMenu_WaitForInitalInput)
            {
                mGraphics.GraphicsDevice.Viewport = playerReference.GetViewport();

                float viewportWidth = mGraphics.GraphicsDevice.Viewport.Width;
                float viewportHeight = mGraphics.GraphicsDevice.Viewport.Height;

                // HUD sizes are divided by this value. With three or four joined players each
                // viewport is smaller, so elements are drawn at half size.
                float scalarAmount = 1.0f;
                if (GetNumberOfActivePlayers() > 2)
                {
                    scalarAmount = 2.0f;
                }

                mSpriteBatch.Begin();

                if (playerReference.GetState() == PlayerStates.PlayingGame_Alive)
                {
                    //Draw the HUD
                    // Health Bar
                    float healthPercentage = (float)playerReference.mShip.GetHealth() / playerReference.mShip.GetMaxHealth();
                    // Bar width is 10/scalar plus health fraction * viewport width * 0.3, so a full
                    // bar ends near 0.955 of the width. At a width of 640, half health and scalar
                    // 1, that is 10 + 96 = 106 pixels.
                    mSpriteBatch.Draw(bullet_ColorTexture[(int)playerReference.GetShipType()], new Rectangle((int)(viewportWidth * 0.655f), (int)(viewportHeight * 0.95f), (int)(10.0f / scalarAmount + healthPercentage * viewportWidth * 0.3), (int)(20.0f / scalarAmount)), Color.White);

                    // Health Shell.
                    mSpriteBatch.Draw(mHealthShellTexture, new Rectangle(0, 0, (int)viewportWidth, (int)viewportHeight), Color.White);


                    // Anchored to the top-right corner: x is the viewport width minus the scaled
                    // panel width. At scalar 2, a 400-pixel-wide texture takes the last 200 pixels
                    // of the row.
                    Rectangle playerScoreRectangle = new Rectangle((int)(viewportWidth - mScoreShellTexture.Width / scalarAmount),
                                                              0,
                                                              (int)(mScoreShellTexture.Width / scalarAmount),
                                                              (int)(mScoreShellTexture.Height / scalarAmount));
                    // Score Shell
                    mSpriteBatch.Draw(mScoreShellTexture, playerScoreRectangle, Color.White);

                    // Score
                    mSpriteBatch.DrawString(mTronFont, playerReference.GetScore().ToString(), new Vector2((viewportWidth - mScoreShellTexture.Width / scalarAmount * 0.425f), viewportHeight * 0.045f), Color.White, 0.0f, new Vector2(0.0f, 0.0f), 1.9f / scalarAmount, SpriteEffects.None, 0.0f);

                    string timeLeft;
                    // Time left is the limit minus the elapsed ticks, shown as minutes:seconds
                    // with a leading zero for single-digit seconds, so 2 min 5 s reads 2:05 and 2
                    // min 15 s reads 2:15. Minutes are not padded, and the hours part of the
                    // TimeSpan is not shown.
                    if (new TimeSpan(mMatchTimeLimit.Ticks - mCurrentMatchTime).Seconds > 9)
                    {
                        timeLeft = new TimeSpan(mMatchTimeLimit.Ticks - mCurrentMatchTime).Minutes + ":" + new TimeSpan(mMatchTimeLimit.Ticks - mCurrentMatchTime).Seconds;
                    }
                    else
                    {
                        timeLeft = new TimeSpan(mMatchTimeLimit.Ticks - mCurrentMatchTime).Minutes + ":0" + new TimeSpan(mMatchTimeLimit.Ticks - mCurrentMatchTime).Seconds;
                    }

                    // Timer
                    mSpriteBatch.DrawString(mTronFont, timeLeft, new Vector2((viewportWidth - mScoreShellTexture.Width / scalarAmount * 0.425f), viewportHeight * 0.145f), Color.White, 0.0f, new Vector2(0.0f, 0.0f), 1.9f / scalarAmount, SpriteEffects.None, 0.0f);
                }

                // The countdown is also drawn for a living player while their respawn timer is
                // nonzero.
                if (playerReference.GetState() == PlayerStates.PlayingGame_Dead || playerReference.GetRespawnTimer() != 0)
                {
                    // Player is dead, draw the time till respawn
                    uint respawnCounter = playerReference.GetRespawnTimer();
                    // The respawn timer is shown divided by 10 and truncated: a timer of 35 reads
                    // "Respawn in 3...", and any value below 10 reads 0.
                    String timeTillRespawn = "Respawn in " + (int)(respawnCounter / 10.0f) + "...";

                    // Respawn Timer
                    mSpriteBatch.DrawString(mTronFont, timeTillRespawn, new Vector2((viewportWidth * 0.45f), viewportHeight * 0.45f), Color.White, 0.0f, new Vector2(0.0f, 0.0f), 1.9f / scalarAmount, SpriteEffects.None, 0.0f);
                }

                mSpriteBatch.End();

                // SpriteBatch.End leaves its own render states on the device, so depth, sampler
                // and blend states are set again before the 3D quads below are drawn.
                if (playerReference.GetState() == PlayerStates.PlayingGame_Alive)
                {
                    // draw targeting reticle.
                    mGraphics.GraphicsDevice.DepthStencilState = DepthStencilState.Default;
                    mGraphics.GraphicsDevice.SamplerStates[0] = SamplerState.LinearWrap;
                    mGraphics.GraphicsDevice.BlendState = BlendState.Opaque;

                    mGraphics.GraphicsDevice.BlendState = mClearBlendState;

                    // cycle through all alive players and draw their icons if needed.
                    targetEffect.View = playerReference.GetCamera().mViewMatrix;
                    // targetEffect takes this player's camera, so every quad below is drawn from
                    // their point of view.
                    targetEffect.Projection = playerReference.GetCamera().mProjectionMatrix;
                    targetEffect.Texture = targetTexture;

                    for (int j = 0; j < NUMBER_OF_LOCAL_PLAYERS_IN_GAME; ++j)
                    {
                        // Markers go only to other living players, compared by PlayerIndex.
                        if ((mLocalPlayers[j].GetState() == PlayerStates.PlayingGame_Alive) && (mLocalPlayers[j].GetPlayerIndex() != playerReference.GetPlayerIndex()))
                        {
                            // draw its icon
                            Vector3 lookAway = -(mLocalPlayers[j].GetPosition() - playerReference.GetCamera().mPosition);
                            // lookAway points from the other ship toward this camera and is passed
                            // to Quad together with the camera's up vector. DrawQuad then
                            // translates the result to the other ship's position.
                            lookAway.Normalize();

                            Quad iconQuad = new Quad(Vector3.Zero, lookAway, playerReference.GetCamera().mViewMatrix.Up, (targetTexture.Width / scalarAmount), (targetTexture.Height / scalarAmount));
                            DrawQuad(iconQuad, mLocalPlayers[j].GetPosition());

                            // A zero-size box at the opponent's position turns the frustum test
                            // into a point-in-view test. The edge icon is drawn only when the
                            // opponent is outside this camera's frustum.
                            BoundingFrustum bf = new BoundingFrustum(playerReference.GetCamera().mViewMatrix * playerReference.GetCamera().mProjectionMatrix);
                            BoundingBox bb = new BoundingBox(mLocalPlayers[j].GetPosition(), mLocalPlayers[j].GetPosition());

                            if (!(bf.Intersects(bb)))
                            {
                                //draw icon
                                Vector2 iconPosition = new Vector2(0, 0);

                                Vector3 baseDirection = mLocalPlayers[j].GetPosition() - playerReference.GetPosition();
                                baseDirection.Normalize();
                                // Chooses the screen edge by angle. The acos of the dot product
                                // between the unit direction to the opponent and each of the
                                // ship's Up, Down, Left and Right axes gives an angle from 0 to
                                // pi, and the smallest wins. Up is the default (top, no rotation);
                                // Down gives the bottom and 180 degrees, Left the left edge and
                                // 270, Right the right edge and 90.
                                float closestDirection = (float)(Math.Acos(Vector3.Dot(baseDirection, playerReference.GetOrientationMatrix().Up)));
                                float iconAngle = 0.0f;

                                // Icons are offset by slot in 20-pixel steps. On a 640-wide
                                // viewport, slot 0 sits at x 280 and slot 3 at x 340.
                                iconPosition.X = mGraphics.GraphicsDevice.Viewport.Width / 2 + ((j - 2) * 20.0f);
                                iconPosition.Y = mGraphics.GraphicsDevice.Viewport.Height * 0.1f;

                                if ((float)(Math.Acos(Vector3.Dot(baseDirection, playerReference.GetOrientationMatrix().Down))) < closestDirection)
                                {
                                    closestDirection = (float)(Math.Acos(Vector3.Dot(baseDirection, playerReference.GetOrientationMatrix().Down)));
                                    iconPosition.X = mGraphics.GraphicsDevice.Viewport.Width / 2 + ((j - 2) * 20.0f);
                                    iconPosition.Y = mGraphics.GraphicsDevice.Viewport.Height * 0.9f;
                                    iconAngle = 180.0f;
                                }
                                if ((float)(Math.Acos(Vector3.Dot(baseDirection, playerReference.GetOrientationMatrix().Left))) < closestDirection)
                                {
                                    closestDirection = (float)(Math.Acos(Vector3.Dot(baseDirection, playerReference.GetOrientationMatrix().Left)));
                                    iconPosition.X = mGraphics.GraphicsDevice.Viewport.Width * 0.1f;
                                    iconPosition.Y = mGraphics.GraphicsDevice.Viewport.Height / 2 + ((j - 2) * 20.0f);
                                    iconAngle = 270.0f;
                                }
                                if ((float)(Math.Acos(Vector3.Dot(baseDirection, playerReference.GetOrientationMatrix().Right))) < closestDirection)
                                {
                                    closestDirection = (float)(Math.Acos(Vector3.Dot(baseDirection, playerReference.GetOrientationMatrix().Right)));
                                    iconPosition.X = mGraphics.GraphicsDevice.Viewport.Width * 0.9f;
                                    iconPosition.Y = mGraphics.GraphicsDevice.Viewport.Height / 2 + ((j - 2) * 20.0f);
                                    iconAngle = 90.0f;
                                }

                                //Draw Icons
                                Texture2D playerIconTexture;
                                // The icon follows the opponent's ship type. DataWraith uses the
                                // BlackGuard icon, and any type not listed falls back to the virus
                                // icon.
                                if (mLocalPlayers[j].GetShipType() == ShipType.BlackGuard)
                                    playerIconTexture = blackGuardIcon;
                                else if (mLocalPlayers[j].GetShipType() == ShipType.Clu)
                                    playerIconTexture = cluIcon;
                                else if (mLocalPlayers[j].GetShipType() == ShipType.DataWraith)
                                    playerIconTexture = blackGuardIcon;
                                else if (mLocalPlayers[j].GetShipType() == ShipType.Iso)
                                    playerIconTexture = isoIcon;
                                else if (mLocalPlayers[j].GetShipType() == ShipType.Tron)
                                    playerIconTexture = tronIcon;
                                else if (mLocalPlayers[j].GetShipType() == ShipType.Virus)
                                    playerIconTexture = virusIcon;
                                else
                                    playerIconTexture = virusIcon;

                                mSpriteBatch.Begin();

                                // The rotation turns the icon about its top-left corner, since the
                                // origin passed is (0, 0).
                                mSpriteBatch.Draw(playerIconTexture, new Rectangle((int)iconPosition.X, (int)iconPosition.Y, playerIconTexture.Width, playerIconTexture.Height), new Rectangle(0, 0, playerIconTexture.Width, playerIconTexture.Height), Color.White, MathHelper.ToRadians(iconAngle), new Vector2(0.0f, 0.0f), SpriteEffects.None, 0.0f);

                                mSpriteBatch.End();

                                mGraphics.GraphicsDevice.DepthStencilState = DepthStencilState.Default;
                                mGraphics.GraphicsDevice.SamplerStates[0] = SamplerState.LinearWrap;
                                mGraphics.GraphicsDevice.BlendState = BlendState.Opaque;

                                mGraphics.GraphicsDevice.BlendState = mClearBlendState;
                            }
                        }
                    }

                    // The reticle quad is built along the ship's Backward axis at a tenth of the
                    // texture size, halved again with three or more players. It is drawn 200 units
                    // ahead of the ship along its Forward axis.
                    Quad targetingQuad = new Quad(Vector3.Zero, playerReference.GetOrientationMatrix().Backward, playerReference.GetOrientationMatrix().Up, (mUITargetingReticule.Width / scalarAmount / 10.0f),
                                                   (mUITargetingReticule.Height / scalarAmount / 10.0f));
                    // The texture is switched to the reticle only after the opponent markers,
                    // which were drawn with targetTexture.
                    targetEffect.Texture = mUITargetingReticule;
                    DrawQuad(targetingQuad, playerReference.GetPosition() + (playerReference.GetOrientationMatrix().Forward * 200.0f));
                }

                mGraphics.GraphicsDevice.BlendState = mRegularBlendState;

                mGraphics.GraphicsDevice.Viewport = mFullWindowViewport;
            }
        }

        /// <summary>
        /// Draws the city for one player with the requested technique. Each mesh first passes
        /// through SetUpCityShaderMode, which binds its textures and sets mHasGlowMap and
        /// pillarBeam. In the glow pass only meshes with a glow map are drawn, all with the Glow
        /// technique. Unmatched meshes use their own BasicEffects and mesh.Draw; the rest are drawn
        /// part by part with mCityEffect.
        /// </summary>
        public void DrawPlayerViewportCity(PlayerIndex myPlayerIndex, EffectTechniques myEffectTechnique)
        {
            mCityEffect.GraphicsDevice.DepthStencilState = DepthStencilState.Default;
            Player myPlayer = GetPlayer(myPlayerIndex);

            // Draw the environment for this player.
            // start by obtaining all the environment bone transforms.
            Matrix[] environmentTransforms = new Matrix[mEnvironmentModel.Bones.Count];
            // Absolute bone transforms place each mesh in model space. They are recomputed on
            // every call, so once per player and pass.
            mEnvironmentModel.CopyAbsoluteBoneTransformsTo(environmentTransforms);

            // set the camera position.
            mCityEffect.Parameters["CameraPosition"].SetValue(myPlayer.GetCamera().mPosition);

            // draw all the environment meshes.
            if (myPlayer.GetState() != PlayerStates.MainMenu_WaitForInitalInput)
            {
                // The colour pass always sets the player's viewport; the glow pass does so only
                // when mGlowUpdate is 1.
                if (myEffectTechnique != EffectTechniques.Glow || mGlowUpdate == 1)
                    mGraphics.GraphicsDevice.Viewport = myPlayer.GetViewport();

                foreach (ModelMesh mesh in mEnvironmentModel.Meshes)
                {
                    int ShaderMode = SetUpCityShaderMode(mesh.Name);
                    if (myEffectTechnique == EffectTechniques.Glow)
                    {
                        // -1 matches none of the special cases below, so in the glow pass every
                        // mesh with a glow map goes through the custom effect's Glow technique.
                        ShaderMode = -1;
                        mCityEffect.CurrentTechnique = mCityEffect.Techniques["Glow"];
                    }
                    // The whole city is scaled by 8 and lowered by 100 units, so a model-space
                    // point (10, 0, 0) under an identity bone lands at (80, -100, 0). The product
                    // is the same for every mesh.
                    Matrix worldMatrix = Matrix.Identity * Matrix.CreateScale(8.0f) * Matrix.CreateTranslation(new Vector3(0.0f, -100.0f, 0.0f));

                    mCityEffect.Parameters["World"].SetValue(environmentTransforms[mesh.ParentBone.Index] * worldMatrix);
                    mCityEffect.Parameters["WorldViewProjection"].SetValue(environmentTransforms[mesh.ParentBone.Index] * worldMatrix * myPlayer.GetCamera().mViewMatrix * myPlayer.GetCamera().mProjectionMatrix);
                    // set the vertex and pixel shaders of each mesh part to the shaders declared above.
                    foreach (ModelMeshPart part in mesh.MeshParts)
                    {
                        // mHasGlowMap is the value SetUpCityShaderMode left for the current mesh.
                        // The glow pass draws only meshes where it is true, while the colour pass
                        // draws every part.
                        if ((myEffectTechnique == EffectTechniques.Glow && (mHasGlowMap == true)) || myEffectTechnique == EffectTechniques.Color)
                        {
                            //Draw the basic models separately
                            if (ShaderMode == 0 || ShaderMode == 6)
                            {
                                // Mode 0 and mode 6 meshes go through the model's own
                                // BasicEffects, using mBasicEffect's view and projection rather
                                // than this player's camera matrices. Only mode 0 calls mesh.Draw;
                                // mode 6 sets its effect matrices and moves to the next part.
                                foreach (BasicEffect be in (mesh.Effects))
                                {
                                    //Get the transformation based on skeleton
                                    be.World = environmentTransforms[mesh.ParentBone.Index] * worldMatrix;
                                    if(ShaderMode == 6)
                                    {
                                        // For mode 6 (light beam), a matrix whose Forward is the
                                        // unit vector from the beam toward the player is
                                        // multiplied into the effect's world transform.
                                        Vector3 distance = -(be.World.Translation - myPlayer.GetPosition());
                                        distance.Normalize();
                                        Matrix direction = new Matrix();

                                        direction.Forward = distance;
                                        direction = direction * (environmentTransforms[mesh.ParentBone.Index] * worldMatrix);

                                        be.World = be.World * direction;
                                    }
                                    be.View = mBasicEffect.View;
                                    be.Projection = mBasicEffect.Projection;

                                }

                                if (ShaderMode == 0)
                                    mesh.Draw();
                                continue;
                            }

                            // The sky dome is drawn three times larger and shifted by a hundredth
                            // of the player's position before the world transform. After the scale
                            // by 8, a player at x 1000 moves the dome by 80 units, so it follows
                            // the player only in part.
                            if(ShaderMode == 4)
                            {
                                mCityEffect.Parameters["WorldViewProjection"].SetValue(Matrix.CreateScale(3.0f) * Matrix.CreateTranslation((myPlayer.GetPosition() / 100.0f)) * environmentTransforms[mesh.ParentBone.Index] * worldMatrix * myPlayer.GetCamera().mViewMatrix * myPlayer.GetCamera().mProjectionMatrix);
                            }

                            // Set up vertex streams to be drawn.
                            mGraphics.GraphicsDevice.SetVertexBuffer(part.VertexBuffer);
                            // Set up the indices to be drawn.
                            mGraphics.GraphicsDevice.Indices = part.IndexBuffer;

                            // Set up the shader to be used.
                            mCityEffect.CurrentTechnique.Passes[0].Apply();

                            // Draw the mesh.
                            mGraphics.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, part.VertexOffset, 0,
                                                                           part.NumVertices, part.StartIndex, part.PrimitiveCount);

                            // The plain mesh WorldViewProjection is restored after the draw, so
                            // the next part or mesh does not inherit the dome's scale and offset.
                            if (ShaderMode == 4 || pillarBeam == true)
                                mCityEffect.Parameters["WorldViewProjection"].SetValue(environmentTransforms[mesh.ParentBone.Index] * worldMatrix * myPlayer.GetCamera().mViewMatrix * myPlayer.GetCamera().mProjectionMatrix);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps a mesh name to a shader mode and sets the effect technique and textures for it.
        /// Ambient color is reset on every call, and the default glow texture is bound for every
        /// mesh without a glow map of its own. Material textures are bound only when the name
        /// differs from the previous call, so runs of meshes with the same name reuse what is
        /// already bound.
        /// </summary>
        protected int SetUpCityShaderMode(string modelMeshName)
        {
            // the shader mode to be returned.
            int ShaderMode = 0;
            // Both flags live in fields that DrawPlayerViewportCity reads after this returns, so
            // they are cleared first and only the branches below set them.
            mHasGlowMap = false;
            pillarBeam = false;

            mCityEffect.Parameters["AmbientColor"].SetValue(new Vector3(0, 0, 0));

            // Branch order matters for names that start the same way: bridgeEndPillar is tested
            // before bridgeEnd, since the reverse order would send end-pillar meshes to the
            // bridgeEnd material under a prefix test. The drawing code checks the returned mode
            // only for 0, 4 and 6; all other values share one draw path.
            if (IsPrefixOf("skyDome", modelMeshName))
            {
                ShaderMode = 4;
                mCityEffect.Parameters["AmbientColor"].SetValue(new Vector3(0.2f, 0.2f, 0.2f));

                // For skyDome and similationSea the technique is set only together with the
                // textures. Consecutive meshes of either kind therefore keep whatever technique
                // the previous call left current.
                if (!(IsPrefixOf("skyDome", previousModelMeshName)))
                {
                    mCityEffect.CurrentTechnique = mCityEffect.Techniques["Color"];
                    mCityEffect.Parameters["ColorTexture"].SetValue(skyDomeColorTexture);
                }
            }

            else if (IsPrefixOf("similationSea", modelMeshName))
            {
                ShaderMode = 3;
                if (!(IsPrefixOf("similationSea", previousModelMeshName)))
                {
                    mCityEffect.Parameters["ColorTexture"].SetValue(simulationSeaColorTexture);
                    mCityEffect.CurrentTechnique = mCityEffect.Techniques["ColorNormalSpecular"];
                    mCityEffect.Parameters["ColorTexture"].SetValue(simulationSeaColorTexture);
                    mCityEffect.Parameters["NormalTexture"].SetValue(simulationSeaNormalTexture);
                    mCityEffect.Parameters["SpecularTexture"].SetValue(simulationSeaSpecularTexture);
                }
            }
            else if (IsPrefixOf("bridgeCordLong", modelMeshName))
            {
                // Branches with a glow map set the technique on every call but bind textures only
                // on the first mesh of a run. The cache depends on no other code writing these
                // effect parameters between calls, including across frames and between the colour
                // and glow passes.
                ShaderMode = 5;
                mHasGlowMap = true;
                mCityEffect.CurrentTechnique = mCityEffect.Techniques["ColorGlowEmissiveNormalSpecular"];

                if (!(IsPrefixOf("bridgeCordLong", previousModelMeshName)))
                {
                    mCityEffect.Parameters["ColorTexture"].SetValue(mBridgeCordLongMaterial.mColorTexture);
                    mCityEffect.Parameters["GlowTexture"].SetValue(mBridgeCordLongMaterial.mGlowTexture);
                    mCityEffect.Parameters["EmissiveTexture"].SetValue(mBridgeCordLongMaterial.mEmissiveTexture);
                    mCityEffect.Parameters["NormalTexture"].SetValue(mBridgeCordLongMaterial.mNormalTexture);
                    mCityEffect.Parameters["SpecularTexture"].SetValue(mBridgeCordLongMaterial.mSpecularTexture);
                }
            }
            else if (IsPrefixOf("bridgeCordSmall", modelMeshName))
            {
                ShaderMode = 5;
                mHasGlowMap = true;
                mCityEffect.CurrentTechnique = mCityEffect.Techniques["ColorGlowEmissiveNormalSpecular"];


                if (!(IsPrefixOf("bridgeCordSmall", previousModelMeshName)))
                {
                    mCityEffect.Parameters["ColorTexture"].SetValue(mBridgeCordSmallMaterial.mColorTexture);
                    mCityEffect.Parameters["GlowTexture"].SetValue(mBridgeCordSmallMaterial.mGlowTexture);
                    mCityEffect.Parameters["EmissiveTexture"].SetValue(mBridgeCordSmallMaterial.mEmissiveTexture);
                    mCityEffect.Parameters["NormalTexture"].SetValue(mBridgeCordSmallMaterial.mNormalTexture);
                    mCityEffect.Parameters["SpecularTexture"].SetValue(mBridgeCordSmallMaterial.mSpecularTexture);
                }
            }

            else if (IsPrefixOf("pillarOut", modelMeshName))
            {
                ShaderMode = 1;
                mHasGlowMap = true;
                mCityEffect.CurrentTechnique = mCityEffect.Techniques["ColorGlowEmissiveNormal"];

                if (!(IsPrefixOf("pillarOut", previousModelMeshName)))
                {
                    mCityEffect.Parameters["ColorTexture"].SetValue(mCityPillarMaterial.mColorTexture);
                    mCityEffect.Parameters["GlowTexture"].SetValue(mCityPillarMaterial.mGlowTexture);
                    mCityEffect.Parameters["EmissiveTexture"].SetValue(mCityPillarMaterial.mEmissiveTexture);
                    mCityEffect.Parameters["NormalTexture"].SetValue(mCityPillarMaterial.mNormalTexture);
                }
            }
            else if (IsPrefixOf("bridgePillar", modelMeshName))
            {
                ShaderMode = 1;
                mHasGlowMap = true;
                mCityEffect.CurrentTechnique = mCityEffect.Techniques["ColorGlowEmissiveNormal"];

                if (!(IsPrefixOf("bridgePillar", previousModelMeshName)))
                {
                    mCityEffect.Parameters["ColorTexture"].SetValue(mBridgePillarMaterial.mColorTexture);
                    mCityEffect.Parameters["GlowTexture"].SetValue(mBridgePillarMaterial.mGlowTexture);
                    mCityEffect.Parameters["EmissiveTexture"].SetValue(mBridgePillarMaterial.mEmissiveTexture);
                    mCityEffect.Parameters["NormalTexture"].SetValue(mBridgePillarMaterial.mNormalTexture);
                }
            }

            else if (IsPrefixOf("bridgeEndPillar", modelMeshName))
            {
                ShaderMode = 5;
                mHasGlowMap = true;
                mCityEffect.CurrentTechnique = mCityEffect.Techniques["ColorGlowEmissiveNormal"];

                if (!(IsPrefixOf("bridgeEndPillar", previousModelMeshName)))
                {
                    mCityEffect.Parameters["ColorTexture"].SetValue(mBridgeEndPillarMaterial.mColorTexture);
                    mCityEffect.Parameters["GlowTexture"].SetValue(mBridgeEndPillarMaterial.mGlowTexture);
                    mCityEffect.Parameters["EmissiveTexture"].SetValue(mBridgeEndPillarMaterial.mEmissiveTexture);
                    mCityEffect.Parameters["NormalTexture"].SetValue(mBridgeEndPillarMaterial.mNormalTexture);
                }
            }

            else if (IsPrefixOf("bridgeEnd", modelMeshName))
            {
                ShaderMode = 1;
                mHasGlowMap = true;
                mCityEffect.CurrentTechnique = mCityEffect.Techniques["ColorGlowEmissiveNormal"];

                if (!(IsPrefixOf("bridgeEnd", previousModelMeshName)))
                {
                    mCityEffect.Parameters["ColorTexture"].SetValue(mBridgeEndMaterial.mColorTexture);
                    mCityEffect.Parameters["GlowTexture"].SetValue(mBridgeEndMaterial.mGlowTexture);
                    mCityEffect.Parameters["EmissiveTexture"].SetValue(mBridgeEndMaterial.mEmissiveTexture);
                    mCityEffect.Parameters["NormalTexture"].SetValue(mBridgeEndMaterial.mNormalTexture);
                }
            }

            else if (IsPrefixOf("bridgeFloor", modelMeshName))
            {
                ShaderMode = 2;
                mHasGlowMap = true;
                mCityEffect.CurrentTechnique = mCityEffect.Techniques["ColorGlowEmissiveSpecular"];

                if (!(IsPrefixOf("bridgeFloor", previousModelMeshName)))
                {
                    mCityEffect.Parameters["ColorTexture"].SetValue(mBridgeFloorMaterial.mColorTexture);
                    mCityEffect.Parameters["GlowTexture"].SetValue(mBridgeFloorMaterial.mGlowTexture);
                    mCityEffect.Parameters["EmissiveTexture"].SetValue(mBridgeFloorMaterial.mEmissiveTexture);
                    mCityEffect.Parameters["SpecularTexture"].SetValue(mBridgeFloorMaterial.mSpecularTexture);
                }
            }

            else if (IsPrefixOf("bridgeRail", modelMeshName))
            {
                ShaderMode = 1;
                mHasGlowMap = true;
                mCityEffect.CurrentTechnique = mCityEffect.Techniques["ColorGlowEmissiveNormal"];

                if (!(IsPrefixOf("bridgeRail", previousModelMeshName)))
                {
                    mCityEffect.Parameters["ColorTexture"].SetValue(mBridgeRailMaterial.mColorTexture);
                    mCityEffect.Parameters["GlowTexture"].SetValue(mBridgeRailMaterial.mGlowTexture);
                    mCityEffect.Parameters["EmissiveTexture"].SetValue(mBridgeRailMaterial.mEmissiveTexture);
                    mCityEffect.Parameters["NormalTexture"].SetValue(mBridgeRailMaterial.mNormalTexture);
                }
            }

            else if (IsPrefixOf("buildingA", modelMeshName))
            {
                ShaderMode = 5;
                mHasGlowMap = true;
                mCityEffect.CurrentTechnique = mCityEffect.Techniques["ColorGlowEmissiveNormalSpecular"];

                if (!(IsPrefixOf("buildingA", previousModelMeshName)))
                {
                    mCityEffect.Parameters["ColorTexture"].SetValue(mBuildingAMaterial.mColorTexture);
                    mCityEffect.Parameters["GlowTexture"].SetValue(mBuildingAMaterial.mGlowTexture);
                    mCityEffect.Parameters["EmissiveTexture"].SetValue(mBuildingAMaterial.mEmissiveTexture);
                    mCityEffect.Parameters["NormalTexture"].SetValue(mBuildingAMaterial.mNormalTexture);
                    mCityEffect.Parameters["SpecularTexture"].SetValue(mBuildingAMaterial.mSpecularTexture);
                }
            }

            else if (IsPrefixOf("buildingB", modelMeshName))
            {
                ShaderMode = 5;
                mHasGlowMap = true;
                mCityEffect.CurrentTechnique = mCityEffect.Techniques["ColorGlowEmissiveNormalSpecular"];

                if (!(IsPrefixOf("buildingB", previousModelMeshName)))
                {
                    mCityEffect.Parameters["ColorTexture"].SetValue(mBuildingBMaterial.mColorTexture);
                    mCityEffect.Parameters["GlowTexture"].SetValue(mBuildingBMaterial.mGlowTexture);
                    mCityEffect.Parameters["EmissiveTexture"].SetValue(mBuildingBMaterial.mEmissiveTexture);
                    mCityEffect.Parameters["NormalTexture"].SetValue(mBuildingBMaterial.mNormalTexture);
                    mCityEffect.Parameters["SpecularTexture"].SetValue(mBuildingBMaterial.mSpecularTexture);
                }
            }

            else if (IsPrefixOf("buildingC", modelMeshName))
            {
                ShaderMode = 5;
                mHasGlowMap = true;
                mCityEffect.CurrentTechnique = mCityEffect.Techniques["ColorGlowEmissiveNormalSpecular"];

                if (!(IsPrefixOf("buildingC", previousModelMeshName)))
                {
                    mCityEffect.Parameters["ColorTexture"].SetValue(mBuildingCMaterial.mColorTexture);
                    mCityEffect.Parameters["GlowTexture"].SetValue(mBuildingCMaterial.mGlowTexture);
                    mCityEffect.Parameters["EmissiveTexture"].SetValue(mBuildingCMaterial.mEmissiveTexture);
                    mCityEffect.Parameters["NormalTexture"].SetValue(mBuildingCMaterial.mNormalTexture);
                    mCityEffect.Parameters["SpecularTexture"].SetValue(mBuildingCMaterial.mSpecularTexture);
                }
            }

            else if (IsPrefixOf("buildingD", modelMeshName))
            {
                ShaderMode = 5;
                mHasGlowMap = true;
                mCityEffect.CurrentTechnique = mCityEffect.Techniques["ColorGlowEmissiveNormalSpecular"];

                if (!(IsPrefixOf("buildingD", previousModelMeshName)))
                {
                    mCityEffect.Parameters["ColorTexture"].SetValue(mBuildingDMaterial.mColorTexture);
                    mCityEffect.Parameters["GlowTexture"].SetValue(mBuildingDMaterial.mGlowTexture);
                    mCityEffect.Parameters["EmissiveTexture"].SetValue(mBuildingDMaterial.mEmissiveTexture);
                    mCityEffect.Parameters["NormalTexture"].SetValue(mBuildingDMaterial.mNormalTexture);
                    mCityEffect.Parameters["SpecularTexture"].SetValue(mBuildingDMaterial.mSpecularTexture);
                }
            }

            else if (IsPrefixOf("buildingE", modelMeshName))
            {
                ShaderMode = 5;
                mHasGlowMap = true;
                mCityEffect.CurrentTechnique = mCityEffect.Techniques["ColorGlowEmissiveNormalSpecular"];

                if (!(IsPrefixOf("buildingE", previousModelMeshName)))
                {
                    mCityEffect.Parameters["ColorTexture"].SetValue(mBuildingEMaterial.mColorTexture);
                    mCityEffect.Parameters["GlowTexture"].SetValue(mBuildingEMaterial.mGlowTexture);
                    mCityEffect.Parameters["EmissiveTexture"].SetValue(mBuildingEMaterial.mEmissiveTexture);
                    mCityEffect.Parameters["NormalTexture"].SetValue(mBuildingEMaterial.mNormalTexture);
                    mCityEffect.Parameters["SpecularTexture"].SetValue(mBuildingEMaterial.mSpecularTexture);
                }
            }
            else if (IsPrefixOf("cityBaseGrid", modelMeshName))
            {
                ShaderMode = 2;
                mHasGlowMap = true;
                mCityEffect.CurrentTechnique = mCityEffect.Techniques["ColorGlowEmissiveSpecular"];

                if (!(IsPrefixOf("cityBaseGrid", previousModelMeshName)))
                {
                    mCityEffect.Parameters["ColorTexture"].SetValue(mCityFloorGridMaterial.mColorTexture);
                    mCityEffect.Parameters["GlowTexture"].SetValue(mCityFloorGridMaterial.mGlowTexture);
                    mCityEffect.Parameters["EmissiveTexture"].SetValue(mCityFloorGridMaterial.mEmissiveTexture);
                    mCityEffect.Parameters["SpecularTexture"].SetValue(mCityFloorGridMaterial.mSpecularTexture);
                }
            }

            else if (IsPrefixOf("cityOutBaseGrid", modelMeshName))
            {
                // Uses the same floor grid material as cityBaseGrid, but the names differ, so
                // moving between the two kinds still rebinds the same textures.
                ShaderMode = 2;
                mHasGlowMap = true;
                mCityEffect.CurrentTechnique = mCityEffect.Techniques["ColorGlowEmissiveSpecular"];

                if (!(IsPrefixOf("cityOutBaseGrid", previousModelMeshName)))
                {
                    mCityEffect.Parameters["ColorTexture"].SetValue(mCityFloorGridMaterial.mColorTexture);
                    mCityEffect.Parameters["GlowTexture"].SetValue(mCityFloorGridMaterial.mGlowTexture);
                    mCityEffect.Parameters["EmissiveTexture"].SetValue(mCityFloorGridMaterial.mEmissiveTexture);
                    mCityEffect.Parameters["SpecularTexture"].SetValue(mCityFloorGridMaterial.mSpecularTexture);
                }
            }

            else if (IsPrefixOf("floatingPillarA", modelMeshName))
            {
                // ColorNormal branches leave mHasGlowMap false, so these meshes get the default
                // glow texture and are skipped in the glow pass.
                ShaderMode = 7;
                mCityEffect.CurrentTechnique = mCityEffect.Techniques["ColorNormal"];

                if (!(IsPrefixOf("floatingPillarA", previousModelMeshName)))
                {
                    mCityEffect.Parameters["ColorTexture"].SetValue(mFloatingPillarAMaterial.mColorTexture);
                    mCityEffect.Parameters["NormalTexture"].SetValue(mFloatingPillarAMaterial.mNormalTexture);
                }
            }

            else if (IsPrefixOf("floatingPillarB", modelMeshName))
            {
                ShaderMode = 7;
                mCityEffect.CurrentTechnique = mCityEffect.Techniques["ColorNormal"];

                if (!(IsPrefixOf("floatingPillarB", previousModelMeshName)))
                {
                    mCityEffect.Parameters["ColorTexture"].SetValue(mFloatingPillarBMaterial.mColorTexture);
                    mCityEffect.Parameters["NormalTexture"].SetValue(mFloatingPillarBMaterial.mNormalTexture);
                }
            }
            
            else if (IsPrefixOf("lightBeam", modelMeshName))
            {
                // The light beam reuses its colour texture as GlowTexture, and pillarBeam stops
                // the default glow texture from replacing it. mHasGlowMap stays false, so the glow
                // pass skips this mesh.
                ShaderMode = 6;
                mHasGlowMap = false;
                pillarBeam = true;
                mCityEffect.CurrentTechnique = mCityEffect.Techniques["ColorGlowEmissiveNormal"];

                if (!(IsPrefixOf("lightBeam", previousModelMeshName)))
                {
                    mCityEffect.Parameters["ColorTexture"].SetValue(mFloatPillarBeamMaterial.mColorTexture);
                    mCityEffect.Parameters["GlowTexture"].SetValue(mFloatPillarBeamMaterial.mColorTexture);
                }
            }

            else if (IsPrefixOf("mRange", modelMeshName))
            {
                ShaderMode = 7;
                mCityEffect.CurrentTechnique = mCityEffect.Techniques["ColorNormal"];

                if (!(IsPrefixOf("mRange", previousModelMeshName)))
                {
                    mCityEffect.Parameters["ColorTexture"].SetValue(mMountainRangeMaterial.mColorTexture);
                    mCityEffect.Parameters["NormalTexture"].SetValue(mMountainRangeMaterial.mNormalTexture);
                }
            }

            else
            {
                // Unmatched names return 0, which sends the mesh down the BasicEffect path in
                // DrawPlayerViewportCity.
                ShaderMode = 0;
            }

            // A mesh with a glow map keeps the one its material bound, also when the binding above
            // was skipped for a run of the same material.
            if (!mHasGlowMap && !pillarBeam)
                mCityEffect.Parameters["GlowTexture"].SetValue(defaultGlowTexture);

            // Stored after the binding decisions, so the next call compares against this mesh. The
            // colour and glow passes share this one field.
            previousModelMeshName = modelMeshName;
            return ShaderMode;
        }

        /// <summary>
        /// Repeats the name-to-mode mapping of SetUpCityShaderMode without touching the effect, and
        /// is applied to the mesh name a collision reports. Update checks only for 6, the lightBeam
        /// prefix. The two chains must keep the same order and values, or collision rules and
        /// drawing will disagree about a mesh.
        /// </summary>
        protected int ReturnCollisionType(string modelMeshName)
        {
            // the shader mode to be returned.
            int ShaderMode = 0;

            if (IsPrefixOf("skyDome", modelMeshName))
            {
                ShaderMode = 4;
            }

            else if (IsPrefixOf("similationSea", modelMeshName))
            {
                ShaderMode = 3;
            }
            
            else if (IsPrefixOf("bridgeCordLong", modelMeshName))
            {
                ShaderMode = 5;
            }
            else if (IsPrefixOf("bridgeCordSmall", modelMeshName))
            {
                ShaderMode = 5;
            }

            else if (IsPrefixOf("pillarOut", modelMeshName))
            {
                ShaderMode = 1;
            }
            else if (IsPrefixOf("bridgePillar", modelMeshName))
            {
                ShaderMode = 1;
            }

            else if (IsPrefixOf("bridgeEndPillar", modelMeshName))
            {
                ShaderMode = 5;
            }

            else if (IsPrefixOf("bridgeEnd", modelMeshName))
            {
                ShaderMode = 1;
            }

            else if (IsPrefixOf("bridgeFloor", modelMeshName))
            {
                ShaderMode = 2;
            }

            else if (IsPrefixOf("bridgeRail", modelMeshName))
            {
                ShaderMode = 1;
            }

            else if (IsPrefixOf("buildingA", modelMeshName))
            {
                ShaderMode = 5;
            }

            else if (IsPrefixOf("buildingB", modelMeshName))
            {
                ShaderMode = 5;
            }

            else if (IsPrefixOf("buildingC", modelMeshName))
            {
                ShaderMode = 5;
            }

            else if (IsPrefixOf("buildingD", modelMeshName))
            {
                ShaderMode = 5;
            }

            else if (IsPrefixOf("buildingE", modelMeshName))
            {
                ShaderMode = 5;
            }
            else if (IsPrefixOf("cityBaseGrid", modelMeshName))
            {
                ShaderMode = 2;
            }

            else if (IsPrefixOf("cityOutBaseGrid", modelMeshName))
            {
                ShaderMode = 2;
            }

            else if (IsPrefixOf("floatingPillarA", modelMeshName))
            {
                ShaderMode = 7;
            }

            else if (IsPrefixOf("floatingPillarB", modelMeshName))
            {
                ShaderMode = 7;
            }

            else if (IsPrefixOf("lightBeam", modelMeshName))
            {
                ShaderMode = 6;
            }

            else if (IsPrefixOf("mRange", modelMeshName))
            {
                ShaderMode = 7;
            }

            else
            {
                // Names that match no prefix give 0.
                ShaderMode = 0;
            }


            return ShaderMode;
        }

        /// <summary>
        /// Steps one joined player in a fixed order: input, then camera, then ship, each with the
        /// same deltaTime. Players waiting to join are left untouched.
        /// </summary>
        public void UpdatePlayer(int playerNumber, float deltaTime)
        {
            // Update the input for this Player.
            if (mLocalPlayers[playerNumber].GetState() != PlayerStates.MainMenu_WaitForInitalInput)
            {
                mLocalPlayers[playerNumber].UpdateInput();
                // Update the camera for this Player.
                mLocalPlayers[playerNumber].UpdateCamera(deltaTime);
                mLocalPlayers[playerNumber].UpdateShip(deltaTime);
            }
        }       

        public override void LoadSpecificContent()
        {
            //*******************ENVIROMENT STUFF***********************
            mEnvironmentModel = mContentManager.Load<Model>("Models\\Enviroment\\tronLevel3");
            // The collision manager receives the model instance that is drawn, so collision names
            // match the mesh names used in SetUpCityShaderMode.
            mCollisionManager.SetEnvironmentModel(mEnvironmentModel);
            //**********************************************************

            //Load Music
            if (!dangerZoneMode)
            {
                // dangerZoneMode must be set before this method runs. It chooses between queuing
                // five songs and queuing one, and RandomSong is then called on the list just
                // built.
                mSongManager.AddSong(mContentManager.Load<Song>("Audio\\Music\\14 - Solar Sailer (Remixed By Pretty Lights)"), false);
                mSongManager.AddSong(mContentManager.Load<Song>("Audio\\Music\\BattleIntro"), false);
                mSongManager.AddSong(mContentManager.Load<Song>("Audio\\Music\\BattleRepeat"), false);
                mSongManager.AddSong(mContentManager.Load<Song>("Audio\\Music\\10 - Encom Part 2 (Remixed By Com Truise)"), false);
                mSongManager.AddSong(mContentManager.Load<Song>("Audio\\Music\\01 - Danger Zone (Album Version)"), false);
            }
            else if(dangerZoneMode == true)
            {
                mSongManager.AddSong(mContentManager.Load<Song>("Audio\\Music\\01 - Danger Zone (Album Version)"), false);
            }
            
            mSongManager.RandomSong();

            //Load the Light Bike sounds
            lightJetIdle = mContentManager.Load<SoundEffect>("Audio\\Sound Effects\\Ship Effects\\lightJetIdle");
            lightJetExplode = mContentManager.Load<SoundEffect>("Audio\\Sound Effects\\Ship Effects\\lightJetExplode");
            lightJetGunsShoot = mContentManager.Load<SoundEffect>("Audio\\Sound Effects\\Ship Effects\\Gunshot");
            lightJetBoostEmpty = mContentManager.Load<SoundEffect>("Audio\\Sound Effects\\Ship Effects\\BoostEmpty");
            lightJetBoostRecharged = mContentManager.Load<SoundEffect>("Audio\\Sound Effects\\Ship Effects\\BoostReady");

            for (uint x = 0; x < NUMBER_OF_LOCAL_PLAYERS_IN_GAME; ++x)
            {
                // Each slot gets its own looped idle instance, with its volume divided by the
                // number of joined players at load time, e.g. a quarter of the default with four
                // players. Gunshots are fixed at 0.25 volume, and the boost instances keep the
                // default.
                lightJetIdleInstance[x] = lightJetIdle.CreateInstance();
                lightJetIdleInstance[x].IsLooped = true;
                lightJetIdleInstance[x].Volume /= GetNumberOfActivePlayers();
                lightJetGunsShootInstance[x] = lightJetGunsShoot.CreateInstance();
                lightJetGunsShootInstance[x].Volume = 0.25f;
                lightJetBoostEmptyInstance[x] = lightJetBoostEmpty.CreateInstance();
                lightJetBoostRechargedInstance[x] = lightJetBoostRecharged.CreateInstance();
            }

            //Loading the Particle Systems
            shockWaveParticleSystem = new ShockWaveParticleSystem(mGame, mContentManager);
            mGame.Components.Add(shockWaveParticleSystem);

            // Only Virus, Iso, BlackGuard and Tron get implode and explode systems, stored at
            // their (int)ShipType slot.
            mImplode_ParticleSystem[(int)ShipType.Virus] = new ImplodeParticleSystemVirus(mGame, mContentManager);
            mGame.Components.Add(mImplode_ParticleSystem[(int)ShipType.Virus]);

            mImplode_ParticleSystem[(int)ShipType.Iso] = new ImplodeParticleSystemIso(mGame, mContentManager);
            mGame.Components.Add(mImplode_ParticleSystem[(int)ShipType.Iso]);

            mImplode_ParticleSystem[(int)ShipType.BlackGuard] = new ImplodeParticleSystemBlackGuard(mGame, mContentManager);
            mGame.Components.Add(mImplode_ParticleSystem[(int)ShipType.BlackGuard]);

            mImplode_ParticleSystem[(int)ShipType.Tron] = new ImplodeParticleSystemTron(mGame, mContentManager);
            mGame.Components.Add(mImplode_ParticleSystem[(int)ShipType.Tron]);

            mExplode_ParticleSystem[(int)ShipType.Virus] = new ExplosionVirusParticleSystem(mGame, mContentManager);
            mGame.Components.Add(mExplode_ParticleSystem[(int)ShipType.Virus]);

            mExplode_ParticleSystem[(int)ShipType.Iso] = new ExplosionIsoParticleSystem(mGame, mContentManager);
            mGame.Components.Add(mExplode_ParticleSystem[(int)ShipType.Iso]);

            mExplode_ParticleSystem[(int)ShipType.BlackGuard] = new ExplosionBlackGuardParticleSystem(mGame, mContentManager);
            mGame.Components.Add(mExplode_ParticleSystem[(int)ShipType.BlackGuard]);

            mExplode_ParticleSystem[(int)ShipType.Tron] = new ExplosionTronParticleSystem(mGame, mContentManager);
            mGame.Components.Add(mExplode_ParticleSystem[(int)ShipType.Tron]);

            // Load the different city effect
            mCityEffect = mContentManager.Load<Effect>("Custom Effects\\CityEffect");

            // setup the city shader.
            mCityEffect.Parameters["Projection"].SetValue(mLocalPlayers[0].GetCamera().mProjectionMatrix);

            // assign the values to the bloom combine effect.
            EffectParameterCollection parameters = mBloomCombineEffect.Parameters;
            // Bloom combine intensities and saturations are copied from Settings once, at load.
            parameters["BloomIntensity"].SetValue(Settings.BloomIntensity);
            parameters["BaseIntensity"].SetValue(Settings.BaseIntensity);
            parameters["BloomSaturation"].SetValue(Settings.BloomSaturation);
            parameters["BaseSaturation"].SetValue(Settings.BaseSaturation);

            //*******************UI STUFF*****************************
            mHealthShellTexture = mContentManager.Load<Texture2D>("GUI\\Ingame UI\\uiHealth");
            mScoreShellTexture = mContentManager.Load<Texture2D>("GUI\\Ingame UI\\uiTimerScore");
            mUITargetingReticule = mContentManager.Load<Texture2D>("GUI\\Ingame UI\\uiTargetingReticule");
            
            miniMapTexture = mContentManager.Load<Texture2D>("GUI\\Ingame UI\\uiMap");
            virusIcon = mContentManager.Load<Texture2D>("GUI\\Ingame UI\\uiMapVirus");
            blackGuardIcon = mContentManager.Load<Texture2D>("GUI\\Ingame UI\\uiMapBlackGuard");
            isoIcon = mContentManager.Load<Texture2D>("GUI\\Ingame UI\\uiMapIso");
            tronIcon = mContentManager.Load<Texture2D>("GUI\\Ingame UI\\uiMapTron");
            cluIcon = mContentManager.Load<Texture2D>("GUI\\Ingame UI\\uiMapCLU");

            targetTexture = mContentManager.Load<Texture2D>("GUI\\Ingame UI\\target");
            // Unlit and textured, so markers and reticle show their texture colours regardless of
            // scene lighting. The Projection taken from mRibbonEffect is replaced per player in
            // DrawUI.
            targetEffect = new BasicEffect(mGraphics.GraphicsDevice);
            targetEffect.LightingEnabled = false;
            targetEffect.PreferPerPixelLighting = false;
            targetEffect.TextureEnabled = true;
            targetEffect.Texture = targetTexture;
            targetEffect.Projection = mRibbonEffect.Projection;

            mVirusHealthIcon = mContentManager.Load<Texture2D>("GUI\\Ingame UI\\uiHealthVirus04");
            mBlackGuardHealthIcon = mContentManager.Load<Texture2D>("GUI\\Ingame UI\\uiHealthBGuard04");
            mIsoHealthIcon = mContentManager.Load<Texture2D>("GUI\\Ingame UI\\uiHealthIso04");
            mTronHealthIcon = mContentManager.Load<Texture2D>("GUI\\Ingame UI\\uiHealthTron04");
            mCluHealthIcon = mContentManager.Load<Texture2D>("GUI\\Ingame UI\\uiHealthVirus04");
            mDataWraithHealthIcon = mContentManager.Load<Texture2D>("GUI\\Ingame UI\\uiHealthVirus04");

            //*******************GLOW STUFF******************************
            //enviroment models
            mBridgeCordLongMaterial.mColorTexture = mContentManager.Load<Texture2D>("Models\\Enviroment\\Textures\\bridgeCordLong_diff");
            mBridgeCordLongMaterial.mGlowTexture = mContentManager.Load<Texture2D>("Models\\Enviroment\\Textures\\bridgeCordLong_glow");
            mBridgeCordLongMaterial.mEmissiveTexture = mContentManager.Load<Texture2D>("Models\\Enviroment\\Textures\\bridgeCordLong_inc");
            mBridgeCordLongMaterial.mNormalTexture = mContentManager.Load<Texture2D>("Models\\Enviroment\\Textures\\bridgeCordLong_normal");
            mBridgeCordLongMaterial.mSpecularTexture = mContentManager.Load<Texture2D>("Models\\Enviroment\\Textures\\bridgeCordLong_spec");

            mBridgeCordSmallMaterial.mColorTexture = mContentManager.Load<Texture2D>("Models\\Enviroment\\Textures\\bridgeCordSmall_diff");
            mBridgeCordSmallMaterial.mGlowTexture = mContentManager.Load<Texture2D>("Models\\Enviroment\\Textures\\bridgeCordSmall_glow");
            mBridgeCordSmallMaterial.mEmissiveTexture = mContentManager.Load<Texture2D>("Models\\Enviroment\\Textures\\bridgeCordSmall_inc");
            mBridgeCordSmallMaterial.mNormalTexture = mContentManager.Load<Texture2D>("Models\\Enviroment\\Textures\\bridgeCordSmall_normal");
            mBridgeCordSmallMaterial.mSpecularTexture = mContentManager.Load<Texture2D>("Models\\Enviroment\\Textures\\bridgeCordSmall_spec");

            mBridgeEndMaterial.mColorTexture = mContentManager.Load<Texture2D>("Models\\Enviroment\\Textures\\bridgeEnd_diff");
            mBridgeEndMaterial.mGlowTexture = mContentManager.Load<Texture2D>("Models\\Enviroment\\Textures\\bridgeEnd_glow");
            mBridgeEndMaterial.mEmissiveTexture = mContentManager.Load<Texture2D>("Models\\Enviroment\\Textures\\bridgeEnd_inc");
            mBridgeEndMaterial.mNormalTexture = mContentManager.Load<Texture2D>("Models\\Enviroment\\Textures\\bridgeEnd_normal");

            mBridgeEndPillarMaterial.mColorTexture = mContentManager.Load<Texture2D>("Models\\Enviroment\\Textures\\bridgeEndPillar_diff");
            mBridgeEndPillarMaterial.mGlowTexture = mContentManager.Load<Texture2D>("Models\\Enviroment\\Textures\\bridgeEndPillar_glow");
            mBridgeEndPillarMaterial.mEmissiveTexture = mContentManager.Load<Texture2D>("Models\\Enviroment\\Textures\\bridgeEndPillar_inc");
            mBridgeEndPillarMaterial.mNormalTexture = mContentManager.Load<Texture2D>("Models\\Enviroment\\Textures\\bridgeEndPillar_normal");

            mBridgeFloorMaterial.mColorTexture = mContentManager.Load<Texture2D>("Models\\Enviroment\\Textures\\bridgeFloor_diff");
            mBridgeFloorMaterial.mGlowTexture = mContentManager.Load<Texture2D>("Models\\Enviroment\\Textures\\bridgeFloor_glow");
            mBridgeFloorMaterial.mEmissiveTexture = mContentManager.Load<Texture2D>("Models\\Enviroment\\Textures\\bridgeFloor_inc");
            mBridgeFloorMaterial.mSpecularTexture = mContentManager.Load<Texture2D>("Models\\Enviroment\\Textures\\bridgeFloor_spec");

            mBridgePillarMaterial.mColorTexture = mContentManager.Load<Texture2D>("Models\\Enviroment\\Textures\\bridgePillar_diff");
            mBridgePillarMaterial.mGlowTexture = mContentManager.Load<Texture2D>("Models\\Enviroment\\Textures\\bridgePillar_glow");
            mBridgePillarMaterial.mEmissiveTexture = mContentManager.Load<Texture2D>("Models\\Enviroment\\Textures\\bridgePillar_inc");
            mBridgePillarMaterial.mNormalTexture = mContentManager.Load<Texture2D>("Models\\Enviroment\\Textures\\bridgePillar_normal");

            mBridgeRailMaterial.mColorTexture = mContentManager.Load<Texture2D>("Models\\Enviroment\\Textures\\bridgeRail_diff");
            mBridgeRailMaterial.mGlowTexture = mContentManager.Load<Texture2D>("Models\\Enviroment\\Textures\\bridgeRail_glow");
            mBridgeRailMaterial.mEmissiveTexture = mContentManager.Load<Texture2D>("Models\\Enviroment\\Textures\\bridgeRail_inc");
            mBridgeRailMaterial.mNormalTexture = mContentManager.Load<Texture2D>("Models\\Enviroment\\Textures\\bridgeRail_normal");


            mBuildingAMaterial.mColorTexture = mContentManager.Load<Texture2D>("Models\\Enviroment\\Textures\\buildingA_diff");
            mBuildingAMaterial.mGlowTexture = mContentManager.Load<Texture2D>("Models\\Enviroment\\Textures\\buildingA_glow");
            mBuildingAMaterial.mEmissiveTexture = mContentManager.Load<Texture2D>("Models\\Enviroment\\Textures\\buildingA_inc");
            mBuildingAMaterial.mNormalTexture = mContentManager.Load<Texture2D>("Models\\Enviroment\\Textures\\buildingA_normal");
            mBuildingAMaterial.mSpecularTexture = mContentManager.Load<Texture2D>("Models\\Enviroment\\Textures\\buildingA_spec");

            mBuildingBMaterial.mColorTexture = mContentManager.Load<Texture2D>("Models\\Enviroment\\Textures\\buildingB_diff");
            mBuildingBMaterial.mGlowTexture = mContentManager.Load<Texture2D>("Models\\Enviroment\\Textures\\buildingB_glow");
            mBuildingBMaterial.mEmissiveTexture = mContentManager.Load<Texture2D>("Models\\Enviroment\\Textures\\buildingB_inc");
            mBuildingBMaterial.mNormalTexture = mContentManager.Load<Texture2D>("Models\\Enviroment\\Textures\\buildingB_normal");
            mBuildingBMaterial.mSpecularTexture = mContentManager.Load<Texture2D>("Models\\Enviroment\\Textures\\buildingB_spec");

            mBuildingCMaterial.mColorTexture = mContentManager.Load<Texture2D>("Models\\Enviroment\\Textures\\buildingC_diff");
            mBuildingCMaterial.mGlowTexture = mContentManager.Load<Texture2D>("Models\\Enviroment\\Textures\\buildingC_glow");
            mBuildingCMaterial.mEmissiveTexture = mContentManager.Load<Texture2D>("Models\\Enviroment\\Textures\\buildingC_inc");
            mBuildingCMaterial.mNormalTexture = mContentManager.Load<Texture2D>("Models\\Enviroment\\Textures\\buildingC_normal");
            mBuildingCMaterial.mSpecularTexture = mContentManager.Load<Texture2D>("Models\\Enviroment\\Textures\\buildingC_spec");

            mBuildingDMaterial.mColorTexture = mContentManager.Load<Texture2D>("Models\\Enviroment\\Textures\\buildingD_diff");
            mBuildingDMaterial.mGlowTexture = mContentManager.Load<Texture2D>("Models\\Enviroment\\Textures\\buildingD_glow");
            mBuildingDMaterial.mEmissiveTexture = mContentManager.Load<Texture2D>("Models\\Enviroment\\Textures\\buildingD_inc");
            mBuildingDMaterial.mNormalTexture = mContentManager.Load<Texture2D>("Models\\Enviroment\\Textures\\buildingD_normal");
            mBuildingDMaterial.mSpecularTexture = mContentManager.Load<Texture2D>("Models\\Enviroment\\Textures\\buildingD_spec");

            mBuildingEMaterial.mColorTexture = mContentManager.Load<Texture2D>("Models\\Enviroment\\Textures\\buildingE_diff");
            mBuildingEMaterial.mGlowTexture = mContentManager.Load<Texture2D>("Models\\Enviroment\\Textures\\buildingE_glow");
            mBuildingEMaterial.mEmissiveTexture = mContentManager.Load<Texture2D>("Models\\Enviroment\\Textures\\buildingE_inc");
            mBuildingEMaterial.mNormalTexture = mContentManager.Load<Texture2D>("Models\\Enviroment\\Textures\\buildingE_normal");
            mBuildingEMaterial.mSpecularTexture = mContentManager.Load<Texture2D>("Models\\Enviroment\\Textures\\buildingE_spec");

            mCityFloorGridMaterial.mColorTexture = mContentManager.Load<Texture2D>("Models\\Enviroment\\Textures\\cityFloorGrid_diff");
            mCityFloorGridMaterial.mGlowTexture = mContentManager.Load<Texture2D>("Models\\Enviroment\\Textures\\cityFloorGrid_glow");
            mCityFloorGridMaterial.mEmissiveTexture = mContentManager.Load<Texture2D>("Models\\Enviroment\\Textures\\cityFloorGrid_inc");
            mCityFloorGridMaterial.mSpecularTexture = mContentManager.Load<Texture2D>("Models\\Enviroment\\Textures\\cityFloorGrid_spec");

            mCityPillarMaterial.mColorTexture = mContentManager.Load<Texture2D>("Models\\Enviroment\\Textures\\cityPillar_diff");
            mCityPillarMaterial.mGlowTexture = mContentManager.Load<Texture2D>("Models\\Enviroment\\Textures\\cityPillar_glow");
            mCityPillarMaterial.mEmissiveTexture = mContentManager.Load<Texture2D>("Models\\Enviroment\\Textures\\cityPillar_inc");
            mCityPillarMaterial.mNormalTexture = mContentManager.Load<Texture2D>("Models\\Enviroment\\Textures\\cityPillar_normal");

            simulationSeaColorTexture = mContentManager.Load<Texture2D>("Models\\Enviroment\\Textures\\simulationSeaGrid_diff");
            simulationSeaNormalTexture = mContentManager.Load<Texture2D>("Models\\Enviroment\\Textures\\simulationSeaGrid_normal");
            simulationSeaSpecularTexture = mContentManager.Load<Texture2D>("Models\\Enviroment\\Textures\\simulationSeaGrid_spec");

            mFloatingPillarAMaterial.mColorTexture = mContentManager.Load<Texture2D>("Models\\Enviroment\\Textures\\floatingPillarA_diff");
            mFloatingPillarAMaterial.mNormalTexture = mContentManager.Load<Texture2D>("Models\\Enviroment\\Textures\\floatingPillarA_normal");

            mFloatingPillarBMaterial.mColorTexture = mContentManager.Load<Texture2D>("Models\\Enviroment\\Textures\\floatingPillarB_diff");
            mFloatingPillarBMaterial.mNormalTexture = mContentManager.Load<Texture2D>("Models\\Enviroment\\Textures\\floatingPillarB_normal");

            // The beam material has only a colour texture, which SetUpCityShaderMode binds as both
            // ColorTexture and GlowTexture.
            mFloatPillarBeamMaterial.mColorTexture = mContentManager.Load<Texture2D>("Models\\Enviroment\\Textures\\pillarBeam_diff");

            mMountainRangeMaterial.mColorTexture = mContentManager.Load<Texture2D>("Models\\Enviroment\\Textures\\mRange_diff");
            mMountainRangeMaterial.mNormalTexture = mContentManager.Load<Texture2D>("Models\\Enviroment\\Textures\\mRange_normal");

            skyDomeColorTexture = mContentManager.Load<Texture2D>("Models\\Enviroment\\Textures\\skyDome_diff");

            // Fallback glow map for meshes without one of their own.
            defaultGlowTexture = mContentManager.Load<Texture2D>("Models\\Enviroment\\Textures\\default_glow");
        }

        /// <summary>
        /// Draws the quad's four vertices as two triangles with targetEffect, moved to position by
        /// translation only, so the vertices themselves carry the facing and size. Callers set
        /// targetEffect's view, projection and texture first, as DrawUI does.
        /// </summary>
        protected void DrawQuad(Quad quad, Vector3 position)
        {
            targetEffect.World = Matrix.CreateTranslation(position);
            targetEffect.CurrentTechnique.Passes[0].Apply();
            mGraphics.GraphicsDevice.DrawUserIndexedPrimitives<VertexPositionNormalTexture>(
                    PrimitiveType.TriangleList,
                    quad.Vertices,
                    0, // vertex buffer offset to add to each element of the index buffer
                    4, // number of vertices to draw
                    quad.Indices,
                    0, // first index element to read
                    2 // number of primitives to draw
                );
        }

        /// <summary>
        /// Same draw with an orientation applied before the translation, so the quad turns about
        /// its own origin and then moves to position.
        /// </summary>
        protected void DrawQuad(Quad quad, Vector3 position, Matrix orientation)
        {
            targetEffect.World = orientation * Matrix.CreateTranslation(position);
            targetEffect.CurrentTechnique.Passes[0].Apply();
            mGraphics.GraphicsDevice.DrawUserIndexedPrimitives<VertexPositionNormalTexture>(
                    PrimitiveType.TriangleList,
                    quad.Vertices,
                    0, // vertex buffer offset to add to each element of the index buffer
                    4, // number of vertices to draw
                    quad.Indices,
                    0, // first index element to read
                    2 // number of primitives to draw
                );
        }

        // **************** PARTICLE SYSTEMS RELATED ******************//
        private void UpdateDerezzSystems(TimeSpan elapsedTime)
        {
            // The index advances only when an entry is kept, so a removal does not skip the entry
            // that moves into its place. An Update result of false marks the effect as finished.
            for (int j = 0; j < mDerezzSystems.Count; )
            {
                if (!mDerezzSystems[j].Update(elapsedTime))
                {
                    mDerezzSystems.RemoveAt(j);
                }
                else
                {
                    ++j;
                }
            }
        }

        /// <summary>
        /// Starts an effect with the shared shockwave system and the implode and explode systems of
        /// the player's ship type, centred 5 units behind the ship along its Backward axis. For a
        /// ship type without systems, those two arguments are null.
        /// </summary>
        private void CreateDerezzExplosion(Player_Classes.Player playerReference)
        {
            mDerezzSystems.Add(new Particle3DSample.Derezz(
                                    shockWaveParticleSystem,
                                    mImplode_ParticleSystem[(int)playerReference.GetShipType()],
                                    mExplode_ParticleSystem[(int)playerReference.GetShipType()],
                                    playerReference.GetPosition() + (5.0f * playerReference.GetOrientationMatrix().Backward)));
        }
        // **************ENDOF PARTICLE SYSTEMS RELATED ***************//

        private class Material
        {
            /// <summary>
            /// Plain holder for one city material's maps; any slot the material does not use stays
            /// null.
            /// </summary>
            public Texture2D mColorTexture;
            public Texture2D mGlowTexture;
            public Texture2D mEmissiveTexture;
            public Texture2D mNormalTexture;
            public Texture2D mSpecularTexture;

            public Material() { }
        }
    }
}
