/*
 * Shows a scrolling list of strings, snaps the scroll to whole items and reports the chosen
 * string. Init clones the Item template once per entry under the scroll content, stacked one item
 * height apart. Update then enables only the clones near the visible area. When ScrollRectCustom
 * reports that scrolling has settled, the content is tweened to the item under its position. The
 * confirm button reports that item through onSelect, and the close button reports an empty string.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Quatelix
{
    public class SelectList : MonoBehaviour
    {

        public delegate void SelectListAction(string value);
        public event SelectListAction onSelect;

        /// <summary>
        /// Margin, in world units beyond the stage edges, within which items stay active.
        /// </summary>
        private const int _offset = 200;

        private float _itemDefaultHeight;

        private string[] _list;

        private ScrollRectCustom _scrollRect;
        private RectTransform _content;
        private SelectListItem[] _items;

        private Button _buttonValid;
        private Button _buttonClose;

        private bool _isDisplay;

        private float _stageWidth;
        private float _stageHeight;
        private int _delayed;

        void Update()
        {

            if (_isDisplay == true)
            {
                // _delayed is tested before it is incremented, so the pass runs on every seventh
                // frame.
                if (_delayed++ > 5)
                {
                    _delayed = 0;
                    for (int i = 0; i < _items.Length; i++)
                    {
                        SelectListItem item = _items[i];
                        // These are world y values compared with the stage height from Resize.
                        // With stageHeight 1000 and item height 80, items strictly between y -200
                        // and 1280 stay active.
                        if (item.transform.position.y <= -_offset ||
                            item.transform.position.y >= _stageHeight + _itemDefaultHeight + _offset)
                        {
                            if (item.gameObject.activeInHierarchy == true) item.gameObject.SetActive(false);
                        }
                        else
                        {
                            if (item.gameObject.activeInHierarchy == false) item.gameObject.SetActive(true);
                        }
                    }
                }
            }
        }

        public void Resize(float stageWidth, float stageHeight)
        {
            _stageWidth = stageWidth;
            _stageHeight = stageHeight;
        }

        public void Init(string[] list)
        {
            _list = list;
            _scrollRect = transform.Find("ScrollRect").GetComponent<ScrollRectCustom>();
            _scrollRect.onStartDrag += _onStartDrag;
            _scrollRect.onCompleteDrag += _onCompleteDrag;

            _content = _scrollRect.transform.Find("Content").GetComponent<RectTransform>();

            SelectListItem item = transform.Find("Item").GetComponent<SelectListItem>();
            _itemDefaultHeight = item.GetComponent<RectTransform>().rect.height;

            // The content is tall enough for every entry: 12 entries of height 80 give 960.
            _content.sizeDelta = new Vector2(0, _list.Length * _itemDefaultHeight);
            _items = new SelectListItem[_list.Length];

            for (int i = 0; i < _list.Length; i++)
            {

                SelectListItem selectListItem = Instantiate(item);
                selectListItem.transform.localScale = new Vector3(1, 1, 1);
                // Items stack downward from the content's top, so index 3 with height 80 sits at y
                // -240.
                selectListItem.transform.localPosition = new Vector3(0, -i * _itemDefaultHeight, 0);
                selectListItem.Init(i, _list[i], i == _list.Length - 1);
                selectListItem.gameObject.SetActive(false);
                // false keeps the local position and scale just set instead of preserving world
                // values.
                selectListItem.transform.SetParent(_content.transform, false);
                selectListItem.gameObject.isStatic = true;

                _items[i] = selectListItem;
            }

            // The template itself is hidden, so only the clones show.
            item.gameObject.SetActive(false);

            _buttonValid = transform.Find("ButtonValid").GetComponent<Button>();
            _buttonValid.onClick.AddListener(_OnValid);

            _buttonClose = transform.Find("ButtonClose").GetComponent<Button>();
            _buttonClose.onClick.AddListener(_OnClose);

            gameObject.SetActive(false);

        }

        private float _GetScrollPosByValue(int index)
        {
            // Returns an item's center: index 3 with height 100 gives 350, which
            // _GetValueByScrollPos floors back to 3.
            return index * _itemDefaultHeight + _itemDefaultHeight * 0.5f;
        }

        private int _GetValueByScrollPos(float pos)
        {
            // Floor maps 349 to 3. Content scrolled past either end gives the first or the last
            // index.
            int index = (int)Mathf.Floor(pos / _itemDefaultHeight);
            return Mathf.Clamp(index, 0, _list.Length - 1);
        }

        public void Show()
        {
            _isDisplay = true;
            for (int i = 0; i < _items.Length; i++)
            {
                SelectListItem item = _items[i];
                // Every clone starts inactive, and the next visibility pass in Update re-enables
                // the ones in view.
                item.gameObject.SetActive(false);
            }
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            _isDisplay = false;
            gameObject.SetActive(false);
        }

        private void _onStartDrag()
        {
            // Stops a running snap so it does not pull against the user's drag.
            iTween.StopByName("scrollTween");
        }

        private void _onEndDrag()
        {
        }

        private void _onCompleteDrag()
        {
            iTween.StopByName("scrollTween");
            int value = _GetValueByScrollPos(_content.transform.localPosition.y);
            _OnSelect(value);
        }

        private void _OnSelect(int index)
        {
            _scrollRect.StopMovement();
            float py = _GetScrollPosByValue(index);
            // The tween is named scrollTween so the drag, confirm and close handlers can stop it.
            // islocal makes it move the content's local y.
            iTween.MoveTo(_content.gameObject, iTween.Hash(
                "name", "scrollTween",
                "y", py,
                "time", 0.3f,
                "easeType", "easeOutQuad",
                "islocal", true
            ));
        }

        private void _OnValid()
        {
            iTween.StopByName("scrollTween");
            // The index is read from the current position, not from where a running snap would
            // end.
            int value = _GetValueByScrollPos(_content.transform.localPosition.y);
            _OnSelect(value);

            if (onSelect != null)
            {
                onSelect(_list[value]);
            }
        }

        private void _OnClose()
        {
            iTween.StopByName("scrollTween");
            if (onSelect != null)
            {
                // An empty string reports that the list closed without a choice.
                onSelect(string.Empty);
            }
        }

    }
}
