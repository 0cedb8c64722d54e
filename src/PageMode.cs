/*
 * Shows a localized title and two mode buttons. Picking one writes Config.instance.userMode (1 for
 * the cardboard button, 0 for the normal one) and opens the Tutorial page, while the close button
 * returns to Home. Show animates the buttons from transparent and 1.2× scale down to full size and
 * slides the title in.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Quatelix
{
	public class PageMode : PageAbstract
	{
		private Text _title;
		private Button _buttonClose;
		private Button _buttonModeCardboard;
		private Button _buttonModeNormal;
		
		public PageMode()
		{
		}
		
		public override void Init() 
		{
			pageName = "PageMode";
			base.Init ();
			
			_title = transform.Find ("Title").GetComponent<Text> ();
			// Every label here is looked up in Config by key and passed through
			// UtilLocalization.AddSpaces before display.
			_title.text = UtilLocalization.AddSpaces( Config.instance.GetText("pageModeTitle") );

			_buttonClose = transform.Find ("ButtonClose").GetComponent<Button> ();
			_buttonClose.onClick.AddListener (_OnClose);
			
			_buttonModeCardboard = transform.Find ("ButtonModeCardboard").GetComponent<Button> ();
			_buttonModeCardboard.transform.Find ("Text1").GetComponent<Text> ().text = UtilLocalization.AddSpaces( Config.instance.GetText("pageModeModeCardboardText1") );
			_buttonModeCardboard.transform.Find ("Text2").GetComponent<Text> ().text = UtilLocalization.AddSpaces( Config.instance.GetText("pageModeModeCardboardText2") );
			_buttonModeCardboard.onClick.AddListener (_OnModeCardboard);
			
			_buttonModeNormal = transform.Find ("ButtonModeNormal").GetComponent<Button> ();
			_buttonModeNormal.transform.Find ("Text1").GetComponent<Text> ().text = UtilLocalization.AddSpaces( Config.instance.GetText("pageModeModeNormalText1") );
			_buttonModeNormal.transform.Find ("Text2").GetComponent<Text> ().text = UtilLocalization.AddSpaces( Config.instance.GetText("pageModeModeNormalText2") );
			_buttonModeNormal.onClick.AddListener (_OnModeNormal);
			
			Resize (stageWidth, stageHeight);
		}
		
		public override void Show()
		{
			base.Show ();

			FadeInit (_buttonModeCardboard.gameObject, 0);
			ScaleInit(_buttonModeCardboard.gameObject, 1.2f);

			FadeInit (_buttonModeNormal.gameObject, 0);
			ScaleInit (_buttonModeNormal.gameObject, 1.2f);

			FadeInit (_title.gameObject, 0);
			// The title starts 20 units low, and the MoveBy below lifts it back by the same 20.
			MoveInit (_title.gameObject, 0, -20);

			FadeInit (_buttonClose.gameObject, 0);

			FadeTo (_buttonModeCardboard.gameObject, 1, 0.5f, 0f);
			ScaleTo (_buttonModeCardboard.gameObject, 1, 0.5f, 0f);

			FadeTo (_buttonModeNormal.gameObject, 1, 0.5f, 0f);
			ScaleTo (_buttonModeNormal.gameObject, 1, 0.5f, 0f);

			MoveBy (_title.gameObject, 0, 20, 0.5f, 0.25f);
			// ShowComplete is attached to the title tween because it ends last at 0.75 s (0.25 s
			// delay + 0.5 s); the close button ends at 0.7 s.
			FadeTo (_title.gameObject, 1, 0.5f, 0.25f, "ShowComplete");

			FadeTo (_buttonClose.gameObject, 1, 0.3f, 0.4f);
		}
		
		public override void Hide()
		{
			base.Hide ();
			
			FadeTo (_buttonModeCardboard.gameObject, 0, 0.25f, 0f);
			FadeTo (_buttonModeNormal.gameObject, 0, 0.25f, 0f);
			// The close button is not faded here; _OnClose fades it on its own path.
			FadeTo (_title.gameObject, 0, 0.25f, 0f, "HideComplete");
		}
		
		public override void Render()
		{
			base.Render();
		}

		public void _OnClose()
		{
			FadeTo (_buttonClose.gameObject, 0, 0.25f);

			ChangePage((int)Pages.Home);
		}

		public void _OnModeCardboard()
		{
			_selectMode(1);
		}

		public void _OnModeNormal()
		{
			_selectMode(0);
		}

		/// <summary>
		/// Config.instance.userMode is written before the page change is requested.
		/// </summary>
		private void _selectMode(int mode)
		{
			Config.instance.userMode = mode;
			ChangePage ((int)Pages.Tutorial);
		}
    }
} 
