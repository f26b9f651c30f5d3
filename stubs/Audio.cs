// Stand-in for the Unity engine: AudioSource (playing prints its object's name to the device's
// output) and AudioListener.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public bool playOnAwake { get; set; } = true;

        public void Play() => ConsoleDevice.output.WriteLine(gameObject.name);
    }

    public static class AudioListener
    {
        public static float volume { get; set; } = 1;
    }
}
