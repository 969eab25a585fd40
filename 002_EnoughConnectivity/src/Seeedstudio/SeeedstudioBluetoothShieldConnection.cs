using System;
using System.Text;
using System.IO.Ports;
using System.Threading;

namespace Enough.Connectivity.Seeedstudio
{
    /// <summary>
    /// Creates a connectin via the Seeedstudio Bluetooth Shiled v2.0
    /// </summary>
    public class SeeedstudioBluetoothShieldConnection : IBinaryConnection
    {
        /// <summary>
        /// Static, so every instance shares one port and one initialized flag; a second Initialize
        /// replaces the port used by all of them.
        /// </summary>
        private static SerialPort _serial;

        private static bool _isInitialized;

        private BinaryConnectionStringReceived _onStringReceived;
        public BinaryConnectionStringReceived OnStringReceived
        {
            get { return _onStringReceived; }
            set { _onStringReceived = value; }
        }

        private BinaryConnectionDataReceived _onDataReceived;
        public BinaryConnectionDataReceived OnDataReceived
        {
            get { return _onDataReceived; }
            set { _onDataReceived = value; }
        }

        /// <summary>
        /// Initializes the shield
        /// </summary>
        /// <param name="serialPortname">the serial port to use: COM1 for pins 0+1, COM2 for pins 2+3</param>
        /// <param name="bluetoothName">the bluetooth name</param>
        /// <param name="isMaster">if the device should act a master</param>
        /// <param name="allowPairedDevices">if not paired devices should be allowed to connect, using the PIN is needed then</param>
        /// <param name="allowAutoConnection">if the last device should automatically be reconnected</param>
        /// <param name="allowInquire">if inquire should be allowed</param>
        /// <param name="pinCode">the standard pinCode of the PC is 1234</param>
        public void Initialize(string serialPortname = "COM2", string bluetoothName = "SeeedBTSlave", bool isMaster = false, bool allowPairedDevices = true, bool allowAutoConnection = false, bool allowInquire = true, string pinCode = null)
        {
            _serial = new SerialPort(serialPortname, 38400, Parity.None, 8, StopBits.One);
            _serial.Open();
            // The handler is attached before the setup commands are sent, so the module's replies
            // are read and dropped while _isInitialized is still false.
            _serial.DataReceived += serial_DataReceived;

            // Set Bluetooth module as master or slave
            char mode = isMaster ? '1' : '0';
            this.SendString("\r\n+STWMOD=" + mode + "\r\n");

            // Set Bluetooth name
            this.SendString("\r\n+STNA=" + bluetoothName + "\r\n");

            // Permit paired devices to connect
            mode = allowPairedDevices ? '1' : '0';
            this.SendString("\r\n+STOAUT=" + mode + "\r\n");

            // Set auto-connection
            mode = allowAutoConnection ? '1' : '0';
            this.SendString("\r\n+STAUTO=" + mode + "\r\n");

            // Setting Bluetooth password
            if (pinCode != null)
            {
                this.SendString("\r\n+STPIN=" + pinCode + "\r\n");
            }
            // Pause before the inquiry command so the earlier settings are taken first; each pause
            // blocks the calling thread for two seconds.
            Thread.Sleep(2000);
            mode = allowInquire ? '1' : '0';
            this.SendString("\r\n+INQ=" + mode + "\r\n");
            Thread.Sleep(2000);

            // Set only after both pauses, so handlers never see any reply to the setup commands.
            _isInitialized = true;
        }

        public void SendData(byte[] data)
        {
            _serial.Write(data, 0, data.Length);
        }

        void serial_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            byte[] buffer = null;
            var bufferSize = 0;
            var totalRead = 0;
            while (_serial.BytesToRead > 0)
            {
                var bytesToRead = _serial.BytesToRead;
                var currentBuffer = new byte[bytesToRead];
                var bytesRead = _serial.Read(currentBuffer, 0, bytesToRead);
                totalRead += bytesRead;
                if (buffer == null)
                {
                    buffer = currentBuffer;
                    bufferSize = totalRead;
                }
                else
                {
                    var newBuffer = new byte[totalRead];
                    // Copies the bytes gathered so far, then appends the new chunk at offset
                    // bufferSize, which equals totalRead - bytesRead.
                    Array.Copy(buffer, newBuffer, totalRead - bytesRead);
                    Array.Copy(currentBuffer, 0, newBuffer, bufferSize, bytesRead);
                    buffer = newBuffer;
                    bufferSize += bytesRead;
                }
                if (_isInitialized)
                {
                    // Short wait so bytes still arriving on the line join this read instead of
                    // starting another event.
                    Thread.Sleep(5);
                }
            }
            if (!_isInitialized || totalRead == 0)
            {
                return; // = OK
            }

            // Each byte becomes one char, so only ASCII text comes through intact; multi-byte
            // UTF-8 is split into separate chars.
            var chars = new char[totalRead];
            for (var i = 0; i < totalRead; i++)
            {
                chars[i] = (char)buffer[i];
            }
            var answerText = new string(chars);
            // There might be multiple lines, each one is delivered on its own:
            var lines = answerText.Split(new[] { '\r', '\n' });
            foreach (var line in lines)
            {
                // Lines of zero or one character are dropped.
                if (line.Length > 1)
                {
                    // Lines starting with '+' and "CONNECT:OK" are module status replies, not peer
                    // data.
                    if (line[0] == '+' || "CONNECT:OK".Equals(line))
                    {
                        continue;
                    }
                    if (_onStringReceived != null)
                    {
                        _onStringReceived(this, line);
                    }
                    if (_onDataReceived != null)
                    {
                        // Handlers get the line re-encoded as UTF-8 without its line break, not
                        // the raw bytes.
                        _onDataReceived(this, Encoding.UTF8.GetBytes(line));
                    }
                }
            }
        }


    }
}
