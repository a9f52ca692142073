using System;
using zaltanix.corebase;
using zaltanix.game.ui;
using zaltanix.kernel;
using zaltanix.taskmanager;
using Zaltanix.Messaging;
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using Zenject;

namespace zaltanix.kernel
{
	public class TaskLoadBundles : Task
	{
		public SplashScreen splashScreen;

		[Inject]
		private IGameStaticModel gameModel;

		[Inject]
		private IMessageBus bus;

		protected override void DoStart()
		{
			StartCoroutine(DownloadBundles());
		}
		private string platform = "android";

		private IEnumerator DownloadBundles()
		{
			while (!Caching.ready)
				yield return null;

			List<BundleModel> bundles = new List<BundleModel>();

			foreach (string bundleName in gameModel.Bundles)
			{
				string nameLowerCase = bundleName.ToLower();
				if (nameLowerCase.EndsWith(platform))
				{
					BundleModel bundleModel = gameModel.GetBundleModel(bundleName);
					bundles.Add(bundleModel);
				}
			}
			bundles.Sort((x, y) => x.priority - y.priority);

			foreach (BundleModel model in bundles)
			{
				bool isSameVersion = PlayerPrefs.GetString(model.name, String.Empty).Equals(model.hash);
				if (!isSameVersion)
				{
					UnityWebRequest request = UnityWebRequest.GetAssetBundle(model.URL, model.HASH, model.CRC);
					yield return request.Send();
					if (request.isError)
					{
						splashScreen.downloadingText.text = "Error "+request.error;
						PlayerPrefs.DeleteKey(model.name);
						yield break;
					}

					AssetBundle bundle = ((DownloadHandlerAssetBundle)request.downloadHandler).assetBundle;

					string[] assetNames = bundle.GetAllAssetNames();
					for (int i = 0; i < assetNames.Length; i++)
					{
						string[] splitNames = assetNames[i].Split('/');
						string filename = splitNames[splitNames.Length - 1];
						string name = filename.Substring(0, filename.LastIndexOf('.'));
						PlayerPrefs.SetString(name, model.name);
					}
					bundle.Unload(false);
					PlayerPrefs.SetString(model.name, model.hash);
				}
			}

			Complete();
		}

		private IEnumerator UpdateProgress(string bundleName, UnityWebRequest request)
		{
			while (!request.isDone)
			{
				splashScreen.downloadingText.text = "Downloading: " + bundleName + " : " + request.downloadedBytes;
				yield return null;
			}
		}
	}
}
