using System;
using System.Globalization;

namespace PictureHunt.Server
{
    // Command line: dotnet run --project stubs/Server -- --urls http://127.0.0.1:5080 [--today 2026-12-10]
    public static class Program
    {
        public static void Main(string[] args)
        {
            string url = "http://127.0.0.1:5080";
            DateTime today = DateTime.UtcNow.Date;
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--urls")
                {
                    url = args[i + 1].Split(';')[0];
                }
                else if (args[i] == "--today")
                {
                    today = DateTime.ParseExact(args[i + 1], "yyyy-MM-dd", CultureInfo.InvariantCulture);
                }
            }
            GameServer server = GameServer.Start(url, today);
            Console.WriteLine("Game server stand-in: " + server.Address + "/PictureHunt/index.php, today " + today.ToString("yyyy-MM-dd"));
            server.WaitForShutdown();
        }
    }
}
