/*
 * Holds references to shared UI pieces, such as the progress bar and login button, that Scene and
 * other components use.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIController : MonoBehaviour
{
    public GameObject ProgressBar;
    public Button LoginBTN;
    public Slider LiveSlider;
    public Text NowPlaying;
    public Text NowProgrammeTime;
    public Text nextProgramme;
    public Text NextProgrammeTime;
    public GameObject objNowPlaying;
    public GameObject objNextPlaying;
}
