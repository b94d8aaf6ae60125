/*
 * Row for one music-box track. LoadMusicBox sets the name, icon, button state and progress
 * display. While the track is marked as playing, Update fills the progress bar from AudioManager
 * and spins the icon. Clicking the button asks MusicBoxSystem to switch the background music; the
 * row's own state changes only through StartPlayThisMusic and StopPlayThisMusic.
 */
using UnityEngine;
using UnityEngine.UI;
using Framework;

public class SingleMusicCtrl : MonoBehaviour
{
    public string MusicName { get; private set; }

    /// <summary>
    /// Icon spin speed in degrees per second; at 30, one full turn takes 12 seconds.
    /// </summary>
    public float RotateSpeed = 30;

    private Image iconImg;
    private Text nameText;
    private Image progressImg;
    private Image progressBottomImg;

    private Button playBtn;

    private bool isPlaying;

    private void Awake()
    {
        iconImg = transform.Find("Icon").GetComponent<Image>();
        nameText = transform.Find("Name").GetComponent<Text>();
        progressImg = transform.Find("Progress").GetComponent<Image>();
        progressBottomImg = transform.Find("ProgressBottom").GetComponent<Image>();
        playBtn = transform.Find("PlayBtn").GetComponent<Button>();

        playBtn.onClick.AddListener(OnClickPlayBtn);
    }

    private void Update()
    {
        if (isPlaying)
            UpdateMusicProgress();
    }

    private void UpdateMusicProgress()
    {
        // Progress is read each frame by track name, so MusicName must be set by LoadMusicBox
        // first.
        progressImg.fillAmount = SingletonDontDestroy<AudioManager>.Instance.GetMusicPlayProgress(MusicName);
        iconImg.transform.Rotate(Vector3.back, RotateSpeed * Time.deltaTime);
    }

    /// <summary>
    /// The play button is disabled for a locked track and for the track already playing, so
    /// neither can be started from here.
    /// </summary>
    public void LoadMusicBox(MusicBoxData musicBoxData, bool isUnlocked, bool isPlaying)
    {
        MusicName = musicBoxData.MusicName;
        nameText.text = MusicName;
        playBtn.interactable = isUnlocked && !isPlaying;

        iconImg.sprite = SingletonDontDestroy<ResourceManager>.Instance.LoadSpriteAsset(musicBoxData.IconName, "Sprites/MusicBox");

        this.isPlaying = isPlaying;
        progressImg.gameObject.SetActive_Check(isPlaying);
        progressBottomImg.gameObject.SetActive_Check(isPlaying);
    }

    public void StopPlayThisMusic()
    {
        isPlaying = false;
        progressImg.gameObject.SetActive_Check(false);
        progressBottomImg.gameObject.SetActive_Check(false);
        // The fill is reset so the bar starts empty the next time it is shown.
        progressImg.fillAmount = 0;
        // Re-enabled so the track can be chosen again.
        playBtn.interactable = true;
    }

    public void StartPlayThisMusic()
    {
        isPlaying = true;
        progressImg.gameObject.SetActive_Check(true);
        progressBottomImg.gameObject.SetActive_Check(true);
        playBtn.interactable = false;
    }

    private void OnClickPlayBtn()
    {
        SingletonDontDestroy<AudioManager>.Instance.PlaySound("通用点击");
        // Only the track name is passed on; the row does not mark itself as playing here.
        SingletonDontDestroy<Framework.Core.CALRENOFrame>.Instance.System.GetSystem<MusicBoxSystem>(Framework.Core.SystemFlag.MusicBox).SwitchBgm(MusicName);
    }
}
