using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ElementalStorm.Tests
{
    /// <summary>
    /// Starts the game on its window and plays it as a person would: keys and mouse buttons arrive
    /// at the window, the mouse moves on the screen, and frames run one by one.
    /// </summary>
    static class Player
    {
        public static ElementalStormGame Game;
        public static Form Window;

        public static void Start()
        {
            // The countdown of a game left in a level would still change the screens.
            if (ElementalStormGame.PeriodicTimer != null)
            {
                ElementalStormGame.PeriodicTimer.Stop();
                Window.Close();
            }
            Game = new ElementalStormGame();
            // The test host runs from the SDK's folder: the resources stand beside the tests.
            string resources = AppDomain.CurrentDomain.BaseDirectory + @"\ElementalStormResources\";
            ElementalStorm.Game.PicturesPath = resources + @"Pictures\";
            ElementalStorm.Game.MusicPath = resources + @"Music\";
            ElementalStorm.Game.SoundPath = resources + @"Sounds\";
            Game.Start();
            Window = Application.OpenForms[Application.OpenForms.Count - 1];
        }

        public static void Level(ElementalStormGame.EGameState level)
        {
            Start();
            Game.ChangeStates(level);
            Frames(1);
        }

        public static void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                Assert.True(Game.RunFrame());
            }
        }

        /// <summary>
        /// Holds the key down for the given frames, then lets it go for one; false when the game
        /// loop ended meanwhile.
        /// </summary>
        public static bool Press(Keys key, int frames = 1)
        {
            bool running = true;
            Raise("OnKeyDown", new KeyEventArgs(key));
            for (int i = 0; i < frames && running; i++)
            {
                running = Game.RunFrame();
            }
            Raise("OnKeyUp", new KeyEventArgs(key));
            return running && Game.RunFrame();
        }

        public static void Click()
        {
            Button(true);
            Frames(1);
            Button(false);
            Frames(1);
        }

        public static void Button(bool down)
        {
            Point inWindow = Window.PointToClient(Control.MousePosition);
            MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, 1, inWindow.X, inWindow.Y, 0);
            Raise(down ? "OnMouseDown" : "OnMouseUp", e);
        }

        /// <summary>
        /// Puts the mouse on the centre of a cell of the player's board.
        /// </summary>
        public static void Hover(int index)
        {
            Point centre = ElementalStormGame.PlayerBoard.m_Cells[index].m_Sprite.Position;
            Cursor.Position = new Point(ElementalStorm.Game.Position.X + centre.X, ElementalStorm.Game.Position.Y + centre.Y);
        }

        private static void Raise(string handler, EventArgs e)
        {
            typeof(Control).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Window, new object[] { e });
        }
    }
}
