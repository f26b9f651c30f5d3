// Stand-in for the Unity engine: AudioSource (playing prints its object's name to the device's
// output, unless the volume is 0) and AudioListener.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public bool playOnAwake { get; set; } = true;

        public void Play()
        {
            if (AudioListener.volume > 0) {
                ConsoleDevice.output.WriteLine(gameObject.name);
            }
        }
    }

    public static class AudioListener
    {
        public static float volume { get; set; } = 1;
    }
}
