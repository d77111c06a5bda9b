/*
 * Keeps a grid of spline nodes as rows indexed by u, each with _vMax nodes. Each node keeps its
 * position and rotation on its own child GameObject of the Spline and stores four control points
 * in that child's local space. AddU and AddV grow the grid. Sample turns fractional (u, v) grid
 * coordinates into a world position with cubic Beziers: first along u through right and left
 * control points, then along v through blended forward and back ones.
 */
using UnityEngine;
using System.Collections.Generic;

namespace VelveZo.Splines
{
    [System.Serializable]
    public class SplineNode
    {
        // called from spline
        public SplineNode(Spline parent, Vector3 localPos)
        {
            // _parent must be set first, because the localPosition setter reaches Validate, which
            // parents the new transform under _parent.transform.
            this._parent = parent; localPosition = localPos;
        }

        [SerializeField] Transform _point;
        [SerializeField] Spline _parent;

        /// <summary>
        /// The offsets are in the node transform's local space, so they move, turn and scale with
        /// the node; the globalCP properties convert to and from world space.
        /// </summary>
        public Vector3 controlPointForward = Vector3.forward, controlPointBack = Vector3.back, controlPointRight = Vector3.right, controlPointLeft = Vector3.left;
        
        void Validate()
        {
            // Unity's == also treats a destroyed transform as null, so a node whose GameObject was
            // deleted gets a fresh one on its next access.
            if (_point == null)
            {
                var g = new GameObject("SplineNode");
                _point = g.transform;
                _point.SetParent(_parent.transform);
            }
        }

        Transform point
        {
            get
            {
                Validate();
                return _point;
            }
        }
        
        public Vector3 localPosition
        {
            get { return point.localPosition; }
            set { point.localPosition = value; }
        }

        public Vector3 globalPosition
        {
            get { return point.position; }
            set { point.position = value; }
        }

        public Quaternion rotation
        {
            get { return point.rotation; }
            set { point.rotation = value; }
        }

        public Vector3 direction
        {
            get { return point.forward; }
        }

        public Vector3 up
        {
            get { return point.up; }
        }

        public Vector3 globalCPForward
        {
            get { return point.TransformPoint(controlPointForward); }
            set { controlPointForward = point.InverseTransformPoint(value); }
        }

        public Vector3 globalCPBack
        {
            get { return point.TransformPoint(controlPointBack); }
            set { controlPointBack = point.InverseTransformPoint(value); }
        }

        public Vector3 globalCPRight
        {
            get { return point.TransformPoint(controlPointRight); }
            set { controlPointRight = point.InverseTransformPoint(value); }
        }

        public Vector3 globalCPLeft
        {
            get { return point.TransformPoint(controlPointLeft); }
            set { controlPointLeft = point.InverseTransformPoint(value); }
        }
    }

    [System.Serializable]
    public class SplineRow
    {
        [SerializeField] Spline _parent;
        public List<SplineNode> nodes = new List<SplineNode>();
        public SplineRow(Spline parent)
        {
            _parent = parent;
        }

        public int nodeCount
        {
            get { return nodes.Count; }
        }

        public void AddNode(Vector3 pos)
        {
            nodes.Add(new SplineNode(_parent, pos));
        }

        public SplineNode GetNode(int index)
        {
            return nodes[index];
        }

        public SplineNode this[int v]
        {
            get{ return GetNode(v); }
        }
    }

    public class Spline : MonoBehaviour
    {
        /// <summary>
        /// This is the node count of every row; AddV raises it and pads the rows, and AddU sizes
        /// each new row from it.
        /// </summary>
        [SerializeField] int _vMax;
        int _uMax { get { return _rows.Count; } }
        public List<SplineRow> _rows = new List<SplineRow>();

        /// <summary>
        /// The first row puts every node at local (3,0,0), and the second puts each node 3 units
        /// right of its match in the first. Later rows push each node 3 units further from the
        /// Spline origin along its predecessor's direction, so (6,0,0) is followed by (9,0,0). With
        /// _vMax at 0, the row is empty.
        /// </summary>
        public void AddU()
        {
            var newRow = new SplineRow(this);
            for(int v = 0; v < _vMax; v++)
            {
                Vector3 pos = Vector3.right * 3f;
                if (_rows.Count > 0)
                {
                    // Get the direction of the last node
                    Vector3 dir = _rows.Count > 1 ? (_rows[_uMax - 1].GetNode(v).localPosition).normalized : Vector3.right;
                 
                    pos = _rows[_uMax - 1].GetNode(v).localPosition + (dir*3);
                }
                newRow.AddNode(pos);
            }
            _rows.Add(newRow);
        }

        /// <summary>
        /// Each new node sits at the row's last node (or the origin) plus u units right and
        /// nodeCount units forward: row 2 with one node at (3,0,0) gains one at (5,0,1).
        /// </summary>
        public void AddV()
        {
            _vMax++;
            for(int u = 0; u < _rows.Count; u++)
            {
                
                SplineRow row = _rows[u];
                while(row.nodeCount < _vMax)
                {
                    Vector3 v = Vector3.forward * row.nodeCount;
                    Vector3 right = Vector3.right * u;
                    Vector3 start = row.nodeCount > 0 ? row.nodes[row.nodeCount - 1].localPosition : Vector3.zero;
                    
                    row.AddNode(start+right+v);
                }
            }
        }
        
        public SplineNode this[int u, int v]
        {
            get
            {
                return _rows[u].GetNode(v);
            }
        }

        public SplineRow this[int u]
        {
            get { return _rows[u]; }
        }

        /// <summary>
        /// Whole-number coordinates land on nodes, and fractions blend between a node and its next
        /// neighbour; x selects the row and y the node within it.
        /// </summary>
        public Vector3 Sample(Vector2 coords)
        {
            if (_vMax <= 0 || _uMax <= 0)
            {
                return transform.position;
            }
            if(_vMax == 1 && _uMax == 1)
            {
                return _rows[0].GetNode(0).globalPosition;
            }

            // Clamping keeps indices inside the grid and the fractions from % 1 non-negative; x =
            // 1.25 gives u0 = 1 and uNorm = 0.25.
            coords.x = Mathf.Clamp(coords.x, 0, _uMax-1);
            coords.y = Mathf.Clamp(coords.y, 0, _vMax-1);
            
            int u0 = Mathf.FloorToInt(coords.x);
            int v0 = Mathf.FloorToInt(coords.y);
            float uNorm = coords.x % 1;
            float vNorm = coords.y % 1;

            // 1D To 3D
            if (_vMax == 1)
            {
                // The last index has no next node, so the segment before it is used at t = 1. With
                // 3 rows and x = 2, u0 becomes 1 and the result is exactly node [2,0]. The checks
                // above guarantee at least 2 rows here.
                if(u0 >= _uMax-1)
                {
                    u0--;
                    uNorm = 1f;
                }
                return Bezier(this[u0, v0].globalPosition, this[u0, v0].globalCPRight, this[u0 + 1, v0].globalCPLeft, this[u0 + 1, v0].globalPosition, uNorm);
            }

            // 1D To 3D
            if(_uMax == 1)
            {
                if(v0 >= _vMax-1)
                {
                    v0--;
                    vNorm = 1f;
                }
                return Bezier(this[u0, v0].globalPosition, this[u0, v0].globalCPForward, this[u0, v0+1].globalCPBack, this[u0, v0 + 1].globalPosition, vNorm);
            }

            // In a full grid, each axis is pulled back from its last index separately, so the far
            // corner is reached with both fractions at 1.
            if(u0 >= _uMax-1)
            {
                u0--;
                uNorm = 1f;
            }

            if(v0 >= _vMax-1)
            {
                v0--;
                vNorm = 1f;
            }

            // 2D To 3D
            float t3 = (1f - uNorm);
            // These cubic weights for uNorm are shared by both row curves; at uNorm = 0.5 they are
            // 0.125, 0.375, 0.375, 0.125.
            float uuu = t3 * t3 * t3;
            float uut3 = t3 * t3 * uNorm * 3f;
            float utt3 = t3 * uNorm * uNorm * 3;
            float ttt = uNorm * uNorm * uNorm;
            var u0Sample = BezierOptimized(this[u0, v0].globalPosition, this[u0,v0].globalCPRight, this[u0 + 1, v0].globalCPLeft, this[u0 + 1, v0].globalPosition, uuu, uut3, utt3, ttt);
            var u1Sample = BezierOptimized(this[u0, v0+1].globalPosition, this[u0, v0+1].globalCPRight, this[u0 + 1, v0+1].globalCPLeft, this[u0 + 1, v0 + 1].globalPosition, uuu, uut3, utt3, ttt);
            // The v curve's inner control points come from slerping the nodes' world-space forward
            // and back control points as vectors along u.
            var u0Forward = Vector3.Slerp(this[u0, v0].globalCPForward, this[u0 + 1, v0].globalCPForward, uNorm);
            var u1Forward = Vector3.Slerp(this[u0, v0+1].globalCPBack, this[u0 + 1, v0+1].globalCPBack, uNorm);
            return Bezier(u0Sample, u0Forward, u1Forward, u1Sample, vNorm);
        }
        
        public static void DrawSpline(Vector3 a, Vector3 a2, Vector3 b2, Vector3 b, Color color, int segments = 10)
        {
            float step = 1f/(float)segments;
            for (int t = 0; t < segments; t++)
            {
                float T = (float)t / (float)segments;
            }
        }

        /// <summary>
        /// At t = 0 the curve returns a, and at t = 1 it returns b; a2 and b2 shape the curve
        /// between them.
        /// </summary>
        public static Vector3 Bezier(Vector3 a, Vector3 a2, Vector3 b2, Vector3 b, float t)
        {
            float t3 = 1f - t;
            
            return BezierOptimized(a, a2, b2, b, t3*t3*t3, 3f * t3 * t3 * t, 3f * t3 * t * t, t * t * t);
        }

        public static Vector3 BezierOptimized(Vector3 a, Vector3 a2, Vector3 b2, Vector3 b, float uuu, float uut3, float utt3, float ttt)
        {
            return new Vector3(BezierOptimized(a.x, a2.x, b2.x, b.x, uuu, uut3, utt3, ttt), BezierOptimized(a.y, a2.y, b2.y, b.y, uuu, uut3, utt3, ttt), BezierOptimized(a.z, a2.z, b2.z, b.z, uuu, uut3, utt3, ttt));
        }

        public static Vector2 Bezier(Vector2 a, Vector2 a2, Vector2 b2, Vector2 b, float t)
        {
            float t3 = 1f - t;

            return BezierOptimized(a, a2, b2, b, t3*t3*t3, 3 * t3*t3*t, 3 * t3*t*t, t * t * t);
        }

        public static Vector2 BezierOptimized(Vector2 a, Vector2 a2, Vector2 b2, Vector2 b, float uuu, float uut3, float utt3, float ttt)
        {
            return new Vector2(BezierOptimized(a.x, a2.x, b2.x, b.x, uuu, uut3, utt3, ttt), BezierOptimized(a.y, a2.y, b2.y, b.y, uuu, uut3, utt3, ttt));
        }

        public static float Bezier(float a, float a2, float b2, float b, float t)
        {
            float t3 = 1f - t;
			return BezierOptimized(a, a2, b2, b, t3*t3*t3, 3 * t3 * t3 * t, 3 * t3 * t * t, t * t * t);
        }

        public static float BezierOptimized(float a, float a2, float b2, float b, float uuu, float uut3, float utt3, float ttt)
        {
            // For any t the Bezier weights sum to 1, so the result is an affine blend of the four
            // points.
            return uuu * a + uut3 * a2 + utt3 * b2 + ttt * b;
        }
    }
}
