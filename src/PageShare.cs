/*
 * Runs the share screen. Init localizes the title and links the close button to the Home page. For
 * each share service, Init either wires its button to a handler or hides the button when that
 * service's config number is zero. Enabled buttons sit at their service's index in _buttonShares
 * and disabled ones leave a null slot, which Resize, Show and Hide all skip. Resize centres the
 * enabled buttons in one row. Show and Hide tween the buttons with the title and close button,
 * whose fade carries the ShowComplete or HideComplete name.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Quatelix
{
	public class PageShare : PageAbstract
	{

		private Text _title;
		private Button _buttonClose;
		/// <summary>
		/// One slot per entry of shareNames. A slot stays null when that service is switched off in
		/// config.
		/// </summary>
		private Button[] _buttonShares;

		public PageShare():base(){}

		public override void Init(){
			pageName = "PageShare";
			base.Init();
			
			//title
			_title = transform.Find("Container").Find("Title").GetComponent<Text>();
			_title.text = UtilLocalization.AddSpaces(Config.instance.GetText("pageShareTitle"));
						
			//button close
			_buttonClose = transform.Find("ButtonClose").GetComponent<Button>();
			_buttonClose.onClick.AddListener(_OnClose);
			
			//button shares
			string[] shareNames = {"Facebook", "Twitter", "Weibo"};
			// Handlers match shareNames by index, so both arrays must keep the same order and
			// length.
			UnityEngine.Events.UnityAction[] shareActions = {_OnShareFacebook, _OnShareTwitter, _OnShareWeibo};
			_buttonShares = new Button[shareNames.Length];
			int i=0;
			foreach(string shareName in shareNames){
				Button buttonShare = transform.Find("Container").Find("ButtonShare"+shareName).GetComponent<Button>();
				// A zero value hides the button and leaves its slot null. The index i still
				// advances, so the later services keep their own slots.
				if(Config.instance.GetNum("paramShare"+shareName)!=0){
					buttonShare.onClick.AddListener(shareActions[i]);
					_buttonShares[i] = buttonShare;
				}else{
					buttonShare.gameObject.SetActive(false);
				}
				i++;
			}
			
			//resize
			Resize(stageWidth, stageHeight);
		}
		
		public override void Resize(float stageWidth, float stageHeight){
			base.Resize(stageWidth, stageHeight);
			
			//button shares
			if(isInit){
				int foundButtonShare = 0;
				float buttonShareWidth = 0f;
				foreach(Button buttonShare in _buttonShares){
					if(buttonShare!=null){
						foundButtonShare++;
						buttonShareWidth = buttonShare.GetComponent<RectTransform>().rect.width;
					}
				}
				// Every button gets the width of the last enabled one, with a step of 1.2 widths.
				// Example: three buttons 100 wide start at x = -(2*100*1.2)/2 = -120, giving -120,
				// 0 and 120, centred on zero.
				float buttonShareX = foundButtonShare==1?0f:-(foundButtonShare-1)*buttonShareWidth*1.2f/2;
				// The row sits 4% of the stage height below the parent's origin.
				float buttonShareY = stageHeight*-0.04f;
				foreach(Button buttonShare in _buttonShares){
					if(buttonShare!=null){
						buttonShare.transform.localPosition = new Vector3(buttonShareX, buttonShareY, 0f);
						buttonShareX += buttonShareWidth*1.2f;
					}
				}
			}
		}
		
		/// <summary>
		/// Each element is first set to its start state: invisible, buttons at scale 1.2, and the
		/// title 20 lower. The share buttons then tween in at once over 0.5 s, the title after 0.25
		/// s, and the close button after 0.4 s.
		/// </summary>
		public override void Show(){
			base.Show();
			foreach(Button buttonShare in _buttonShares){
				if(buttonShare!=null){
					FadeInit(buttonShare.gameObject, 0f);
					ScaleInit(buttonShare.gameObject, 1.2f);
				}
			}
			FadeInit(_title.gameObject, 0f);
			MoveInit(_title.gameObject, 0f, -20f);
			FadeInit(_buttonClose.gameObject, 0f);
			foreach(Button buttonShare in _buttonShares){
				if(buttonShare!=null){
					FadeTo(buttonShare.gameObject, 1f, 0.5f, 0f);
					ScaleTo(buttonShare.gameObject, 1f, 0.5f, 0f);
				}
			}
			MoveBy(_title.gameObject, 0f, 20f, 0.5f, 0.25f);
			FadeTo(_title.gameObject, 1f, 0.5f, 0.25f);
			FadeTo(_buttonClose.gameObject, 1f, 0.3f, 0.4f, "ShowComplete");
		}
		
		public override void Hide(){
			base.Hide();
			foreach(Button buttonShare in _buttonShares){
				if(buttonShare!=null){
					FadeTo(buttonShare.gameObject, 0f, 0.25f, 0f);
				}
			}
			FadeTo(_title.gameObject, 0f, 0.25f, 0f);
			FadeTo(_buttonClose.gameObject, 0f, 0.25f, 0f, "HideComplete");
		}
		
		public override void Render(){
			base.Render();
		}
		
		private void _OnClose(){
			ChangePage((int)Pages.Home);
		}
		
		private void _OnShareFacebook(){
			UtilShare.Facebook(Config.instance.shareURL);
		}
		
		private void _OnShareTwitter(){
			// The {{shareURL}} placeholder in the configured text is replaced by the share URL.
			string content = Config.instance.GetText("paramShareTwitterContent").Replace("{{shareURL}}", Config.instance.shareURL);
			UtilShare.Twitter(content);
		}
		
		private void _OnShareWeibo(){
			UtilShare.Weibo(Config.instance.shareURL);
		}
	}
}
