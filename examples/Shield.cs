#:project ../002_EnoughConnectivity/EnoughConnectivity.csproj
// Sets up the Bluetooth shield on the port given as the argument, prints every string that
// arrives and sends each line typed on the input.
using Enough.Connectivity;
using Enough.Connectivity.Seeedstudio;

var connection = new SeeedstudioBluetoothShieldConnection();
connection.OnStringReceived = (sender, text) => Console.WriteLine(text);
connection.Initialize(args[0]);
while (Console.ReadLine() is { } line)
{
    connection.SendString(line);
}
