using UnityEngine;

namespace Com.BriroRex.Rush {
    /// <summary>
    /// Directions for Cube.SetNextDirection: Splitter gives RIGHT and LEFT, Cube the rest.
    /// </summary>
    public enum Directions { BACKWARD, RIGHT, LEFT, DOWN, PREVIOUS }
    public enum TileType { ARROW, CONVEYOR, SPLITTER, STOPPER }

    public class Tile : MonoBehaviour
    {
        [SerializeField]
        private LayerMask cubeLayer;

        protected TileType type;
        protected float ratio;

        protected Ray topRay;
        protected RaycastHit hitCubeInfo;

        protected Cube cubeToInteractWith;

        public TileType Type { get => type; }

        /// <summary>
        /// A Y angle as the panel keys its stock: rounded to the nearest right angle, in 0 to 270,
        /// as an angle read back from a rotation may be slightly off.
        /// </summary>
        public static float RightAngle(float pAngleY)
        {
            return Mathf.Round(pAngleY / 90) * 90 % 360;
        }

        /// <summary>
        /// Each tile subscribes to the global ticker in Start and unsubscribes in OnDestroy; an
        /// override must call base for both.
        /// </summary>
        protected virtual void Start() {
            Ticker.OnTick += Ticker_OnTick;
            Ticker.OnEachFrame += Ticker_OnEachFrame;
        }

        protected virtual void Update() {

        }

        protected virtual void Ticker_OnTick(){}
        protected virtual void Ticker_OnEachFrame(float pRatio)
        {
            ratio = pRatio;
        }

        /// <summary>
        /// The ray starts at the tile's centre and reaches only 0.2 upward, so it hits only a cube
        /// standing on this tile and not one passing a tile further away.
        /// </summary>
        protected virtual bool CheckTop()
        {
            topRay = new Ray(transform.position, Vector3.up);
            return (Physics.Raycast(topRay, out hitCubeInfo, 0.2f, cubeLayer));
        }


        protected virtual void OnDestroy() {
            Ticker.OnTick -= Ticker_OnTick;
            Ticker.OnEachFrame -= Ticker_OnEachFrame;
        }
    }
}
