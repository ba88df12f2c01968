// Stand-in for the game engine's UnityException (UnityEngine): the exception type the game throws.
using System;

namespace UnityEngine
{
    public class UnityException : Exception
    {
        public UnityException(string message) : base(message)
        {
        }
    }
}
