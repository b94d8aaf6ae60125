// Stand-in for UnityEngine.EventSystems' EventSystem (the Unity engine is not available here); see README.
// There is no UI raycast: the host names the object a finger lands on (Click), and sets PointerOverUI.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> s_EventSystems = new List<EventSystem>();

        static EventSystem()
        {
            Engine.Resetting += () => s_EventSystems.Clear();
        }

        public static EventSystem current
        {
            get { return s_EventSystems.Count > 0 ? s_EventSystems[0] : null; }
        }

        // What IsPointerOverGameObject answers, for every pointer.
        public bool PointerOverUI { get; set; }

        public bool IsPointerOverGameObject()
        {
            return PointerOverUI;
        }

        public bool IsPointerOverGameObject(int pointerId)
        {
            return PointerOverUI;
        }

        protected override void OnEnable()
        {
            s_EventSystems.Add(this);
        }

        protected override void OnDisable()
        {
            s_EventSystems.Remove(this);
        }

        // A press and release on target, at its screen point through the main camera (else the screen centre).
        public void Click(GameObject target)
        {
            Camera camera = Camera.main;
            Click(target, camera != null ? (Vector2)camera.WorldToScreenPoint(target.transform.position)
                : new Vector2(Screen.width / 2f, Screen.height / 2f));
        }

        // As the input module does for a raycast hit on target: pointer down to the nearest down handler up the
        // hierarchy, pointer up to that object (or to the click handler if none took the down), then click to the
        // nearest click handler. Nothing is hit when target is inactive or a CanvasGroup over it blocks raycasts.
        public void Click(GameObject target, Vector2 position)
        {
            if (!target.activeInHierarchy)
                return;
            for (Transform t = target.transform; t != null; t = t.parent)
            {
                CanvasGroup group = t.GetComponent<CanvasGroup>();
                if (group != null && group.enabled && !group.blocksRaycasts)
                    return;
            }

            PointerEventData data = new PointerEventData(this) { pointerId = 0, position = position };
            GameObject pressed = GetEventHandler<IPointerDownHandler>(target);
            Execute<IPointerDownHandler>(pressed, h => h.OnPointerDown(data));
            GameObject clicked = GetEventHandler<IPointerClickHandler>(target);
            Execute<IPointerUpHandler>(pressed != null ? pressed : clicked, h => h.OnPointerUp(data));
            if (clicked != null && clicked == GetEventHandler<IPointerClickHandler>(target))
                Execute<IPointerClickHandler>(clicked, h => h.OnPointerClick(data));
        }

        private static GameObject GetEventHandler<T>(GameObject target)
        {
            for (Transform t = target.transform; t != null; t = t.parent)
            {
                if (Handlers<T>(t.gameObject).Count > 0)
                    return t.gameObject;
            }
            return null;
        }

        // Every handler on the object gets the event; an exception is logged and the others still run (as in Unity).
        private static void Execute<T>(GameObject go, Action<T> send)
        {
            if (go == null)
                return;
            foreach (T handler in Handlers<T>(go))
            {
                try
                {
                    send(handler);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        // Components that take events: those implementing T, if a Behaviour then active and enabled.
        private static List<T> Handlers<T>(GameObject go)
        {
            List<T> handlers = new List<T>();
            foreach (Component component in go.GetComponents<Component>())
            {
                if (component is T handler && (!(component is Behaviour behaviour) || behaviour.isActiveAndEnabled))
                    handlers.Add(handler);
            }
            return handlers;
        }
    }
}
