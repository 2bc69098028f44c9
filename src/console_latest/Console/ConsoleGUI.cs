/*
 * A Windows Forms front end for a serial link. The top bar picks a port and baud rate, Connect
 * opens the link through one ConsoleSerial instance, and a 50 ms timer then appends received text
 * to the output box. The timer's Enabled flag is the only record of whether the link is open, and
 * both the connect toggle and Send check it.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace ConsoleSerial
{
    internal class ConsoleGUI : Form
    {
        private ConsoleSerial consoleSerial = new ConsoleSerial();
        /// <summary>
        /// Left editable so that a port path missing from the list can be typed in, as the tests do
        /// with a pseudo-terminal link.
        /// </summary>
        internal ComboBox portBox = new ComboBox();
        internal ComboBox baudBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        internal Button connectButton = new Button { Text = "Connect" };
        internal TextBox outputBox = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, Dock = DockStyle.Fill };
        internal TextBox inputBox = new TextBox { Width = 300 };
        internal Button sendButton = new Button { Text = "Send" };
        /// <summary>
        /// A Forms timer ticks on the UI thread, so ReadTick can append to outputBox directly.
        /// </summary>
        private Timer readTimer = new Timer { Interval = 50 };

        public ConsoleGUI()
        {
            Text = "ConsoleSerial";
            portBox.Items.AddRange(consoleSerial.PortsAvailable);
            baudBox.Items.AddRange(consoleSerial.BaudRatesAvailable.Cast<object>().ToArray());
            baudBox.SelectedItem = consoleSerial.DefaultBaudRate;
            FlowLayoutPanel bar = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
            bar.Controls.AddRange(new Control[] { portBox, baudBox, connectButton, inputBox, sendButton });
            Controls.Add(outputBox);
            Controls.Add(bar);
            // Pressing Enter on the form sends the input line.
            AcceptButton = sendButton;
            connectButton.Click += ConnectClick;
            sendButton.Click += SendClick;
            readTimer.Tick += ReadTick;
            FormClosed += (sender, e) =>
            {
                consoleSerial.Disconnect();
                consoleSerial.Dispose();
            };
        }

        private void ConnectClick(object sender, EventArgs e)
        {
            if (readTimer.Enabled)
            {
                Disconnect();
                return;
            }
            // If Connect throws, the exception text goes to the output box and the timer stays
            // off, so the form stays disconnected.
            try
            {
                consoleSerial.Connect(portBox.Text, (int)baudBox.SelectedItem);
            }
            catch (Exception ex)
            {
                outputBox.AppendText(ex.Message + Environment.NewLine);
                return;
            }
            connectButton.Text = "Disconnect";
            readTimer.Start();
        }

        private void Disconnect()
        {
            // The timer is stopped before the port is closed so that no tick reads after the
            // disconnect.
            readTimer.Stop();
            consoleSerial.Disconnect();
            connectButton.Text = "Connect";
        }

        private void ReadTick(object sender, EventArgs e)
        {
            outputBox.AppendText(consoleSerial.ReadBuffer() + consoleSerial.Read());
        }

        private void SendClick(object sender, EventArgs e)
        {
            if (readTimer.Enabled)
            {
                // Each send ends with a newline, so typing "hi" writes "hi\n". Clicks while
                // disconnected do nothing.
                consoleSerial.Write(inputBox.Text + "\n");
                inputBox.Clear();
            }
        }
    }
}
