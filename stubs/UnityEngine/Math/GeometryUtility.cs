// Engine stand-in: GeometryUtility, the camera's view frustum as six inward-facing planes and the box test.
namespace UnityEngine
{
    public static class GeometryUtility
    {
        public static Plane[] CalculateFrustumPlanes(Camera camera)
        {
            var t = camera.transform;
            Vector3 p = t.position, f = t.forward, r = t.right, u = t.up;
            var planes = new Plane[6];
            if (camera.orthographic)
            {
                float h = camera.orthographicSize, w = h * camera.aspect;
                planes[0] = new Plane(r, p - r * w);
                planes[1] = new Plane(-r, p + r * w);
                planes[2] = new Plane(u, p - u * h);
                planes[3] = new Plane(-u, p + u * h);
            }
            else
            {
                float tv = Mathf.Tan(camera.fieldOfView * 0.5f * Mathf.Deg2Rad), th = tv * camera.aspect;
                planes[0] = Side(p, f, f - r * th, u);
                planes[1] = Side(p, f, f + r * th, u);
                planes[2] = Side(p, f, f - u * tv, r);
                planes[3] = Side(p, f, f + u * tv, r);
            }
            planes[4] = new Plane(f, p + f * camera.nearClipPlane);
            planes[5] = new Plane(-f, p + f * camera.farClipPlane);
            return planes;
        }

        // the plane through the eye that holds the edge direction and the axis, facing into the view
        private static Plane Side(Vector3 eye, Vector3 forward, Vector3 edge, Vector3 axis)
        {
            var n = Vector3.Cross(edge, axis).normalized;
            if (Vector3.Dot(n, forward) < 0f) n = -n;
            return new Plane(n, eye);
        }

        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
        {
            foreach (var plane in planes)
            {
                var n = plane.normal;
                var far = new Vector3(n.x >= 0f ? bounds.max.x : bounds.min.x, n.y >= 0f ? bounds.max.y : bounds.min.y,
                    n.z >= 0f ? bounds.max.z : bounds.min.z);
                if (plane.GetDistanceToPoint(far) < 0f) return false;
            }
            return true;
        }
    }
}
