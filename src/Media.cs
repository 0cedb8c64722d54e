/*
 * Runs one media tile: its background, its titles and a content area that switches between
 * downloading, progress, playing and delete confirmation for a video with optional three-track
 * audio. Init builds the UI from a ModelMedia and picks the starting state from whether the video
 * file exists locally. After that, _SetContent changes the state, indexed 0 download, 1 progress,
 * 2 play and 3 delete confirmation. A download click fades the tile, then _Load starts the web
 * requests. Update polls them into the progress bar, and completion writes the files and moves to
 * play or back to download. Clicks are forwarded through onButtonClicked, and play also through
 * onPlayed.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;

namespace Quatelix
{
	public class Media : MonoBehaviour
	{
		private ModelMedia _mediaModel;
		private WWW _videoLoader;
		private WWW _audioLeftLoader;
		private WWW _audioRightLoader;
		private WWW _audioBackLoader;

		private RawImage _background;
		private GameObject _content;
		private Text _title1;
		private Text _title2T;
		private Text _title2B;
		private MediaDownload _downloadContent;
		private MediaProgress _progressContent;
		private MediaPlay _playContent;
		private MediaDelete _deleteContent;
		/// <summary>
		/// Indexed by content state; _contentCurrentIndex points into it, and -1 means no state is
		/// chosen.
		/// </summary>
		private IMediaContent[] _contents;
		private int _contentCurrentIndex = -1;
		private bool _isLoading;
		private bool _isDisplay;
		private Vector3 _backgroundScale;

		public delegate void MediaAction (ModelMedia mediaModel);
		public event MediaAction onPlayed;

		public delegate void MediaButtonAction ();
		public event MediaButtonAction onButtonClicked;

		public void Init (ModelMedia mediaModel)
		{
			_mediaModel = mediaModel;

			//Texture Background
			Texture2D backgroundTex = new Texture2D(1136,640);
			byte[] backgroundImageData = System.IO.File.ReadAllBytes(_mediaModel.backgroundLocalPath);
			backgroundTex.LoadImage(backgroundImageData);

			//Objects
			_background = transform.Find("BackgroundContent").Find("Background").GetComponent<RawImage>();
			_background.texture = backgroundTex;
			_backgroundScale = new Vector3(1f,1f,1f);

			_content = transform.Find ("Content").gameObject;
			_title1 = _content.transform.Find ("Title1").GetComponent<Text> ();
			_title1.text = UtilLocalization.AddSpaces(_mediaModel.title1Name);
			_title2T = _content.transform.Find ("Title2T").GetComponent<Text> ();
			_title2T.text = UtilLocalization.AddSpaces(_mediaModel.title2TName);
			_title2B = _content.transform.Find ("Title2B").GetComponent<Text> ();
			_title2B.text = UtilLocalization.AddSpaces(_mediaModel.title2BName);
			_downloadContent = _content.transform.Find ("DownloadContent").GetComponent<MediaDownload> ();
			_downloadContent.Init ();
			_downloadContent.onDownload += _OnDownload;
			_progressContent = _content.transform.Find ("ProgressContent").GetComponent<MediaProgress> ();
			_progressContent.Init ();
			_playContent = _content.transform.Find ("PlayContent").GetComponent<MediaPlay> ();
			_playContent.Init ();
			_playContent.onDelete += _OnDelete;
			_playContent.onPlay += _OnPlay;
			_deleteContent = _content.transform.Find ("DeleteContent").GetComponent<MediaDelete> ();
			_deleteContent.Init ();
			_deleteContent.onDeleteNo += _OnDeleteNo;
			_deleteContent.onDeleteYes += _OnDeleteYes;
			_contents = new IMediaContent[4];
			_contents [0] = _downloadContent;
			_contents [1] = _progressContent;
			_contents [2] = _playContent;
			_contents [3] = _deleteContent;

			// Either the single title or the two-line pair stays visible, depending on whether
			// Title1 has text after AddSpaces.
			if (_title1.text != string.Empty) {
				_title2T.gameObject.SetActive (false);
				_title2B.gameObject.SetActive (false);
			} else {
				_title1.gameObject.SetActive (false);
			}

			_title1.canvasRenderer.SetAlpha (0);
			_title2T.canvasRenderer.SetAlpha (0);
			_title2B.canvasRenderer.SetAlpha (0);

			// check if video is downloaded
			if (File.Exists (_mediaModel.videoLocalPath)) {
				_contentCurrentIndex = 2;
			} else {
				_contentCurrentIndex = 0;
			}
		}

		public void Reset ()
		{
			_backgroundScale.x = _backgroundScale.y = 1;
			_background.transform.localScale = _backgroundScale;

			_title1.canvasRenderer.SetAlpha (0);
			_title2T.canvasRenderer.SetAlpha (0);
			_title2B.canvasRenderer.SetAlpha (0);

			_contents [_contentCurrentIndex].Reset ();
		}

		public void Show (bool isAnimAll = false)
		{
			_isDisplay = true;

			if (isAnimAll) {
				_background.canvasRenderer.SetAlpha (0);
				_background.CrossFadeAlpha (1f, 0.5f, false);
			}

			// The content starts 10% larger and shrinks to normal over 0.5 seconds while the
			// titles fade in. The current state's panel appears after 0.25 seconds.
			Vector3 contentScale = new Vector3 (1.1f, 1.1f, 1.0f);
			_content.transform.localScale = contentScale;

			iTween.ScaleTo (_content, iTween.Hash ("x", 1, "y", 1, "time", 0.5f));

			_title1.canvasRenderer.SetAlpha (0);
			_title2T.canvasRenderer.SetAlpha (0);
			_title2B.canvasRenderer.SetAlpha (0);
			_title1.CrossFadeAlpha (1f, 0.5f, false);
			_title2T.CrossFadeAlpha (1f, 0.5f, false);
			_title2B.CrossFadeAlpha (1f, 0.5f, false);

			_contents [_contentCurrentIndex].Show (0.25f);
		}

		public void Hide (bool isAnimAll = false)
		{
			_isDisplay = false;

			if (isAnimAll) {
				_background.CrossFadeAlpha (0f, 0.2f, false);
			}

			_title1.CrossFadeAlpha (0f, 0.2f, false);
			_title2T.CrossFadeAlpha (0f, 0.2f, false);
			_title2B.CrossFadeAlpha (0f, 0.2f, false);

			if (_contentCurrentIndex != -1) {
				_contents [_contentCurrentIndex].Hide ();
			}
		}

		void Update ()
		{
			if (_isLoading) {
				// Only the video request is checked for errors each frame; audio errors are found
				// in _OnLoadComplete once everything is done.
				if (_videoLoader.error != null) {
					_OnLoadError ();
					return;
				}

				float progress = 0;
				bool isDone = _videoLoader.isDone;
				if (_mediaModel.isAudio3D) {
					// Progress weights each request by its share of the total file size. Example:
					// a video of 90 and three audio files of 10 give a total of 120, so the
					// weights are 0.75 and 1/12 each. With the video half done and the audio done,
					// progress is 0.375 + 0.25 = 0.625.
					float sizeTotal = _mediaModel.videoFileSize + _mediaModel.audioLeftFileSize + _mediaModel.audioRightFileSize + _mediaModel.audioBackFileSize;
					float sizeVideo = _mediaModel.videoFileSize / sizeTotal;
					float sizeAudioLeft = _mediaModel.audioLeftFileSize / sizeTotal;
					float sizeAudioRight = _mediaModel.audioRightFileSize / sizeTotal;
					float sizeAudioBack = _mediaModel.audioBackFileSize / sizeTotal;
					progress = _videoLoader.progress * sizeVideo;
					progress += _audioLeftLoader.progress * sizeAudioLeft;
					progress += _audioRightLoader.progress * sizeAudioRight;
					progress += _audioBackLoader.progress * sizeAudioBack;

					// With 3D audio, the load counts as done only when all four requests are.
					if (isDone) {
						isDone = _audioLeftLoader.isDone && _audioRightLoader.isDone && _audioBackLoader.isDone;
					}
				} else {
					progress = _videoLoader.progress;
				}

				_progressContent.SetPercent (progress);

				if (isDone) {
					_OnLoadComplete ();
				}
			}

			if (_isDisplay) {
				// The background zoom grows per frame, not per second: going from 1 to 1.4 takes
				// 1000 frames, about 17 seconds at 60 frames per second. Reset sets it back to 1.
				float speed = 0.0004f;
				if (_backgroundScale.x < 1.4f) {
					_backgroundScale.x += speed;
					_backgroundScale.y += speed;
					_background.transform.localScale = _backgroundScale;
				}
			}
		}

		private void _SetContent (int contentIndex)
		{
			// When a state is already showing, the new one waits 0.5 seconds so the old panel's
			// fade-out runs first. When no state is showing, the new one shows at once.
			float wait = 0;
			if (_contentCurrentIndex != -1) {
				wait = 0.5f;
				_contents [_contentCurrentIndex].Hide ();
			}
			_contentCurrentIndex = contentIndex;
			_contents [_contentCurrentIndex].Show (wait);
		}

		private void _OnDownload ()
		{
			_SetContent(1);
			// The requests start in _Load only when this fade ends. iTween calls _Load by name, so
			// the string must match the method.
			iTween.FadeTo (this.gameObject, iTween.Hash ("alpha", 0, "time", 0.5f, "oncomplete", "_Load", "oncompletetarget", this.gameObject));

			if(this.onButtonClicked != null){
				this.onButtonClicked();
			}
		}

		private void _Load()
		{
			// reset loaders
			_videoLoader = null;
			_audioLeftLoader = null;
			_audioRightLoader = null;
			_audioBackLoader = null;

			// video loader
			_videoLoader = new WWW (_mediaModel.videoOnlinePath);

			// audio loaders
			if (_mediaModel.isAudio3D) {
				_audioLeftLoader = new WWW (_mediaModel.audioLeftOnlinePath);
				_audioRightLoader = new WWW (_mediaModel.audioRightOnlinePath);
				_audioBackLoader = new WWW (_mediaModel.audioBackOnlinePath);
			}

			// From here on, Update polls these requests every frame.
			_isLoading = true;
		}

		private void _OnLoadComplete ()
		{
			_isLoading = false;

			bool valid = _videoLoader.error == null;
			if (valid && _mediaModel.isAudio3D) {
				valid = _audioLeftLoader.error == null && _audioRightLoader.error == null && _audioBackLoader.error == null;
			}

			if (valid) {
				Debug.Log ("load success !");
				// Files are written only when every request finished without error, so a failed 3D
				// load writes no file at all.
				System.IO.File.WriteAllBytes (_mediaModel.videoLocalPath, _videoLoader.bytes);
				_videoLoader.Dispose ();
				_videoLoader = null;

				if (_mediaModel.isAudio3D) {
					System.IO.File.WriteAllBytes (_mediaModel.audioLeftLocalPath, _audioLeftLoader.bytes);
					System.IO.File.WriteAllBytes (_mediaModel.audioRightLocalPath, _audioRightLoader.bytes);
					System.IO.File.WriteAllBytes (_mediaModel.audioBackLocalPath, _audioBackLoader.bytes);
					_audioLeftLoader.Dispose ();
					_audioRightLoader.Dispose ();
					_audioBackLoader.Dispose ();
					_audioLeftLoader = _audioRightLoader = _audioBackLoader = null;
				}

				_SetContent (2);
			} else {

				_OnLoadError ();

			}
		}

		private void _OnLoadError ()
		{
			_isLoading = false;

			Debug.Log ("load error video : " + _videoLoader.error);
			if (_mediaModel.isAudio3D) {
				Debug.Log ("load error video : " + _audioLeftLoader.error);
				Debug.Log ("load error video : " + _audioRightLoader.error);
				Debug.Log ("load error video : " + _audioBackLoader.error);
			}

			// Every loader still held is disposed and cleared. The tile then returns to the
			// download state so the user can try again.
			if (_videoLoader != null) {
				_videoLoader.Dispose ();
				_videoLoader = null;
			}
			if (_audioLeftLoader != null) {
				_audioLeftLoader.Dispose ();
				_audioLeftLoader = null;
			}
			if (_audioRightLoader != null) {
				_audioRightLoader.Dispose ();
				_audioRightLoader = null;
			}
			if (_audioBackLoader != null) {
				_audioBackLoader.Dispose ();
				_audioBackLoader = null;
			}

			_SetContent (0);
		}

		private void _OnDelete ()
		{
			// Deletion takes two steps: this only shows the confirmation panel, and files are
			// removed only in _OnDeleteYes.
			_SetContent (3);

			if(this.onButtonClicked != null){
				this.onButtonClicked();
			}
		}

		private void _OnDeleteYes ()
		{
			// Removes the video and, with 3D audio, the three audio files, then sends the tile
			// back to the download state.
			System.IO.File.Delete (_mediaModel.videoLocalPath);
			if (_mediaModel.isAudio3D) {
				System.IO.File.Delete (_mediaModel.audioLeftLocalPath);
				System.IO.File.Delete (_mediaModel.audioRightLocalPath);
				System.IO.File.Delete (_mediaModel.audioBackLocalPath);
			}

			_SetContent (0);

			if(this.onButtonClicked != null){
				this.onButtonClicked();
			}
		}

		private void _OnDeleteNo ()
		{
			// Cancelling returns to the play state, since the files are still on disk.
			_SetContent (2);

			if(this.onButtonClicked != null){
				this.onButtonClicked();
			}
		}

		private void _OnPlay ()
		{
			// The tile stays in the play state; playback is left to the code that handles onPlayed
			// with this model.
			if (this.onPlayed != null) {
				this.onPlayed (_mediaModel);
			}

			if(this.onButtonClicked != null){
				this.onButtonClicked();
			}
		}
	}
}
