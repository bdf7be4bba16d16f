/*
 * Moves a cube resting on this tile one unit along the tile's forward axis, spread over
 * nbTickSlide ticks. When a slide ends, the cube is handed back through LeavingTile with its end
 * position. A new cube on top is taken only when no level-design wall stands one unit ahead.
 * Between ticks, the per-frame callback places the held cube using the tick counter plus the frame
 * ratio.
 */
using UnityEngine;

namespace Com.BriroRex.Rush
{
    public class Conveyor : Tile
    {

        /// <summary>
        /// Number of ticks one slide lasts; the cube covers exactly one unit over that span.
        /// </summary>
        [SerializeField]
        private int nbTickSlide = 2;

        private Vector3 vectDirecteur;
        private float currentRatio;
        private int countTick;
        private Vector3 startSlideCubePosition;

        [SerializeField]
        private LayerMask tilesLayer;
        [SerializeField]
        private LayerMask levelDesignLayer;
        private Ray forwardRay;
        private RaycastHit hitTileInfo;

        private Ray forwardWallRay;
        private RaycastHit hitNextWallInfo;

        protected override void Start()
        {
            base.Start();
            type = TileType.CONVEYOR;
            vectDirecteur = transform.forward;
            countTick = 0;
        }

        protected override void Ticker_OnTick()
        {
            // Fires when idle or on the last tick of a slide. With nbTickSlide 2, a grab leaves
            // countTick at 0, the next tick raises it to 1, and the tick after that releases the
            // cube and may grab another.
            if (cubeToInteractWith == null || countTick >= nbTickSlide - 1)
            {
                if (cubeToInteractWith != null)
                {
                    cubeToInteractWith.LeavingTile(startSlideCubePosition + vectDirecteur);
                    cubeToInteractWith = null;
                }
                if (CheckTop() && !CheckWallForward())
                {
                    cubeToInteractWith = hitCubeInfo.collider.gameObject.transform.GetComponent<Cube>();
                    // Start position is recorded after the grab so the slide runs from wherever
                    // the cube actually sits to one unit ahead of it.
                    cubeToInteractWith.EnteringTile(nbTickSlide);
                    startSlideCubePosition = cubeToInteractWith.transform.position;
                }
                countTick = 0;
            }
            else countTick++;
        }
        protected override void Ticker_OnEachFrame(float pRatio)
        {
            base.Ticker_OnEachFrame(pRatio);
            // Spreads one unit over the whole slide: with nbTickSlide 2, countTick 1 and ratio
            // 0.5, currentRatio is 0.75.
            currentRatio = (ratio + countTick) / nbTickSlide;
            if (cubeToInteractWith != null)
                if (ratio <= 1) cubeToInteractWith.transform.position =
                    Vector3.Lerp(startSlideCubePosition, startSlideCubePosition + vectDirecteur, currentRatio);

        }
        private bool CheckTileForward()
        {
            Vector3 originPosition = new Vector3(transform.position.x, transform.position.y + 0.01f, transform.position.z);
            forwardRay = new Ray(originPosition, transform.forward);
            return (Physics.Raycast(forwardRay, out hitTileInfo, 1f, tilesLayer));
        }

        private bool CheckWallForward()
        {
            // Cast from half a unit up, at cube height, for one unit ahead; the green debug ray
            // stays visible for ten seconds.
            Vector3 originPosition = new Vector3(transform.position.x, transform.position.y + 0.5f, transform.position.z);
            forwardWallRay = new Ray(originPosition, transform.forward);
            Debug.DrawRay(forwardWallRay.origin, forwardWallRay.direction, Color.green, 10);
            return Physics.Raycast(forwardWallRay, out hitNextWallInfo, 1f, levelDesignLayer);
        }
    }
}
