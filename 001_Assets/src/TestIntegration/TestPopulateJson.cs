/*
 * Round-trip test: serializes the model from TestSerializeJson.CreateModel, fills a fresh
 * TestJsonModel with PopulateObject, and checks the populated values with
 * TestDeserializeJson.IsSameJsonModel rather than comparing text.
 */
using zaltanix.json;
using UnityEngine;

[IntegrationTest.DynamicTest("TestJson")]
[IntegrationTest.Timeout(2)]
public class TestPopulateJson : MonoBehaviour
{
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

        var creationModel = TestSerializeJson.CreateModel();
        var json = jsonSystem.SerializeObject(creationModel);

        // The target starts empty, so every checked field must come from the JSON text.
        var deserializationModel = new TestJsonModel();
        jsonSystem.PopulateObject(json, deserializationModel);

        if (TestDeserializeJson.IsSameJsonModel(deserializationModel))
        {
            IntegrationTest.Pass();
        }
        else
        {
            IntegrationTest.Fail();
        }
    }
}
