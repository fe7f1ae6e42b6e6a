using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
namespace TronGame.Classes
{
    /// <summary>
    /// Holds view state only. No logic is shown.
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
