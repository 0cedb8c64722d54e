/*
 * Starts the app and switches between full-screen pages, one at a time. Start builds an array of
 * page controllers indexed by the Pages enum, hides them all and opens the Age or Preload page.
 * Update passes stage size changes to every page. A page switch is a three-step handshake over
 * page events: hide the old page, show the new one, then listen to its onPageChanged. The stage's
 * raycaster is off in between, so taps are ignored during the transition.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace Quatelix
{
	public class Main : MonoBehaviour
	{
		private PageAbstract[] _pages;
		private GameObject _stage;
		private RectTransform _stageRect;
		private float _stageWidth;
		private float _stageHeight;
		private GraphicRaycaster _raycaster;
		private int _currentPage = -1;
		private int _previousPage = -1;

		void Start ()
		{
			Config.instance.Init();

			// The screen stays on while videos play or download.
			Screen.sleepTimeout = SleepTimeout.NeverSleep;

			// get stage of fill all
			_stage = GameObject.Find ("Stage");
			_stageRect = _stage.GetComponent<RectTransform> ();
			_raycaster = _stage.GetComponent<GraphicRaycaster> ();

			// init page controllers
			int pageTotal = Enum.GetNames (typeof(Pages)).Length;
			// Every Pages name needs an entry below, since the loops over _pages use each slot.
			_pages = new PageAbstract[pageTotal];
			_pages [(int)Pages.Age] = GameObject.Find ("PageAge").GetComponent<PageAbstract> ();
			_pages [(int)Pages.Preload] = GameObject.Find ("PagePreload").GetComponent<PageAbstract> ();
			_pages [(int)Pages.Home] = GameObject.Find ("PageHome").GetComponent<PageAbstract> ();
			_pages [(int)Pages.Share] = GameObject.Find ("PageShare").GetComponent<PageAbstract> ();
			_pages [(int)Pages.Mode] = GameObject.Find ("PageMode").GetComponent<PageAbstract> ();
			_pages [(int)Pages.Tutorial] = GameObject.Find ("PageTutorial").GetComponent<PageAbstract> ();
			_pages [(int)Pages.Video] = GameObject.Find ("PageVideo").GetComponent<PageAbstract> ();
			_pages [(int)Pages.Replay] = GameObject.Find ("PageReplay").GetComponent<PageAbstract> ();

			// hide all pages
			foreach (PageAbstract page in _pages) {
				page.gameObject.SetActive(false);
			}

			// make the app to ask age, only with DEBUG mode set to TRUE
			if(Config.instance.DEBUG){
				PlayerPrefs.DeleteKey("ageValid");
			}

			// manage if it's a first time
			int isAgeValid = PlayerPrefs.GetInt ("ageValid");
			// GetInt returns 0 for a missing key, so a first launch, or a launch with no saved
			// locale, opens the Age page.
			if(isAgeValid == 1 && PlayerPrefs.HasKey("localeCode")){
				OnPageChange((int)Pages.Preload);
			}else{
				OnPageChange((int)Pages.Age);
			}
		}

		void Update ()
		{
			// Both stored sizes start at 0, so the first frame with a laid-out stage resizes all
			// pages; after that, only a real size change does.
			if(_stageWidth != _stageRect.rect.width || _stageHeight != _stageRect.rect.height){
				_stageWidth = _stageRect.rect.width;
				_stageHeight = _stageRect.rect.height;

				foreach (PageAbstract page in _pages) {
					page.Resize(_stageWidth,_stageHeight);
				}
			}
		}

		/// <summary>
		/// Only the shown page's onPageChanged is subscribed, so removing it here stops the leaving
		/// page from asking for another switch mid-transition. _previousPage is -1 only on the
		/// first call, which skips the hide step.
		/// </summary>
		private void OnPageChange(int page){
			Debug.Log("OnPageChange : "+(Pages)page);
			_raycaster.enabled = false;

			_previousPage = _currentPage;
			_currentPage = page;

			if(_previousPage != -1){
				_pages[_previousPage].onPageChanged -= OnPageChange;
				_pages[_previousPage].onPageHided += OnPageChangeHideComplete;
				_pages[_previousPage].Hide();
			}else{
				OnPageChangeHideComplete(-1);
			}
		}

		private void OnPageChangeHideComplete(int page){
			if(_previousPage != -1){
				_pages[_previousPage].onPageHided -= OnPageChangeHideComplete;
			}

			_pages[_currentPage].onPageShowed += OnPageChangeShowComplete;
			_pages[_currentPage].Show();
		}

		private void OnPageChangeShowComplete(int page){
			_pages[_currentPage].onPageShowed -= OnPageChangeShowComplete;
			_pages[_currentPage].onPageChanged += OnPageChange;
			_raycaster.enabled = true;
		}
	}

}
