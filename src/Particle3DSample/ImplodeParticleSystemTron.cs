/*
 * Configures a particle system of at most five grey sprites, each living two to four seconds, that
 * get no random push and grow from size 7 to a random end size between 70 and 140.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Particle3DSample
{
    class ImplodeParticleSystemTron : ParticleSystem
    {
        public ImplodeParticleSystemTron(Game game, ContentManager content)
            : base(game, content)
        { }

        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = @"Particles\implosiontron";

            settings.MaxParticles = 5;

            settings.Duration = TimeSpan.FromSeconds(2);

            // With Duration 2, a particle lives 2 seconds when its random byte R is 0 and 4
            // seconds when R is 255.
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

            settings.MinEndSize = 70;
            settings.MaxEndSize = 140;

            settings.BlendState = BlendState.NonPremultiplied;
        }
    }
}
