/*
 * Holds a spawn position and starting orientation as public fields; the constructor sets neither,
 * so both are zero vectors until assigned.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace TronGame.Classes.Stage_Classes
{
    class SpawnPoint
    {
        public Vector3 mSpawnPosition;
        public Vector3 startingOrientation;

        public SpawnPoint()
        {
        }

    }
}
