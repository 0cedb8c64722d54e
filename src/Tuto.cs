/*
 * Plays one tutorial step. Init loads the icon sprite and the two localized texts named by the
 * ModelTuto, and Show then fades them in, holds them and fades them out with no further calls.
 * iTween FadeTo tweens to alpha 1 on this object serve as timers. Their completion messages chain
 * _IntroComplete, then Hide, then _OutroComplete, which deactivates the object and raises
 * onComplete.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Quatelix
{
    public class Tuto : MonoBehaviour
    {

        public delegate void TutoAction();
        public event TutoAction onComplete;

        private ModelTuto _tutoModel;

        private Image _icon;
        private Text _text1;
        private Text _text2;

        public Tuto()
        {
        }

        public void Init(ModelTuto tutoModel)
        {

            _tutoModel = tutoModel;

            // Resources.Load searches Resources folders, so the icon name arrow loads
            // Resources/Images/Tutos/arrow.
            Sprite sprite = Resources.Load<Sprite>("Images/Tutos/" + _tutoModel.iconName);

            // init icon
            _icon = transform.Find("Icon").GetComponent<Image>();
            _icon.sprite = sprite;

            // init text 1
            _text1 = transform.Find("Text1").GetComponent<Text>();
            _text1.text = UtilLocalization.AddSpaces(Config.instance.GetText(_tutoModel.text1Name));

            // init text 2
            _text2 = transform.Find("Text2").GetComponent<Text>();
            _text2.text = UtilLocalization.AddSpaces(Config.instance.GetText(_tutoModel.text2Name));

            // init
            gameObject.SetActive(false);
        }

        void Update()
        {
        }

        public int GetMode()
        {
            return _tutoModel.mode;
        }

        public void Reset()
        {
            gameObject.SetActive(false);
        }

        public void Show()
        {

            gameObject.SetActive(true);

            // init
            _text1.canvasRenderer.SetAlpha(0);
            _text2.canvasRenderer.SetAlpha(0);
            _icon.canvasRenderer.SetAlpha(0);

            _text1.CrossFadeAlpha(1, 0.5f, false);
            _text2.CrossFadeAlpha(1, 0.5f, false);
            _icon.CrossFadeAlpha(1, 0.5f, false);

            // No oncompletetarget is given, so iTween sends _IntroComplete to this tweened object.
            iTween.FadeTo(gameObject, iTween.Hash(
                "alpha", 1,
                "time", 0.5f,
                "oncomplete", "_IntroComplete"
            ));
        }

        private void _IntroComplete()
        {
            // Holds the step for 3 s and then calls Hide, so a full cycle lasts about 0.5 + 3 +
            // 0.25 = 3.75 s.
            iTween.FadeTo(gameObject, iTween.Hash(
                "alpha", 1,
                "time", 3,
                "oncomplete", "Hide"
            ));
        }

        public void Hide()
        {

            _text1.CrossFadeAlpha(0, 0.25f, false);
            _text2.CrossFadeAlpha(0, 0.25f, false);
            _icon.CrossFadeAlpha(0, 0.25f, false);

            // This matches the 0.25 s text fades, so the object is deactivated only after they
            // finish.
            iTween.FadeTo(gameObject, iTween.Hash(
                "alpha", 1,
                "time", 0.25f,
                "oncomplete", "_OutroComplete"
            ));

        }

        private void _OutroComplete()
        {

            gameObject.SetActive(false);

            if (onComplete != null)
            {
                onComplete();
            }

        }

    }
}
