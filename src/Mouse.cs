/*
 * Reads the DirectInput mouse once per frame and turns each button into a one-frame click. Update,
 * called by RunFrame, compares each button with the previous frame. The buttons array is true only
 * on the frame a button goes down, and buttons_prev keeps the raw state for the next comparison.
 */
using System.Windows.Forms;
using System.Drawing;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using Microsoft.DirectX.DirectInput;
using Microsoft.DirectX.DirectSound;

namespace ElementalStorm
{
    // The class
    public sealed class Mouse
    {
        public enum DIWheelDirections
        {
            Up,
            Down,
            Idle
        }
        public enum DIMouseButtons
        {
            Left,
            Right,
            Wheel
        }
        public enum DIMouseClicked
        {
            False,
        }

        // Member vars
        private static bool[] buttons = new bool[3];
        private static bool[] buttons_prev = new bool[3];

        // Queries
        public static bool IsClicked(DIMouseButtons key)
        {
            return buttons[(int)key];
        }
        public static Point GetPosition()
        {
            // Screen coordinates of the cursor, unlike GetX and GetY, which read the DirectInput
            // state.
            return System.Windows.Forms.Cursor.Position;
        }
        public static int GetX()
        {
            return Game.DIMouse.CurrentMouseState.X;
        }
        public static int GetY()
        {
            return Game.DIMouse.CurrentMouseState.Y;
        }

        // Updating
        public static void Update()
        {
            MouseState state = Game.DIMouse.CurrentMouseState;
            byte[] pressedButtons = state.GetMouseButtons();
            int i;
            for (i = (int)DIMouseButtons.Left; i <= (int)DIMouseButtons.Wheel; i++)
            {
                // A nonzero byte means the button is down. Held over frames 1 to 3, IsClicked
                // gives true, false, false.
                if (pressedButtons[i] == 0)
                {
                    buttons[i] = false;
                }
                else
                {
                    if (!buttons_prev[i])
                    {
                        buttons[i] = true;
                    }
                    else
                    {
                        buttons[i] = false;
                    }
                }
                buttons_prev[i] = pressedButtons[i] != 0;
            }
        }

        // We don't want to instantiate the class
        private Mouse()
        {
        }
    }
}
