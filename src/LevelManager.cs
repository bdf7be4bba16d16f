/*
 * Decides when a level is won: at Start it totals the cubes every spawner will produce, and on
 * each tick it sums what the targets have received. The level is won when the two totals match and
 * no cube is left in the cube container; OnWin is then raised and the handlers unhooked, so this
 * object stops checking after one win. Retry tells spawners and targets to reset and destroys
 * leftover cubes and alerts.
 */
using System;
using UnityEngine;

namespace Com.BriroRex.Rush
{
    public class LevelManager : MonoBehaviour
    {
        public static event Action OnWin;

        [SerializeField] private GameObject spawnerContainer = default;
        [SerializeField] private Spawner[] spawnerList = default;

        [SerializeField] private GameObject targetContainer = default;
        [SerializeField] private Target[] targetList = default;

        [SerializeField] private GameObject cubeContainer = default;
        [SerializeField] private GameObject alertContainer = default;

        private int nbTotalCubeToSpawn = 0;
        private int nbTotalCubeReceived = 0;

        // Start is called before the first frame update
        private void Start()
        {
            Ticker.OnTick += Ticker_OnTick;
            Cube.OnGameOver += Cube_OnGameOver;

            // Spawners share these containers through static setters.
            Spawner.CubeContainer = cubeContainer; 
            Spawner.AlertContainer = alertContainer;

            // Spawners and targets set in the Inspector are replaced by the ones found under the
            // two containers.
            spawnerList = spawnerContainer.GetComponentsInChildren<Spawner>();
            targetList = targetContainer.GetComponentsInChildren<Target>();

            foreach (Spawner spawner in spawnerList)
            {
                // This is computed only once; for example, spawners of 3 and 2 cubes give 5.
                nbTotalCubeToSpawn += spawner.NbCubeToSpawn;
            }
        }

        private void Ticker_OnTick()
        {
            // Reset before summing because each target reports its own running total; targets at 4
            // and 1 make 5, which wins against a total of 5 once no cube remains.
            nbTotalCubeReceived = 0;
            foreach (Target target in targetList)
            {
                nbTotalCubeReceived += target.NbCubeReceived;
            }

            if (nbTotalCubeReceived == nbTotalCubeToSpawn && cubeContainer.GetComponentsInChildren<Cube>().Length == 0)
            {
                Debug.Log($"WIN : {nbTotalCubeReceived}/{nbTotalCubeToSpawn}");
                OnWin();
                RemoveEventFunctions();
            }
        }

        private void Cube_OnGameOver()
        {
            Debug.Log($"LOSE : {nbTotalCubeReceived}/{nbTotalCubeToSpawn}");
        }

        public void Retry()
        {
            // delete each spawner and target build (useful in case of spawning of multiple cubes)
            foreach (Spawner spawner in spawnerList)
            {
                spawner.Retry();
            }

            foreach (Target target in targetList)
            {
                target.Retry();
            }

            // delete each remaining cube
            foreach (Cube cube in cubeContainer.GetComponentsInChildren<Cube>())
            {
                Destroy(cube.gameObject);
            }

            // delete alert text if some remaining exist
            foreach (Transform alert in alertContainer.GetComponentsInChildren<Transform>())
            {
                if (alert.gameObject.tag == "Alert")
                {
                    Destroy(alert.gameObject);
                }
            }
        }

        private void RemoveEventFunctions()
        {
            Ticker.OnTick -= Ticker_OnTick;
            Cube.OnGameOver -= Cube_OnGameOver;
        }

        private void OnDestroy()
        {
            Ticker.OnTick -= Ticker_OnTick;
            Cube.OnGameOver -= Cube_OnGameOver;
        }
    }
}
