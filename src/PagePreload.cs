/*
 * Loading screen that fetches the media-list JSON for the selected language, keeps a copy in
 * persistentDataPath, and fills Config.instance.mediaModels before opening Home. Init resolves the
 * locale and both paths, Show starts the download, and Render polls the WWW loaders each frame to
 * drive the rest. A newer online version, judged by its numeric "version" field, replaces the
 * local file and triggers downloads of every media background; otherwise the local copy is used.
 * If the download fails and no local file exists, a localized error is shown and the page stays.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;

namespace Quatelix
{
	public class PagePreload : PageAbstract
	{
		private Image _buffer;
		private Text _error;
		private bool _isDataLoading = false;
		private bool _isBackgroundLoading = false;
		private string _jsonOnlinePath;
		private string _jsonLocalPath;
		private WWW _jsonLoader;
		private WWW[] _backgroundLoaders;

		public PagePreload ()
		{
		}

		public override void Init() 
		{
			pageName = "PagePreload";
			base.Init ();

			_error = transform.Find ("Error").GetComponent<Text> ();
			_error.text = string.Empty;

			_buffer = transform.Find ("Buffer").GetComponent<Image> ();

			//locale
			ModelLocale localeModel = Config.instance.localeModels[0];
			string localeCode = PlayerPrefs.GetString("localeCode");
			int localeTotal = Config.instance.localeModels.Length;
			for (int i = 0; i < localeTotal; i++) 
			{
				if (Config.instance.localeModels[i].code == localeCode)
				{
					localeModel = Config.instance.localeModels[i];
				}
			}
			Debug.Log ("Code: " + localeModel.code + ", Language: " + localeModel.language);
			Config.instance.setLocale(localeModel);
			// Both paths contain the language, so each language is fetched and cached in its own
			// file.
			_jsonOnlinePath = Config.instance.filePath + "media_" + localeModel.language + ".json";
			_jsonLocalPath = Application.persistentDataPath + "/media_" + localeModel.language + ".json";
			Debug.Log(_jsonLocalPath);

			Resize(stageWidth, stageHeight);
		}

		public override void Show()
		{
			base.Show ();

			FadeInit (_buffer.gameObject, 0);
			FadeTo (_buffer.gameObject, 1, 0.5f, 0f);
			// ShowComplete is called right away rather than as a tween callback, and loading
			// starts in the same call.
			ShowComplete ();

			_initData ();
		}

		public override void Hide()
		{
			base.Hide ();

			FadeTo (_buffer.gameObject, 0, 0.3f, 0f, "HideComplete");
		}

		public override void Resize(float stageWidth, float stageHeight)
		{
			base.Resize (stageWidth, stageHeight);
			
			if (isInit) 
			{}
		}

		public override void Render()
		{
			base.Render();
			
			if (isInit) 
			{
				// Spins the buffer image at 100 degrees per second while the page is initialised.
				_buffer.transform.Rotate (Vector3.forward, -100 * Time.deltaTime);

				// Polled each frame; the handler clears _isDataLoading, so it runs only once.
				if (_isDataLoading && _jsonLoader.isDone) 
				{
					_OnLoadDataComplete ();
				}

				if (_isBackgroundLoading) 
				{
					// Waits until every background request has finished, whether it succeeded or
					// not.
					bool loadDone = true;
					foreach (WWW loader in _backgroundLoaders)
					{
						if (!loader.isDone) loadDone = false;
					}
					
					if (loadDone) 
					{
						_OnSaveDataComplete ();
					}
				}
			}
		}

		private void _initData()
		{
			_jsonLoader = new WWW (_jsonOnlinePath);
			_isDataLoading = true;
		}

		private void _OnLoadDataComplete()
		{
			_isDataLoading = false;

			if (_jsonLoader.error == null) 
			{
				Debug.Log ("load success !");

				// With a cached file the versions are compared; without one the downloaded data is
				// parsed and saved directly.
				if (File.Exists(_jsonLocalPath)) 
				{
					_verifyData();
				}
				else
				{
					string jsonStr = Encoding.UTF8.GetString(_jsonLoader.bytes);
					JSONObject mediaJSON = new JSONObject(jsonStr);
					_parseData(mediaJSON);

					_saveData();
				}
			} 
			else 
			{
				Debug.Log ("load error : " + _jsonLoader.error);
				if (_jsonLoader != null) 
				{
					_jsonLoader.Dispose();
					_jsonLoader = null;
				}

				// Offline fallback: uses the cached JSON if present and goes straight to Home
				// without fetching backgrounds.
				if (File.Exists(_jsonLocalPath)) 
				{
					byte[] bytesLocal = File.ReadAllBytes(_jsonLocalPath);
					string strLocal = Encoding.UTF8.GetString(bytesLocal);
					JSONObject mediaJSON = new JSONObject(strLocal);
					_parseData(mediaJSON);
					
					ChangePage((int)Pages.Home);
				}
				else
				{
					_error.text = UtilLocalization.AddSpaces( Config.instance.GetText("pagePreloadError") );
				}
			}
		}

		private void _verifyData()
		{
			//new data
			byte[] jsonBytes = _jsonLoader.bytes;
			string jsonStr = Encoding.UTF8.GetString(jsonBytes);
			JSONObject mediaJSON = new JSONObject(jsonStr);

			//local data
			byte[] bytesLocal = File.ReadAllBytes (_jsonLocalPath);
			string strLocal = Encoding.UTF8.GetString (bytesLocal);
			JSONObject mediaJSONLocal = new JSONObject (strLocal);
			
			float versionNew = mediaJSON.GetField ("version").n;
			float versionCurrent = mediaJSONLocal.GetField ("version").n;
			Debug.Log ("debug: version, new: " + versionNew + ", current: " + versionCurrent);
			
			// Only a strictly greater version replaces the cache; equal versions keep the local
			// data and skip background downloads.
			if (versionNew > versionCurrent) 
			{
				_parseData (mediaJSON);
				_saveData ();
			} 
			else 
			{
				_parseData (mediaJSONLocal);
				
				ChangePage ((int)Pages.Home);
			}
		}

		private void _parseData(JSONObject mediaJSON)
		{
			// Replaces Config.instance.mediaModels with a new array holding one ModelMedia per
			// entry of "medias"; PageHome builds its carousel from this array.
			List<JSONObject> mediaJSONs = mediaJSON.GetField ("medias").list;

			//create & parse the media model
			Config.instance.mediaModels = new ModelMedia[mediaJSONs.Count];
			int mediaIndex = 0;
			foreach (JSONObject jsonM in mediaJSONs) 
			{
				Config.instance.mediaModels [mediaIndex] = new ModelMedia (jsonM);
				mediaIndex += 1;
			}
		}

		private void _saveData()
		{
			Debug.Log ("save new datas");
			// Writes the raw downloaded bytes rather than the parsed object, so the cache holds
			// exactly what the server returned.
			File.WriteAllBytes (_jsonLocalPath, _jsonLoader.bytes);

			_backgroundLoaders = new WWW[Config.instance.mediaModels.Length];
			int n = 0;
			foreach (ModelMedia mediaModel in Config.instance.mediaModels) 
			{
				// Starts one request per media; Render waits for all of them through
				// _isBackgroundLoading.
				_backgroundLoaders[n] = new WWW(mediaModel.backgroundOnlinePath);
				n++;
			}
			
			_isBackgroundLoading = true;
		}

		private void _OnSaveDataComplete()
		{
			_isBackgroundLoading = false;

			Debug.Log ("save new backgrounds");
			int n = 0;
			foreach (ModelMedia mediaModel in Config.instance.mediaModels) {
				// Failed downloads are skipped and nothing is written for them; Home opens either
				// way.
				if (_backgroundLoaders[n].error == null) {
					File.WriteAllBytes(mediaModel.backgroundLocalPath, _backgroundLoaders[n].bytes);
				}
				n++;
			}
			
			ChangePage((int)Pages.Home);
		}
    }
} 
