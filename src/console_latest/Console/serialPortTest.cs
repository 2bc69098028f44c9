/*
 * Opens a fixed port at 921600 baud with the same framing settings as the console connection. It
 * then keeps the calling thread looping while the DataReceived handler drains incoming bytes on a
 * separate thread.
 */
using System;
using System.IO.Ports;
using System.Web;

namespace ConsoleSerial
{
    internal class serialPortTest
    {
        public void create()
        {
            SerialPort serialPort;
            serialPort = new SerialPort("COM13");
            serialPort.BaudRate = 921600;
            serialPort.Parity = Parity.None;
            serialPort.StopBits = StopBits.One;
            serialPort.DataBits = 8;
            serialPort.Handshake = Handshake.None;
            serialPort.RtsEnable = true;
            serialPort.DataReceived += new SerialDataReceivedEventHandler(DataReceivedHandler);

            serialPort.Open();

            // The loop has no exit, so create never returns.
            while (true)
            {
                Console.WriteLine();
            }
        }

        private static void DataReceivedHandler(object sender, SerialDataReceivedEventArgs e)
        {
            SerialPort sp = (SerialPort)sender;
            string data = sp.ReadExisting();
        }
    }
}
