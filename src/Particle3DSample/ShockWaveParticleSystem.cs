/*
 * Configures a particle system for the rainbowshockwave texture, capped at 4 particles. Every
 * velocity and rotation bound is 0, so the particles neither move nor spin, and only colour and
 * size change over each lifetime.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace Particle3DSample
{
    class ShockWaveParticleSystem : ParticleSystem
    {


        public ShockWaveParticleSystem(Game game, ContentManager content)
            : base(game, content)
        {
        }


        protected override void InitializeSettings(ParticleSettings settings)
        {
			settings.TextureName = "Particles\\rainbowshockwave";

			settings.MaxParticles = 4;

			settings.Duration = TimeSpan.FromSeconds(2);

			settings.DurationRandomness = 1;
			settings.MinHorizontalVelocity = 0;
			settings.MaxHorizontalVelocity = 0;

			settings.MinVerticalVelocity = 0;
			settings.MaxVerticalVelocity = 0;

			settings.EndVelocity = 0;

			settings.MinColor = Color.DarkGray;
			settings.MaxColor = Color.Gray;

			settings.MinRotateSpeed = 0;
			settings.MaxRotateSpeed = 0;

			settings.MinStartSize = 7;
			settings.MaxStartSize = 7;

			// End sizes of 70 to 140 are 10 to 20 times the fixed start size of 7.
			settings.MinEndSize = 70;
			settings.MaxEndSize = 140;

			// Second effect uses normal full alpha blending.
			settings.BlendState = BlendState.NonPremultiplied;
        }
    }
}
