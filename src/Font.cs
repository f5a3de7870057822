using System;
using System.Drawing;

namespace ElementalStorm
{
    /// <summary>
    /// Direct3D font on Game.Device; handed to Game.Add, it is disposed with its screen.
    /// </summary>
    public class Font : IDisposable
    {
        // Member vars
        private Microsoft.DirectX.Direct3D.Font m_Font;

        // Constructor
        public Font(string face, int size, FontStyle style)
        {
            m_Font = new Microsoft.DirectX.Direct3D.Font(Game.Device, new System.Drawing.Font(face, size, style));
        }

        // Methods
        public void Dispose()
        {
            m_Font.Dispose();
        }
        public void Draw(string text, int x, int y, Color color)
        {
            m_Font.DrawText(null, text, new Point(x, y), color);
        }
    }
}
