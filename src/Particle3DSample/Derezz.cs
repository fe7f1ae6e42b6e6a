using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Particle3DSample
{
    /// <summary>
    /// A one-shot burst at a fixed point. The first Update emits it; from then on Update emits
    /// nothing and returns true.
    /// </summary>
    class Derezz
    {
        // Controls how many particles we release when the projectile is in midair.
        const float trailParticlesPerSecond = 200;
        const int numShockwaveParticles = 20;
        const int numImplodeParticles = 20;
        const int numBitParticles = 100;

        // Length of time the projectile will travel before fading away.
        const float projectileLifespan = 50.5f;

        // Approximate velocity to use when firing new projectiles.
        const float sidewaysVelocityRange = 60;
        const float verticalVelocityRange = 40;
        const float gravity = 15;

        ParticleSystem mShockWaveParticles;
        ParticleSystem mImplodeParticles;
        ParticleSystem mBitParticles;
        Vector3 mPosition;
        Vector3 mVelocity;
        float mAge;

        static Random sRandom = new Random();

        public Derezz(ParticleSystem shockWaveParticles, ParticleSystem implodeParticles, ParticleSystem bitParticles, Vector3 newPosition)
        {
            mShockWaveParticles = shockWaveParticles;
            mImplodeParticles = implodeParticles;
            mBitParticles = bitParticles;
            mPosition = newPosition;
            // Velocity stays zero, so mPosition never moves and particles are emitted with no
            // inherited velocity.
            mVelocity.X = 0;
            mVelocity.Y = 0;
            mVelocity.Z = 0;
        }

        public bool Update(TimeSpan elapsedTime)
        {
            float elapsedSeconds = (float)elapsedTime.TotalSeconds;
            mPosition += mVelocity * elapsedSeconds;
            // Age is added before the check, so the update that crosses the lifespan emits
            // nothing.
            mAge += elapsedSeconds;
            // Counts are per burst, not per second: the burst emits 20 + 20 + 100 = 140 particles
            // across the three systems, fewer when a system is null.
            if (mAge < projectileLifespan)
            {
                // Any system may be null; that effect is then skipped.
                if (mShockWaveParticles != null)
                {
                    for (int i = 0; i < numShockwaveParticles; i++)
                        mShockWaveParticles.AddParticle(mPosition, mVelocity);
                }

                if(mImplodeParticles != null)
                {
                    for (int i = 0; i < numImplodeParticles; i++)
                        mImplodeParticles.AddParticle(mPosition, mVelocity);
                }

                if(mBitParticles != null)
                {
                    for (int i = 0; i < numBitParticles; i++)
                        mBitParticles.AddParticle(mPosition, mVelocity);
                }

                // The burst is spent, so later calls emit nothing.
                mAge = projectileLifespan;
            }
            else
            {
                return true;
            }
            return false;
        }
    }
}
