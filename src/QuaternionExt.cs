/*
 * Provides Quaternion helpers for reading axes and building a rotation matrix, plus 2D helpers
 * that treat a rotation as one angle around the Z axis. The 2D builders write through a ref
 * parameter so an existing quaternion can be filled in place, and the value-returning overload
 * wraps that ref version.
 */
using UnityEngine;

namespace BAT
{
    public static class QuaternionExt
    {
        public static Vector4 ToVector4( this Quaternion q )
        {
            return new Vector4( q.x, q.y, q.z, q.w );
        }

        public static Vector3 Forward( this Quaternion q )
        {
            return q * Vector3.forward;
        }

        public static Vector3 Up( this Quaternion q )
        {
            return q * Vector3.up;
        }

        public static Vector3 Right( this Quaternion q )
        {
            return q * Vector3.right;
        }

        public static Matrix4x4 ToMatrix4X4( this Quaternion q )
        {
            // Expands a unit quaternion into the standard rotation matrix with zero translation;
            // the formulas assume q is normalized, and identity (0,0,0,1) gives the identity
            // matrix.
            return new Matrix4x4 {
                m00 = 1 - 2 * ( q.y * q.y + q.z * q.z ),
                m01 = 2 * ( q.x * q.y - q.w * q.z ),
                m02 = 2 * ( q.x * q.z + q.w * q.y ),
                m03 = 0,
                m10 = 2 * ( q.x * q.y + q.w * q.z ),
                m11 = 1 - 2 * ( q.x * q.x + q.z * q.z ),
                m12 = 2 * ( q.y * q.z - q.w * q.x ),
                m13 = 0,
                m20 = 2 * ( q.x * q.z - q.w * q.y ),
                m21 = 2 * ( q.y * q.z + q.w * q.x ),
                m22 = 1 - 2 * ( q.x * q.x + q.y * q.y ),
                m23 = 0,
                m30 = 0,
                m31 = 0,
                m32 = 0,
                m33 = 1,
            };
        }
        

        // Calculations
        public static Quaternion Quaternion2DFromRotation( float y )
        {
            var q = Quaternion.identity;

            Quaternion2DFromRotation( ref q, y );
            
            return q;
        }

        public static void Quaternion2DFromRotation( ref Quaternion q, float y )
        {
            // The angle y is in radians around Z; for y = π, half = π/2 gives w = 0 and z = 1, a
            // half turn.
            var half = y * 0.5f;
            var w    = Mathf.Cos( half );
            var z    = Mathf.Sin( half );

            q.w = w;
            q.z = z;

            // x and y are cleared so any earlier tilt in q is discarded.
            q.y = 0;
            q.x = 0;
        }

        public static void Quaternion2DLookRotation( ref Quaternion q, ref Vector2 look )
        {
            // Subtracting π/2 turns local up toward look: look (0,1) gives 0, the identity, and
            // look (1,0) gives -π/2.
            var rot = Mathf.Atan2( look.y, look.x ) - Mathf.PI * 0.5f;
            
            Quaternion2DFromRotation( ref q, rot );
        }

        public static Vector2 Quaternion2DGetUp( ref Quaternion q )
        {
            // These are m01 and m11 of the rotation matrix, the X and Y of the up vector; identity
            // gives (0,1).
            return new Vector2( 2 * ( q.x * q.y - q.w * q.z ), 1 - 2 * ( q.x * q.x + q.z * q.z ) );
        }
        
        public static Vector2 Quaternion2DFromToRot( ref Quaternion q, ref Vector3 from, ref Vector3 to )
        {
            return new Vector2( 2 * ( q.x * q.y - q.w * q.z ), 1 - 2 * ( q.x * q.x + q.z * q.z ) );
        }
        
    }
}
