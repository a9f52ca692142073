/*
 * Plain data shape shared by the JSON tests: three scalars and an int-keyed dictionary of paired
 * arrays.
 */
using System.Collections.Generic;

public class TestJsonModel
{
    public int value1;
    public string value2;
    public float value3;
    public Dictionary<int, TestJsonModelInternal> internalDictionary;

    public class TestJsonModelInternal
    {
        public int[] otherValue1;
        public string[] otherValue2;
    }
}
