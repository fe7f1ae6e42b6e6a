/*
 * Configures a particle effect of at most five gray particles that do not move or rotate and swell
 * from size 7 to between 70 and 140 over a lifetime of about two seconds. The ParticleSystem base
 * class receives these values through the InitializeSettings override.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Particle3DSample;

namespace Particle3DSample
{
    class ImplodeParticleSystemBlackGuard : ParticleSystem
    {
            /// <summary>
            /// Constructs a new implosion particle system.
            /// </summary>
            public ImplodeParticleSystemBlackGuard(Game game, ContentManager content)
                : base(game, content)
            { }


            /// <summary>
            /// Sets up the Implosion particle system's settings.
            /// </summary>
            protected override void InitializeSettings(ParticleSettings settings)
            {
                settings.TextureName = "Particles\\implosionblackguard";

                settings.MaxParticles = 5;

                settings.Duration = TimeSpan.FromSeconds(2);
                // DurationRandomness 1 lets lifetimes differ from the two-second Duration instead
                // of all ending together.
                settings.DurationRandomness = 1;
                // With every horizontal, vertical and end velocity at zero, these settings give
                // the particles no motion of their own.
                settings.MinHorizontalVelocity = 0;
                settings.MaxHorizontalVelocity = 0;

                settings.MinVerticalVelocity = 0;
                settings.MaxVerticalVelocity = 0;
                settings.EndVelocity = 0;
                settings.MinColor = Color.DarkGray;
                settings.MaxColor = Color.Gray;


                settings.MinRotateSpeed = 0;
                settings.MaxRotateSpeed = 0;

                // Start size is fixed at 7 while end size is drawn from 70 to 140, so each
                // particle grows ten to twenty times larger.
                settings.MinStartSize = 7;
                settings.MaxStartSize = 7;

                settings.MinEndSize =70;
                settings.MaxEndSize = 140;

                settings.BlendState = BlendState.NonPremultiplied;
            }
    }
}
