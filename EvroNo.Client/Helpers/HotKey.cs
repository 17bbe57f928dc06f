/*
 * Registers keyboard combinations with Windows system-wide and runs an action when one is pressed.
 * Every registered instance is kept in one static table keyed by its id; the first registration
 * hooks the thread's message filter, which looks up WM_HOTKEY messages by id in that table and
 * calls the matching action.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Input;
using System.Windows.Interop;

namespace EvroNo.Client.Helpers
{
    /// <summary>
    /// The modifier keys of a hot key, as RegisterHotKey takes them.
    /// </summary>
    [Flags]
    public enum KeyModifier
    {
        None = 0,
        Alt = 1,
        Ctrl = 2,
        Shift = 4,
        Win = 8
    }

    /// <summary>
    /// A system-wide hot key: Windows posts WM_HOTKEY to the registering thread, whose message
    /// loop hands it to the action.
    /// </summary>
    public class HotKey
    {
        private const int WmHotKey = 0x0312;
        private static readonly Dictionary<int, HotKey> HotKeys = new Dictionary<int, HotKey>();

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool RegisterHotKey(IntPtr hWnd, int id, uint fsModifiers, uint vk);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool UnregisterHotKey(IntPtr hWnd, int id);

        private readonly Action<HotKey> _action;
        private readonly int _id;
        private readonly int _virtualKey;
        private readonly KeyModifier _modifiers;

        public HotKey(Key key, KeyModifier modifiers, Action<HotKey> action, bool register)
        {
            _virtualKey = KeyInterop.VirtualKeyFromKey(key);
            _modifiers = modifiers;
            _action = action;
            // The id is unique for each key and modifier combination.
            _id = _virtualKey + ((int)modifiers * 0x10000);

            if (register)
                Register();
        }

        private bool Register()
        {
            lock (HotKeys)
            {
                if (HotKeys.Count == 0)
                    ComponentDispatcher.ThreadFilterMessage += ThreadFilterMessage;
                HotKeys[_id] = this;
            }
            // A null window makes Windows post WM_HOTKEY to this thread's queue, where
            // ThreadFilterMessage sees it.
            return RegisterHotKey(IntPtr.Zero, _id, (uint)_modifiers, (uint)_virtualKey);
        }

        public void Unregister()
        {
            lock (HotKeys)
            {
                // A key that was never registered, or is already removed, is left alone.
                if (!HotKeys.Remove(_id))
                    return;
            }
            UnregisterHotKey(IntPtr.Zero, _id);
        }

        private static void ThreadFilterMessage(ref MSG msg, ref bool handled)
        {
            if (handled || msg.message != WmHotKey)
                return;

            HotKey hotKey;
            lock (HotKeys)
            {
                // WM_HOTKEY's wParam carries the id given at registration.
                if (!HotKeys.TryGetValue((int)msg.wParam, out hotKey))
                    return;
            }
            hotKey._action?.Invoke(hotKey);
            // Marking it handled keeps the message from further processing.
            handled = true;
        }
    }
}
