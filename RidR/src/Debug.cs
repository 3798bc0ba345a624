/*
 * Writes log lines straight to the console and forwards assertions to System.Diagnostics.Debug,
 * whose checks run only in builds compiled with DEBUG.
 */
using System;

namespace RidR
{
    public static class Debug
    {
        public static void WriteLine(string line)
        {
            System.Console.WriteLine(line);
        }

        public static void Assert(bool condition)
        {
            System.Diagnostics.Debug.Assert(condition);
        }

        public static void Assert(bool condition, string message)
        {
            System.Diagnostics.Debug.Assert(condition, message);
        }
    }
}
