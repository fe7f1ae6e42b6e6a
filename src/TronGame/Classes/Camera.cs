using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
namespace TronGame.Classes
{
    /// <summary>
    /// Holds a player's view state; Player and the game states move it.
    /// </summary>
    public class Camera
    {
        public Vector3 mPosition;
        public Matrix mViewMatrix;
        public Matrix mProjectionMatrix;

        public float mYaw;
        public float mPitch;

        public Camera()
        {

        }
        
    }
}
