// The host: stands in for the Unity player. It builds the scene given by index (0 Main, 1 Demo,
// 2 Prototype) and reads typed commands from standard input, one a line.
using System;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int scene = args.Length > 0 ? int.Parse(args[0]) : 0;
            Session session = new Session(scene);
            Console.Write(session.TakeLog());
            string line;
            while (!session.Ended && (line = Console.ReadLine()) != null)
            {
                if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#")) continue;
                Console.WriteLine("> " + line);
                Console.Write(session.Run(line));
            }
            return 0;
        }
    }
}
