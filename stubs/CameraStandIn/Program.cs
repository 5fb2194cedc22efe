// Starts the camera stand-in (see Camera.cs):
//   dotnet run --project stubs/CameraStandIn -- [PORT] [USER] [PASSWORD]
// By default port 8081 and the account of ConfigDAO's default camera.
using System;
using System.Threading;

namespace CameraStandIn
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8081;
            string userName = args.Length > 1 ? args[1] : "administrator";
            string password = args.Length > 2 ? args[2] : "admin12345";
            new Camera(port, userName, password).Start();
            Console.WriteLine("camera stand-in on http://127.0.0.1:" + port + "/xaccma.cgi");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
