/*
 * Keeps three text fields for a day, month and year numeric and in range, and turns them into a
 * DateTime. Each field's change listener sends the typed text to ValueChanged with that field's
 * length limit and bounds. GetDate reads all three fields at once, and SetPlaceholder only sets
 * their hint texts.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace Quatelix
{
	public class Birthdate : MonoBehaviour
	{
		public InputField inputDay;
		public InputField inputMonth;
		public InputField inputYear;

		void Start ()
		{
			inputDay.onValueChange.AddListener (_OnDayChange);
			inputMonth.onValueChange.AddListener (_OnMonthChange);
			inputYear.onValueChange.AddListener (_OnYearChange);

			// only for DEBUG purpose
			if (Config.instance.DEBUG) {
				inputDay.text = "DD";
				inputMonth.text = "MM";
				inputYear.text = "YYYY";
			}
		}

		void Update ()
		{

		}

		private void _OnDayChange(string value){
			ValueChanged(value, inputDay, 2, 1, 31, inputMonth);
		}

		private void _OnMonthChange(string value){
			ValueChanged(value, inputMonth, 2, 1, 12, inputYear);
		}

		private void _OnYearChange(string value){
			ValueChanged(value, inputYear, 4, 1, DateTime.Now.Year, null);
		}

		/// <summary>
		/// Empty text is left alone so a field can be cleared. Otherwise the text is cut to
		/// characterLimit, parsed and clamped: a day of "45" becomes "31", "123" becomes "12", and
		/// "0" becomes "1". Text that does not parse, such as "DD", stays as typed.
		/// </summary>
		protected void ValueChanged(string value,InputField input,int characterLimit,int min,int max,InputField nextInput){
			if(value != string.Empty){
				string str = value;
				if (str.Length > characterLimit) {
					str = str.Remove (characterLimit);
				}

				int number;
				if (!Int32.TryParse (str, out number)) {
					return;
				}
				number = Mathf.Clamp(number, min, max);

				input.text = number.ToString();
			}
		}

		public void SetPlaceholder(string day,string month,string year){
			inputDay.transform.Find("Placeholder").GetComponent<Text> ().text = UtilLocalization.AddSpaces (day);
			inputMonth.transform.Find("Placeholder").GetComponent<Text> ().text = UtilLocalization.AddSpaces (month);
			inputYear.transform.Find("Placeholder").GetComponent<Text> ().text = UtilLocalization.AddSpaces (year);
		}

		/// <summary>
		/// Throws if a field is not a number, such as the debug text "DD". It also throws if the
		/// day is past the month's end, such as day 31 in month 2.
		/// </summary>
		public DateTime GetDate(){
			return new DateTime (Int32.Parse (inputYear.text), Int32.Parse (inputMonth.text), Int32.Parse (inputDay.text));
		}
	}

}
