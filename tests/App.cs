using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

/// <summary>A copy of stubs/media served by python3 on a free loopback port.</summary>
public sealed class MediaServer : IDisposable
{
	private Process _process;
	public readonly string Folder;
	public readonly int Port;

	// http.server that sends 1 KiB every 50 ms, so that a download takes a few seconds.
	private const string Slow = "import functools, http.server, sys, time\n"
		+ "class Handler(http.server.SimpleHTTPRequestHandler):\n"
		+ "    def copyfile(self, source, target):\n"
		+ "        for block in iter(lambda: source.read(1024), b''):\n"
		+ "            target.write(block)\n"
		+ "            time.sleep(0.05)\n"
		+ "http.server.ThreadingHTTPServer(('127.0.0.1', int(sys.argv[1])), functools.partial(Handler, directory=sys.argv[2])).serve_forever()\n";
	private readonly bool _slow;

	public MediaServer(bool slow = false)
	{
		_slow = slow;
		string source = AppContext.BaseDirectory;
		while (!Directory.Exists(Path.Combine(source, "stubs/media"))) source = Path.GetDirectoryName(source);
		Folder = Temp(Path.Combine(source, "stubs/media"));
		var listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		Port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		Start();
	}

	public string Url { get { return "http://127.0.0.1:" + Port + "/"; } }

	/// <summary>A new folder, with a copy of the files of copyOf if given.</summary>
	public static string Temp(string copyOf = null)
	{
		string folder = Path.Combine(Path.GetTempPath(), "quatelix-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(folder);
		if (copyOf != null) foreach (string file in Directory.GetFiles(copyOf)) File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
		return folder;
	}

	public void Start()
	{
		var start = new ProcessStartInfo("python3") { RedirectStandardError = true, RedirectStandardOutput = true };
		foreach (string arg in _slow ? new[] { "-c", Slow, Port.ToString(), Folder } : new[] { "-m", "http.server", Port.ToString(), "--bind", "127.0.0.1", "--directory", Folder }) start.ArgumentList.Add(arg);
		_process = Process.Start(start);
		_process.ErrorDataReceived += (s, e) => { };
		_process.BeginErrorReadLine();
		for (int i = 0; i < 300; i++)
		{
			try
			{
				using (new TcpClient("127.0.0.1", Port)) return;
			}
			catch (SocketException)
			{
				Thread.Sleep(100);
			}
		}
		throw new Exception("media server did not start");
	}

	public void Stop()
	{
		if (_process == null) return;
		_process.Kill();
		_process.WaitForExit();
		_process = null;
	}

	public void Dispose()
	{
		Stop();
	}
}

/// <summary>The built player, run as a user does: commands in, printed lines out.</summary>
public sealed class App : IDisposable
{
	private readonly Process _process;
	private readonly StringBuilder _output = new StringBuilder();
	private int _screens;

	public App(string media, string data, string lang = "C")
	{
		var start = new ProcessStartInfo("dotnet", "Player.dll --media " + media + " --data " + data)
		{
			WorkingDirectory = AppContext.BaseDirectory,
			RedirectStandardInput = true,
			RedirectStandardOutput = true,
		};
		start.Environment["LANG"] = lang;
		start.Environment.Remove("LC_ALL");
		_process = Process.Start(start);
		_process.OutputDataReceived += (s, e) => { lock (_output) _output.AppendLine(e.Data); };
		_process.BeginOutputReadLine();
	}

	public string Output { get { lock (_output) return _output.ToString(); } }

	public App Send(params string[] commands)
	{
		foreach (string command in commands) _process.StandardInput.WriteLine(command);
		return this;
	}

	/// <summary>Waits for the text in the output, and returns the output.</summary>
	public string Until(string text, int seconds = 60)
	{
		for (var clock = Stopwatch.StartNew(); clock.Elapsed.TotalSeconds < seconds; Thread.Sleep(50))
		{
			if (Output.Contains(text)) return Output;
		}
		throw new TimeoutException("no \"" + text + "\" in:\n" + Output);
	}

	/// <summary>The next screen, once the commands sent before it have run.</summary>
	public string Screen()
	{
		Send("screen");
		_screens++;
		for (var clock = Stopwatch.StartNew(); clock.Elapsed.TotalSeconds < 90; Thread.Sleep(50))
		{
			string[] blocks = Output.Split("== screen\n");
			if (blocks.Length > _screens && blocks[_screens].Contains("== end")) return blocks[_screens].Split("== end")[0];
		}
		throw new TimeoutException("no screen in:\n" + Output);
	}

	/// <summary>Passes the age gate as an adult of the first country.</summary>
	public App PassAge()
	{
		return Send("until Stage/PageAge 30", "wait 1",
			"type Stage/PageAge/Birthdate/InputDay 1", "type Stage/PageAge/Birthdate/InputMonth 1", "type Stage/PageAge/Birthdate/InputYear 1980",
			"click Stage/PageAge/ButtonValid");
	}

	/// <summary>Waits until the home page takes touches and returns its screen.</summary>
	public string Home()
	{
		Send("until Stage/PageHome 60", "wait 1.5");
		return Screen();
	}

	public static string Card(int number, string path)
	{
		return "Stage/PageHome/ScrollContent/Media(Clone)#" + number + "/Content/" + path;
	}

	/// <summary>From the home page, downloads the card and waits until its play button takes touches.</summary>
	public App Download(int card)
	{
		return Send("click " + Card(card, "DownloadContent/ButtonDownload"), "until " + Card(card, "PlayContent") + " 30", "wait 1");
	}

	/// <summary>From the home page, opens the card's mode page.</summary>
	public App Mode(int card)
	{
		return Send("click " + Card(card, "PlayContent/ButtonPlay"), "until Stage/PageMode 10", "wait 1");
	}

	/// <summary>From the home page, plays the card in the mode, past the tutorial, and waits for the controls.</summary>
	public App Play(int card, string mode)
	{
		return Mode(card).Send("click Stage/PageMode/ButtonMode" + mode, "until Stage/PageTutorial 10", "wait 1", "click Stage/PageTutorial/ButtonSkip", "until Stage/PageVideo/ControlContent/ButtonTogglePause 10", "wait 1");
	}

	public int Count(string text)
	{
		return Output.Split(text).Length - 1;
	}

	public void Dispose()
	{
		try
		{
			Send("quit");
			if (!_process.WaitForExit(10000)) _process.Kill();
		}
		catch (Exception)
		{
			_process.Kill();
		}
	}
}

/// <summary>A media server, and a data folder past the age gate with the first and the last cards downloaded.</summary>
public sealed class Downloaded : IDisposable
{
	public readonly MediaServer Server = new MediaServer();
	private readonly string _data = MediaServer.Temp();

	public Downloaded()
	{
		using (var app = new App(Server.Url, _data))
		{
			app.PassAge().Home();
			app.Download(1).Send("click Stage/PageHome/ButtonScrollLeft", "wait 1.5").Download(3);
			app.Screen();
		}
	}

	/// <summary>Starts on a copy of the data folder and waits for the home page.</summary>
	public App Start()
	{
		var app = new App(Server.Url, MediaServer.Temp(_data));
		app.Home();
		return app;
	}

	public void Dispose()
	{
		Server.Dispose();
	}
}
