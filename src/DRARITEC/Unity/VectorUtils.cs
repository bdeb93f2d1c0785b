using UnityEngine;

namespace DRARITEC.Unity
{
    public static class VectorUtils
    {
        /// <summary>
        /// Vector equality epsilon that is used to compare normalized vector dot products.
        /// </summary>
        public const float VectorEqualityEpsilon = 0.001f;

        /// <summary>
        /// Interpolate along line from (x1,y1) and (x2,y2) and return the interpolated value at
        /// parameter t.
        /// </summary>
        /// <param name="v">Parameter at which value is desired.</param>
        /// <param name="x1">First x-axis data point.</param>
        /// <param name="x2">Second x-axis data point.</param>
        /// <param name="y1">First y-axis data point.</param>
        /// <param name="y2">Second y-axis data point.</param>
        /// <returns>Vector value of the first point scaled by the inverse distance each respective
        /// point is from v.</returns>
        public static Vector3 Linear(float v, float x1, float x2, Vector3 y1, Vector3 y2)
        {
            // With x1=0, x2=10, y1=(0,0,0), y2=(10,0,0), v=5 gives (5,0,0) and v=15 extrapolates
            // to (15,0,0). If x1 equals x2, division by zero yields infinite or NaN components.
            return (y2 - y1) * (v - x1) / (x2 - x1) + y1;
        }

        /// <summary>
        /// Interpolate along line from (x1,y1) and (x2,y2) but clamp v into the range.
        /// </summary>
        /// <param name="v">Parameter at which value is desired.</param>
        /// <param name="x1">First x-axis data point.</param>
        /// <param name="x2">Second x-axis data point.</param>
        /// <param name="y1">First y-axis data point.</param>
        /// <param name="y2">Second y-axis data point.</param>
        /// <returns>Vector value of the first point scaled by the inverse distance each respective
        /// point is from v.</returns>
        public static Vector3 LinearClamp(float v, float x1, float x2, Vector3 y1, Vector3 y2)
        {
            // With the same inputs, v=15 clamps t to 1 and gives (10,0,0). v=-3 gives y1.
            return (y2 - y1) * Mathf.Clamp01((v - x1) / (x2 - x1)) + y1;
        }

        /// <summary>
        /// Create a Vector2 using radians and the length as parameters.
        /// </summary>
        /// <param name="angle">Angle in radians.</param>
        /// <param name="magnitude">Length of the vector.</param>
        /// <returns>An initialized Vector2 object.</returns>
        public static Vector2 MakeByAngle(float angle, float magnitude = 1.0f)
        {
            // Angle 0 gives (magnitude, 0) and π/2 gives (0, magnitude), up to float rounding.
            return new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * magnitude;
        }

        /// <summary>
        /// Calculates the area of a triangle defined as 3 points.
        /// </summary>
        /// <remarks>This produces unreliable results for degenerate triangles (area is negative).</remarks>
        /// <param name="pt1">First point in the triangle.</param>
        /// <param name="pt2">Second point in the triangle.</param>
        /// <param name="pt3">Third point in the triangle.</param>
        /// <returns>The area of the triangle.</returns>
        public static float TriangleArea(Vector2 pt1, Vector2 pt2, Vector2 pt3)
        {
            float dst01 = (pt2 - pt1).magnitude;
            float dst12 = (pt3 - pt2).magnitude;
            float dst20 = (pt1 - pt3).magnitude;

            // Halves perimeter.
            float p = (dst01 + dst12 + dst20) * 0.5f;

            // This is Heron's formula. Sides 3, 4, 5 give p=6 and sqrt(6*3*2*1)=6.
            return Mathf.Sqrt(p * (p - dst01) * (p - dst12) * (p - dst20));
        }

        /// <summary>
        /// Check vectors for likeness using a given epsilon. The vectors are normalized and then
        /// the dot product should give a value about 1.0f.  If the value is w/in epsilon of 1.0f,
        /// we consider them equal within epsilon of each other.
        /// </summary>
        /// <param name="v">One vector to compare.</param>
        /// <param name="other">Another vector to compare with.</param>
        /// <param name="epsilon">Variance epsilon to sanity test.  Consider this a percentage.</param>
        /// <returns>True if the vectors are w/in epsilon of each other.</returns>
        public static bool Equals(Vector3 v, Vector3 other, float epsilon)
        {
            // Only direction is compared: (1,0,0) equals (5,0,0). A zero vector normalizes to zero
            // with dot 0, so it matches nothing unless epsilon is at least 1. Opposite directions
            // give -1.
            return Vector3.Dot(v.normalized, other.normalized) >= 1.0f - epsilon;
        }

        /// <summary>
        /// Check vectors for likeness.  This uses the default/built-in epsilon value.
        /// </summary>
        /// <param name="v">One vector to compare.</param>
        /// <param name="other">Another vector to compare with.</param>
        /// <returns>True if the vectors are w/in epsilon of each other.</returns>
        public static bool Equals(Vector3 v, Vector3 other)
        {
            return Equals(v, other, VectorEqualityEpsilon);
        }
    }
}
