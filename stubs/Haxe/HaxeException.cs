// Stand-in for the Haxe C# runtime's haxe.lang.HaxeException (the Haxe runtime is not shipped).
using System;

namespace haxe.lang
{
    public class HaxeException : Exception
    {
        public HaxeException(string message) : base(message)
        {
        }
    }
}
