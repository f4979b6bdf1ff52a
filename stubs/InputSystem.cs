/*
 * Stands in for Unity's Input System package: actions bound to a control, enabled and disabled
 * by the scripts, and a device's side (InputSystem.Send) that hands a control's new value to the
 * enabled actions bound to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.InputSystem
{
    public class InputAction
    {
        internal static readonly List<InputAction> all = new List<InputAction>();

        private readonly string binding;
        private bool enabled;

        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        public InputAction(string name, string binding)
        {
            this.binding = binding;
            all.Add(this);
        }

        public void Enable()
        {
            enabled = true;
        }

        public void Disable()
        {
            enabled = false;
        }

        /// <summary>
        /// A value other than zero performs the action (a press, a stick moved); zero cancels it.
        /// </summary>
        internal static void Trigger<T>(string control, T value) where T : struct
        {
            foreach (InputAction action in all.Where(a => a.enabled && a.binding == control).ToList())
            {
                (value.Equals(default(T)) ? action.canceled : action.performed)?.Invoke(new CallbackContext(value));
            }
        }

        public struct CallbackContext
        {
            private readonly object value;

            internal CallbackContext(object value)
            {
                this.value = value;
            }

            public TValue ReadValue<TValue>() where TValue : struct
            {
                return (TValue)value;
            }
        }
    }

    public static class InputSystem
    {
        /// <summary>
        /// What a device does when a control changes: a button sends 1f and 0f, a stick its
        /// Vector2.
        /// </summary>
        public static void Send<T>(string control, T value) where T : struct
        {
            InputAction.Trigger(control, value);
        }
    }
}
