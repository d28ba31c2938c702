/*
 * Builds a 2D perspective fan. Reset spreads Count points across a bottom line below a top apex,
 * using the top height, bottom height and edge angle, and stores the midpoints between
 * neighbouring points plus the vectors between the apex and each point. The Sample methods walk
 * those lines by a 0..1 factor, which ToAcceleration can bend first. Reset must run before any
 * sampling, and IsEnabled reports whether it produced points.
 */
using UnityEngine;

namespace Quaretra {
public sealed class Perspective2dSettings : MonoBehaviour {

    public bool IsEnabled { get { return null != BottomPos; } }

    public bool drawGizmo = true;

    public float Top;
    public float Bottom;
    public float Degree;
    public int Count;
    [HideInInspector] public int CenCount;
    public float Acceleration;

    public bool IsDivide;

    [HideInInspector] public Vector2 TopPos;
    [HideInInspector] public Vector2[] BottomPos;
    [HideInInspector] public Vector2[] TopToBottom;
    [HideInInspector] public Vector2[] BottomToTop;
    [HideInInspector] public Vector2[] BottomCenPos;
    [HideInInspector] public Vector2[] TopToBottomCen;
    [HideInInspector] public Vector2[] BottomCenToTop;

    public void Reset() {

        // Zero Bottom, zero Count or an angle outside the open range 0..90 leaves BottomPos null,
        // so IsEnabled turns false.
        if( 0f == Bottom || 0 == Count || 0f >= Degree || 90f <= Degree ) {

            BottomPos = null;

            BottomToTop = null;

            TopToBottom = null;

            return;
        }

        // Height is Top minus Bottom, and the half width follows from the edge angle: Top 200,
        // Bottom 100 and Degree 45 give a half width of 100.
        var heightAxis = -( Bottom - Top );

        TopPos = new Vector2( 0f, Top );

        BottomPos = new Vector2[Count];

        var rad = Degree * Mathf.Deg2Rad;

        bool isOdd = 0 != Count % 2;

        var leftMaxIdx = Count / 2;
        var rightMaxIdx = isOdd ? leftMaxIdx + 1 : leftMaxIdx;

        var widthAxisHalf = heightAxis / Mathf.Tan( rad );

        // On that width, Count 4 gives lanes 50 wide and points at -75, -25, 25 and 75; Count 3
        // gives points at -75, 0 and 75.
        var lineWidthAxis = widthAxisHalf / rightMaxIdx;
        var halfLineWidthAxis = lineWidthAxis * 0.5f;

        // The divided layout keeps the same two outer points but spaces all the points between
        // them evenly by lerp.
        if( IsDivide && 0 < leftMaxIdx ) {

            var ci = 0;

            var t = 1f - ci / (float)leftMaxIdx;

            var x = -widthAxisHalf * t + halfLineWidthAxis;

            BottomPos[ci] = new Vector2( x, Bottom );

            ci = leftMaxIdx - 1;

            t = (float)( ci + 1 ) / leftMaxIdx;

            x = widthAxisHalf * t - halfLineWidthAxis;

            BottomPos[rightMaxIdx + ci] = new Vector2( x, Bottom );

            for( ci = 1; ci < Count - 1; ++ci ) {

                t = (float)ci / ( Count - 1 );

                BottomPos[ci] = new Vector2( Mathf.Lerp( BottomPos[0].x, BottomPos[Count - 1].x, t ), Bottom );
            }

        } else {

            for( int ci = 0; ci < leftMaxIdx; ++ci ) {

                var t = 1f - ci / (float)leftMaxIdx;

                var x = -widthAxisHalf * t + halfLineWidthAxis;

                BottomPos[ci] = new Vector2( x, Bottom );
            }

            for( int ci = 0; ci < leftMaxIdx; ++ci ) {

                var t = (float)( ci + 1 ) / leftMaxIdx;

                var x = widthAxisHalf * t - halfLineWidthAxis;

                BottomPos[rightMaxIdx + ci] = new Vector2( x, Bottom );
            }

            if( isOdd ) BottomPos[leftMaxIdx] = new Vector2( 0f, Bottom );
        }

        // Midpoints exist only when there are two or more points.
        CenCount = Count - 1;

        if( 0 < CenCount ) {

            BottomCenPos = new Vector2[CenCount];

            for( int ci = 0, cj = 1; ci < CenCount; ++ci, ++cj ) {

                BottomCenPos[ci] = BottomPos[ci];

                BottomCenPos[ci].x = Mathf.Lerp( BottomPos[ci].x, BottomPos[cj].x, 0.5f );
            }

        } else {

            BottomCenPos = null;
        }

        BottomToTop = new Vector2[Count];

        TopToBottom = new Vector2[Count];

        for( int ci = 0; ci < Count; ++ci ) {

            TopToBottom[ci] = BottomPos[ci] - TopPos;

            BottomToTop[ci] = TopPos - BottomPos[ci];
        }

        if( 0 < CenCount ) {

            BottomCenToTop = new Vector2[CenCount];

            TopToBottomCen = new Vector2[CenCount];

            for( int ci = 0, cj = 1; ci < CenCount; ++ci, ++cj ) {

                TopToBottomCen[ci] = BottomCenPos[ci] - TopPos;

                BottomCenToTop[ci] = TopPos - BottomCenPos[ci];
            }

        } else {

            BottomCenToTop = null;

            TopToBottomCen = null;
        }
    }

    /// <summary>
    /// Raises y01 to the power Acceleration, so Acceleration 2 maps 0.5 to 0.25.
    /// </summary>
    public float ToAcceleration( float y01 ) { return Mathf.Pow( y01, Acceleration ); }

    /// <summary>
    /// index must be below Count; a y01 of 0 returns the apex and 1 returns the bottom point.
    /// </summary>
    public Vector2 SampleTopToBottom( int index, float y01 ) { return TopPos + TopToBottom[index] * y01; }

    public Vector2 SampleBottomToTop( int index, float y01 ) { return BottomPos[index] + BottomToTop[index] * y01; }

    public Vector2 SampleTopToBottomCen( int index, float y01 ) { return TopPos + TopToBottomCen[index] * y01; }

    public Vector2 SampleBottomCenToTop( int index, float y01 ) { return BottomCenPos[index] + BottomCenToTop[index] * y01; }
}
}
