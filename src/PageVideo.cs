/*
 * Plays a spherical video, with optional extra audio tracks mixed by head direction, under an
 * on-screen control bar that fades out. Init gathers the sphere's AudioSources and media player
 * into four named ModelSound entries and wires the controls. Show loads the video and clips, turns
 * the sphere to the current camera yaw, and picks a stereo or single camera by userMode. Render
 * polls until the needed sounds report ready; _OnReady then starts playback and fades the page in,
 * and _OnVideoStart applies the volume state and reveals the controls. HideComplete stops and
 * unloads everything and clears _currentMediaModel.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Quatelix
{
	public class PageVideo : PageAbstract
	{
		//animation
		private bool _isDisplay;

		//model
		private ModelMedia _currentMediaModel;
		
		//audio
		private AudioSource _audioLeft;
		private AudioSource _audioRight;
		private AudioSource _audioBack;

		//sound
		private ModelSound[] _soundModels;
		
		//vr
		private GameObject _sphereVideo;
		/// <summary>
		/// Camera yaw at Show time. The sphere is turned by it, and Render subtracts it so the view
		/// angle is measured from where the user faced at start.
		/// </summary>
		private float _sphereAngleGapY;
		/// <summary>
		/// False until the required sounds report ready. Render polls while it is false and mixes
		/// audio once it is true.
		/// </summary>
		private bool _isReady;
		private bool _isPlaying;
		private MediaPlayerCtrl _media;
		private GameObject _camera;
		private Camera _cameraCenter;
		private Camera _cameraLeft;
		private Camera _cameraRight;

		//ui
		private Image _background;
		private Button _buttonScreen;
		private Button _buttonClose;
		private Image _controlContent;
		private Button _buttonTogglePlay;
		private Button _buttonTogglePause;
		private Button _buttonVolumeOn;
		private Button _buttonVolumeOff;
		private Slider _timeline;
		
		/// <summary>
		/// Not reset by Show, so a muted state carries over to the next video through
		/// _OnVideoStart.
		/// </summary>
		private bool _isVolume=true;
		private bool _isUIDisplay=true;
		/// <summary>
		/// Time.time of the last UI show. Render hides the controls 4 s after it.
		/// </summary>
		private float _uiDisplayTime;
		
		public PageVideo():base(){}

		public override void Init(){
			pageName = "PageVideo";
			base.Init();

			//sound3d
			_sphereVideo = GameObject.Find("SphereVideo");
			var audioSources = _sphereVideo.GetComponents<AudioSource>();
			_audioLeft = audioSources[0];
			_audioRight = audioSources[1];
			_audioBack = audioSources[2];
			_media = _sphereVideo.GetComponent<MediaPlayerCtrl>();
			// Four sources named front, left, right and back. Front is given the media player, and
			// the others get the sphere's first three AudioSources in component order.
			_soundModels = new ModelSound[4];
			_soundModels[0]=new ModelSound("front", null, _media, 0f, 0);
			_soundModels[1]=new ModelSound("left", _audioLeft, null, 0.5f, 1);
			_soundModels[2]=new ModelSound("right", _audioRight, null, 0.5f, -1);
			_soundModels[3]=new ModelSound("back", _audioBack, null, 1f, 0);
			
			//camera
			_camera = GameObject.Find("Camera");
			_cameraCenter = _camera.transform.Find("Camera_center").GetComponent<Camera>();
			_cameraRight = _camera.transform.Find("Camera_right").GetComponent<Camera>();
			_cameraLeft = _camera.transform.Find("Camera_left").GetComponent<Camera>();
			// Only the centre camera starts enabled. Show switches to the left and right pair when
			// userMode is 1.
			_cameraRight.enabled = false;
			_cameraLeft.enabled = false;
			
			//background
			_background = transform.Find("Background").GetComponent<Image>();
			Text textLoad = _background.transform.Find("Text").GetComponent<Text>();
			textLoad.text = UtilLocalization.AddSpaces(Config.instance.GetText("pageVideoLoad"));
			
			//hud
			_buttonScreen = transform.Find("ButtonScreen").GetComponent<Button>();
			_buttonScreen.onClick.AddListener(_OnScreen);
			_buttonClose = transform.Find("ButtonClose").GetComponent<Button>();
			_buttonClose.onClick.AddListener(_OnClose);
			_controlContent = transform.Find("ControlContent").GetComponent<Image>();
			_buttonTogglePlay = _controlContent.transform.Find("ButtonTogglePlay").GetComponent<Button>();
			Text textTogglePlay = _buttonTogglePlay.transform.Find("Text").GetComponent<Text>();
			textTogglePlay.text = UtilLocalization.AddSpaces(Config.instance.GetText("pageVideoPlay"));
			_buttonTogglePlay.onClick.AddListener(_OnToggle);
			_buttonTogglePause = _controlContent.transform.Find("ButtonTogglePause").GetComponent<Button>();
			Text textTogglePause = _buttonTogglePause.transform.Find("Text").GetComponent<Text>();
			textTogglePause.text = UtilLocalization.AddSpaces(Config.instance.GetText("pageVideoPause"));
			_buttonTogglePause.onClick.AddListener(_OnToggle);
			_buttonVolumeOn = _controlContent.transform.Find("ButtonVolumeOn").GetComponent<Button>();
			Text textVolumeOn = _buttonVolumeOn.transform.Find("Text").GetComponent<Text>();
			textVolumeOn.text = UtilLocalization.AddSpaces(Config.instance.GetText("pageVideoSoundOn"));
			_buttonVolumeOn.onClick.AddListener(_OnVolume);
			_buttonVolumeOff = _controlContent.transform.Find("ButtonVolumeOff").GetComponent<Button>();
			Text textVolumeOff = _buttonVolumeOff.transform.Find("Text").GetComponent<Text>();
			textVolumeOff.text = UtilLocalization.AddSpaces(Config.instance.GetText("pageVideoSoundOff"));
			_buttonVolumeOff.onClick.AddListener(_OnVolume);
			_timeline = _controlContent.transform.Find("Timeline").GetComponent<Slider>();
			_timeline.onValueChanged.AddListener(_onTimelineChange);
			
			//DEBUG
			transform.Find("ButtonA").GetComponent<Button>().onClick.AddListener(_OnA);
			transform.Find("ButtonB").GetComponent<Button>().onClick.AddListener(_OnB);

			//resize
			Resize(stageWidth, stageHeight);
		}
		
		//DEBUG
		private void _OnA(){
			// Debug controls: ButtonA and ButtonB step the centre camera's field of view by one
			// degree and print it on ButtonC's text.
			_cameraCenter.fieldOfView += 1f;
			transform.Find("ButtonC").Find("Text").GetComponent<Text>().text = "fov:" + _cameraCenter.fieldOfView;
		}

		private void _OnB() {
			_cameraCenter.fieldOfView -= 1f;
			transform.Find("ButtonC").Find("Text").GetComponent<Text>().text = "fov:" + _cameraCenter.fieldOfView;
		}

		public override void Show(){
			base.Show();
			_currentMediaModel = Config.instance.userMediaModel;
			
			//animation
			_isDisplay = true;
			
			//vr
			_isReady = false;
			_isPlaying = false;
			
			//ui
			_ResetUI();
			// Every playback and volume button stays hidden until _OnVideoStart picks the ones
			// that match the current state.
			_buttonTogglePlay.gameObject.SetActive(false);
			_buttonTogglePause.gameObject.SetActive(false);
			_buttonVolumeOff.gameObject.SetActive(false);
			_buttonVolumeOn.gameObject.SetActive(false);
			
			//rotation
			_sphereAngleGapY = _camera.transform.eulerAngles.y;
			// The yaw offset keeps the video's front aligned with the direction the camera faces
			// when the page opens.
			_sphereVideo.transform.rotation = Quaternion.Euler(270f, 180 + _sphereAngleGapY, 0f);

			if(Config.instance.userMode==1){
				_cameraCenter.enabled = false;
				_cameraLeft.enabled = true;
				_cameraRight.enabled = true;
			}else{
				_cameraCenter.enabled = true;
				_cameraLeft.enabled = false;
				_cameraRight.enabled = false;
			}

			//ui
			FadeInit(_background.gameObject, 1f);
			FadeInit(_background.transform.Find("Text").gameObject, 0);
			FadeTo(_background.transform.Find("Text").gameObject, 1, 0.5f, 0f);

			//change field of view
			_cameraCenter.fieldOfView = _currentMediaModel.videoFOV;

			//audio
			if(_currentMediaModel.isAudio3D){
				// Each clip is read from its WWW at once. Render waits for the sounds' IsReady
				// before playback starts.
				WWW streamAudioLeft = new WWW("file://" + _currentMediaModel.audioLeftLocalPath);
				_audioLeft.clip = streamAudioLeft.audioClip;
				WWW streamAudioRight = new WWW("file://" + _currentMediaModel.audioRightLocalPath);
				_audioRight.clip = streamAudioRight.audioClip;
				WWW streamAudioBack = new WWW("file://" + _currentMediaModel.audioBackLocalPath);
				_audioBack.clip = streamAudioBack.audioClip;
			}
			
			//video
			_media.Load("file://" + _currentMediaModel.videoLocalPath);

			// ShowComplete runs right away instead of after a tween, because the page only fades
			// in later from _OnReady.
			ShowComplete();
		}
		
		public override void Hide(){
			base.Hide();
			// The whole page fades to alpha 0 over 0.25 s, and HideComplete then releases
			// playback.
			iTween.FadeTo(base.gameObject, iTween.Hash("alpha", 0, "time", 0.25f, "oncomplete", "HideComplete"));
		}
		
		protected override void HideComplete(){
			base.HideComplete();
			
			//animation
			_isDisplay = false;
			
			//video
			_isPlaying = false;
			_isReady = false;
			
			//camera
			_isUIDisplay = false;
			_cameraCenter.enabled=true;
			_cameraLeft.enabled = false;
			_cameraRight.enabled = false;

			//stop sounds
			if(_currentMediaModel.isAudio3D){
				_audioLeft.Stop();
				_audioRight.Stop();
				_audioBack.Stop();
			}
			
			// OnEnd is cleared before unloading, so the end handler cannot move to the Replay page
			// afterwards.
			_media.OnEnd = null;
			_media.UnLoad();
			_currentMediaModel = null;
		}
		
		public override void Render(){
			base.Render();
			
			// _currentMediaModel is null outside Show–HideComplete, and the _isDisplay check keeps
			// Render from reading it then.
			if(isInit && _isDisplay){
				if(!_isReady){
					bool isSoundReady = true;
					if(_currentMediaModel.isAudio3D){
						foreach(ModelSound soundModel in _soundModels){
							if(!soundModel.IsReady()){
								isSoundReady = false;
							}
						}
					}else{
						// Without 3D audio, only the front source (the media player) has to be
						// ready.
						if(!_soundModels[0].IsReady()){
							isSoundReady = false;
						}
					}
					if(isSoundReady){
						_OnReady();
					}
				}else{
					if(_currentMediaModel.isAudio3D){
						var cameraVideoAngleY = _camera.transform.eulerAngles.y;
						// Turns the yaw so that facing the start direction yields 0. Example with
						// gap 0: yaw 0 → 180 → 180 → 0 rad → angle 0; yaw 90 → 270 → −π/2 → −0.5;
						// yaw 270 → 90 → +0.5. Angles run from −1 to 1, and the sign gives the
						// side.
						cameraVideoAngleY = cameraVideoAngleY>180f ? cameraVideoAngleY-180f : cameraVideoAngleY+180f;
						cameraVideoAngleY = cameraVideoAngleY>_sphereAngleGapY ? cameraVideoAngleY-_sphereAngleGapY : cameraVideoAngleY + (360-_sphereAngleGapY);
						var cameraVideoAngleRad = -(cameraVideoAngleY - 180) * Mathf.PI/180;
						var cameraVideoAngle = cameraVideoAngleRad / Mathf.PI;
						// With four sources this is 0.25, the same width _GetSoundByAngle uses.
						var soundHalfSize = 1f/(_soundModels.Length);
						ModelSound soundCurrent = _GetSoundByAngle(cameraVideoAngle);
						ModelSound soundPrevious = _GetSoundByAngle(cameraVideoAngle-soundHalfSize);
						ModelSound soundNext = _GetSoundByAngle(cameraVideoAngle + soundHalfSize);
						// The second source is the neighbour 0.25 ahead when it differs from the
						// current one, otherwise the one 0.25 behind.
						ModelSound soundCompute = soundCurrent.name!=soundNext.name ? soundNext : soundPrevious;
						// Volume falls by 2 per unit of distance from the source's angle. A source
						// at distance 0 gets 1, and at 0.25 it gets 0.5 before easing.
						var soundCurrentVolume = 1-Mathf.Abs(soundCurrent.angle - Mathf.Abs(cameraVideoAngle))*2;
						var soundComputeVolume = 1-Mathf.Abs(soundCompute.angle - Mathf.Abs(cameraVideoAngle))*2;
						soundCurrentVolume = _Ease(soundCurrentVolume, 0, 1, 1);
						soundComputeVolume = _Ease(soundComputeVolume, 0, 1, 1);
						// Values are clamped to 0..1, then rounded to two decimals so SetVolume is
						// only called on a change of at least 0.01.
						soundCurrentVolume = Mathf.Max(0f, Mathf.Min(1f, soundCurrentVolume));
						soundComputeVolume = Mathf.Max(0f, Mathf.Min(1f, soundComputeVolume));
						soundCurrentVolume = Mathf.Round(soundCurrentVolume*100)/100;
						soundComputeVolume = Mathf.Round(soundComputeVolume*100)/100;
						if(soundCurrent.GetVolume()!=soundCurrentVolume){
							soundCurrent.SetVolume(soundCurrentVolume);
						}
						if(soundCompute.GetVolume()!=soundComputeVolume){
							soundCompute.SetVolume(soundComputeVolume);
						}
						foreach(ModelSound soundModel in _soundModels){
							// Every source other than the two chosen is muted, but only if it is
							// not already at 0.
							if(soundModel.name != soundCurrent.name && soundModel.name != soundCompute.name && soundModel.GetVolume()!=0){
								soundModel.SetVolume(0f);
							}
						}
					}
					
					//update timeline
					if(_timeline && !Input.GetMouseButtonDown(0)){
						_timeline.value = _media.GetSeekPosition();
					}
					
					//close ui
					if(_isUIDisplay && Time.time > _uiDisplayTime + 4){
						_HideUI();
					}
				}
			}
		}
		
		private void _ResetUI(){
			_isUIDisplay = false;
			_uiDisplayTime = Time.time;
			// The close button is visible but the control bar is transparent. _isUIDisplay is
			// false, so the first _ShowUI fades both in.
			FadeInit(_buttonClose.gameObject, 1);
			FadeInit(_controlContent.gameObject, 0);
		}
		
		private void _ShowUI(){
			// The timer is refreshed even while the UI is visible, so each screen tap extends it
			// by 4 s.
			_uiDisplayTime = Time.time;
			if(!_isUIDisplay){
				_isUIDisplay = true;
				_buttonClose.interactable = true;
				_buttonTogglePlay.interactable = true;
				_buttonTogglePause.interactable = true;
				_buttonVolumeOn.interactable = true;
				_buttonVolumeOff.interactable = true;
				FadeTo(_buttonClose.gameObject, 1f, 0.5f, 0f);
				FadeTo(_controlContent.gameObject, 1f, 0.5f, 0f);
			}
		}
		
		private void _HideUI(){
			if(_isUIDisplay){
				_isUIDisplay = false;
				// Faded-out controls are made non-interactable so they take no clicks.
				_buttonClose.interactable = false;
				_buttonTogglePlay.interactable = false;
				_buttonTogglePause.interactable = false;
				_buttonVolumeOn.interactable = false;
				_buttonVolumeOff.interactable = false;
				FadeTo(_buttonClose.gameObject, 0f, 0.3f, 0f);
				FadeTo(_controlContent.gameObject, 0f, 0.3f, 0f);
			}
		}
		
		/// <summary>
		/// Returns the first source whose angle lies within 1/Length (0.25 with four sources) of
		/// |angle| and whose side matches the sign of angle, or is 0. When nothing matches, it
		/// returns the first source.
		/// </summary>
		private ModelSound _GetSoundByAngle(float angle){
			float absAngle = Mathf.Abs(angle);
			var isFind = false;
			var soundSize = 1f/(_soundModels.Length);
			ModelSound soundDefault = _soundModels[0];
			foreach(ModelSound soundModel in _soundModels){
				var soundAngleMin = soundModel.angle - soundSize;
				var soundAngleMax = soundModel.angle + soundSize;
				if(!isFind && absAngle>=soundAngleMin && absAngle < soundAngleMax){
					if(soundModel.side == 0 || (soundModel.side>0 && angle>0) || (soundModel.side<0 && angle<0)){
						isFind = true;
						soundDefault = soundModel;
					}
				}
			}
			return soundDefault;
		}
		
		/// <summary>
		/// The cubic part equals b + c*(1 − (1 − t/d)³), an ease-out curve. Example: 0.5 maps to
		/// 0.875, 0 stays 0, and 1 stays 1.
		/// </summary>
		private float _Ease(float t, float b, float c, float d){
			t /= d;
			float ts = t*t;
			float tc = ts*t;
			return b + c*(1.7763568e-15f*tc*ts + tc - 3*ts + 3*t);
		}
		
		private void _OnReady(){
			_media.OnEnd = _OnVideoEnd;
			_media.Play();
			if(_currentMediaModel.isAudio3D){
				_audioLeft.Play();
				_audioRight.Play();
				_audioBack.Play();	
				// All four sources start silent, and the next Render frame sets the mix.
				_soundModels[0].SetVolume(0);
				_soundModels[1].SetVolume(0);
				_soundModels[2].SetVolume(0);
				_soundModels[3].SetVolume(0);
			}
			
			if(_timeline){
				// Setting the maximum to the duration lets the seek position go straight into the
				// slider value.
				_timeline.maxValue = _media.GetDuration();
			}
			
			_isReady = true;
			_isPlaying = true;
			// The page fades to alpha 1 over 1 s, then _OnVideoStart runs.
			iTween.FadeTo(base.gameObject, iTween.Hash("alpha", 1, "time", 1f, "oncomplete", "_OnVideoStart"));
		}
		
		private void _OnVideoStart(){
			//volume
			if(!_isVolume){
				foreach(ModelSound soundModel in _soundModels){
					soundModel.EnableSound(false);
				}
				_buttonVolumeOn.gameObject.SetActive(false);
				_buttonVolumeOff.gameObject.SetActive(true);
			}else{
				foreach(ModelSound soundModel in _soundModels){
					soundModel.EnableSound(true);
				}
				_buttonVolumeOn.gameObject.SetActive(true);
				_buttonVolumeOff.gameObject.SetActive(false);
			}

			//ui
			_buttonTogglePause.gameObject.SetActive(true);
			FadeTo(_background.gameObject, 0f, 0.3f, 0f);
			_ShowUI();
		}
		
		private void _OnVideoEnd(){
			ChangePage((int)Pages.Replay);
		}
		
		private void _OnScreen(){
			_ShowUI();
		}
		
		private void _OnClose(){
			FadeTo(_buttonClose.gameObject, 0f, 0.25f, 0f);
			ChangePage((int)Pages.Home);
		}
		
		private void _onTimelineChange(float timelineValue){
			if(_isPlaying && _isReady && Input.GetMouseButtonDown(0)){
				// Seeks only while the video plays, the sounds are ready, and the mouse button
				// went down this frame. The slider value is rounded to an integer.
				_media.SeekTo(Mathf.RoundToInt(timelineValue));
			}
		}

		private void _OnToggle(){
			// The extra AudioSources are paused or resumed only for 3D media. The media player is
			// always toggled.
			if(_isPlaying){
				_isPlaying = false;
				if(_currentMediaModel.isAudio3D){
					_audioLeft.Pause();
					_audioRight.Pause();
					_audioBack.Pause();
				}
				_media.Pause();
				_buttonTogglePlay.gameObject.SetActive(true);
				_buttonTogglePause.gameObject.SetActive(false);
			}else{
				_isPlaying = true;
				if(_currentMediaModel.isAudio3D){
					_audioLeft.UnPause();
					_audioRight.UnPause();
					_audioBack.UnPause();
				}
				_media.Play();
				_buttonTogglePlay.gameObject.SetActive(false);
				_buttonTogglePause.gameObject.SetActive(true);
			}
		}
		
		/// <summary>
		/// Flips _isVolume, enables or disables all four sources, and shows the On button while
		/// sound is on or the Off button while it is off.
		/// </summary>
		private void _OnVolume(){
			if(_isVolume){
				_isVolume = false;
				foreach(ModelSound soundModel in _soundModels){
					soundModel.EnableSound(false);
				}
				_buttonVolumeOn.gameObject.SetActive(false);
				_buttonVolumeOff.gameObject.SetActive(true);
			}else{
				_isVolume = true;
				foreach(ModelSound soundModel in _soundModels){
					soundModel.EnableSound(true);
				}
				_buttonVolumeOn.gameObject.SetActive(true);
				_buttonVolumeOff.gameObject.SetActive(false);
			}
		}
	}
}
