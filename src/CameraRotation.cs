using UnityEngine;

namespace Com.BriroRex.Rush
{
    /// <summary>
    /// Orbits the camera around its target about the world up axis while the horizontal axis is
    /// held, always looking at it; idle while no target is set.
    /// </summary>
    public class CameraRotation : MonoBehaviour
    {
        [SerializeField] private float rotationSpeed = 90f;

        private Transform target;

        public Transform Target
        {
            get => target;
            set => target = value;
        }

        private void Update()
        {
            if (target == null)
            {
                return;
            }

            transform.RotateAround(target.position, Vector3.up, Input.GetAxis("Horizontal") * rotationSpeed * Time.deltaTime);
            transform.LookAt(target);
        }
    }
}
