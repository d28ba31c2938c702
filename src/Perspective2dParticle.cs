/*
 * Spawns, moves and draws pooled particles that start on arcs of a Perspective2dSphereSettings
 * circle and travel toward its center while their depth falls to zero. Reset turns the inspector
 * values into per-frame spawn rates and prepares the pool, and ResetFactors can clamp those values
 * first. Each frame UpdateParticles removes expired particles, spawns new ones and, when
 * IsZ_Sorting is set, rebuilds ParticleList in depth order. RenderParticles then writes one quad
 * per polygon unit into PolySprite. The live pool, the sorted list, the fractional spawn carry and
 * the sprite slot counter persist between these calls.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Ext.Collection.AntiGC;

namespace Quaretra {
public class Perspective2dParticle : MonoBehaviour {

    /// <summary>
    /// Holds the live particles and is walked from First in allocation order; its capacity starts
    /// at CountMax from Awake or Reset.
    /// </summary>
    private CachedPool<ParticleObject> ParticlePool;

    // Public assign objects.

    public Perspective2dSphereSettings Perspective2dSetting;
    public UIBatchPolySprite PolySprite;
    public PolyInfo[] Polygons;
    public ParticleInfo[] Particles;
    /// <summary>
    /// Indexes into Perspective2dSetting.Degrees; each new particle picks one at random and starts
    /// somewhere on that arc.
    /// </summary>
    public int[] DegreeIndexes;
    /// <summary>
    /// Minimum live count: GenerateParticles tops the pool up to this many on every call before any
    /// rate-based spawning.
    /// </summary>
    public int CountMin;
    /// <summary>
    /// When set, UpdateParticles rebuilds ParticleList sorted by depth, and RenderParticles draws
    /// from that list instead of the pool.
    /// </summary>
    public bool IsZ_Sorting;

    // Settings and values.

    public Vector3 CenterPos = Vector3.zero;

    /// <summary>
    /// Length of each particle's Units array. It must be at least the longest
    /// ParticleInfo.PolyIndexes, because StartParticle and RenderParticle index Units by polygon
    /// slot.
    /// </summary>
    public int ParticleUnitCapacity = 2;

    public float FramePerSec = 60f;
    public float GenerateRandomScale = 1f;
    /// <summary>
    /// Blend between CountMin and CountMax that Reset uses for the spawn rate: 0 aims at CountMin
    /// spawns per second and 1 at CountMax, before random scaling.
    /// </summary>
    public float Density = 0.5f;

    /// <summary>
    /// The start radius comes from this range. The same random t that picks a higher Z_Axis and a
    /// larger size also picks a smaller radius.
    /// </summary>
    public float DistanceMin = 2048f;
    public float DistanceMax = 2048f;

    /// <summary>
    /// Start depth. RenderParticle divides the current z by Z_AxisMax, so a particle at Z_AxisMax
    /// draws at full size and shrinks as its z falls toward zero.
    /// </summary>
    public float Z_AxisMin = 2048f;
    public float Z_AxisMax = 2048f;

    public int CountMax = 30;

    public float TimeSecMin = 2f;
    public float TimeSecMax = 5f;
    /// <summary>
    /// Normalized lifetime at which TranslateParticles drops a particle. It is checked on linear
    /// progress, before the accel and decel curves are applied.
    /// </summary>
    public float Time01CutOut = 0.95f;

    public float AccelMin = 1f;
    public float AccelMax = 1f;

    public float DecelMin = 1f;
    public float DecelMax = 1f;

    public FastArray<ParticleObject> ParticleList { get; private set; }

    public float ParticleLifeFrame { get; private set; }

    /// <summary>
    /// Expected spawns per frame before the random factor. Reset copies it into
    /// ParticleGenerateRangePerFrame, which GenerateParticles reads.
    /// </summary>
    public float ParticleGenerateChancePerFrame { get; private set; }

    public float ParticleGenerateRangePerFrame { get; private set; }

    /// <summary>
    /// Multiplies every unit's final alpha after the fade-in and fade-out colors are applied.
    /// </summary>
    public float ForceAlpha = 1f;

    /// <summary>
    /// Running sprite slot index. RenderParticles zeroes it, and each drawn unit takes the next
    /// slot.
    /// </summary>
    private int RenderingOrder;

    /// <summary>
    /// Pulls inspector values back into consistent ranges without recomputing rates. Each min is
    /// fixed before its max is raised to match, so TimeSecMin -1 and TimeSecMax -3 both end as 0.
    /// Call Reset afterwards so the derived per-frame values follow.
    /// </summary>
    public void ResetFactors() {

        if( 0 > ParticleUnitCapacity ) ParticleUnitCapacity = 1;

        if( 0f > FramePerSec ) FramePerSec = 30f;

        if( 0f > GenerateRandomScale ) GenerateRandomScale = 1f;

        if( 0f > Density ) Density = 0f;

        if( DistanceMax < DistanceMin ) DistanceMax = DistanceMin;

        if( Z_AxisMax < Z_AxisMin ) Z_AxisMax = Z_AxisMin;

        if( 0 > CountMin ) CountMin = 0;

        if( CountMax < CountMin ) CountMax = CountMin;

        if( 0f > TimeSecMin ) TimeSecMin = 0f;

        if( TimeSecMax < TimeSecMin ) TimeSecMax = TimeSecMin;

        Time01CutOut = Mathf.Clamp01( Time01CutOut );

        if( 0f > AccelMin ) AccelMin = 0f;

        if( AccelMax < AccelMin ) AccelMax = AccelMin;

        if( 0f > DecelMin ) DecelMin = 0f;

        if( DecelMax < DecelMin ) DecelMax = DecelMin;

        if( null != Polygons ) {

            for( var ci = 0; ci < Polygons.Length; ++ci ) {

                // PolyInfo is a class, so clamping through pi changes the array's own entries.
                var pi = Polygons[ci];

                pi.ColorInTime01 = Mathf.Clamp01( pi.ColorInTime01 );

                pi.ColorOutTime01 = Mathf.Clamp01( pi.ColorOutTime01 );
            }
        }
    }

    public void ResetSphereSetting() {

        if( null != Perspective2dSetting ) Perspective2dSetting.Reset();
    }

    void Awake() {

        // Reset also creates the pool, so this check keeps a pool that an earlier Reset or Clear
        // call already built.
        if( null == ParticlePool ) {

            ParticlePool = new CachedPool<ParticleObject>( CountMax, ParticleObject.Allocate );

            ParticleList = new FastArray<ParticleObject>( CountMax );

            Reset();
        }
    }

    public void Reset() {

        if( null == ParticlePool ) {

            ParticlePool = new CachedPool<ParticleObject>( CountMax, ParticleObject.Allocate );

            ParticleList = new FastArray<ParticleObject>( CountMax );

        } else {

            // Live particles are emptied before the pool grows; with an empty pool, Clear is
            // skipped.
            if( 0 < ParticlePool.Count ) Clear();

            if( ParticlePool.Capacity < CountMax ) {

                ParticlePool.Reserve( CountMax );

                ParticleList.Reserve( CountMax );
            }
        }

        // Every object in the pool's AccessCache list gets a fresh Units array of
        // ParticleUnitCapacity, so a capacity change also reaches objects that were already
        // allocated.
        var ll = ParticlePool.AccessCache;

        for( var node = ll.First; null != node; node = node.Next ) {

            var po = node.Value;

            po.Reserve( ParticleUnitCapacity );
        }

        if( null != Perspective2dSetting ) {

            // Particles converge on the sphere center in xy at depth zero, which is where the size
            // factor in RenderParticle reaches zero.
            CenterPos = (UnityEngine.Vector3)Perspective2dSetting.Center;
            CenterPos.z = 0f;
        }

        ParticleLifeFrame = Mathf.Lerp( TimeSecMin, TimeSecMax, 0.5f ) * FramePerSec;

        // Spawns per frame: with CountMin 0, CountMax 30, Density 0.5, FramePerSec 60 and
        // GenerateRandomScale 1, this is 15 / 60 = 0.25.
        ParticleGenerateChancePerFrame = Mathf.Lerp( (float)CountMin, (float)CountMax, Density ) / FramePerSec * GenerateRandomScale;

        ParticleGenerateRangePerFrame = ParticleGenerateChancePerFrame;
    }

    public void Clear() {

        // Reset builds the pool first if Clear runs before Awake.
        if( null == ParticlePool ) Reset();

        ParticlePool.Clear();

        ParticleList.Clear();

        if( null != PolySprite ) ( (UIBatchSprite)PolySprite ).Clear();

        // Dropping the carried fraction keeps a partial spawn from one run from leaking into the
        // next.
        AddCountMomentum = 0f;
    }

    /// <summary>
    /// Spawns particles at random progress so the field appears to be running already. timeSec
    /// should be on the same clock that is later passed to UpdateParticles.
    /// </summary>
    public void StartRandom( float timeSec, float randScaleMin, float randScaleMax ) {

        GenerateParticles( timeSec, randScaleMin, randScaleMax, true );
    }

    private float AddCountMomentum = 0f;

    /// <summary>
    /// Expired particles are removed before spawning, so the freed room counts toward CountMax.
    /// Sorting comes last so that new particles are included.
    /// </summary>
    public void UpdateParticles( float timeSec, bool isGen ) {

        TranslateParticles( timeSec );

        if( isGen ) GenerateParticles( timeSec, 0f, GenerateRandomScale, false );

        if( IsZ_Sorting ) SortParticles();
    }

    private void TranslateParticles( float timeSec ) {

        var ll = ParticlePool.First;

        while( null != ll ) {

            var po = ll.Value;

            // Progress uses the caller's clock, so timeSec must share its origin with the time the
            // particle was started at.
            var t = timeSec - po.TimeStartSec;

            po.Time01 = t / po.TimeLengthSec;

            if( Time01CutOut <= po.Time01 ) {

                // The next node is taken before Remove, so the walk continues past the removed
                // node.
                var node = ll;

                ll = ll.Next;

                ParticlePool.Remove( node );

            } else {

                // An Accel above 1 eases in: Time01 0.5 with Accel 2 gives 0.25.
                if( 1f != po.Accel ) po.Time01 = Mathf.Pow( po.Time01, po.Accel );

                // The Decel exponent is divided by the current progress, so it bends hardest
                // early: Time01 0.5 with Decel 2 uses exponent 4 and gives 0.0625.
                if( 1f != po.Decel ) po.Time01 = Mathf.Pow( po.Time01, po.Decel / po.Time01 );

                // Distance runs from the start to CenterPos, so a Time01 of 1 would land exactly
                // on the center.
                po.Pos = po.PosStart + po.Distance * po.Time01;

                ll = ll.Next;
            }
        }
    }

    private void GenerateParticles( float timeSec, float randScaleMin, float randScaleMax, bool isRandomTime ) {

        // A full pool spawns nothing, not even the CountMin top-up.
        if( ParticlePool.Count >= CountMax ) return;

        // The top-up to CountMin ignores both the rate and the random factor.
        for( var ci = ParticlePool.Count; ci < CountMin; ++ci ) {

            var po = ParticlePool.AllocLast().Value;

            StartParticle( timeSec, isRandomTime, po );
        }

        var restCap = CountMax - ParticlePool.Count;

        if( 0 == restCap ) return;

        var addCap = UnityEngine.Random.Range( randScaleMin, randScaleMax );

        // AddCountMomentum carries the fraction between calls. At 0.25 per frame with a factor of
        // 1, it reaches 1 on every fourth call, which spawns one particle.
        AddCountMomentum += addCap * ParticleGenerateRangePerFrame;

        addCap = (int)AddCountMomentum;

        AddCountMomentum -= addCap;

        // Spawning is capped by the room left. The whole-number part was already taken out of the
        // momentum, so any count cut off by the cap is not retried later.
        addCap = Mathf.Min( restCap, addCap );

        for( var ci = 0; ci < addCap; ++ci ) {

            var po = ParticlePool.AllocLast().Value;

            StartParticle( timeSec, isRandomTime, po );
        }
    }

    private void StartParticle( float timeSec, bool isRandomTime, ParticleObject p ) {

        // Units are filled one per entry of pi.PolyIndexes, so ParticleUnitCapacity must cover the
        // longest PolyIndexes array.
        var pi = p.ParticleInfo = Particles[UnityEngine.Random.Range( 0, Particles.Length )];

        // One t drives radius, depth, size, Decel and lifetime together, so particles that start
        // farther out also have lower z, smaller size and a longer life.
        var t = UnityEngine.Random.value;

        var dist = Mathf.Lerp( DistanceMax, DistanceMin, t );

        var zAxis = Mathf.Lerp( Z_AxisMin, Z_AxisMax, t );

        var degIdx = DegreeIndexes[UnityEngine.Random.Range( 0, DegreeIndexes.Length )];

        var deg = Perspective2dSetting.Degrees[degIdx];

        p.PosStart = Perspective2dSphereSettings.LerpDegreePos( deg.DegreeStart, deg.DegreeEnd, UnityEngine.Random.value, CenterPos, dist );
        p.PosStart.z = zAxis;
        p.Pos = p.PosStart;
        // Distance includes z, so the particle's z falls from zAxis to zero along with its xy
        // travel.
        p.Distance = CenterPos - p.PosStart;
        p.Direction = p.Distance.normalized;
        p.Mag = p.Distance.magnitude;

        var ct = UnityEngine.Random.value;
        // lt picks the base color of each unit, and all units of the particle share it.
        var lt = UnityEngine.Random.value;

        for( int ci = 0, cend = pi.PolyIndexes.Length; ci < cend; ++ci ) {

            var unit = p.Units[ci];

            var poi = unit.PolyInfo = Polygons[pi.PolyIndexes[ci]];

            unit.SprIdx = poi.SpriteIndexes[UnityEngine.Random.Range( 0, poi.SpriteIndexes.Length )];

            unit.Color = Color.Lerp( poi.ColorMin, poi.ColorMax, lt );

            unit.Size = Vector3.Lerp( poi.SizeMin, poi.SizeMax, t );
        }

        p.Accel = UnityEngine.Random.Range( AccelMin, AccelMax );

        p.Decel = Mathf.Lerp( DecelMin, DecelMax, t );

        p.TimeStartSec = timeSec;

        // The lifetime factor is 1.5 when t is 0 and 1.0 when t is 1: a draw of 4 seconds becomes
        // 6 seconds at t 0.
        p.TimeLengthSec = UnityEngine.Random.Range( TimeSecMin, TimeSecMax ) * ( 0.5f + ( 1f - t * 0.5f ) );

        p.Time01 = 0f;

        if( isRandomTime ) {

            // Back-dating the start by this share of the lifetime makes the next
            // TranslateParticles compute the same progress.
            p.Time01 = UnityEngine.Random.value;

            p.TimeStartSec -= p.TimeLengthSec * p.Time01;
        }
    }

    private void SortParticles() {

        // ParticleList is a sorted copy rebuilt on each update; the pool's own order is left
        // unchanged.
        ParticleList.Clear();

        for( var node = ParticlePool.First; null != node; node = node.Next ) ParticleList.Add( node.Value );

        ParticleList.Sort( ParticleObject.Compare );
    }

    public void RenderParticles() {

        RenderingOrder = 0;

        if( IsZ_Sorting ) {

            for( int ci = 0, cend = ParticleList.Count; ci < cend; ++ci )
                RenderParticle( ParticleList[ci] );

        } else {

            for( var node = ParticlePool.First; null != node; node = node.Next )
                RenderParticle( node.Value );
        }
    }

    private void RenderParticle( ParticleObject p ) {

        var pi = p.ParticleInfo;

        for( int ci = 0, cend = pi.PolyIndexes.Length; ci < cend; ++ci ) {

            var unit = p.Units[ci];

            var poi = unit.PolyInfo;

            var size = (Vector2)unit.Size;

            var col = unit.Color;

            // Fade-in: at half of ColorInTime01, the color is halfway from ColorIn to the base
            // color.
            if( poi.ColorInTime01 > p.Time01 ) {

                var t = p.Time01 / poi.ColorInTime01;

                col = Color.Lerp( poi.ColorIn, col, t );
            }

            if( poi.ColorOutTime01 < p.Time01 ) {

                // Fade-out maps the span after ColorOutTime01 onto 0..1: with ColorOutTime01 0.8
                // and Time01 0.9, the color is halfway to ColorOut.
                var t = ( p.Time01 - poi.ColorOutTime01 ) / ( 1f - poi.ColorOutTime01 );

                col = Color.Lerp( col, poi.ColorOut, t );
            }

            col.a *= ForceAlpha;

            // Each unit takes the next sprite slot, so slots run in particle order, then in
            // polygon order within a particle.
            var render = (UIBatchPolySprite.PolyCache)( (UIBatchSprite)PolySprite ).RenderSprite( RenderingOrder++ );

            var memPos = p.Pos;

            // Size scales with depth: with Z_AxisMax 2048, z 1024 and size (64, 16), the quad is
            // 32 long and 8 tall at its head.
            var zAxis0 = p.Pos.z / Z_AxisMax;
            var mag = size.x * zAxis0;

            var dir = p.Direction * mag;

            // Direction points toward the center, so the tail trails outward behind the head.
            var nextPos = p.Pos - dir;

            // The trailing edge uses its own depth factor, so the far end of the quad is sized by
            // its own depth.
            var zAxis1 = nextPos.z / Z_AxisMax;

            var sizeY0 = ( size.y * zAxis0 ) * 0.5f;
            var sizeY1 = ( size.y * zAxis1 ) * 0.5f;

            // Vertices 0 and 1 span the head and vertices 2 and 3 the tail, going around the quad
            // in order.
            render.pos[0].x = memPos.x;
            render.pos[0].y = memPos.y - sizeY0;

            render.pos[1].x = memPos.x;
            render.pos[1].y = memPos.y + sizeY0;

            render.pos[2].x = nextPos.x;
            render.pos[2].y = nextPos.y + sizeY1;

            render.pos[3].x = nextPos.x;
            render.pos[3].y = nextPos.y - sizeY1;

            var uvt = ( (UIBatchSprite)PolySprite ).UVSets[unit.SprIdx].UV;

            // The head takes the right edge of the sprite's UV rectangle and the tail the left
            // edge.
            render.uv[0].x = uvt.xMax;
            render.uv[0].y = uvt.yMin;

            render.uv[1].x = uvt.xMax;
            render.uv[1].y = uvt.yMax;

            render.uv[2].x = uvt.xMin;
            render.uv[2].y = uvt.yMax;

            render.uv[3].x = uvt.xMin;
            render.uv[3].y = uvt.yMin;

            render.start = 0;

            render.count = 1;

            render.color = col;
        }
    }

    /// <summary>
    /// Polygon setting information.
    /// </summary>
    [Serializable]
    public class PolyInfo {

        public int[] SpriteIndexes;

        public Vector2 SizeMin;

        public Vector2 SizeMax;

        /// <summary>
        /// Fraction of normalized life spent fading in from ColorIn; 0 turns the fade-in off.
        /// </summary>
        public float ColorInTime01;

        public Color ColorMin = Color.white;

        public Color ColorMax = Color.white;

        public Color ColorIn = Color.white;

        /// <summary>
        /// The fade-out starts after this fraction. The default of 1 never triggers, since Time01
        /// never exceeds 1.
        /// </summary>
        public float ColorOutTime01 = 1f;

        public Color ColorOut = Color.white;
    }

    /// <summary>
    /// Particle setting information.
    /// </summary>
    [Serializable]
    public class ParticleInfo {

        public int[] PolyIndexes;
    }

    /// <summary>
    /// Particle object information.
    /// </summary>
    public class ParticleObject {

        public ParticleInfo ParticleInfo;

        public ParticleUnit[] Units;

        public Vector3 PosStart;
        public Vector3 Pos;
        public Vector3 Distance;
        public Vector3 Direction;
        public float Mag;
        public float Accel;
        public float Decel;
        public float TimeStartSec;
        public float TimeLengthSec;
        public float Time01;

        public class ParticleUnit {

            public PolyInfo PolyInfo;

            public int SprIdx;

            public Vector3 Size;

            public Color Color;
        }

        /// <summary>
        /// Sorts by ascending z; at equal z, the further-progressed particle comes first.
        /// </summary>
        public static int Compare( ParticleObject l, ParticleObject r ) {

            return l.Pos.z > r.Pos.z ? 1 :
                l.Pos.z < r.Pos.z ? -1 :
                l.Time01 < r.Time01 ? 1 :
                l.Time01 > r.Time01 ? -1 :
                0;
        }

        /// <summary>
        /// Units stays null until Reserve runs from Reset.
        /// </summary>
        public static ParticleObject Allocate( CachedPool<ParticleObject> pool ) {

            return new ParticleObject();
        }

        /// <summary>
        /// Replaces any existing units, so earlier unit data is dropped.
        /// </summary>
        public void Reserve( int unitCapacity ) {

            Units = new ParticleUnit[unitCapacity];

            for( var ci = 0; ci < unitCapacity; ++ci ) {

                Units[ci] = new ParticleUnit();
            }
        }
    }
}
}
