/*
 * Gives press feedback on a child named "Icon": it snaps to 0.8 scale on press and eases back to 1
 * over 0.3 seconds on release.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Quatelix
{
	public class ButtonScale : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {

		private GameObject _icon;

		void Start ()
		{
			_icon = transform.Find ("Icon").gameObject;
		}

		void Update ()
		{

		}

		public void OnPointerDown(PointerEventData eventData){
			iTween.ScaleTo(_icon,iTween.Hash("x",0.8f,"y",0.8f,"time",0,"easetype","linear"));
		}

		public void OnPointerUp(PointerEventData eventData){
			iTween.ScaleTo(_icon,iTween.Hash("x",1f,"y",1f,"time",0.3f,"easetype","easeOutQuad"));
		}
	}
}
