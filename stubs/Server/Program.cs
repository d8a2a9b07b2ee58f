using System;
using System.Globalization;

namespace PictureHunt.Server
{
    // Command line: dotnet run --project stubs/Server -- --urls http://127.0.0.1:5080 [--today 2026-12-10] [--data DIR]
    public static class Program
    {
        public static void Main(string[] args)
        {
            string url = "http://127.0.0.1:5080";
            DateTime today = DateTime.UtcNow.Date;
            string data = "serverdata";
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
                else if (args[i] == "--data")
                {
                    data = args[i + 1];
                }
            }
            GameServer server = GameServer.Start(url, today, data);
            Console.WriteLine("Game server stand-in: " + server.Address + "/PictureHunt/index.php, today " + today.ToString("yyyy-MM-dd"));
            server.WaitForShutdown();
        }
    }
}
