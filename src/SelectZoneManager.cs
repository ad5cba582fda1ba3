/*
 * Drives the zone selection screen. It ties the music toggle and the settings screen to the shared
 * Music flag, and shows the tutorial timeline to first-time users. It replays a zone's Start
 * animation when the swiper lands on its page and loads the next scene when a zone is clicked.
 * AddChild runs a sign-up call as a coroutine and keeps the returned account.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;

public class SelectZoneManager : MonoBehaviour
{
    public GameObject TutorialTimeline;
    public GameObject Characters;
    SelectZoneUI selectZoneUI;

    [Space(1), Header("MusicSetting")]
    public AudioMixer musicAudioMixer;

    [Space(1), Header("Zones")]
    public PageSwiperStandard pageSwiper;
    public GameObject[] Zones;

    void Awake()
    {
        // SelectZoneUI must sit on the same object, and it is fetched first because
        // MusicSettingInit reads it.
        selectZoneUI = GetComponent<SelectZoneUI>();
        pageSwiper.OnPageUpdateEvent.AddListener(OnPageUpdate);
        MusicSettingInit();
    }
    void MusicSettingInit()
    {
        selectZoneUI.MusicToggle.onValueChanged.AddListener(SetMusicToggle);
        selectZoneUI.s_SettingMainPage.OnScreenClose.AddListener(SaveGameSetting);

        // isOn means muted, the inverse of Music. The listener is already attached, so if this
        // changes isOn, SetMusicToggle runs and writes back the same setting.
        selectZoneUI.MusicToggle.isOn = !CleverKid.Shared.Music;
        musicAudioMixer.SetFloat("MusicVol", CleverKid.Shared.Music ? 0 : -80);

    }
    void Start()
    {
        TutorialTimeline.SetActive(CleverKid.Shared.UserData.FirstTime);
    }
    void OnPageUpdate()
    {
        int index = pageSwiper.pIndex;
        // pIndex indexes Zones directly, so Zones needs one entry for each swiper page.
        Zones[index].GetComponent<Animator>().SetTrigger("Start");
    }
    public void SetMusicToggle(bool muted)
    {
        CleverKid.Shared.Music = !muted;
        musicAudioMixer.SetFloat("MusicVol", muted ? -80 : 0);
    }
    public void SaveGameSetting()
    {
        LocalDataService.SaveGameSetting();
    }
    public void OnClick(int index)
    {
        // Index 7 opens the parent scene. Any other index ends the first-run state, saves it so
        // the tutorial stays hidden, and opens that zone's district map.
        if (index != 7)
        {
            CleverKid.Shared.UserData.FirstTime = false;
            LocalDataService.UpdateUserData(CleverKid.Shared.UserData);
            CleverKid.Shared.SelectedZoneID = index;
            CleverKid.Shared.SceneLoader.Load("SelectDistrict");
        }
        else
        {
            CleverKid.Shared.SceneLoader.Load("ParentScene");
        }

    }

    public void AddChild(string childName, bool gender, System.DateTime childBirthdate)
    {
        StartCoroutine(Co_AddChild(childName, gender, childBirthdate));
    }

    private System.Collections.IEnumerator Co_AddChild(string childName, bool gender, System.DateTime childBirthdate)
    {
        string number = CleverKid.Shared.UserData.TellNumber;
        Debug.Log(number);
        yield return CleverKid.Shared.DataService.SignUp(childName, "", gender, 0, childBirthdate, number);
        UserAccount account = CleverKid.Shared.DataService.GetSignUpResult;
        // The stored account is replaced only by a returned account with a positive UPID.
        if (account != null && account.UPID > 0)
        {
            CleverKid.Shared.UserData = account;
        }
        else
        {
            Debug.Log("There is a problem in Add Child");
        }
    }

    void OnApplicationQuit()
    {
        StartCoroutine(LogSystem.CommitLogs());
    }

    void OnApplicationPause(bool pause)
    {
        StartCoroutine(LogSystem.CommitLogs());
    }


    public void QuitGame()
    {
        Application.Quit();
    }
}
