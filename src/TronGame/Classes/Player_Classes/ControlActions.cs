namespace TronGame.Classes.Player_Classes
{
    /// <summary>
    /// The actions a player asks of the ship this update. Player writes them from the input, and
    /// Ship reads them to steer, thrust and fire.
    /// </summary>
    class ControlActions
    {
        /** Boost and brake amounts, 0 to 1, taken from the triggers */
        public float mBoostAmount;
        public float mBrakeAmount;

        /** Turn amounts, -1 to 1, taken from the stick and bumpers */
        public float mIncreasePitch;
        public float mIncreaseRoll;
        public float mIncreaseYaw;

        /** Whether the gun is held this update */
        public bool mGunFired;
    }
}
