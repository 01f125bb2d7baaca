// Starts the app in the sandbox folder given, reads lines from standard input until it ends (see Host), and prints on
// standard output each message that the program sends to the native app.
using System;

public static class Program
{
    public static void Main(string[] args)
    {
        Host host = new Host(args.Length > 0 ? args[0] : "sandbox", Console.WriteLine);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            host.Line(line);
        }
        host.End();
    }
}
