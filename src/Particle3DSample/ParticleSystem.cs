using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Graphics.PackedVector;

namespace Particle3DSample
{
    /// <summary>
    /// Base of the particle effects. The game adds a system to its components so that it updates:
    /// particles age by game time and are retired at the end of their lives. The game draws the
    /// live particles itself through DrawParticles, once per viewport. Each particle is a
    /// camera-facing quad of four ParticleVertex corners; the particle effect works out its
    /// motion, size, spin and fade from its age on the GPU.
    /// </summary>
    public abstract class ParticleSystem : DrawableGameComponent
    {
        /** Corner offsets of a particle's quad, in the order its indices take them */
        private static readonly Short2[] sCorners =
        {
            new Short2(-1, -1), new Short2(-1, 1), new Short2(1, 1), new Short2(1, -1)
        };

        private static Random sRandom = new Random();

        private ParticleSettings mSettings = new ParticleSettings();
        private ContentManager mContent;
        private Effect mParticleEffect;

        /** Four vertices a live particle, with the particle's life in seconds beside them */
        private ParticleVertex[] mVertices;
        private float[] mLifetimes;
        private short[] mIndices;

        /** Live particles; the tests read it */
        internal int mParticleCount;

        /** Seconds of game time this system has run */
        private float mCurrentTime;

        protected ParticleSystem(Game game, ContentManager content)
            : base(game)
        {
            mContent = content;
        }

        /// <summary>
        /// Fills in the settings of a particular effect; called once, when the content loads.
        /// </summary>
        protected abstract void InitializeSettings(ParticleSettings settings);

        protected override void LoadContent()
        {
            InitializeSettings(mSettings);

            mVertices = new ParticleVertex[mSettings.MaxParticles * 4];
            mLifetimes = new float[mSettings.MaxParticles];
            mIndices = new short[mSettings.MaxParticles * 6];
            for (int i = 0; i < mSettings.MaxParticles; i++)
            {
                // Two clockwise triangles a quad, so the default culling keeps the side that
                // faces the camera.
                mIndices[i * 6] = (short)(i * 4);
                mIndices[i * 6 + 1] = (short)(i * 4 + 1);
                mIndices[i * 6 + 2] = (short)(i * 4 + 2);
                mIndices[i * 6 + 3] = (short)(i * 4);
                mIndices[i * 6 + 4] = (short)(i * 4 + 2);
                mIndices[i * 6 + 5] = (short)(i * 4 + 3);
            }

            // Every system loads the same effect, so each takes its own copy for its settings.
            mParticleEffect = mContent.Load<Effect>("Custom Effects\\ParticleEffect").Clone();
            EffectParameterCollection parameters = mParticleEffect.Parameters;
            parameters["Duration"].SetValue((float)mSettings.Duration.TotalSeconds);
            parameters["DurationRandomness"].SetValue(mSettings.DurationRandomness);
            parameters["Gravity"].SetValue(mSettings.Gravity);
            parameters["EndVelocity"].SetValue(mSettings.EndVelocity);
            parameters["MinColor"].SetValue(mSettings.MinColor.ToVector4());
            parameters["MaxColor"].SetValue(mSettings.MaxColor.ToVector4());
            parameters["RotateSpeed"].SetValue(new Vector2(mSettings.MinRotateSpeed, mSettings.MaxRotateSpeed));
            parameters["StartSize"].SetValue(new Vector2(mSettings.MinStartSize, mSettings.MaxStartSize));
            parameters["EndSize"].SetValue(new Vector2(mSettings.MinEndSize, mSettings.MaxEndSize));
            parameters["Texture"].SetValue(mContent.Load<Texture2D>(mSettings.TextureName));
        }

        /// <summary>
        /// Ages the particles and retires those whose life is over. A retired particle's place is
        /// taken by the last live one.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            mCurrentTime += (float)gameTime.ElapsedGameTime.TotalSeconds;

            int i = 0;
            while (i < mParticleCount)
            {
                if (mCurrentTime - mVertices[i * 4].Time >= mLifetimes[i])
                {
                    mParticleCount--;
                    Array.Copy(mVertices, mParticleCount * 4, mVertices, i * 4, 4);
                    mLifetimes[i] = mLifetimes[mParticleCount];
                }
                else
                {
                    i++;
                }
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// Starts a particle at position with the given velocity plus the settings' random push.
        /// It is dropped while MaxParticles are alive.
        /// </summary>
        public void AddParticle(Vector3 position, Vector3 velocity)
        {
            if (mParticleCount >= mSettings.MaxParticles)
            {
                return;
            }

            float horizontalVelocity = MathHelper.Lerp(mSettings.MinHorizontalVelocity, mSettings.MaxHorizontalVelocity, (float)sRandom.NextDouble());
            double horizontalAngle = sRandom.NextDouble() * MathHelper.TwoPi;
            velocity.X += horizontalVelocity * (float)Math.Cos(horizontalAngle);
            velocity.Z += horizontalVelocity * (float)Math.Sin(horizontalAngle);
            velocity.Y += MathHelper.Lerp(mSettings.MinVerticalVelocity, mSettings.MaxVerticalVelocity, (float)sRandom.NextDouble());

            // The effect reads the four random bytes as: R the life, G the colour, B the spin and
            // A the size; the life is worked out the same way here to know when to retire it.
            Color random = new Color(sRandom.Next(256), sRandom.Next(256), sRandom.Next(256), sRandom.Next(256));
            mLifetimes[mParticleCount] = (float)mSettings.Duration.TotalSeconds * (1 + mSettings.DurationRandomness * random.R / 255.0f);

            for (int corner = 0; corner < 4; corner++)
            {
                ParticleVertex vertex;
                vertex.Corner = sCorners[corner];
                vertex.Position = position;
                vertex.Velocity = velocity;
                vertex.Random = random;
                vertex.Time = mCurrentTime;
                mVertices[mParticleCount * 4 + corner] = vertex;
            }
            mParticleCount++;
        }

        public void SetCamera(Matrix view, Matrix projection)
        {
            mParticleEffect.Parameters["View"].SetValue(view);
            mParticleEffect.Parameters["Projection"].SetValue(projection);
        }

        /// <summary>
        /// Draws the live particles with the camera last set, in the settings' blend state. They
        /// test against the depth buffer but do not write to it.
        /// </summary>
        public void DrawParticles()
        {
            if (mParticleCount == 0)
            {
                return;
            }

            GraphicsDevice.BlendState = mSettings.BlendState;
            GraphicsDevice.DepthStencilState = DepthStencilState.DepthRead;

            mParticleEffect.Parameters["CurrentTime"].SetValue(mCurrentTime);
            mParticleEffect.CurrentTechnique.Passes[0].Apply();
            GraphicsDevice.DrawUserIndexedPrimitives(PrimitiveType.TriangleList, mVertices, 0, mParticleCount * 4,
                mIndices, 0, mParticleCount * 2, ParticleVertex.VertexDeclaration);

            GraphicsDevice.DepthStencilState = DepthStencilState.Default;
        }
    }
}
