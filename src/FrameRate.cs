using System;
using System.Drawing;

namespace ElementalStorm
{
    /// <summary>
    /// Text showing the number of frames drawn in the last second, toward the bottom of the window.
    /// </summary>
    public class FrameRate : Text2D
    {
        // Member vars
        private int m_Frames;
        private int m_SecondStart = Environment.TickCount;

        // Constructor
        public FrameRate(Font font)
            : base(font)
        {
            Position = new Point(10, Game.Resolution.Height - 30);
        }

        // Runs once a frame
        public override void Update()
        {
            m_Frames++;
            if (Environment.TickCount - m_SecondStart >= 1000)
            {
                Text = m_Frames.ToString() + " fps";
                m_Frames = 0;
                m_SecondStart = Environment.TickCount;
            }
        }
    }
}
