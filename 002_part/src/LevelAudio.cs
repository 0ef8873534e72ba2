/*
 * Runs a beat clock from AudioTimerHandler(dt) and plays a clip on the sounding beats of a text
 * pattern. Each time the scaled timer passes drummingLimit, the beat index steps through
 * drummingPattern. On 'o' or 'x' beats, after the mute and robot-count gates pass, the clip is
 * scheduled on one of two alternating AudioSources. The source in use is nudged back into sync on
 * every beat, and volume changes from Robofonics events are applied to all of them.
 */
using UnityEngine;

public class LevelAudio : MonoBehaviour
{
    /// <summary>
    /// Lead time in seconds added when scheduling a beat and subtracted again when resyncing.
    /// </summary>
    public const double audioSyncDelay = 0.06;

    /// <summary>
    /// Only 'o' and 'x' trigger playback; any other character is a silent step.
    /// </summary>
    public string drummingPattern = "o-";
    /// <summary>
    /// A negative value disables the matching robot-count gate.
    /// </summary>
    public int numMinCorrectRobots = -1;
    public int numMaxCorrectRobots = -1;
    public bool ignoreAudioMute;
    public double speedMultiplier = 1.0;

    public bool gaplessLooping;

    private int currentBeat;
    public int CurrentBeat
    {
        get { return currentBeat; }
    }

    private double drummingTimer;
    private double drummingLimit;

    private GameObject[] audioPlayers = new GameObject[2];
    private int audioIndex = 0;

    private void Awake()
    {
        drummingLimit = Item.beltDefaultSpeed / 2f;
        // Starting at minus the limit means the first beat fires after twice drummingLimit of
        // scaled time.
        drummingTimer = -drummingLimit;

        // The first increment wraps this to 0, so the first beat is index 0.
        currentBeat = drummingPattern.Length - 1;

        Robofonics.SuppressVolume += AdjustVolume;
        Robofonics.RestoreVolume += AdjustVolume;

        // Two players let a new clip start while the previous one is still playing. Each copies
        // its settings from this object's AudioSource, which is then stopped and only serves as
        // clip and volume template.
        audioPlayers[0] = new GameObject();
        audioPlayers[0].AddComponent<AudioSource>();
        audioPlayers[0].name = "LevelAudioPlayer0";
        audioPlayers[0].audio.Stop();
        audioPlayers[0].audio.mute = audio.mute;
        audioPlayers[0].audio.volume = audio.volume;
        audioPlayers[0].audio.playOnAwake = audio.playOnAwake;
        audioPlayers[0].audio.loop = audio.loop;

        audioPlayers[1] = new GameObject();
        audioPlayers[1].AddComponent<AudioSource>();
        audioPlayers[1].name = "LevelAudioPlayer1";
        audioPlayers[1].audio.Stop();
        audioPlayers[1].audio.mute = audio.mute;
        audioPlayers[1].audio.volume = audio.volume;
        audioPlayers[1].audio.playOnAwake = audio.playOnAwake;
        audioPlayers[1].audio.loop = audio.loop;

        audio.Stop();
    }

    private void OnDestroy()
    {
        Robofonics.SuppressVolume -= AdjustVolume;
        Robofonics.RestoreVolume -= AdjustVolume;
        foreach (var player in audioPlayers)
            Destroy(player);
    }

    private void AdjustVolume(float newVolume)
    {
        foreach (var player in audioPlayers)
        {
            // Players at volume 0 stay silent; only audible ones follow the new volume.
            if (player.audio.volume > 0)
                player.audio.volume = newVolume;
        }
        audio.volume = newVolume;
    }

    private void AdvanceHandler()
    {
        // Pulls the timer back one step, delaying the next beat by drummingLimit.
        drummingTimer -= drummingLimit;
    }

    private void AudioStartTimerHandler()
    {
        drummingTimer = -drummingLimit;
    }

    private void AudioTimerHandler(double dt)
    {
        drummingTimer += dt * speedMultiplier;
        
        // At most one beat fires per call. The overshoot is kept by subtracting the limit below.
        if (drummingTimer >= drummingLimit)
        {
            currentBeat++;
            
            if (currentBeat == drummingPattern.Length)
                currentBeat = 0;

            int offset = Robot.GetDistanceToLastBeat(drummingPattern, currentBeat);
            // Beats since the last sounding step times the real length of a step gives where the
            // playing clip should be now.
            double truePosition = offset * (drummingLimit / speedMultiplier);
            SyncAudio(audioPlayers[audioIndex].audio, truePosition);

            if (drummingPattern.Substring(currentBeat, 1) == "o" || drummingPattern.Substring(currentBeat, 1) == "x")
            {
                // The overshoot converted to real seconds is taken off the lead time. Example:
                // limit 0.5, timer 0.52, multiplier 1 gives 0.02 late, so the delay is 0.04 s, or
                // 1764 samples.
                double delay = (drummingTimer - drummingLimit) / speedMultiplier;
                delay = audioSyncDelay - delay;

                if (!Robofonics.AudioMuted || ignoreAudioMute)
                {
                    if (numMinCorrectRobots < 0 || Robot.NumProperRobots >= numMinCorrectRobots)
                    {
                        if (numMaxCorrectRobots < 0 || Robot.NumProperRobots <= numMaxCorrectRobots)
                        {
                            Camera.main.SendMessage("PlayLevelAudio", this, SendMessageOptions.DontRequireReceiver);

                            if (audio.clip != null)
                            {
                                // The delay is in samples at 44100 Hz; a late beat (negative delay)
                                // plays at once.
                                ulong samples = (ulong)(44100 * System.Math.Max(delay, 0));

                                if (gaplessLooping)
                                    samples = 0;

                                // Alternates between the two players.
                                ++audioIndex;
                                audioIndex %= audioPlayers.Length;

                                AudioSource aud = audioPlayers[audioIndex].audio;
                                aud.volume = audio.volume;
                                aud.clip = audio.clip;
                                if (audio.enabled)
                                {
                                    // The clip starts 0.005 s in.
                                    aud.time = 0.005f;
                                    aud.Play(samples);
                                }
                            }
                        }
                    }
                }
            }
            
            drummingTimer -= drummingLimit;
        }
    }

    public static void SyncAudio(AudioSource aug, double offset)
    {
        // Seeks only when the source is playing, the offset exceeds 0.01, and the drift is over
        // 0.1 s. Example: time 1.0 and offset 1.3 gives drift 0.24, so time becomes 1.24.
        if (aug.isPlaying && offset > 0.01)
        {
            if (Mathf.Abs((float)(aug.time + audioSyncDelay - offset)) > 0.1)
            {
                aug.time = (float)(offset - audioSyncDelay);
            }
        }
    }
}
