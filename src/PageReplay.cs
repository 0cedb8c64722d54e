/*
 * End-of-playback page with a replay button that opens the Video page, a close button back to
 * Home, and up to three share buttons. A share button is kept only if its paramShare number in
 * Config is non-zero. Disabled buttons are hidden and leave a null slot in _buttonShares, which
 * every loop skips. Resize lays out the kept buttons as a centred row.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;

namespace Quatelix
{
	public class PageReplay : PageAbstract
	{
		private Text _title;
		private Button _buttonClose;
		private Button _buttonReplay;
		private Button[] _buttonShares;
		
		public PageReplay()
		{
		}
		
		public override void Init() 
		{
			pageName = "PageReplay";
			base.Init ();

			_title = transform.Find ("Title").GetComponent<Text> ();
			_title.text = UtilLocalization.AddSpaces( Config.instance.GetText("pageReplayTitle") );

			_buttonClose = transform.Find ("ButtonClose").GetComponent<Button> ();
			_buttonClose.onClick.AddListener (_OnClose);

			_buttonReplay = transform.Find ("ButtonReplay").GetComponent<Button> ();
			_buttonReplay.transform.Find ("Text").GetComponent<Text> ().text = UtilLocalization.AddSpaces( Config.instance.GetText("pageReplayReplay") );
			_buttonReplay.onClick.AddListener (_OnReplay);

			string[] buttonShareNames = new string[] { "Facebook", "Twitter", "Weibo" };
			// Handlers are matched to names by position, so both arrays must keep the same order.
			UnityAction[] buttonShareCalls = new UnityAction[] { _OnShareFacebook, _OnShareTwitter, _OnShareWeibo };
			_buttonShares = new Button[buttonShareNames.Length];
			int n = 0;
			foreach (string buttonShareName in buttonShareNames) {
				Button button = transform.Find ("ButtonShare" + buttonShareName).GetComponent<Button> ();
				// A value of 0, for example for paramShareWeibo, hides that button and leaves its
				// slot null.
				if (Config.instance.GetNum("paramShare" + buttonShareName) != 0) {
					button.onClick.AddListener( buttonShareCalls[n] );
					_buttonShares[n] = button;
				}
				else {
					button.gameObject.SetActive(false);
				}
				n++;
			}

			Resize (stageWidth, stageHeight);
		}
		
		public override void Show()
		{
			base.Show ();

			foreach (Button buttonShare in _buttonShares) {
				if (buttonShare != null) {
					FadeInit (buttonShare.gameObject, 0);
					ScaleInit (buttonShare.gameObject, 1.2f);
				}
			}
			FadeInit (_title.gameObject, 0);
			MoveInit (_title.gameObject, 0, -20);

			FadeInit (_buttonReplay.gameObject, 0);
			// The close button is made fully visible at once rather than faded in.
			FadeInit (_buttonClose.gameObject, 1);

			foreach (Button buttonShare in _buttonShares) {
				if (buttonShare != null) {
					FadeTo (buttonShare.gameObject, 1, 0.5f, 0f);
					ScaleTo (buttonShare.gameObject, 1, 0.5f, 0f);
				}
			}

			MoveBy (_title.gameObject, 0, 20, 0.5f, 0.25f);
			FadeTo (_title.gameObject, 1, 0.5f, 0.25f);

			// ShowComplete is attached to the replay fade because it ends last at 1.0 s (0.5 s
			// delay + 0.5 s).
			FadeTo (_buttonReplay.gameObject, 1, 0.5f, 0.5f, "ShowComplete");
		}
		
		public override void Hide()
		{
			base.Hide ();

			foreach (Button buttonShare in _buttonShares) {
				if (buttonShare != null) {
					FadeTo (buttonShare.gameObject, 0, 0.25f, 0f);
				}
			}
			FadeTo (_title.gameObject, 0, 0.25f, 0f);
			FadeTo (_buttonReplay.gameObject, 0, 0.25f, 0f, "HideComplete");
		}
		
		public override void Render()
		{
			base.Render();
		}

		public override void Resize(float stageWidth, float stageHeight)
		{
			base.Resize (stageWidth, stageHeight);

			if (isInit) 
			{
				int buttonShareCount = 0;
				float width = 0;
				foreach (Button buttonShare in _buttonShares) {
					if (buttonShare != null) {
						buttonShareCount++;
						// The width comes from the last enabled button, so the spacing relies on
						// all share buttons having equal widths.
						width = buttonShare.GetComponent<RectTransform> ().rect.width;
					}
				}
				// Buttons sit 1.2 widths apart, centred on 0: with three 100-wide buttons x starts
				// at -(2*100*1.2)/2 = -120, giving -120, 0 and 120, while a single button sits at
				// 0. The row sits 4% of stageHeight below centre.
				float x = (buttonShareCount > 1) ? -(buttonShareCount - 1) * width * 1.2f / 2 : 0;
				float y = stageHeight * -0.04f;

				foreach (Button buttonShare in _buttonShares) {
					if (buttonShare != null) {
						buttonShare.transform.localPosition = new Vector3(x, y, 0);
						x += width * 1.2f;
					}
				}
			}
		}

		private void _OnClose()
		{
			FadeTo (_buttonClose.gameObject, 0, 0.25f);

			ChangePage ((int)Pages.Home);
		}

		private void _OnReplay()
		{
			ChangePage ((int)Pages.Video);
		}

		private void _OnShareFacebook()
		{
			UtilShare.Facebook (Config.instance.shareURL);
		}

		private void _OnShareTwitter()
		{
			// The localized Twitter text carries a {{shareURL}} placeholder that is replaced with
			// the share URL, while Facebook and Weibo receive the bare URL.
			string shareTextWithURL = Config.instance.GetText ("paramShareTwitterContent").Replace ("{{shareURL}}", Config.instance.shareURL);
			UtilShare.Twitter (shareTextWithURL);
		}

		private void _OnShareWeibo()
		{
			UtilShare.Weibo (Config.instance.shareURL);
		}
    }
} 
