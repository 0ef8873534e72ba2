using UnityEngine;

/// <summary>
///     Data relavent to currently playing sounds/instances
/// </summary>
public struct SoundInfo
{
    // The audio clip from resources
    public AudioClip Clip { get; set; }

    // The delay to wait before playing in audio clip terms.
    // Beats per minute * Frequency
    public ulong Delay { get; set; }

    // Is this current position of audio clip silence.
    public bool Silent { get; set; }

    // Current time/offset/position of audio clip
    public double Offset { get; set; }

    // Immediate volume multiplier for the current instance
    public float Volume { get; set; }

    // Immediate audiosuppress volume mutiplier (for when gameResult UI is displayed)
    public float AudioSuppressMultiplier { get; set; }

    // We need to know what mode we are in to potentially have a song that ends without a transition, (specifically this
    // is MSUC because we want a "wind down" in between songs like AM)
    public bool MsucMode { get; set; }

}
