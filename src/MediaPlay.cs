/*
 * Shows a play button and a delete button that fade in after a timed wait and fade out before the
 * object is deactivated, and turns their clicks into onPlay and onDelete events. Init must run
 * first, because it finds the child buttons and images by name and the other methods use those
 * references. Show waits on an iTween scale tween whose end calls _onShowComplete, and Hide does
 * the same with _onHideComplete. Clicks stay disabled while the buttons fade in.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Quatelix
{

	public class MediaPlay : MonoBehaviour, IMediaContent
	{

		public delegate void MediaPlayAction();
		public event MediaPlayAction onPlay;
		public event MediaPlayAction onDelete;

		private Button _buttonPlay;
		private Button _buttonDelete;
		private Image _buttonPlayBack;
		private Image _buttonPlayIcon;
		private Text _buttonDeleteText;
		private Image _buttonDeleteIcon;

		public MediaPlay()
		{
		}

		public void Init()
		{
			// init
			gameObject.SetActive(false);

			// init button play
			_buttonPlay = transform.Find("ButtonPlay").GetComponent<Button>();
			_buttonPlay.onClick.AddListener(_OnPlay);

			_buttonPlayBack = _buttonPlay.transform.Find("Back").GetComponent<Image>();
			_buttonPlayIcon = _buttonPlay.transform.Find("Icon").GetComponent<Image>();

			// init button delete
			_buttonDelete = transform.Find("ButtonDelete").GetComponent<Button>();
			Text text = _buttonDelete.transform.Find("Text").GetComponent<Text>();
			text.text = UtilLocalization.AddSpaces(Config.instance.GetText("pageHomeButtonDelete"));
			_buttonDelete.onClick.AddListener(_OnDelete);

			_buttonDeleteText = _buttonDelete.transform.Find("Text").GetComponent<Text>();
			_buttonDeleteIcon = _buttonDelete.transform.Find("Icon").GetComponent<Image>();
		}

		public void Reset()
		{
			// reset button play
			_buttonPlayBack.canvasRenderer.SetAlpha(0f);
			_buttonPlayIcon.canvasRenderer.SetAlpha(0f);

			// reset button delete
			_buttonDeleteText.canvasRenderer.SetAlpha(0f);
			_buttonDeleteIcon.canvasRenderer.SetAlpha(0f);
		}

		public void Show(float delay = 0)
		{
			// show
			gameObject.SetActive(true);
			// Clicks stay disabled from here until _onShowComplete re-enables them at the start of
			// the fade-in.
			interactable(false);

			// button play
			_buttonPlayBack.canvasRenderer.SetAlpha(0f);
			_buttonPlayIcon.canvasRenderer.SetAlpha(0f);

			// buttton delete
			_buttonDeleteText.canvasRenderer.SetAlpha(0f);
			_buttonDeleteIcon.canvasRenderer.SetAlpha(0f);

			// delay is used only as the tween's duration, so the fade-in in _onShowComplete starts
			// delay seconds after Show. oncompletetarget sends the callback to this object.
			iTween.ScaleTo(gameObject, iTween.Hash(
				"x", 1,
				"time", delay,
				"oncomplete", "_onShowComplete",
				"oncompletetarget", gameObject)
			);
		}

		private void _onShowComplete()
		{
			// button play
			_buttonPlayBack.CrossFadeAlpha(1f, 0.5f, true);
			_buttonPlayIcon.CrossFadeAlpha(1f, 0.5f, true);

			// buttton delete
			_buttonDeleteText.CrossFadeAlpha(1f, 0.5f, true);
			_buttonDeleteIcon.CrossFadeAlpha(1f, 0.5f, true);

			interactable(true);
		}

		public void Hide()
		{
			interactable(false);

			_buttonPlayBack.CrossFadeAlpha(0f, 0.2f, true);
			_buttonPlayIcon.CrossFadeAlpha(0f, 0.2f, true);

			_buttonDeleteText.CrossFadeAlpha(0f, 0.2f, true);
			_buttonDeleteIcon.CrossFadeAlpha(0f, 0.2f, true);

			// This 0.3 s tween outlasts the 0.2 s fades above, so the graphics are already
			// transparent when _onHideComplete deactivates the object.
			iTween.ScaleTo(gameObject, iTween.Hash(
				"x", 1,
				"time", 0.3f,
				"oncomplete", "_onHideComplete",
				"oncompletetarget", gameObject)
			);
		}

		private void _onHideComplete()
		{
			gameObject.SetActive(false);
		}

		public void interactable(bool value)
		{
			_buttonDelete.interactable = value;
			_buttonPlay.interactable = value;
		}

		private void _OnPlay()
		{
			// With no subscriber, the click is ignored.
			if (onPlay != null)
			{
				onPlay();
			}
		}

		private void _OnDelete()
		{
			if (onDelete != null)
			{
				onDelete();
			}
		}

	}
}
