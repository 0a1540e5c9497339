// Stand-in for the SDK maker's logger, which isn't available here: Info writes the line to the console.
using System;

namespace GARRILIA.Utils
{
public static class BBLogger
{
    public static bool DEBUG = false;

    public static void Info(string message)
    {
        Console.WriteLine(message);
    }
}
}
