// Stand-in for the game engine (not available here): components, behaviours and the transform.
namespace UnityEngine
{
    public class Component : Object
    {
        public GameObject gameObject;

        internal override bool IsAlive { get { return !destroyed && !gameObject.destroyed; } }

        public Transform transform { get { return gameObject.transform; } }

        public string tag
        {
            get { return gameObject.tag; }
            set { gameObject.tag = value; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        /// <summary>Looks on its own GameObject first, then up the transform's parents.</summary>
        public T GetComponentInParent<T>()
        {
            // Unlike Unity, which by default skips inactive GameObjects, this stub's walk never
            // checks activeSelf.
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default(T);
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Vector3 localScale = new Vector3(1, 1, 1);
        public Quaternion rotation = Quaternion.identity;
        public Transform parent;
    }
}
