/*
 * Releases a fixed number of cubes, one every nbTickSpawn ticks, each placed half a unit above the
 * tile with the spawner's rotation, forward direction and material, parented under a shared static
 * container. During Awake the material is also pushed to the linked target, which then accepts
 * only cubes carrying it. Retry restores the starting count.
 */
using UnityEngine;

namespace Com.BriroRex.Rush
{
    public class Spawner : Tile
    {
        [SerializeField]
        private int nbCubeToSpawn = 4;
        [SerializeField]
        private int nbTickSpawn = 8;
        private int countTick;

        [SerializeField]
        private bool slowSpawn;
        [SerializeField]
        private int nbCubeToSpawnOriginal;
        [SerializeField]
        private Material material;
        [SerializeField]
        private Target arrivalTarget;
        [SerializeField]
        private Cube cubeToSpawn;
        private Vector3 vectDirecteur;

        /// <summary>
        /// Shared by all spawners; GenerateCube reads cubeContainer, so it has to be set before the
        /// first spawn.
        /// </summary>
        private static GameObject cubeContainer;
        private static GameObject alertContainer;
        public int NbCubeToSpawn { get => nbCubeToSpawn; }

        public static GameObject CubeContainer { set => cubeContainer = value; }
        public static GameObject AlertContainer { set => alertContainer = value; }

        private void Awake()
        {
            // The serialized value is replaced by the starting count, which Retry restores.
            nbCubeToSpawnOriginal = nbCubeToSpawn;
            if (arrivalTarget != null) arrivalTarget.Material = material;
            // Slow spawners wait twice as long between cubes, for example 8 ticks become 16.
            if (slowSpawn) nbTickSpawn *= 2;
        }
        protected override void Start()
        {
            base.Start();
            vectDirecteur = transform.forward;
            gameObject.GetComponentInChildren<MeshRenderer>().material = material;
        }


        protected override void Ticker_OnTick()
        {
            // With nbTickSpawn 8, countTick climbs from 0 to 7 over seven ticks and the eighth
            // tick spawns and resets it; once the stock is empty the counter keeps climbing.
            if (nbCubeToSpawn > 0 && countTick >= nbTickSpawn - 1) GenerateCube();
            else countTick++;
        }

        protected override void Ticker_OnEachFrame(float pRatio)
        {
            base.Ticker_OnEachFrame(pRatio);
            ratio = pRatio;
        }
        private void GenerateCube()
        {
            Cube newCube = Instantiate(cubeToSpawn, cubeContainer.transform);
            nbCubeToSpawn--;
            countTick = 0;

            Vector3 positionSpawn = new Vector3(transform.position.x, transform.position.y + 0.5f, transform.position.z);
            newCube.transform.SetPositionAndRotation(positionSpawn, transform.rotation);
            newCube.VectDirecteur = vectDirecteur;
            newCube.Material = material;
            newCube.AlertContainer = alertContainer;
            newCube.SetModeSpawn();
        }

        public void Retry()
        {
            // Only the count is restored; countTick keeps its value, so if it is already past the
            // threshold the next tick spawns at once.
            nbCubeToSpawn = nbCubeToSpawnOriginal;
        }
    }
}
