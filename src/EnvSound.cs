/*
 * Plays a looping ambient sound after a real-time delay from Start, and can stop it while a battle
 * is in progress. Start disables the AudioSource, and Update enables it once DelayTimeAwake
 * seconds of unscaled time have passed. The battle listener is added in OnEnable and removed in
 * OnDisable.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]

public class EnvSound : MonoBehaviour
{
    public bool StopWhenInBattle;
    public float DelayTimeAwake;

    private bool _isAwake;
    private float _awakeTime;

    private AudioSource _audioSrc
    {
        // Looked up with GetComponent on every access instead of being cached.
        get { return GetComponent<AudioSource>(); }
    }

    void Awake()
    {

    }

    // Use this for initialization
    void Start ()
    {
        _isAwake = true;
        _audioSrc.enabled = false;
        _awakeTime = Time.realtimeSinceStartup;
        _audioSrc.loop = true;
        _audioSrc.outputAudioMixerGroup = Singleton<UIManager>.Instance.UIAudioSystem.GetSoundMixerGroup;
    }
	
	// Update is called once per frame
	void Update () {
	    // Real time keeps counting while the game is paused, so the delay is not stretched by the
	    // time scale.
	    if (_isAwake && !_audioSrc.enabled && Time.realtimeSinceStartup - _awakeTime > DelayTimeAwake)
        {
            _audioSrc.enabled = true;
        }
	}

    void OnEnable()
    {
        if (StopWhenInBattle)
        {
            Singleton<BattleManager2D>.Instance.AddBattleStateListoner(OnBattleStateChange);
        }
    }

    void OnDisable()
    {
        if (StopWhenInBattle)
        {
            Singleton<BattleManager2D>.Instance.RemoveBattleStateListoner(OnBattleStateChange);
        }
    }

    private void OnBattleStateChange(bool isInBattle)
    {
        if (StopWhenInBattle)
        {
            if (isInBattle)
                _audioSrc.Stop();
            else
                _audioSrc.Play();
        }
    }
}
