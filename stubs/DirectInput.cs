// Stand-in for Managed DirectX's DirectInput, which cannot be had here. Instead of reading the
// keyboard and mouse hardware, a device listens to the key and mouse button events of the window
// it is bound to, and reads the mouse's motion from the screen position of the pointer.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Microsoft.DirectX.DirectInput
{
    // DirectInput's own key numbers, for the keys the game uses.
    public enum Key
    {
        Escape = 1,
        Q = 16,
        P = 25,
        Return = 28,
        Space = 57,
        UpArrow = 200,
        DownArrow = 208
    }

    [Flags]
    public enum CooperativeLevelFlags
    {
        NonExclusive = 2,
        Background = 8
    }

    public static class SystemGuid
    {
        public static readonly Guid Keyboard = Guid.NewGuid();
        public static readonly Guid Mouse = Guid.NewGuid();
    }

    public struct MouseState
    {
        private byte[] m_Buttons;

        internal MouseState(int x, int y, byte[] buttons)
        {
            X = x;
            Y = y;
            m_Buttons = buttons;
        }

        public int X { get; }
        public int Y { get; }

        // One byte a button (left, right, middle), non-zero while it is down.
        public byte[] GetMouseButtons()
        {
            return m_Buttons;
        }
    }

    public class Device
    {
        private static readonly Dictionary<Keys, Key> s_Keys = new Dictionary<Keys, Key>
        {
            { Keys.Escape, Key.Escape }, { Keys.Q, Key.Q }, { Keys.P, Key.P }, { Keys.Return, Key.Return },
            { Keys.Space, Key.Space }, { Keys.Up, Key.UpArrow }, { Keys.Down, Key.DownArrow }
        };
        private static readonly MouseButtons[] s_Buttons = { MouseButtons.Left, MouseButtons.Right, MouseButtons.Middle };

        private HashSet<Key> m_PressedKeys = new HashSet<Key>();
        private byte[] m_Buttons = new byte[s_Buttons.Length];
        private Point m_LastPosition = Control.MousePosition;

        public Device(Guid deviceGuid)
        {
        }

        public void SetCooperativeLevel(Control window, CooperativeLevelFlags flags)
        {
            // Arrow keys would otherwise be taken by the form as dialog keys.
            window.PreviewKeyDown += (sender, e) => e.IsInputKey = true;
            window.KeyDown += (sender, e) => SetKey(e.KeyCode, true);
            window.KeyUp += (sender, e) => SetKey(e.KeyCode, false);
            window.MouseDown += (sender, e) => SetButton(e.Button, 1);
            window.MouseUp += (sender, e) => SetButton(e.Button, 0);
        }

        public void Acquire()
        {
        }

        public Key[] GetPressedKeys()
        {
            return m_PressedKeys.ToArray();
        }

        // The motion since the last read.
        public MouseState CurrentMouseState
        {
            get
            {
                Point position = Control.MousePosition;
                MouseState state = new MouseState(position.X - m_LastPosition.X, position.Y - m_LastPosition.Y, (byte[])m_Buttons.Clone());
                m_LastPosition = position;
                return state;
            }
        }

        private void SetKey(Keys keyCode, bool pressed)
        {
            Key key;
            if (s_Keys.TryGetValue(keyCode, out key))
            {
                if (pressed)
                {
                    m_PressedKeys.Add(key);
                }
                else
                {
                    m_PressedKeys.Remove(key);
                }
            }
        }

        private void SetButton(MouseButtons button, byte state)
        {
            int index = Array.IndexOf(s_Buttons, button);
            if (index >= 0)
            {
                m_Buttons[index] = state;
            }
        }
    }
}
