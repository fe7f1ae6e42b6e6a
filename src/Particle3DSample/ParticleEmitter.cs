/*
 * Emits particles from a moving point at a steady rate that does not depend on frame rate. Each
 * Update spreads the particles due since the last call evenly along the straight line from the
 * previous position to the new one. All of them get the point's average velocity over that frame.
 * Any unspent fraction of an interval carries into the next call through timeLeftOver.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Particle3DSample
{
    /// <summary>
    /// Helper for spewing out streams of particles.
    /// </summary>
    public class ParticleEmitter
    {
        #region Fields
        ParticleSystem particleSystem;
        float timeBetweenParticles;
        Vector3 previousPosition;
        float timeLeftOver;
        #endregion

        #region Initialisation
        /// <summary>
        /// Constructs a new particle emitter object.
        /// </summary>
        public ParticleEmitter(ParticleSystem particleSystem,float particlesPerSecond, Vector3 initialPosition)
        {
            this.particleSystem = particleSystem;
            
            // particlesPerSecond is a float, so a rate of 0 gives positive infinity and Update
            // never emits.
            this.timeBetweenParticles = 1 / particlesPerSecond;
            
            previousPosition = initialPosition;
        }
        #endregion
        #region Update
        /// <summary>
        /// Updates the emitter, creating the appropriate number
        /// of particles spaced along the specified position.
        /// </summary>
        public void Update(GameTime gameTime, Vector3 newPosition)
        {
            if (gameTime == null)
            {
                throw new ArgumentNullException("gameTime");
            }

            float elapsedTime = (float)gameTime.ElapsedGameTime.TotalSeconds;

            if (elapsedTime > 0)
            {
                Vector3 velocity = (newPosition - previousPosition) / elapsedTime;
                
                float totalTime = timeLeftOver + elapsedTime;
                // Starting at minus the leftover makes the first particle of this frame land one
                // full interval after the last particle of the previous frame. Example at 10 per
                // second (interval 0.1) with 0.05 left over and a 0.2 s frame: particles land at
                // 0.05 and 0.15 s, mu is 0.25 and 0.75, and 0.05 carries over.
                float currentTime = -timeLeftOver;

               
                while (totalTime > timeBetweenParticles)
                {
                    currentTime += timeBetweenParticles;
                    totalTime -= timeBetweenParticles;

                    float mu = currentTime / elapsedTime;
                    
                    Vector3 position = Vector3.Lerp(previousPosition, newPosition, mu);

                    particleSystem.AddParticle(position, velocity);
                }

                timeLeftOver = totalTime;
            }

            previousPosition = newPosition;
        }
        #endregion
    }
}
