/*
 * Fills inherited Ship fields: a RibbonGenerator typed to match, plus handling, energy and health
 * values. Against TronShip and VirusShip it has the largest speed and turn scales, brake and boost
 * energy use of 9 and 6 against 1 and 0.5, and health 4.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace TronGame.Classes.Player_Classes.Ship_Componets
{
    class IsoShip : Ship
    {
        public IsoShip(PlayerIndex newPlayerIndex)
        {
            mPlayerType = ShipType.Iso;

            mRibbonGenerator = new RibbonGenerator(newPlayerIndex);
            mRibbonGenerator.SetPlayerType(ShipType.Iso);

            mMovementSpeed = 3.6f;
            mYawScale = 0.08f;
            mPitchScale = 0.09f;
            mRollScale = 0.075f;
            mBoostScale = 3.0f;
            mBrakeScale = 1.0f;

            mBrakeEnergyUsage = 9.0f;
            mBoostEnergyUsage = 6.0f;

            mMaxHealth = 4;
        }
    }
}
