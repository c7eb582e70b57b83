/*
 * Plays short sound effects over a fixed pool of AudioSource channels created on this object in
 * Awake. PlaySFX picks a random clip among those loaded for a name, then takes either the next
 * idle channel in round-robin order or the channel already holding a matching clip, and plays it
 * at the given volume. The mute flags are checked only when a sound starts.
 */
using System.Linq;
using RenraVio.UI;
using UnityEngine;

namespace RenraVio
{
	public class SFXManager : ResourceManager<AudioClip>
	{
		#region Constants
		protected const int AUDIO_CHANNELS = 8;
		#endregion

		#region Properties
		public static SFXManager I
		{
			get
			{
				if ( _instance == null )
				{
					_instance = FindObjectOfType<SFXManager>();
				}
				return _instance;
			}
		}
		#endregion

		#region Public static functions

		private void Awake()
		{
			sources = new AudioSource[AUDIO_CHANNELS];
			for( int i = 0; i < sources.Length; i++ )
			{
				sources[i] = gameObject.AddComponent<AudioSource>();
				sources[i].playOnAwake = false;
			}
		}

		/// <summary>
		/// Matches by substring of the clip name and returns that channel even while it plays, so
		/// the sound restarts rather than overlapping.
		/// </summary>
		private AudioSource GetSourceForClip( string sfxName )
		{
			AudioSource sourceWithClip = sources.FirstOrDefault( x => x.clip != null && x.clip.name.Contains( sfxName ) );
			if( sourceWithClip )
			{
				return sourceWithClip;
			}

			return GetNewSource();
		}

		/// <summary>
		/// Scans from the last used index for a channel that is not playing. If all eight are busy,
		/// the loop stops after one full pass and returns the starting channel, which is then
		/// interrupted. currentSource stays on the chosen index, so the next search starts there.
		/// </summary>
		private AudioSource GetNewSource()
		{
			int initialSource = currentSource;
			AudioSource source = sources[currentSource];

			while( source.isPlaying )
			{
				++currentSource;
				if( currentSource == sources.Length )
				{
					currentSource = 0;
				}
				source = sources[currentSource];
				if( initialSource == currentSource )
				{
					break; // we've run a full loop
				}
			}

			return source;
		}

		/// <summary>
		/// Gets the sfx as audioclip.
		/// </summary>
		/// <returns>The sfx as audioclip.</returns>
		/// <param name="sfxName">Sfx name.</param>
		private AudioClip GetSFX( string sfxName )
		{
			AudioClip[] clips = LoadClips( sfxName );

			if( clips == null || clips.Length == 0)
			{
				if( verbose ) 
				{
					Debug.LogWarning( "No Custom SFX for " + sfxName );
				}
				return null;
			}

			// Several clips under one name give random variation; integer Random.Range excludes
			// the upper bound, so every index can be picked.
			return clips[ Random.Range( 0, clips.Length ) ];
		}

		public void PlaySFX( UISound sound )
		{
			if( sound == UISound.NONE )
			{
				return;
			}

			// UI clip names are the enum name prefixed with "UI_"; NONE plays nothing.
			PlaySFX( "UI_" + sound, 1, true );
		}

		/// <summary>
		/// Plays the sfx.
		/// </summary>
		/// <returns>The sfx.</returns>
		/// <param name="sfxName">Sfx name.</param>
		/// <param name="volume">Volume.</param>
		/// <param name="allowMultiples">Allow multiples.</param>
		public AudioSource PlaySFX( string sfxName, float volume = 1, bool allowMultiples = true )
		{
			if( actualMute || temporalMute)
			{
				return null;
			}

			AudioClip clip = GetSFX( sfxName );

			if( clip != null )
			{
				AudioSource source = allowMultiples ? GetNewSource() : GetSourceForClip( sfxName );

				source.clip = clip;
				source.volume = volume;
				source.Play();

				return source;
			}

			return null;
		}

		public void SetSFXsOn()
		{
			actualMute = false;
		}

		public void SetSFXsOff()
		{
			actualMute = true;
		}

		public void SetTemporarlyMuted( bool choice )
		{
			temporalMute = choice;
		}
		#endregion

		#region Private members

		private static SFXManager _instance;

		public bool verbose;

		private AudioSource[] sources;
		private int currentSource;
		private bool actualMute;
		private bool temporalMute;
		#endregion
	}
}
