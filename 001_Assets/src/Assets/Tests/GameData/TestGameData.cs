/*
 * Integration test that reads a JSON file from the project's Tests/GameData folder, populates a
 * TestData object from it through the resolved JSON system, and logs each building name in the
 * game data. Start resolves references first because DoTest needs the JSON system, the static
 * model and the file text.
 */
using System;
using UnityEngine;
using Zenject;
using zaltanix.corebase;
using zaltanix.json;

namespace zaltanix.test.gamedata
{
	[global::IntegrationTest.DynamicTest("TestGameData")]
	public class TestGameData : MonoBehaviour 
	{
		#region public fields

		[HideInInspector] public IJsonSystem jsonSystem;
		public TestData data;
		[HideInInspector] public string json;

		#endregion

		#region private fields

		#endregion

		#region monobehaviour implementation

		void Start () 
		{
			ResolveReferences();
			DoTest();
		}

		#endregion

		#region	 ResolveReferences

		private void ResolveReferences()
		{
			var context = FindObjectOfType<SceneContext>();
			var container = context.Container;

			this.jsonSystem = container.Resolve<IJsonSystem>();

            data.gameData = container.Resolve<IGameStaticModel>();

			// The path is built from Application.dataPath, so the file must be at
			// Tests/GameData/game_data.json under the Assets folder. A missing file throws here,
			// before DoTest runs.
			this.json = System.IO.File.ReadAllText(Application.dataPath +"/Tests/GameData/game_data.json");
		}

		#endregion
		
		#region	 private method

		private void DoTest()
		{
			try
			{
				global::Debug.Log("#Test# Deserializing Json: " + json);
				jsonSystem.PopulateObject(this.json, data);
			}
			catch (Exception e)
			{
				global::IntegrationTest.Fail("Failed to deserialize json. Error: " + e);
			}

			foreach (var name in data.gameData.Buildings)
			{
				global::Debug.Log("#Test# " + name);
			}

			global::IntegrationTest.Pass();
		}
		#endregion
	}
}
