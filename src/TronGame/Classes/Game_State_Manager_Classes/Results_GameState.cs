using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using TronGame.Classes.Player_Classes;

namespace TronGame.Classes.Game_State_Manager_Classes
{
    /// <summary>
    /// The screen after a match. It lists each joined player's jet and score over the full window
    /// and names the winner. Start on any gamepad, or Enter, goes back to the title screen with
    /// fresh players.
    /// </summary>
    class Results_GameState : Basic_GameState
    {
        public override void Update(float deltaTime)
        {
            bool startPressed = Keyboard.GetState().IsKeyDown(Keys.Enter);
            for (int x = 0; x < mLocalPlayers.Count; ++x)
            {
                if (GamePad.GetState(mLocalPlayers[x].GetPlayerIndex()).Buttons.Start == ButtonState.Pressed)
                {
                    startPressed = true;
                }
            }

            if (startPressed == true && gameStateSwitch == null)
            {
                // The title screen is set up the way Game1 sets up the first one, with new players
                // whose scores start at zero; Game1 loads its content on the switch.
                MainMenu_GameState titleGameState = new MainMenu_GameState();
                titleGameState.SetGame(mGame);
                titleGameState.SetDevices(mGraphics, mContentManager);
                titleGameState.InitializePlayers();
                titleGameState.SetUpTitleScreen();
                gameStateSwitch = titleGameState;
            }
        }

        public override void Draw(bool IsRunningSlowly)
        {
            mGraphics.GraphicsDevice.Viewport = mFullWindowViewport;

            mSpriteBatch.Begin();

            Vector2 linePosition = new Vector2(mFullWindowViewport.Width * 0.3f, mFullWindowViewport.Height * 0.15f);
            mSpriteBatch.DrawString(mTronFont, "Results", linePosition, Color.White, 0.0f, Vector2.Zero, 2.0f, SpriteEffects.None, 0.0f);

            // The first joined player holding the highest score is named the winner.
            uint highestScore = GetHighestScore();
            int winnerNumber = 0;
            for (int x = 0; x < mLocalPlayers.Count; ++x)
            {
                if (mLocalPlayers[x].GetState() != PlayerStates.MainMenu_WaitForInitalInput)
                {
                    if (winnerNumber == 0 && mLocalPlayers[x].GetScore() == highestScore)
                    {
                        winnerNumber = x + 1;
                    }
                    linePosition.Y += mTronFont.LineSpacing * 2.0f;
                    mSpriteBatch.DrawString(mTronFont, "Player " + (x + 1) + "    " + mLocalPlayers[x].GetShipType() + "    " + mLocalPlayers[x].GetScore(),
                                            linePosition, Color.White, 0.0f, Vector2.Zero, 1.5f, SpriteEffects.None, 0.0f);
                }
            }

            linePosition.Y += mTronFont.LineSpacing * 3.0f;
            mSpriteBatch.DrawString(mTronFont, "Player " + winnerNumber + " wins", linePosition, Color.White, 0.0f, Vector2.Zero, 2.0f, SpriteEffects.None, 0.0f);

            linePosition.Y += mTronFont.LineSpacing * 3.0f;
            mSpriteBatch.DrawString(mTronFont, "Press Start or Enter", linePosition, Color.White);

            mSpriteBatch.End();
        }
    }
}
