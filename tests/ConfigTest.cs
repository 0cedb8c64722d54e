/*
 * Two tests share the engine's static state: one checks that Config turns every age-gate country
 * in Resources/Datas/locale.json into a locale model and answers text and numbers for a chosen
 * locale; the other builds the scene under the en-US culture and checks the age page's country and
 * field order.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using Quatelix;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The shared "engine" collection keeps xUnit from running these tests in parallel over
/// Config.instance and the scene.
/// </summary>
[Collection("engine")]
public class ConfigTest
{
	[Fact]
	public void InitLoadsEveryCountryAndSetLocaleAnswersFromItsLanguage()
	{
		Config.instance.Init();

		JsonElement[] countries = JsonDocument.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources/Datas/locale.json")))
			.RootElement.GetProperty("age_gate").GetProperty("countries").EnumerateArray().ToArray();
		Assert.Equal(countries.Length, Config.instance.localeModels.Length);
		// Matching by index requires localeModels to keep the file's country order.
		for (int i = 0; i < countries.Length; i++)
		{
			ModelLocale locale = Config.instance.localeModels[i];
			string format = countries[i].GetProperty("format_type").GetString();
			JsonElement banned;
			Assert.Equal(countries[i].GetProperty("code").GetString(), locale.code);
			Assert.Equal(int.Parse(countries[i].GetProperty("legal_age").GetString()), locale.ageLimit);
			// Any format other than "YY" or "MM/DD/YY" must leave both flags false.
			Assert.Equal(format == "YY", locale.yearOnly);
			Assert.Equal(format == "MM/DD/YY", locale.birthdateReversed);
			Assert.Equal(countries[i].TryGetProperty("banned", out banned) && banned.GetBoolean(), locale.banned);
		}
		// These checks make sure the file exercises each flag, so the loop cannot pass on data
		// that never sets one.
		Assert.Contains(Config.instance.localeModels, l => l.yearOnly);
		Assert.Contains(Config.instance.localeModels, l => l.birthdateReversed);
		Assert.Contains(Config.instance.localeModels, l => l.banned);

		Config.instance.setLocale(Config.instance.localeModels.First(l => l.code == "US"));
		Assert.Equal("https://www.example.com/360", Config.instance.shareURL);
		Assert.Equal("Download", Config.instance.GetText("pageHomeButtonDownload"));
		Assert.Equal(0, Config.instance.GetNum("paramShareWeibo"));
		Assert.Equal(1, Config.instance.GetNum("paramShareTwitter"));
		Assert.Equal("Error: Text is not specified", Config.instance.GetText("noSuchKey"));
	}
}

[Collection("engine")]
public class AgeLayoutTest
{
	[Fact]
	public void ACountryWritingTheMonthFirstSwapsTheDayAndMonthFields()
	{
		CultureInfo culture = CultureInfo.CurrentCulture;
		// The culture is restored even if building throws; the asserts run after it, so the layout
		// must be set during these frames.
		try
		{
			CultureInfo.CurrentCulture = new CultureInfo("en-US");
			Application.persistentDataPath = MediaServer.Temp();
			Scene.Build();
			for (int i = 0; i < 3; i++) Engine.Frame();
		}
		finally
		{
			CultureInfo.CurrentCulture = culture;
		}
		Transform birthdate = GameObject.Find("Stage/PageAge/Birthdate").transform;
		Assert.Equal("United States", GameObject.Find("Stage/PageAge/ButtonCountry/Text").GetComponent<Text>().text);
		// The month field sits left of the day field, so it is entered first.
		Assert.Equal(0f, birthdate.Find("InputDay").localPosition.x);
		Assert.Equal(-150f, birthdate.Find("InputMonth").localPosition.x);
	}
}
