/*
 * Configures the particle system for the virus implosion effect by overriding the settings hook
 * and keeping the base constructor. Each particle uses the implosion virus texture, stays in place
 * and does not spin. Its size goes from 7 to between 70 and 140, its tint lies between dark gray
 * and gray, and it is drawn with non-premultiplied alpha blending.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Particle3DSample
{
    /// <summary>
    /// Custom particle system for the virus implosion effect
    /// </summary>
    class ImplodeParticleSystemVirus : ParticleSystem
    {
        public ImplodeParticleSystemVirus(Game game, ContentManager content)
            : base(game, content)
        {
        }

        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "Particles\\implosionvirus";
            // The pool holds at most five particles at once.
            settings.MaxParticles = 5;
            settings.Duration = TimeSpan.FromSeconds(2);
            settings.DurationRandomness = 1f;
            settings.MinHorizontalVelocity = 0;
            settings.MaxHorizontalVelocity = 0;
            settings.MinVerticalVelocity = 0;
            settings.MaxVerticalVelocity = 0;
            settings.EndVelocity = 0;
            settings.MinColor = Color.DarkGray;
            settings.MaxColor = Color.Gray;
            settings.MinRotateSpeed = 0.0f;
            settings.MaxRotateSpeed = 0.0f;
            settings.MinStartSize = 7.0f;
            settings.MaxStartSize = 7.0f;
            settings.MinEndSize = 70.0f;
            settings.MaxEndSize = 140.0f;
            settings.BlendState = BlendState.NonPremultiplied;
        }
    }
}
