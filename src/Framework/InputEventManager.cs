/*
 * Keeps one combined delegate per input event kind in a static map and lets any code add, remove
 * and fire handlers for that kind. Every operation locks the same map, and broadcasting runs the
 * handlers while that lock is held.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Framework
{
    public class InputEventManager
    {
        /// <summary>
        /// Handlers get the touches passed to BroadcastEvent, which are null when the caller omits
        /// them.
        /// </summary>
        public delegate void EventHandler(Touch[] touches);

        static Dictionary<InputEventEnum, EventHandler> allUsualEventMap = new Dictionary<InputEventEnum, EventHandler>();
        static Dictionary<object, Dictionary<InputEventEnum, EventHandler>> allUsualObjectEventMap = new Dictionary<object, Dictionary<InputEventEnum, EventHandler>>();

        public static void RegisterEvent(InputEventEnum InputEventEnum, EventHandler handler)
        {
            lock (allUsualEventMap)
            {
                if (allUsualEventMap.TryGetValue(InputEventEnum, out EventHandler currentEvent))
                {
                    // Delegates are immutable, so += builds a new delegate that must be written
                    // back into the map; adding the same handler twice makes it run twice.
                    currentEvent += handler;
                    allUsualEventMap[InputEventEnum] = currentEvent;
                }
                else
                {
                    allUsualEventMap[InputEventEnum] = handler;
                }
            }
        }

        public static void UnregisterEvent(InputEventEnum InputEventEnum, EventHandler handler)
        {
            lock (allUsualEventMap)
            {
                if (allUsualEventMap.TryGetValue(InputEventEnum, out EventHandler currentEvent))
                {
                    currentEvent -= handler;
                    // Removing the last handler leaves null, and the key is then dropped; removing
                    // a handler that was never added leaves the chain unchanged.
                    if (currentEvent == null)
                    {
                        allUsualEventMap.Remove(InputEventEnum);
                    }
                    else
                    {
                        allUsualEventMap[InputEventEnum] = currentEvent;
                    }
                }
            }
        }

        public static void BroadcastEvent(InputEventEnum InputEventEnum, Touch[] touches = null)
        {
            lock (allUsualEventMap)
            {
                if (allUsualEventMap.TryGetValue(InputEventEnum, out EventHandler currentTouchEvent))
                {
                    // Handlers run in registration order, and one that throws stops the rest. The
                    // lock is reentrant, so a handler may register or unregister on the same
                    // thread, and the change takes effect from the next broadcast.
                    currentTouchEvent?.Invoke(touches);
                }
            }
        }
    }
}
