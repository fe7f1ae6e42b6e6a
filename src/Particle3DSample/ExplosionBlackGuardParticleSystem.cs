/*
 * Configures a particle system that draws the CUBEBLACKGUARD texture. The constructor only hands
 * game and content to the ParticleSystem base, and the InitializeSettings override fills the given
 * ParticleSettings with texture, particle cap, gravity, lifetime, velocity, colour, rotation, size
 * and blend values.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace Particle3DSample
{
    class ExplosionBlackGuardParticleSystem : ParticleSystem
    {


        public ExplosionBlackGuardParticleSystem(Game game, ContentManager content)
            : base(game, content)
        {
        }


        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "Particles\\CUBEBLACKGUARD";

            settings.MaxParticles = 100;

            settings.Gravity = new Vector3(0, 0.5f, 0);

            settings.Duration = TimeSpan.FromSeconds(4);

            settings.DurationRandomness = 3;
            settings.MinHorizontalVelocity = -10;
            settings.MaxHorizontalVelocity = 10;

            // Both vertical bounds are -10, so vertical velocity has no range, unlike the
            // horizontal bounds of -10 to 10.
            settings.MinVerticalVelocity = -10;
            settings.MaxVerticalVelocity = -10;

            settings.EndVelocity = 20;

            settings.MinColor = Color.DarkGray;
            settings.MaxColor = Color.Gray;

            settings.MinRotateSpeed = 1;
            settings.MaxRotateSpeed = 5;

            // All four size bounds equal 7, so particles keep one size from start to end.
            settings.MinStartSize = 7;
            settings.MaxStartSize = 7;

            settings.MinEndSize = 7;
            settings.MaxEndSize = 7;

            // Second effect uses normal full alpha blending.
            settings.BlendState = BlendState.NonPremultiplied;
        }
    }
}
