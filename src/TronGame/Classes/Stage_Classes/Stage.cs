/*
 * Builds the arena once in the constructor: its bounds (center at the origin, radius 1000,
 * vertical limits of 750 and -750) and a list of twelve spawn positions. Callers read both through
 * getters, and nothing here changes them after construction.
 */
using System.Collections.Generic;
using TronGame.Classes.Player_Classes;
using Microsoft.Xna.Framework;

namespace TronGame.Classes.Stage_Classes
{
    class Stage
    {


        private StageLimits stageLimits;

        private List<SpawnPoint> mSpawnPoints;
        
        /** Inits the stage to have a bottom at -750 and a top of 750 */
        public Stage()
        {
            stageLimits.stageCenter = new Vector3(0.0f, 0.0f, 0.0f);
            stageLimits.stageRadius = 1000.0f;
            stageLimits.stageUpperLimit = 750.0f;
            stageLimits.stageLowerLimit = -750.0f;
            mSpawnPoints = new List<SpawnPoint>();
            SetUpSpawnPoints();   
        }

       public StageLimits GetStageLimits()
        {
            return stageLimits;
        }

       public float GetStageLowerLimit()
       {
           return stageLimits.stageLowerLimit;
       }

       private void SetUpSpawnPoints()
       {
           // All twelve points sit at height 800 in three square rings of four corners, with X and
           // Z at 500, 1000 and 700 in either sign. Their horizontal distances from the center are
           // about 707, 1414 and 990.
           SpawnPoint spawnPoint1 = new SpawnPoint();
           spawnPoint1.mSpawnPosition = new Vector3(-500.0f, 800.0f, -500.0f);

           SpawnPoint spawnPoint2 = new SpawnPoint();
           spawnPoint2.mSpawnPosition = new Vector3(-500.0f, 800.0f, 500.0f);

           SpawnPoint spawnPoint3 = new SpawnPoint();
           spawnPoint3.mSpawnPosition = new Vector3(500.0f, 800.0f, -500.0f);

           SpawnPoint spawnPoint4 = new SpawnPoint();
           spawnPoint4.mSpawnPosition = new Vector3(500.0f, 800.0f, 500.0f);

           SpawnPoint spawnPoint5 = new SpawnPoint();
           spawnPoint5.mSpawnPosition = new Vector3(-1000.0f, 800.0f, -1000.0f);

           SpawnPoint spawnPoint6 = new SpawnPoint();
           spawnPoint6.mSpawnPosition = new Vector3(-1000.0f, 800.0f, 1000.0f);

           SpawnPoint spawnPoint7 = new SpawnPoint();
           spawnPoint7.mSpawnPosition = new Vector3(1000.0f, 800.0f, -1000.0f);

           SpawnPoint spawnPoint8 = new SpawnPoint();
           spawnPoint8.mSpawnPosition = new Vector3(1000.0f, 800.0f, 1000.0f);


           SpawnPoint spawnPoint9 = new SpawnPoint();
           spawnPoint9.mSpawnPosition = new Vector3(-700.0f, 800.0f, -700.0f);

           SpawnPoint spawnPoint10 = new SpawnPoint();
           spawnPoint10.mSpawnPosition = new Vector3(-700.0f, 800.0f, 700.0f);

           SpawnPoint spawnPoint11 = new SpawnPoint();
           spawnPoint11.mSpawnPosition = new Vector3(700.0f, 800.0f, -700.0f);

           SpawnPoint spawnPoint12 = new SpawnPoint();
           spawnPoint12.mSpawnPosition = new Vector3(700.0f, 800.0f, 700.0f);

           // List order fixes the indices: 0 to 3 form the 500 ring, 4 to 7 the 1000 ring and 8 to
           // 11 the 700 ring.
           mSpawnPoints.Add(spawnPoint1);
           mSpawnPoints.Add(spawnPoint2);
           mSpawnPoints.Add(spawnPoint3);
           mSpawnPoints.Add(spawnPoint4);
           mSpawnPoints.Add(spawnPoint5);
           mSpawnPoints.Add(spawnPoint6);
           mSpawnPoints.Add(spawnPoint7);
           mSpawnPoints.Add(spawnPoint8);
           mSpawnPoints.Add(spawnPoint9);
           mSpawnPoints.Add(spawnPoint10);
           mSpawnPoints.Add(spawnPoint11);
           mSpawnPoints.Add(spawnPoint12);





       }

       public List<SpawnPoint> GetSpawnPoints()
       {
           // Returns the stage's own list rather than a copy, so a caller that adds or removes
           // entries changes the stage's spawn points.
           return mSpawnPoints;
       }


    }
}
