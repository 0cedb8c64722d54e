/*
 * Plays a sequence of tutorial steps. Init instantiates one Tuto prefab per ModelTuto under
 * TutoContent and subscribes each one to _OnTutoComplete. Show resets every step and starts at
 * index 0. Each completion advances the index, and steps whose mode differs from
 * Config.instance.userMode are passed over at once. After the last step the Video page opens. Skip
 * also jumps to Video, and Close returns to Home.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Quatelix
{
	public class PageTutorial : PageAbstract
	{
		private GameObject _tutoContent;
		private Button _buttonClose;
		private Tuto[] _tutos;
		/// <summary>
		/// Index of the step being shown. It equals _tutos.Length once the sequence has ended,
		/// which Hide checks before touching a step.
		/// </summary>
		private int _currentTutoIndex;
		private Button _buttonSkip;
		
		public PageTutorial():base(){}
		
		public override void Init(){
			pageName = "PageTutorial";
			base.Init();

			_tutoContent = transform.Find("TutoContent").gameObject;
			
			_buttonClose = transform.Find("ButtonClose").GetComponent<Button>();
			_buttonClose.onClick.AddListener(_OnClose);
			
			_buttonSkip = transform.Find("ButtonSkip").GetComponent<Button>();
			Text buttonSkipText = _buttonSkip.transform.Find("Text").GetComponent<Text>();
			buttonSkipText.text = UtilLocalization.AddSpaces(Config.instance.GetText("pageTutoSkip"));
			_buttonSkip.onClick.AddListener(_OnSkip);
			
			//tutos
			ModelTuto[] tutoModels = {
				new ModelTuto(1, "Headset", "pageTutoCardboardStep1Text1", "pageTutoCardboardStep1Text2"),
				new ModelTuto(1, "Move", "pageTutoCardboardStep2Text1", "pageTutoCardboardStep2Text2"),
				new ModelTuto(0, "Headset", "pageTutoNormalStep1Text1", "pageTutoNormalStep1Text2"),
				new ModelTuto(0, "Move", "pageTutoNormalStep2Text1", "pageTutoNormalStep2Text2")
			};
			
			int i = 0;
			int length = tutoModels.Length;
			_tutos = new Tuto[length];
			Object prefab = Resources.Load<Object>("Prefabs/Tuto");
			foreach(ModelTuto tutoModel in tutoModels){
				GameObject tutoGO = Instantiate(prefab) as GameObject;
				// Parenting with worldPositionStays false, then resetting the scale to 1, keeps
				// each step in TutoContent's local layout.
				tutoGO.transform.SetParent(_tutoContent.transform, false);
				tutoGO.transform.localScale = new Vector3(1f, 1f, 1f);
				Tuto tuto = tutoGO.GetComponent<Tuto>();
				tuto.Init(tutoModel);
				// Each step's completion drives the sequence forward.
				tuto.onComplete += _OnTutoComplete;
				_tutos[i] = tuto;
				i++;
			}
			
			//resize
			Resize(stageWidth, stageHeight);
		}
		
		public override void Show(){
			base.Show();
			
			foreach(Tuto tuto in _tutos){
				tuto.Reset();
			}
			
			_currentTutoIndex=0;
			_PlayTuto();

			FadeInit(_buttonSkip.gameObject, 0f);
			// The close button starts fully visible. Only Skip fades in, and its fade carries
			// ShowComplete.
			FadeInit(_buttonClose.gameObject, 1f);
			FadeTo(_buttonSkip.gameObject, 1f, 0.5f, 0.25f, "ShowComplete");
		}
		
		public override void Hide(){
			base.Hide();
			
			if(_currentTutoIndex<_tutos.Length){
				Tuto tuto = _tutos[_currentTutoIndex];
				tuto.Hide();
			}

			FadeTo(_buttonSkip.gameObject, 0f, 0.3f, 0f, "HideComplete");
		}		
		
		public override void Render(){
			base.Render();
		}
		
		private void _PlayTuto(){
			Tuto tuto = _tutos[_currentTutoIndex];
			// A step for another mode is completed at once through _OnTutoComplete. Consecutive
			// mismatches are therefore skipped in one call chain until a matching step or the end
			// is reached.
			if(tuto.GetMode()==Config.instance.userMode){
				tuto.Show();
			}else{
				_OnTutoComplete();
			}
		}
		
		private void _OnTutoComplete(){
			_currentTutoIndex++;
			if(_currentTutoIndex<_tutos.Length){
				_PlayTuto();
			}else{
				// The Video page follows the last step; Skip goes to the same page.
				ChangePage((int)Pages.Video);
			}
		}
		
		private void _OnClose(){
			// The close button fades out while the page change starts.
			FadeTo(_buttonClose.gameObject, 0f, 0.25f, 0f);
			ChangePage((int)Pages.Home);
		}
		
		private void _OnSkip(){
			ChangePage((int)Pages.Video);
		}
	}
}
