/*
 * End-to-end tests of the home page, driven through text commands sent to a running app and
 * checked against its screen dump, its output log and its data folder. Each test starts a local
 * MediaServer and points an App at it, usually with a fresh temporary data folder from
 * MediaServer.Temp. Commands such as click, wait, swipe and until go through Send, which returns
 * the App so that calls can be chained. A second App opened on the same data folder shows what the
 * first one left on disk.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class HomeTest
{
	/// <summary>
	/// Card 3's video and its three side sounds. A download must copy each of them byte for byte
	/// from the server folder, and a confirmed delete must remove all four.
	/// </summary>
	private static readonly string[] CityFiles = { "city.mp4", "city_left.wav", "city_right.wav", "city_back.wav" };

	/// <summary>The titles of the card in view: those that are fully shown.</summary>
	private static string InView(string screen)
	{
		// Only title lines where the closing quote is followed at once by a newline match, so a
		// title line that carries extra state is left out. The captured titles are joined with
		// "|": two matching lines for "U n d e r" and "t h e   S e a" give "U n d e r|t h e   S e
		// a".
		return string.Join("|", Regex.Matches(screen, "Content/Title\\w+ \"([^\"]*)\"\n").Select(m => m.Groups[1].Value));
	}

	[Fact]
	public void ScrollButtonsAndSwipesBringTheNextAndPreviousCardIntoView()
	{
		using (var server = new MediaServer())
		using (var app = new App(server.Url, MediaServer.Temp()))
		{
			// The first card after the age page is the forest card.
			Assert.Equal("I n t o   t h e   F o r e s t", InView(app.PassAge().Home()));

			app.Send("click Stage/PageHome/ButtonScrollRight");
			// Captured straight after the click, while the pressed icon is still at scale 0.8.
			Assert.Contains("Stage/PageHome/ButtonScrollRight/Icon scale=0.8", app.Screen());
			app.Send("wait 2");
			string second = app.Screen();
			Assert.Equal("U n d e r|t h e   S e a", InView(second));
			// After two seconds the icon line carries no scale, so the press animation has
			// finished.
			Assert.Contains("Stage/PageHome/ButtonScrollRight/Icon\n", second);

			// Two more right scrolls wrap back to the forest card, so the three cards form a loop
			// in the order forest, sea, city.
			app.Send("click Stage/PageHome/ButtonScrollRight", "wait 2", "click Stage/PageHome/ButtonScrollRight", "wait 2");
			Assert.Equal("I n t o   t h e   F o r e s t", InView(app.Screen()));
			// Scrolling left from the first card wraps to the last one.
			app.Send("click Stage/PageHome/ButtonScrollLeft", "wait 2");
			Assert.Equal("C i t y   L i g h t s", InView(app.Screen()));

			// A swipe of -300 from the city card moves forward like the right button. A swipe of
			// 50 is too short to change the card, and a swipe of 300 moves back.
			app.Send("swipe -300", "wait 2");
			Assert.Equal("I n t o   t h e   F o r e s t", InView(app.Screen()));
			app.Send("swipe 50", "wait 2");
			Assert.Equal("I n t o   t h e   F o r e s t", InView(app.Screen()));
			app.Send("swipe 300", "wait 2");
			Assert.Equal("C i t y   L i g h t s", InView(app.Screen()));
		}
	}

	[Fact]
	public void DownloadShowsItsProgressThenSavesTheVideoAndItsSounds()
	{
		string data = MediaServer.Temp();
		using (var server = new MediaServer(true))
		{
			using (var app = new App(server.Url, data))
			{
				app.PassAge().Home();
				// Scrolling left from the forest card reaches card 3, the city card, whose files
				// are listed in CityFiles.
				app.Send("click Stage/PageHome/ButtonScrollLeft", "wait 1.5", "click " + App.Card(3, "DownloadContent/ButtonDownload"), "wait 1.5");
				string progress = app.Screen();
				Assert.Contains(App.Card(3, "ProgressContent/ProgressTitle \"D o w n l o a d i n g\"\n"), progress);
				// The bar scale is parsed with the invariant culture so that "." reads as the
				// decimal point in any locale. A value between 0.01 and 0.99 shows the screen was
				// captured partway through the download.
				float share = float.Parse(Regex.Match(progress, "ProgressBar/Current scale=([0-9.]+)").Groups[1].Value, CultureInfo.InvariantCulture);
				Assert.InRange(share, 0.01f, 0.99f);

				// The until command waits up to 60 seconds for the play controls to appear.
				app.Send("until " + App.Card(3, "PlayContent") + " 60", "wait 1");
				string done = app.Screen();
				Assert.Contains(App.Card(3, "PlayContent/ButtonPlay button\n"), done);
				Assert.Contains(App.Card(3, "PlayContent/ButtonDelete button\n"), done);
				Assert.DoesNotContain("ProgressContent", done);
				foreach (string file in CityFiles)
				{
					Assert.Equal(File.ReadAllBytes(Path.Combine(server.Folder, file)), File.ReadAllBytes(Path.Combine(data, file)));
				}
			}
			// A new App on the same folder shows card 1 still waiting for a download and card 3
			// playable, so the downloaded state is rebuilt from the saved files.
			using (var app = new App(server.Url, data))
			{
				Assert.Contains(App.Card(1, "DownloadContent/ButtonDownload button"), app.Home());
				app.Send("click Stage/PageHome/ButtonScrollLeft", "wait 1.5");
				Assert.Contains(App.Card(3, "PlayContent/ButtonPlay button"), app.Screen());
			}
		}
	}

	[Fact]
	public void FailedDownloadComesBackToDownloadAndCanBeTriedAgain()
	{
		string data = MediaServer.Temp();
		using (var server = new MediaServer())
		using (var app = new App(server.Url, data))
		{
			app.PassAge().Home();
			string video = Path.Combine(server.Folder, "forest.mp4");
			// Moving the video aside makes the server answer 404, which the app logs and recovers
			// from by showing Download again.
			File.Move(video, video + ".away");
			app.Send("click " + App.Card(1, "DownloadContent/ButtonDownload"), "wait 2.5");
			Assert.Contains(App.Card(1, "DownloadContent/ButtonDownload button\n"), app.Screen());
			Assert.Contains("load error video : 404", app.Output);
			// No partial file is left behind after the failure.
			Assert.False(File.Exists(Path.Combine(data, "forest.mp4")));

			File.Move(video + ".away", video);
			// With the file back but the server stopped, a failure to connect must also return the
			// card to Download.
			server.Stop();
			app.Send("click " + App.Card(1, "DownloadContent/ButtonDownload"), "wait 2.5");
			Assert.Contains(App.Card(1, "DownloadContent/ButtonDownload button\n"), app.Screen());
			Assert.False(File.Exists(Path.Combine(data, "forest.mp4")));

			server.Start();
			// Download is a helper that performs the whole download of card 1.
			app.Download(1);
			Assert.Contains(App.Card(1, "PlayContent/ButtonPlay button\n"), app.Screen());
			Assert.True(File.Exists(Path.Combine(data, "forest.mp4")));
		}
	}

	[Fact]
	public void DeleteAsksFirstThenKeepsOrDeletesTheFiles()
	{
		string data = MediaServer.Temp();
		using (var server = new MediaServer())
		using (var app = new App(server.Url, data))
		{
			app.PassAge().Home();
			// Send returns the App, so the scroll, the download of card 3 and the delete click
			// chain into one call.
			app.Send("click Stage/PageHome/ButtonScrollLeft", "wait 1.5").Download(3).Send("click " + App.Card(3, "PlayContent/ButtonDelete"), "wait 1.5");
			string ask = app.Screen();
			Assert.Contains(App.Card(3, "DeleteContent/DeleteTitle \"D e l e t e   t h i s   v i d e o ?\"\n"), ask);
			Assert.Contains(App.Card(3, "DeleteContent/ButtonDeleteYes button\n"), ask);
			Assert.Contains(App.Card(3, "DeleteContent/ButtonDeleteNo button\n"), ask);
			Assert.DoesNotContain("PlayContent", ask);

			// Answering No brings the play controls back and keeps every file.
			app.Send("click " + App.Card(3, "DeleteContent/ButtonDeleteNo"), "wait 1.5");
			Assert.Contains(App.Card(3, "PlayContent/ButtonPlay button\n"), app.Screen());
			Assert.All(CityFiles, file => Assert.True(File.Exists(Path.Combine(data, file))));

			// Answering Yes removes all four files and puts the Download button back.
			app.Send("click " + App.Card(3, "PlayContent/ButtonDelete"), "wait 1.5", "click " + App.Card(3, "DeleteContent/ButtonDeleteYes"), "wait 1.5");
			Assert.Contains(App.Card(3, "DownloadContent/ButtonDownload button\n"), app.Screen());
			Assert.All(CityFiles, file => Assert.False(File.Exists(Path.Combine(data, file))));
		}
	}

	[Fact]
	public void PlayChoosesTheCardsMediaAndShareOpensTheSharePage()
	{
		string data = MediaServer.Temp();
		using (var server = new MediaServer())
		{
			using (var app = new App(server.Url, data))
			{
				app.PassAge().Home();
				app.Send("click Stage/PageHome/ButtonShare");
				// Captured during the button's fade, while its alpha is strictly between 0 and 1.
				Assert.Matches("Stage/PageHome/ButtonShare button alpha=0\\.[0-9]+\n", app.Screen());
				app.Send("until Stage/PageShare 10", "wait 1");
				Assert.Contains("Stage/PageShare/Container/Title \"S h a r e\"", app.Screen());
			}
			using (var app = new App(server.Url, data))
			{
				// Home is called without PassAge because the first App has already passed the age
				// page on this data folder.
				app.Home();
				app.Send("click Stage/PageHome/ButtonScrollRight", "wait 1.5").Download(2).Play(2, "Normal");
				// The normal mode of card 2 sets the centre camera to a field of view of 70. The
				// video tests expect 60 for card 1 and 65 for card 3.
				Assert.Contains("camera Camera_center fov=70\n", app.Screen());
			}
		}
	}
}
