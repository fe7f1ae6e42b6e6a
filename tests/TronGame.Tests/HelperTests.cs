/*
 * Tests parts of the game that need the game running: menu and one-song music looping through
 * MediaPlayer, the particle systems' caps and lifetimes, and a Derezz burst. One further test
 * builds a Quad directly and needs no game. The tests share one GameFixture through the "Game"
 * collection and hand their steps to mFixture.Run. Those steps run on the game's own thread, and
 * the test waits until they finish. The music tests depend on real playback time: each waits for a
 * placeholder song to end before checking what plays next.
 */
using System;
using System.Diagnostics;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;
using Particle3DSample;
using TronGame.Classes.Game_State_Manager_Classes;
using TronGame.Classes.Helper_Classes;
using Xunit;

namespace TronGame.Tests
{
    /// <summary>
    /// Joins the collection whose single GameFixture xUnit creates once and passes to the
    /// constructor. Classes in the same collection never run at the same time.
    /// </summary>
    [Collection("Game")]
    public class HelperTests
    {
        private readonly GameFixture mFixture;

        public HelperTests(GameFixture fixture)
        {
            mFixture = fixture;
        }

        /// <summary>
        /// Waits for the placeholder song, a second long, to play to its end.
        /// </summary>
        private static void WaitForTheSongToEnd()
        {
            Stopwatch waited = Stopwatch.StartNew();
            // Checks every 10 ms. After 10 seconds it stops waiting, and the assert below then
            // fails.
            while (MediaPlayer.State != MediaState.Stopped && waited.Elapsed.TotalSeconds < 10)
            {
                Thread.Sleep(10);
            }
            Assert.Equal(MediaState.Stopped, MediaPlayer.State);
        }

        [Fact]
        public void TheMenuPlaysItsIntroOnceThenRepeatsTheMenuSong()
        {
            mFixture.Run(game =>
            {
                // Loaded before Restart: the content manager hands back the same instance for the
                // same asset name, so Assert.Same can compare songs.
                Song intro = game.Content.Load<Song>("Audio\\Music\\MenuIntro");
                Song menu = game.Content.Load<Song>("Audio\\Music\\MenuRepeat");
                game.Restart();
                // The first frame on the fresh title screen starts the intro.
                game.RunOneFrame();
                Assert.Same(intro, MediaPlayer.Queue.ActiveSong);

                // Runs twice to show that the menu song follows itself as well as following the
                // intro.
                for (int time = 0; time < 2; time++)
                {
                    WaitForTheSongToEnd();
                    // A frame after playback has stopped is what queues the next song.
                    game.RunOneFrame();
                    Assert.Same(menu, MediaPlayer.Queue.ActiveSong);
                    Assert.Equal(MediaState.Playing, MediaPlayer.State);
                }
            });
        }

        [Fact]
        public void TheOneSongModePlaysItsOneSongOverAndOver()
        {
            mFixture.Run(game =>
            {
                Song song = game.Content.Load<Song>("Audio\\Music\\01 - Danger Zone (Album Version)");
                // Passing true holds minus with Enter, which starts the match in one-song mode.
                PlayingGame_GameState match = game.StartMatch(true);
                Assert.Same(song, MediaPlayer.Queue.ActiveSong);

                // The match polls the music every 50 updates.
                WaitForTheSongToEnd();
                // Fifty updates make sure at least one music poll falls after the song has ended.
                for (int update = 0; update < 50; update++)
                {
                    match.Update(1.0f);
                }
                Assert.Same(song, MediaPlayer.Queue.ActiveSong);
                Assert.Equal(MediaState.Playing, MediaPlayer.State);
            });
        }

        [Fact]
        public void AParticleLivesItsDurationUnderACapOfMaxParticles()
        {
            mFixture.Run(game =>
            {
                // Shock waves: at most 4 alive, each living 2 to 4 seconds.
                ShockWaveParticleSystem shockWave = new ShockWaveParticleSystem(game, game.Content);
                game.Components.Add(shockWave);
                // Six are added but only four are kept, because of the cap.
                for (int particle = 0; particle < 6; particle++)
                {
                    shockWave.AddParticle(Vector3.Zero, Vector3.Zero);
                }
                Assert.Equal(4, shockWave.mParticleCount);

                // Elapsed time 1.99 s is shorter than the shortest lifetime of 2 s, so all four
                // are still alive.
                shockWave.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1.99)));
                Assert.Equal(4, shockWave.mParticleCount);
                // Elapsed time adds up to 4.01 s, past the longest lifetime of 4 s, so every
                // particle has expired.
                shockWave.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(2.02)));
                Assert.Equal(0, shockWave.mParticleCount);
                // Removed so this system does not stay in the shared game's components during
                // later tests.
                game.Components.Remove(shockWave);
            });
        }

        [Fact]
        public void ADerezzThrowsItsBurstOnceHoweverOftenItIsUpdated()
        {
            mFixture.Run(game =>
            {
                ExplosionVirusParticleSystem cubes = new ExplosionVirusParticleSystem(game, game.Content);
                game.Components.Add(cubes);
                // Only the cube system is passed in; the other two systems are null.
                Derezz derezz = new Derezz(null, null, cubes, Vector3.Zero);

                // Each update of a match hands it 15 ms.
                derezz.Update(TimeSpan.FromMilliseconds(15));
                // The first update throws the whole burst of 100 cubes.
                Assert.Equal(100, cubes.mParticleCount);
                // Its cubes live at most 16 seconds.
                cubes.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(20)));
                // A later update returns true and throws no new cubes, as the count of 0 below
                // shows.
                Assert.True(derezz.Update(TimeSpan.FromMilliseconds(15)));
                Assert.Equal(0, cubes.mParticleCount);
                game.Components.Remove(cubes);
            });
        }

        [Fact]
        public void AQuadIsCentredOnItsOriginAndFacesAlongItsNormal()
        {
            Vector3 origin = new Vector3(10.0f, 20.0f, 30.0f);
            Vector3 normal = Vector3.UnitX;
            // Width 4 and height 2, with UnitY as up, so from +X the width lies along Z.
            Quad quad = new Quad(origin, normal, Vector3.UnitY, 4.0f, 2.0f);

            Vector3 sum = Vector3.Zero;
            foreach (var vertex in quad.Vertices)
            {
                sum += vertex.Position;
                // The corners sit half the width (2) from the origin along Z and half the height
                // (1) along Y.
                Assert.Equal(2.0f, Math.Abs(vertex.Position.Z - origin.Z));
                Assert.Equal(1.0f, Math.Abs(vertex.Position.Y - origin.Y));
                Assert.Equal(normal, vertex.Normal);
            }
            // Four corners at plus and minus offsets average back to the origin.
            Assert.Equal(origin, sum / 4.0f);

            // Seen from the normal's side both triangles turn clockwise, the way XNA's default
            // culling keeps, and the top-left corner takes the texture's top-left.
            for (int triangle = 0; triangle < 2; triangle++)
            {
                // Indices come in threes, one triangle each, so triangle n uses Indices[3n] to
                // Indices[3n + 2].
                Vector3 a = quad.Vertices[quad.Indices[triangle * 3]].Position;
                Vector3 b = quad.Vertices[quad.Indices[triangle * 3 + 1]].Position;
                Vector3 c = quad.Vertices[quad.Indices[triangle * 3 + 2]].Position;
                Assert.True(Vector3.Dot(Vector3.Cross(b - a, c - a), normal) < 0);
            }
            foreach (var vertex in quad.Vertices)
            {
                // Seen from +X, left is +Z.
                Assert.Equal(vertex.Position.Z > origin.Z ? 0.0f : 1.0f, vertex.TextureCoordinate.X);
                Assert.Equal(vertex.Position.Y > origin.Y ? 0.0f : 1.0f, vertex.TextureCoordinate.Y);
            }
        }
    }
}
