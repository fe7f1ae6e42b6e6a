/*
 * Plays whole matches through the shared game. The tests cover choosing a jet in the menu, ribbon
 * and bullet kills with their scoring, a building collision, the health bar's pixels, the city
 * shader's glow texture, both ways a match ends, and the return to the title. Each test starts
 * from a fresh title screen through Restart or StartMatch. It then drives the game either with
 * whole frames (RunOneFrame, FramesUntil) or by calling match.Update directly. TestGame's helpers
 * join extra players, fire bullets and place jets along the way. Results are read from player
 * state, scores, particle counts, back-buffer pixels and GetGameStateSwitch, whose non-null value
 * names the state to switch to.
 */
using System;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Particle3DSample;
using TronGame.Classes.Game_State_Manager_Classes;
using TronGame.Classes.Player_Classes;
using TronGame.Classes.Player_Classes.Ship_Componets;
using Xunit;

namespace TronGame.Tests
{
    [Collection("Game")]
    public class MatchTests
    {
        private readonly GameFixture mFixture;

        public MatchTests(GameFixture fixture)
        {
            mFixture = fixture;
        }

        /// <summary>
        /// The middle of the given ring of a ribbon segment, between its faces.
        /// </summary>
        private static Vector3 RingCentre(RibbonSegment segment, int ring)
        {
            Vector3 sum = Vector3.Zero;
            for (int corner = 0; corner < 4; corner++)
            {
                sum += segment.mListOfVertices[ring * 4 + corner].Position;
            }
            return sum / 4.0f;
        }

        [Fact]
        public void ChoosingBlackGuardInTheMenuGivesABlackGuardJet()
        {
            mFixture.Run(game =>
            {
                game.Restart();
                // The player is fetched from the title state before joining, so its state can be
                // watched while the menu runs.
                Player one = ((Basic_GameState)game.mCurrentGameState).GetPlayer(PlayerIndex.One);
                TestGame.Hold(Keys.Space);
                // The first Space joins the player and opens the jet choice.
                game.FramesUntil(() => one.GetState() == PlayerStates.MainMenu_Choosing);
                // The A key pushes the stick left, on to the next jet after Virus.
                TestGame.Hold(Keys.A);
                game.FramesUntil(() => one.GetShipType() == ShipType.BlackGuard);
                // Space again confirms the jet that is showing.
                TestGame.Hold(Keys.Space);
                game.FramesUntil(() => one.GetState() == PlayerStates.MainMenu_Ready);

                PlayingGame_GameState match = game.PressStart();
                // The ship object itself has the chosen type, which shows the menu built the jet
                // from the choice.
                Assert.IsType<BlackGuardShip>(match.GetPlayer(PlayerIndex.One).mShip);
                Assert.Equal(ShipType.BlackGuard, match.GetPlayer(PlayerIndex.One).GetShipType());
            });
        }

        [Fact]
        public void MeetingARibbonKillsTheJetAndScoresForItsOwnerUnlessItIsTheJetsOwn()
        {
            mFixture.Run(game =>
            {
                PlayingGame_GameState match = game.StartMatch();
                Player one = match.GetPlayer(PlayerIndex.One);
                // A timer of -1 keeps player one from laying a ribbon, so only player two's ribbon
                // is in the arena.
                one.SetInvincibleTimer(-1);
                Player two = TestGame.JoinPlayer(match, PlayerIndex.Two, ShipType.Iso, new IsoShip(PlayerIndex.Two));
                two.mShip.SetPosition(new Vector3(0.0f, 800.0f, 0.0f));
                // With one update of invincibility, player two's ribbon starts at once, and after
                // 10 updates it has a ring 2 to fly into.
                two.SetInvincibleTimer(1);
                for (int update = 0; update < 10; update++)
                {
                    match.Update(1.0f);
                }
                RibbonSegment ribbon = two.GetRibbonSegments()[0];

                // Place also clears the invincibility, so the contact counts.
                TestGame.Place(one, RingCentre(ribbon, 2));
                match.Update(1.0f);
                Assert.Equal(PlayerStates.PlayingGame_Dead, one.GetState());
                // The point goes to the ribbon's owner.
                Assert.Equal(1u, two.GetScore());

                // Player two now meets its own ribbon.
                TestGame.Place(two, RingCentre(ribbon, 2));
                match.Update(1.0f);
                Assert.Equal(PlayerStates.PlayingGame_Dead, two.GetState());
                // Player two's score is still 1, so dying on your own ribbon scores for nobody,
                // and player one gains nothing either.
                Assert.Equal(1u, two.GetScore());
                Assert.Equal(0u, one.GetScore());
            });
        }

        [Fact]
        public void ABulletHitThrowsTenCubesAndAKillDerezzesTheJet()
        {
            mFixture.Run(game =>
            {
                PlayingGame_GameState match = game.StartMatch();
                Player one = match.GetPlayer(PlayerIndex.One);
                Player two = TestGame.JoinPlayer(match, PlayerIndex.Two, ShipType.Tron, new TronShip(PlayerIndex.Two));
                // Last() takes the newest system of each type among the shared game's components.
                ShockWaveParticleSystem shockWave = game.Components.OfType<ShockWaveParticleSystem>().Last();
                ImplodeParticleSystemVirus implosion = game.Components.OfType<ImplodeParticleSystemVirus>().Last();
                ExplosionVirusParticleSystem cubes = game.Components.OfType<ExplosionVirusParticleSystem>().Last();

                // Player two is updated after player one, so its bullet is still where it was fired.
                TestGame.Place(one, TestGame.Fire(two).GetPosition());
                match.Update(1.0f);
                // One hit throws 10 cubes.
                Assert.Equal(10, cubes.mParticleCount);
                // One hit takes one point of health off a fresh jet.
                Assert.Equal(2u, one.mShip.GetHealth());

                TestGame.Place(one, TestGame.Fire(two).GetPosition());
                // With health at 1, this hit is the kill.
                one.mShip.SetHealth(1);
                match.Update(1.0f);
                Assert.Equal(PlayerStates.PlayingGame_Dead, one.GetState());
                Assert.Equal(1u, two.GetScore());

                // The derezz goes off within the next 20 updates and is drawn in the match's frames.
                game.FramesUntil(() => shockWave.mParticleCount > 0, 60);
                Assert.True(implosion.mParticleCount > 0);
                // More than the 10 cubes from the hits, so the derezz's own burst has gone off.
                Assert.True(cubes.mParticleCount > 10);
            });
        }

        [Fact]
        public void ShootingACluJetDownWorksLikeAnyOther()
        {
            mFixture.Run(game =>
            {
                PlayingGame_GameState match = game.StartMatch();
                // Replaces player one's jet with a Clu ship, the way the menu hands over a ready
                // player.
                Player one = TestGame.JoinPlayer(match, PlayerIndex.One, ShipType.Clu, new CluShip(PlayerIndex.One));
                Player two = TestGame.JoinPlayer(match, PlayerIndex.Two, ShipType.Tron, new TronShip(PlayerIndex.Two));
                ShockWaveParticleSystem shockWave = game.Components.OfType<ShockWaveParticleSystem>().Last();

                TestGame.Place(one, TestGame.Fire(two).GetPosition());
                one.mShip.SetHealth(1);
                match.Update(1.0f);
                Assert.Equal(PlayerStates.PlayingGame_Dead, one.GetState());
                Assert.Equal(1u, two.GetScore());

                // The derezz also goes off for a Clu jet, within 60 frames.
                game.FramesUntil(() => shockWave.mParticleCount > 0, 60);
            });
        }

        [Fact]
        public void FlyingIntoABuildingKillsButFlyingPastItDoesNot()
        {
            mFixture.Run(game =>
            {
                PlayingGame_GameState match = game.StartMatch();
                Player one = match.GetPlayer(PlayerIndex.One);
                one.SetInvincibleTimer(-1);

                // The placeholder building's west wall stands at x 225. Flying along it, the jet's
                // body (6 wide) keeps a gap of one unit, inside its collision sphere.
                one.mShip.SetOrientation(Matrix.Identity);
                one.mShip.SetPosition(new Vector3(221.0f, 150.0f, -250.0f));
                one.mShip.SetVelocity(Vector3.Zero);
                // Two updates give the collision check a chance to run after the jet has been
                // placed.
                match.Update(1.0f);
                match.Update(1.0f);
                Assert.Equal(PlayerStates.PlayingGame_Alive, one.GetState());

                // Two units nearer, the body passes through the wall.
                one.mShip.SetPosition(new Vector3(223.0f, 150.0f, -250.0f));
                one.mShip.SetVelocity(Vector3.Zero);
                match.Update(1.0f);
                match.Update(1.0f);
                // Two units nearer, the same two updates end with the jet dead.
                Assert.Equal(PlayerStates.PlayingGame_Dead, one.GetState());
            });
        }

        [Fact]
        public void TheHealthBarShrinksWithHealthAndStaysInsideTheView()
        {
            mFixture.Run(game =>
            {
                PlayingGame_GameState match = game.StartMatch();
                Player one = match.GetPlayer(PlayerIndex.One);
                // Looking level over the arena, the bottom-right of the view is empty sky. The
                // bar is the flat grey placeholder, from x 838 and y 684 down.
                TestGame.Place(one, new Vector3(0.0f, 800.0f, 0.0f));
                one.mShip.SetOrientation(Matrix.Identity);
                one.mShip.ResetHealth();
                // Only exact matches of the placeholder's flat grey count as bar pixels.
                Func<Color, bool> bar = pixel => pixel == new Color(128, 128, 128);

                game.RunOneFrame();
                // 80 by 10 is 800 pixels, and at full health every one of them is bar.
                Assert.Equal(800, game.CountPixels(new Rectangle(1150, 690, 80, 10), bar));
                // No bar pixels right of x 1240, so the bar ends inside the view.
                Assert.Equal(0, game.CountPixels(new Rectangle(1240, 690, 40, 10), bar));

                one.mShip.SetHealth(1);
                game.RunOneFrame();
                // At health 1 the bar ends before x 980.
                Assert.Equal(0, game.CountPixels(new Rectangle(980, 690, 250, 10), bar));
            });
        }

        [Fact]
        public void ARunOfMeshesOfOneMaterialKeepsItsGlowTexture()
        {
            mFixture.Run(game =>
            {
                PlayingGame_GameState match = game.StartMatch();
                // The method is private, so it is called through reflection, one mesh name at a
                // time, as the city drawing would call it.
                MethodInfo setUpCityShaderMode = typeof(PlayingGame_GameState).GetMethod("SetUpCityShaderMode", BindingFlags.NonPublic | BindingFlags.Instance);
                // The parameter comes from the same cached effect the match uses, so it shows what
                // the match last set.
                EffectParameter glow = game.Content.Load<Effect>("Custom Effects\\CityEffect").Parameters["GlowTexture"];

                // Mesh names carry a number after their material's name.
                foreach (string mesh in new[] { "cityBaseGrid", "buildingA01", "buildingA02" })
                {
                    setUpCityShaderMode.Invoke(match, new object[] { mesh });
                }
                Assert.Same(game.Content.Load<Texture2D>("Models\\Enviroment\\Textures\\buildingA_glow"), glow.GetValueTexture2D());

                // A mesh with no glow map of its own glows with the default texture.
                setUpCityShaderMode.Invoke(match, new object[] { "skyDome" });
                Assert.Same(game.Content.Load<Texture2D>("Models\\Enviroment\\Textures\\default_glow"), glow.GetValueTexture2D());
            });
        }

        [Fact]
        public void TheMatchEndsWhenItsFourMinutesAreUp()
        {
            mFixture.Run(game =>
            {
                PlayingGame_GameState match = game.StartMatch();
                // Flying straight on, invincible and with no ribbon, so nothing ends the match early.
                match.GetPlayer(PlayerIndex.One).SetInvincibleTimer(-1);

                // An update adds 15 ms to the match clock, so four minutes take 16000 updates; the
                // frame that started the match may already have run a few.
                for (int update = 0; update < 15000; update++)
                {
                    match.Update(1.0f);
                }
                // At 15000 updates the clock is still short of four minutes.
                Assert.Null(match.GetGameStateSwitch());
                for (int update = 0; update < 1000; update++)
                {
                    match.Update(1.0f);
                }
                // By 16000 updates in all, the four minutes are up and the match switches to the
                // results.
                Assert.IsType<Results_GameState>(match.GetGameStateSwitch());
            });
        }

        [Fact]
        public void TheMatchEndsWhenAScoreReachesTen()
        {
            mFixture.Run(game =>
            {
                PlayingGame_GameState match = game.StartMatch();
                Player one = match.GetPlayer(PlayerIndex.One);
                // Nine kills, one short of ten.
                for (int kill = 0; kill < 9; kill++)
                {
                    one.IncreaseScore();
                }
                match.Update(1.0f);
                // A score of 9 does not end the match.
                Assert.Null(match.GetGameStateSwitch());

                one.IncreaseScore();
                match.Update(1.0f);
                // The tenth kill ends it on the next update.
                Assert.IsType<Results_GameState>(match.GetGameStateSwitch());
            });
        }

        [Fact]
        public void EnterOnTheResultsGoesBackToTheTitleWithFreshPlayers()
        {
            mFixture.Run(game =>
            {
                PlayingGame_GameState match = game.StartMatch();
                // Ten kills end the match, and the frames below carry the game on to the results
                // screen.
                for (int kill = 0; kill < 10; kill++)
                {
                    match.GetPlayer(PlayerIndex.One).IncreaseScore();
                }
                game.FramesUntil(() => game.mCurrentGameState is Results_GameState);
                game.RunOneFrame();

                TestGame.Hold(Keys.Enter);
                game.FramesUntil(() => game.mCurrentGameState is MainMenu_GameState);
                TestGame.Hold();
                MainMenu_GameState title = (MainMenu_GameState)game.mCurrentGameState;
                // All four players come back waiting for their first input with a score of 0,
                // including those who never joined.
                for (PlayerIndex index = PlayerIndex.One; index <= PlayerIndex.Four; index++)
                {
                    Assert.Equal(PlayerStates.MainMenu_WaitForInitalInput, title.GetPlayer(index).GetState());
                    Assert.Equal(0u, title.GetPlayer(index).GetScore());
                }
            });
        }
    }
}
