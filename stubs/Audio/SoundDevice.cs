// Stand-in for the sound engine (audio middleware device) behind the game's audio facade: no sound here; it keeps the bus volumes and logs each event.
namespace AudioEngine
{
    public static class SoundDevice
    {
        public static float musicVolume = 1f;
        public static float sfxVolume = 1f;

        public static void Post(string _event, float _delay, float _volume, float _pitch)
        {
            UnityEngine.Debug.Log("[audio] " + _event + " delay " + _delay + " volume " + _volume + " pitch " + _pitch + " (music " + musicVolume + ", sfx " + sfxVolume + ")");
        }
    }
}
