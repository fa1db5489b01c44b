/*
 * A Unity component that holds AudioSource references and plays them on request, gated by the
 * current user's settings in StaticValues._user: isEffect for short effects and isSound for
 * background music. Each play method loads its clip from Resources under "sound/<name>" the first
 * time its source has no clip, then reuses it. Effects are stopped before being started, so a
 * repeated call restarts the sound instead of stacking it. Game music pauses lobby music, and
 * lobby music can later be resumed or paused on its own. Callers reach the component through the
 * Instance singleton.
 */
using UnityEngine;

public class SoundResource : MonoBehaviour {

	/// <summary>
	/// Effect sources. The play methods use these without null checks, so each must be assigned
	/// before its method is called.
	/// </summary>
	public AudioSource _blockBreak;
	public AudioSource _biscuitBreak;
	public AudioSource _snowBreak;
	public AudioSource _iceBreak;
	public AudioSource _bubbleBreak;
	public AudioSource _boxBreak;
	public AudioSource _poisonBreak;
	public AudioSource _cloudBreak;
	public AudioSource _chainBreak;
	public AudioSource _starKoong;
	public AudioSource _lineBomb;
	public AudioSource _crossBomb;
	public AudioSource _lineCrossBomb;
	public AudioSource _buttonClick;
	public AudioSource _swapError;
	public AudioSource _makeColorBomb;
	public AudioSource _colorBomb1;
	public AudioSource _colorBomb2;
	public AudioSource _makeItem;
	public AudioSource _missionItem;
	public AudioSource _goalItem;
	public AudioSource _blockGround;
	public AudioSource _bonusTime;
	public AudioSource _gameSuccess;
	public AudioSource _gameSuccess2;
	public AudioSource _gameOver;
	public AudioSource _loseHeart;
	public AudioSource _showMission;
	public AudioSource _showMission2;
	public AudioSource _shuffle;
	public AudioSource _shuffle2;
	public AudioSource _shuffleChange;
	public AudioSource _rankUp;
	public AudioSource _rankUp2;
	public AudioSource _book;
	public AudioSource _alarm;

	/// <summary>
	/// Background music sources. Lobby and game music check isSound, while load music plays
	/// regardless of settings.
	/// </summary>
	public AudioSource _loadBg;
	public AudioSource _lobbyBg;
	public AudioSource _gameBg;

	/// <summary>
	/// Cached singleton, filled on first access to Instance.
	/// </summary>
	private static SoundResource _instance;
	public static SoundResource Instance {
		get {
			// Unity's overloaded bool conversion treats a destroyed component as missing, so a
			// destroyed instance is looked up again.
			if( !_instance ) {
				// An instance found in a loaded scene is used as it is and is not marked
				// DontDestroyOnLoad here.
				_instance = FindObjectOfType( typeof(SoundResource) ) as SoundResource;
				
				if( !_instance ) {
					// A component created here starts with every AudioSource field null.
					_instance = new GameObject( "Sounds" ).AddComponent( typeof(SoundResource) ) as SoundResource;
					// Make instance persistent even if we change scenes
					DontDestroyOnLoad( _instance );
				}
			}
			return _instance;
		}
	}


	/// <summary>
	/// Plays after delayTime seconds. Stop cancels a pending or playing instance, so only the
	/// latest call is heard: calling with 0.5f and again 0.3 s later makes the sound start 0.8 s
	/// after the first call.
	/// </summary>
	public void PlayStarKoong(float delayTime){
		// Reads _user without a null check, so the user must already be set before any effect
		// method except PlayButtonClick is called.
		if(StaticValues._user.isEffect){
			// The load happens only while the source has no clip; later calls reuse the loaded
			// clip.
			if(_starKoong.clip == null)
				_starKoong.clip = Resources.Load<AudioClip>("sound/starKoong");

			// Stopping first makes rapid repeats restart the clip from its beginning rather than
			// letting it run on.
			_starKoong.Stop();
			_starKoong.PlayDelayed(delayTime);
		}
	}

	public void PlayBlockBreak(){
		if(StaticValues._user.isEffect){
			if(_blockBreak.clip == null)
				_blockBreak.clip = Resources.Load<AudioClip>("sound/blockBreak");

			_blockBreak.Stop();
			_blockBreak.Play();
		}
	}

	public void PlayBiscuitBreak(){
		if(StaticValues._user.isEffect){
			if(_biscuitBreak.clip == null)
				_biscuitBreak.clip = Resources.Load<AudioClip>("sound/biscuitBreak");

			_biscuitBreak.Stop();
			_biscuitBreak.Play();
		}
	}

	public void PlaySnowBreak(){
		if(StaticValues._user.isEffect){
			if(_snowBreak.clip == null)
				_snowBreak.clip = Resources.Load<AudioClip>("sound/snowBreak");

			_snowBreak.Stop();
			_snowBreak.Play();
		}
	}

	public void PlayIceBreak(){
		if(StaticValues._user.isEffect){
			if(_iceBreak.clip == null)
				_iceBreak.clip = Resources.Load<AudioClip>("sound/iceBreak");

			_iceBreak.Stop();
			_iceBreak.Play();
		}
	}

	public void PlayBubbleBreak(){
		if(StaticValues._user.isEffect){
			if(_bubbleBreak.clip == null)
				_bubbleBreak.clip = Resources.Load<AudioClip>("sound/bubbleBreak");

			_bubbleBreak.Stop();
			_bubbleBreak.Play();
		}
	}

	public void PlayBoxBreak(){
		if(StaticValues._user.isEffect){
			if(_boxBreak.clip == null)
				_boxBreak.clip = Resources.Load<AudioClip>("sound/boxBreak");

			_boxBreak.Stop();
			_boxBreak.Play();
		}
	}

	public void PlayPoisonBreak(){
		if(StaticValues._user.isEffect){
			if(_poisonBreak.clip == null)
				_poisonBreak.clip = Resources.Load<AudioClip>("sound/poisonBreak");


			_poisonBreak.Stop();
			_poisonBreak.Play();
		}
	}

	public void PlayCloudBreak(){
		if(StaticValues._user.isEffect){
			if(_cloudBreak.clip == null)
				_cloudBreak.clip = Resources.Load<AudioClip>("sound/cloudBreak");

			_cloudBreak.Stop();
			_cloudBreak.Play();
		}
	}


	public void PlayChainBreak(){
		if(StaticValues._user.isEffect){
			if(_chainBreak.clip == null)
				_chainBreak.clip = Resources.Load<AudioClip>("sound/chainBreak");

			_chainBreak.Stop();
			_chainBreak.Play();
		}
	}

	public void PlayLineBomb(){
		if(StaticValues._user.isEffect){
			if(_lineBomb.clip == null)
				_lineBomb.clip = Resources.Load<AudioClip>("sound/lineBomb");
			
			_lineBomb.Stop();
			_lineBomb.Play();
		}
	}

	public void PlayCrossBomb(){
		if(StaticValues._user.isEffect){
			if(_crossBomb.clip == null)
				_crossBomb.clip = Resources.Load<AudioClip>("sound/crossBomb");

			_crossBomb.Stop();
			_crossBomb.Play();
		}
	}

	public void PlayLineCrossBomb(){
		if(StaticValues._user.isEffect){
			if(_lineCrossBomb.clip == null)
				_lineCrossBomb.clip = Resources.Load<AudioClip>("sound/lineCrossBomb");

			_lineCrossBomb.Stop();
			// Always starts 0.2 s after the call. A second call within that window replaces the
			// pending start.
			_lineCrossBomb.PlayDelayed(0.2f);
		}
	}

	public void PlayMissionItem(){
		if(StaticValues._user.isEffect){
			if(_missionItem.clip == null)
				_missionItem.clip = Resources.Load<AudioClip>("sound/missionItem");

			_missionItem.Stop();
			_missionItem.Play();
		}
	}

	public void PlayButtonClick(){
		// Unlike the other effects, this one tolerates a missing user and then plays nothing, so
		// buttons can be clicked before the user is loaded.
		if(StaticValues._user != null){
			if(StaticValues._user.isEffect){
				if(_buttonClick.clip == null)
					_buttonClick.clip = Resources.Load<AudioClip>("sound/buttonClick");
				
				_buttonClick.Stop();
				_buttonClick.Play();
			}
		}
	}

	public void PlaySwapError(){
		if(StaticValues._user.isEffect){
			if(_swapError.clip == null)
				_swapError.clip = Resources.Load<AudioClip>("sound/swapError");

			_swapError.Stop();
			_swapError.Play();
		}
	}


	/// <summary>
	/// Returns the clip directly, without the isEffect check and without touching _makeItem. The
	/// caller decides how to play it, and Resources.Load gives null if no asset exists at the path.
	/// </summary>
	public AudioClip GetMakeItemClip(){
		return Resources.Load<AudioClip>("sound/makeItem");
	}
	public void PlayMakeItem(){
		if(StaticValues._user.isEffect){
			if(_makeItem.clip == null)
				_makeItem.clip = Resources.Load<AudioClip>("sound/makeItem");
			
			_makeItem.Stop();
			_makeItem.Play();
		}
	}
	/// <summary>
	/// Same pattern as GetMakeItemClip, returning the clip that PlayMakeColorBomb uses.
	/// </summary>
	public AudioClip GetMakeColorClip(){
		return Resources.Load<AudioClip>("sound/makeColorBomb");
	}
	public void PlayMakeColorBomb(){
		if(StaticValues._user.isEffect){
			if(_makeColorBomb.clip == null)
				_makeColorBomb.clip = Resources.Load<AudioClip>("sound/makeColorBomb");
			
			_makeColorBomb.Stop();
			_makeColorBomb.Play();
		}
	}

	/// <summary>
	/// The delay is in seconds and is passed straight to PlayDelayed.
	/// </summary>
	public void PlayColorBomb1(float delay){
		if(StaticValues._user.isEffect){
			if(_colorBomb1.clip == null)
				_colorBomb1.clip = Resources.Load<AudioClip>("sound/colorBomb1");

			_colorBomb1.Stop();
			_colorBomb1.PlayDelayed(delay);
		}
	}

	public void PlayColorBomb2(){
		if(StaticValues._user.isEffect){
			if(_colorBomb2.clip == null)
				_colorBomb2.clip = Resources.Load<AudioClip>("sound/colorBomb2");

			_colorBomb2.Stop();
			_colorBomb2.Play();
		}
	}

	public void PlayGoalItem(){
		if(StaticValues._user.isEffect){
			if(_goalItem.clip == null)
				_goalItem.clip = Resources.Load<AudioClip>("sound/goalItem");

			_goalItem.Stop();
			// Always starts 0.2 s after the call, like PlayLineCrossBomb.
			_goalItem.PlayDelayed(0.2f);
		}
	}

	public void PlayBlockGround(){
		if(StaticValues._user.isEffect){
			if(_blockGround.clip == null)
				_blockGround.clip = Resources.Load<AudioClip>("sound/blockGround");

			_blockGround.Stop();
			_blockGround.Play();
		}
	}

	public void PlayBonusTime(float delay){
		if(StaticValues._user.isEffect){
			if(_bonusTime.clip == null)
				_bonusTime.clip = Resources.Load<AudioClip>("sound/bonusTime");

			_bonusTime.Stop();
			_bonusTime.PlayDelayed(delay);
		}
	}

	/// <summary>
	/// Plays two layered sources: this one and, through PlayGameSuccess2, its companion.
	/// </summary>
	public void PlayGameSuccess(float delay){
		if(StaticValues._user.isEffect){
			if(_gameSuccess.clip == null)
				_gameSuccess.clip = Resources.Load<AudioClip>("sound/gameSuccess");

			_gameSuccess.Stop();
			_gameSuccess.PlayDelayed(delay);
			// Both sources get the same delay, so the layers start together. Calling
			// PlayGameSuccess2 again afterwards would restart only the second layer.
			PlayGameSuccess2(delay);
		}
	}

	public void PlayGameSuccess2(float delay){
		if(StaticValues._user.isEffect){
			if(_gameSuccess2.clip == null)
				_gameSuccess2.clip = Resources.Load<AudioClip>("sound/gameSuccess2");
			
			_gameSuccess2.Stop();
			_gameSuccess2.PlayDelayed(delay);
		}
	}

	/// <summary>
	/// The delay is in seconds. Stop clears any pending start, so only the latest call's delay
	/// counts.
	/// </summary>
	public void PlayGameOver(float delay){
		if(StaticValues._user.isEffect){
			if(_gameOver.clip == null)
				_gameOver.clip = Resources.Load<AudioClip>("sound/gameOver");

			_gameOver.Stop();
			_gameOver.PlayDelayed(delay);
		}
	}

	public void PlayLoseHeart(float delay){
		if(StaticValues._user.isEffect){
			if(_loseHeart.clip == null)
				_loseHeart.clip = Resources.Load<AudioClip>("sound/loseHeart");
			
			_loseHeart.Stop();
			_loseHeart.PlayDelayed(delay);
		}
	}

	/// <summary>
	/// PlayShowMission and PlayShowMission2 use separate sources, so both can sound at once.
	/// </summary>
	public void PlayShowMission(float delay){
		if(StaticValues._user.isEffect){
			if(_showMission.clip == null)
				_showMission.clip = Resources.Load<AudioClip>("sound/showMission");

			_showMission.Stop();
			_showMission.PlayDelayed(delay);
		}
	}

	public void PlayShowMission2(float delay){
		if(StaticValues._user.isEffect){
			if(_showMission2.clip == null)
				_showMission2.clip = Resources.Load<AudioClip>("sound/showMission2");
			
			_showMission2.Stop();
			_showMission2.PlayDelayed(delay);
		}
	}

	public void PlayShuffle(){
		if(StaticValues._user.isEffect){
			if(_shuffle.clip == null)
				_shuffle.clip = Resources.Load<AudioClip>("sound/shuffle");
			
			_shuffle.Stop();
			_shuffle.Play();
		}
	}

	public void PlayShuffle2(){
		if(StaticValues._user.isEffect){
			if(_shuffle2.clip == null)
				_shuffle2.clip = Resources.Load<AudioClip>("sound/shuffle2");
			
			_shuffle2.Stop();
			_shuffle2.Play();
		}
	}

	public void PlayShuffleChange(){
		if(StaticValues._user.isEffect){
			if(_shuffleChange.clip == null)
				_shuffleChange.clip = Resources.Load<AudioClip>("sound/shuffleChange");
			
			_shuffleChange.Stop();
			_shuffleChange.Play();
		}
	}

	/// <summary>
	/// Plays two layered sources at the same moment, each loaded on first use.
	/// </summary>
	public void PlayRankUp(){
		if(StaticValues._user.isEffect){
			if(_rankUp.clip == null)
				_rankUp.clip = Resources.Load<AudioClip>("sound/rankUp");

			_rankUp.Stop();
			_rankUp.Play();

			// The second layer's clip is loaded separately from the first, on its own first use.
			if(_rankUp2.clip == null)
				_rankUp2.clip = Resources.Load<AudioClip>("sound/rankUp2");

			_rankUp2.Stop();
			_rankUp2.Play();
		}
	}

	public void PlayBook(){
		if(StaticValues._user.isEffect){
			if(_book.clip == null)
				_book.clip = Resources.Load<AudioClip>("sound/book");

			_book.Stop();
			_book.Play();
		}
	}

	public void PlayAlarm(){
		if(StaticValues._user.isEffect){
			if(_alarm.clip == null)
				_alarm.clip = Resources.Load<AudioClip>("sound/alarm");
			
			_alarm.Stop();
			_alarm.Play();
		}
	}



	/// <summary>
	/// Only starts playback and never stops first.
	/// </summary>
	public void PlayLobbyBg(){
		if(StaticValues._user.isSound){
			if(_lobbyBg.clip == null)
				_lobbyBg.clip = Resources.Load<AudioClip>("sound/lobbyBg");

			_lobbyBg.Play();
		}
	}

	/// <summary>
	/// Has no isSound check, so this music plays even when sound is turned off.
	/// </summary>
	public void PlayLoadBg(){
		if(_loadBg.clip == null)
			_loadBg.clip = Resources.Load<AudioClip>("sound/loadBg");
		
		_loadBg.Play();
	}

	/// <summary>
	/// Switches from lobby to game music. The lobby clip is loaded too, so the Pause below always
	/// acts on a source that has a clip.
	/// </summary>
	public void PlayGameBg(){
		if(StaticValues._user.isSound){
			if(_lobbyBg.clip == null)
				_lobbyBg.clip = Resources.Load<AudioClip>("sound/lobbyBg");

			if(_gameBg.clip == null)
				_gameBg.clip = Resources.Load<AudioClip>("sound/gameBg");

			// Pausing rather than stopping keeps the lobby playback position, so ResumeLobbyBg
			// continues from there.
			_lobbyBg.Pause();
			_gameBg.Play();
		}
	}

	/// <summary>
	/// Stops only game music. Lobby music stays paused until ResumeLobbyBg is called.
	/// </summary>
	public void StopGameBg(){
		if(StaticValues._user.isSound){
			if(_gameBg.clip == null)
				_gameBg.clip = Resources.Load<AudioClip>("sound/gameBg");

			// Stop resets game music, so the next PlayGameBg starts it from the beginning.
			_gameBg.Stop();
		}
	}

	/// <summary>
	/// Continues lobby music from where PlayGameBg or PauseLobbyBg paused it.
	/// </summary>
	public void ResumeLobbyBg(){
		if(StaticValues._user.isSound){
			if(_lobbyBg.clip == null)
				_lobbyBg.clip = Resources.Load<AudioClip>("sound/lobbyBg");
			
			// UnPause has an effect only on a paused source.
			_lobbyBg.UnPause();
		}
	}

	/// <summary>
	/// Pauses lobby music without losing its position, the counterpart to ResumeLobbyBg.
	/// </summary>
	public void PauseLobbyBg(){
		if(StaticValues._user.isSound){
			if(_lobbyBg.clip == null)
				_lobbyBg.clip = Resources.Load<AudioClip>("sound/lobbyBg");
			
			_lobbyBg.Pause();
		}
	}

}
