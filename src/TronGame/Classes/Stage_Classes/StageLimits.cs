/*
 * Plain data for the play area's bounds: a centre point, a radius, and upper and lower limits.
 */
using Microsoft.Xna.Framework;

namespace TronGame.Classes.Stage_Classes
{
    public struct StageLimits
    {
        public Vector3 stageCenter;
        public float stageRadius;
        public float stageUpperLimit;
        public float stageLowerLimit;
    }
}
