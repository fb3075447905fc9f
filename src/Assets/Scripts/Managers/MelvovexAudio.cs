using AudioEngine;

// Fachada de audio: los sonidos se lanzan por nombre de evento; la música y los efectos tienen su volumen (0..1)
public static class MelvovexAudio
{
    public static float musicVolume
    {
        get { return SoundDevice.musicVolume; }
        set { SoundDevice.musicVolume = value; }
    }

    public static float sfxVolume
    {
        get { return SoundDevice.sfxVolume; }
        set { SoundDevice.sfxVolume = value; }
    }

    public static void WEvent(string _event, float _delay = 0f, float _volume = 1f, float _pitch = 1f)
    {
        SoundDevice.Post(_event, _delay, _volume, _pitch);
    }
}
