/*
 * Holds one locale's settings as public fields, copied from the constructor arguments.
 */
namespace Quatelix
{

	public class ModelLocale
	{

		public string code;
		public string language;
		public string name;
		public float ageLimit;
		public bool yearOnly;
		public bool birthdateReversed;
		public bool banned;

		/// <summary>
		/// Nothing is validated; each field takes its argument as given.
		/// </summary>
		public ModelLocale(string code, string language, string name, float ageLimit, bool yearOnly, bool birthdateReversed, bool banned)
		{
			this.code = code;
			this.language = language;
			this.name = name;
			this.ageLimit = ageLimit;
			this.yearOnly = yearOnly;
			this.banned = banned;
			this.birthdateReversed = birthdateReversed;
		}

	}

}
