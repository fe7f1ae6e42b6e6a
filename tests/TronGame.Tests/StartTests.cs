using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;
using TronGame.Classes.Game_State_Manager_Classes;
using TronGame.Classes.Player_Classes;
using Xunit;

namespace TronGame.Tests
{
    [Collection("Game")]
    public class StartTests
    {
        private readonly GameFixture mFixture;

        public StartTests(GameFixture fixture)
        {
            mFixture = fixture;
        }

        [Fact]
        public void TheGameOpensOnTheTitleScreenWithItsMusic()
        {
            mFixture.Run(game =>
            {
                game.Restart();
                game.RunOneFrame();

                MainMenu_GameState title = Assert.IsType<MainMenu_GameState>(game.mCurrentGameState);
                Assert.Equal(PlayerStates.MainMenu_WaitForInitalInput, title.GetPlayer(PlayerIndex.One).GetState());
                Assert.Equal(MediaState.Playing, MediaPlayer.State);
                Assert.Same(game.Content.Load<Song>("Audio\\Music\\MenuIntro"), MediaPlayer.Queue.ActiveSong);
            });
        }

        [Fact]
        public void SpaceJoinsAndEnterStartsAMatchForTheJoinedPlayer()
        {
            mFixture.Run(game =>
            {
                PlayingGame_GameState match = game.StartMatch();

                Assert.Equal(PlayerStates.PlayingGame_Alive, match.GetPlayer(PlayerIndex.One).GetState());
                Assert.Equal(PlayerStates.MainMenu_WaitForInitalInput, match.GetPlayer(PlayerIndex.Two).GetState());
                // The match draws and runs its own frames.
                for (int frame = 0; frame < 5; frame++)
                {
                    game.RunOneFrame();
                }
                Assert.Same(match, game.mCurrentGameState);
            });
        }
    }
}
