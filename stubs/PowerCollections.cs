// Replacement of Wintellect.PowerCollections, which no package registry serves here: only the
// Pair, Triple and Set members that the library calls.
using System.Collections.Generic;

namespace Wintellect.PowerCollections
{
    public struct Pair<TFirst, TSecond>
    {
        public TFirst First;
        public TSecond Second;

        public Pair(TFirst first, TSecond second)
        {
            First = first;
            Second = second;
        }
    }

    public struct Triple<TFirst, TSecond, TThird>
    {
        public TFirst First;
        public TSecond Second;
        public TThird Third;

        public Triple(TFirst first, TSecond second, TThird third)
        {
            First = first;
            Second = second;
            Third = third;
        }
    }

    /// <summary>
    /// An unordered collection that holds each item once.
    /// </summary>
    public class Set<T> : HashSet<T>
    {
    }
}
