/*
 * Covers a player's flight rules without running the game: the ribbon a Tron jet lays behind it,
 * how that ribbon splits into segments before its indices pass the 16-bit range, face-button taps
 * in InputHandler, and a ship's boost energy lockout. Each test builds a Player, a ship, a
 * RibbonSegment or an InputHandler directly. It then steps the object by hand through UpdateShip,
 * AddNewRibbonSegment, ButtonHandler or UpdateOrientation, with a time step of 1.0. Results are
 * read through getters and the segments' public vertex and triangle lists. The class joins no test
 * collection, so it runs without the shared game fixture.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using TronGame.Classes.Player_Classes;
using TronGame.Classes.Player_Classes.Ship_Componets;
using Xunit;

namespace TronGame.Tests
{
    public class FlightTests
    {
        /// <summary>
        /// A player in a match flying a Tron jet, as the menu hands it over, with the given
        /// invincibility left.
        /// </summary>
        private static Player PlayingTronPlayer(int invincibleTimer)
        {
            Player player = new Player(PlayerIndex.One);
            player.SetState(PlayerStates.PlayingGame_Alive);
            player.SetShipType(ShipType.Tron);
            // Swaps in a Tron ship after SetShipType, so the jet is flying as soon as the player
            // exists.
            player.mShip = new TronShip(PlayerIndex.One);
            player.mShip.SetPosition(new Vector3(-500.0f, 800.0f, -500.0f));
            // The timer sets how many updates pass before the ribbon starts: with 3, the first two
            // updates lay nothing.
            player.SetInvincibleTimer(invincibleTimer);
            return player;
        }

        [Fact]
        public void OnceInvincibilityIsOverTheRibbonGainsARingEachUpdateAndFadesFromItsOldestEnd()
        {
            Player player = PlayingTronPlayer(3);
            for (int update = 0; update < 2; update++)
            {
                player.UpdateShip(1.0f);
            }
            Assert.Empty(player.GetRibbonSegments());

            // The ribbon switches on with the update that ends invincibility; its rings follow.
            player.UpdateShip(1.0f);
            RibbonSegment segment = Assert.Single(player.GetRibbonSegments());
            // Each update adds one ring of 4 vertices and joins it to the ring before with 8
            // triangles. For example, after the third update there are 12 vertices and (3 - 1) * 8
            // = 16 triangles.
            for (int rings = 1; rings <= 3; rings++)
            {
                player.UpdateShip(1.0f);
                Assert.Equal(rings * 4, segment.mListOfVertices.Count);
                Assert.Equal((rings - 1) * 8, segment.mListOfTriangles.Count);
            }
            Assert.Equal(new Color(0, 146, 255), segment.mListOfVertices[0].Color);
            // Kept so the fade can be checked: once the oldest ring is dropped, this ring moves to
            // the front of the list.
            Vector3 secondRing = segment.mListOfVertices[4].Position;

            int updates = 0;
            int lastCount = segment.mListOfVertices.Count;
            // Updates until the count no longer grows by exactly 4. The 1100 cap keeps the loop
            // finite, and the assert after it fails if growth never stops.
            for (; updates < 1100; updates++)
            {
                player.UpdateShip(1.0f);
                if (segment.mListOfVertices.Count != lastCount + 4)
                    break;
                lastCount = segment.mListOfVertices.Count;
            }
            Assert.True(updates < 1100);
            // On the update where growth stops, one ring is added and one is removed, so the
            // vertex count stays the same.
            Assert.Equal(lastCount, segment.mListOfVertices.Count);
            Assert.Equal(secondRing, segment.mListOfVertices[0].Position);
            // After trimming, the triangles still match the rings: 8 for each pair of neighbouring
            // rings.
            Assert.Equal((segment.mListOfVertices.Count / 4 - 1) * 8, segment.mListOfTriangles.Count);
        }

        [Fact]
        public void ARibbonStartsANewSegmentBeforeItsIndicesPassSixteenBits()
        {
            // With no invincibility, the ribbon starts on the first update.
            Player player = PlayingTronPlayer(0);
            List<RibbonSegment> segments = player.GetRibbonSegments();
            // Stops as soon as a second segment appears, or after 10000 updates.
            for (int update = 0; update < 10000 && segments.Count < 2; update++)
            {
                player.UpdateShip(1.0f);
                segments = player.GetRibbonSegments();
            }

            Assert.Equal(2, segments.Count);
            // The full segment stops within one ring (4 vertices) of 32768.
            Assert.InRange(segments[0].mListOfVertices.Count, 32768 - 4, 32768);
            // Every index of the full segment stays below 32768, the top of the signed 16-bit
            // range.
            Assert.True(segments[0].mListOfTriangles.Max(t => MathHelper.Max(t.X, MathHelper.Max(t.Y, t.Z))) < 32768);
            // The new segment starts with a single ring.
            Assert.Equal(4, segments[1].mListOfVertices.Count);
        }

        [Fact]
        public void AStripLaidFromThePlayerJoinsItsFirstRingToNothing()
        {
            Player player = PlayingTronPlayer(0);
            // Built on its own, so the test sees only the rings it adds itself.
            RibbonSegment segment = new RibbonSegment(PlayerIndex.One);

            segment.AddNewRibbonSegment(player);
            // A lone ring has no ring before it to join to, so it produces no triangles.
            Assert.Empty(segment.mListOfTriangles);

            segment.AddNewRibbonSegment(player);
            Assert.Equal(8, segment.mListOfTriangles.Count);
            // No index is negative, so the first ring was never joined to a ring before it.
            Assert.True(segment.mListOfTriangles.All(t => MathHelper.Min(t.X, MathHelper.Min(t.Y, t.Z)) >= 0));
        }

        [Fact]
        public void AFaceButtonHeldShortOfTheLimitTapsOnEveryRelease()
        {
            // ButtonHandler compares the new state with this private field. The test sets the
            // field before every call so it controls which frames count as a press and which as a
            // release.
            FieldInfo previousState = typeof(InputHandler).GetField("mPreviousGamepadState", BindingFlags.NonPublic | BindingFlags.Instance);
            GamePadState up = default(GamePadState);
            GamePadState down = new GamePadState(Vector2.Zero, Vector2.Zero, 0.0f, 0.0f, Buttons.A);
            InputHandler input = new InputHandler(PlayerIndex.Two);

            // Two presses of 200 updates each: together they pass the 300-update hold limit.
            for (int press = 0; press < 2; press++)
            {
                GamePadState previous = up;
                for (int update = 0; update < 200; update++)
                {
                    // The first frame of each press sees the button up beforehand, so the press
                    // edge is seen again on the second press.
                    previousState.SetValue(input, previous);
                    input.ButtonHandler(down);
                    Assert.False(input.GetAHeld());
                    previous = down;
                }
                // Up after down is the release edge that produces a tap.
                previousState.SetValue(input, down);
                input.ButtonHandler(up);
                // The second press also taps, although the two presses add up to 400 frames. So
                // the 300-frame hold count starts again with each press rather than adding up.
                Assert.True(input.GetATap());
            }
        }

        [Fact]
        public void EmptyEnergyLocksBoostOutUntilItHasRefilled()
        {
            Ship ship = new IsoShip(PlayerIndex.One);
            ControlActions boostHeld = new ControlActions();
            boostHeld.mBoostAmount = 1.0f;

            int updates = 0;
            // Boosts flat out until the energy runs empty. The loop stops at 1000 updates so a
            // failing test cannot hang.
            while (ship.GetEnergyActive() && updates < 1000)
            {
                ship.UpdateOrientation(1.0f, boostHeld);
                updates++;
            }
            Assert.False(ship.GetEnergyActive());

            // Locked out, a held boost gives only the lockout energy of 2, and the timer refills.
            ship.UpdateOrientation(1.0f, boostHeld);
            Assert.Equal(8 * 2.0f, ship.GetThrustAmount());
            // The same counter keeps running, so this refill loop can take at most 1000 more
            // updates.
            while (!ship.GetEnergyActive() && updates < 2000)
            {
                ship.UpdateOrientation(1.0f, boostHeld);
                updates++;
            }
            // Energy counts as active again only after the timer has refilled to just under or at
            // 100.
            Assert.InRange(ship.GetEnergyTimer(), 99.0f, 100.0f);
            // Once refilled, a held boost gives full thrust again, compared to 3 decimal places.
            Assert.Equal(8 * (3.6f + 3.0f), ship.GetThrustAmount(), 3);
        }
    }
}
