/*
 * Reads the device locale through Android's Java Locale class and splits it into language and
 * country. It normalizes the result to a lower-case language, an underscore and an upper-case
 * country. The locale falls back to the given default when the result is not in the accepted list.
 * AddSpaces spreads a string's characters apart for display.
 */
using System;
using UnityEngine;

namespace Quatelix
{
	public class UtilLocalization
	{
		public UtilLocalization()
		{

		}

		private static string _locale = string.Empty;
		private static string _language = string.Empty;
		private static string _country = string.Empty;
		
		public static void Init(string[] localeAccepts, string localeDefault){
			_locale = localeDefault;
			// recuperation de l'info dans les options (ex: es_US pour espagnol des US, fr_FR pour francais de France)
			AndroidJavaClass localeClass = new AndroidJavaClass("java/util/Locale");
			AndroidJavaObject localeObject = localeClass.CallStatic<AndroidJavaObject>("getDefault");
			_locale = localeObject.Call<string>("toString");
			// Splits on '-' first, then on '_'. Example: "es_US" gives ["es","US"] → "es_US", and
			// "fr" becomes ["fr","fr"] → "fr_FR".
			string[] localeParts = _locale.Split('-');
			if(localeParts.Length==1){
				localeParts = _locale.Split('_');
			}
			if(localeParts.Length==1){
				localeParts = new string[]{localeParts[0], localeParts[0]};
			}
			_language = localeParts[0].ToLower();
			_country = localeParts[1].ToUpper();
			_locale = _language + '_' + _country;

			//check acceptance
			if(Array.IndexOf(localeAccepts, _locale)==-1){
				_locale = localeDefault;
			}
			
			Debug.Log("locale: " + _locale + ", language: " + _language + ", country: " + _country);
		}

		public static string GetLocale(){
			return _locale;
		}
		
		public static string GetLanguage(){
			return _language;
		}
		
		public static string GetCountry(){
			return _country;
		}

		/// <summary>
		/// Puts one space between characters and none at the ends. Example: "abc" becomes "a b c",
		/// and an empty string stays empty.
		/// </summary>
		public static string AddSpaces(string value){
			string result = string.Empty;
			for (int i=0; i<value.Length; i++){
				result += value[i];
				if(i<value.Length-1){
					result+=" ";
				}
			}
			return result;
		}
	}
}
