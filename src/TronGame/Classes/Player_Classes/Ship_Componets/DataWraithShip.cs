/*
 * Builds the DataWraith ship: the constructor sets the ship type, creates a RibbonGenerator for
 * the given player index and passes it the same type, then sets speed, yaw, pitch and roll scales,
 * boost and brake scales, zero energy cost for both, and a maximum health of 300.
 */
using Microsoft.Xna.Framework;
namespace TronGame.Classes.Player_Classes.Ship_Componets
{
    class DataWraithShip : Ship
    {
        //Contructor/////////////////////////////////////////////////////
        public DataWraithShip(PlayerIndex newPlayerIndex):base()
        {
            mPlayerType = ShipType.DataWraith;
            mRibbonGenerator = new RibbonGenerator(newPlayerIndex);
            mRibbonGenerator.SetPlayerType(ShipType.DataWraith);
            mMovementSpeed = 4.0f;
            mYawScale = .055f;
            mPitchScale = .075f;
            mRollScale = .04f;
            mBoostScale = 4.0f;
            mBrakeScale = 1f;
            mBrakeEnergyUsage = 0;
            mBoostEnergyUsage = 0.0f;
            mMaxHealth = 300;
            // The ribbon's cross-section is square, 40.5 units each way from its centre line.
            mRibbonGenerator.SetSize(new Vector2(40.5f, 40.5f));
        }
    }
}
