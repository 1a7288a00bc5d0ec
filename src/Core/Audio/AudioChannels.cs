namespace Core.Audio
{
    /// <summary>
    /// AudioManager channels: 0 carries music, every other channel sound effects.
    /// </summary>
    public enum AudioChannels
    {
        Music = 0,
        FirstSfx = 1
    }

    /// <summary>
    /// The channel of looping and one-off game effects, which the game stops as a group.
    /// </summary>
    public enum SoundChannel
    {
        Music = AudioChannels.Music,
        AudioEffects = 3
    }
}
