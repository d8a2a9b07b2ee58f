/*
 * Restores the music and sound-effect slider values from PlayerPrefs. On each slider change it
 * applies the value to the matching audio source, saves it back and toggles that row's mute icon.
 * Buttons open and close a cast window and hide the panel, each first playing the stage sound
 * player.
 */
using UnityEngine;
using UnityEngine.UI;

public class SetupPanel : MonoBehaviour
{
    public Image SetupWindows;

    [Header("Volume 音樂")]
    public Image VolumeIcon;
    public Image VolumeMuteImage;
    public Image VolumeBarBG;
    public Slider VolumeBar;
    public Image VolumeBarFill;
    public Image VolumeHandle;
    [Header("Sound 音效")]
    public Image SoundIcon;
    public Image SoundMuteImage;
    public Image SoundBarBG;
    public Slider SoundBar;
    public Image SoundBarFill;
    public Image SoundHandle;
    [Header("Language")]
    public Image LanguageIcon;
    public LanguageTypes Language;
    public Image Language_Background;
    public Button Btn_LanguageChangeRight;
    public Button Btn_LanguageChangeLeft;
    public Text LanguageText;

    [Header("Other")]
    public Button Btn_Cast;
    public Button Btn_Close;

    public GameObject Window_Cast;
    public Button Btn_CloseCast;
    public Image Image_Cast;
    /// <summary>
    /// Values 0–2 are explicit; the Language field holds one of them, though nothing in this class
    /// reads or changes it.
    /// </summary>
    public enum LanguageTypes
    {
        Chinese = 0,
        English = 1,
        Japanese = 2
    }
    /// <summary>
    /// Stored values are applied before the listeners are attached, so setting the sliders here
    /// does not run the change handlers. PlayerPrefs.GetFloat returns 0 for a missing key, so a
    /// first run starts with both sliders at 0 and both mute icons showing.
    /// </summary>
    private void Start()
    {
        VolumeBar.value = PlayerPrefs.GetFloat("Volume");
        SoundBar.value = PlayerPrefs.GetFloat("Sound");
        // The mute icon is visible only when the slider sits exactly at 0.
        if (VolumeBar.value == 0)
        {
            VolumeMuteImage.gameObject.SetActive(true);
        }
        else
        {
            VolumeMuteImage.gameObject.SetActive(false);
        }

        if (SoundBar.value == 0)
        {
            SoundMuteImage.gameObject.SetActive(true);
        }
        else
        {
            SoundMuteImage.gameObject.SetActive(false);
        }


        VolumeBar.onValueChanged.AddListener((float v) => { OnValueChanged_Volume(v); });
        SoundBar.onValueChanged.AddListener((float v) => { OnValueChanged_Sound(v); });

        Btn_Cast.onClick.AddListener(OnClick_Cast);
        Btn_Close.onClick.AddListener(OnClick_Close);
        Btn_CloseCast.onClick.AddListener(OnClick_Close_Cast);
    }

    /// <summary>
    /// Music goes to GameManager's MusicPlayer and effects go to Page_Stage's SoundPlayer, so both
    /// must exist whenever a slider moves.
    /// </summary>
    private void OnValueChanged_Volume(float v)
    {
        VolumeBar.value = v;

        Singleton<GameManager>.Instance.MusicPlayer.volume = VolumeBar.value;
        // Saving on every change lets the next Start restore the last position.
        PlayerPrefs.SetFloat("Volume", VolumeBar.value);

        if (VolumeBar.value == 0)
        {
            VolumeMuteImage.gameObject.SetActive(true);
        }
        else
        {
            VolumeMuteImage.gameObject.SetActive(false);
        }
    }

    private void OnValueChanged_Sound(float v)
    {
        SoundBar.value = v;


        Page_Stage.Instance.SoundPlayer.volume = SoundBar.value;
        PlayerPrefs.SetFloat("Sound", SoundBar.value);
        if (SoundBar.value == 0)
        {
            SoundMuteImage.gameObject.SetActive(true);
        }
        else
        {
            SoundMuteImage.gameObject.SetActive(false);
        }
    }

    private void OnClick_Cast()
    {
        Page_Stage.Instance.SoundPlayer.Play();
        Window_Cast.SetActive(true);
    }

    private void OnClick_Close_Cast()
    {
        Page_Stage.Instance.SoundPlayer.Play();
        Window_Cast.SetActive(false);
    }

    /// <summary>
    /// Only hides this panel; the cast window keeps its own active state.
    /// </summary>
    private void OnClick_Close()
    {
        Page_Stage.Instance.SoundPlayer.Play();
        this.gameObject.SetActive(false);
    }
}
