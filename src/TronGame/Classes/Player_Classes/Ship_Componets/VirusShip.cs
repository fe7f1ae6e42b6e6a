/*
 * Fills inherited Ship fields: a RibbonGenerator typed to match, plus handling, energy and health
 * values. Against IsoShip and TronShip it has the lowest speed, yaw and pitch scales but the
 * highest boost scale, 5 against 3, and the highest health, 10.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace TronGame.Classes.Player_Classes.Ship_Componets
{
    class VirusShip : Ship
    {
        public VirusShip(PlayerIndex newPlayerIndex)
        {
            mPlayerType = ShipType.Virus;

            mRibbonGenerator = new RibbonGenerator(newPlayerIndex);
            mRibbonGenerator.SetPlayerType(ShipType.Virus);

            mMovementSpeed = 2.3f;
            mYawScale = 0.04f;
            mPitchScale = 0.05f;
            mRollScale = 0.04f;
            mBoostScale = 5.0f;
            mBrakeScale = 1.0f;

            mBrakeEnergyUsage = 1.0f;
            mBoostEnergyUsage = 0.5f;

            mMaxHealth = 10;
        }
    }
}
