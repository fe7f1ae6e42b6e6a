/*
 * Simulates one ship: each frame UpdateShip turns it, moves it, updates its energy and advances
 * its bullets, in that order. UpdateOrientation calls UpdateEnergy before rotating, so
 * mThrustAmount is fresh when UpdateVelocity reads it. In the base implementation UpdateEnergy
 * then runs a second time in the same frame, which doubles each drain and refill of mEnergyTimer.
 * The orientation matrix holds only rotation, and its axes place movement, bullets and the ribbon.
 * Subclasses mostly change behaviour by overwriting the protected tuning fields in their
 * constructors.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace TronGame.Classes.Player_Classes.Ship_Componets
{
    class Ship
    {
        /// <summary>
        /// Baseline energy with no input; UpdateEnergy adds boost and subtracts brake from it.
        /// </summary>
        protected float mMovementSpeed = 3;

        protected float mYawScale = 0.3f;
        protected float mPitchScale = 0.3f;
        protected float mRollScale = 0.3f;
        protected float mBoostScale = 3;
        protected float mBrakeScale = 2;
        protected float mBrakeEnergyUsage = 1;
        protected float mBoostEnergyUsage = 0.5f;

        protected uint mMaxHealth = 3;

        protected float mThrustAmount = 2;

        /// <summary>
        /// Gauge from 0 to 100 that drains while boost or brake is held and refills when neither
        /// is.
        /// </summary>
        protected float mEnergyTimer = 100;

        protected Matrix mOrientation = Matrix.Identity;
        protected Matrix yawMatrix = Matrix.Identity;
        protected Matrix rollMatrix = Matrix.Identity;

        protected float mFriction = 0.9f;
        protected PlayerIndex mPlayerIndex;

        protected ShipType mPlayerType;
        protected PlayerStates mPlayerState;

        protected RibbonGenerator mShipRibbon;
        protected uint mHealth;
       
        /// <summary>
        /// True while the gauge is exhausted; energy is then pinned to 2 for every type except
        /// DataWraith, and the flag clears when the gauge has refilled to 100.
        /// </summary>
        protected bool mEnergyUseEnabled = false;

        protected float mEnergy;
        protected bool mEnergyEmpty = false;
        protected bool mEnergyRecharged = false;

        protected float mRollInputAmount;
        protected float mPitchInputAmount;
        protected float mYawInputAmount;

        protected Vector3 mPosition;

        protected Vector3 mVelocity;

        protected int mBulletFiringTimer = 0;
        protected bool mLeftGun;
        protected bool mIsFiring;

        protected bool mCurrentRibbonOn = false;
        protected bool mPreviousRibbonOn = false;

        protected RibbonGenerator mRibbonGenerator;
        public virtual void UpdateVelocity(float deltaTime)
        {
            // Friction is applied, then thrust is added, then friction is applied again, so
            // coasting speed decays by 0.81 per call. Example: a thrust of 24 from rest adds 0.96
            // along Forward, leaving 0.864; holding that thrust settles near 4.55 per call, where
            // v = 0.81v + 0.864.
            mVelocity *= mFriction;
            Vector3 playerMovementAmount = mOrientation.Forward * mThrustAmount;
            if (playerMovementAmount.Length() > 0.0f)
            {
                playerMovementAmount *= 0.04f;
                mVelocity += playerMovementAmount;
            }
            mVelocity *= mFriction;


            Vector3 upVector = mOrientation.Up;
            Vector3 normalisedVelocity = mVelocity;
            normalisedVelocity.Normalize();

            mPosition += mVelocity;

            // The sum of the travel direction and the current Forward points along their bisector,
            // so each call turns the nose halfway toward the direction of motion. CreateWorld
            // re-derives Right and Up and keeps the matrix orthonormal.
            mOrientation = Matrix.CreateWorld(new Vector3(0, 0, 0), (normalisedVelocity + mOrientation.Forward), upVector);
        }

        public virtual void UpdateOrientation(float deltaTime, ControlActions myActions)
        {
            UpdateEnergy(deltaTime, myActions);

            // Each angle is input times scale times deltaTime about the ship's current axes; pitch
            // is negated, so a positive mIncreasePitch turns about Right the opposite way.
            Matrix rotation = Matrix.Identity;
            rotation *= Matrix.CreateFromAxisAngle(mOrientation.Right, -1 * (myActions.mIncreasePitch * mPitchScale) * deltaTime);
            rotation *= Matrix.CreateFromAxisAngle(mOrientation.Up, myActions.mIncreaseYaw * mYawScale * deltaTime);
            rotation *= Matrix.CreateFromAxisAngle(mOrientation.Forward, myActions.mIncreaseRoll * mRollScale * deltaTime);
            mOrientation *= rotation;
        }
        public void IncreaseOrientation(Matrix increaseAmount)
        {
            mOrientation *= increaseAmount;
        }
        public float GetRollInputAmount()
        {
            return mRollInputAmount;
        }
        public float GetPitchInputAmount()
        {
            return mPitchInputAmount;
        }
        public float GetYawInputAmount()
        {
            return mYawInputAmount;
        }

        public void UpdateShip(float deltaTime, ControlActions myActions)
        {
            UpdateOrientation(deltaTime, myActions);
            UpdateVelocity(deltaTime);
            UpdateEnergy(deltaTime, myActions);
            UpdateBullets(deltaTime, myActions);

        }
        private List<Bullet> mBullets = new List<Bullet>();
        public virtual void UpdateBullets(float deltaTime, ControlActions controlActions)
         {
             for (int i = 0; i < mBullets.Count; i++)
             {
                 mBullets[i].UpdatePosition(deltaTime);
                 mBullets[i].UpdateLifetime();

                 if (mBullets[i].GetLifeTime() <= 0)
                 {
                     mBullets.RemoveAt(i);
                     i--;
                 }
             }
          
           
            // New shots are considered only when mPlayerState holds its enum's default value.
            // Releasing the trigger resets the counter, so the next press waits the full delay
            // again.
            if (mPlayerState == default(PlayerStates))
            {
                if (controlActions.mGunFired)
                    SpawnBullet(deltaTime);
                else
                {
                    SetBulletTimer(0);
                }
            }
         }
        public void SetGunFired(bool newIsGunFired)
        {
            mIsFiring = newIsGunFired;
        }
        /// <summary>
        /// While firing is held, a bullet leaves on every fifth call. It travels at speed 20 along
        /// Forward whatever the ship's velocity, starting 2 ahead and 1.2 to the side. The first
        /// shot uses the Right offset, and the sides alternate after that; mIsFiring ends true only
        /// on calls that spawned a bullet.
        /// </summary>
        public virtual void SpawnBullet(float deltaTime)
        {
            mIsFiring = false;
            mBulletFiringTimer++;

            
            if (mBulletFiringTimer > 4)
            {

                mBulletFiringTimer = 0;
                Bullet newBullet = new Bullet();
                Vector3 velocityToSet = mOrientation.Forward * 20;
                if (mLeftGun == false)
                {
                    newBullet.SetVelocity(velocityToSet);
                    newBullet.SetPosition(mPosition + mOrientation.Forward * 2 + mOrientation.Right * 1.2f);
                    newBullet.SetLifeTime(100);
                    mBullets.Add(newBullet);
                    mLeftGun = true;
                }
                else
                {
                    newBullet.SetVelocity(velocityToSet);
                    newBullet.SetPosition(mPosition + mOrientation.Forward * 2 + mOrientation.Left * 1.2f);
                    newBullet.SetLifeTime(100);
                    mBullets.Add(newBullet);
                    mLeftGun = false;
                }

                mIsFiring = true;
            }
        }

        public void SetBulletTimer(int newTimer)
        {
            mBulletFiringTimer = newTimer;
        }

        public virtual void UpdateRibbonSegments(float deltaTime)
        {
          
            // The pose is pushed to the generator only while it is on: 40 units behind the ship,
            // zero velocity. DataWraith ships keep whatever size the generator already has.
            if (mRibbonGenerator.GetOn())
            {
                mRibbonGenerator.SetPlayerType(mPlayerType);
                mRibbonGenerator.Update(deltaTime);
                mRibbonGenerator.SetVelocity(new Vector3(0, 0, 0));
                mRibbonGenerator.SetOrientation(mOrientation);
                mRibbonGenerator.SetPosition((mPosition + mOrientation.Backward * 40));

                if (mPlayerType != ShipType.DataWraith)
                {
                    mRibbonGenerator.SetSize(new Vector2(40, 2.5f));
                }
            }
            mCurrentRibbonOn = true;

        }
        /// <summary>
        /// Empties an existing generator or creates one for mPlayerIndex, and resets both flags so
        /// the ribbon counts as on.
        /// </summary>
        public virtual void ResetRibbon()
        {
            mPreviousRibbonOn = false;
            mCurrentRibbonOn = true;

            if (mRibbonGenerator != null)
                mRibbonGenerator.Clear();
            else
                mRibbonGenerator = new RibbonGenerator(mPlayerIndex);
        }
        public void EndRibbon()
        {
            mCurrentRibbonOn = false;
            mPreviousRibbonOn = true;
            mRibbonGenerator.EndRibbon();
        }
        /// <summary>
        /// Unlike the parameterless overload, this neither clears the trail nor touches the on
        /// flags; it only re-enables the generator.
        /// </summary>
        public void ResetRibbon(float deltaTime)
        {
            mRibbonGenerator.Enable(true);
        }
        public bool GetIsRibbonOn()
        {
            return mCurrentRibbonOn;
        }

        /// <summary>
        /// Returns a new list, so adding or removing entries leaves the generator's collection
        /// untouched, although the RibbonSegment objects themselves are shared.
        /// </summary>
        public List<RibbonSegment> GetRibbonSegments()
        {
            List<RibbonSegment> listToReturn = new List<RibbonSegment>();
            listToReturn.AddRange(mRibbonGenerator.GetRibbonSegments());
            return listToReturn;
        }
        public List<Bullet> GetBullets()
        {
            return mBullets;
        }


        public Matrix GetOrientation()
        {
            return mOrientation;
        }
        public Vector3 GetVelocity()
        {
            return mVelocity;
        }

        public Vector3 GetPosition()
        {
            return mPosition;
        }

        public bool GetIsFiring()
        {
            return mIsFiring;
        }

        public void SetPlayerState(PlayerStates newPlayerState)
        {
            mPlayerState = newPlayerState;
        }

        public void SetPlayerType(ShipType newPlayerType)
        {
            mPlayerType = newPlayerType;
        }

        public void SetPosition(Vector3 newPosition)
        {
            mPosition = newPosition;
        }
        public void SetOrientation(Matrix newOrientation)
        {
            mOrientation = newOrientation;
        }

        public void SetVelocity(Vector3 newVelocity)
        {
            mVelocity = newVelocity;
        }

        public void IncreaseVelocity(Vector3 increaseAmount)
        {
             mVelocity -= increaseAmount;
        }

        public float GetEnergyTimer()
        {
            return mEnergyTimer;
        }

        public bool GetEnergyActive()
        {
            return !mEnergyUseEnabled;
        }

        /// <summary>
        /// UpdateEnergy recomputes mEnergy from scratch, so this reduction, like the boost version,
        /// lasts only until its next call.
        /// </summary>
        public void DecreaseEnergyDueToBrake()
        {
            mEnergy -= mBrakeEnergyUsage;
        }

        public void DecreaseEnergyDueToBoost()
        {
            mEnergy -= mBoostEnergyUsage;
        }

        public virtual void UpdateEnergy(float deltaTime, ControlActions myActions)
        {

            mEnergyEmpty = false;
            mEnergyRecharged = false;
            // Example with base tuning: speed 3 with mBoostAmount 1 gives 3 + 3 = 6, and with
            // mBrakeAmount 1 gives 3 − 2 = 1.
            mEnergy = mMovementSpeed + (-mBrakeScale * myActions.mBrakeAmount + myActions.mBoostAmount * mBoostScale);
            if (mEnergyTimer < 100)
            {
                if (myActions.mBoostAmount + myActions.mBrakeAmount == 0 || mEnergyUseEnabled == true)
                {

                    mEnergyTimer += 0.45f;

                    if (mEnergy >= 100)
                    {
                        mEnergy = 100;
                        mEnergyUseEnabled = false;
                    }

                }
                else
                {
                    if (mEnergyTimer <= 0)
                        mEnergyUseEnabled = true;
                }
            }
            else
            {
                mEnergyTimer = 100;
                mEnergyUseEnabled = false;
            }


            if (mEnergyUseEnabled == true)
            {
                if (mPlayerType != ShipType.DataWraith)
                    mEnergy = 2;
            }
            else
            {
                if (myActions.mBoostAmount + myActions.mBrakeAmount != 0)
                {
                    // Drain depends on energy compared with mBrakeScale. With base tuning, a brake
                    // energy of 1 is below 2 and costs 1 per call, a boost energy of 6 costs 0.5,
                    // and an energy of exactly 2 costs nothing.
                    if (mEnergy < mBrakeScale)
                    {
                        mEnergyTimer -= 1;
                    }
                    else if (mEnergy > mBrakeScale)
                    {
                        mEnergyTimer -= 0.5f;
                    }
                }
            }
            // Thrust scales with both energy and frame time. For example, energy 3 at a deltaTime
            // of 1.0 gives a thrust of 24.
            mThrustAmount = 8 * mEnergy * deltaTime;

        }

        public float GetFriction()
        {
            return mFriction;
        }
        public float GetThrustAmount()
        {
            return mThrustAmount;
        }
        public void SetHealth(uint newHealth)
        {
            mHealth = newHealth;
        }

        public uint GetHealth()
        {
            return mHealth;
        }
        public void DecreaseHealth()
        {
            // mHealth is unsigned, so callers must check for 0 first; decrementing 0 wraps to
            // uint.MaxValue in unchecked code.
            mHealth -= 1;
        }
        public void ResetHealth()
        {
            mHealth = mMaxHealth;
        }

        public uint GetMaxHealth()
        {
            return mMaxHealth;
        }
        /// <summary>
        /// Refills only the gauge; the exhausted flag clears on the next UpdateEnergy, which sees
        /// the timer at 100.
        /// </summary>
        public void ResetEnergy()
        {
            mEnergyTimer = 100;
        }
    }
}
