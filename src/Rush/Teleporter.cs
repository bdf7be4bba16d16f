/*
 * A linked teleporter sends any cube on top to half a unit above its arrival teleporter by marking
 * it teleported and setting its NextPosition; one with no arrival does nothing on ticks and serves
 * only as a destination. Both ends of a pair show the sender's colour on their particles.
 */
namespace Com.BriroRex.Rush.Rush
{
    using UnityEngine;

    public class Teleporter : Tile
    {
        [SerializeField]
        protected int nbTickTeleport = 4;

        private int countTick;

        [SerializeField]
        private Teleporter arrivalTeleporter;

        [SerializeField]
        private Color color = Color.grey;
        private ParticleSystem particleSystem;

        private void Awake()
        {
            // Done in Awake so the arrival already holds this colour when its own Start tints its
            // particles.
            if (arrivalTeleporter != null) arrivalTeleporter.color = color;
        }
        protected override void Start()
        {
            base.Start();
            GetComponentInChildren<ParticleSystem>().startColor = color;
        }
        protected override void Ticker_OnTick()
        {
            if (arrivalTeleporter != null)
                if (CheckTop())
                {
                    cubeToInteractWith = hitCubeInfo.collider.gameObject.GetComponent<Cube>();
                    cubeToInteractWith.teleported = true;
                    cubeToInteractWith.NextPosition = arrivalTeleporter.transform.position + new Vector3(0, 0.5f, 0);
                    cubeToInteractWith = null;
                }
        }
    }
}
