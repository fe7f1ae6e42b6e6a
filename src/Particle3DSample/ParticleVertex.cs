using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Graphics.PackedVector;

namespace Particle3DSample
{
    /// <summary>
    /// Custom vertex structure for drawing point sprite particles.
    /// </summary>
    struct ParticleVertex
    {
        public Short2 Corner;           // Offset from the particle center, in screen space.
        public Vector3 Position;        // World space position of the particle center.
        public Vector3 Velocity;        // Initial velocity.
        public Color Random;            // Random value provides per particle variation.
        public float Time;              // Current particle age.

        /// <summary>
        /// The offsets must match the field layout: Short2 takes 4 bytes, each Vector3 takes 12,
        /// Color takes 4 and the float takes 4, for 36 bytes in all.
        /// </summary>
        public static readonly VertexDeclaration VertexDeclaration = new VertexDeclaration(new VertexElement[]
        {
            new VertexElement(0,  VertexElementFormat.Short2, VertexElementUsage.Position, 0),
            new VertexElement(4,  VertexElementFormat.Vector3, VertexElementUsage.Position, 1),
            new VertexElement(16, VertexElementFormat.Vector3, VertexElementUsage.Normal, 0),
            new VertexElement(28, VertexElementFormat.Color, VertexElementUsage.Color, 0),
            new VertexElement(32, VertexElementFormat.Single, VertexElementUsage.TextureCoordinate, 0),
        });

        public const int SizeInBytes = 36;
    }
}
