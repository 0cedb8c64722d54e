/*
 * Controls the volume of one sound. The sound is played by a Unity AudioSource, or by a
 * MediaPlayerCtrl when no AudioSource is given. The wanted volume is kept separate from an on/off
 * switch, so muting and unmuting restore the last level. It also reports whether the underlying
 * source has loaded.
 */
using UnityEngine;

namespace Quatelix
{
    public class ModelSound
    {

        private AudioSource _audioSource;
        private MediaPlayerCtrl _mediaPlayer;
        private float _volume;
        private bool _isSoundEnable;

        public string name;
        public float angle;
        public float side;

        public ModelSound(string name, AudioSource audioSource, MediaPlayerCtrl mediaPlayer, float angle, float side)
        {
            _audioSource = audioSource;
            _mediaPlayer = mediaPlayer;
            _isSoundEnable = true;
            _volume = 1;

            this.name = name;
            this.angle = angle;
            this.side = side;
        }

        public void SetVolume(float value)
        {
            _volume = value;
            // While sound is disabled, the value is only stored: SetVolume(0.6) followed by
            // EnableSound(true) applies 0.6.
            if (_isSoundEnable == true)
            {
                if (_audioSource != null)
                {
                    _audioSource.volume = _volume;
                }
                else
                {
                    _mediaPlayer.SetVolume(_volume);
                }
            }
        }

        public float GetVolume()
        {
            return _volume;
        }

        public void EnableSound(bool value)
        {
            _isSoundEnable = value;

            // Disabling writes 0 to the output but leaves _volume untouched.
            float volume = _isSoundEnable == true ? _volume : 0;

            if (_audioSource != null)
            {
                _audioSource.volume = volume;
            }
            else
            {
                _mediaPlayer.SetVolume(volume);
            }

        }

        public bool IsReady()
        {

            bool isReady = false;

            // A non-null AudioSource takes priority here, as in the volume methods. Otherwise the
            // player's READY state decides.
            if (_audioSource != null)
            {
                isReady = _audioSource.clip.loadState == UnityEngine.AudioDataLoadState.Loaded;
            }
            else
            {
                isReady = _mediaPlayer.GetCurrentState() == MediaPlayerCtrl.MEDIAPLAYER_STATE.READY;
            }

            return isReady;
        }

    }

}
