using UnityEngine;
using UnityEngine.UI;
using System;

namespace Quatelix
{
	/// <summary>
	/// The age gate: a country and a birthdate. An adult of a country that is not banned passes to
	/// the preload page, and ageValid and localeCode are saved so later starts skip this page.
	/// </summary>
	public class PageAge : PageAbstract
	{
		private Text _title;
		private Text _error;
		private Button _buttonCountry;
		private Button _buttonValid;
		private Birthdate _birthdate;
		private SelectList _selectList;
		private ModelLocale _localeModel;
		private Vector3 _dayPosition;
		private Vector3 _monthPosition;

		public PageAge()
		{
		}

		public override void Init()
		{
			pageName = "PageAge";
			base.Init ();

			_title = transform.Find ("Title").GetComponent<Text> ();
			_error = transform.Find ("Error").GetComponent<Text> ();

			_birthdate = transform.Find ("Birthdate").GetComponent<Birthdate> ();
			_dayPosition = _birthdate.inputDay.transform.localPosition;
			_monthPosition = _birthdate.inputMonth.transform.localPosition;

			_buttonCountry = transform.Find ("ButtonCountry").GetComponent<Button> ();
			_buttonCountry.onClick.AddListener (_OnCountry);

			_buttonValid = transform.Find ("ButtonValid").GetComponent<Button> ();
			_buttonValid.onClick.AddListener (_OnValid);

			// The device's country is chosen when the list holds it, else the first one.
			ModelLocale[] localeModels = Config.instance.localeModels;
			string[] names = new string[localeModels.Length];
			_localeModel = localeModels[0];
			for (int i = localeModels.Length - 1; i >= 0; i--)
			{
				names[i] = localeModels[i].name;
				if (localeModels[i].code == UtilLocalization.GetCountry())
				{
					_localeModel = localeModels[i];
				}
			}

			_selectList = transform.Find ("SelectList").GetComponent<SelectList> ();
			_selectList.Init (names);
			_selectList.onSelect += _OnSelect;

			_SetLocale (_localeModel);

			Resize (stageWidth, stageHeight);
		}

		public override void Show()
		{
			base.Show ();

			FadeInit (gameObject, 0);
			FadeTo (gameObject, 1, 0.5f, 0f, "ShowComplete");
		}

		public override void Hide()
		{
			base.Hide ();

			FadeTo (gameObject, 0, 0.3f, 0f, "HideComplete");
		}

		public override void Resize(float stageWidth, float stageHeight)
		{
			base.Resize (stageWidth, stageHeight);

			if (isInit)
			{
				_selectList.Resize (stageWidth, stageHeight);
			}
		}

		/// <summary>
		/// Sets the locale, the page's texts and the birthdate fields of the country's format.
		/// </summary>
		private void _SetLocale(ModelLocale localeModel)
		{
			_localeModel = localeModel;
			Config.instance.setLocale (localeModel);

			_title.text = UtilLocalization.AddSpaces (Config.instance.GetText ("pageAgeTitle"));
			_buttonValid.transform.Find ("Text").GetComponent<Text> ().text = UtilLocalization.AddSpaces (Config.instance.GetText ("pageAgeValid"));
			_buttonCountry.transform.Find ("Text").GetComponent<Text> ().text = localeModel.name;
			_birthdate.SetPlaceholder (Config.instance.GetText ("pageAgeDay"), Config.instance.GetText ("pageAgeMonth"), Config.instance.GetText ("pageAgeYear"));
			_error.text = string.Empty;

			// A year-only country hides the day and month; a reversed one swaps their places.
			_birthdate.inputDay.gameObject.SetActive (!localeModel.yearOnly);
			_birthdate.inputMonth.gameObject.SetActive (!localeModel.yearOnly);
			_birthdate.inputDay.transform.localPosition = localeModel.birthdateReversed ? _monthPosition : _dayPosition;
			_birthdate.inputMonth.transform.localPosition = localeModel.birthdateReversed ? _dayPosition : _monthPosition;
		}

		private void _OnCountry()
		{
			_selectList.Show ();
		}

		/// <summary>
		/// An empty value comes from the list's close button and keeps the country.
		/// </summary>
		private void _OnSelect(string value)
		{
			foreach (ModelLocale localeModel in Config.instance.localeModels)
			{
				if (value != string.Empty && localeModel.name == value)
				{
					_SetLocale (localeModel);
				}
			}
			_selectList.Hide ();
		}

		private void _OnValid()
		{
			DateTime birthdate;
			try
			{
				birthdate = _localeModel.yearOnly ? new DateTime (Int32.Parse (_birthdate.inputYear.text), 1, 1) : _birthdate.GetDate ();
			}
			catch (Exception)
			{
				_error.text = UtilLocalization.AddSpaces (Config.instance.GetText ("pageAgeErrorDate"));
				return;
			}

			// Age in whole years today.
			DateTime today = DateTime.Today;
			int age = today.Year - birthdate.Year;
			if (birthdate > today.AddYears (-age))
			{
				age--;
			}

			if (_localeModel.banned || age < _localeModel.ageLimit)
			{
				_error.text = UtilLocalization.AddSpaces (Config.instance.GetText ("pageAgeRefused"));
				return;
			}

			PlayerPrefs.SetInt ("ageValid", 1);
			PlayerPrefs.SetString ("localeCode", _localeModel.code);
			ChangePage ((int)Pages.Preload);
		}
	}
}
