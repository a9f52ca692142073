/*
 * Integration test that serializes the model from CreateModel and passes only if the text equals
 * SERIALIZED_JSON exactly. CreateModel is public and static so the populate test can build the
 * same model.
 */
using zaltanix.json;
using UnityEngine;

[IntegrationTest.DynamicTest("TestJson")]
[IntegrationTest.Timeout(2)]
public class TestSerializeJson : MonoBehaviour
{
    /// <summary>
    /// Compared as a whole string, so member order, key order, spacing and number format such as
    /// 3.5 must all match the serializer's output.
    /// </summary>
    public const string SERIALIZED_JSON = "{\"value1\":1,\"value2\":\"hola que tal\",\"value3\":3.5,\"internalDictionary\":{\"0\":{\"otherValue1\":[0],\"otherValue2\":[\"adios0\"]},\"1\":{\"otherValue1\":[0,1],\"otherValue2\":[\"adios0\",\"adios1\"]},\"2\":{\"otherValue1\":[0,1,2],\"otherValue2\":[\"adios0\",\"adios1\",\"adios2\"]}}}";
    public IJsonSystem jsonSystem;

    private void Start()
    {
        DoTest();
    }

    public void DoTest()
    {
        var sceneContext = Object.FindObjectOfType<Zenject.SceneContext>();
        var container = sceneContext.Container;
        jsonSystem = container.Resolve<IJsonSystem>();
        var model = CreateModel();
        var json = jsonSystem.SerializeObject(model);

        if (json == SERIALIZED_JSON)
        {
            IntegrationTest.Pass();
        }
        else
        {
            IntegrationTest.Fail();
        }
    }

    public static TestJsonModel CreateModel()
    {
        var model = new TestJsonModel();
        model.value1 = 1;
        model.value2 = "hola que tal";
        model.value3 = 3.5f;
        model.internalDictionary = new System.Collections.Generic.Dictionary<int, TestJsonModel.TestJsonModelInternal>();

        // Keys are added in order 0, 1, 2, and entry i gets arrays of length i + 1, so key 1 holds
        // [0,1] and ["adios0","adios1"].
        for (var i = 0; i < 3; ++i)
        {
            var m = new TestJsonModel.TestJsonModelInternal();
            var size = i + 1;
            m.otherValue1 = new int[size];
            m.otherValue2 = new string[size];
            for (var m1 = 0; m1 < size; ++m1)
            {
                m.otherValue1[m1] = m1;
                m.otherValue2[m1] = "adios" + m1;
            }

            model.internalDictionary.Add(i, m);
        }

        return model;
    }
}
