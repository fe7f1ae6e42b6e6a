using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Particle3DSample
{
    /// <summary>
    /// The look and motion of one particle system. Each system fills these in its
    /// InitializeSettings; a value with a Min and a Max is picked at random between the two for
    /// every particle.
    /// </summary>
    public class ParticleSettings
    {
        /** Content name of the particle texture */
        public string TextureName;

        /** Particles added while this many are alive are dropped */
        public int MaxParticles = 100;

        /** A particle lives Duration times (1 + DurationRandomness times a random 0 to 1) */
        public TimeSpan Duration = TimeSpan.FromSeconds(1);
        public float DurationRandomness;

        /** Pull on every particle, in units per second squared */
        public Vector3 Gravity;

        /** Random push added to the velocity a particle is given, sideways in a random direction and upward */
        public float MinHorizontalVelocity;
        public float MaxHorizontalVelocity;
        public float MinVerticalVelocity;
        public float MaxVerticalVelocity;

        /** Speed at the end of a particle's life as a multiple of its starting speed */
        public float EndVelocity = 1;

        public Color MinColor = Color.White;
        public Color MaxColor = Color.White;

        /** Spin in radians per second */
        public float MinRotateSpeed;
        public float MaxRotateSpeed;

        /** Size in world units, growing from the start size to the end size over the particle's life */
        public float MinStartSize = 1;
        public float MaxStartSize = 1;
        public float MinEndSize = 1;
        public float MaxEndSize = 1;

        public BlendState BlendState = BlendState.NonPremultiplied;
    }
}
