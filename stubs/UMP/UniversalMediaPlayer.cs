// Stand-in for the UMP media player (a renderer, not rebuilt): keeps the path and logs Play/Stop; no video.
using UnityEngine;

namespace UMP
{
    public class UniversalMediaPlayer : MonoBehaviour
    {
        public string Path;
        public int intCounter;

        public void Play()
        {
            Debug.Log("UMP: playing stream " + Path.Substring(Path.LastIndexOf('/') + 1));
        }

        public void Stop()
        {
            Debug.Log("UMP: stopped");
        }
    }
}
