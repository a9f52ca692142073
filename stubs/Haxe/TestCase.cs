// Stand-in for Haxe's haxe.unit.TestCase (the Haxe standard library the generated tests were compiled against is not shipped): a failed assertion throws.
using haxe.lang;

namespace haxe.unit
{
    public class TestCase : HxObject
    {
        public virtual void assertTrue(bool b, object c = null)
        {
            if (!b)
            {
                Fail("expected true but was false", c);
            }
        }

        public virtual void assertFalse(bool b, object c = null)
        {
            if (b)
            {
                Fail("expected false but was true", c);
            }
        }

        public virtual void assertEquals<T>(T expected, T actual, object c = null)
        {
            if (!Equals(expected, actual))
            {
                Fail("expected '" + expected + "' but was '" + actual + "'", c);
            }
        }

        private static void Fail(string error, object c)
        {
            throw new HaxeException(c == null ? error : c + ": " + error);
        }
    }
}
