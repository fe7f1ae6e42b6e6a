/*
 * Builds one player's trail mesh as a chain of four-vertex rings, each ring the corners of a
 * rectangle placed behind the ship and tinted by ship type. Each ring after the first adds eight
 * triangles that join it to the previous ring as the four sides of a rectangular tube. The
 * triangles are stored as Vector3 triples of indices into mListOfVertices. Update trims the trail
 * from its oldest end, removing a ring and its eight triangles together and shifting the remaining
 * indices so they stay valid. CreateBoundingSphere rebuilds mBoundingSphere from the vertex
 * positions.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using TronGame.Classes;

namespace TronGame.Classes.Player_Classes
{
    class RibbonSegment
    {
        private int mFadeAmountTimer;
        
        private PlayerIndex mOwnerIndex;

        private Color virusColor = new Color(138, 248, 0);
        private Color blackGuardColor = new Color(255, 42, 0);
        private Color isoColor = new Color(220, 240, 241);
        private Color tronColor = new Color(0, 146, 255);
        private Color cluColor = new Color(255, 201, 13);
        private Color dataWraithColor = new Color(163, 73, 164);

        /// <summary>
        /// Vertices are appended four per ring in TR, BR, TL, BL order, and all the index math
        /// relies on that fixed stride of four.
        /// </summary>
        public List <VertexPositionColor> mListOfVertices = new List<VertexPositionColor>();
        /// <summary>
        /// Each entry holds three vertex indices as floats in X, Y and Z, not a position; entries
        /// come in groups of eight for each pair of adjacent rings.
        /// </summary>
        public List <Vector3> mListOfTriangles = new List<Vector3>();

        public BoundingSphere mBoundingSphere;

        /// <summary>
        /// Seeds the trail with one ring 13 units behind the player, spanning plus and minus 10 on
        /// world Y and plus and minus 2.5 along the ship's Left, so no triangles exist yet.
        /// </summary>
        public RibbonSegment(Player ownerReference)
        {
            mOwnerIndex = ownerReference.GetPlayerIndex();

            VertexPositionColor TR;
            TR.Position = ownerReference.GetPosition() + 13 * ownerReference.GetOrientationMatrix().Backward + new Vector3(0, 10, 0) + 2.5f* ownerReference.GetOrientationMatrix().Left;
            VertexPositionColor BR;
            BR.Position = ownerReference.GetPosition() + 13 * ownerReference.GetOrientationMatrix().Backward + new Vector3(0,-10, 0)  + 2.5f*ownerReference.GetOrientationMatrix().Left;
            VertexPositionColor TL;
            TL.Position = ownerReference.GetPosition() + 13 * ownerReference.GetOrientationMatrix().Backward + new Vector3(0, 10, 0)+ -2.5f*ownerReference.GetOrientationMatrix().Left ;
            VertexPositionColor BL;
            BL.Position = ownerReference.GetPosition() + 13 * ownerReference.GetOrientationMatrix().Backward + new Vector3(0, -10, 0)+-2.5f*ownerReference.GetOrientationMatrix().Left;

            Color color = GetRibbonColor(ownerReference.GetShipType());
            TR.Color = color;
            BR.Color = color;
            TL.Color = color;
            BL.Color = color;

            mListOfVertices.Add(TR);
            mListOfVertices.Add(BR);
            mListOfVertices.Add(TL);
            mListOfVertices.Add(BL);

            // CreateFromPoints needs at least one point, which the four corners just added
            // provide.
            CreateBoundingSphere();
            mFadeAmountTimer = 1000;
         }
        /// <summary>
        /// Starts an empty trail with no vertices and a default bounding sphere; the first
        /// AddNewRibbonSegment call supplies the first ring.
        /// </summary>
        public RibbonSegment(PlayerIndex newOwnerIndex)
        {
            mOwnerIndex = newOwnerIndex;
            mFadeAmountTimer = 1000;
        }

        /// <summary>
        /// Appends a ring 20 units behind the player using the ship's own Up and Left axes, so
        /// unlike the constructor's ring its height follows the ship's pitch and roll.
        /// </summary>
        public void AddNewRibbonSegment(Player playerReference)
        {
            Vector3 orientationBackwards = playerReference.GetOrientationMatrix().Backward;
            Vector3 orientationUp = playerReference.GetOrientationMatrix().Up;
            Vector3 orientationLeft = playerReference.GetOrientationMatrix().Left;
            VertexPositionColor TR;
            TR.Position = playerReference.GetPosition() + 20 * orientationBackwards + 10*orientationUp + 2.5f*orientationLeft;
            VertexPositionColor BR;
            BR.Position = playerReference.GetPosition() + 20 * orientationBackwards + -10* orientationUp + 2.5f*orientationLeft;
            VertexPositionColor TL;
            TL.Position = playerReference.GetPosition() + 20 * orientationBackwards + 10* orientationUp + -2.5f*orientationLeft;
            VertexPositionColor BL;
            BL.Position = playerReference.GetPosition() + 20 * orientationBackwards + -10 * orientationUp + -2.5f*orientationLeft;
            Color color = GetRibbonColor(playerReference.GetShipType());
            TR.Color = color;
            BR.Color = color;
            TL.Color = color;
            BL.Color = color;

            // The new ring's indices start at the vertex count taken before the four Adds.
            // Example: with 8 vertices the new corners are 8 to 11 and the previous ring is 4 to
            // 7.
            int baseIndex = mListOfVertices.Count;

            int TRIndex = baseIndex;
            int BRIndex = baseIndex + 1;
            int TLIndex = baseIndex + 2;
            int BLIndex = baseIndex + 3;

            // The previous ring is the last four vertices. With no earlier ring these indices are
            // negative, so the triangles are added only once two rings exist.
            int prevTRIndex = baseIndex - 4;
            int prevBRIndex = prevTRIndex + 1;
            int prevTLIndex = prevTRIndex + 2;
            int prevBLIndex = prevTRIndex + 3;

            // Groups a, b, c and d close the TR–BR, BR–BL, BL–TL and TL–TR sides; each side quad
            // between the two rings is split into two triangles that share a diagonal.
            Vector3 aFirstTriangle = new Vector3(prevTRIndex, TRIndex, prevBRIndex);
            Vector3 aSecondTriangle = new Vector3(TRIndex, BRIndex, prevBRIndex);
            Vector3 bFirstTriangle = new Vector3(prevBRIndex, BRIndex, prevBLIndex);
            Vector3 bSecondTriangle = new Vector3(BRIndex, BLIndex, prevBLIndex);
            Vector3 cFirstTriangle = new Vector3(prevBLIndex, BLIndex, prevTLIndex);
            Vector3 cSecondTriangle = new Vector3(BLIndex, TLIndex, prevTLIndex);
            Vector3 dFirstTriangle = new Vector3(prevTLIndex, TLIndex, prevTRIndex);
            Vector3 dSecondTriangle = new Vector3(TLIndex, TRIndex, prevTRIndex);

            mListOfVertices.Add(TR);
            mListOfVertices.Add(BR);
            mListOfVertices.Add(TL);
            mListOfVertices.Add(BL);

            if (mListOfVertices.Count >= 8)
            {
                mListOfTriangles.Add(aFirstTriangle);
                mListOfTriangles.Add(aSecondTriangle);
                mListOfTriangles.Add(bFirstTriangle);
                mListOfTriangles.Add(bSecondTriangle);
                mListOfTriangles.Add(cFirstTriangle);
                mListOfTriangles.Add(cSecondTriangle);
                mListOfTriangles.Add(dFirstTriangle);
                mListOfTriangles.Add(dSecondTriangle);
            }

            CreateBoundingSphere();
        }


        /// <summary>
        /// Builds the same kind of ring from explicit values: ribbonSize.Y is the half-height along
        /// Up and ribbonSize.X the half-width along Left, still 20 units behind ribbonPosition.
        /// </summary>
        public void AddNewRibbonSegment(Vector3 ribbonPosition, Vector2 ribbonSize, Matrix orientation, ShipType playerType)
        {
            Vector3 orientationBackwards = orientation.Backward;
            Vector3 orientationUp = orientation.Up;
            Vector3 orientationLeft = orientation.Left;
            VertexPositionColor TR;
            TR.Position = ribbonPosition + 20 * orientationBackwards + ribbonSize.Y* orientationUp + ribbonSize.X * orientationLeft;
            VertexPositionColor BR;
            BR.Position =ribbonPosition + 20 * orientationBackwards + -ribbonSize.Y * orientationUp + ribbonSize.X * orientationLeft;
            VertexPositionColor TL;
            TL.Position =ribbonPosition + 20 * orientationBackwards + ribbonSize.Y * orientationUp + -ribbonSize.X * orientationLeft;
            VertexPositionColor BL;
            BL.Position =ribbonPosition + 20 * orientationBackwards + -ribbonSize.Y * orientationUp + -ribbonSize.X * orientationLeft;
            Color color = GetRibbonColor(playerType);
            TR.Color = color;
            BR.Color = color;
            TL.Color = color;
            BL.Color = color;

            int baseIndex = mListOfVertices.Count;

            int TRIndex = baseIndex;
            int BRIndex = baseIndex + 1;
            int TLIndex = baseIndex + 2;
            int BLIndex = baseIndex + 3;

            int prevTRIndex = baseIndex - 4;
            int prevBRIndex = prevTRIndex + 1;
            int prevTLIndex = prevTRIndex + 2;
            int prevBLIndex = prevTRIndex + 3;
            Vector3 aFirstTriangle = new Vector3(prevTRIndex, TRIndex, prevBRIndex);
            Vector3 aSecondTriangle = new Vector3(TRIndex, BRIndex, prevBRIndex);
            Vector3 bFirstTriangle = new Vector3(prevBRIndex, BRIndex, prevBLIndex);
            Vector3 bSecondTriangle = new Vector3(BRIndex, BLIndex, prevBLIndex);
            Vector3 cFirstTriangle = new Vector3(prevBLIndex, BLIndex, prevTLIndex);
            Vector3 cSecondTriangle = new Vector3(BLIndex, TLIndex, prevTLIndex);
            Vector3 dFirstTriangle = new Vector3(prevTLIndex, TLIndex, prevTRIndex);
            Vector3 dSecondTriangle = new Vector3(TLIndex, TRIndex, prevTRIndex);

            mListOfVertices.Add(TR);
            mListOfVertices.Add(BR);
            mListOfVertices.Add(TL);
            mListOfVertices.Add(BL);

            if (mListOfVertices.Count >= 8)
            {
                mListOfTriangles.Add(aFirstTriangle);
                mListOfTriangles.Add(aSecondTriangle);
                mListOfTriangles.Add(bFirstTriangle);
                mListOfTriangles.Add(bSecondTriangle);
                mListOfTriangles.Add(cFirstTriangle);
                mListOfTriangles.Add(cSecondTriangle);
                mListOfTriangles.Add(dFirstTriangle);
                mListOfTriangles.Add(dSecondTriangle);


                // In this overload the sphere is rebuilt only when triangles were added, so a
                // trail's first ring leaves mBoundingSphere at its previous value.
                CreateBoundingSphere();
            }
        }


        /// <summary>
        /// Maps each ship type to its trail color; any type not listed falls back to tronColor.
        /// </summary>
        public Color GetRibbonColor(ShipType shipType)
        {
            if (shipType == ShipType.Virus)
                return virusColor;
            else if (shipType == ShipType.BlackGuard)
                return blackGuardColor;
            else if (shipType == ShipType.Iso)
                return isoColor;
            else if (shipType == ShipType.Tron)
                return tronColor;
            else if (shipType == ShipType.Clu)
                return cluColor;
            else if (shipType == ShipType.DataWraith)
                return dataWraithColor;

            return tronColor;
        }

        /// <summary>
        /// Timing counts calls, not time. From 1000 the first trim happens on call 1002. The timer
        /// then restarts at 15, so each later trim comes every 17 calls.
        /// </summary>
        public void Update(float deltaTime)
        {
            if (mFadeAmountTimer >= 0)
                mFadeAmountTimer--;
            else
            {
                mFadeAmountTimer = 15;

                // Triangles exist only while two or more rings remain, so this never removes the
                // last ring.
                if (mListOfTriangles.Count > 0)
                {


                    // The first eight triangles are exactly the ones joining the two oldest rings,
                    // so removing them together with the oldest ring's four vertices keeps the
                    // mesh consistent.
                    mListOfTriangles.RemoveAt(0);
                    mListOfTriangles.RemoveAt(0);
                    mListOfTriangles.RemoveAt(0);
                    mListOfTriangles.RemoveAt(0);
                    mListOfTriangles.RemoveAt(0);
                    mListOfTriangles.RemoveAt(0);
                    mListOfTriangles.RemoveAt(0);
                    mListOfTriangles.RemoveAt(0);
                    mListOfVertices.RemoveAt(0);
                    mListOfVertices.RemoveAt(0);
                    mListOfVertices.RemoveAt(0);
                    mListOfVertices.RemoveAt(0);
                }

                // Every remaining index drops by 4 because removing four vertices shifted the list
                // down; for example, triangle (4, 8, 5) becomes (0, 4, 1). The bounding sphere is
                // not rebuilt here, so it keeps covering the removed ring until the next ring is
                // added.
                for (int i = 0; i < mListOfTriangles.Count; i++)
                {
                    mListOfTriangles[i] = new Vector3(mListOfTriangles[i].X - 4, mListOfTriangles[i].Y - 4, mListOfTriangles[i].Z - 4);
                }
            }
        }

        public PlayerIndex GetOwner()
        {
            return mOwnerIndex;
        }


        /// <summary>
        /// Rebuilds the sphere from scratch over every current vertex position, so the cost grows
        /// with the length of the trail.
        /// </summary>
        void CreateBoundingSphere()
        {
            List<Vector3> vertexList = new List<Vector3>();
            for (int i = 0; i < mListOfVertices.Count; i++)
            {
                vertexList.Add(mListOfVertices[i].Position);
            }

            mBoundingSphere = BoundingSphere.CreateFromPoints(vertexList);
        }
    }
}
