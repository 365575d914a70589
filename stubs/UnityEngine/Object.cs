// Plain stand-in for the game engine (UnityEngine): the base of every engine object.
namespace UnityEngine
{
    public class Object
    {
        private string _name;

        internal bool _destroyed;

        public virtual string name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// True while the object exists and has not been destroyed.
        /// </summary>
        public static implicit operator bool(Object o)
        {
            return !ReferenceEquals(o, null) && !o._destroyed;
        }

        /// <summary>
        /// Removes a component, or a game object with all its components and children, sending
        /// OnDestroy to each behaviour removed.
        /// </summary>
        public static void Destroy(Object o)
        {
            if (o is GameObject gameObject)
            {
                foreach (Transform child in gameObject.transform.children.ToArray())
                    Destroy(child.gameObject);
                foreach (Component component in gameObject.components.ToArray())
                    Destroy(component);
                EngineLoop.gameObjects.Remove(gameObject);
            }
            else if (o is Component component)
            {
                component.gameObject.components.Remove(component);
                EngineLoop.coroutines.RemoveAll(c => c.owner == component);
                EngineLoop.SendMessage(component, "OnDestroy");
            }
            o._destroyed = true;
        }
    }
}
