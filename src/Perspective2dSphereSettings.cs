/*
 * Describes a circle by a 2D center and a radius, with a list of angle arcs, and converts angles
 * in degrees or radians into points on it. LerpDegree interpolates along an arc from its start to
 * its end, wrapping past 360 when the end is not above the start. Reset fills each arc's cached
 * center angle, radians and points from Center and Radius, or creates a single near-full-circle
 * arc when no arcs are set.
 */
using System;
using UnityEngine;

namespace Quaretra {
public class Perspective2dSphereSettings : MonoBehaviour {

    /// <summary>
    /// Returns zero when Degrees is null.
    /// </summary>
    public int Count { get { return ( null != Degrees ) ? Degrees.Length : 0; } }

    // xy

    public Vector2 Center;

    // z

    public float Radius;

    public DegreeInfo[] Degrees;

    [Serializable] public class DegreeInfo {

        public float DegreeStart;
        public float DegreeEnd;

        [SerializeField, HideInInspector] public float DegreeCenter;
        [SerializeField, HideInInspector] public float ThetaStart;
        [SerializeField, HideInInspector] public float ThetaEnd;
        [HideInInspector, SerializeField] public float ThetaCenter;

        [HideInInspector, SerializeField] public Vector2 PosStart;
        [HideInInspector, SerializeField] public Vector2 PosEnd;
        [HideInInspector, SerializeField] public Vector2 PosCenter;
    }

    /// <summary>
    /// Maps any angle into 0..360: -30 becomes 330, 725 becomes 5 and -725 becomes 355.
    /// </summary>
    public static float NormalizeDegree( float degree ) {

        // 範囲外の場合:-360～360逆になってしまうだけ

        if( -360f > degree || 360f <= degree ) degree %= 360f;

        // 範囲内の場合:0～360の範囲に移動

        if( 0f > degree ) degree += 360f;

        return degree;
    }

    /// <summary>
    /// Moves upward from the start angle: 350 to 10 at t 0.5 gives 0. Equal ends sweep a full turn,
    /// so 0 to 0 at t 0.5 gives 180.
    /// </summary>
    public static float LerpDegree( float from, float to, float t ) {

        from = NormalizeDegree( from );

        to = NormalizeDegree( to );

        if( from < to ) return from + ( to - from ) * t;

        // ※fromからスタートしてそのままtoで終了の場合は360さらに足してその値を補正する

        to += 360f;

        return NormalizeDegree( from + ( to - from ) * t );
    }

    public static Vector2 LerpDegreePos( float from, float to, float t, Vector2 center, float radius ) {

        return RadToPos( LerpDegree( from, to, t ) * Mathf.Deg2Rad, center, radius );
    }

    public Vector2 LerpDegreePos( float from, float to, float t ) {

        return RadToPos( LerpDegree( from, to, t ) * Mathf.Deg2Rad, Center, Radius );
    }

    public static Vector2 DegreeToPos( float degree, Vector2 center, float radius ) {

        return RadToPos( degree * Mathf.Deg2Rad, center, radius );
    }

    public Vector2 DegreeToPos( float degree ) {

        return RadToPos( degree * Mathf.Deg2Rad, Center, Radius );
    }

    /// <summary>
    /// Angle 0 points along +x, so DegreeToPos(90, (0, 0), 10) gives (0, 10), within float error.
    /// </summary>
    public static Vector2 RadToPos( float theta, Vector2 center, float radius ) {

        return center + RadToDirection( theta ) * radius;
    }

    public Vector2 RadToPos( float theta ) {

        return RadToPos( theta, Center, Radius );
    }

    public static Vector2 DegreeToDirection( float degree ) {

        return RadToDirection( degree * Mathf.Deg2Rad );
    }

    public static Vector2 RadToDirection( float theta ) {

        return new Vector2( Mathf.Cos( theta ), Mathf.Sin( theta ) );
    }

    /// <summary>
    /// The cached points use this instance's Center and Radius, so Reset must run again after
    /// either of them changes.
    /// </summary>
    public void Reset() {

        if( null != Degrees && 0 < Degrees.Length ) {

            for( var ci = 0; ci < Degrees.Length; ++ci ) {

                var deg = Degrees[ci];

                deg.DegreeCenter = LerpDegree( deg.DegreeStart, deg.DegreeEnd, 0.5f );

                deg.ThetaStart = deg.DegreeStart * Mathf.Deg2Rad;
                deg.ThetaEnd = deg.DegreeEnd * Mathf.Deg2Rad;
                deg.ThetaCenter = deg.DegreeCenter * Mathf.Deg2Rad;

                deg.PosStart = RadToPos( deg.ThetaStart );
                deg.PosEnd = RadToPos( deg.ThetaEnd );
                deg.PosCenter = RadToPos( deg.ThetaCenter );
            }

        } else {

            // With no arcs, one arc from 0 to 359.99 degrees is created, with its center preset to
            // 180.
            Degrees = new DegreeInfo[1];

            var deg = new DegreeInfo();

            deg.DegreeStart = 0f;
            deg.DegreeCenter = 180f;
            deg.DegreeEnd = 359.99f;

            deg.ThetaStart = deg.DegreeStart * Mathf.Deg2Rad;
            deg.ThetaEnd = deg.DegreeEnd * Mathf.Deg2Rad;
            deg.ThetaCenter = deg.DegreeCenter * Mathf.Deg2Rad;

            deg.PosStart = RadToPos( deg.ThetaStart );
            deg.PosEnd = RadToPos( deg.ThetaEnd );
            deg.PosCenter = RadToPos( deg.ThetaCenter );

            Degrees[0] = deg;
        }
    }
}
}
