using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TronGame.Classes.Player_Classes
{
    /// <summary>
    /// A projectile that moves in a straight line at a constant velocity and counts down a lifetime
    /// measured in updates.
    /// </summary>
    public class Bullet
    {
        Vector3 mPosition;
        Vector3 mVelocity;

        int mLifeTime;

        public Vector3 GetPosition()
        { return mPosition; }

        public void SetPosition( Vector3 newPosition )
        { mPosition = newPosition; }

        public void UpdatePosition( float deltaTime)
        {
            // Velocity is in units per update, and deltaTime is 1.0 an update at 60 Hz; for
            // example, a velocity of 20 moves the bullet 20 units an update.
            mPosition += (mVelocity * deltaTime);
        }

        public void SetVelocity(Vector3 newVelocity)
        { mVelocity = newVelocity; }

        public int GetLifeTime()
        { return mLifeTime; }
        public void SetLifeTime( int newLifeTime)
        { mLifeTime = newLifeTime; }
        public void UpdateLifetime()
        {
            // Lifetime goes down by one per call and is not clamped, so it can go below zero.
            mLifeTime--;
        }
    }
}
