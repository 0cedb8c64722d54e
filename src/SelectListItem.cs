/*
 * Labels one SelectList row: Init finds the Text child, shows the value in upper case and stores
 * the index and value.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Quatelix
{
    public class SelectListItem : MonoBehaviour
    {

        private int _index;
        private string _value;
        private Text _text;

        public SelectListItem()
        {
        }

        void Update()
        {
        }

        public void Init(int index, string value, bool hideLine = false)
        {

            _text = transform.Find("Text").GetComponent<Text>();
            _text.text = value.ToUpper();

            _index = index;
            _value = value;

        }

    }

}
