// Engine stand-in: frustum planes of the stand-in camera model (normals pointing inward) and the box test against them.
namespace UnityEngine
{
    public static class GeometryUtility
    {
        /// <summary>Left, right, bottom, top, near, far.</summary>
        public static Plane[] CalculateFrustumPlanes(Camera camera)
        {
            float w = Screen.width, h = Screen.height, n = camera.nearClipPlane, f = camera.farClipPlane;
            Vector3 nbl = camera.ScreenToWorldPoint(new Vector3(0, 0, n)), ntr = camera.ScreenToWorldPoint(new Vector3(w, h, n));
            Vector3 fbl = camera.ScreenToWorldPoint(new Vector3(0, 0, f)), ftl = camera.ScreenToWorldPoint(new Vector3(0, h, f));
            Vector3 fbr = camera.ScreenToWorldPoint(new Vector3(w, 0, f)), ftr = camera.ScreenToWorldPoint(new Vector3(w, h, f));
            var center = (nbl + ntr + fbl + ftr) / 4f;
            return new[]
            {
                Inward(nbl, fbl, ftl, center), Inward(ntr, ftr, fbr, center), Inward(nbl, fbr, fbl, center),
                Inward(ntr, ftl, ftr, center), Inward(nbl, ntr, camera.ScreenToWorldPoint(new Vector3(w, 0, n)), center),
                Inward(fbl, ftr, fbr, center)
            };
        }

        /// <summary>False when the box lies wholly behind one of the planes.</summary>
        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
        {
            foreach (var p in planes)
            {
                var corner = new Vector3(p.normal.x >= 0 ? bounds.max.x : bounds.min.x,
                    p.normal.y >= 0 ? bounds.max.y : bounds.min.y, p.normal.z >= 0 ? bounds.max.z : bounds.min.z);
                if (p.GetDistanceToPoint(corner) < 0f) return false;
            }
            return true;
        }

        private static Plane Inward(Vector3 a, Vector3 b, Vector3 c, Vector3 inside)
        {
            var normal = Vector3.Cross(b - a, c - a);
            if (Vector3.Dot(normal, inside - a) < 0f) normal = normal * -1f;
            return new Plane(normal, a);
        }
    }
}
