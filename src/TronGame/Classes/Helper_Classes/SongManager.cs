using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Media;

namespace TronGame.Classes.Helper_Classes
{
    /// <summary>
    /// Plays a state's songs through the MediaPlayer in the order they were added. A repeating
    /// song plays again when it ends; any other song gives way to the next one, and the list
    /// wraps round.
    /// </summary>
    class SongManager
    {
        private List<Song> mSongs = new List<Song>();
        private List<bool> mRepeats = new List<bool>();
        private int mCurrentSong;

        /** Set once a song has been started, so that a stopped player means the song has ended */
        private bool mStarted;

        private Random mRandom = new Random();

        public void AddSong(Song newSong, bool repeat)
        {
            mSongs.Add(newSong);
            mRepeats.Add(repeat);
        }

        /// <summary>
        /// Polled by the states: starts the current song when nothing is playing, or the one that
        /// follows it once a song that does not repeat has ended.
        /// </summary>
        public void Update()
        {
            if (mSongs.Count == 0 || MediaPlayer.State != MediaState.Stopped)
            {
                return;
            }

            if (mStarted && !mRepeats[mCurrentSong])
            {
                mCurrentSong = (mCurrentSong + 1) % mSongs.Count;
            }
            PlaySong(mCurrentSong);
        }

        public void RandomSong()
        {
            if (mSongs.Count > 0)
            {
                PlaySong(mRandom.Next(mSongs.Count));
            }
        }

        /// <summary>
        /// Stops the music and forgets every song.
        /// </summary>
        public void Clean()
        {
            MediaPlayer.Stop();
            mSongs.Clear();
            mRepeats.Clear();
            mCurrentSong = 0;
            mStarted = false;
        }

        private void PlaySong(int songIndex)
        {
            mCurrentSong = songIndex;
            mStarted = true;
            MediaPlayer.Play(mSongs[songIndex]);
        }
    }
}
