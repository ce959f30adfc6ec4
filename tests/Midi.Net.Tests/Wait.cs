using System;
using System.Diagnostics;
using System.Threading;

namespace Midi.Net.Tests
{
    internal static class Wait
    {
        /// <summary>
        /// Polls a condition for up to ten seconds; true once it holds.
        /// </summary>
        public static bool For(Func<bool> condition)
        {
            var clock = Stopwatch.StartNew();
            while (!condition())
            {
                if (clock.Elapsed > TimeSpan.FromSeconds(10))
                {
                    return false;
                }
                Thread.Sleep(5);
            }
            return true;
        }
    }
}
