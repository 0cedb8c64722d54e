/*
 * Drives a horizontally swiped, wrapping carousel that holds one Media item for each entry in
 * Config.instance.mediaModels, along with arrow buttons and a share button. The page counter
 * _currentIndex can grow or shrink without bound. The content container is tweened to x =
 * -_currentIndex * stageWidth, and _getCurrentMediaIndex wraps the counter onto the media array.
 * During a drag or tween, _updateScroll places only two media: the one nearest the view and its
 * neighbour on the side being revealed. Render turns mouse input into drags and swipes, and
 * playing a media stores its model and opens the Mode page.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace Quatelix
{
	public class PageHome : PageAbstract
	{
		private Image _title;
		private GameObject _scrollContent;
		private Button _buttonScrollLeft;
		private Button _buttonScrollRight;
		private Button _buttonShare;

		private Media[] _medias;
		private Vector3 _mousePositionStart = new Vector3();
		private Vector3 _contentPositionStart = new Vector3();
		private Vector3 _contentPositionCurrent = new Vector3();
		private Vector3 _mediaScale = new Vector3(1, 1, 1);
		private Vector3 _currrentMediaPosition = new Vector3();
		private Vector3 _nearestMediaPosition = new Vector3();

		/// <summary>
		/// Unbounded page counter that may be negative or exceed the media count, so media are
		/// always read through _getCurrentMediaIndex.
		/// </summary>
		private int _currentIndex = 0;
		private bool _isDisplay = false;
		/// <summary>
		/// _isScrolling is set by a press inside the central area, but _isScroll is set only once
		/// the pointer passes the drag threshold, so small taps never move the content.
		/// </summary>
		private bool _isScroll = false;
		private bool _isScrolling = false;
		private float _mouseTimeStart;
		private int _currentMediaIndex = 0;
		private int _nearestMediaIndex = 0;

		public PageHome ()
		{
		}

		public override void Init () 
		{
			pageName = "PageHome";
			base.Init ();

			_title = transform.Find ("Title").GetComponent<Image> ();
			_scrollContent = transform.Find ("ScrollContent").gameObject;
			_buttonScrollLeft = transform.Find ("ButtonScrollLeft").GetComponent<Button> ();
			_buttonScrollLeft.onClick.AddListener (_OnScrollLeft);
			_buttonScrollRight = transform.Find ("ButtonScrollRight").GetComponent<Button> ();
			_buttonScrollRight.onClick.AddListener (_OnScrollRight);
			_buttonShare = transform.Find ("ButtonShare").GetComponent<Button> ();
			_buttonShare.onClick.AddListener (_OnShare);

			int n = 0;
			int mediaTotal = Config.instance.mediaModels.Length;
			_medias = new Media[mediaTotal];
			UnityEngine.Object refMedia = Resources.Load<UnityEngine.Object> ("Prefabs/Media");
			foreach (ModelMedia mediaModel in Config.instance.mediaModels) {
				GameObject media = UnityEngine.Object.Instantiate(refMedia) as GameObject;
				media.transform.SetParent (_scrollContent.transform, false);
				media.transform.localScale = new Vector3(1, 1, 1);
				Media component = media.GetComponent<Media>();
				component.Init (mediaModel);
				component.onPlayed += _OnMediaPlayed;
				component.onButtonClicked += _onResetScroll;
				_medias[n] = component;
				// Only the first media starts active; _updateScroll activates the others as they
				// come into view.
				if (n > 0) media.SetActive(false);

				n++;
			}
			
			// These ±150 offsets are undone by the MoveBy calls in Show and applied again by Hide,
			// so all three places must change together.
			MoveInit(_buttonScrollLeft.gameObject, -150, 0);
			MoveInit(_buttonScrollRight.gameObject, 150, 0);

			Resize (stageWidth, stageHeight);
		}

		public override void Show()
		{
			base.Show ();
			_isDisplay = true;

			// Every media is reset first, then only the wrapped current one is shown.
			foreach (Media media in _medias) media.Reset();
			Media currentMedia = _medias[_getCurrentMediaIndex(_currentIndex)];
			currentMedia.Show(true);

			FadeInit (_title.gameObject, 0);
			FadeInit (_buttonShare.gameObject, 0);
			FadeTo (_title.gameObject, 1, 0.5f, 0f);
			MoveBy (_buttonScrollLeft.gameObject, 150, 0, 0.5f, 0.25f);
			MoveBy (_buttonScrollRight.gameObject, -150, 0, 0.5f, 0.25f);
			// ShowComplete is attached to this tween because, with a 0.5 s delay and a 0.5 s
			// duration, it ends last at 1.0 s (the arrows end at 0.75 s).
			FadeTo (_buttonShare.gameObject, 1, 0.5f, 0.5f, "ShowComplete");
		}

		public override void Hide()
		{
			base.Hide ();
			_isDisplay = false;
			
			Media currentMedia = _medias[_getCurrentMediaIndex(_currentIndex)];
			currentMedia.Hide (true);

			FadeTo (_title.gameObject, 0, 0.25f, 0f);
			MoveBy (_buttonScrollLeft.gameObject, -150, 0, 0.25f, 0);
			MoveBy (_buttonScrollRight.gameObject, 150, 0, 0.25f, 0);
			FadeTo (_buttonShare.gameObject, 0, 0.25f, 0f, "HideComplete");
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

			if (isInit && _isDisplay) 
			{
				//mouse
				if (Input.GetMouseButtonDown(0) && _checkSide() ) {
					_isScroll = false;
					_isScrolling = true;
					_mousePositionStart.x = Input.mousePosition.x;
					_mouseTimeStart = Time.time;
					_contentPositionStart.x = _scrollContent.transform.localPosition.x;
				}

				if (_isScrolling) {
					if (!_isScroll) {
						if (Input.GetMouseButton(0)) {
							// The pointer must travel more than 1% of stageWidth before the
							// gesture counts as a drag; then any running snap tween is stopped and
							// the current media is hidden.
							float refDistance = 0.01f * stageWidth;
							float distance = Input.mousePosition.x - _mousePositionStart.x;
							if (Mathf.Abs(distance) > refDistance) {
								iTween.StopByName("scrollContentTween");
								_isScroll = true;
								_ScrollInit();
							}
						}
					}
					else {
						if (Input.GetMouseButtonUp(0)) {
							_isScrolling = false;
							float refDistance1 = 0.1f * stageWidth;
							float refDistance2 = 0.3f * stageWidth;
							float distance = Input.mousePosition.x - _mousePositionStart.x;
							float refTime = 0.5f;
							float time = Time.time - _mouseTimeStart;

							// A swipe changes page if it is quick (under 0.5 s) and longer than
							// 10% of stageWidth, or slow and longer than 30%. With stageWidth
							// 1000, a 150-unit drag over 0.3 s changes page, but the same drag
							// over 1 s springs back; a duration of exactly 0.5 s matches neither
							// case. A positive distance (dragging right) goes to the previous
							// page.
							if ((time < refTime && Mathf.Abs(distance) > refDistance1) ||
							    (time > refTime && Mathf.Abs(distance) > refDistance2)) {
								if (distance > 0) {
									_currentIndex -= 1;
								}
								else if (distance < 0) {
									_currentIndex += 1;
								}
							}

							// Always snaps, either to the new page or back to the old one.
							_ScrollStart("easeOutQuad");
						}

						//drag scroll
						if (Input.GetMouseButton(0)) {
							// Content follows the pointer 1:1 from where it was at press time.
							_contentPositionCurrent.x = _contentPositionStart.x + (Input.mousePosition.x - _mousePositionStart.x);
							_scrollContent.transform.localPosition = _contentPositionCurrent;
							_updateScroll();
						}
					}
				}
			}
		}

		private bool _checkSide()
		{
			// Dividing by scaleFactor puts the screen x in stage units before it is compared with
			// stageWidth, leaving a 5% margin on each side.
			return (Input.mousePosition.x / scaleFactor > 0.05f * stageWidth && Input.mousePosition.x / scaleFactor < stageWidth - 0.05f * stageWidth);
		}

		private int _getCurrentMediaIndex(int currentIndex)
		{
			int mediaIndex = currentIndex % _medias.Length;
			// Negative counters wrap backwards because C# % keeps the sign of the dividend: with 3
			// medias, -1 gives 2 + 0 = 2 and -3 gives 2 + (-2) = 0. At least one media is
			// required.
			if (currentIndex < 0) mediaIndex = (_medias.Length - 1) + (currentIndex + 1) % _medias.Length;
			
			return mediaIndex;
		}

		private void _updateScroll()
		{
			Vector3 position = _scrollContent.transform.localPosition;
			_contentPositionCurrent.x = position.x;
			// index is the page closest to the view, and offset is the content's distance from
			// that page's rest position. Example with stageWidth 1000 and x = -1300: index 1,
			// offset -300, offsetRatio -0.6.
			int index = Mathf.RoundToInt(-_contentPositionCurrent.x / stageWidth );
			float offset = _contentPositionCurrent.x + index * stageWidth;
			float offsetRatio = (offset) / (stageWidth / 2);

			// Scale shrinks by at most 10% and reaches 0.9 once |offsetRatio| is 2/3 or more; in
			// the example it is 1 - 0.9*0.1 = 0.91. The current media and its neighbour share this
			// scale.
			_mediaScale.x = _mediaScale.y = 1 - Mathf.Min(1, Mathf.Abs(offsetRatio * 1.5f)) * 0.1f ;
			
			//current media
			int lastCurrentMediaIndex = _currentMediaIndex;
			_currentMediaIndex = _getCurrentMediaIndex (index);
			_currrentMediaPosition.x = index * stageWidth;
			_medias[_currentMediaIndex].transform.localPosition = _currrentMediaPosition;
			_medias[_currentMediaIndex].transform.localScale = _mediaScale;

			//near media
			int nearestMediaIndexLast = _nearestMediaIndex;
			// A positive offset means the content moved right and reveals the previous page on the
			// left; otherwise the next page is revealed. Both cases wrap at the array ends.
			if (offsetRatio > 0.0f) {
				_nearestMediaIndex = (_currentMediaIndex - 1) >= 0 ? (_currentMediaIndex - 1) : (_medias.Length - 1);
				_nearestMediaPosition.x = (index - 1) * stageWidth;
			}
			else {
				_nearestMediaIndex = (_currentMediaIndex + 1) < _medias.Length ? (_currentMediaIndex + 1) : 0;
				_nearestMediaPosition.x = (index + 1) * stageWidth;
			}
			_medias[_nearestMediaIndex].transform.localPosition = _nearestMediaPosition;
			_medias[_nearestMediaIndex].transform.localScale = _mediaScale;

			//reset scroll
			if (nearestMediaIndexLast != _nearestMediaIndex) {
				if (nearestMediaIndexLast != _currentMediaIndex) {
					_medias[nearestMediaIndexLast].gameObject.SetActive(false);
				}

				if (_nearestMediaIndex != lastCurrentMediaIndex) {
					_medias[_nearestMediaIndex].gameObject.SetActive(true);
					_medias[_nearestMediaIndex].Reset();
				}
			}
		}

		private void _ScrollInit()
		{
			int index = _getCurrentMediaIndex(_currentIndex);
			Media currentMedia = _medias[index];
			// Hides the current media with false as soon as movement starts; _ScrollToComplete
			// later shows the media it lands on.
			currentMedia.Hide(false);
		}

		private void _ScrollStart(string ease)
		{
			// The tween is named so that drags and button presses can stop it. _updateScroll runs
			// on each tween update to place the media, and _ScrollToComplete runs at the end.
			iTween.StopByName("scrollContentTween");
			iTween.MoveTo(_scrollContent, iTween.Hash("name", "scrollContentTween", "x", -_currentIndex * stageWidth, "time", 0.8f, "easeType", ease, "onupdate", "_updateScroll", "onupdatetarget", gameObject, "islocal", true, "oncompletetarget", gameObject, "oncomplete", "_ScrollToComplete") );
		}

		private void _ScrollToComplete()
		{
			int index = _getCurrentMediaIndex(_currentIndex);
			Media currentMedia = _medias[index];
			currentMedia.Show(false);

			Media nearestMedia = _medias[_nearestMediaIndex];
			// The neighbour left by the last _updateScroll is reset once the content has settled.
			nearestMedia.Reset();
		}

		private void _onResetScroll()
		{
			// Hooked to each media's button click; clearing both flags stops Render from treating
			// that press as a drag or swipe.
			_isScroll = false;
			_isScrolling = false;
		}

		private void _OnMediaPlayed(ModelMedia mediaModel)
		{
			// Stores the chosen media in Config, then opens the Mode page.
			Config.instance.userMediaModel = mediaModel;
			ChangePage((int)Pages.Mode);
		}

		private void _OnScrollLeft()
		{
			_ScrollInit();
			_currentIndex -= 1;
			// Arrow buttons use easeInOutQuad, while a released swipe uses easeOutQuad.
			_ScrollStart("easeInOutQuad");
		}

		private void _OnScrollRight()
		{
			_ScrollInit();
			_currentIndex += 1;
			_ScrollStart ("easeInOutQuad");
		}

		private void _OnShare()
		{
			ChangePage((int)Pages.Share);
		}
    }
} 
