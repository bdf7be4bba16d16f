/*
 * Alternates the cubes found on top between right and left turns, starting with right, by calling
 * SetNextDirection on each tick a cube is detected. The texture of the second material is swapped
 * to show the turn the following cube will get.
 */
using UnityEngine;

namespace Com.BriroRex.Rush
{
    public class Splitter : Tile
    {

        [SerializeField]
        private Texture textureRight;
        [SerializeField]
        private Texture textureLeft;

        private Directions direction;
        private bool rightLeft = true;

        protected override void Start()
        {
            base.Start();
            type = TileType.SPLITTER;
        }

        protected override void Ticker_OnTick()
        {
            if (CheckTop())
            {
                cubeToInteractWith = hitCubeInfo.collider.gameObject.transform.GetComponent<Cube>();
                // The flag flips on every tick a cube is detected, so a cube still on top at the
                // next tick gets the opposite turn.
                if (rightLeft)
                {
                    direction = Directions.RIGHT;
                    gameObject.GetComponentInChildren<MeshRenderer>().materials[1].mainTexture = textureLeft;
                }
                else
                {
                    direction = Directions.LEFT;
                    gameObject.GetComponentInChildren<MeshRenderer>().materials[1].mainTexture = textureRight;
                }
                cubeToInteractWith.SetNextDirection(direction);
                rightLeft = !rightLeft;
                cubeToInteractWith = null;
            }
        }
    }
}
