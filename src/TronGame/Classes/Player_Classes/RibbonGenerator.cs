using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace TronGame.Classes.Player_Classes
{
    /// <summary>
    /// Lays one ship's light ribbon. While it is on, each Update adds a ring at the position, size
    /// and orientation last set to the current segment, and lets every segment fade from its
    /// oldest end. EndRibbon closes the current segment, so the next Enable starts a new one.
    /// </summary>
    class RibbonGenerator
    {
        /** DrawRibbons sends a segment's indices as 16-bit shorts, so a segment holds at most this many vertices */
        private const int MAX_SEGMENT_VERTICES = 32768;

        private PlayerIndex mOwnerIndex;
        private ShipType mPlayerType;
        private bool mOn;

        /** Set once a position arrives after the ribbon is switched on; until then a ring would be laid at the old place */
        private bool mHasPosition;

        private Vector3 mPosition;
        private Vector3 mVelocity;
        private Matrix mOrientation = Matrix.Identity;
        private Vector2 mSize;

        private RibbonSegment mCurrentSegment;
        private List<RibbonSegment> mRibbonSegments = new List<RibbonSegment>();

        public RibbonGenerator(PlayerIndex newOwnerIndex)
        {
            mOwnerIndex = newOwnerIndex;
        }

        /// <summary>
        /// Switching on a generator that is off starts a new segment; calling it while on changes
        /// nothing, so it can be called every update.
        /// </summary>
        public void Enable(bool newOn)
        {
            if (newOn && !mOn)
            {
                StartSegment();
                mHasPosition = false;
            }
            mOn = newOn;
        }

        public bool GetOn()
        {
            return mOn;
        }

        public void Update(float deltaTime)
        {
            if (mOn && mHasPosition)
            {
                // A new segment starts before the next ring would take an index past the 16-bit
                // limit.
                if (mCurrentSegment.mListOfVertices.Count + 4 > MAX_SEGMENT_VERTICES)
                {
                    StartSegment();
                }
                mCurrentSegment.AddNewRibbonSegment(mPosition, mSize, mOrientation, mPlayerType);
            }

            for (int i = 0; i < mRibbonSegments.Count; i++)
            {
                mRibbonSegments[i].Update(deltaTime);
            }
        }

        /// <summary>
        /// Closes the current segment and switches the generator off; the segment stays, and keeps
        /// killing, until it fades or is cleared.
        /// </summary>
        public void EndRibbon()
        {
            mCurrentSegment = null;
            mOn = false;
        }

        /// <summary>
        /// Drops every segment and switches the generator off.
        /// </summary>
        public void Clear()
        {
            mRibbonSegments.Clear();
            EndRibbon();
        }

        private void StartSegment()
        {
            mCurrentSegment = new RibbonSegment(mOwnerIndex);
            mRibbonSegments.Add(mCurrentSegment);
        }

        public List<RibbonSegment> GetRibbonSegments()
        {
            return mRibbonSegments;
        }

        public void SetPlayerType(ShipType newPlayerType)
        {
            mPlayerType = newPlayerType;
        }

        public void SetPosition(Vector3 newPosition)
        {
            mPosition = newPosition;
            mHasPosition = true;
        }

        public void SetOrientation(Matrix newOrientation)
        {
            mOrientation = newOrientation;
        }

        public void SetVelocity(Vector3 newVelocity)
        {
            mVelocity = newVelocity;
        }

        public void SetSize(Vector2 newSize)
        {
            mSize = newSize;
        }
    }
}
