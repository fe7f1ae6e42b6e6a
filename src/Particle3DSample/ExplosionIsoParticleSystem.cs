/*
 * Sets up a particle effect drawn with the CUBEISO texture: up to 100 grey particles of constant
 * size. The InitializeSettings override only assigns fixed values to the settings object it is
 * handed and keeps no state of its own.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Particle3DSample
{
    class ExplosionIsoParticleSystem : ParticleSystem
    {
        public ExplosionIsoParticleSystem(Game game, ContentManager content)
            : base(game, content)
        { }

        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "Particles\\CUBEISO";

            settings.MaxParticles = 100;

            settings.Duration = TimeSpan.FromSeconds(4);
            settings.DurationRandomness = 3;

            // Gravity points along +Y while the vertical start speed is -10, so the two work
            // against each other.
            settings.Gravity = new Vector3(0, 0.5f, 0);

            settings.MinHorizontalVelocity = -10;
            settings.MaxHorizontalVelocity = 10;

            // Both vertical bounds are -10, so only the horizontal speed varies, from -10 to 10.
            settings.MinVerticalVelocity = -10;
            settings.MaxVerticalVelocity = -10;
            settings.EndVelocity = 20;

            settings.MinColor = Color.DarkGray;
            settings.MaxColor = Color.Gray;

            settings.MinRotateSpeed = 1;
            settings.MaxRotateSpeed = 5;

            // Start and end sizes are all 7, so particles keep one size for their whole life.
            settings.MinStartSize = 7;
            settings.MaxStartSize = 7;

            settings.MinEndSize = 7;
            settings.MaxEndSize = 7;

            settings.BlendState = BlendState.NonPremultiplied;
        }
    }
}
