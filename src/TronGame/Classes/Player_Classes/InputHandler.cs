/*
 * Turns one player's gamepad into per-Update values: stick and trigger readings, tap and held
 * flags for the four face buttons, and bumper levels, with some keyboard keys then overwriting
 * those values. Update must run once per frame before the getters are read. It polls the pad, lets
 * ButtonHandler find press and release edges by comparing against mPreviousGamepadState, applies
 * KeyboardCheck, and only then stores the new state as the previous one. Tap and held flags are
 * cleared at the start of each ButtonHandler, while the hold counters in mFaceButtons carry across
 * Updates. GetX and GetY skip this state and poll devices directly.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
namespace TronGame.Classes.Player_Classes
{
    public class InputHandler
    {
        /// <summary>
        /// Per-button state. mTap and mHeld last for one Update only. mTimer counts the Updates
        /// during which the button stayed pressed, from the start of the current press.
        /// </summary>
        private struct FaceButton
        {
            public bool mTap;
            public bool mHeld;
            public int mTimer;
        }

        private enum FaceButtons: int
        {
            A = 0,
            B = 1,
            X = 2,
            Y = 3
        }

        private PlayerIndex mPlayerIndex;
        /// <summary>
        /// Snapshot from the last Update; without it no edge could be seen, since every face-button
        /// check compares the current state against it.
        /// </summary>
        private GamePadState mPreviousGamepadState;

        private FaceButton[] mFaceButtons = new FaceButton[4];
        private Vector2 mLeftStick;
        private Vector2 mRightStick;
        private float mLeftTrigger;
        private float mRightTrigger;

        private int mHeldTimerLimit;
        private bool mRightBumper;
        private bool mLeftBumper;

        public InputHandler(PlayerIndex newPlayerIndex)
        {
            mPlayerIndex = newPlayerIndex;
            // The limit counts Updates, not seconds: a button counts as held once its counter has
            // reached 300 and it is still pressed, so at 60 Updates per second that takes about
            // five seconds.
            mHeldTimerLimit = 300;

            ResetController();
        }

        public void Update()
        {
            GamePadState currentGamepadState = GamePad.GetState(mPlayerIndex);

            mLeftStick = new Vector2(currentGamepadState.ThumbSticks.Left.X, currentGamepadState.ThumbSticks.Left.Y);
            mRightStick = new Vector2(currentGamepadState.ThumbSticks.Right.X, currentGamepadState.ThumbSticks.Right.Y);

            mLeftTrigger = currentGamepadState.Triggers.Left;
            mRightTrigger = currentGamepadState.Triggers.Right;

            ButtonHandler(currentGamepadState);

            KeyboardCheck();

            // Must stay last: if this ran before ButtonHandler, previous would equal current, so
            // no release edge and no tap would ever be seen.
            mPreviousGamepadState = currentGamepadState;
        }

        public void ButtonHandler(GamePadState currentGamepadState)
        {
            ResetButtonFlags();

            // For A Button
            if (currentGamepadState.Buttons.A == ButtonState.Pressed)
            {
                // Worked trace for A with the limit of 300: on the first pressed Update the
                // counter does not move, because the previous state was released; the next 300
                // pressed Updates raise it from 0 to 300; from the 302nd pressed Update on, held
                // is set again on every Update until release. Releasing while the counter is below
                // 300 yields a tap on that release Update.
                if (mPreviousGamepadState.Buttons.A == ButtonState.Pressed)
                {
                    if (mFaceButtons[(int)FaceButtons.A].mTimer < mHeldTimerLimit)
                        mFaceButtons[(int)FaceButtons.A].mTimer++;

                    else
                        mFaceButtons[(int)FaceButtons.A].mHeld = true;
                }
            }

            if (currentGamepadState.Buttons.A == ButtonState.Released)
            {
                if (mPreviousGamepadState.Buttons.A == ButtonState.Pressed)
                {
                    // A tap fires on the release edge, and only if the counted hold stayed under
                    // the limit; a hold that reached the limit releases with no tap. The count
                    // then starts again for the next press.
                    if (mFaceButtons[(int)FaceButtons.A].mTimer < mHeldTimerLimit)
                        mFaceButtons[(int)FaceButtons.A].mTap = true;
                    mFaceButtons[(int)FaceButtons.A].mTimer = 0;
                }
            }

            // For B Button
            if (currentGamepadState.Buttons.B == ButtonState.Pressed)
            {
                // The B, X and Y blocks repeat the A logic exactly, each on its own mFaceButtons
                // slot.
                if (mPreviousGamepadState.Buttons.B == ButtonState.Pressed)
                {
                    if (mFaceButtons[(int)FaceButtons.B].mTimer < mHeldTimerLimit)
                        mFaceButtons[(int)FaceButtons.B].mTimer++;

                    else
                        mFaceButtons[(int)FaceButtons.B].mHeld = true;
                }
            }

            if (currentGamepadState.Buttons.B == ButtonState.Released)
            {
                if (mPreviousGamepadState.Buttons.B == ButtonState.Pressed)
                {
                    if (mFaceButtons[(int)FaceButtons.B].mTimer < mHeldTimerLimit)
                        mFaceButtons[(int)FaceButtons.B].mTap = true;
                    mFaceButtons[(int)FaceButtons.B].mTimer = 0;
                }
            }

            // For X Button
            if (currentGamepadState.Buttons.X == ButtonState.Pressed)
            {
                if (mPreviousGamepadState.Buttons.X == ButtonState.Pressed)
                {
                    if (mFaceButtons[(int)FaceButtons.X].mTimer < mHeldTimerLimit)
                        mFaceButtons[(int)FaceButtons.X].mTimer++;

                    else
                        mFaceButtons[(int)FaceButtons.X].mHeld = true;
                }
            }

            if (currentGamepadState.Buttons.X == ButtonState.Released)
            {
                if (mPreviousGamepadState.Buttons.X == ButtonState.Pressed)
                {
                    if (mFaceButtons[(int)FaceButtons.X].mTimer < mHeldTimerLimit)
                        mFaceButtons[(int)FaceButtons.X].mTap = true;
                    mFaceButtons[(int)FaceButtons.X].mTimer = 0;
                }
            }

            // For Y Button
            if (currentGamepadState.Buttons.Y == ButtonState.Pressed)
            {
                if (mPreviousGamepadState.Buttons.Y == ButtonState.Pressed)
                {
                    if (mFaceButtons[(int)FaceButtons.Y].mTimer < mHeldTimerLimit)
                        mFaceButtons[(int)FaceButtons.Y].mTimer++;

                    else
                        mFaceButtons[(int)FaceButtons.Y].mHeld = true;
                }
            }

            if (currentGamepadState.Buttons.Y == ButtonState.Released)
            {
                if (mPreviousGamepadState.Buttons.Y == ButtonState.Pressed)
                {
                    if (mFaceButtons[(int)FaceButtons.Y].mTimer < mHeldTimerLimit)
                        mFaceButtons[(int)FaceButtons.Y].mTap = true;
                    mFaceButtons[(int)FaceButtons.Y].mTimer = 0;
                }
            }

            // Bumpers have no edge or timer logic; they mirror the pad's current level on every
            // Update, before the keyboard can also set them.
            if (currentGamepadState.Buttons.RightShoulder == ButtonState.Pressed)
                mRightBumper = true;

            else
                mRightBumper = false;

            if (currentGamepadState.Buttons.LeftShoulder == ButtonState.Pressed)
                mLeftBumper = true;

            else
                mLeftBumper = false;
        }

        /// <summary>
        /// Runs after ButtonHandler, so keys act as overrides: they only ever set values, never
        /// clear them, and a key left up leaves the gamepad value in place. Holding Space sets A's
        /// tap on every Update it stays down, with no release edge needed, and pushes the right
        /// trigger to 1.
        /// </summary>
        public void KeyboardCheck()
        {
            KeyboardState currentState = Keyboard.GetState();

            if (currentState.IsKeyDown(Keys.Space))
            {
                mFaceButtons[(int)FaceButtons.A].mTap = true;
                mRightTrigger = 1;
            }

            // W wins over S and A over D when both are down; each key forces only its own axis to
            // full deflection, leaving the other axis as the stick reported it.
            if (currentState.IsKeyDown(Keys.W))
                mLeftStick.Y = 1;

            else if (currentState.IsKeyDown(Keys.S))
                mLeftStick.Y = -1;

            if (currentState.IsKeyDown(Keys.A))
                mLeftStick.X = -1;

            else if (currentState.IsKeyDown(Keys.D))
                mLeftStick.X = 1;

            // Q keeps E from setting the right bumper, though the pad's right shoulder can still
            // have set it.
            if (currentState.IsKeyDown(Keys.Q))
                mLeftBumper = true;

            else if (currentState.IsKeyDown(Keys.E))
                mRightBumper = true;

            if (currentState.IsKeyDown(Keys.LeftShift))
                mLeftTrigger = 1;
        }

        /// <summary>
        /// Also run by the constructor. Face-button timers also return to zero on each release.
        /// </summary>
        public void ResetController()
        {
            ResetButtonFlags();

            // Zeroing the counters while a button is down restarts its count: held then needs
            // another 300 pressed Updates, and a release before that becomes a tap.
            mFaceButtons[(int)FaceButtons.A].mTimer = 0;
            mFaceButtons[(int)FaceButtons.B].mTimer = 0;
            mFaceButtons[(int)FaceButtons.X].mTimer = 0;
            mFaceButtons[(int)FaceButtons.Y].mTimer = 0;
        }

        /// <summary>
        /// Public and not tied to Update; running it after Update and before the getters makes
        /// every tap and held getter return false for that frame.
        /// </summary>
        public void ResetButtonFlags()
        {
            mFaceButtons[(int)FaceButtons.A].mTap = false;
            mFaceButtons[(int)FaceButtons.B].mTap = false;
            mFaceButtons[(int)FaceButtons.X].mTap = false;
            mFaceButtons[(int)FaceButtons.Y].mTap = false;

            mFaceButtons[(int)FaceButtons.A].mHeld = false;
            mFaceButtons[(int)FaceButtons.B].mHeld = false;
            mFaceButtons[(int)FaceButtons.X].mHeld = false;
            mFaceButtons[(int)FaceButtons.Y].mHeld = false;
        }

        public Vector2 GetLeftStick()
        {
            return mLeftStick;
        }
        public Vector2 GetRightStick()
        {
            return mRightStick;
        }

        public float GetLeftTrigger()
        {
            return mLeftTrigger;
        }
        public float GetRightTrigger()
        {
            return mRightTrigger;
        }

        public bool GetATap()
        {
            return mFaceButtons[(int)FaceButtons.A].mTap;
        }
        public bool GetAHeld()
        {
            return mFaceButtons[(int)FaceButtons.A].mHeld;
        }

        public bool GetBTap()
        {
            return mFaceButtons[(int)FaceButtons.B].mTap;
        }
        public bool GetBHeld()
        {
            return mFaceButtons[(int)FaceButtons.B].mHeld;
        }

        public bool GetXTap()
        {
            return mFaceButtons[(int)FaceButtons.X].mTap;
        }
        public bool GetXHeld()
        {
            return mFaceButtons[(int)FaceButtons.X].mHeld;
        }

        public bool GetYTap()
        {
            return mFaceButtons[(int)FaceButtons.Y].mTap;
        }
        public bool GetYHeld()
        {
            return mFaceButtons[(int)FaceButtons.Y].mHeld;
        }
        

        public bool GetRightBumper()
        {
            return mRightBumper;
        }
        public bool GetLeftBumper()
        {
            return mLeftBumper;
        }

        public PlayerIndex GetPlayerIndex()
        {
            return mPlayerIndex;
        }

        /// <summary>
        /// Polls the pad and the mouse at call time instead of using the Update snapshot, so it
        /// reports the level, true on every call while X or the left mouse button is down, and can
        /// disagree with GetXTap or GetXHeld in the same frame. GetY does the same with Y and the
        /// right mouse button.
        /// </summary>
        public bool GetX()
        {
            if ((GamePad.GetState(mPlayerIndex).Buttons.X == ButtonState.Pressed) || (Mouse.GetState().LeftButton == ButtonState.Pressed))
                return true;
            else
                return false;
        }

        public bool GetY()
        {
            if ((GamePad.GetState(mPlayerIndex).Buttons.Y == ButtonState.Pressed) || (Mouse.GetState().RightButton == ButtonState.Pressed))
                return true;
            else
                return false;
        }
    }
}
