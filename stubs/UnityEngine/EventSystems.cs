// Stand-in for Unity's UnityEngine.EventSystems (EventSystem, pointer events and handlers; no raycasting).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }

    public interface IPointerEnterHandler : IEventSystemHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler : IEventSystemHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive()
        {
            return isActiveAndEnabled;
        }
    }

    public class BaseEventData
    {
        /// <summary>
        /// The event system argument is ignored, whereas Unity keeps it on the event data.
        /// </summary>
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public int pointerId { get; set; }
        public Vector2 position { get; set; }
        public GameObject pointerEnter { get; set; }
        public GameObject pointerPress { get; set; }
    }

    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> systems = new List<EventSystem>();
        private static GameObject pointerOver;

        public static EventSystem current
        {
            get { return systems.Count > 0 ? systems[systems.Count - 1] : null; }
        }

        private void OnEnable()
        {
            systems.Remove(this);
            systems.Add(this);
        }

        private void OnDisable()
        {
            systems.Remove(this);
        }

        // True while a host tap is over a UI object (no raycasts are made).
        public bool IsPointerOverGameObject()
        {
            return pointerOver != null;
        }

        // Host hook: a finger taps the UI object target (enter, down, up, click, exit), as the input module does.
        // Returns false when no EventSystem is enabled or the target cannot receive the tap.
        public static bool Tap(GameObject target)
        {
            EventSystem system = current;
            if (system == null || target == null || !target.activeInHierarchy || !BlocksRaycasts(target.transform))
            {
                return false;
            }
            PointerEventData data = new PointerEventData(system) { pointerId = 0, pointerEnter = target };
            List<GameObject> path = new List<GameObject>();
            for (Transform t = target.transform; t != null; t = t.parent)
            {
                path.Add(t.gameObject);
            }
            pointerOver = target;
            try
            {
                foreach (GameObject go in path)
                {
                    Execute<IPointerEnterHandler>(go, h => h.OnPointerEnter(data));
                }
                GameObject press = ExecuteHierarchy<IPointerDownHandler>(path, h => h.OnPointerDown(data));
                GameObject clickHandler = FindHandler<IPointerClickHandler>(path);
                data.pointerPress = press ?? clickHandler;
                if (data.pointerPress != null)
                {
                    Execute<IPointerUpHandler>(data.pointerPress, h => h.OnPointerUp(data));
                    if (data.pointerPress == clickHandler)
                    {
                        Execute<IPointerClickHandler>(clickHandler, h => h.OnPointerClick(data));
                    }
                }
                foreach (GameObject go in path)
                {
                    Execute<IPointerExitHandler>(go, h => h.OnPointerExit(data));
                }
            }
            finally
            {
                pointerOver = null;
            }
            return true;
        }

        private static PointerEventData held;
        private static List<GameObject> heldPath;

        private static List<GameObject> PathOf(GameObject target)
        {
            var path = new List<GameObject>();
            for (Transform t = target.transform; t != null; t = t.parent)
            {
                path.Add(t.gameObject);
            }
            return path;
        }

        // Host hook: a finger presses the UI object target (enter, down) and stays down until Release.
        public static bool Press(GameObject target)
        {
            EventSystem system = current;
            if (system == null || target == null || !target.activeInHierarchy || !BlocksRaycasts(target.transform))
            {
                return false;
            }
            // Only enter and down events are sent here, while Unity's input module also raises
            // potential-drag and selection events on press.
            held = new PointerEventData(system) { pointerId = 0, pointerEnter = target };
            heldPath = PathOf(target);
            pointerOver = target;
            foreach (GameObject go in heldPath)
            {
                Execute<IPointerEnterHandler>(go, h => h.OnPointerEnter(held));
            }
            held.pointerPress = ExecuteHierarchy<IPointerDownHandler>(heldPath, h => h.OnPointerDown(held)) ?? FindHandler<IPointerClickHandler>(heldPath);
            return true;
        }

        // Host hook: the pressed finger slides onto over (when given) and lifts: up on the pressed object, and a click
        // when it lifts over that object or one of its children.
        public static void Release(GameObject over)
        {
            PointerEventData data = held;
            List<GameObject> path = heldPath;
            held = null;
            if (data == null)
            {
                return;
            }
            try
            {
                if (over != null && over != data.pointerEnter)
                {
                    List<GameObject> next = PathOf(over);
                    foreach (GameObject go in path.Where(g => !next.Contains(g)))
                    {
                        Execute<IPointerExitHandler>(go, h => h.OnPointerExit(data));
                    }
                    foreach (GameObject go in next.Where(g => !path.Contains(g)))
                    {
                        Execute<IPointerEnterHandler>(go, h => h.OnPointerEnter(data));
                    }
                    data.pointerEnter = pointerOver = over;
                    path = next;
                }
                if (data.pointerPress != null)
                {
                    Execute<IPointerUpHandler>(data.pointerPress, h => h.OnPointerUp(data));
                    if (FindHandler<IPointerClickHandler>(path) == data.pointerPress)
                    {
                        Execute<IPointerClickHandler>(data.pointerPress, h => h.OnPointerClick(data));
                    }
                }
                foreach (GameObject go in path)
                {
                    Execute<IPointerExitHandler>(go, h => h.OnPointerExit(data));
                }
            }
            finally
            {
                pointerOver = null;
            }
        }

        /// <summary>
        /// Only CanvasGroup settings on the target and its parents decide whether it can be hit.
        /// Screen position, objects in front of it and Graphic raycast targets are never checked,
        /// although Unity's raycasters check them.
        /// </summary>
        private static bool BlocksRaycasts(Transform t)
        {
            for (; t != null; t = t.parent)
            {
                foreach (CanvasGroup group in t.GetComponents<CanvasGroup>())
                {
                    if (!group.enabled)
                    {
                        continue;
                    }
                    if (!group.blocksRaycasts)
                    {
                        return false;
                    }
                    if (group.ignoreParentGroups)
                    {
                        return true;
                    }
                }
            }
            return true;
        }

        private static bool Execute<T>(GameObject go, System.Action<T> call) where T : class, IEventSystemHandler
        {
            bool handled = false;
            if (go == null || !go.activeInHierarchy)
            {
                return false;
            }
            foreach (Component c in go.GetComponents<Component>())
            {
                T handler = c as T;
                Behaviour b = c as Behaviour;
                if (handler != null && (b == null || b.isActiveAndEnabled))
                {
                    call(handler);
                    handled = true;
                }
            }
            return handled;
        }

        private static GameObject ExecuteHierarchy<T>(List<GameObject> path, System.Action<T> call) where T : class, IEventSystemHandler
        {
            GameObject go = FindHandler<T>(path);
            if (go != null)
            {
                Execute(go, call);
            }
            return go;
        }

        private static GameObject FindHandler<T>(List<GameObject> path) where T : class, IEventSystemHandler
        {
            foreach (GameObject go in path)
            {
                if (go == null || !go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in go.GetComponents<Component>())
                {
                    Behaviour b = c as Behaviour;
                    if (c is T && (b == null || b.isActiveAndEnabled))
                    {
                        return go;
                    }
                }
            }
            return null;
        }
    }
}
