using System.Text;

namespace Enough.Connectivity
{
    /// <summary>
    /// Extensions for <see cref="IBinaryConnection"/>
    /// </summary>
    public static class BinaryConnectionExtensions
    {
        /// <summary>
        /// Sends data as a array of characters
        /// </summary>
        /// <param name="connection">the binary connection</param>
        /// <param name="data">the data to send</param>
        /// <param name="sendLength">if a length header should be sent first</param>
        public static void SendString(this IBinaryConnection connection, string data, bool sendLength = false)
        {
            // UTF-8 byte count can exceed data.Length for non-ASCII text, so any length header is
            // taken from the bytes, not the string.
            var bytes = Encoding.UTF8.GetBytes(data);
            if (sendLength)
            {
                // The length goes out as a separate four-byte write before the payload, so the
                // receiver reads 4 + length bytes in all.
                connection.SendInt(bytes.Length);
            }
            connection.SendData(bytes);
        }

        /// <summary>
        /// Sends an integer as four bytes
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="value"></param>
        public static void SendInt(this IBinaryConnection connection, int value)
        {
            var bytes = new byte[4];
            // Big-endian order: 258 becomes 00 00 01 02. Negative values keep their sign bits, so
            // -1 becomes FF FF FF FF.
            bytes[0] = (byte)(value >> 24);
            bytes[1] = (byte)((value >> 16) & 0xff);
            bytes[2] = (byte)((value >> 8) & 0xff);
            bytes[3] = (byte)(value & 0xff);
            connection.SendData(bytes);
        }
    }
}
