/*
 * Extends ScrollRect to report when a drag starts and when scrolling, including inertia after
 * release, has come to rest. Pointer down and up come from a ButtonCustom on the same object,
 * wired in Start. The vertical normalized position comes from onValueChanged. After release,
 * Update compares that position frame to frame until it stops changing.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Quatelix
{
    public class ScrollRectCustom : ScrollRect
    {

        public delegate void ScrollRectCustomAction();
        public event ScrollRectCustomAction onStartDrag;
        public event ScrollRectCustomAction onCompleteDrag;

        private float _lastScrollPosition;
        private float _currentScrollPosition;
        private float _pointerUpTime;
        private float _minInertiaDelay = 0.25f;

        private bool _isScrollChange;
        private bool _isPointerDown;

        private ButtonCustom _button;

        private void Start()
        {

            _button = GetComponent<ButtonCustom>();
            _button.onPointerDown += _OnPointerDown;
            _button.onPointerUp += _OnPointerUp;
            onValueChanged.AddListener(_OnValueChanged);

        }

        private void Update()
        {
            if (_isScrollChange == true)
            {
                // All three conditions must hold: the position moved less than 0.000015 since the
                // last frame, no pointer is down, and more than 0.25 s have passed since release.
                // A release at t = 10.0 can complete only after t = 10.25.
                if (System.Math.Abs(_lastScrollPosition - _currentScrollPosition) < 0.000015 && _isPointerDown == false && Time.time - _minInertiaDelay > _pointerUpTime)
                {
                    _isScrollChange = false;
                    _lastScrollPosition = 0;

                    if (onCompleteDrag != null)
                    {
                        onCompleteDrag();
                    }

                }
                else
                {
                    _lastScrollPosition = _currentScrollPosition;
                }
            }
        }

        private void _OnPointerDown(UnityEngine.EventSystems.PointerEventData eventData)
        {

            _isScrollChange = false;
            _isPointerDown = true;
            if (onStartDrag != null)
            {
                onStartDrag();
            }

        }

        private void _OnPointerUp(UnityEngine.EventSystems.PointerEventData eventData)
        {

            _pointerUpTime = Time.time;
            // Setting -1 makes the first comparison after release fail for positions near the 0 to
            // 1 range.
            _lastScrollPosition = -1;
            _isScrollChange = true;
            _isPointerDown = false;

        }

        private void _OnValueChanged(Vector2 v)
        {
            _currentScrollPosition = v.y;
        }

    }

}
