namespace Enough.Connectivity
{
    /// <summary>
    /// Abstracts a binary connction, e.g. a Bluetooth connection
    /// </summary>
    public interface IBinaryConnection
    {
        /// <summary>
        /// Raised for every data package which is received from the serial connection.
        /// </summary>
        BinaryConnectionDataReceived OnDataReceived { get; set; }

        /// <summary>
        /// Raised for every string package which is received from the serial connection.
        /// </summary>
        BinaryConnectionStringReceived OnStringReceived { get; set; }

        /// <summary>
        /// Sends the given data via the connection
        /// </summary>
        /// <param name="data">the data to send</param>
        void SendData(byte[] data);
    }

    /// <summary>
    /// Provides the data that is received for this connection
    /// </summary>
    /// <param name="sender">the serial connection</param>
    /// <param name="data">the bytes received</param>
    public delegate void BinaryConnectionDataReceived(IBinaryConnection sender, byte[] data);
    /// <summary>
    /// Provides the string that is received for this connection
    /// </summary>
    /// <param name="sender">the serial connection</param>
    /// <param name="data">the bytes received</param>
    public delegate void BinaryConnectionStringReceived(IBinaryConnection sender, string data);
}
