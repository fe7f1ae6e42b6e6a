using Microsoft.Xna.Framework;
using TronGame.Classes.Game_State_Manager_Classes;

namespace TronGame
{
    /// <summary>
    /// This is the main type for your game. It runs the current game state and switches to the
    /// state that the current one hands over.
    /// </summary>
    public class Game1 : Game
    {
        GraphicsDeviceManager graphics;

        /** The state being updated and drawn; the tests read it */
        internal IGameState mCurrentGameState;

        public Game1()
        {
            graphics = new GraphicsDeviceManager(this);
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;
            Content.RootDirectory = "Content";
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load all of your content.
        /// The game starts on the title screen.
        /// </summary>
        protected override void LoadContent()
        {
            MainMenu_GameState mainMenuGameState = new MainMenu_GameState();
            mainMenuGameState.SetGame(this);
            mainMenuGameState.SetDevices(graphics, Content);
            mainMenuGameState.InitializePlayers();
            mainMenuGameState.LoadContent();
            mainMenuGameState.LoadSpecificContent();
            mainMenuGameState.SetUpTitleScreen();
            mCurrentGameState = mainMenuGameState;
        }

        /// <summary>
        /// Allows the game to run logic. The states take deltaTime in sixtieths of a second, 1.0
        /// an update at the fixed 60 Hz step.
        /// </summary>
        protected override void Update(GameTime gameTime)
        {
            float deltaTime = (float)(gameTime.ElapsedGameTime.TotalSeconds * 60.0);
            mCurrentGameState.Update(deltaTime);

            IGameState nextGameState = mCurrentGameState.GetGameStateSwitch();
            if (nextGameState != null)
            {
                mCurrentGameState = nextGameState;
                mCurrentGameState.LoadContent();
                mCurrentGameState.LoadSpecificContent();
            }

            // Updates the particle systems that the playing state adds to Components.
            base.Update(gameTime);
        }

        /// <summary>
        /// This is called when the game should draw itself. The menu draws in 3D without clearing,
        /// so the window's depth buffer is cleared here first.
        /// </summary>
        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);

            mCurrentGameState.Draw(gameTime.IsRunningSlowly);

            base.Draw(gameTime);
        }
    }
}
