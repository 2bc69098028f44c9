/*
 * Wraps one serial connection for the console window. Connect opens the port at 8 data bits, no
 * parity, one stop bit, no handshake and RTS raised. A DataReceived handler then appends incoming
 * text to a shared buffer under a lock, and ReadBuffer takes and empties that buffer. Write sends
 * text, Disconnect closes the port, and the properties supply the port names and baud-rate
 * choices.
 */
using System;
using System.Text;
using System.IO.Ports;
using System.Linq;
using System.Web;
using Sentry;

namespace ConsoleSerial
{
    internal class ConsoleSerial: IDisposable
    {
        private SerialPort serialPort;
        private string portName;
        /// <summary>
        /// Baud rate offered first, which is also the last entry of the list below.
        /// </summary>
        private int OurDefaultBaudRate = 2000000;
        private int[] baudRateAvailableList = {
            300, 600, 750, 1200, 2400, 4800, 9600, 19200, 31250, 38400, 57600, 
            74880, 115200, 230400, 250000, 460800, 500000, 921600, 1000000, 2000000
        };

        void create_connection(String PortName, int BaudRate)
        {
            serialPort = new SerialPort(PortName, BaudRate);
            // Reads or writes that wait longer than 500 ms throw a TimeoutException.
            serialPort.ReadTimeout = 500;
            serialPort.WriteTimeout = 500;
            serialPort.Parity = Parity.None;
            serialPort.StopBits = StopBits.One;
            serialPort.DataBits = 8;
            serialPort.Handshake = Handshake.None;
            serialPort.RtsEnable = true;
            // The handler runs on a secondary thread, not the UI thread, which is why the buffer
            // needs a lock.
            serialPort.DataReceived += new SerialDataReceivedEventHandler(DataReceivedHandler);
            try
            {
                serialPort.Open();
            }
            catch (Exception e)
            {
                // Failures to open, such as a busy or missing port, are reported to Sentry and
                // then rethrown to the caller.
                SentrySdk.CaptureException(e);
                throw;
            }
        }

        StringBuilder buffer = new StringBuilder();
        /// <summary>
        /// Guards buffer, which the receive thread appends to while ReadBuffer swaps it out.
        /// </summary>
        private readonly object bufferLock = new object();

        internal string Read()
        {
            // Returns an empty string, not null, when nothing is waiting.
            if (serialPort.BytesToRead > 0)
            {
                return serialPort.ReadExisting();
            }
            return "";
        }

        internal void Write(string message)
        {
            serialPort.Write(message);
        }

        internal string[] PortsAvailable
        {
            get
            {
                return SerialPort.GetPortNames();
            }
        }

        internal int[] BaudRatesAvailable
        {
            get
            {
                return baudRateAvailableList;
            }
        }

        internal int DefaultBaudRate
        {
            get
            {
                return OurDefaultBaudRate;
            }
        }
        internal void Disconnect()
        {
            if (serialPort != null)
            {
                serialPort.Close();
                // Clearing the field makes a second Disconnect do nothing.
                serialPort = null;
            }
        }

        internal void Connect(string PortName, int BaudRate)
        {
            create_connection(PortName, BaudRate);
        }

        private void DataReceivedHandler(object sender, SerialDataReceivedEventArgs e)
        {
            SerialPort sp = (SerialPort)sender;
            if (sp != null)
            {
                string s = sp.ReadExisting();
                lock (bufferLock)
                {
                    buffer.Append(s);
                }
            }

        }

        public string ReadBuffer()
        {
            lock (bufferLock)
            {
                string s = buffer.ToString();
                // Swapping the builder inside the lock hands each received chunk to exactly one
                // caller, and text arriving later goes into the new builder.
                buffer = new StringBuilder();
                return s;
            }
        }

        public void Dispose()
        {
            // Reset the receive buffer
            lock (bufferLock)
            {
                buffer = new StringBuilder();
            }
        }
    }
}
