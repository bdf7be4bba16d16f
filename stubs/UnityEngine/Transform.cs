// Stand-in for the Unity engine: Transform, local values under a parent hierarchy.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform parentValue;
        private Vector3 localPosition;
        private Quaternion localRotation = Quaternion.identity;

        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get { return parentValue; }
        }

        public Vector3 position
        {
            get { return parentValue == null ? localPosition : parentValue.position + parentValue.rotation * Vector3.Scale(parentValue.lossyScale, localPosition); }
            set { localPosition = parentValue == null ? value : Divide(Quaternion.Inverse(parentValue.rotation) * (value - parentValue.position), parentValue.lossyScale); }
        }

        public Quaternion rotation
        {
            get { return parentValue == null ? localRotation : parentValue.rotation * localRotation; }
            set { localRotation = parentValue == null ? value : Quaternion.Inverse(parentValue.rotation) * value; }
        }

        public Vector3 lossyScale
        {
            get { return parentValue == null ? localScale : Vector3.Scale(parentValue.lossyScale, localScale); }
        }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
        }

        public void SetParent(Transform pParent, bool pWorldPositionStays = true)
        {
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            parentValue?.children.Remove(this);
            parentValue = pParent;
            pParent?.children.Add(this);
            if (pWorldPositionStays)
            {
                SetPositionAndRotation(worldPosition, worldRotation);
            }
        }

        public void SetPositionAndRotation(Vector3 pPosition, Quaternion pRotation)
        {
            position = pPosition;
            rotation = pRotation;
        }

        public void RotateAround(Vector3 pPoint, Vector3 pAxis, float pAngle)
        {
            Quaternion turn = Quaternion.AngleAxis(pAngle, pAxis);
            SetPositionAndRotation(pPoint + turn * (position - pPoint), turn * rotation);
        }

        public void LookAt(Transform pTarget)
        {
            rotation = Quaternion.LookRotation(pTarget.position - position);
        }

        /// <summary>
        /// The direct child of that name, inactive ones included.
        /// </summary>
        public Transform Find(string pName)
        {
            // A path with slashes finds nothing here, unlike Unity, where Find follows the path
            // down through the children.
            return children.Find(child => child.gameObject.name == pName);
        }

        internal void CopyLocal(Transform pSource)
        {
            localPosition = pSource.localPosition;
            localRotation = pSource.localRotation;
            localScale = pSource.localScale;
        }

        private static Vector3 Divide(Vector3 pValue, Vector3 pScale)
        {
            return new Vector3(pValue.x / pScale.x, pValue.y / pScale.y, pValue.z / pScale.z);
        }
    }
}
