// Stand-in for the Haxe C# runtime's haxe.lang.DynamicObject, the anonymous object generated code builds for PosInfos (the Haxe runtime is not shipped).
using System.Collections.Generic;
using System.Globalization;

namespace haxe.lang
{
    public class DynamicObject : HxObject
    {
        private readonly object[] _values;
        private readonly double[] _numValues;

        public DynamicObject(int[] hashes, object[] values, int[] numHashes, double[] numValues)
        {
            _values = values;
            _numValues = numValues;
        }

        public override string ToString()
        {
            List<string> parts = new List<string>();
            foreach (object value in _values)
            {
                parts.Add(value == null ? "null" : value.ToString());
            }
            foreach (double value in _numValues)
            {
                parts.Add(value.ToString(CultureInfo.InvariantCulture));
            }
            return string.Join(" ", parts);
        }
    }
}
