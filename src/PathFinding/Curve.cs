/*
 * Computes points on Bezier curves by repeated linear interpolation between neighbouring control
 * points, for straight, quadratic and any-order curves, plus a quadratic variant pulled toward its
 * middle control point. The methods hold no state; those taking three or more points clamp t above
 * 1 down to 1, while negative t passes through unchanged.
 */
using UnityEngine;
namespace PathFinding
{
    /// <summary>
    /// 曲线工具
    /// </summary>
    public static class Curve
    {

        /// <summary>
        /// Evaluates the quadratic curve through p1, p2, p3 and then blends the result toward p2 by
        /// weight: weight 0 gives the plain curve and weight 1 returns p2 for every t. With t = 0.5
        /// and points (0,0,0), (2,0,0), (2,2,0) the curve point is (1.5,0.5,0), and weight 0.5
        /// moves it to (1.75,0.25,0).
        /// </summary>
        public static Vector3 GetBStylePoint(Vector3 p1, Vector3 p2, Vector3 p3, float t, float weight)
        {
            if (t > 1)
                t = 1;
            var point12 = p1 * (1 - t) + p2 * t;
            var point23 = p2 * (1 - t) + p3 * t;
            var _point = point12 * (1 - t) + point23 * t;
            return _point * (1 - weight) + weight * p2;
        }

        /// <summary>
        /// 两个控制点的贝塞尔曲线
        /// </summary>
        /// <param name="p1">控制点1</param>
        /// <param name="p2">控制点2</param>
        /// <param name="t">插值点</param>
        /// <returns></returns>
        public static Vector3 GetBezierPoint(Vector3 p1, Vector3 p2, float t)
        {
            return p1 * (1 - t) + p2 * t;
        }

        /// <summary>
        /// 三个控制点的贝塞尔曲线
        /// </summary>
        /// <param name="p1">控制点1</param>
        /// <param name="p2">控制点2</param>
        /// <param name="p3">控制点3</param>
        /// <param name="t">插值点</param>
        /// <returns></returns>
        public static Vector3 GetBezierPoint(Vector3 p1, Vector3 p2, Vector3 p3, float t)
        {
            if (t > 1)
                t = 1;
            var point1_2 = p1 * (1 - t) + p2 * t;
            var point2_3 = p2 * (1 - t) + p3 * t;
            return point1_2 * (1 - t) + point2_3 * t;
        }


        /// <summary>
        /// 任意个数控制点的贝塞尔曲线
        /// </summary>
        /// <param name="points">点集，必须有三个或以上个的Vector3，否则报错</param>
        /// <param name="t">插值点</param>
        /// <returns></returns>
        public static Vector3 GetBezierPoint(Vector3[] points, float t)
        {
            if (points.Length < 3)
            {
                Debug.LogError("计算贝塞尔曲线的点长度不能小于3");
                return Vector3.zero;
            }

            if (t > 1)
                t = 1;
            var temp = points;
            // Each pass builds a new array one point shorter from neighbouring pairs, so the input
            // array is never written; the loop stops at two points, which the return blends into
            // the result.
            while (temp.Length > 2)
            {
                var tmp = new Vector3[temp.Length - 1];

                for (int i = 0; i < tmp.Length; i++)
                {
                    tmp[i] = temp[i] * (1 - t) + temp[i + 1] * t;
                }

                temp = tmp;
            }
            return temp[0] * (1 - t) + temp[1] * t;
        }
    }
}
