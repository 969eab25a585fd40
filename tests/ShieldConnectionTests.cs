/*
 * Tests the Bluetooth shield connection against a socat pseudo-terminal pair, one end opened by
 * the connection and the other read and written through a SerialPort as the shield. One fixture is
 * shared by every test in the class, so all of them use the same connection and each replaces its
 * handlers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Text;
using System.Threading;
using Enough.Connectivity;
using Enough.Connectivity.Seeedstudio;
using Xunit;

namespace Tests
{
    /// <summary>
    /// A socat pseudo-terminal pair: the library opens one end, the other plays the shield.
    /// </summary>
    public sealed class ShieldFixture : IDisposable
    {
        private readonly string folder = Directory.CreateTempSubdirectory().FullName;
        private readonly Process socat;

        public readonly SeeedstudioBluetoothShieldConnection Connection = new SeeedstudioBluetoothShieldConnection();
        public readonly SerialPort Shield;
        public readonly string Setup;

        public ShieldFixture()
        {
            this.socat = Process.Start("socat", $"pty,raw,echo=0,link={this.folder}/shield pty,raw,echo=0,link={this.folder}/peer");
            // socat creates the two links asynchronously, so the loop polls until both exist
            // before either end is opened.
            while (!File.Exists(this.folder + "/shield") || !File.Exists(this.folder + "/peer"))
                Thread.Sleep(50);
            this.Shield = new SerialPort(this.folder + "/peer", 38400) { ReadTimeout = 2000 };
            this.Shield.Open();
            this.Connection.Initialize(this.folder + "/shield", "Robot", pinCode: "0000");
            // ReadExisting takes whatever the setup commands have put in the buffer without
            // waiting.
            this.Setup = this.Shield.ReadExisting();
        }

        public byte[] Read(int count)
        {
            var bytes = new byte[count];
            // SerialPort.Read can return fewer bytes than asked, so reading repeats until count
            // bytes arrive or the 2-second timeout throws.
            for (var read = 0; read < count;)
                read += this.Shield.Read(bytes, read, count - read);
            return bytes;
        }

        public void Dispose()
        {
            this.Shield.Close();
            this.socat.Kill();
            Directory.Delete(this.folder, true);
        }
    }

    public class ShieldConnectionTests : IClassFixture<ShieldFixture>
    {
        private readonly ShieldFixture shield;

        public ShieldConnectionTests(ShieldFixture shield)
        {
            this.shield = shield;
        }

        [Fact]
        public void InitializeSendsSetupCommandsInOrder()
        {
            Assert.Equal("\r\n+STWMOD=0\r\n\r\n+STNA=Robot\r\n\r\n+STOAUT=1\r\n\r\n+STAUTO=0\r\n"
                + "\r\n+STPIN=0000\r\n\r\n+INQ=1\r\n", this.shield.Setup);
        }

        [Fact]
        public void SendsUtf8WithLengthHeaderAndBigEndianInt()
        {
            this.shield.Connection.SendString("héllo", true);
            this.shield.Connection.SendInt(-2);

            // "héllo" is 6 UTF-8 bytes, é being C3 A9, hence the header 0,0,0,6; -2 in big-endian
            // two's complement is FF FF FF FE, 14 bytes in all.
            Assert.Equal(new byte[] { 0, 0, 0, 6, 0x68, 0xC3, 0xA9, 0x6C, 0x6C, 0x6F, 0xFF, 0xFF, 0xFF, 0xFE },
                this.shield.Read(14));
        }

        [Fact]
        public void ReceivesEachTextLineAndDropsStatusRepliesAndShortLines()
        {
            var strings = new List<string>();
            var data = new List<string>();
            this.shield.Connection.OnStringReceived = (sender, text) => strings.Add(text);
            this.shield.Connection.OnDataReceived = (sender, bytes) => data.Add(Encoding.UTF8.GetString(bytes));

            foreach (var text in new[] { "+BTSTATE:4", "CONNECT:OK", "x", "line\r\n", "one\r\n+BTSTATE:1\r\ntwo" })
            {
                this.shield.Shield.Write(text);
                // The pause lets each write arrive as its own chunk.
                Thread.Sleep(300);
            }

            // Status replies and the one-character line are dropped, CR LF ends a line, and the
            // last chunk yields one and two around a status reply.
            Assert.Equal(new[] { "line", "one", "two" }, strings);
            Assert.Equal(new[] { "line", "one", "two" }, data);
        }
    }
}
