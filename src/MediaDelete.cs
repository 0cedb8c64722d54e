/*
 * Shows the delete confirmation panel of a media tile and reports the yes or no choice through
 * events. Init deactivates the panel, sets its title and wires both buttons. Show and Hide bring
 * the panel in and out with fades, timed by iTween scale tweens to x 1 whose oncomplete callbacks
 * enable the buttons or deactivate the panel. The buttons stay disabled from Show until that tween
 * ends, and again after any click.
 */
using UnityEngine;
using UnityEngine.UI;


namespace Quatelix
{
	public class MediaDelete : MonoBehaviour, IMediaContent
	{
		public delegate void MediaDeleteAction();
		public event MediaDeleteAction onDeleteYes;
		public event MediaDeleteAction onDeleteNo;

		private Text _deleteTitle;
		private Button _buttonDeleteYes;
		private Image _buttonDeleteYesBack;
		private Image _buttonDeleteYesIcon;
		private Button _buttonDeleteNo;
		private Image _buttonDeleteNoBack;
		private Image _buttonDeleteNoIcon;

		public void Init(){
			//Object
			this.gameObject.SetActive(false);

			_deleteTitle = transform.Find ("DeleteTitle").GetComponent<Text> ();
			_deleteTitle.text = UtilLocalization.AddSpaces (Config.instance.GetText ("pageHomeButtonDeleteTitle"));

			_buttonDeleteYes = transform.Find ("ButtonDeleteYes").GetComponent<Button> ();
			_buttonDeleteYes.onClick.AddListener (_OnDeleteYes);
			_buttonDeleteYesBack = _buttonDeleteYes.transform.Find ("Back").GetComponent<Image> ();
			_buttonDeleteYesIcon = _buttonDeleteYes.transform.Find ("Icon").GetComponent<Image> ();

			_buttonDeleteNo = transform.Find ("ButtonDeleteNo").GetComponent<Button> ();
			_buttonDeleteNo.onClick.AddListener (_OnDeleteNo);
			_buttonDeleteNoBack = _buttonDeleteNo.transform.Find ("Back").GetComponent<Image> ();
			_buttonDeleteNoIcon = _buttonDeleteNo.transform.Find ("Icon").GetComponent<Image> ();
		}

		/// <summary>
		/// Sets every part fully transparent without deactivating the panel or changing whether the
		/// buttons respond.
		/// </summary>
		public void Reset()
		{
			_deleteTitle.canvasRenderer.SetAlpha (0);
			_buttonDeleteYesBack.canvasRenderer.SetAlpha (0);
			_buttonDeleteYesIcon.canvasRenderer.SetAlpha (0);
			_buttonDeleteNoBack.canvasRenderer.SetAlpha (0);
			_buttonDeleteNoIcon.canvasRenderer.SetAlpha (0);
		}

		public void Show(float delay=0)
		{
			this.gameObject.SetActive (true);
			interactable (false);

			_deleteTitle.canvasRenderer.SetAlpha (0);
			_buttonDeleteYesBack.canvasRenderer.SetAlpha (0);
			_buttonDeleteYesIcon.canvasRenderer.SetAlpha (0);
			_buttonDeleteNoBack.canvasRenderer.SetAlpha (0);
			_buttonDeleteNoIcon.canvasRenderer.SetAlpha (0);

			// The tween lasts delay seconds. With the 0.5 delay from the tile's state switch, the
			// panel waits for the previous panel's fade-out before it fades in and accepts taps.
			// iTween calls _onShowComplete by name.
			iTween.ScaleTo (this.gameObject, iTween.Hash ("x", 1, "time", delay, "oncomplete", "_onShowComplete", "oncompletetarget", this.gameObject));
		}

		private void _onShowComplete()
		{
			interactable (true);

			_deleteTitle.CrossFadeAlpha (1f, 0.5f, false);
			_buttonDeleteYesBack.CrossFadeAlpha (1f, 0.5f, false);
			_buttonDeleteYesIcon.CrossFadeAlpha (1f, 0.5f, false);
			_buttonDeleteNoBack.CrossFadeAlpha (1f, 0.5f, false);
			_buttonDeleteNoIcon.CrossFadeAlpha (1f, 0.5f, false);
		}

		public void Hide()
		{
			_deleteTitle.CrossFadeAlpha (0f, 0.2f, false);
			_buttonDeleteYesBack.CrossFadeAlpha (0f, 0.2f, false);
			_buttonDeleteYesIcon.CrossFadeAlpha (0f, 0.2f, false);
			_buttonDeleteNoBack.CrossFadeAlpha (0f, 0.2f, false);
			_buttonDeleteNoIcon.CrossFadeAlpha (0f, 0.2f, false);

			// The 0.3-second tween outlasts the 0.2-second fade, so the panel is deactivated only
			// after it is invisible.
			iTween.ScaleTo (this.gameObject, iTween.Hash ("x", 1, "time", 0.3f, "oncomplete", "_onHideComplete", "oncompletetarget", this.gameObject));
		}

		private void _onHideComplete()
		{
			this.gameObject.SetActive (false);
		}

		public void interactable(bool value)
		{
			_buttonDeleteNo.interactable = value;
			_buttonDeleteYes.interactable = value;
		}

		private void _OnDeleteYes()
		{
			// Both buttons are disabled at once, so a second tap cannot raise an event again
			// before the panel hides.
			interactable (false);

			if (this.onDeleteYes != null) {
				this.onDeleteYes ();
			}
		}

		private void _OnDeleteNo()
		{
			interactable (false);

			if (this.onDeleteNo != null) {
				this.onDeleteNo ();
			}
		}
	}
}
