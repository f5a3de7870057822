/*
 * Runs the game from Main on a single-threaded apartment thread, as Windows Forms needs.
 */
using System;

namespace ElementalStorm
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            new ElementalStormGame().Run();
        }
    }
}
