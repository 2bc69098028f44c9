/*
 * xUnit tests that drive ConsoleGUI through its internal controls. The round-trip test starts
 * socat to join two pseudo-terminals. It gives one path to the form's port box and reads and
 * writes the other end as the device. The second test clicks Connect with no port and checks that
 * the error is shown and the button keeps its label.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;

namespace ConsoleSerial
{
    public class ConsoleGUITests
    {
        /// <summary>
        /// Polls up to 100 times at 20 ms each, about two seconds, and pumps Windows messages so
        /// the form's read timer can tick. It returns silently on timeout and leaves the failure to
        /// the asserts that follow.
        /// </summary>
        private static void Until(Func<bool> done)
        {
            for (int i = 0; i < 100 && !done(); i++)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        [Fact]
        public void RoundTripAtDefaultBaudRate()
        {
            string near = Path.GetTempPath() + "ttyV0", far = Path.GetTempPath() + "ttyV1";
            Process socat = Process.Start("socat", $"pty,raw,echo=0,link={near} pty,raw,echo=0,link={far}");
            try
            {
                // socat creates the links asynchronously, so the test waits until both exist
                // before connecting.
                Until(() => File.Exists(near) && File.Exists(far));
                ConsoleGUI gui = new ConsoleGUI();
                gui.Show();
                Assert.Equal(new ConsoleSerial().BaudRatesAvailable, gui.baudBox.Items.Cast<int>());
                Assert.Equal(new ConsoleSerial().DefaultBaudRate, gui.baudBox.SelectedItem);
                gui.portBox.Text = near;
                gui.connectButton.PerformClick();
                using (FileStream device = new FileStream(far, FileMode.Open))
                {
                    device.Write(Encoding.ASCII.GetBytes("hello"), 0, 5);
                    device.Flush();
                    Until(() => gui.outputBox.Text != "");
                    Assert.Equal("hello", gui.outputBox.Text);
                    string sent = "";
                    // Reads on a background task because ReadByte blocks. Three bytes is the
                    // length of "hi\n".
                    Task reading = Task.Run(() =>
                    {
                        while (sent.Length < 3)
                        {
                            sent += (char)device.ReadByte();
                        }
                    });
                    gui.inputBox.Text = "hi";
                    gui.sendButton.PerformClick();
                    // Fails the test instead of hanging if the sent line does not reach the far
                    // end within five seconds.
                    Assert.True(reading.Wait(5000));
                    Assert.Equal("hi\n", sent);
                }
                // A second click while connected disconnects and resets the label.
                gui.connectButton.PerformClick();
                Assert.Equal("Connect", gui.connectButton.Text);
                gui.Close();
            }
            finally
            {
                // Kills socat even when an assert fails, so the pseudo-terminals do not outlive
                // the test.
                socat.Kill();
            }
        }

        [Fact]
        public void ConnectWithNoPortShowsWhyOpenFailed()
        {
            ConsoleGUI gui = new ConsoleGUI();
            gui.Show();
            gui.connectButton.PerformClick();
            Assert.Equal("Connect", gui.connectButton.Text);
            Assert.Contains("No such file", gui.outputBox.Text);
            gui.Close();
        }
    }
}
