// Stand-in for Unity's cameras and physics: orthographic and perspective projection over the camera's pixel rect,
// and real ray tests against box and mesh colliders. Nothing is drawn: Render fills the target with the background.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Component
    {
        public bool isOrthoGraphic;
        public float orthographicSize = 5f;
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public Rect rect = new Rect(0, 0, 1, 1);
        public Color backgroundColor;
        public RenderTexture targetTexture;

        // the camera tagged MainCamera
        public static Camera main
        {
            get
            {
                // This stub checks only that the object is active, while Unity also requires the
                // Camera component to be enabled.
                foreach (GameObject go in Player.Live())
                {
                    Camera camera = go.GetComponent<Camera>();
                    if (camera != null && go.tag == "MainCamera" && go.activeInHierarchy)
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        public float pixelWidth
        {
            // pixelWidth and pixelHeight are floats in this stub, where Unity returns whole pixels
            // as ints.
            get { return Screen.width * rect.width; }
        }

        public float pixelHeight
        {
            get { return Screen.height * rect.height; }
        }

        // the settings and the place of the other camera
        public void CopyFrom(Camera other)
        {
            isOrthoGraphic = other.isOrthoGraphic;
            orthographicSize = other.orthographicSize;
            fieldOfView = other.fieldOfView;
            nearClipPlane = other.nearClipPlane;
            farClipPlane = other.farClipPlane;
            rect = other.rect;
            backgroundColor = other.backgroundColor;
            transform.position = other.transform.position;
            transform.rotation = other.transform.rotation;
        }

        public void Render()
        {
            if (targetTexture != null)
            {
                for (int i = 0; i < targetTexture.pixels.Length; i++)
                {
                    targetTexture.pixels[i] = backgroundColor;
                }
            }
        }

        // half the view's height at a depth of one (perspective) or at any depth (orthographic)
        private float HalfHeight(float depth)
        {
            return isOrthoGraphic ? orthographicSize : depth * (float)System.Math.Tan(fieldOfView * System.Math.PI / 360.0);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float half = HalfHeight(local.z);
            float aspect = pixelWidth / pixelHeight;
            return new Vector3(rect.x * Screen.width + (local.x / (half * aspect) + 1f) * pixelWidth / 2f,
                rect.y * Screen.height + (local.y / half + 1f) * pixelHeight / 2f, local.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float half = HalfHeight(position.z);
            float aspect = pixelWidth / pixelHeight;
            float nx = (position.x - rect.x * Screen.width) / pixelWidth * 2f - 1f;
            float ny = (position.y - rect.y * Screen.height) / pixelHeight * 2f - 1f;
            return transform.position + transform.rotation * new Vector3(nx * half * aspect, ny * half, position.z);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 origin = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            return new Ray(origin, isOrthoGraphic ? transform.forward : origin - transform.position);
        }
    }

    public static class LayerMask
    {
        /// <summary>
        /// The layer names are a fixed table in this stub, where Unity takes them from the
        /// project's layer settings. As in Unity, names not listed give -1.
        /// </summary>
        private static readonly string[] _layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "blox", "chunk", "cursor", "grid" };

        public static int NameToLayer(string layerName)
        {
            return System.Array.IndexOf(_layers, layerName);
        }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Transform transform;
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            bool found = false;
            foreach (RaycastHit hit in Hits(ray, maxDistance, layerMask))
            {
                if (!found || hit.distance < hitInfo.distance)
                {
                    hitInfo = hit;
                    found = true;
                }
            }
            return found;
        }

        // one hit for each collider that the ray meets, on every layer but Ignore Raycast
        public static RaycastHit[] RaycastAll(Ray ray)
        {
            return Hits(ray, Mathf.Infinity, ~(1 << LayerMask.NameToLayer("Ignore Raycast"))).ToArray();
        }

        private static List<RaycastHit> Hits(Ray ray, float maxDistance, int layerMask)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (GameObject go in Player.Live())
            {
                if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0)
                {
                    continue;
                }
                foreach (Component c in go.components)
                {
                    RaycastHit hit;
                    if (c is Collider collider && collider.Intersect(ray, out hit) && hit.distance <= maxDistance)
                    {
                        hits.Add(hit);
                    }
                }
            }
            return hits;
        }
    }

    public abstract class Collider : Component
    {
        internal abstract bool Intersect(Ray ray, out RaycastHit hit);

        // the ray in the collider's own space: a point at t there is the world ray's point at t
        protected void ToLocal(Ray ray, out Vector3 origin, out Vector3 direction)
        {
            origin = transform.InverseTransformPoint(ray.origin);
            direction = transform.InverseTransformPoint(ray.origin + ray.direction) - origin;
        }

        protected bool Hit(Ray ray, float t, Vector3 localNormal, out RaycastHit hit)
        {
            Vector3 scale = transform.lossyScale;
            hit = new RaycastHit();
            hit.point = ray.origin + ray.direction * t;
            hit.distance = t;
            hit.normal = (transform.rotation * new Vector3(localNormal.x / scale.x, localNormal.y / scale.y, localNormal.z / scale.z)).normalized;
            hit.transform = transform;
            return true;
        }

        // where the line enters and leaves the box, and the outward normal of the side that it enters by
        internal static bool Slab(Vector3 origin, Vector3 direction, Vector3 min, Vector3 max, out float tEnter, out float tExit, out Vector3 normal)
        {
            float[] o = { origin.x, origin.y, origin.z }, d = { direction.x, direction.y, direction.z };
            float[] lo = { min.x, min.y, min.z }, hi = { max.x, max.y, max.z };
            Vector3[] axes = { Vector3.right, Vector3.up, Vector3.forward };
            tEnter = float.NegativeInfinity;
            tExit = float.PositiveInfinity;
            normal = Vector3.zero;
            for (int i = 0; i < 3; i++)
            {
                if (System.Math.Abs(d[i]) < 1e-9f)
                {
                    if (o[i] < lo[i] || o[i] > hi[i])
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                if (Mathf.Min(t1, t2) > tEnter)
                {
                    tEnter = Mathf.Min(t1, t2);
                    normal = d[i] > 0 ? -axes[i] : axes[i];
                }
                tExit = Mathf.Min(tExit, Mathf.Max(t1, t2));
            }
            return tEnter <= tExit && tExit >= 0;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        internal override bool Intersect(Ray ray, out RaycastHit hit)
        {
            hit = new RaycastHit();
            Vector3 origin, direction, normal;
            float tEnter, tExit;
            ToLocal(ray, out origin, out direction);
            // a ray that starts inside the box does not meet it, as in Unity
            if (!Slab(origin, direction, center - size / 2f, center + size / 2f, out tEnter, out tExit, out normal) || tEnter < 0)
            {
                return false;
            }
            return Hit(ray, tEnter, normal, out hit);
        }
    }

    // one-sided, as in Unity: a triangle is met from the side that its winding faces
    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;

        internal override bool Intersect(Ray ray, out RaycastHit hit)
        {
            hit = new RaycastHit();
            Vector3 o, d, unused;
            float tEnter, tExit;
            if (sharedMesh == null || sharedMesh.vertices.Length == 0)
            {
                return false;
            }
            ToLocal(ray, out o, out d);
            if (!Slab(o, d, sharedMesh.bounds.min, sharedMesh.bounds.max, out tEnter, out tExit, out unused))
            {
                return false;
            }
            Vector3[] v = sharedMesh.vertices;
            int[] tris = sharedMesh.triangles;
            float best = float.PositiveInfinity;
            Vector3 bestNormal = Vector3.zero;
            for (int i = 0; i + 2 < tris.Length; i += 3)
            {
                Vector3 a = v[tris[i]], e1 = v[tris[i + 1]] - a, e2 = v[tris[i + 2]] - a;
                Vector3 n = Vector3.Cross(e1, e2);
                if (Vector3.Dot(n, d) >= 0)
                {
                    continue;
                }
                Vector3 p = Vector3.Cross(d, e2);
                float inv = 1f / Vector3.Dot(e1, p);
                Vector3 s = o - a;
                float u = Vector3.Dot(s, p) * inv;
                Vector3 q = Vector3.Cross(s, e1);
                float w = Vector3.Dot(d, q) * inv;
                float t = Vector3.Dot(e2, q) * inv;
                if (u >= 0 && w >= 0 && u + w <= 1 && t >= 0 && t < best)
                {
                    best = t;
                    bestNormal = n.normalized;
                }
            }
            return best < float.PositiveInfinity && Hit(ray, best, bestNormal, out hit);
        }
    }
}
