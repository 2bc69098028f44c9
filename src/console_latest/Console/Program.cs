/*
 * Runs the ConsoleGUI window as the application's main form on an STA thread.
 */
using System;
using System.IO.Ports;
using System.Windows.Forms;

namespace ConsoleSerial
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new ConsoleGUI());
        }

    }
}
