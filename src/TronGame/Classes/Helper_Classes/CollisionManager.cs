using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using TronGame.Classes.Player_Classes;
using System;

namespace TronGame.Classes.Helper_Classes
{
    /// <summary>
    /// Collision tests for ships, points and bullets against ribbons, the arena model and each
    /// other. SetShipBoundingVolumes and SetEnvironmentModel must run before any check that uses the
    /// ship volumes or the arena.
    /// </summary>
    sealed class CollisionManager
    {
        //Members//////////////////////////////////////////////////////////////////
        private List<Vector3> trianglesShip;
        private List<Vector3> verticesShip;
        private Model mEnvironmentModel;
        private BoundingSphere mShipBoundingSphere;
        private BoundingBox mShipBoundingBox;

        /// <summary>
        /// Returns true once the ship centre lies within 10 units of any triangle of the segment. A
        /// null segment gives false.
        /// </summary>
        public bool PlayerRibbonCollisionCheck(Player playerReference, RibbonSegment ribbonSegment)
        {
            // The shared ship sphere is moved here, so its centre always reflects the last checked
            // player.
            mShipBoundingSphere.Center = playerReference.GetPosition();

            if (ribbonSegment != null)
            {
                // A cheap sphere test runs first so the per-triangle work only happens near the
                // segment.
                if (ribbonSegment.mBoundingSphere.Intersects(mShipBoundingSphere))
                {

                    Vector3 p = playerReference.GetPosition();

                    for (int i = 0; i < ribbonSegment.mListOfTriangles.Count; i++)
                    {
                        int j1 = (int)ribbonSegment.mListOfTriangles[i].X;
                        int j2 = (int)ribbonSegment.mListOfTriangles[i].Y;
                        int j3 = (int)ribbonSegment.mListOfTriangles[i].Z;

                        if ((j1 >= 0 && j1 < ribbonSegment.mListOfVertices.Count)
                        && (j2 >= 0 && j2 < ribbonSegment.mListOfVertices.Count)
                        && (j3 >= 0 && j3 < ribbonSegment.mListOfVertices.Count))
                        {
                            Vector3 v1 = ribbonSegment.mListOfVertices[j1].Position;
                            Vector3 v2 = ribbonSegment.mListOfVertices[j2].Position;
                            Vector3 v3 = ribbonSegment.mListOfVertices[j3].Position;
                            Vector3 closestPoint = ClosestPointOnTriangleToAPoint(p, v1, v2, v3);

                            // The fixed 10-unit threshold is independent of the ship sphere
                            // radius.
                            if (DistanceFormulaIn3D(p, closestPoint) < 10)
                            {
                                return true;

                            }
                        }
                    }
                }
            }

            return false;
        }
        /// <summary>
        /// Same test as the ship check, but for an arbitrary point, with a broad-phase sphere twice
        /// the ship radius.
        /// </summary>
        public bool LocationRibbonCollisionCheck(Vector3 location, RibbonSegment ribbonSegment)
        {
            BoundingSphere locationSphere = new BoundingSphere();
            locationSphere.Center = location;
            // Depends on SetShipBoundingVolumes having set the radius; before that it is zero.
            locationSphere.Radius = mShipBoundingSphere.Radius * 2;
            if (ribbonSegment != null)
            {
                if (ribbonSegment.mBoundingSphere.Intersects(locationSphere))
                {

                    Vector3 p = location;

                    for (int i = 0; i < ribbonSegment.mListOfTriangles.Count; i++)
                    {
                        int j1 = (int)ribbonSegment.mListOfTriangles[i].X;
                        int j2 = (int)ribbonSegment.mListOfTriangles[i].Y;
                        int j3 = (int)ribbonSegment.mListOfTriangles[i].Z;

                        if ((j1 >= 0 && j1 < ribbonSegment.mListOfVertices.Count)
                        && (j2 >= 0 && j2 < ribbonSegment.mListOfVertices.Count)
                        && (j3 >= 0 && j3 < ribbonSegment.mListOfVertices.Count))
                        {
                            Vector3 v1 = ribbonSegment.mListOfVertices[j1].Position;
                            Vector3 v2 = ribbonSegment.mListOfVertices[j2].Position;
                            Vector3 v3 = ribbonSegment.mListOfVertices[j3].Position;
                            Vector3 closestPoint = ClosestPointOnTriangleToAPoint(p, v1, v2, v3);

                            if (DistanceFormulaIn3D(p, closestPoint) < 10)
                            {
                                return true;

                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Finds the first arena triangle the ship touches. On a hit it sets the triangle's normal,
        /// the closest point and the mesh name. The normal is reset on entry, but closestPoint
        /// keeps the last tested value even on a miss.
        /// </summary>
        public bool PlayerEnvironmentCollisionCheck(
                                                    Player playerReference, //pass in player
                                                    Matrix playerShipMatrix, //pass in players matrix
                                                    ref Vector3 triangleNormal, //pass in normal which will be set
                                                    ref Vector3 closestPoint, //set closest point on triangle
                                                    ref string collisionObjectName //set the name of the object of collision
                                                )
        {
            triangleNormal = new Vector3(0, 0, 0); //<= reset normal

            // The ship's vertices are placed in the world as the jet is drawn.
            Matrix shipWorld = Matrix.CreateScale(.05f) * Matrix.CreateFromYawPitchRoll(MathHelper.ToRadians(180), 0f, 0f) * playerShipMatrix * Matrix.CreateTranslation(playerReference.GetPosition());

            // Bone transforms are copied on every call, so a model with nested bones still gives
            // world positions.
            Matrix[] boneTransforms = new Matrix[mEnvironmentModel.Bones.Count]; //bones (includes background,rocket,center)
            mEnvironmentModel.CopyAbsoluteBoneTransformsTo(boneTransforms); //copy all transforms

            //Go through each part of the mesh
            foreach (ModelMesh mesh in mEnvironmentModel.Meshes)
            {
                //transforms
                Matrix meshTransforms = boneTransforms[mesh.ParentBone.Index] * Matrix.CreateScale(8) * Matrix.CreateTranslation(new Vector3(0, -100, 0));

                //bounding sphere for player ship (original size will be enlarged)
                mShipBoundingSphere.Center = playerReference.GetPosition();

                // No sphere filters the meshes here, so every triangle of every mesh is tested.

                //Go through the mesh`s meshparts 
                foreach (ModelMeshPart meshpart in mesh.MeshParts)
                {


                    //vertices of an env meshpart (these are world transformed vertices)
                    List<Vector3> environmentVertices = new List<Vector3>();
                    //index of an env meshpart (these get rearranged to create triangles)
                    List<Vector3> environmentIndices = new List<Vector3>();

                    //get vertices and indices from the triangle
                    ExtractModelMeshPartData(meshpart, ref meshTransforms, environmentVertices, environmentIndices);


                    //triangle by triangle check
                    for (int i = 0; i < environmentIndices.Count; i++)
                    {
                        // Narrow phase begins with the distance from the ship centre to each arena
                        // triangle.
                        closestPoint = ClosestPointOnTriangleToAPoint(
                                                                            playerReference.GetPosition(),
                                                                            environmentVertices[(int)environmentIndices[i].X],
                                                                            environmentVertices[(int)environmentIndices[i].Y], environmentVertices[(int)environmentIndices[i].Z]);



                        //<=1 distance formula in 3d
                        if (DistanceFormulaIn3D(closestPoint, playerReference.GetPosition()) < mShipBoundingSphere.Radius)
                        {
                            //Potential collided triangle

                            //Get triangle vertices
                            Vector3 v1 = environmentVertices[(int)environmentIndices[i].X];//where triangle list in world starts x
                            Vector3 v2 = environmentVertices[(int)environmentIndices[i].Y];//where triangle list in world starts y
                            Vector3 v3 = environmentVertices[(int)environmentIndices[i].Z];//where triangle list in world starts z


                            //compute the triangle`s planar normal
                            Vector3 a = environmentVertices[(int)environmentIndices[i].X] - environmentVertices[(int)environmentIndices[i].Y];
                            Vector3 b = environmentVertices[(int)environmentIndices[i].Y] - environmentVertices[(int)environmentIndices[i].Z];
                            // The normal is unnormalised and follows the winding order; its length
                            // is twice the triangle's area.
                            triangleNormal = Vector3.Cross(a, b);
                            
                            //test all ship triangles against the environment triangle, to see if collsion has occured
                            for (int j = 0; j < trianglesShip.Count; j++)
                            {
                                Vector3 c1 = Vector3.Transform(verticesShip[(int)trianglesShip[j].X], shipWorld);//where triangle list in world starts x
                                Vector3 c2 = Vector3.Transform(verticesShip[(int)trianglesShip[j].Y], shipWorld);//where triangle list in world starts y
                                Vector3 c3 = Vector3.Transform(verticesShip[(int)trianglesShip[j].Z], shipWorld);//where triangle list in world starts z

                                // True only when one edge of the first triangle passes inside the
                                // second; see IntersectTriangleTriangle.
                                if (IntersectTriangleTriangle(c1,//triangle ship
                                                              c2,
                                                              c3,
                                                              v1,//triangle enviroment
                                                              v2,
                                                              v3))
                                {
                                    collisionObjectName = mesh.Name;
                                    return true;//collison occured
                                }
                            }
                        }//<=1 if the outside circle doesn`t collide then go to the next triangle
                    }
                }
            }
            return false;//no collison
        }

        /// <summary>
        /// Sphere-versus-sphere only: the ship sphere against the bullet mesh's first sphere
        /// enlarged eightfold.
        /// </summary>
        public bool PlayerBulletCollisionCheck(Player playerReference, Model bulletModel, Bullet bulletReference)
        {


            //bounding sphere for ship
            mShipBoundingSphere.Center = playerReference.GetPosition();

            // A copy is taken, so changing its centre leaves the shared field alone.
            BoundingSphere shipBoundingSphere = mShipBoundingSphere;
            shipBoundingSphere.Center = playerReference.GetPosition();

            //bounding volume for bullet
            BoundingSphere bulletSphere = bulletModel.Meshes[0].BoundingSphere;
            bulletSphere.Center = bulletReference.GetPosition();
            bulletSphere.Radius = bulletSphere.Radius * 8;

            //Collsion detection
            if (shipBoundingSphere.Intersects(bulletSphere))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// True when the bullet sphere centre comes within its radius of any arena triangle. Meshes
        /// whose enlarged sphere misses the bullet are skipped.
        /// </summary>
        public bool EnvironmentBulletCollisionCheck(Model bulletModel, Bullet bulletReference)
        {


            //bounding volume for bullet
            BoundingSphere bulletSphere = bulletModel.Meshes[0].BoundingSphere;
            bulletSphere.Center = bulletReference.GetPosition();
            // The eightfold scale matches the arena's Matrix.CreateScale(8), keeping bullet and
            // world sizes consistent.
            bulletSphere.Radius = bulletSphere.Radius * 8;

            Matrix[] boneTransforms = new Matrix[mEnvironmentModel.Bones.Count]; //bones (includes background,rocket,center)
            mEnvironmentModel.CopyAbsoluteBoneTransformsTo(boneTransforms); //copy all transformations


            //Go through each part of the mesh (bone(Chunks), buildings, barrels)
            foreach (ModelMesh mesh in mEnvironmentModel.Meshes)
            {
                //transforms
                Matrix meshTransforms = boneTransforms[mesh.ParentBone.Index] * Matrix.CreateScale(8) * Matrix.CreateTranslation(new Vector3(0, -100, 0));


                //bounding sphere for mesh (original size will be enlarged)
                BoundingSphere environmentSphere = mesh.BoundingSphere;
                environmentSphere.Center = Vector3.Transform(environmentSphere.Center, meshTransforms);
                environmentSphere.Radius = environmentSphere.Radius * 8;


                //initial sphere check
                if (environmentSphere.Intersects(bulletSphere))
                {

                    //Go through the meshparts(bone(Chunks), buildings, barrels)
                    foreach (ModelMeshPart meshpart in mesh.MeshParts)
                    {


                        //vertices of an env meshpart (these are world transformed vertices)
                        List<Vector3> environmentVertices = new List<Vector3>();
                        //index of an env meshpart (these get rearranged to create triangles)
                        List<Vector3> environmentIndices = new List<Vector3>();

                        //get vertices and indices from the triangle
                        ExtractModelMeshPartData(meshpart, ref meshTransforms, environmentVertices, environmentIndices);


                        //triangle by triangle check
                        for (int i = 0; i < environmentIndices.Count; i++)
                        {
                            Vector3 closestPoint = ClosestPointOnTriangleToAPoint(
                                                                                bulletSphere.Center,
                                                                                environmentVertices[(int)environmentIndices[i].X],
                                                                                environmentVertices[(int)environmentIndices[i].Y],
                                                                                environmentVertices[(int)environmentIndices[i].Z]);



                            //<=1 distance formula in 3d
                            if (DistanceFormulaIn3D(closestPoint, bulletSphere.Center) < bulletSphere.Radius)
                            {
                                return true;
                            }//<=1 
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Plain Euclidean distance; for example, (0,0,0) to (3,4,0) gives 5.
        /// </summary>
        public float DistanceFormulaIn3D(Vector3 A, Vector3 B)
        {
            return (float)Math.Sqrt(Math.Pow(B.X - A.X, 2) + Math.Pow(B.Y - A.Y, 2) + Math.Pow(B.Z - A.Z, 2));
        }

        /// <summary>
        /// Voronoi-region test. The vertex regions are checked first, then the edges, and finally
        /// the interior, which is found through barycentric weights. A degenerate triangle can make
        /// the last denominator zero.
        /// </summary>
        public Vector3 ClosestPointOnTriangleToAPoint(Vector3 p, Vector3 a, Vector3 b, Vector3 c)
        {
            Vector3 ab = b - a;
            Vector3 ac = c - a;
            Vector3 ap = p - a;

            float d1 = Vector3.Dot(ab, ap);
            float d2 = Vector3.Dot(ac, ap);
            if (d1 <= 0.0f && d2 <= 0.0f) return a; // barycentric coordinates (1,0,0)

            Vector3 bp = p - b;
            float d3 = Vector3.Dot(ab, bp);
            float d4 = Vector3.Dot(ac, bp);
            if (d3 >= 0.0f && d4 <= d3) return b; // barycentric coordinates (0,1,0)

            float vc = d1 * d4 - d3 * d2;
            if (vc <= 0.0f && d1 >= 0.0f && d3 <= 0.0f)
            {
                // d1 - d3 is positive here, so v lies between 0 and 1 along ab.
                float v = d1 / (d1 - d3);
                return a + v * ab; // barycentric coordinates (1-v,v,0)
            }

            float d5 = Vector3.Dot(ab, p - c);
            float d6 = Vector3.Dot(ac, p - c);
            if (d6 >= 0.0f && d5 <= d6) return c; // barycentric coordinates (0,0,1)

            float vb = d5 * d2 - d1 * d6;
            if (vb <= 0.0f && d2 >= 0.0f && d6 <= 0.0f)
            {
                float w = d2 / (d2 - d6);
                return a + w * ac; // barycentric coordinates (1-w,0,w)
            }

            float va = d3 * d6 - d5 * d4;
            if (va <= 0.0f && (d4 - d3) >= 0.0f && (d5 - d6) >= 0.0f)
            {
                float w = (d4 - d3) / ((d4 - d3) + (d5 - d6));
                return b + w * (c - b); // barycentric coordinates (0,1-w,w)
            }

            // va + vb + vc is proportional to the squared area, so it goes to zero for a collinear
            // triangle.
            float denom = 1.0f / (va + vb + vc);
            float v1 = vb * denom;
            float w1 = vc * denom;
            return a + ab * v1 + ac * w1; // = u*a + v*b + w*c, u = va * denom = 1.0f - v - w
        }

        /// <summary>
        /// Tests only whether each edge of abc passes through xyz with the winding sign the test
        /// expects. An edge counts only where its ends lie on opposite sides of xyz's plane, so
        /// the line beyond the edge's ends reports no hit.
        /// </summary>
        public bool IntersectTriangleTriangle(Vector3 a, Vector3 b, Vector3 c, Vector3 x, Vector3 y, Vector3 z)
        {

            float u = 0.0f, v = 0.0f, w = 0.0f;
            Vector3 n = Vector3.Cross(y - x, z - x);
            float da = Vector3.Dot(a - x, n), db = Vector3.Dot(b - x, n), dc = Vector3.Dot(c - x, n);
            if (da * db <= 0.0f && IntersectLineTriangle(b, a, x, y, z, ref u, ref v, ref w)) { return true; }
            if (db * dc <= 0.0f && IntersectLineTriangle(c, b, x, y, z, ref u, ref v, ref w)) { return true; }
            if (dc * da <= 0.0f && IntersectLineTriangle(a, c, x, y, z, ref u, ref v, ref w)) { return true; }
            return false;
        }

        /// <summary>
        /// u, v and w are signed volumes, unnormalised barycentric coordinates of the hit. Any
        /// negative value rejects it, so the result depends on triangle winding relative to pq.
        /// </summary>
        public bool IntersectLineTriangle(Vector3 p, Vector3 q, Vector3 a, Vector3 b, Vector3 c, ref float u, ref float v, ref float w)
        {
            Vector3 pq = p - q;
            Vector3 pa = a - p;
            Vector3 pb = b - p;
            Vector3 pc = c - p;
            // Test if pq is inside the edges bc, ca and ab. Done by testing
            // that the signed tetrahedral volumes, computed using scalar triple
            // products, are all positive
            u = Vector3.Dot(pq, Vector3.Cross(pc, pb));
            if (u < 0.0f) return false;
            v = Vector3.Dot(pq, Vector3.Cross(pa, pc));
            if (v < 0.0f) return false;
            w = Vector3.Dot(pq, Vector3.Cross(pb, pa));
            if (w < 0.0f) return false;
            return true;
        }


        /// <summary>
        /// True when p lies in the infinite prism over abc. With p translated to the origin, the
        /// three sub-triangle normals must all point the same way.
        /// </summary>
        public bool PointInTriangle(Vector3 p, Vector3 a, Vector3 b, Vector3 c)
        {
            // Translate point and triangle so that point lies at origin
            a = a - p; b = b - p; c = c - p;
            // Compute normal vectors for triangles pab and pbc
            Vector3 normPcb = Vector3.Cross(b, c);
            Vector3 normPcA = Vector3.Cross(c, a);
            if (Vector3.Dot(normPcb, normPcA) < 0.0f)
                return false;

            // Compute normal vector for triangle pca
            Vector3 normPab = Vector3.Cross(a, b);
            if (Vector3.Dot(normPcb, normPab) < 0.0f)
                return false;
            return true;
        }


        /// <summary>
        /// Separating-axis test: nine edge-cross axes, then the three box axes, then the triangle
        /// plane. It returns false as soon as one axis separates the shapes.
        /// </summary>
        private bool TestTriangleAABB(Vector3 v0, Vector3 v1, Vector3 v2, AABB b)
        {
            float p0, p2, r;


            // Compute box center and extents (if not already given in that format)
            Vector3 c = (b.min + b.max) * 0.5f;

            float e0 = (b.max.X - b.min.X) * 0.5f;
            float e1 = (b.max.Y - b.min.Y) * 0.5f;
            float e2 = (b.max.Z - b.min.Z) * 0.5f;


            //Translate triangle as conceptually moving AABB to origin

            v0 -= c;
            v1 -= c;
            v2 -= c;



            //Compute edge vectors for triangle
            Vector3 f0 = v1 - v0;
            Vector3 f1 = v2 - v1;
            Vector3 f2 = v0 - v2;



            //test Axis A00
            p0 = f0.Y * v1.Z - f0.Z * v1.Y;
            p2 = f0.Y * v2.Z - f0.Z * v2.Y;
            r = e1 * Math.Abs(f0.Z) + e2 * Math.Abs(f0.Y);
            // The triangle projects to [min(p0,p2), max(p0,p2)]; the shapes are apart if that
            // interval lies outside [-r, r].
            if (Math.Max(-Math.Max(p0, p2), Math.Min(p0, p2)) > r)
            {
                //Axis is a seperating axis
                return false;
            }


            //test Axis A01
            p0 = -v0.Y * f1.Z + v0.Z * f1.Y;
            p2 = v1.Y * f1.Z + v1.Z * f1.Z;
            r = e1 * Math.Abs(f1.Z) + e2 * Math.Abs(f1.Y);
            if (Math.Max(-Math.Max(p0, p2), Math.Min(p0, p2)) > r)
            {
                //Axis is a seperating axis
                return false;
            }



            //test Axis A02
            p0 = v0.Y * v2.Z - v0.Z * v2.Y;
            p2 = -v1.Y * f2.Z + v1.Z * f2.Y;
            r = e1 * Math.Abs(f2.Z) + e2 * Math.Abs(f2.Y);
            if (Math.Max(-Math.Max(p0, p2), Math.Min(p0, p2)) > r)
            {
                //Axis is a seperating axis
                return false;
            }



            //test Axis A10
            p0 = v0.X * v1.Z - v0.Z * v1.X;
            p2 = v2.X * f0.Z - v2.Z * f0.X;
            r = e0 * Math.Abs(f0.Z) + e2 * Math.Abs(f0.X);
            if (Math.Max(-Math.Max(p0, p2), Math.Min(p0, p2)) > r)
            {
                //Axis is a seperating axis
                return false;
            }



            //test Axis A11
            p0 = v0.X * f1.Z - v0.Z * f1.X;
            p2 = v2.X * v1.Z + v2.Z * v1.X;
            r = e0 * Math.Abs(f1.Z) + e2 * Math.Abs(-f1.X);
            if (Math.Max(-Math.Max(p0, p2), Math.Min(p0, p2)) > r)
            {
                //Axis is a seperating axis
                return false;
            }


            //test Axis A12
            p0 = -v0.X * v2.Z + v0.Z * v2.X;
            p2 = v1.X * f2.Z + v1.Z * -f2.X;
            r = e0 * Math.Abs(f2.Z) + e2 * Math.Abs(-f2.X);
            if (Math.Max(-Math.Max(p0, p2), Math.Min(p0, p2)) > r)
            {
                //Axis is a seperating axis
                return false;
            }

            //test Axis A20
            p0 = -v0.X * v1.Y + v0.Y * v1.X;
            p2 = v2.X * -f0.Y + v2.Y * f0.X;
            r = e0 * Math.Abs(f0.Y) + e1 * Math.Abs(f0.X);
            if (Math.Max(-Math.Max(p0, p2), Math.Min(p0, p2)) > r)
            {
                //Axis is a seperating axis
                return false;
            }


            //test Axis A21
            p0 = v0.X * -f1.Y + v0.Y * f1.X;
            p2 = v2.X * v1.Y + -v2.Y * v1.X;
            r = e0 * Math.Abs(f1.Y) + e1 * Math.Abs(f1.X);
            if (Math.Max(-Math.Max(p0, p2), Math.Min(p0, p2)) > r)
            {
                //Axis is a seperating axis
                return false;
            }

            //test Axis A22
            p0 = v0.X * v2.Y + -v0.Y * v2.X;
            p2 = v1.X * -f2.Y + v1.Y * f2.X;
            r = e0 * Math.Abs(f2.Y) + e1 * Math.Abs(f2.X);
            if (Math.Max(-Math.Max(p0, p2), Math.Min(p0, p2)) > r)
            {
                //Axis is a seperating axis
                return false;
            }

            //test box axis A00
            if (Max3(v0.X, v1.X, v2.X) < -e0 || Min3(v0.X, v1.X, v2.X) > e0)
            {
                //Axis is a seperating axis
                return false;
            }


            //test box axis A01
            if (Max3(v0.Y, v1.Y, v2.Y) < -e1 || Min3(v0.Y, v1.Y, v2.Y) > e1)
            {
                //Axis is a seperating axis
                return false;
            }


            //test box axis A02
            if (Max3(v0.Z, v1.Z, v2.Z) < -e2 || Min3(v0.Z, v1.Z, v2.Z) > e2)
            {
                //Axis is a seperating axis
                return false;
            }

            //Axis testing complete no seperating axis was found, test the triangle plane against the box

            Plane p;
            //Compute triangle normal, can be Precomputed if traingle is used in later tests
            p.n = Vector3.Cross(f0, f1);
            //Compute distance of the plane equation p.x  p.d=0
            p.d = Vector3.Dot(p.n, v0);


            // The plane has been built from vertices relative to the box centre, while the box
            // passed here is the original.
            return TestAABBPlane(b, p);

        }

        private float Max3(float a, float b, float c)
        {
            float d = Math.Max(a, b);
            d = Math.Max(d, c);
            return d;
        }

        private float Min3(float a, float b, float c)
        {
            float d = Math.Min(a, b);
            d = Math.Min(d, c);
            return d;
        }
        /// <summary>
        /// The box touches the plane when its centre is within r of the plane, measured along n.
        /// Because n is unnormalised, s and r are scaled alike.
        /// </summary>
        private bool TestAABBPlane(AABB b, Plane p)
        {
            // These two lines not necessary with a (center, extents) representation
            Vector3 c = (b.max + b.min) * 0.5f;
            Vector3 e = b.max - c;

            // Compute the projection interval radius of b onto L(t) = b.c + t * p.n
            float r = e.X * Math.Abs(p.n.X) + e.Y * Math.Abs(p.n.Y) + e.Z * Math.Abs(p.n.Z);

            // Compute distance of box center from plane
            float s = Vector3.Dot(p.n, c) - p.d;

            // Intersection occures when distance s falls within [-r,+r] interval
            return Math.Abs(s) <= r;
        }

        /// <summary>
        /// Caches the ship's collision data from its first mesh part only. The sphere is shrunk to
        /// 5% of the model's size, and the box is built from untransformed vertices.
        /// </summary>
        public void SetShipBoundingVolumes(Model shipModel)
        {
            mShipBoundingSphere = shipModel.Meshes[0].BoundingSphere;
            mShipBoundingSphere.Radius *= .05f;

            Matrix modelTransforms = Matrix.Identity;

            trianglesShip = new List<Vector3>();
            verticesShip = new List<Vector3>();


            ExtractModelMeshPartData(
                                        shipModel.Meshes[0].MeshParts[0], 
                                        ref modelTransforms, 
                                        verticesShip, 
                                        trianglesShip);

            // CreateFromPoints needs at least one point; an empty mesh part would fail here.
            mShipBoundingBox = BoundingBox.CreateFromPoints(verticesShip);

        }
        public void SetEnvironmentModel(Model newEnvironment)
        {
            mEnvironmentModel = newEnvironment;
        }

        /// <summary>
        /// Appends a part's world-space positions to vertices, and one Vector3 per triangle to
        /// indices holding absolute vertex indices. Throws unless positions are Vector3 and indices
        /// are 16-bit.
        /// </summary>
        public static void ExtractModelMeshPartData(ModelMeshPart meshPart, ref Matrix transform, List<Vector3> vertices, List<Vector3> indices)
        {
            // Figure out where we're going to be copying these vertices and (via offset later) the indices.
            int vertexBase = vertices.Count;



            // Extract the raw data out of the vertex buffer by copying it into a Vector3 array.
            // The declaration of the vertex buffer is needed to determine the size of a Vector3. Interleaved data would complicate this.

            // Get hold of the vertex buffer (list of vertex elements)
            VertexDeclaration vertexBufferDeclaration = meshPart.VertexBuffer.VertexDeclaration;
            // Get hold of the list of elements
            VertexElement[] vertexElements = vertexBufferDeclaration.GetVertexElements();

            // Set a default one in case nothing is found
            VertexElement vertexElement = new VertexElement();

            // Go through all elements    
            foreach (VertexElement element in vertexElements)
            {
                // Try to find the position element
                if (element.VertexElementUsage == VertexElementUsage.Position && element.VertexElementFormat == VertexElementFormat.Vector3)
                {
                    // If found pick out this element
                    vertexElement = element;                 
                    // Only the first Vector3 position element is used.
                    break;
                }
            }

            // Throw an exception if no vertex element found
            if (vertexElement.VertexElementUsage != VertexElementUsage.Position || vertexElement.VertexElementFormat != VertexElementFormat.Vector3)
                throw new Exception("Model uses unsupported vertex format!");





            // Allocate a temporary store for the vertex data
            Vector3[] meshPartVertices = new Vector3[meshPart.NumVertices];
            // Copy vertex data into our vertex store starting at specified offset - using the found stride
            meshPart.VertexBuffer.GetData<Vector3>(meshPart.VertexOffset * vertexBufferDeclaration.VertexStride + vertexElement.Offset, meshPartVertices, 0, meshPart.NumVertices, vertexBufferDeclaration.VertexStride);


            // Go through all vertices 
            for (int i = 0; i != meshPartVertices.Length; ++i)
                // Transform the vertex position and store in vertices container
                Vector3.Transform(ref meshPartVertices[i], ref transform, out meshPartVertices[i]);

            // Append the transformed container to the vertices container
            vertices.AddRange(meshPartVertices);





            // Extract the raw data out of the index buffer by using the GetData method and copying into a stack.
            // The math of turning these into Triangles used later works with the assumption that we're dealing with triangles and a TriangleList.

            // Aborts if indices are of the 32-bit type, in general it's better to use 16-bit indices, because some older hardware does not support 32 bit indices.
            if (meshPart.IndexBuffer.IndexElementSize != IndexElementSize.SixteenBits) 
                throw new Exception("Model uses 32-bit indices, which are not supported.");



            // Allocate a temporary store for the index data
            short[] meshPartIndices = new short[meshPart.PrimitiveCount * 3];
            // Copy index data into our index store starting at specified meshPart start index, each index stores indices to vertices 
            meshPart.IndexBuffer.GetData(meshPart.StartIndex * sizeof(short), meshPartIndices, 0, meshPart.PrimitiveCount * 3);


            // Create a vector container which will store the triangles, and allocate enough memory
            Vector3[] triangles = new Vector3[meshPart.PrimitiveCount];

            // Go through all triangles
            for (int i = 0; i != triangles.Length; ++i)
            {
                // Pick up the vertex index of point 1 of the current triangle, add the vertexBase index to its index
                triangles[i].X = meshPartIndices[i * 3 + 0] + vertexBase;
                // Pick up the vertex index of point 2 of the current triangle, add the vertexBase index to its index
                triangles[i].Y = meshPartIndices[i * 3 + 1] + vertexBase;
                // Pick up the vertex index of point 3 of the current triangle, add the vertexBase index to its index
                triangles[i].Z = meshPartIndices[i * 3 + 2] + vertexBase;
            }

            // Append the new created triangle vector container to the indices container
            indices.AddRange(triangles);
        }

        /// <summary>
        /// Box as min and max corners, used by the triangle-box tests.
        /// </summary>
        public struct AABB
        {
            public Vector3 max;
            public Vector3 min;
        }

        /// <summary>
        /// Plane stored as a normal n and offset d, with points x satisfying dot(n, x) = d.
        /// </summary>
        public struct Plane
        {
            public Vector3 n;
            public float d;
        }
    }
}
