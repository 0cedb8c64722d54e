/*
 * Shows a localized title and a progress bar that fade in after a timed wait and fade out before
 * deactivation. The bar's Current image is scaled horizontally to show a fraction. Init finds the
 * children by name and must run before the other methods. Show resets the bar to zero, and iTween
 * completion callbacks drive _onShowComplete and _onHideComplete.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Quatelix
{

	public class MediaProgress : MonoBehaviour, IMediaContent
	{

		private Text _progressTitle;
		private RectTransform _progressBar;
		private Image _progressBarCurrent;
		private Image _progressBarTotal;

		private Vector2 _progressCurrentVec;

		public MediaProgress()
		{
		}

		public void Init()
		{
			// init
			gameObject.SetActive(false);

			// progress
			_progressTitle = transform.Find("ProgressTitle").GetComponent<Text>();
			_progressTitle.text = UtilLocalization.AddSpaces(Config.instance.GetText("pageHomeProgressTitle"));

			_progressBar = transform.Find("ProgressBar").GetComponent<RectTransform>();
			_progressBarTotal = _progressBar.transform.Find("Total").GetComponent<Image>();
			_progressBarCurrent = _progressBar.transform.Find("Current").GetComponent<Image>();

			// y is fixed at 1, so SetPercent only changes the horizontal scale.
			_progressCurrentVec = new Vector2(0f, 1f);
		}

		public void Reset()
		{
			// progress
			_progressTitle.canvasRenderer.SetAlpha(0f);
			_progressBarTotal.canvasRenderer.SetAlpha(0f);
			_progressBarCurrent.canvasRenderer.SetAlpha(0f);
		}

		public void Show(float delay = 0)
		{
			// show
			gameObject.SetActive(true);

			// progress
			SetPercent(0f);
			_progressTitle.canvasRenderer.SetAlpha(0f);
			_progressBarTotal.canvasRenderer.SetAlpha(0f);
			_progressBarCurrent.canvasRenderer.SetAlpha(0f);

			iTween.ScaleTo(gameObject, iTween.Hash(
				"x", 1,
				"time", delay,
				"oncomplete", "_onShowComplete",
				"oncompletetarget", gameObject)
			);
		}

		private void _onShowComplete()
		{
			// progress
			_progressTitle.CrossFadeAlpha(1f, 0.5f, false);
			_progressBarTotal.CrossFadeAlpha(1f, 0.5f, false);
			_progressBarCurrent.CrossFadeAlpha(1f, 0.5f, false);
		}

		public void Hide()
		{
			// progress
			_progressTitle.CrossFadeAlpha(0f, 0.2f, false);
			_progressBarTotal.CrossFadeAlpha(0f, 0.2f, false);
			_progressBarCurrent.CrossFadeAlpha(0f, 0.2f, false);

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

		/// <summary>
		/// value is applied as the x scale with no clamping, so 0.25 shows Current at a quarter of
		/// its unscaled width.
		/// </summary>
		public void SetPercent(float value)
		{
			_progressCurrentVec.x = value;
			_progressBarCurrent.gameObject.transform.localScale = _progressCurrentVec;
		}

	}
}
