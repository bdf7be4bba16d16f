/*
 * Each tick, sets onStopper on a cube resting on top unless that cube's alreadyStopped flag is
 * already set.
 */
using UnityEngine;

namespace Com.BriroRex.Rush
{
    public class Stopper : Tile
    {
        protected override void Start()
        {
            base.Start();
            type = TileType.STOPPER;
        }

        protected override void Ticker_OnTick()
        {
            if (CheckTop())
            {
                cubeToInteractWith = hitCubeInfo.collider.gameObject.transform.GetComponent<Cube>();
                if (!cubeToInteractWith.alreadyStopped) cubeToInteractWith.onStopper = true;
            }

        }
    }
}
