/*
 * Integration test that resolves IJsonSystem from the scene's Zenject container, deserializes a
 * fixed JSON string into TestJsonModel, and passes only if IsSameJsonModel accepts the result.
 * IsSameJsonModel is public and static so the populate test can check against the same expected
 * shape.
 */
using zaltanix.json;
using UnityEngine;

[IntegrationTest.DynamicTest("TestJson")]
[IntegrationTest.Timeout(2)]
public class TestDeserializeJson : MonoBehaviour
{
    public IJsonSystem jsonSystem;

    private void Start()
    {
        DoTest();
    }

    public void DoTest()
    {
        // Needs a SceneContext in the loaded scene, because the system is resolved from its
        // container rather than injected.
        var sceneContext = Object.FindObjectOfType<Zenject.SceneContext>();
        var container = sceneContext.Container;
        jsonSystem = container.Resolve<IJsonSystem>();
        // The dictionary keys appear as the strings "0" to "2" and must come back as int keys.
        var json = "{\"value1\":1,\"value2\":\"hola que tal\",\"value3\":3.5,\"internalDictionary\":{\"0\":{\"otherValue1\":[0],\"otherValue2\":[\"adios0\"]},\"1\":{\"otherValue1\":[0,1],\"otherValue2\":[\"adios0\",\"adios1\"]},\"2\":{\"otherValue1\":[0,1,2],\"otherValue2\":[\"adios0\",\"adios1\",\"adios2\"]}}}";

        var model = jsonSystem.DeserializeObject<TestJsonModel>(json);
        if (IsSameJsonModel(model))
        {
            IntegrationTest.Pass();
        }
        else
        {
            IntegrationTest.Fail();
        }
    }

    /// <summary>
    /// Besides the three scalars, keys 0 to 2 must all be present, and entry i must hold i + 1
    /// items with values 0 to i and matching "adios" strings; for key 2 that is [0,1,2] and
    /// ["adios0","adios1","adios2"].
    /// </summary>
    public static bool IsSameJsonModel(TestJsonModel model)
    {
        if (model.value1 != 1)
        {
            return false;
        }

        if (model.value2 != "hola que tal")
        {
            return false;
        }

        // 3.5 is exactly representable as a float, so direct equality works here.
        if (model.value3 != 3.5f)
        {
            return false;
        }

        if (model.internalDictionary.Count != 3)
        {
            return false;
        }

        for (var i = 0; i < 3; ++i)
        {
            if (!model.internalDictionary.ContainsKey(i))
            {
                return false;
            }

            var m = model.internalDictionary[i];
            if (m == null)
            {
                return false;
            }

            var size = i + 1;
            if (m.otherValue1.Length != size)
            {
                return false;
            }

            if (m.otherValue2.Length != size)
            {
                return false;
            }

            for (var m1 = 0; m1 < size; ++m1)
            {
                if (m.otherValue1[m1] != m1)
                {
                    return false;
                }

                if (m.otherValue2[m1] != ("adios" + m1))
                {
                    return false;
                }
            }
        }

        return true;
    }
}
