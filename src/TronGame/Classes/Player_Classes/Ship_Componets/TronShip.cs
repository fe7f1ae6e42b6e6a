/*
 * Fills inherited Ship fields: a RibbonGenerator typed to match, plus handling, energy and health
 * values. Its speed, yaw and pitch scales and health of 8 sit between IsoShip and VirusShip, its
 * roll scale matches VirusShip's 0.04, and energy use is 1 and 0.5.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace TronGame.Classes.Player_Classes.Ship_Componets
{
    class TronShip : Ship
    {
        public TronShip(PlayerIndex newPlayerIndex)
        {
            mPlayerType = ShipType.Tron;

            mRibbonGenerator = new RibbonGenerator(newPlayerIndex);
            mRibbonGenerator.SetPlayerType(ShipType.Tron);

            mMovementSpeed = 2.8f;
            mYawScale = 0.055f;
            mPitchScale = 0.075f;
            mRollScale = 0.04f;
            mBoostScale = 3.0f;
            mBrakeScale = 1.0f;

            mBrakeEnergyUsage = 1.0f;
            mBoostEnergyUsage = 0.5f;

            mMaxHealth = 8;
        }
    }
}
