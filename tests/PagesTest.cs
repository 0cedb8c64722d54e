/*
 * Page flow tests that share one Downloaded fixture per test class. xUnit builds the fixture once
 * and hands it to every test in the class, and each test opens its own App through Start and
 * disposes it at the end. PagesTest covers the mode, tutorial and share pages. VideoTest covers
 * the player controls, the per-side sounds and the replay page. Besides the screen dump, the tests
 * count log lines such as "intro start PageX" to check how many times a page ran its entry or
 * exit.
 */
using Xunit;

public class PagesTest : IClassFixture<Downloaded>
{
	private readonly Downloaded _downloaded;

	public PagesTest(Downloaded downloaded)
	{
		_downloaded = downloaded;
	}

	[Fact]
	public void ModeChoosesTheHeadsetCamerasAndCloseGoesHome()
	{
		using (var app = _downloaded.Start())
		{
			// Mode(1) opens the mode page for card 1.
			app.Mode(1);
			Assert.Contains("Stage/PageMode/ButtonModeCardboard/Text2 \"P u t   y o u r   p h o n e   i n   a   h e a d s e t\"", app.Screen());

			// Cardboard mode passes through the tutorial, which is skipped here. It renders with a
			// left and a right camera instead of the centre one.
			app.Send("click Stage/PageMode/ButtonModeCardboard", "until Stage/PageTutorial 10", "wait 1", "click Stage/PageTutorial/ButtonSkip", "until Stage/PageVideo 10", "wait 0.5");
			string video = app.Screen();
			Assert.Contains("camera Camera_right fov=", video);
			Assert.Contains("camera Camera_left fov=", video);
			Assert.DoesNotContain("camera Camera_center", video);

			app.Send("click Stage/PageVideo/ButtonClose");
			app.Home();
			// The mode page is opened a second time and closed directly, which is why its intro
			// and outro are each counted twice.
			app.Mode(1).Send("click Stage/PageMode/ButtonClose");
			Assert.Contains("Stage/PageHome/ScrollContent", app.Home());
			Assert.Equal(2, app.Count("intro start PageMode"));
			Assert.Equal(2, app.Count("outro start PageMode"));
		}
	}

	[Fact]
	public void TutorialShowsTheChosenModesStepsThenTheVideo()
	{
		using (var app = _downloaded.Start())
		{
			// The normal mode tutorial starts at step #3, and steps #1 and #2 are never created.
			app.Mode(1).Send("click Stage/PageMode/ButtonModeNormal", "until Stage/PageTutorial 10", "wait 1");
			string first = app.Screen();
			Assert.Contains("Tuto(Clone)#3/Text1 \"H o l d   y o u r   p h o n e\"\n", first);
			Assert.DoesNotContain("Tuto(Clone)#1", first);
			Assert.DoesNotContain("Tuto(Clone)#2", first);

			// After 3.75 seconds the tutorial has moved on to step #4 and the video page has not
			// opened yet.
			app.Send("wait 3.75");
			string second = app.Screen();
			Assert.Contains("Tuto(Clone)#4/Text2 \"M o v e   y o u r   p h o n e   t o   e x p l o r e\"\n", second);
			Assert.DoesNotContain("Tuto(Clone)#3", second);
			Assert.DoesNotContain("Stage/PageVideo", second);

			// The video must open within 4.5 seconds on its own. The assertion on the output
			// checks that this until did not time out.
			app.Send("until Stage/PageVideo 4.5", "click Stage/PageVideo/ButtonClose");
			app.Home();
			Assert.DoesNotContain("until Stage/PageVideo 4.5: timed out", app.Output);
			// This second pass closes the tutorial before the video opens, so the tutorial intro
			// is counted twice but the change to the video page only once.
			app.Mode(1).Send("click Stage/PageMode/ButtonModeNormal", "until Stage/PageTutorial 10", "wait 1", "click Stage/PageTutorial/ButtonClose");
			app.Home();
			Assert.Equal(2, app.Count("intro start PageTutorial"));
			Assert.Equal(1, app.Count("OnPageChange : Video"));
		}
	}

	[Fact]
	public void ShareButtonsOpenTheSwitchedOnNetworksSharePages()
	{
		using (var app = _downloaded.Start())
		{
			app.Send("click Stage/PageHome/ButtonShare", "until Stage/PageShare 10", "wait 1");
			string share = app.Screen();
			Assert.Contains("Stage/PageShare/Container/ButtonShareFacebook button\n", share);
			Assert.Contains("Stage/PageShare/Container/ButtonShareTwitter button\n", share);
			// Only the switched-on networks get a button, so the Weibo button is absent.
			Assert.DoesNotContain("Weibo", share);

			app.Send("click Stage/PageShare/Container/ButtonShareFacebook", "click Stage/PageShare/Container/ButtonShareTwitter", "click Stage/PageShare/ButtonClose");
			app.Home();
			// Each share button logs an OpenURL call whose query carries the percent-encoded page
			// address, and for Twitter also the message text.
			Assert.Contains("OpenURL https://www.facebook.com/sharer/sharer.php?u=https%3A%2F%2Fwww.example.com%2F360\n", app.Output);
			Assert.Contains("OpenURL https://twitter.com/intent/tweet?text=Step%20inside%20this%20360%20video%3A%20https%3A%2F%2Fwww.example.com%2F360\n", app.Output);
			Assert.Equal(1, app.Count("intro start PageShare"));
		}
	}
}

public class VideoTest : IClassFixture<Downloaded>
{
	/// <summary>
	/// Path prefix of the player controls, joined with a control name to build each click target.
	/// </summary>
	private const string Controls = "Stage/PageVideo/ControlContent/";
	private readonly Downloaded _downloaded;

	public VideoTest(Downloaded downloaded)
	{
		_downloaded = downloaded;
	}

	[Fact]
	public void ControlsPauseMuteZoomSeekAndHideThenTheEndShowsReplay()
	{
		using (var app = _downloaded.Start())
		{
			// The normal mode of card 1 plays a 5000 ms video with a single centre camera at a
			// field of view of 60.
			string playing = app.Play(1, "Normal").Screen();
			Assert.Contains("camera Camera_center fov=60\n", playing);
			Assert.DoesNotContain("camera Camera_left", playing);
			Assert.Matches("video PLAYING [0-9]+/5000ms volume=1\n", playing);
			Assert.Contains(Controls + "ButtonTogglePause button\n", playing);

			// After 4.5 seconds paused, the controls have faded out: the play toggle is disabled
			// with alpha 0.
			app.Send("click " + Controls + "ButtonTogglePause", "wait 4.5");
			string paused = app.Screen();
			Assert.Contains("video PAUSED", paused);
			Assert.Contains(Controls + "ButtonTogglePlay button(disabled) alpha=0\n", paused);
			Assert.DoesNotContain("ButtonTogglePause", paused);

			// A tap on the screen brings the controls back and enables them again.
			app.Send("click Stage/PageVideo/ButtonScreen", "wait 1");
			Assert.Contains(Controls + "ButtonTogglePlay button\n", app.Screen());

			// The volume-on button mutes the video and swaps itself for the volume-off button.
			app.Send("click " + Controls + "ButtonTogglePlay", "click " + Controls + "ButtonVolumeOn");
			string muted = app.Screen();
			Assert.Matches("video PLAYING [0-9]+/5000ms volume=0\n", muted);
			Assert.Contains(Controls + "ButtonVolumeOff button\n", muted);

			app.Send("click " + Controls + "ButtonVolumeOff", "click Stage/PageVideo/ButtonA", "click Stage/PageVideo/ButtonA", "click Stage/PageVideo/ButtonB", "slide " + Controls + "Timeline 4000");
			string seeked = app.Screen();
			// Sliding the timeline to 4000 seeks the video, so both the position and the slider
			// read between 4000 and 4999.
			Assert.Matches("video PLAYING 4[0-9]{3}/5000ms volume=1\n", seeked);
			Assert.Matches(Controls + "Timeline slider=4[0-9]{3}/5000\n", seeked);
			// After this sequence of button taps the field of view reads 61, and ButtonC's text
			// shows the same value.
			Assert.Contains("camera Camera_center fov=61\n", seeked);
			Assert.Contains("Stage/PageVideo/ButtonC/Text \"fov:61\"\n", seeked);

			// From about 4 seconds into a 5 second video, the end is reached within 5 seconds and
			// the replay page opens.
			app.Send("until Stage/PageReplay 5", "wait 1.5");
			Assert.Contains("Stage/PageReplay/Title \"T h a n k s   f o r   w a t c h i n g\"", app.Screen());
		}
	}

	[Fact]
	public void TurningBringsUpEachSideSoundAndPauseHoldsThemAll()
	{
		using (var app = _downloaded.Start())
		{
			// Card 3 plays its video together with three side sounds.
			app.Send("click Stage/PageHome/ButtonScrollLeft", "wait 1.5").Play(3, "Normal");
			// This is the track expected at full volume for each quarter turn: 0 degrees gives the
			// video, 90 gives audio 1, 180 gives audio 2 and 270 gives audio 0.
			string[] heard = { "video PLAYING", "audio 1 PLAYING", "audio 2 PLAYING", "audio 0 PLAYING" };
			for (int i = 0; i < 4; i++)
			{
				app.Send("turn " + i * 90, "wait 0.1");
				string screen = app.Screen();
				Assert.Contains("camera Camera_center fov=65\n", screen);
				// For turn i, track i must have volume 1 and the other three volume 0. At 90
				// degrees, for example, only audio 1 reads volume=1.
				for (int j = 0; j < 4; j++) Assert.Matches(heard[j] + "[^\n]* volume=" + (i == j ? "1" : "0") + "\n", screen);
			}

			// Pausing holds the side sounds as well as the video.
			app.Send("click " + Controls + "ButtonTogglePause");
			string paused = app.Screen();
			Assert.Contains("video PAUSED", paused);
			Assert.Contains("audio 0 PAUSED", paused);
			Assert.Contains("audio 2 PAUSED", paused);

			// Muting sets the side sounds to volume 0 and keeps them playing.
			app.Send("click " + Controls + "ButtonTogglePlay", "click " + Controls + "ButtonVolumeOn");
			string muted = app.Screen();
			Assert.Contains("audio 1 PLAYING volume=0\n", muted);
			Assert.Contains("audio 0 PLAYING volume=0\n", muted);
		}
	}

	[Fact]
	public void ReplayPlaysTheVideoAgainAndSharesAndClosesHome()
	{
		using (var app = _downloaded.Start())
		{
			// Sliding to 4900 of 5000 ms reaches the end almost at once.
			app.Play(1, "Normal").Send("slide " + Controls + "Timeline 4900", "until Stage/PageReplay 5", "wait 1.5", "click Stage/PageReplay/ButtonShareFacebook");
			string replay = app.Screen();
			Assert.Contains("Stage/PageReplay/ButtonReplay/Text \"R e p l a y\"", replay);
			Assert.DoesNotContain("Weibo", replay);
			Assert.Contains("OpenURL https://www.facebook.com/sharer/sharer.php?u=https%3A%2F%2Fwww.example.com%2F360\n", app.Output);

			app.Send("click Stage/PageReplay/ButtonReplay", "until Stage/PageVideo 5", "wait 1.5");
			Assert.Matches("video PLAYING [0-9]+/5000ms", app.Screen());

			app.Send("slide " + Controls + "Timeline 4900", "until Stage/PageReplay 5", "wait 1.5", "click Stage/PageReplay/ButtonClose");
			Assert.Contains("Stage/PageHome/ScrollContent", app.Home());
			// The replay page was entered twice, once for each time the video ended.
			Assert.Equal(2, app.Count("intro start PageReplay"));
		}
	}
}
