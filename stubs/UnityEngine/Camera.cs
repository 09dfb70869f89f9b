// Stand-in for UnityEngine.Camera: an orthographic camera looking along +z over the whole screen; each frame it sends
// OnBecameVisible/OnBecameInvisible to objects whose Renderer enters or leaves the main camera's view.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        static readonly List<Camera> cameras = new List<Camera>();
        static HashSet<Renderer> seen = new HashSet<Renderer>(ReferenceEqualityComparer.Instance);

        public float orthographicSize = 5;

        // The enabled camera tagged MainCamera, else the first enabled one.
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (Camera c in cameras)
                {
                    if (c == null || !c.enabled || !c.gameObject.activeInHierarchy) continue;
                    if (c.tag == "MainCamera") return c;
                    if (first == null) first = c;
                }
                return first;
            }
        }

        void OnEnable() { if (!cameras.Contains(this)) cameras.Add(this); }
        void OnDisable() { cameras.Remove(this); }

        // World units per screen pixel: the view is 2 * orthographicSize high.
        float Unit => orthographicSize * 2 / Screen.height;

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) * Unit, c.y + (p.y - Screen.height / 2f) * Unit, c.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3((p.x - c.x) / Unit + Screen.width / 2f, (p.y - c.y) / Unit + Screen.height / 2f, p.z - c.z);
        }

        bool Sees(Vector3 p)
        {
            Vector3 s = WorldToScreenPoint(p);
            return s.x >= 0 && s.x <= Screen.width && s.y >= 0 && s.y <= Screen.height;
        }

        [ModuleInitializer]
        internal static void Init()
        {
            Engine.OnFrameEnd += SendVisibility;
            Engine.OnReset += () => { cameras.Clear(); seen.Clear(); };
        }

        // A renderer counts as seen while its object's position is in the main camera's view.
        static void SendVisibility()
        {
            Camera cam = main;
            var now = new HashSet<Renderer>(ReferenceEqualityComparer.Instance);
            if (cam != null)
                foreach (Renderer r in Object.FindObjectsOfType<Renderer>())
                    if (cam.Sees(r.transform.position)) now.Add(r);
            foreach (Renderer r in now)
                if (!seen.Contains(r)) r.SendMessage("OnBecameVisible", SendMessageOptions.DontRequireReceiver);
            foreach (Renderer r in seen)
                if (!now.Contains(r) && r != null) r.SendMessage("OnBecameInvisible", SendMessageOptions.DontRequireReceiver);
            seen = now;
        }
    }
}
