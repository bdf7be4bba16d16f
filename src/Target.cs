/*
 * Counts the cubes that land on top carrying this target's material and puts each into destroy
 * mode. The material comes from a linking spawner's Awake, which runs before this Start, and
 * otherwise from the serialized fallback.
 */
using UnityEngine;

namespace Com.BriroRex.Rush
{
    public class Target : Tile
    {

        private int nbCubeReceived;

        public int NbCubeReceived { get => nbCubeReceived; }

        [SerializeField]
        private Material materialIfNotLinkedToSpawner;
        private Material material;

        public Material Material { set => material = value; }

        protected override void Start()
        {
            base.Start();
            if (material == null) material = materialIfNotLinkedToSpawner;
            gameObject.GetComponentInChildren<MeshRenderer>().material = material;
        }

        protected override void Ticker_OnTick()
        {
            if (CheckTop())
            {
                // Material objects are compared as instances, so only cubes given this very
                // material count.
                if (hitCubeInfo.transform.GetComponent<Cube>().Material == material)
                {
                    cubeToInteractWith = hitCubeInfo.collider.gameObject.transform.GetComponent<Cube>();
                    // Skips cubes already being destroyed so that one staying on top across ticks
                    // is counted once.
                    if (!cubeToInteractWith.Destroyed)
                    {
                        cubeToInteractWith.SetModeDestroy();
                        nbCubeReceived++;
                    }
                }
            }
        }

        public void Retry()
        {
            nbCubeReceived = 0;
        }
    }
}
