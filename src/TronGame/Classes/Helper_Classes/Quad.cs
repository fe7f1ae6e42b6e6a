using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TronGame.Classes.Helper_Classes
{
    /// <summary>
    /// A textured rectangle centred on an origin and facing along its normal, drawn as four
    /// vertices and two triangles. Seen from the normal's side its winding is clockwise, so the
    /// default CullCounterClockwise state keeps it.
    /// </summary>
    class Quad
    {
        public VertexPositionNormalTexture[] Vertices = new VertexPositionNormalTexture[4];
        public short[] Indices = { 0, 1, 2, 2, 1, 3 };

        public Quad(Vector3 origin, Vector3 normal, Vector3 up, float width, float height)
        {
            // Left as seen by a viewer on the normal's side looking back at the quad.
            Vector3 left = Vector3.Cross(normal, up);
            Vector3 halfLeft = left * width / 2.0f;
            Vector3 halfUp = up * height / 2.0f;

            Vertices[0] = new VertexPositionNormalTexture(origin + halfLeft - halfUp, normal, new Vector2(0.0f, 1.0f));
            Vertices[1] = new VertexPositionNormalTexture(origin + halfLeft + halfUp, normal, new Vector2(0.0f, 0.0f));
            Vertices[2] = new VertexPositionNormalTexture(origin - halfLeft - halfUp, normal, new Vector2(1.0f, 1.0f));
            Vertices[3] = new VertexPositionNormalTexture(origin - halfLeft + halfUp, normal, new Vector2(1.0f, 0.0f));
        }
    }
}
