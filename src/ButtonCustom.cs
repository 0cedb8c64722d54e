/*
 * Extends the UI Button so other code can subscribe to pointer press and release as events that
 * carry the PointerEventData.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Quatelix
{
	public class ButtonCustom : Button, IPointerDownHandler, IPointerUpHandler {

		public delegate void ButtonCustomAction(PointerEventData eventData);
		public event ButtonCustomAction onPointerDown;
		public event ButtonCustomAction onPointerUp;

		public void OnPointerDown(PointerEventData eventData){
			// The base call runs first so the button's own pressed state updates before listeners
			// run.
			base.OnPointerDown (eventData);

			if(this.onPointerDown != null){
				this.onPointerDown(eventData);
			}
		}

		public void OnPointerUp(PointerEventData eventData){
			base.OnPointerUp (eventData);

			if(this.onPointerUp != null){
				this.onPointerUp(eventData);
			}
		}
	}
}
