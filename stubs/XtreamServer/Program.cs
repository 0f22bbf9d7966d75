// Starts the Xtream-Codes panel stand-in: dotnet run --project stubs/XtreamServer -- PORT [DATAFILE]
using System;
using System.IO;
using System.Threading;

namespace XtreamServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string dataFile = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "sample.json");
            using (Server server = new Server(int.Parse(args[0]), Path.GetFullPath(dataFile)))
            {
                Console.WriteLine("Xtream panel stand-in on http://127.0.0.1:" + server.Port + " serving " + Path.GetFullPath(dataFile));
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
