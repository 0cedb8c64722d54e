// Stand-in for the MediaPlayerCtrl video plug-in: no picture is drawn. Load reads the MP4 file and
// its duration from the movie header; the position advances with time while playing, and at the
// end the state is END and OnEnd is called.
using System;
using System.IO;
using System.Text;
using UnityEngine;

public class MediaPlayerCtrl : MonoBehaviour
{
	public enum MEDIAPLAYER_STATE { NOT_READY, READY, END, PLAYING, PAUSED, STOPPED, ERROR }

	public delegate void VideoEnd();
	public VideoEnd OnEnd;

	private MEDIAPLAYER_STATE _state = MEDIAPLAYER_STATE.NOT_READY;
	private float _position;
	private int _duration;

	public float volume { get; private set; } = 1;

	/// <summary>A missing or unreadable file gives ERROR.</summary>
	public void Load(string url)
	{
		_position = 0;
		try
		{
			_duration = Duration(File.ReadAllBytes(new Uri(url).LocalPath), 0, -1);
			_state = MEDIAPLAYER_STATE.READY;
		}
		catch (Exception e)
		{
			Debug.Log("MediaPlayerCtrl: " + e.Message);
			_state = MEDIAPLAYER_STATE.ERROR;
		}
	}

	/// <summary>Walks the boxes down to moov/mvhd and returns its duration in milliseconds.</summary>
	private static int Duration(byte[] data, int start, int end)
	{
		if (end < 0) end = data.Length;
		for (int i = start; i + 8 <= end;)
		{
			long size = Big(data, i, 4);
			string type = Encoding.ASCII.GetString(data, i + 4, 4);
			if (size == 1) size = Big(data, i + 8, 8);
			else if (size == 0) size = end - i;
			if (size < 8) break;
			if (type == "moov") return Duration(data, i + 8, (int)(i + size));
			if (type == "mvhd")
			{
				bool wide = data[i + 8] == 1;
				long timescale = Big(data, i + (wide ? 28 : 20), 4);
				long duration = Big(data, i + (wide ? 32 : 24), wide ? 8 : 4);
				return (int)(duration * 1000 / timescale);
			}
			i += (int)size;
		}
		throw new InvalidDataException("no movie header");
	}

	private static long Big(byte[] data, int offset, int length)
	{
		long value = 0;
		for (int i = 0; i < length; i++) value = (value << 8) | data[offset + i];
		return value;
	}

	void Update()
	{
		if (_state != MEDIAPLAYER_STATE.PLAYING) return;
		_position = Math.Min(_duration, _position + Time.deltaTime * 1000);
		if (_position < _duration) return;
		_state = MEDIAPLAYER_STATE.END;
		if (OnEnd != null) OnEnd();
	}

	public void Play()
	{
		if (_state == MEDIAPLAYER_STATE.READY || _state == MEDIAPLAYER_STATE.PAUSED || _state == MEDIAPLAYER_STATE.END) _state = MEDIAPLAYER_STATE.PLAYING;
	}

	public void Pause()
	{
		if (_state == MEDIAPLAYER_STATE.PLAYING) _state = MEDIAPLAYER_STATE.PAUSED;
	}

	public void SeekTo(int position) { _position = Math.Max(0, Math.Min(_duration, position)); }
	public int GetSeekPosition() { return (int)_position; }
	public int GetDuration() { return _duration; }
	public void SetVolume(float value) { volume = value; }
	public MEDIAPLAYER_STATE GetCurrentState() { return _state; }

	public void UnLoad()
	{
		_state = MEDIAPLAYER_STATE.NOT_READY;
		_position = 0;
	}
}
