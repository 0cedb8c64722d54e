/*
 * Start-up tests covering the age page, the device locale, the remembered age pass, the preload of
 * the media list and the logging of push notifications. The age test walks one App through a
 * series of refused entries before an accepted one. Each refused entry must leave the user on the
 * age page with an error line showing. The preload test reuses one data folder across several
 * Apps, stopping the server, starting it and editing its files between launches.
 */
using System;
using System.IO;
using Xunit;

public class StartTest
{
	private const string Age = "Stage/PageAge/";
	private const string Error = "Stage/PageAge/Error ";

	/// <summary>
	/// The numbers are typed without padding, so a day of 5 is sent as "InputDay 5".
	/// </summary>
	private static string[] Birthdate(DateTime date)
	{
		return new[] { "type " + Age + "Birthdate/InputDay " + date.Day, "type " + Age + "Birthdate/InputMonth " + date.Month, "type " + Age + "Birthdate/InputYear " + date.Year };
	}

	/// <summary>Opens the country list and scrolls it to the offset.</summary>
	private static string[] Countries(int offset)
	{
		// The short wait lets the list open before the drag. The final wait lets the scrolled list
		// settle before the next click.
		return new[] { "click " + Age + "ButtonCountry", "wait 0.3", "drag " + Age + "SelectList/ScrollRect " + offset, "wait 1" };
	}

	[Fact]
	public void FirstLaunchAsksTheAgeAndLetsOnlyAnAdultOfAnAllowedCountryIn()
	{
		using (var server = new MediaServer())
		using (var app = new App(server.Url, MediaServer.Temp()))
		{
			// Scrolling the list by 130 highlights Japan in capitals, while the country button
			// still shows United Kingdom until the choice is confirmed.
			app.Send("until Stage/PageAge 30", "wait 1").Send(Countries(130));
			string list = app.Screen();
			Assert.Contains("\"JAPAN\"", list);
			Assert.Contains("ButtonCountry/Text \"United Kingdom\"", list);

			app.Send("click " + Age + "SelectList/ButtonValid");
			string japan = app.Screen();
			Assert.DoesNotContain(Age + "SelectList", japan);
			Assert.Contains("ButtonCountry/Text \"Japan\"", japan);
			// For Japan only the year field is shown, and a birth year 19 years back is still
			// refused.
			Assert.DoesNotContain("InputDay", japan);
			app.Send("type " + Age + "Birthdate/InputYear " + (DateTime.Today.Year - 19), "click " + Age + "ButtonValid");
			Assert.Contains(Error + "\"S o r r y", app.Screen());

			// Closing the list throws away the scroll and keeps Japan. Confirming after a scroll
			// of -200 picks United Kingdom.
			app.Send(Countries(10)).Send("click " + Age + "SelectList/ButtonClose");
			Assert.Contains("ButtonCountry/Text \"Japan\"", app.Screen());
			app.Send(Countries(-200)).Send("click " + Age + "SelectList/ButtonValid");
			Assert.Contains("ButtonCountry/Text \"United Kingdom\"", app.Screen());

			// The year is typed with no value, and the day and month inputs are clamped to 31 and
			// 12. The date is still reported as invalid.
			app.Send(Countries(10)).Send("click " + Age + "SelectList/ButtonValid", "type " + Age + "Birthdate/InputYear", "type " + Age + "Birthdate/InputDay 45", "type " + Age + "Birthdate/InputMonth 13", "click " + Age + "ButtonValid");
			string clamped = app.Screen();
			Assert.Contains("InputDay input=\"31\"", clamped);
			Assert.Contains("InputMonth input=\"12\"", clamped);
			Assert.Contains(Error + "\"P l e a s e   e n t e r   a   v a l i d   d a t e\"", clamped);

			// February 31 is rejected as an invalid date.
			app.Send("type " + Age + "Birthdate/InputMonth 2", "type " + Age + "Birthdate/InputYear 1980", "click " + Age + "ButtonValid");
			Assert.Contains(Error + "\"P l e a s e", app.Screen());

			// A birthdate one day short of 18 years is refused. The exact 18th birthday is
			// accepted further down.
			DateTime eighteen = DateTime.Today.AddYears(-18);
			app.Send(Birthdate(eighteen.AddDays(1))).Send("click " + Age + "ButtonValid");
			Assert.Contains(Error + "\"S o r r y", app.Screen());

			// Saudi Arabia is refused even for a birth year of 1950.
			app.Send(Countries(670)).Send("click " + Age + "SelectList/ButtonValid", "type " + Age + "Birthdate/InputYear 1950", "click " + Age + "ButtonValid");
			string banned = app.Screen();
			Assert.Contains("ButtonCountry/Text \"Saudi Arabia\"", banned);
			Assert.Contains(Error + "\"S o r r y", banned);

			app.Send(Countries(10)).Send("click " + Age + "SelectList/ButtonValid").Send(Birthdate(eighteen)).Send("click " + Age + "ButtonValid");
			string home = app.Home();
			// Passing the age check leads to the preload page and then to the home cards.
			Assert.Contains("OnPageChange : Preload", app.Output);
			Assert.Contains("Media(Clone)#1/Content/Title1 \"I n t o   t h e   F o r e s t\"", home);
		}
	}

	[Fact]
	public void TheDeviceCountryIsChosenFirst()
	{
		// No MediaServer is started. The locale passed to the App makes the country default to
		// United States.
		using (var app = new App("http://127.0.0.1:9/", MediaServer.Temp(), "en_US.UTF-8"))
		{
			app.Send("until Stage/PageAge 30");
			Assert.Contains("ButtonCountry/Text \"United States\"", app.Screen());
		}
	}

	[Fact]
	public void SecondStartSkipsTheAgePage()
	{
		string data = MediaServer.Temp();
		using (var server = new MediaServer())
		{
			// The first App passes the age page, and the second App on the same folder must never
			// change to it.
			using (var app = new App(server.Url, data)) app.PassAge().Home();
			using (var app = new App(server.Url, data))
			{
				Assert.Contains("Title1 \"I n t o", app.Home());
				Assert.DoesNotContain("OnPageChange : Age", app.Output);
			}
		}
	}

	[Fact]
	public void PreloadSavesTheListAndReplacesItOnlyWithAHigherVersion()
	{
		string data = MediaServer.Temp();
		using (var server = new MediaServer())
		{
			// With the server down on first launch, preload shows a connection error and home
			// never appears.
			server.Stop();
			using (var app = new App(server.Url, data))
			{
				app.PassAge().Send("until Stage/PagePreload 30", "wait 2");
				Assert.Contains("Stage/PagePreload/Error \"P l e a s e   c o n n e c t", app.Screen());
				Assert.DoesNotContain("Stage/PageHome", app.Screen());
			}

			server.Start();
			using (var app = new App(server.Url, data)) app.Home();
			foreach (string file in new[] { "media_en.json", "bg_forest.png", "bg_sea.png", "bg_city.png" })
			{
				// Preload saves the media list and each card background byte for byte into the
				// data folder.
				Assert.Equal(File.ReadAllBytes(Path.Combine(server.Folder, file)), File.ReadAllBytes(Path.Combine(data, file)));
			}

			string list = Path.Combine(server.Folder, "media_en.json");
			// A changed title with the same version keeps the saved list.
			File.WriteAllText(list, File.ReadAllText(list).Replace("Into the Forest", "Deep Woods"));
			using (var app = new App(server.Url, data)) Assert.Contains("Title1 \"I n t o", app.Home());

			// Raising the version from 1 to 2 makes the app replace its saved list.
			File.WriteAllText(list, File.ReadAllText(list).Replace("\"version\": 1", "\"version\": 2"));
			using (var app = new App(server.Url, data)) Assert.Contains("Title1 \"D e e p   W o o d s\"", app.Home());

			// With the server stopped, the app falls back to the list it saved most recently.
			server.Stop();
			using (var app = new App(server.Url, data)) Assert.Contains("Title1 \"D e e p   W o o d s\"", app.Home());
		}
	}

	[Fact]
	public void PushNotificationIsLogged()
	{
		using (var app = new App("http://127.0.0.1:9/", MediaServer.Temp()))
		{
			// Until waits for each text to appear in the output. A failure to register for push is
			// logged, and a pushed message is still logged.
			app.Send("until Stage/PageAge 30", "push hello");
			app.Until("Error ocurred while registering to push notifications: \nno push service is reachable");
			app.Until("Received push notificaiton: \nhello");
		}
	}
}
