/*
 * Plays background music through one AudioSource on the same object, switching clip and volume for
 * menu, battle and challenge screens. Two mute flags, one for the user setting and one for
 * temporary muting, feed CheckEnabling, which enables the source only when neither is set and then
 * lets CheckPlaying start or stop playback.
 */
using UnityEngine;

namespace RenraVio
{
	public class MusicManager : MonoBehaviour
	{
		private static MusicManager _instance;

		/// <summary>
		/// Found with FindObjectOfType on first access and cached in _instance.
		/// </summary>
		public static MusicManager I
		{
			get
			{
				if ( _instance == null )
				{
					_instance = FindObjectOfType<MusicManager>();
				}
				return _instance;
			}
		}

		public AudioClip menuMusic;
		public AudioClip battleMusic;
		public AudioClip challengeMusic;

		private AudioSource musicAudioSource;
		private bool actualMute;
		private bool temporalMute;

		public void Awake()
		{
			musicAudioSource = GetComponent<AudioSource>();

			PlayMenuMusic();
		}
		private void OnDestroy()
		{
		}

		public void PlayChallengeMusic()
		{
			musicAudioSource.volume = 0.15f;
			if( musicAudioSource )
			{
				musicAudioSource.clip = challengeMusic;
			}
			CheckPlaying();
		}

		public void PlayBattleMusic()
		{
			musicAudioSource.volume = 0.15f;
			if( musicAudioSource )
			{
				musicAudioSource.clip = battleMusic;
			}
			CheckPlaying();
		}
		
		public void PlayMenuMusic()
		{
			musicAudioSource.volume = 0.3f;
			musicAudioSource.clip = menuMusic;
			CheckPlaying();
		}

		public void StopMusic()
		{
			musicAudioSource.Stop();
		}

		public void SetMusicOn()
		{
			actualMute = false;
			CheckEnabling();
		}

		public void SetMusicOff()
		{
			actualMute = true;
			CheckEnabling();
		}

		/// <summary>
		/// A null clip stops playback. Otherwise Play is called only when the source is idle and
		/// enabled, so a clip swapped in while another is playing does not trigger a new Play call
		/// here.
		/// </summary>
		private void CheckPlaying()
		{
			if( musicAudioSource.clip == null )
			{
				musicAudioSource.Stop();
				return;
			}

			if( !musicAudioSource.isPlaying && musicAudioSource.enabled )
			{
				musicAudioSource.Play();
			}
		}

		public void SetTemporarlyMuted( bool choice )
		{
			temporalMute = choice;
			CheckEnabling();
		}

		private void CheckEnabling()
		{
			musicAudioSource.enabled = !(temporalMute || actualMute);
			CheckPlaying();
		}
	}
}
