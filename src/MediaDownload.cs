/*
 * Shows the download button of a media tile and raises onDownload when it is clicked. It follows
 * the same cycle as the delete panel. Init deactivates the panel and wires the button. Show
 * enables the button and fades it in after a delay. Hide fades it out and deactivates the panel
 * after 0.3 seconds.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Quatelix
{
	public class MediaDownload : MonoBehaviour, IMediaContent
	{
		private Button _buttonDownload;
		private Text _buttonDownloadText;
		private Image _buttonDownloadBack;
		private Image _buttonDownloadIcon;

		public event MediaDownloadAction onDownload;

		public delegate void MediaDownloadAction();

		public void Init(){
			//Object
			this.gameObject.SetActive(false);

			_buttonDownload = transform.Find ("ButtonDownload").GetComponent<Button> ();
			// The label is set here from the localised text, and the same Text is kept below for
			// fading.
			_buttonDownload.transform.Find ("Text").GetComponent<Text> ().text = UtilLocalization.AddSpaces (Config.instance.GetText ("pageHomeButtonDownload"));
			_buttonDownload.onClick.AddListener (_OnDownload);

			_buttonDownloadText = _buttonDownload.transform.Find ("Text").GetComponent<Text> ();
			_buttonDownloadBack = _buttonDownload.transform.Find ("Back").GetComponent<Image> ();
			_buttonDownloadIcon = _buttonDownload.transform.Find ("Icon").GetComponent<Image> ();
		}

		public void Reset()
		{
			_buttonDownloadText.canvasRenderer.SetAlpha (0);
			_buttonDownloadBack.canvasRenderer.SetAlpha (0);
			_buttonDownloadIcon.canvasRenderer.SetAlpha (0);
		}

		public void Show(float delay=0)
		{
			this.gameObject.SetActive (true);
			interactable (false);

			_buttonDownloadText.canvasRenderer.SetAlpha (0);
			_buttonDownloadBack.canvasRenderer.SetAlpha (0);
			_buttonDownloadIcon.canvasRenderer.SetAlpha (0);

			// iTween calls _onShowComplete by name once delay seconds pass, and the button stays
			// disabled until then.
			iTween.ScaleTo (this.gameObject, iTween.Hash ("x", 1, "time", delay, "oncomplete", "_onShowComplete", "oncompletetarget", this.gameObject));
		}

		private void _onShowComplete()
		{
			interactable (true);

			_buttonDownloadText.CrossFadeAlpha (1f, 0.5f, false);
			_buttonDownloadBack.CrossFadeAlpha (1f, 0.5f, false);
			_buttonDownloadIcon.CrossFadeAlpha (1f, 0.5f, false);
		}

		public void Hide()
		{
			_buttonDownloadText.CrossFadeAlpha (0f, 0.2f, false);
			_buttonDownloadBack.CrossFadeAlpha (0f, 0.2f, false);
			_buttonDownloadIcon.CrossFadeAlpha (0f, 0.2f, false);

			iTween.ScaleTo (this.gameObject, iTween.Hash ("x", 1, "time", 0.3f, "oncomplete", "_onHideComplete", "oncompletetarget", this.gameObject));
		}

		private void _onHideComplete()
		{
			this.gameObject.SetActive (false);
		}

		public void interactable(bool value)
		{
			_buttonDownload.interactable = value;
		}

		private void _OnDownload()
		{
			// The button is disabled on click so repeated taps start only one download; the next
			// Show enables it again.
			interactable (false);

			if (this.onDownload != null) {
				this.onDownload ();
			}
		}
	}
}
