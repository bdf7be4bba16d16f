// Stand-in for the Unity engine: Vector3, Quaternion, Mathf, Color, Ray and Bounds, handing the
// math to System.Numerics.
using System;
using System.Globalization;
using Numerics = System.Numerics;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float pX, float pY, float pZ)
        {
            x = pX;
            y = pY;
            z = pZ;
        }

        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 down => new Vector3(0, -1, 0);
        public static Vector3 forward => new Vector3(0, 0, 1);

        public float magnitude => ((Numerics.Vector3)this).Length();

        public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;

        public static Vector3 Lerp(Vector3 pFrom, Vector3 pTo, float pRatio)
        {
            return Numerics.Vector3.Lerp(pFrom, pTo, Mathf.Clamp01(pRatio));
        }

        public static Vector3 Cross(Vector3 pLeft, Vector3 pRight)
        {
            return Numerics.Vector3.Cross(pLeft, pRight);
        }

        public static Vector3 Scale(Vector3 pLeft, Vector3 pRight)
        {
            return new Vector3(pLeft.x * pRight.x, pLeft.y * pRight.y, pLeft.z * pRight.z);
        }

        public static Vector3 operator +(Vector3 pLeft, Vector3 pRight) => new Vector3(pLeft.x + pRight.x, pLeft.y + pRight.y, pLeft.z + pRight.z);
        public static Vector3 operator -(Vector3 pLeft, Vector3 pRight) => new Vector3(pLeft.x - pRight.x, pLeft.y - pRight.y, pLeft.z - pRight.z);
        public static Vector3 operator *(Vector3 pVector, float pFactor) => new Vector3(pVector.x * pFactor, pVector.y * pFactor, pVector.z * pFactor);
        public static Vector3 operator *(float pFactor, Vector3 pVector) => pVector * pFactor;
        public static Vector3 operator /(Vector3 pVector, float pDivisor) => new Vector3(pVector.x / pDivisor, pVector.y / pDivisor, pVector.z / pDivisor);

        /// <summary>
        /// Approximate, as in Unity.
        /// </summary>
        public static bool operator ==(Vector3 pLeft, Vector3 pRight) => (pLeft - pRight).magnitude < 1e-5f;
        public static bool operator !=(Vector3 pLeft, Vector3 pRight) => !(pLeft == pRight);

        public static implicit operator Numerics.Vector3(Vector3 pVector) => new Numerics.Vector3(pVector.x, pVector.y, pVector.z);
        public static implicit operator Vector3(Numerics.Vector3 pVector) => new Vector3(pVector.X, pVector.Y, pVector.Z);

        public override bool Equals(object pOther) => pOther is Vector3 other && x == other.x && y == other.y && z == other.z;
        public override int GetHashCode() => HashCode.Combine(x, y, z);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
    }

    public struct Quaternion
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float pX, float pY, float pZ, float pW)
        {
            x = pX;
            y = pY;
            z = pZ;
            w = pW;
        }

        public static Quaternion identity => new Quaternion(0, 0, 0, 1);

        /// <summary>
        /// Degrees in 0 to 360, Z then X then Y as in Quaternion.Euler, with the float error
        /// of the conversion left in.
        /// </summary>
        public Vector3 eulerAngles
        {
            get
            {
                float angleX = MathF.Asin(Math.Clamp(2 * (w * x - y * z), -1, 1));
                float angleY = MathF.Atan2(2 * (x * z + w * y), 1 - 2 * (x * x + y * y));
                float angleZ = MathF.Atan2(2 * (x * y + w * z), 1 - 2 * (x * x + z * z));
                return new Vector3(Degrees(angleX), Degrees(angleY), Degrees(angleZ));
            }
        }

        public static Quaternion Euler(float pX, float pY, float pZ)
        {
            return Numerics.Quaternion.CreateFromYawPitchRoll(pY * Mathf.Deg2Rad, pX * Mathf.Deg2Rad, pZ * Mathf.Deg2Rad);
        }

        public static Quaternion AngleAxis(float pAngle, Vector3 pAxis)
        {
            return Numerics.Quaternion.CreateFromAxisAngle(pAxis.normalized, pAngle * Mathf.Deg2Rad);
        }

        public static Quaternion Inverse(Quaternion pRotation)
        {
            return Numerics.Quaternion.Inverse(pRotation);
        }

        public static Quaternion Lerp(Quaternion pFrom, Quaternion pTo, float pRatio)
        {
            return Numerics.Quaternion.Lerp(pFrom, pTo, Mathf.Clamp01(pRatio));
        }

        public static Quaternion FromToRotation(Vector3 pFrom, Vector3 pTo)
        {
            Vector3 from = pFrom.normalized;
            Vector3 to = pTo.normalized;
            float dot = Numerics.Vector3.Dot(from, to);
            if (dot < -0.99999f)
            {
                Vector3 axis = Vector3.Cross(from, Math.Abs(from.x) < 0.9f ? new Vector3(1, 0, 0) : Vector3.up);
                return AngleAxis(180, axis);
            }
            Vector3 cross = Vector3.Cross(from, to);
            return Numerics.Quaternion.Normalize(new Numerics.Quaternion(cross.x, cross.y, cross.z, 1 + dot));
        }

        public static Quaternion LookRotation(Vector3 pForward)
        {
            Vector3 forward = pForward.normalized;
            Vector3 right = Vector3.Cross(Vector3.up, forward).normalized;
            Vector3 up = Vector3.Cross(forward, right);
            return Numerics.Quaternion.CreateFromRotationMatrix(new Numerics.Matrix4x4(
                right.x, right.y, right.z, 0, up.x, up.y, up.z, 0, forward.x, forward.y, forward.z, 0, 0, 0, 0, 1));
        }

        public static Quaternion operator *(Quaternion pLeft, Quaternion pRight) => Numerics.Quaternion.Multiply(pLeft, pRight);
        public static Vector3 operator *(Quaternion pRotation, Vector3 pVector) => Numerics.Vector3.Transform(pVector, pRotation);

        public static implicit operator Numerics.Quaternion(Quaternion pRotation) => new Numerics.Quaternion(pRotation.x, pRotation.y, pRotation.z, pRotation.w);
        public static implicit operator Quaternion(Numerics.Quaternion pRotation) => new Quaternion(pRotation.X, pRotation.Y, pRotation.Z, pRotation.W);

        private static float Degrees(float pRadians)
        {
            double degrees = (pRadians * 180.0 / Math.PI) % 360;
            return (float)(degrees < 0 ? degrees + 360 : degrees) + 0f;
        }
    }

    public static class Mathf
    {
        public const float PI = MathF.PI;
        public const float Deg2Rad = MathF.PI / 180f;

        public static float Sin(float pValue) => MathF.Sin(pValue);
        public static float Sqrt(float pValue) => MathF.Sqrt(pValue);
        public static float Round(float pValue) => MathF.Round(pValue);
        public static float Clamp(float pValue, float pMin, float pMax) => Math.Clamp(pValue, pMin, pMax);
        public static float Clamp01(float pValue) => Math.Clamp(pValue, 0f, 1f);
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float pR, float pG, float pB, float pA = 1f)
        {
            r = pR;
            g = pG;
            b = pB;
            a = pA;
        }

        public static Color white => new Color(1, 1, 1);
        public static Color grey => new Color(0.5f, 0.5f, 0.5f);
        public static Color yellow => new Color(1, 0.92f, 0.016f);
        public static Color green => new Color(0, 1, 0);
    }

    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;

        public Ray(Vector3 pOrigin, Vector3 pDirection)
        {
            origin = pOrigin;
            direction = pDirection.normalized;
        }
    }

    public struct Bounds
    {
        public Vector3 center;
        public Vector3 size;

        public Bounds(Vector3 pCenter, Vector3 pSize)
        {
            center = pCenter;
            size = pSize;
        }
    }
}
