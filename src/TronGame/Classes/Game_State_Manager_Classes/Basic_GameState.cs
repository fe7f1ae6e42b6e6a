/*
 * Loads the ship models, textures, effects and sound effects that the game's states share, holds
 * the local players, and supplies the drawing, collision, spawning and bloom helpers that derived
 * states build on. SetDevices, or SetUpGameState which calls it, must run first, then LoadContent,
 * then InitializePlayers or SetLocalPlayers with at least four players, since most helpers index
 * players 0 to 3 directly. DrawPlayerViewport sets one player's camera and draws ships, ribbons
 * and bullets with it. Ribbon hits are tested through the CollisionManager and score the ribbon's
 * owner. SetUpGameState shares players, effects and models by reference between states.
 */
namespace TronGame.Classes.Game_State_Manager_Classes
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using System;
    using System.Collections.Generic;
    using TronGame.Classes.Helper_Classes;
    using TronGame.Classes.Player_Classes;
    using TronGame.Classes.Stage_Classes;

    internal class Basic_GameState : IGameState
    {
        /// <summary>
        /// Technique names of the ship effect, indexed by EffectTechniques. SetDevices appends
        /// "Color" then "Glow", so indexes 0 and 1 match Color and Glow. Each later SetDevices call
        /// appends the pair again, but DrawPlayerViewport reads only those first two indexes.
        /// </summary>
        public List<string> effectNames = new List<string>();
        protected Game mGame;
        /// <summary>
        /// SetDevices sets this one up to add source and destination colors, where
        /// mRegularBlendState lets the source replace the destination.
        /// </summary>
        protected BlendState mClearBlendState = new BlendState();
        /// <summary>
        /// Shared by reference with any state set up from this one through SetUpGameState. Most
        /// helpers index entries 0 to 3 directly, so the list must hold at least four players
        /// before they run; InitializePlayers adds exactly four.
        /// </summary>
        protected List<Player> mLocalPlayers = new List<Player>();
        protected BlendState mRegularBlendState = new BlendState();
        protected BlendState mGlowBlendState = new BlendState();
        /// <summary>
        /// LoadContent gives this the ship bounding volumes; SetUpGameState replaces it with the
        /// source state's instance, so both states test collisions against the same volumes.
        /// </summary>
        protected CollisionManager mCollisionManager = new CollisionManager();
        /// <summary>
        /// Full back-buffer sized targets made in SetDevices with PreserveContents, so their pixels
        /// survive while another target is bound.
        /// </summary>
        protected RenderTarget2D sceneRenderTarget;
        protected RenderTarget2D glowRenderTarget;
        /// <summary>
        /// Smaller targets: SetDevices makes them at half the back buffer, and every SetupViewports
        /// call disposes and rebuilds them at a third of player one's viewport.
        /// </summary>
        protected RenderTarget2D renderTarget1;
        protected RenderTarget2D renderTarget2;
        protected GraphicsDeviceManager mGraphics;
        protected ContentManager mContentManager;
        /// <summary>
        /// Copied from the device viewport when SetDevices runs; SetupViewports restores it before
        /// splitting the screen, so each split starts from the whole window.
        /// </summary>
        protected Viewport mFullWindowViewport;
        protected SpriteBatch mSpriteBatch;
        /// <summary>
        /// Returned by GetGameStateSwitch; this class never assigns it, so it stays null here.
        /// </summary>
        protected IGameState gameStateSwitch;
        protected SpriteFont mTronFont = null;
        protected Stage mStage = new Stage();
        /// <summary>
        /// Indexed by (int)ShipType. LoadContent fills the entries for Virus, BlackGuard, Iso, Tron
        /// and Clu.
        /// </summary>
        protected Model[] mShip_Model = new Model[6];
        protected Model mBulletModel;
        /// <summary>
        /// Ship and pilot texture pairs indexed like mShip_Model; DrawShipModel binds them as the
        /// ship effect's ColorTexture and GlowTexture.
        /// </summary>
        protected Texture2D[] ship_ColorTexture = new Texture2D[6];
        protected Texture2D[] ship_GlowTexture = new Texture2D[6];
        protected Texture2D[] pilot_ColorTexture = new Texture2D[6];
        protected Texture2D[] pilot_GlowTexture = new Texture2D[6];
        /// <summary>
        /// Also indexed by ShipType; LoadContent gives DataWraith an entry here as well as the five
        /// types that have ship models.
        /// </summary>
        protected Texture2D[] bullet_ColorTexture = new Texture2D[6];
        protected Texture2D mRespawningNotification = null;
        protected SongManager mSongManager = new SongManager();
        protected BasicEffect mBasicEffect;
        protected BasicEffect mRibbonEffect;
        protected Effect mShipEffect;
        protected Effect mGaussianBlurEffect;
        protected Effect mBloomCombineEffect;
        protected bool mHasGlowMap;
        /// <summary>
        /// DrawPlayerViewport compares this with 1 to decide whether a Glow pass sets the device
        /// viewport; this class only reads it, so it keeps its default of 0 here.
        /// </summary>
        protected int mGlowUpdate;
        /// <summary>
        /// Draws the spawn point indexes used by SpawnPlayers and RespawnPlayer.
        /// </summary>
        private Random mRandomSpawnPoint = new Random();
        /// <summary>
        /// Read through Settings; ComputeGaussianBlur takes its BlurAmount each time blur
        /// parameters are built.
        /// </summary>
        private BloomSettings mBloomSettings = BloomSettings.PresetSettings[6];
        /// <summary>
        /// Death sounds indexed by the dying ship's type, five slots. LoadContent fills one each
        /// for Tron, Iso, Virus, BlackGuard and Clu.
        /// </summary>
        private SoundEffect[] mDeathSoundEffect = new SoundEffect[5];

        /// <summary>
        /// Kill sounds are named killer first, victim second: tronKillVirus goes with a Tron ship's
        /// ribbon killing a Virus ship. Each has a matching instance below, and
        /// PlayKillSoundEffects plays the instance, not the SoundEffect.
        /// </summary>
        private SoundEffect tronKillVirusSoundEffect;
        private SoundEffect tronKillIsoSoundEffect;
        private SoundEffect tronKillBlackGuardSoundEffect;
        private SoundEffect tronKillCluSoundEffect;
        private SoundEffect isoKillVirusSoundEffect;
        private SoundEffect isoKillTronSoundEffect;
        private SoundEffect isoKillBlackGuardSoundEffect;
        private SoundEffect isoKillCluSoundEffect;
        private SoundEffect virusKillTronSoundEffect;
        private SoundEffect virusKillIsoSoundEffect;
        private SoundEffect virusKillBlackGuardSoundEffect;
        private SoundEffect virusKillCluSoundEffect;
        private SoundEffect blackGuardKillVirusSoundEffect;
        private SoundEffect blackGuardKillIsoSoundEffect;
        private SoundEffect blackGuardKillTronSoundEffect;
        private SoundEffect blackGuardKillCluSoundEffect;
        private SoundEffect cluKillVirusSoundEffect;
        private SoundEffect cluKillIsoSoundEffect;
        private SoundEffect cluKillTronSoundEffect;
        private SoundEffect cluKillBlackGuardSoundEffect;

        /// <summary>
        /// One playable instance per death sound, so its Volume can be set apart from the loaded
        /// SoundEffect; LoadContent lowers some of them.
        /// </summary>
        private SoundEffectInstance[] deathSoundInstance = new SoundEffectInstance[5];

        private SoundEffectInstance tronKillVirusSoundInstance;
        private SoundEffectInstance tronKillIsoSoundInstance;
        private SoundEffectInstance tronKillBlackGuardSoundInstance;
        private SoundEffectInstance tronKillCluSoundInstance;
        private SoundEffectInstance isoKillVirusSoundInstance;
        private SoundEffectInstance isoKillTronSoundInstance;
        private SoundEffectInstance isoKillBlackGuardSoundInstance;
        private SoundEffectInstance isoKillCluSoundInstance;
        private SoundEffectInstance virusKillTronSoundInstance;
        private SoundEffectInstance virusKillIsoSoundInstance;
        private SoundEffectInstance virusKillBlackGuardSoundInstance;
        private SoundEffectInstance virusKillCluSoundInstance;
        private SoundEffectInstance blackGuardKillVirusSoundInstance;
        private SoundEffectInstance blackGuardKillIsoSoundInstance;
        private SoundEffectInstance blackGuardKillTronSoundInstance;
        private SoundEffectInstance blackGuardKillCluSoundInstance;
        private SoundEffectInstance cluKillVirusSoundInstance;
        private SoundEffectInstance cluKillIsoSoundInstance;
        private SoundEffectInstance cluKillTronSoundInstance;
        private SoundEffectInstance cluKillBlackGuardSoundInstance;
        // Controls the mode we are currently displaying
        private IntermediateBuffer showBuffer = IntermediateBuffer.FinalResult;

        /// <summary>
        /// Stages of the bloom chain, in order. DrawFullscreenQuad compares them with &lt;, so a
        /// stage's place in this list decides which passes still run their effect when ShowBuffer
        /// names an earlier stage.
        /// </summary>
        public enum IntermediateBuffer
        {
            PreBloom,
            BlurredHorizontally,
            BlurredBothWays,
            FinalResult,
        }

        /// <summary>
        /// Swaps the bloom preset. ComputeGaussianBlur reads BlurAmount on every
        /// SetBlurEffectParameters call, so a new preset takes effect the next time blur parameters
        /// are set.
        /// </summary>
        public BloomSettings Settings
        {
            get { return this.mBloomSettings; }
            set { this.mBloomSettings = value; }
        }

        /// <summary>
        /// Cast to int to index effectNames: Color is 0 and Glow is 1, matching the order
        /// SetDevices adds the names.
        /// </summary>
        public enum EffectTechniques
        {
            Color,
            Glow
        }

        // Class "Interface" functions
        public virtual void Update(float deltaTime)
        {
            // Does nothing here; derived states override this to advance their own logic each
            // frame.
            return;
        }

        /// <summary>
        /// Empty by default; derived states supply the frame's drawing and can pass the slow-frame
        /// flag on to their own logic.
        /// </summary>
        public virtual void Draw(bool IsRunningSlowly)
        {
            return;
        }

        /// <summary>
        /// Empty hook that derived states may override to load extra content of their own.
        /// </summary>
        public virtual void LoadSpecificContent()
        {
            return;
        }

        /// <summary>
        /// Empty hook that derived states may override to release what LoadSpecificContent loaded.
        /// </summary>
        public virtual void UnloadSpecificContent()
        {
            return;
        }

        /// <summary>
        /// Only stores the reference; SetUpGameState copies it on to another state.
        /// </summary>
        public void SetGame(Game newGame)
        {
            this.mGame = newGame;
        }

        /// <summary>
        /// Loads through mContentManager, so SetDevices or SetUpGameState must have run first. Each
        /// asset is stored by ShipType index or in a named field. ContentManager.Load throws when
        /// an asset is missing, which leaves every later field unset.
        /// </summary>
        public virtual void LoadContent()
        {
            this.mTronFont = this.mContentManager.Load<SpriteFont>("Font\\tronFont");
            this.mShip_Model[(int)ShipType.Virus] = this.mContentManager.Load<Model>("Models\\Player Ships\\lightJetVirus");
            this.mShip_Model[(int)ShipType.BlackGuard] = this.mContentManager.Load<Model>("Models\\Player Ships\\lightJetBlackGuard");
            this.mShip_Model[(int)ShipType.Iso] = this.mContentManager.Load<Model>("Models\\Player Ships\\lightJetISO");
            this.mShip_Model[(int)ShipType.Tron] = this.mContentManager.Load<Model>("Models\\Player Ships\\lightJetTRON");
            this.mShip_Model[(int)ShipType.Clu] = this.mContentManager.Load<Model>("Models\\Player Ships\\lightJetClu");

            // All ships share the bounding volumes taken from the BlackGuard model.
            this.mCollisionManager.SetShipBoundingVolumes(this.mShip_Model[(int)ShipType.BlackGuard]);
            // One bullet model serves every ship type; DrawBullets swaps its texture per player.
            this.mBulletModel = this.mContentManager.Load<Model>("Models\\Items\\bullet");

            //virusjetCOLORS
            this.ship_ColorTexture[(int)ShipType.Virus] =
            this.mContentManager.Load<Texture2D>("Models\\Player Ships\\textures\\virusjetCOLORS");
            //virusjetCOLORS
            this.ship_GlowTexture[(int)ShipType.Virus] =
            this.mContentManager.Load<Texture2D>("Models\\Player Ships\\textures\\virusjetCOLORS");
            //virusCOLORS
            this.pilot_ColorTexture[(int)ShipType.Virus] =
            this.mContentManager.Load<Texture2D>("Models\\Player Ships\\textures\\virusCOLORS");

            //virusglow
            this.pilot_GlowTexture[(int)ShipType.Virus] =
            this.mContentManager.Load<Texture2D>("Models\\Player Ships\\textures\\virusglow");
            //rectifierjetCOLORS
            this.ship_ColorTexture[(int)ShipType.BlackGuard] =
            this.mContentManager.Load<Texture2D>("Models\\Player Ships\\textures\\rectifierjetCOLORS");
            //rectifierjetGLOW
            this.ship_GlowTexture[(int)ShipType.BlackGuard] =
            this.mContentManager.Load<Texture2D>("Models\\Player Ships\\textures\\rectifierjetGLOW");
            //blackguardCOLOR
            this.pilot_ColorTexture[(int)ShipType.BlackGuard] =
            this.mContentManager.Load<Texture2D>("Models\\Player Ships\\textures\\blackguardCOLOR");
            //blackguardGLOW
            this.pilot_GlowTexture[(int)ShipType.BlackGuard] =
            this.mContentManager.Load<Texture2D>("Models\\Player Ships\\textures\\blackguardGLOW");
            //isoLightJetCOLORS
            this.ship_ColorTexture[(int)ShipType.Iso] =
            this.mContentManager.Load<Texture2D>("Models\\Player Ships\\textures\\isoLightJetCOLORS");
            //isoLightJetGLOW
            this.ship_GlowTexture[(int)ShipType.Iso] =
            this.mContentManager.Load<Texture2D>("Models\\Player Ships\\textures\\isoLightJetGLOW");

            //isoCOLORS
            this.pilot_ColorTexture[(int)ShipType.Iso] =
            this.mContentManager.Load<Texture2D>("Models\\Player Ships\\textures\\isoCOLORS");
            //isoGLOW
            this.pilot_GlowTexture[(int)ShipType.Iso] =
            this.mContentManager.Load<Texture2D>("Models\\Player Ships\\textures\\isoGLOW");
            //tronjetCOLORS
            this.ship_ColorTexture[(int)ShipType.Tron] =
            this.mContentManager.Load<Texture2D>("Models\\Player Ships\\textures\\tronjetCOLORS");
            //tronjetGLOW
            this.ship_GlowTexture[(int)ShipType.Tron] =
            this.mContentManager.Load<Texture2D>("Models\\Player Ships\\textures\\tronjetGLOW");
            //tronCOLORS
            this.pilot_ColorTexture[(int)ShipType.Tron] =
            this.mContentManager.Load<Texture2D>("Models\\Player Ships\\textures\\tronCOLORS");
            //tronGLOW
            this.pilot_GlowTexture[(int)ShipType.Tron] =
            this.mContentManager.Load<Texture2D>("Models\\Player Ships\\textures\\tronGLOW");

            //cluJetCOLORS
            this.ship_ColorTexture[(int)ShipType.Clu] =
            this.mContentManager.Load<Texture2D>("Models\\Player Ships\\textures\\cluJetCOLORS");
            //cluJetGLOW
            this.ship_GlowTexture[(int)ShipType.Clu] =
            this.mContentManager.Load<Texture2D>("Models\\Player Ships\\textures\\cluJetGLOW");
            //cluGLOW
            this.pilot_ColorTexture[(int)ShipType.Clu] =
            this.mContentManager.Load<Texture2D>("Models\\Player Ships\\textures\\cluGLOW");
            //cluGLOW
            this.pilot_GlowTexture[(int)ShipType.Clu] =
            this.mContentManager.Load<Texture2D>("Models\\Player Ships\\textures\\cluGLOW");

            //virusBulletColor
            this.bullet_ColorTexture[(int)ShipType.Virus] =
            this.mContentManager.Load<Texture2D>("Models\\Player Ships\\textures\\virusBulletColor");
            //blackGuardBulletColor
            this.bullet_ColorTexture[(int)ShipType.BlackGuard] =
            this.mContentManager.Load<Texture2D>("Models\\Player Ships\\textures\\blackGuardBulletColor");
            //isoBulletColor
            this.bullet_ColorTexture[(int)ShipType.Iso] =
            this.mContentManager.Load<Texture2D>("Models\\Player Ships\\textures\\isoBulletColor");
            //tronSecurityBulletColor
            this.bullet_ColorTexture[(int)ShipType.Tron] =
            this.mContentManager.Load<Texture2D>("Models\\Player Ships\\textures\\tronSecurityBulletColor");
            //cluBulletColor
            this.bullet_ColorTexture[(int)ShipType.Clu] =
            this.mContentManager.Load<Texture2D>("Models\\Player Ships\\textures\\cluBulletColor");
            //dataWraithBulletColor
            this.bullet_ColorTexture[(int)ShipType.DataWraith] =
            this.mContentManager.Load<Texture2D>("Models\\Player Ships\\textures\\dataWraithBulletColor");

            this.mRespawningNotification =
            this.mContentManager.Load<Texture2D>("GUI\\respawnNotification");

            // Ship shader: DrawPlayerViewport picks its technique by name from effectNames and
            // sets World and WorldViewProjection, and DrawShipModel sets ColorTexture, GlowTexture
            // and EnergyAmount.
            this.mShipEffect =
                this.mContentManager.Load<Effect>("Custom Effects\\PlaneEffect");
            // SetBlurEffectParameters fills this effect's SampleWeights and SampleOffsets arrays.
            this.mGaussianBlurEffect =
                this.mContentManager.Load<Effect>("Custom Effects\\GaussianBlur");
            // Kept as a reference here and handed to other states by SetUpEffects along with the
            // other effects.
            this.mBloomCombineEffect =
                this.mContentManager.Load<Effect>("Custom Effects\\BloomCombine");

            // Each kill sound is loaded and wrapped in its own SoundEffectInstance. Some asset
            // names are loaded twice for two pairings; ContentManager caches by asset name, so the
            // second Load returns the object already loaded.
            this.tronKillVirusSoundEffect =
                this.mContentManager.Load<SoundEffect>("Audio\\Sound Effects\\VO\\tron4");
            this.tronKillVirusSoundInstance =
                this.tronKillVirusSoundEffect.CreateInstance();

            this.tronKillIsoSoundEffect =
                this.mContentManager.Load<SoundEffect>("Audio\\Sound Effects\\VO\\tron5");
            this.tronKillIsoSoundInstance =
                this.tronKillIsoSoundEffect.CreateInstance();

            this.tronKillBlackGuardSoundEffect =
                this.mContentManager.Load<SoundEffect>("Audio\\Sound Effects\\VO\\tron6");
            this.tronKillBlackGuardSoundInstance =
                this.tronKillBlackGuardSoundEffect.CreateInstance();

            this.tronKillCluSoundEffect =
                this.mContentManager.Load<SoundEffect>("Audio\\Sound Effects\\VO\\tron6");
            this.tronKillCluSoundInstance =
                this.tronKillBlackGuardSoundEffect.CreateInstance();

            // Death sound for the ship type in the index; PlayKillSoundEffects plays it for
            // whichever ship died.
            this.mDeathSoundEffect[(int)ShipType.Tron] =
                this.mContentManager.Load<SoundEffect>("Audio\\Sound Effects\\VO\\tron7");
            this.deathSoundInstance[(int)ShipType.Tron] =
                this.mDeathSoundEffect[(int)ShipType.Tron].CreateInstance();

            this.isoKillVirusSoundEffect =
                this.mContentManager.Load<SoundEffect>("Audio\\Sound Effects\\VO\\iso8");
            this.isoKillVirusSoundInstance =
                this.isoKillVirusSoundEffect.CreateInstance();

            this.isoKillTronSoundEffect =
                this.mContentManager.Load<SoundEffect>("Audio\\Sound Effects\\VO\\iso9");
            this.isoKillTronSoundInstance =
                this.isoKillTronSoundEffect.CreateInstance();

            this.isoKillBlackGuardSoundEffect =
                this.mContentManager.Load<SoundEffect>("Audio\\Sound Effects\\VO\\iso6");
            this.isoKillBlackGuardSoundInstance =
                this.isoKillBlackGuardSoundEffect.CreateInstance();

            this.isoKillCluSoundEffect =
                this.mContentManager.Load<SoundEffect>("Audio\\Sound Effects\\VO\\iso8");
            this.isoKillCluSoundInstance =
                this.isoKillVirusSoundEffect.CreateInstance();

            this.mDeathSoundEffect[(int)ShipType.Iso] =
                this.mContentManager.Load<SoundEffect>("Audio\\Sound Effects\\VO\\iso7");
            this.deathSoundInstance[(int)ShipType.Iso] =
                this.mDeathSoundEffect[(int)ShipType.Iso].CreateInstance();

            this.virusKillTronSoundEffect =
                this.mContentManager.Load<SoundEffect>("Audio\\Sound Effects\\VO\\virus5");
            this.virusKillTronSoundInstance =
                this.virusKillTronSoundEffect.CreateInstance();

            this.virusKillIsoSoundEffect =
                this.mContentManager.Load<SoundEffect>("Audio\\Sound Effects\\VO\\virus6");
            this.virusKillIsoSoundInstance =
                this.virusKillIsoSoundEffect.CreateInstance();

            this.virusKillBlackGuardSoundEffect =
                this.mContentManager.Load<SoundEffect>("Audio\\Sound Effects\\VO\\virus4");
            this.virusKillBlackGuardSoundInstance =
                this.virusKillBlackGuardSoundEffect.CreateInstance();

            this.virusKillCluSoundEffect =
                this.mContentManager.Load<SoundEffect>("Audio\\Sound Effects\\VO\\virus5");
            this.virusKillCluSoundInstance =
                this.virusKillTronSoundEffect.CreateInstance();

            this.mDeathSoundEffect[(int)ShipType.Virus] =
                this.mContentManager.Load<SoundEffect>("Audio\\Sound Effects\\VO\\virus7");
            this.deathSoundInstance[(int)ShipType.Virus] =
                this.mDeathSoundEffect[(int)ShipType.Virus].CreateInstance();

            this.blackGuardKillVirusSoundEffect =
                this.mContentManager.Load<SoundEffect>("Audio\\Sound Effects\\VO\\blackGuard4");
            this.blackGuardKillVirusSoundInstance =
                this.blackGuardKillVirusSoundEffect.CreateInstance();

            this.blackGuardKillIsoSoundEffect =
                this.mContentManager.Load<SoundEffect>("Audio\\Sound Effects\\VO\\blackGuard6");
            this.blackGuardKillIsoSoundInstance =
                this.blackGuardKillIsoSoundEffect.CreateInstance();

            this.blackGuardKillTronSoundEffect =
                this.mContentManager.Load<SoundEffect>("Audio\\Sound Effects\\VO\\blackGuard5");
            this.blackGuardKillTronSoundInstance =
                this.blackGuardKillTronSoundEffect.CreateInstance();

            this.blackGuardKillCluSoundEffect =
                this.mContentManager.Load<SoundEffect>("Audio\\Sound Effects\\VO\\blackGuard4");
            this.blackGuardKillCluSoundInstance =
                this.blackGuardKillVirusSoundEffect.CreateInstance();

            this.mDeathSoundEffect[(int)ShipType.BlackGuard] =
                this.mContentManager.Load<SoundEffect>("Audio\\Sound Effects\\VO\\blackGuard7");
            this.deathSoundInstance[(int)ShipType.BlackGuard] =
                this.mDeathSoundEffect[(int)ShipType.BlackGuard].CreateInstance();

            this.cluKillVirusSoundEffect =
                this.mContentManager.Load<SoundEffect>("Audio\\Sound Effects\\VO\\clu2");
            this.cluKillVirusSoundInstance =
                this.cluKillVirusSoundEffect.CreateInstance();

            this.cluKillIsoSoundEffect =
                this.mContentManager.Load<SoundEffect>("Audio\\Sound Effects\\VO\\clu5");
            this.cluKillIsoSoundInstance =
                this.cluKillIsoSoundEffect.CreateInstance();

            this.cluKillTronSoundEffect =
                this.mContentManager.Load<SoundEffect>("Audio\\Sound Effects\\VO\\clu6");
            this.cluKillTronSoundInstance =
                this.cluKillTronSoundEffect.CreateInstance();

            this.cluKillBlackGuardSoundEffect =
                this.mContentManager.Load<SoundEffect>("Audio\\Sound Effects\\VO\\clu8");
            this.cluKillBlackGuardSoundInstance =
                this.cluKillBlackGuardSoundEffect.CreateInstance();

            this.mDeathSoundEffect[(int)ShipType.Clu] =
                this.mContentManager.Load<SoundEffect>("Audio\\Sound Effects\\VO\\clu9");
            this.deathSoundInstance[(int)ShipType.Clu] =
                this.mDeathSoundEffect[(int)ShipType.Clu].CreateInstance();



            // Scales three death instances to 30% of their current volume, so 0.3 from the default
            // of 1.0. Tron's death sound and three Tron kill instances are set to full volume, and
            // Clu's death sound keeps its default.
            this.deathSoundInstance[(int)ShipType.Virus].Volume = this.deathSoundInstance[(int)ShipType.Virus].Volume * 0.3f;
            this.deathSoundInstance[(int)ShipType.Iso].Volume = this.deathSoundInstance[(int)ShipType.Iso].Volume * 0.3f;
            this.deathSoundInstance[(int)ShipType.BlackGuard].Volume = this.deathSoundInstance[(int)ShipType.BlackGuard].Volume * 0.3f;
            this.deathSoundInstance[(int)ShipType.Tron].Volume = 1.0f;
            this.tronKillBlackGuardSoundInstance.Volume = 1.0f;
            this.tronKillIsoSoundInstance.Volume = 1.0f;
            this.tronKillVirusSoundInstance.Volume = 1.0f;
        }

        public void UnloadContent()
        {
        }

        /// <summary>
        /// Returns the state to move to, or null while none has been set.
        /// </summary>
        public IGameState GetGameStateSwitch()
        {
            return this.gameStateSwitch;
        }

        /// <summary>
        /// Appends four players, One to Four, each waiting for its first input, then lays out four
        /// viewports. SetDevices must have run, since SetupViewports uses the device and disposes
        /// the render targets SetDevices made. A second call appends four more players.
        /// </summary>
        public void InitializePlayers()
        {
            Player player1 = new Player(PlayerIndex.One);
            player1.SetState(PlayerStates.MainMenu_WaitForInitalInput);
            this.mLocalPlayers.Add(player1);

            Player player2 = new Player(PlayerIndex.Two);
            player2.SetState(PlayerStates.MainMenu_WaitForInitalInput);
            this.mLocalPlayers.Add(player2);

            Player player3 = new Player(PlayerIndex.Three);
            player3.SetState(PlayerStates.MainMenu_WaitForInitalInput);
            this.mLocalPlayers.Add(player3);

            Player player4 = new Player(PlayerIndex.Four);
            player4.SetState(PlayerStates.MainMenu_WaitForInitalInput);
            this.mLocalPlayers.Add(player4);
            this.SetupViewports(4);
        }

        /// <summary>
        /// Looks a player up by position in the list: PlayerIndex.One is 0 through Four as 3. An
        /// index past the end of the list gives null instead of throwing.
        /// </summary>
        public Player GetPlayer(PlayerIndex playerIndex)
        {
            if (this.mLocalPlayers.Count > (int)playerIndex)
            {
                return this.mLocalPlayers[(int)playerIndex];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Draws one view for each of the first four players who have joined; a player still
        /// waiting for initial input gets no view drawn.
        /// </summary>
        protected void DrawPlayerViewports(Basic_GameState.EffectTechniques effectTechnique)
        {
            for (int I = 0; I < 4; I++)
            {
                if (this.mLocalPlayers[I].GetState() != PlayerStates.MainMenu_WaitForInitalInput)
                {
                    DrawPlayerViewport(this.mLocalPlayers[I].GetPlayerIndex(), effectTechnique);
                }
            }
        }

        /// <summary>
        /// Renders the scene as one player sees it: sets the viewport, builds view and projection
        /// from the player's camera, draws that player's ship unless dead, every other living
        /// player's ship, then all ribbons and bullets. An index with no player draws nothing.
        /// </summary>
        public void DrawPlayerViewport(PlayerIndex playerIndex, Basic_GameState.EffectTechniques myEffectTechnique)
        {
            Player playerRef = this.GetPlayer(playerIndex);

            if (playerRef != null)
            {
                // Color passes always switch to the player's viewport; Glow passes switch only
                // when mGlowUpdate is 1 and otherwise draw into whatever viewport is already set.
                if (myEffectTechnique != Basic_GameState.EffectTechniques.Glow || this.mGlowUpdate == 1)
                {
                    this.mGraphics.GraphicsDevice.Viewport = playerRef.GetViewport();
                }

                Camera tempCameraRef = playerRef.GetCamera();

                // Both effects share the camera's projection so ships, ribbons and bullets line up
                // on screen.
                this.mBasicEffect.Projection = tempCameraRef.mProjectionMatrix;
                this.mRibbonEffect.Projection = tempCameraRef.mProjectionMatrix;

                // While the player is choosing in the menu, the camera looks from its own position
                // at the ship, with world Y as up.
                if (playerRef.GetState() == PlayerStates.MainMenu_Choosing)
                {
                    tempCameraRef.mViewMatrix = Matrix.CreateLookAt(tempCameraRef.mPosition, playerRef.GetPosition(), new Vector3(0f, 1f, 0f));
                    this.mBasicEffect.View = tempCameraRef.mViewMatrix;
                }
                else
                {
                    // In play the camera looks 20 units ahead along the ship's forward axis and
                    // uses the ship's own up vector, so the view rolls and turns with the ship.
                    tempCameraRef.mViewMatrix = Matrix.CreateLookAt(tempCameraRef.mPosition, tempCameraRef.mPosition + (playerRef.GetOrientationMatrix().Forward * 20.0f), playerRef.GetOrientationMatrix().Up);
                    this.mBasicEffect.View = tempCameraRef.mViewMatrix;
                }

                // DrawRibbons and DrawBullets read this view and projection, so they must be set
                // before those two run.
                this.mRibbonEffect.View = this.mBasicEffect.View;

                // XNA matrices apply left to right: shrink the model to 5%, turn it 180 degrees
                // about Y, apply the ship's orientation, then move it to the ship's position. A
                // model vertex at (0, 0, 20) scales to (0, 0, 1) and the turn moves it to (0, 0,
                // -1) before orientation and position apply.
                this.mBasicEffect.World = (Matrix.CreateScale(0.05f)) * (Matrix.CreateFromYawPitchRoll(MathHelper.ToRadians(180), 0f, 0f)) * playerRef.GetOrientationMatrix() * Matrix.CreateTranslation(playerRef.GetPosition());
                this.mShipEffect.Parameters["World"].SetValue(this.mBasicEffect.World);
                // Built from the same world, view and projection as the basic effect;
                // DrawShipModel rewrites only World, so this product must be set here.
                this.mShipEffect.Parameters["WorldViewProjection"].SetValue(this.mBasicEffect.World * this.mBasicEffect.View * this.mBasicEffect.Projection);
                // The technique enum cast to int indexes effectNames, which SetDevices fills in
                // enum order.
                this.mShipEffect.CurrentTechnique = this.mShipEffect.Techniques[this.effectNames[(int)myEffectTechnique]];
                // A dead player's own ship is skipped, but that player's view, ribbons and bullets
                // still draw.
                if (this.GetPlayer(playerIndex).GetState() != PlayerStates.PlayingGame_Dead)
                {
                    this.DrawShipModel(this.GetPlayer(playerIndex).GetShipType(), this.mBasicEffect.World, this.mShipEffect, this.GetPlayer(playerIndex).mShip.GetEnergyTimer(), this.GetPlayer(playerIndex).mShip.GetEnergyActive());
                }

                // Other players are drawn only while alive; the viewer's own ship was already
                // handled above.
                for (int I = 0; I < 4; I++)
                {
                    if (playerIndex != this.mLocalPlayers[I].GetPlayerIndex() && this.mLocalPlayers[I].GetState() != PlayerStates.MainMenu_WaitForInitalInput && this.mLocalPlayers[I].GetState() == PlayerStates.PlayingGame_Alive)
                    {
                        Matrix otherPlayerWorld = (Matrix.CreateScale(0.05f)) * (Matrix.CreateFromYawPitchRoll(MathHelper.ToRadians(180), 0f, 0f)) * this.mLocalPlayers[I].GetOrientationMatrix() * Matrix.CreateTranslation(this.mLocalPlayers[I].GetPosition());
                        this.mShipEffect.Parameters["World"].SetValue(otherPlayerWorld);
                        this.mShipEffect.Parameters["WorldViewProjection"].SetValue(otherPlayerWorld * this.mBasicEffect.View * this.mBasicEffect.Projection);
                        this.DrawShipModel(this.mLocalPlayers[I].GetShipType(), otherPlayerWorld, this.mShipEffect, this.mLocalPlayers[I].mShip.GetEnergyTimer(), this.mLocalPlayers[I].mShip.GetEnergyActive());
                    }
                }

                // Ribbons and bullets of every joined player, the viewer's included, draw last
                // with the view and projection set above.
                this.DrawRibbons();
                this.DrawBullets();
            }
        }

        /// <summary>
        /// Draws a city model eight times larger and shifted 100 units down: a vertex at (0, 10, 0)
        /// scales to (0, 80, 0) and ends at (0, -20, 0). View and projection come from
        /// mBasicEffect, so call this after DrawPlayerViewport has set them.
        /// </summary>
        public void DrawLevel(Model cityModel)
        {
            this.DrawCityModel_BasicEffect(cityModel, Matrix.Identity
                * Matrix.CreateScale(8.0f)
                * Matrix.CreateTranslation(new Vector3(0.0f, -100.0f, 0.0f)),
                this.mBasicEffect);
        }

        /// <summary>
        /// Rebuilds vertex and index arrays from every ribbon segment of each joined player on each
        /// call and draws them with mRibbonEffect. World is the identity, so segment vertices must
        /// already be in world space.
        /// </summary>
        protected void DrawRibbons()
        {
            this.mShipEffect.Parameters["EnergyAmount"].SetValue(100f);
            this.mRibbonEffect.World = Matrix.Identity;
            for (int I = 0; I < 4; I++)
            {
                if (this.mLocalPlayers[I].GetState() != PlayerStates.MainMenu_WaitForInitalInput)
                {
                    List<RibbonSegment> ribbons = mLocalPlayers[I].GetRibbonSegments();
                    for (int j = 0; j < ribbons.Count; j++)
                    {
                        // Null slots in a player's segment list are skipped.
                        if (ribbons[j] != null)
                        {
                            RibbonSegment ribbonTemp = ribbons[j];
                            if (ribbonTemp.mListOfTriangles.Count > 0)
                            {
                                // Each triangle contributes three indexes, so a segment of 10
                                // triangles needs an index array of 30 shorts.
                                VertexPositionColor[] tempVertexPositionColor = new VertexPositionColor[ribbonTemp.mListOfVertices.Count];
                                short[] tempTriangleArrays = new short[ribbonTemp.mListOfTriangles.Count * 3];

                                for (int T = 0; T < ribbonTemp.mListOfVertices.Count; T++)
                                {
                                    tempVertexPositionColor[T].Position = ribbonTemp.mListOfVertices[T].Position;
                                    // The last eight vertices of a segment get alpha 32 out of
                                    // 255, about 13% opacity; the rest keep the alpha stored on
                                    // the vertex.
                                    if (T >= ribbonTemp.mListOfVertices.Count - 8)
                                    {
                                        tempVertexPositionColor[T].Color = ribbonTemp.mListOfVertices[T].Color;
                                        tempVertexPositionColor[T].Color.A = 32;
                                    }
                                    else
                                    {
                                        tempVertexPositionColor[T].Color = ribbonTemp.mListOfVertices[T].Color;
                                    }
                                }
                                // Triangle corners are stored as the X, Y and Z of each entry and
                                // narrowed to short, so a segment's vertex indexes must stay below
                                // 32768.
                                for (int T = 0; T < ribbonTemp.mListOfTriangles.Count; T++)
                                {
                                    tempTriangleArrays[T * 3] = (short)(ribbonTemp.mListOfTriangles[T].X);
                                    tempTriangleArrays[T * 3 + 1] = (short)(ribbonTemp.mListOfTriangles[T].Y);
                                    tempTriangleArrays[T * 3 + 2] = (short)(ribbonTemp.mListOfTriangles[T].Z);
                                }

                                if (ribbonTemp.mListOfVertices.Count > 0 && ribbonTemp.mListOfTriangles.Count > 0)
                                {
                                    // Only the first pass is applied; a BasicEffect technique has
                                    // a single pass.
                                    this.mRibbonEffect.CurrentTechnique.Passes[0].Apply();
                                    // The primitive count is the triangle count, and the vertex
                                    // count bounds which indexes are valid.
                                    this.mGraphics.GraphicsDevice.DrawUserIndexedPrimitives<VertexPositionColor>(PrimitiveType.TriangleList, tempVertexPositionColor, 0, ribbonTemp.mListOfVertices.Count, tempTriangleArrays, 0, ribbonTemp.mListOfTriangles.Count);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Draws a model through its own BasicEffects with the view and projection of
        /// basicEffectRef, combining each mesh's bone transform with world so parts keep their
        /// place. Depth testing is set to the default first, since a sprite batch leaves depth
        /// testing off.
        /// </summary>
        protected void DrawModel_BasicEffect(Model model, Matrix world, BasicEffect basicEffectRef)
        {
            this.mBasicEffect.GraphicsDevice.DepthStencilState = DepthStencilState.Default;

            foreach (ModelMesh mesh in model.Meshes)
            {
                // The explicit type in foreach casts each effect, so a mesh whose effect is not a
                // BasicEffect throws InvalidCastException.
                foreach (BasicEffect myEffect in mesh.Effects)
                {
                    // Absolute transforms fold each bone's parent chain into one matrix, so a part
                    // under two bones gets both offsets.
                    Matrix[] transforms = new Matrix[model.Bones.Count];
                    model.CopyAbsoluteBoneTransformsTo(transforms);

                    myEffect.World = transforms[mesh.ParentBone.Index] * world;
                    myEffect.View = basicEffectRef.View;
                    myEffect.Projection = basicEffectRef.Projection;
                }
                // ModelMesh.Draw applies each part's own effect, which has just been given the
                // matrices above.
                mesh.Draw();
            }
        }

        /// <summary>
        /// Draws every part with one custom effect instead of the model's own. Only World is set
        /// here, so the caller sets the technique, view, projection and any textures first.
        /// </summary>
        private void DrawModel_CustomEffect(Model model, Matrix world, Effect myEffect)
        {
            this.mBasicEffect.GraphicsDevice.DepthStencilState = DepthStencilState.Default;
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (ModelMeshPart part in mesh.MeshParts)
                {
                    Matrix[] transforms = new Matrix[model.Bones.Count];
                    model.CopyAbsoluteBoneTransformsTo(transforms);

                    myEffect.Parameters["World"].SetValue(transforms[mesh.ParentBone.Index] * world);
                    // Apply pushes the World just set to the device; a parameter changed after it
                    // would not affect this draw.
                    myEffect.CurrentTechnique.Passes[0].Apply();

                    // Binds each part's own buffers; VertexOffset, StartIndex and PrimitiveCount
                    // pick the part's range within them.
                    this.mGraphics.GraphicsDevice.SetVertexBuffer(part.VertexBuffer);
                    this.mGraphics.GraphicsDevice.Indices = part.IndexBuffer;
                    this.mGraphics.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, part.VertexOffset, 0, part.NumVertices,
                        part.StartIndex, part.PrimitiveCount);
                }
            }
        }

        /// <summary>
        /// Draws a ship's first two meshes with the ship textures and its third with the pilot
        /// textures, skipping the third for Clu. The technique and WorldViewProjection must already
        /// be set. Textures and EnergyAmount go to mShipEffect; both calls in DrawPlayerViewport
        /// pass mShipEffect as myEffect, so they reach the effect that draws.
        /// </summary>
        private void DrawShipModel(ShipType playerType, Matrix world, Effect myEffect, float energyAmount, bool energyOn)
        {
            myEffect.GraphicsDevice.DepthStencilState = DepthStencilState.Default;
            this.mShipEffect.Parameters["ColorTexture"].SetValue(this.ship_ColorTexture[(int)playerType]);
            this.mShipEffect.Parameters["GlowTexture"].SetValue(this.ship_GlowTexture[(int)playerType]);

            Model model = mShip_Model[(int)playerType];

            // With energy active the timer goes to the shader as it is; otherwise it is divided by
            // 100, so a timer of 50 sends 50 when active and 0.5 when not.
            if(energyOn)
            {
            this.mShipEffect.Parameters["EnergyAmount"].SetValue(energyAmount);
            }
            else
            {
            this.mShipEffect.Parameters["EnergyAmount"].SetValue(energyAmount/ 100.0f);
            }
            // The model needs at least two meshes, and three unless the type is Clu, or the
            // indexing below throws.
            Matrix[] transforms = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(transforms);
            ModelMesh mesh = model.Meshes[0];

            myEffect.Parameters["World"].SetValue(transforms[mesh.ParentBone.Index] * world);
            // One Apply covers all parts of this mesh because World and the textures don't change
            // between them.
            myEffect.CurrentTechnique.Passes[0].Apply();

            foreach (ModelMeshPart part in mesh.MeshParts)
            {
                this.mGraphics.GraphicsDevice.SetVertexBuffer(part.VertexBuffer);
                this.mGraphics.GraphicsDevice.Indices = part.IndexBuffer;
                this.mGraphics.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, part.VertexOffset, 0, part.NumVertices,
                    part.StartIndex, part.PrimitiveCount);
            }

            mesh = model.Meshes[1];
            myEffect.Parameters["World"].SetValue(transforms[mesh.ParentBone.Index] * world);
            myEffect.CurrentTechnique.Passes[0].Apply();
            foreach (ModelMeshPart part in mesh.MeshParts)
            {
                this.mGraphics.GraphicsDevice.SetVertexBuffer(part.VertexBuffer);
                this.mGraphics.GraphicsDevice.Indices = part.IndexBuffer;
                this.mGraphics.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, part.VertexOffset, 0, part.NumVertices,
                    part.StartIndex, part.PrimitiveCount);
            }

            // Switching textures before the next Apply makes the third mesh draw with the pilot
            // pair, while the first two already drew with the ship pair.
            this.mShipEffect.Parameters["ColorTexture"].SetValue(this.pilot_ColorTexture[(int)playerType]);
            this.mShipEffect.Parameters["GlowTexture"].SetValue(this.pilot_GlowTexture[(int)playerType]);

            // Clu's model gets no third-mesh draw, so for Clu the pilot textures set above are
            // bound but not drawn with.
            if (playerType != ShipType.Clu)
            {
                mesh = model.Meshes[2];
                myEffect.Parameters["World"].SetValue(transforms[mesh.ParentBone.Index] * world);
                myEffect.CurrentTechnique.Passes[0].Apply();
                foreach (ModelMeshPart part in mesh.MeshParts)
                {
                    this.mGraphics.GraphicsDevice.SetVertexBuffer(part.VertexBuffer);
                    this.mGraphics.GraphicsDevice.Indices = part.IndexBuffer;
                    this.mGraphics.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, part.VertexOffset, 0, part.NumVertices,
                     part.StartIndex, part.PrimitiveCount);
                }
            }
        }

        /// <summary>
        /// Same drawing as DrawModel_BasicEffect, but depth state is set through the passed
        /// effect's device; DrawLevel is its caller here.
        /// </summary>
        private void DrawCityModel_BasicEffect(Model model, Matrix world, BasicEffect basicEffectRef)
        {
            basicEffectRef.GraphicsDevice.DepthStencilState = DepthStencilState.Default;

            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (BasicEffect myEffect in mesh.Effects)
                {
                    Matrix[] transforms = new Matrix[model.Bones.Count];
                    model.CopyAbsoluteBoneTransformsTo(transforms);

                    myEffect.World = transforms[mesh.ParentBone.Index] * world;
                    myEffect.View = basicEffectRef.View;
                    myEffect.Projection = basicEffectRef.Projection;
                }
                mesh.Draw();
            }
        }

        /// <summary>
        /// True when every character of a matches b at the same position: "Glo" is a prefix of
        /// "Glow", "Glow" is not a prefix of "Glo", and an empty a is a prefix of any b. Characters
        /// are compared exactly, so case matters.
        /// </summary>
        protected bool IsPrefixOf(string a, string b)
        {
            for (int I = 0; I < a.Length; I++)
            {
                // b ran out before a did, so a is longer and cannot be a prefix.
                if (I >= b.Length)
                {
                    return false;
                }

                if (a[I] != b[I])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// True if the point touches any ribbon segment of a player who is alive or dead in play;
        /// players still in the menu add no ribbons. Stops at the first hit.
        /// </summary>
        protected bool PointRibbonCollisionCheck(Vector3 location)
        {
            List<RibbonSegment> ribbonListTemp = new List<RibbonSegment>();
            for (int I = 0; I < 4; I++)
            {
                // Dead players' ribbons still count, so a trail left behind still blocks spawn
                // points after its owner dies.
                if (this.mLocalPlayers[I].GetState() == PlayerStates.PlayingGame_Alive || this.mLocalPlayers[I].GetState() == PlayerStates.PlayingGame_Dead)
                {
                    ribbonListTemp.AddRange(this.mLocalPlayers[I].GetRibbonSegments());
                }
            }
            for (int I = 0; I < ribbonListTemp.Count; I++)
            {
                if (this.mCollisionManager.LocationRibbonCollisionCheck(location, ribbonListTemp[I]))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Tests a player against every in-play ribbon, its own included. On the first hit it
        /// counts a death, credits the ribbon's owner when that is another player, marks the player
        /// dead, ends its ribbon and restarts its respawn timer, then returns true.
        /// </summary>
        protected bool PlayerRibbonCollisionCheck(Player playerReference)
        {
            List<RibbonSegment> ribbonListTemp = new List<RibbonSegment>();
            for (int I = 0; I < 4; I++)
            {
                if (this.mLocalPlayers[I].GetState() == PlayerStates.PlayingGame_Alive || this.mLocalPlayers[I].GetState() == PlayerStates.PlayingGame_Dead)
                {
                    ribbonListTemp.AddRange(this.mLocalPlayers[I].GetRibbonSegments());
                }
            }

            for (int I = 0; I < ribbonListTemp.Count; I++)
            {
                if (this.mCollisionManager.PlayerRibbonCollisionCheck(playerReference, ribbonListTemp[I]))
                {
                    playerReference.IncreaseDeaths();

                    // Hitting one's own ribbon counts a death but gives no score and plays no
                    // sound, since PlayKillSoundEffects runs only inside this branch.
                    if (playerReference.GetPlayerIndex() != ribbonListTemp[I].GetOwner())
                    {
                        // The owner is found by the segment's PlayerIndex, and the kill sound is
                        // chosen from the owner's ship type and the victim's.
                        this.PlayKillSoundEffects(this.GetPlayer(ribbonListTemp[I].GetOwner()).GetShipType(), playerReference.GetShipType(), true);
                        this.GetPlayer(ribbonListTemp[I].GetOwner()).IncreaseScore();
                    }

                    // The method returns right after these steps, so one call counts at most one
                    // death even if several segments overlap the player.
                    playerReference.SetState(PlayerStates.PlayingGame_Dead);
                    playerReference.mShip.EndRibbon();
                    playerReference.ResetRespawnTimer();

                    return true;
                }
            }
            return false;
        }

        public StageLimits GetStageLimits()
        {
            return this.mStage.GetStageLimits();
        }

        /// <summary>
        /// Splits the full-window viewport among joined players and rebuilds the two small render
        /// targets. Counts above 4 or below 0 return without changing anything; 0 only restores the
        /// full viewport and rebuilds the targets.
        /// </summary>
        public void SetupViewports(int numberOfLocalPlayers)
        {
            if (numberOfLocalPlayers > 4)
            {
                return;
            }
            else if (numberOfLocalPlayers < 0)
            {
                return;
            }

            // Resetting first matters because every split below reads the device viewport; without
            // it a second call would split a view that is already split.
            this.mGraphics.GraphicsDevice.Viewport = this.mFullWindowViewport;

            // One player: the first joined player, in list order, gets the whole window.
            if (numberOfLocalPlayers == 1)
            {
                for (int I = 0; I < 4; I++)
                {
                    if (this.mLocalPlayers[I].GetState() != PlayerStates.MainMenu_WaitForInitalInput)
                    {
                        this.mLocalPlayers[I].SetViewport(this.mGraphics.GraphicsDevice.Viewport);
                        I = 5;
                    }
                }
            }
            else if (numberOfLocalPlayers == 2)
            {
                // Two players: full width and half height, stacked. At 1280x720 the first joined
                // player gets (0, 0, 1280, 360) and the second (0, 360, 1280, 360).
                int y = 0;
                for (int I = 0; I < 4; I++)
                {
                    if (this.mLocalPlayers[I].GetState() != PlayerStates.MainMenu_WaitForInitalInput)
                    {
                        this.mLocalPlayers[I].SetViewport(new Viewport(this.mGraphics.GraphicsDevice.Viewport.X,
                            this.mGraphics.GraphicsDevice.Viewport.Y + y,
                            this.mGraphics.GraphicsDevice.Viewport.Width,
                            this.mGraphics.GraphicsDevice.Viewport.Height / 2));
                        y += (this.mGraphics.GraphicsDevice.Viewport.Height / 2);
                    }
                }
            }
            else if (numberOfLocalPlayers == 3)
            {
                // Three players fill the top-left, top-right and bottom-left quarters in list
                // order; the bottom-right quarter is left to no one.
                int positionNumber = 1;
                for (int I = 0; I < 4; I++)
                {
                    if (this.mLocalPlayers[I].GetState() != PlayerStates.MainMenu_WaitForInitalInput)
                    {
                        if (positionNumber == 1)
                        {
                            this.mLocalPlayers[I].SetViewport(new Viewport(this.mGraphics.GraphicsDevice.Viewport.X,
                            this.mGraphics.GraphicsDevice.Viewport.Y,
                            this.mGraphics.GraphicsDevice.Viewport.Width / 2,
                            this.mGraphics.GraphicsDevice.Viewport.Height / 2));
                        }
                        else if (positionNumber == 2)
                        {
                            this.mLocalPlayers[I].SetViewport(new Viewport(this.mGraphics.GraphicsDevice.Viewport.X + this.mGraphics.GraphicsDevice.Viewport.Width / 2,
                            this.mGraphics.GraphicsDevice.Viewport.Y,
                            this.mGraphics.GraphicsDevice.Viewport.Width / 2,
                            this.mGraphics.GraphicsDevice.Viewport.Height / 2));
                        }
                        else if (positionNumber == 3)
                        {
                            this.mLocalPlayers[I].SetViewport(new Viewport(this.mGraphics.GraphicsDevice.Viewport.X,
                            this.mGraphics.GraphicsDevice.Viewport.Y + this.mGraphics.GraphicsDevice.Viewport.Height / 2,
                            this.mGraphics.GraphicsDevice.Viewport.Width / 2,
                            this.mGraphics.GraphicsDevice.Viewport.Height / 2));
                        }
                        positionNumber++;
                    }
                }
            }
            else if (numberOfLocalPlayers == 4)
            {
                // Four players get fixed quarters by list position whatever their state: 0
                // top-left, 1 top-right, 2 bottom-left, 3 bottom-right. At 1280x720 the entry at
                // index 3 gets (640, 360, 640, 360).
                this.mLocalPlayers[0].SetViewport(new Viewport(this.mGraphics.GraphicsDevice.Viewport.X,
                    this.mGraphics.GraphicsDevice.Viewport.Y,
                    this.mGraphics.GraphicsDevice.Viewport.Width / 2,
                    this.mGraphics.GraphicsDevice.Viewport.Height / 2));

                this.mLocalPlayers[1].SetViewport(new Viewport(this.mGraphics.GraphicsDevice.Viewport.X + this.mGraphics.GraphicsDevice.Viewport.Width / 2,
                    this.mGraphics.GraphicsDevice.Viewport.Y,
                    this.mGraphics.GraphicsDevice.Viewport.Width / 2,
                    this.mGraphics.GraphicsDevice.Viewport.Height / 2));

                this.mLocalPlayers[2].SetViewport(new Viewport(this.mGraphics.GraphicsDevice.Viewport.X,
                    this.mGraphics.GraphicsDevice.Viewport.Y + this.mGraphics.GraphicsDevice.Viewport.Height / 2,
                    this.mGraphics.GraphicsDevice.Viewport.Width / 2,
                    this.mGraphics.GraphicsDevice.Viewport.Height / 2));

                this.mLocalPlayers[3].SetViewport(new Viewport(this.mGraphics.GraphicsDevice.Viewport.X + this.mGraphics.GraphicsDevice.Viewport.Width / 2,
                    this.mGraphics.GraphicsDevice.Viewport.Y + this.mGraphics.GraphicsDevice.Viewport.Height / 2,
                    this.mGraphics.GraphicsDevice.Viewport.Width / 2,
                    this.mGraphics.GraphicsDevice.Viewport.Height / 2));
            }
            // The blur targets are rebuilt at a third of player one's viewport, so 640x360 becomes
            // 213x120. They replace, and release, the targets made before. A multisample
            // count of 0 asks for none: MonoGame builds a multisampled buffer for a count of 1
            // but never resolves it into the target's texture.
            this.renderTarget1.Dispose();
            this.renderTarget2.Dispose();
            this.renderTarget1 = new RenderTarget2D(this.mGraphics.GraphicsDevice,
                this.GetPlayer(PlayerIndex.One).GetViewport().Width / 3,
                this.GetPlayer(PlayerIndex.One).GetViewport().Height / 3,
                true, SurfaceFormat.Vector4, DepthFormat.Depth24Stencil8, 0, RenderTargetUsage.PreserveContents);

            this.renderTarget2 = new RenderTarget2D(this.mGraphics.GraphicsDevice,
                this.GetPlayer(PlayerIndex.One).GetViewport().Width / 3,
                this.GetPlayer(PlayerIndex.One).GetViewport().Height / 3,
                true, SurfaceFormat.Vector4, DepthFormat.Depth24Stencil8, 0, RenderTargetUsage.PreserveContents);
        }

        /// <summary>
        /// Stores the graphics and content managers, then builds the sprite batch, the two
        /// BasicEffects, the blend states and the render targets. Must run before LoadContent,
        /// InitializePlayers and any drawing, and while the device viewport still covers the whole
        /// window.
        /// </summary>
        public void SetDevices(GraphicsDeviceManager graphicsDeviceManager, ContentManager contentManager)
        {
            this.mGraphics = graphicsDeviceManager;
            this.mContentManager = contentManager;
            this.mSpriteBatch = new SpriteBatch(this.mGraphics.GraphicsDevice);

            this.mFullWindowViewport = this.mGraphics.GraphicsDevice.Viewport;

            // Textured and lit with the three default directional lights; it draws the city and
            // holds the view and projection that ship matrices are built from.
            this.mBasicEffect = new BasicEffect(mGraphics.GraphicsDevice);
            this.mBasicEffect.TextureEnabled = true;
            this.mBasicEffect.EnableDefaultLighting();
            this.mBasicEffect.DirectionalLight0.Enabled = true;
            this.mBasicEffect.DirectionalLight1.Enabled = true;
            this.mBasicEffect.DirectionalLight2.Enabled = true;

            // Unlit and colored per vertex, which fits the ribbon vertices that carry their own
            // colors.
            this.mRibbonEffect = new BasicEffect(mGraphics.GraphicsDevice);
            this.mRibbonEffect.LightingEnabled = false;
            this.mRibbonEffect.VertexColorEnabled = true;
            this.mRibbonEffect.TextureEnabled = false;

            // This order fixes the EffectTechniques mapping: Color at 0 and Glow at 1.
            this.effectNames.Add("Color");
            this.effectNames.Add("Glow");

            //Defines A BlendeState For The Sprite Batch Regular Rendering
            this.mRegularBlendState.ColorBlendFunction = BlendFunction.Add;
            // Source times one plus destination times zero: the drawn color replaces what was
            // there. Graphics state objects can't be changed once the device has used them, so
            // these settings have to be made before any draw binds them.
            this.mRegularBlendState.ColorSourceBlend = Blend.One;
            this.mRegularBlendState.ColorDestinationBlend = Blend.Zero;

            //Defines A BlendeState For The Sprite Batch Glow Rendering
            this.mClearBlendState.ColorBlendFunction = BlendFunction.Add;
            // One plus one: colors add, so 0.5 drawn over 0.25 gives 0.75, and in a normalized
            // format the sum is capped at 1.
            this.mClearBlendState.ColorSourceBlend = Blend.One;
            this.mClearBlendState.ColorDestinationBlend = Blend.One;

            //Defines A BlendeState For The Sprite Batch Glow Rendering
            this.mGlowBlendState.ColorBlendFunction = BlendFunction.Max;
            // Max keeps the brighter of source and destination per channel: 0.5 over 0.25 stays
            // 0.5, and 0.25 over 0.5 also stays 0.5.
            this.mGlowBlendState.ColorSourceBlend = Blend.One;
            this.mGlowBlendState.ColorDestinationBlend = Blend.One;

            // PreserveContents keeps this target's pixels when another target is bound and this
            // one is bound again later. The multisample count is 0, as in SetupViewports.
            this.sceneRenderTarget = new RenderTarget2D(mGraphics.GraphicsDevice,
                mGraphics.PreferredBackBufferWidth,
                mGraphics.PreferredBackBufferHeight,
                true, this.mGraphics.GraphicsDevice.DisplayMode.Format,
                mGraphics.PreferredDepthStencilFormat, 0,
                RenderTargetUsage.PreserveContents);

            // Made at half the back buffer with default usage; SetupViewports disposes and
            // replaces both, and InitializePlayers calls it.
            this.renderTarget1 = new RenderTarget2D(mGraphics.GraphicsDevice,
                mGraphics.PreferredBackBufferWidth / 2,
                mGraphics.PreferredBackBufferHeight / 2,
                true, this.mGraphics.GraphicsDevice.DisplayMode.Format,
                mGraphics.PreferredDepthStencilFormat);

            this.renderTarget2 = new RenderTarget2D(mGraphics.GraphicsDevice,
                mGraphics.PreferredBackBufferWidth / 2,
                mGraphics.PreferredBackBufferHeight / 2,
                true, this.mGraphics.GraphicsDevice.DisplayMode.Format,
                mGraphics.PreferredDepthStencilFormat);

            // Same size, format and usage as sceneRenderTarget.
            this.glowRenderTarget = new RenderTarget2D(mGraphics.GraphicsDevice,
                mGraphics.PreferredBackBufferWidth,
                mGraphics.PreferredBackBufferHeight,
                true, this.mGraphics.GraphicsDevice.DisplayMode.Format,
                mGraphics.PreferredDepthStencilFormat, 0,
                RenderTargetUsage.PreserveContents);
        }

        /// <summary>
        /// Takes the list by reference, so both states see the same Player objects and any add or
        /// removal.
        /// </summary>
        public void SetLocalPlayers(List<Player> players)
        {
            this.mLocalPlayers = players;
        }

        public void SetUpGameState(Basic_GameState gameStateRef)
        {
            // This shares the other state's game, content manager, player list, models, effects
            // and collision manager by reference, so changes to players are seen by both states.
            // SetDevices runs first because it builds a SpriteBatch and render targets; the shared
            // SpriteBatch and effects then replace the new ones, which are released.
            this.mGame = gameStateRef.mGame;
            this.SetDevices(gameStateRef.mGraphics, gameStateRef.mContentManager);
            this.mSpriteBatch.Dispose();
            this.mSpriteBatch = gameStateRef.mSpriteBatch;
            this.mContentManager = gameStateRef.mContentManager;
            this.SetLocalPlayers(gameStateRef.mLocalPlayers);
            this.SetUpModels(gameStateRef);
            this.mBasicEffect.Dispose();
            this.mRibbonEffect.Dispose();
            this.SetUpEffects(gameStateRef);

            // The collision manager this state built is dropped in favor of the shared one, which
            // already holds the ship bounding volumes.
            this.mCollisionManager = gameStateRef.mCollisionManager;
        }

        /// <summary>
        /// Copies references for entries 0 to 3 of the ship model array; entries 4 and 5 keep
        /// whatever this state already held.
        /// </summary>
        public void SetUpModels(Basic_GameState gameStateRef)
        {
            for (int I = 0; I < 4; I++)
            {
                this.mShip_Model[I] = gameStateRef.mShip_Model[I];
            }
        }

        /// <summary>
        /// Shares the effect objects themselves, so a technique or parameter set while one state
        /// draws is still set when the other draws.
        /// </summary>
        public void SetUpEffects(Basic_GameState gameStateRef)
        {
            this.mBasicEffect = gameStateRef.mBasicEffect;
            this.mRibbonEffect = gameStateRef.mRibbonEffect;
            this.mShipEffect = gameStateRef.mShipEffect;
            this.mGaussianBlurEffect = gameStateRef.mGaussianBlurEffect;
            this.mBloomCombineEffect = gameStateRef.mBloomCombineEffect;
        }

        /// <summary>
        /// Places every joined player on a different random spawn point, facing a point 800 units
        /// above the origin, with an invincibility timer of 100 and 3 health. Used indexes are
        /// tracked only within one call.
        /// </summary>
        public void SpawnPlayers()
        {
            List<SpawnPoint> spawnPoints = this.mStage.GetSpawnPoints();
            int randomNumber = 0;
            List<int> usedSpawnPoints = new List<int>();
            for (int I = 0; I < this.mLocalPlayers.Count; I++)
            {
                if (this.mLocalPlayers[I].GetState() != PlayerStates.MainMenu_WaitForInitalInput)
                {
                    if (usedSpawnPoints.Count == 0)
                    {
                        randomNumber = this.mRandomSpawnPoint.Next(spawnPoints.Count - 1);
                        this.mLocalPlayers[I].mShip.SetPosition(spawnPoints[randomNumber].mSpawnPosition);
                        // CreateWorld with forward equal to target minus spawn: a spawn at (100,
                        // 0, 0) faces along (-100, 800, 0), toward (0, 800, 0), with world Y as
                        // up.
                        this.mLocalPlayers[I].mShip.SetOrientation(Matrix.CreateWorld(Vector3.Zero, new Vector3(0.0f, 800.0f, 0.0f) - spawnPoints[randomNumber].mSpawnPosition, new Vector3(0.0f, 1.0f, 0.0f)));
                        this.mLocalPlayers[I].SetInvincibleTimer(100);
                        this.mLocalPlayers[I].mShip.SetHealth(3);
                        usedSpawnPoints.Add(randomNumber);
                    }
                    else
                    {
                        // Redraws until the index is not yet taken by an earlier player in this
                        // call.
                        bool isUsed = true;
                        while (isUsed)
                        {
                            isUsed = false;
                            randomNumber = this.mRandomSpawnPoint.Next(spawnPoints.Count - 1);
                            for (int J = 0; J < usedSpawnPoints.Count; J++)
                            {
                                if (usedSpawnPoints[J] == randomNumber)
                                {
                                    isUsed = true;
                                }
                            }
                        }
                        this.mLocalPlayers[I].mShip.SetPosition(spawnPoints[randomNumber].mSpawnPosition);
                        this.mLocalPlayers[I].mShip.SetOrientation(Matrix.CreateWorld(Vector3.Zero, new Vector3(0.0f, 800.0f, 0.0f) - spawnPoints[randomNumber].mSpawnPosition, new Vector3(0.0f, 1.0f, 0.0f)));
                        this.mLocalPlayers[I].SetInvincibleTimer(100);
                        this.mLocalPlayers[I].mShip.SetHealth(3);
                        usedSpawnPoints.Add(randomNumber);
                    }
                }
            }
        }

        /// <summary>
        /// Brings a player back into play at a random spawn point, making up to ten more draws to
        /// find one whose position touches no ribbon, then clears velocity and orientation, marks
        /// the player alive and restores invincibility, health and energy.
        /// </summary>
        public void RespawnPlayer(Player playerReference)
        {
            List<SpawnPoint> spawnPoints = this.mStage.GetSpawnPoints();
            int randomNumber = this.mRandomSpawnPoint.Next(spawnPoints.Count - 1);
            int safeGuardCounter = 0;
            while (this.PointRibbonCollisionCheck(spawnPoints[randomNumber].mSpawnPosition) && safeGuardCounter < 10)
            {
                safeGuardCounter++;
                randomNumber = this.mRandomSpawnPoint.Next(spawnPoints.Count - 1);
            }

            if (safeGuardCounter <= 10)
            {
                playerReference.mShip.SetPosition(spawnPoints[randomNumber].mSpawnPosition);
                playerReference.mShip.SetVelocity(Vector3.Zero);
                // Zero yaw, pitch and roll gives the identity, so the ship faces the default
                // forward rather than the direction SpawnPlayers sets.
                playerReference.mShip.SetOrientation(Matrix.CreateFromYawPitchRoll(0f, 0f, 0f));
                playerReference.SetState(PlayerStates.PlayingGame_Alive);
                playerReference.SetInvincibleTimer(100);
                playerReference.mShip.ResetHealth();
                playerReference.mShip.ResetEnergy();

            }
        }

        /// <summary>
        /// Setting an earlier stage makes the later bloom passes draw without their effects, so
        /// that stage's output is what reaches the screen.
        /// </summary>
        public IntermediateBuffer ShowBuffer
        {
            get { return this.showBuffer; }
            set { this.showBuffer = value; }
        }

        /// <summary>
        /// Binds renderTarget and fills all of it with texture, sized to the target's width and
        /// height.
        /// </summary>
        protected void DrawFullscreenQuad(Texture2D texture, RenderTarget2D renderTarget, Effect effect, IntermediateBuffer currentBuffer)
        {
            this.mGraphics.GraphicsDevice.SetRenderTarget(renderTarget);
            this.DrawFullscreenQuad(texture,
                                    renderTarget.Width, renderTarget.Height,
                                    effect, currentBuffer);
        }

        /// <summary>
        /// When showBuffer comes before currentBuffer the pass draws without its effect: with
        /// ShowBuffer at BlurredHorizontally, a pass tagged BlurredBothWays copies the texture
        /// unchanged. Opaque blending overwrites the target.
        /// </summary>
        protected void DrawFullscreenQuad(Texture2D texture, int width, int height, Effect effect, IntermediateBuffer currentBuffer)
        {
            if (this.showBuffer < currentBuffer)
            {
                effect = null;
            }

            // Begin a sprite batch using the specified effect.
            this.mSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Opaque, null, null, null, effect);

            // Draw the texture using the full size of the render target.
            this.mSpriteBatch.Draw(texture, new Rectangle(0, 0, width, height), Color.White);

            this.mSpriteBatch.End();
        }

        /// <summary>
        /// dx and dy are the texture-coordinate step of one texel along the blur direction and
        /// scale every tap offset; a horizontal blur over a target 213 texels wide would pass dx =
        /// 1/213 and dy = 0.
        /// </summary>
        protected void SetBlurEffectParameters(float dx, float dy)
        {
            // Look up the sample weight and offset effect parameters.
            EffectParameter weightsParameter, offsetsParameter;

            // Both arrays must exist in the effect; the length of SampleWeights sets how many taps
            // are built and is used for SampleOffsets too.
            weightsParameter = this.mGaussianBlurEffect.Parameters["SampleWeights"];
            offsetsParameter = this.mGaussianBlurEffect.Parameters["SampleOffsets"];

            // Look up how many samples our gaussian blur effect supports.
            int sampleCount = weightsParameter.Elements.Count;

            // Create temporary arrays for computing our filter settings.
            float[] sampleWeights = new float[sampleCount];
            Vector2[] sampleOffsets = new Vector2[sampleCount];

            // The first sample always has a zero offset.
            sampleWeights[0] = this.ComputeGaussianBlur(0);
            sampleOffsets[0] = new Vector2(0);

            // Maintain a sum of all the weighting values.
            float totalWeights = sampleWeights[0];

            // Add pairs of additional sample taps, positioned
            // along a line in both directions from the center.
            for (int I = 0; I < sampleCount / 2; I++)
            {
                // Store weights for the positive and negative taps.
                float weight = this.ComputeGaussianBlur(I + 1);

                // Index 0 is the center, odd indexes hold positive taps and even indexes their
                // negative mirrors. Writing index I * 2 + 2 needs an odd array length: 15 samples
                // give 7 pairs filling indexes 1 to 14.
                sampleWeights[I * 2 + 1] = weight;
                sampleWeights[I * 2 + 2] = weight;

                totalWeights += weight * 2;

                // To get the maximum amount of blurring from a limited number of
                // pixel shader samples, we take advantage of the bilinear filtering
                // hardware inside the texture fetch unit. If we position our texture
                // coordinates exactly halfway between two texels, the filtering unit
                // will average them for us, giving two samples for the price of one.
                // This allows us to step in units of two texels per sample, rather
                // than just one at a time. The 1.5 offset kicks things off by
                // positioning us nicely in between two texels.
                float sampleOffset = I * 2 + 1.5f;

                // With 15 samples the offsets are 1.5, 3.5 and so on up to 13.5 texels each way;
                // at dx = 1/200 the third pair sits at plus and minus 5.5/200 = 0.0275.
                Vector2 delta = new Vector2(dx, dy) * sampleOffset;

                // Store texture coordinate offsets for the positive and negative taps.
                sampleOffsets[I * 2 + 1] = delta;
                sampleOffsets[I * 2 + 2] = -delta;
            }

            // Normalize the list of sample weightings, so they will always sum to one.
            for (int i = 0; i < sampleWeights.Length; i++)
            {
                // Dividing by the total, which counted each pair's weight twice, makes the weights
                // sum to one so the blur neither brightens nor darkens the image.
                sampleWeights[i] /= totalWeights;
            }

            // Tell the effect about our new filter settings.
            weightsParameter.SetValue(sampleWeights);
            offsetsParameter.SetValue(sampleOffsets);
        }

        /// <summary>
        /// Gaussian curve with BlurAmount as theta, evaluated at tap distance n. The leading factor
        /// is the same for all taps, so after normalization only the exponential matters: with
        /// theta 2, tap 2 weighs exp(-4/8), about 0.61 of the center tap.
        /// </summary>
        float ComputeGaussianBlur(float n)
        {
            float theta = Settings.BlurAmount;

            return (float)((1.0 / Math.Sqrt(2 * Math.PI * theta)) *
                           Math.Exp(-(n * n) / (2 * theta * theta)));
        }

        /// <summary>
        /// Counts joined players among the first four entries; a player still waiting for initial
        /// input doesn't count.
        /// </summary>
        protected int GetNumberOfActivePlayers()
        {
            int ActivePlayers = 0;
            for (int p = 0; p < 4; p++)
            {
                if (this.mLocalPlayers[p].GetState() != PlayerStates.MainMenu_WaitForInitalInput)
                {
                    ActivePlayers++;
                }
            }
            return ActivePlayers;
        }

        /// <summary>
        /// Plays the victim's death sound first, then the kill sound for this killer and victim
        /// pair. A pair of the same type has no branch, so only the death sound plays.
        /// </summary>
        protected void PlayKillSoundEffects(ShipType killer, ShipType killed, bool hasKiller)
        {
            this.deathSoundInstance[(int)killed].Play();
            if (killed == ShipType.BlackGuard)
            {
                // With hasKiller false only the death sound plays.
                if (hasKiller)
                {
                    if (killer == ShipType.Iso)
                    {
                        this.isoKillBlackGuardSoundInstance.Play();
                    }
                    else if (killer == ShipType.Tron)
                    {
                        this.tronKillBlackGuardSoundInstance.Play();
                    }
                    else if (killer == ShipType.Virus)
                    {
                        this.virusKillBlackGuardSoundInstance.Play();
                    }
                    else if (killer == ShipType.Clu)
                    {
                        this.cluKillBlackGuardSoundInstance.Play();
                    }
                }
            }
            else if (killed == ShipType.Iso)
            {
                if (hasKiller)
                {
                    if (killer == ShipType.Virus)
                    {
                        this.virusKillIsoSoundInstance.Play();
                    }
                    else if (killer == ShipType.Tron)
                    {
                        this.tronKillIsoSoundInstance.Play();
                    }
                    else if (killer == ShipType.BlackGuard)
                    {
                        this.blackGuardKillIsoSoundInstance.Play();
                    }
                    else if (killer == ShipType.Clu)
                    {
                        this.cluKillIsoSoundInstance.Play();
                    }
                }
            }
            else if (killed == ShipType.Tron)
            {
                if (hasKiller)
                {
                    if (killer == ShipType.Iso)
                    {
                        this.isoKillTronSoundInstance.Play();
                    }
                    else if (killer == ShipType.BlackGuard)
                    {
                        this.blackGuardKillTronSoundInstance.Play();
                    }
                    else if (killer == ShipType.Virus)
                    {
                        this.virusKillTronSoundInstance.Play();
                    }
                    else if (killer == ShipType.Clu)
                    {
                        this.cluKillTronSoundInstance.Play();
                    }
                }
            }
            else if (killed == ShipType.Virus)
            {
                if (hasKiller)
                {
                    if (killer == ShipType.Iso)
                    {
                        this.isoKillVirusSoundInstance.Play();
                    }
                    else if (killer == ShipType.BlackGuard)
                    {
                        this.blackGuardKillVirusSoundInstance.Play();
                    }
                    else if (killer == ShipType.Tron)
                    {
                        this.tronKillVirusSoundInstance.Play();
                    }
                    else if (killer == ShipType.Clu)
                    {
                        this.cluKillVirusSoundInstance.Play();
                    }
                }
            }
            else if (killed == ShipType.Clu)
            {
                if (hasKiller)
                {
                    if (killer == ShipType.Iso)
                    {
                        this.isoKillCluSoundInstance.Play();
                    }
                    else if (killer == ShipType.BlackGuard)
                    {
                        this.blackGuardKillCluSoundInstance.Play();
                    }
                    else if (killer == ShipType.Tron)
                    {
                        this.tronKillCluSoundInstance.Play();
                    }
                    else if (killer == ShipType.Virus)
                    {
                        this.virusKillCluSoundInstance.Play();
                    }
                }
            }
        }
        /// <summary>
        /// Draws each joined player's bullets with the shared bullet model, textured by ship type,
        /// using the view and projection DrawPlayerViewport left on mRibbonEffect.
        /// </summary>
        protected void DrawBullets()
        {
            this.mShipEffect.Parameters["EnergyAmount"].SetValue(200f);
            this.mRibbonEffect.World = Matrix.Identity;
            for (int I = 0; I < 4; I++)
            {
                if (this.mLocalPlayers[I].GetState() != PlayerStates.MainMenu_WaitForInitalInput)
                {
                    // Picked once per player; every bullet of that player uses it.
                    Texture2D ourBulletColorTexture = this.bullet_ColorTexture[(int)this.mLocalPlayers[I].GetShipType()];
                    List<Bullet> ourBullets = mLocalPlayers[I].GetBullets();
                    for (int j = 0; j < ourBullets.Count; j++)
                    {
                        foreach (ModelMesh mesh in this.mBulletModel.Meshes)
                        {
                            foreach (BasicEffect myEffect in mesh.Effects)
                            {
                                // Texture and matrices are set again for each bullet because all
                                // bullets share one model and its effects.
                                myEffect.TextureEnabled = true;
                                Matrix[] transforms = new Matrix[this.mBulletModel.Bones.Count];
                                this.mBulletModel.CopyAbsoluteBoneTransformsTo(transforms);

                                // Bone transform, then 5% scale, a 180 degree turn about Y and the
                                // firing player's current ship orientation, then a move to the
                                // bullet's position.
                                myEffect.World = transforms[mesh.ParentBone.Index] * (Matrix.CreateScale(0.05f)) * (Matrix.CreateFromYawPitchRoll(MathHelper.ToRadians(180), 0f, 0f)) * this.mLocalPlayers[I].GetShip().GetOrientation() * Matrix.CreateTranslation(ourBullets[j].GetPosition());
                                myEffect.View = this.mRibbonEffect.View;
                                myEffect.Projection = this.mRibbonEffect.Projection;
                                myEffect.Texture = ourBulletColorTexture;
                            }
                            mesh.Draw();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Largest score among the first four players; 0 when nobody has scored.
        /// </summary>
        protected uint GetHighestScore()
        {
            uint scoreTemp = 0;
            for (int I = 0; I < 4; I++)
            {
                if (this.mLocalPlayers[I].GetScore() > scoreTemp)
                {
                    scoreTemp = this.mLocalPlayers[I].GetScore();
                }
            }
            return scoreTemp;
        }

        /// <summary>
        /// Sends every player in the list, not only the first four, back to waiting for initial
        /// input and resets ship energy; scores and positions are left as they are.
        /// </summary>
        protected void ResetPlayers()
        {
            for (int I = 0; I < this.mLocalPlayers.Count; I++)
            {
                this.mLocalPlayers[I].SetState(PlayerStates.MainMenu_WaitForInitalInput);
                this.mLocalPlayers[I].mShip.ResetEnergy();
            }
        }
    }
}
