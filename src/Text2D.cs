/*
 * A line of text drawn with a Direct3D font at a window position. Game calls InternalUpdate and
 * then Render each frame for every text handed to Game.Add. InternalUpdate runs the overridable
 * Update only while Active, and Render draws only while Visible, so a text can be frozen and
 * hidden separately.
 */
using System.Drawing;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace ElementalStorm
{
    public class Text2D
    {
          // Member vars
        private System.Drawing.Point m_Position;
        private Font m_Font;
        private string m_Text = "";
        private Color m_Color = Color.Black;
        private bool m_Visible = true;
        private bool m_Active = true;

        // Constructor
        public Text2D(Font font)
        {
            // Text2D never disposes the font it is given.
            m_Font = font;
        }

        // Member access
        public System.Drawing.Point Position
        {
            get { return m_Position; }
            set { m_Position = value; }
        }
        public Color Color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }
        public string Text
        {
            get { return m_Text; }
            set { m_Text = value; }
        }
        public bool Visible
        {
            get { return m_Visible; }
            set { m_Visible = value; }
        }
        public bool Active
        {
            get { return m_Active; }
            set { m_Active = value; }
        }

        // Used to render the text
        public void Render()
        {
            if (m_Visible)
            {
                // Draw takes the string, x, y and colour. The default colour is black, the same
                // colour RunFrame clears the screen to.
                m_Font.Draw(m_Text, m_Position.X, m_Position.Y, m_Color);
            }
        }

        // Used to update the text
        public void InternalUpdate()
        {
            if (!m_Active)
            {
                return;
            }
            Update();
        }

        // Used to update the text
        public virtual void Update()
        {
        }
    }
}
