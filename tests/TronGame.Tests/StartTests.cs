/*
 * Two xUnit tests drive the game through a shared fixture: one checks that a fresh start shows the
 * main menu with its intro song playing, the other joins player one, starts a match and checks
 * that the jet faces the arena centre and is drawn. Each test runs inside the fixture's Run
 * callback and advances the game one frame at a time.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;
using TronGame.Classes.Game_State_Manager_Classes;
using TronGame.Classes.Player_Classes;
using Xunit;

namespace TronGame.Tests
{
    /// <summary>
    /// Classes in the same xUnit collection share one fixture, and their tests never run in
    /// parallel.
    /// </summary>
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
        public void SpaceJoinsAndEnterStartsAMatchThatFacesTheArenaAndDraws()
        {
            mFixture.Run(game =>
            {
                // Player one's jet shows in its corner of the join screen.
                game.JoinPlayerOne();
                game.RunOneFrame();
                // More than 200 pixels in this 640 by 360 corner must have a red channel other
                // than 128.
                Assert.True(game.CountPixels(new Rectangle(0, 0, 640, 360), pixel => pixel.R != 128) > 200);

                PlayingGame_GameState match = game.PressStart();
                Player one = match.GetPlayer(PlayerIndex.One);
                Assert.Equal(PlayerStates.PlayingGame_Alive, one.GetState());
                Assert.Equal(PlayerStates.MainMenu_WaitForInitalInput, match.GetPlayer(PlayerIndex.Two).GetState());
                // Here (0, 800, 0) is the target point; a dot product above 0.99 keeps the jet's
                // forward direction within about 8 degrees of it.
                Vector3 towardTheCentre = Vector3.Normalize(new Vector3(0.0f, 800.0f, 0.0f) - one.GetPosition());
                Assert.True(Vector3.Dot(one.GetOrientationMatrix().Forward, towardTheCentre) > 0.99f);

                // The match draws its frames: the jet ahead of the chase camera shows.
                for (int frame = 0; frame < 3; frame++)
                {
                    game.RunOneFrame();
                }
                // Three frames must still leave the game in the same match object.
                Assert.Same(match, game.mCurrentGameState);
                // The box spans x 540 to 740 and y 440 to 560, and needs more than 500 pixels with
                // red above 60.
                Assert.True(game.CountPixels(new Rectangle(540, 440, 200, 120), pixel => pixel.R > 60) > 500);
            });
        }
    }
}
