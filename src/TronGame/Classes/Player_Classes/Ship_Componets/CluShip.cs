/*
 * Configures a Clu-type ship. It gives the ship its own ribbon generator tagged with that type. It
 * also replaces the base tuning, which the field initializers set before this body runs, with
 * slower yaw, stronger boost, costlier braking and a maximum health of eight.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
namespace TronGame.Classes.Player_Classes.Ship_Componets
{
    class CluShip : Ship
    {
        public CluShip(PlayerIndex newPlayerIndex)
        {
            mPlayerType = ShipType.Clu;
            mRibbonGenerator = new RibbonGenerator(newPlayerIndex);
            mRibbonGenerator.SetPlayerType(ShipType.Clu);
            mMovementSpeed = 3;
            mYawScale = 0.03f;
            mPitchScale = 0.055f;
            mRollScale = 0.05f;
            mBoostScale = 5.5f;
            mBrakeScale = 1;
            mBrakeEnergyUsage = 5;
            mBoostEnergyUsage = 0.2f;
            mMaxHealth = 8;
        }
    }
}
