using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using TronGame.Classes.Game_State_Manager_Classes;
using TronGame.Classes.Player_Classes;
using TronGame.Classes.Player_Classes.Ship_Componets;
using Xunit;

namespace TronGame.Tests
{
    /// <summary>
    /// One game for the whole run, on a thread of its own: MonoGame's graphics calls must all come
    /// from the thread that made the device. Needs a display (Xvfb) and OpenAL's null driver.
    /// </summary>
    public sealed class GameFixture : IDisposable
    {
        private readonly BlockingCollection<Action> mWork = new BlockingCollection<Action>();
        private readonly Thread mThread;
        private TestGame mGame;

        public GameFixture()
        {
            mThread = new Thread(() =>
            {
                foreach (Action work in mWork.GetConsumingEnumerable())
                {
                    work();
                }
            });
            mThread.Start();
            Run(game => { });
        }

        /// <summary>
        /// Runs a test's steps on the game's thread, starting the game on the first call.
        /// </summary>
        internal void Run(Action<TestGame> steps)
        {
            ExceptionDispatchInfo failure = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                mWork.Add(() =>
                {
                    try
                    {
                        if (mGame == null)
                        {
                            mGame = new TestGame();
                            mGame.RunOneFrame();
                        }
                        steps(mGame);
                    }
                    catch (Exception e)
                    {
                        failure = ExceptionDispatchInfo.Capture(e);
                    }
                    done.Set();
                });
                done.Wait();
            }
            failure?.Throw();
        }

        public void Dispose()
        {
            Run(game => game.Dispose());
            mWork.CompleteAdding();
            mThread.Join();
        }
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }

    /// <summary>
    /// Game1 with the steps a player takes at the keyboard.
    /// </summary>
    internal class TestGame : Game1
    {
        private static readonly MethodInfo sSetKeys = typeof(Keyboard).GetMethod("SetKeys", BindingFlags.NonPublic | BindingFlags.Static);

        /// <summary>
        /// Holds these keys down, as the window would report them, until the next call.
        /// </summary>
        public static void Hold(params Keys[] keys)
        {
            sSetKeys.Invoke(null, new object[] { new List<Keys>(keys) });
        }

        /// <summary>
        /// Back to a fresh title screen, as the game starts, with no music left playing.
        /// </summary>
        public void Restart()
        {
            Hold();
            MediaPlayer.Stop();
            LoadContent();
        }

        public void FramesUntil(Func<bool> condition, int frameLimit = 600)
        {
            for (int frame = 0; frame < frameLimit && !condition(); frame++)
            {
                RunOneFrame();
            }
            Assert.True(condition());
        }

        /// <summary>
        /// From a fresh title screen player one joins with Space and keeps the jet it is offered.
        /// </summary>
        public void JoinPlayerOne()
        {
            Restart();
            Hold(Keys.Space);
            FramesUntil(() => ((Basic_GameState)mCurrentGameState).GetPlayer(PlayerIndex.One).GetState() == PlayerStates.MainMenu_Ready);
        }

        /// <summary>
        /// Enter (with minus held too for the one-song mode) starts the match for the joined
        /// players; returns it once it is running.
        /// </summary>
        public PlayingGame_GameState PressStart(bool oneSongMode = false)
        {
            if (oneSongMode)
                Hold(Keys.Enter, Keys.OemMinus);
            else
                Hold(Keys.Enter);
            FramesUntil(() => mCurrentGameState is PlayingGame_GameState);
            Hold();
            return (PlayingGame_GameState)mCurrentGameState;
        }

        public PlayingGame_GameState StartMatch(bool oneSongMode = false)
        {
            JoinPlayerOne();
            return PressStart(oneSongMode);
        }

        /// <summary>
        /// Counts the pixels of the last frame inside area that pass the test.
        /// </summary>
        public int CountPixels(Rectangle area, Func<Color, bool> test)
        {
            Color[] pixels = new Color[area.Width * area.Height];
            GraphicsDevice.GetBackBufferData(area, pixels, 0, pixels.Length);
            return pixels.Count(test);
        }

        /// <summary>
        /// Brings a player into a running match as the menu hands over a ready one; only a gamepad
        /// could join it here.
        /// </summary>
        public static Player JoinPlayer(PlayingGame_GameState match, PlayerIndex playerIndex, ShipType shipType, Ship ship)
        {
            Player player = match.GetPlayer(playerIndex);
            player.SetState(PlayerStates.PlayingGame_Alive);
            player.SetShipType(shipType);
            player.mShip = ship;
            player.mShip.ResetHealth();
            return player;
        }

        /// <summary>
        /// Holds the trigger until the ship fires, and returns the new bullet.
        /// </summary>
        public static Bullet Fire(Player shooter)
        {
            int bulletCount = shooter.GetBullets().Count;
            while (shooter.GetBullets().Count == bulletCount)
            {
                shooter.mShip.SpawnBullet(1.0f);
            }
            return shooter.GetBullets()[bulletCount];
        }

        /// <summary>
        /// Puts a jet at a place, at rest, with no invincibility left.
        /// </summary>
        public static void Place(Player player, Vector3 position)
        {
            player.mShip.SetPosition(position);
            player.mShip.SetVelocity(Vector3.Zero);
            player.SetInvincibleTimer(0);
        }
    }
}
