using System.Collections.Generic;
using TronGame.Classes.Player_Classes;
using Microsoft.Xna.Framework;

namespace TronGame.Classes.Stage_Classes
{
    /// <summary>
    /// Holds the arena bounds and the list of spawn points; both are fixed once the constructor has
    /// run.
    /// </summary>
    class Stage
    {


        private StageLimits stageLimits;

        private List<SpawnPoint> mSpawnPoints;
        
        /** Inits the stage to have a bottom at -750 and a top of 750 */
        public Stage()
        {
            stageLimits.stageCenter = new Vector3(0.0f, 0.0f, 0.0f);
            // Centred on the origin with radius 1000; vertically the arena is the 1500-unit band
            // from -750 up to 750.
            stageLimits.stageRadius = 1000.0f;
            stageLimits.stageUpperLimit = 750.0f;
            stageLimits.stageLowerLimit = -750.0f;
            // The list must exist before SetUpSpawnPoints adds to it.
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

       /// <summary>
       /// Every point is placed at height 800, which is 50 units above the 750 upper limit.
       /// </summary>
       private void SetUpSpawnPoints()
       {
           SpawnPoint spawnOnep1 = new SpawnPoint();
           spawnOnep1.mSpawnPosition = new Vector3(-500.0f, 800.0f, -500.0f);

           SpawnPoint spawnOnep2 = new SpawnPoint();
           spawnOnep2.mSpawnPosition = new Vector3(-500.0f, 800.0f, 500.0f);

           SpawnPoint spawnOnep3 = new SpawnPoint();
           spawnOnep3.mSpawnPosition = new Vector3(500.0f, 800.0f, -500.0f);

           SpawnPoint spawnOnep4 = new SpawnPoint();
           spawnOnep4.mSpawnPosition = new Vector3(500.0f, 800.0f, 500.0f);

           SpawnPoint spawnOnep5 = new SpawnPoint();
           spawnOnep5.mSpawnPosition = new Vector3(-1000.0f, 800.0f, -1000.0f);

           SpawnPoint spawnOnep6 = new SpawnPoint();
           spawnOnep6.mSpawnPosition = new Vector3(-1000.0f, 800.0f, 1000.0f);

           SpawnPoint spawnOnep7 = new SpawnPoint();
           spawnOnep7.mSpawnPosition = new Vector3(1000.0f, 800.0f, -1000.0f);

           SpawnPoint spawnOnep8 = new SpawnPoint();
           spawnOnep8.mSpawnPosition = new Vector3(1000.0f, 800.0f, 1000.0f);


           SpawnPoint spawnOnep9 = new SpawnPoint();
           spawnOnep9.mSpawnPosition = new Vector3(-700.0f, 800.0f, -700.0f);

           SpawnPoint spawnOnep10 = new SpawnPoint();
           spawnOnep10.mSpawnPosition = new Vector3(-700.0f, 800.0f, 700.0f);

           SpawnPoint spawnOnep11 = new SpawnPoint();
           spawnOnep11.mSpawnPosition = new Vector3(700.0f, 800.0f, -700.0f);

           SpawnPoint spawnOnep12 = new SpawnPoint();
           spawnOnep12.mSpawnPosition = new Vector3(700.0f, 800.0f, 700.0f);

           // Insertion order here is the index order that GetSpawnPoints callers see.
           mSpawnPoints.Add(spawnOnep1);
           mSpawnPoints.Add(spawnOnep2);
           mSpawnPoints.Add(spawnOnep3);
           mSpawnPoints.Add(spawnOnep4);
           mSpawnPoints.Add(spawnOnep5);
           mSpawnPoints.Add(spawnOnep6);
           mSpawnPoints.Add(spawnOnep7);
           mSpawnPoints.Add(spawnOnep8);
           mSpawnPoints.Add(spawnOnep9);
           mSpawnPoints.Add(spawnOnep10);
           mSpawnPoints.Add(spawnOnep11);
           mSpawnPoints.Add(spawnOnep12);





       }

       /// <summary>
       /// Returns the stage's own list rather than a copy, so changes made by callers change the
       /// stage's spawn points.
       /// </summary>
       public List<SpawnPoint> GetSpawnPoints()
       {
           return mSpawnPoints;
       }


    }
}
