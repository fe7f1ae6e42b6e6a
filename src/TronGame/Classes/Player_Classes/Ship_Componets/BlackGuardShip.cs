using Microsoft.Xna.Framework;

namespace TronGame.Classes.Player_Classes.Ship_Componets
{
    /// <summary>
    /// The all-rounder: speed, turning and boost sit between the Tron and Iso ships, its boost and
    /// brake cost a little more energy than the cheap ships, and it has health 6.
    /// </summary>
    class BlackGuardShip : Ship
    {
        public BlackGuardShip(PlayerIndex newPlayerIndex)
        {
            mPlayerType = ShipType.BlackGuard;

            mRibbonGenerator = new RibbonGenerator(newPlayerIndex);
            mRibbonGenerator.SetPlayerType(ShipType.BlackGuard);

            mMovementSpeed = 3.2f;
            mYawScale = 0.06f;
            mPitchScale = 0.08f;
            mRollScale = 0.06f;
            mBoostScale = 4.0f;
            mBrakeScale = 1.0f;

            mBrakeEnergyUsage = 2.0f;
            mBoostEnergyUsage = 1.0f;

            mMaxHealth = 6;
        }
    }
}
