/*
 * On each tick, when CheckTop succeeds, it sets the VectDirecteur of the Cube found in hitCubeInfo
 * to the arrow's facing direction.
 */
using UnityEngine;

namespace Com.BriroRex.Rush
{
    public class Arrow : Tile
    {
        private Vector3 vectDirecteur;

        protected override void Start()
        {
            base.Start();

            type = TileType.ARROW;
            // The direction is read only once, here, so turning the arrow after Start doesn't
            // change what it passes on.
            vectDirecteur = transform.forward;
        }

        protected override void Update()
        {
            base.Update();
        }
        protected override void Ticker_OnTick()
        {
            if (CheckTop())
            {
                cubeToInteractWith = hitCubeInfo.collider.gameObject.transform.GetComponent<Cube>();
                cubeToInteractWith.VectDirecteur = vectDirecteur;
                cubeToInteractWith = null;
            }
        }

        protected override void Ticker_OnEachFrame(float pRatio)
        {
            base.Ticker_OnEachFrame(pRatio);
        }
    }
}
