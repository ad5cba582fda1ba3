/*
 * Runs one district's quiz screen. Start picks the zone's character and background, then runs two
 * coroutines side by side: one loads the district's questions and shows the first, the other reads
 * the next district and downloads it if needed. Each question is shown by instantiating a
 * type-specific prefab under this object and passing its manager the question and this object.
 * _questionIndex is the shared cursor: it advances after the win pop-up's voice ends or after an
 * ad. Once it passes the last question, the district is marked passed and OpenNextDistrict chooses
 * between the next district and the district list.
 */
using CleverKid;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class QuestionManager : MonoBehaviour
{
    [NonSerialized]
    public DistrictState nextDistrictState;
    /// <summary>
    /// Current district ID plus one; OpenNextDistrict makes it the selected district.
    /// </summary>
    private int NextDistrictID;

    public List<GameObject> Backgrounds = new List<GameObject>();

    private List<QuestionBase> _questions = new List<QuestionBase>();

    private UnityEngine.GameObject manager;

    private AudioSource VoicePlayer;
    private AudioSource SoundPlayer;

    public GameObject Gaurd;
    public GameObject WinPopUp;

    public Text InfoText;

    /// <summary>
    /// Cursor into _questions, starting at 0. It is advanced only by WaitForEndOfVoice and
    /// GetNextQuesionFromAd, and read by ShowQuestion (through AnimationFinished) and by Replay.
    /// </summary>
    private int _questionIndex;

    public List<Animator> CharacterAnimators = new List<Animator>();
    /// <summary>
    /// Index into CharacterAnimators of the one character shown. Start overwrites it for zone IDs 0
    /// to 5 and leaves the Inspector value for any other zone.
    /// </summary>
    public int CharacterIndex;

    public Button ReplayButton;

    public Text OriginalQIDText;

    private const int IdleBlendMax = 2;
    private const int TalkBlendMax = 1;


    private void Start()
    {
        // Several zones share a character: zones 2 and 3 both use character 1, and zones 1 and 5
        // both use character 2.
        switch (Shared.SelectedZoneID)
        {
            case 0:
                CharacterIndex = 0;
                break;
            case 1:
                CharacterIndex = 2;
                break;
            case 2:
                CharacterIndex = 1;
                break;
            case 3:
                CharacterIndex = 1;
                break;
            case 4:
                CharacterIndex = 3;
                break;
            case 5:
                CharacterIndex = 2;
                break;
        }

        int i = 0;
        while (i < CharacterAnimators.Count)
        {
            // Only the animator at CharacterIndex stays active, so ChangeCharacterState always
            // drives the visible character.
            CharacterAnimators[i].gameObject.SetActive(i == CharacterIndex);
            ++i;
        }

        // The bound of 6 is fixed, so Backgrounds needs at least six entries; entry j is shown
        // only when j equals the zone ID.
        for (int j = 0; j < 6; j++)
        {
            Backgrounds[j].SetActive(j == Shared.SelectedZoneID);
        }

        // Needs at least two AudioSource components on this object, taken in component order. The
        // first carries voices, which also drive the guard and the return to Idle; the second
        // carries sound effects.
        AudioSource[] sources = GetComponents<AudioSource>();

        VoicePlayer = sources[0];
        SoundPlayer = sources[1];

        // The two coroutines run interleaved, so the first question may appear before the next
        // district's state is known.
        StartCoroutine(GetQuestions(Shared.SelectedZoneID, Shared.SelectedDistrictID));
        StartCoroutine(PrepareNextDistrictContent());
    }

    /// <summary>
    /// Checks whether the next district is already stored, then fetches its state and, when it is
    /// not downloaded, queues its resources so it may be ready when this one ends.
    /// </summary>
    IEnumerator PrepareNextDistrictContent()
    {
        // The last district has no successor, so nextDistrictState is left unset. OpenNextDistrict
        // checks the district ID first and never reads it in that case.
        if (Shared.SelectedDistrictID == Shared.LastDistrictIndex)
        {
            yield break;
        }

        NextDistrictID = Shared.SelectedDistrictID + 1;
        // Districts 18 and 19 of zone 4 are read from zone 5. Example: zone 4, district 17 gives
        // next 18 and zid 5; district 19 gives next 20 and zid 4.
        var zid = Shared.SelectedZoneID == 4 && NextDistrictID >= 18 && NextDistrictID <= 19 ? Shared.SelectedZoneID + 1 : Shared.SelectedZoneID;

        yield return Shared.DataService.CheckDistrictDownloaded(zid, NextDistrictID);
        Debug.Log("yield return Shared.DataService.CheckDistrictDownloaded(zid, NextDistrictID);");
        // Read in both cases: a stored district keeps its pass state, so a passed one is not
        // opened again.
        yield return Shared.DataService.GetDistrict(zid, NextDistrictID);
        nextDistrictState = Shared.DataService.GetDistrictResult;

        // Only a district that is not downloaded is queued. Marking it Downloading keeps
        // OpenNextDistrict from entering it until DownloadProgress reports Downloaded.
        if (nextDistrictState.downloadState == DownloadState.NotDownloaded)
        {
            Shared.DataService.ADDDownloadDistrictResources(zid, NextDistrictID, DownloadProgress);
            nextDistrictState.downloadState = DownloadState.Downloading;
        }

        yield return null;
    }

    /// <summary>
    /// Progress callback for the queued download. It reacts only to the "Error" title and to
    /// completion; intermediate progress leaves the state at Downloading.
    /// </summary>
    public void DownloadProgress(int zid, int did, string title, int currentIndex, int recievedBytes, int totalBytes, int contentCount)
    {
        // An error returns the state to NotDownloaded, so OpenNextDistrict falls back to the
        // district list.
        if (title == "Error")
        {
            Dispatcher.Instance.Invoke(() => { nextDistrictState.downloadState = DownloadState.NotDownloaded; });
            return;
        }
        // Completion is byte equality: 2048 of 2048 received marks Downloaded, while 2047 of 2048
        // changes nothing.
        if (recievedBytes == totalBytes)
        {
            Dispatcher.Instance.Invoke(() => { nextDistrictState.downloadState = DownloadState.Downloaded; });
        }
    }

    private void Update()
    {
        // Runs every frame, so the guard is visible exactly while the voice source plays.
        ShowGaurd(VoicePlayer.isPlaying);

        // GetKeyDown is true on the press's frame alone, so a held Back key requests the scene
        // load once.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            BackToSelectDistrict();
        }
    }

    private IEnumerator GetQuestions(int zid, int did)
    {
        yield return Shared.DataService.GetQuesitonsByDistrict(zid, did);
        _questions = Shared.DataService.GetQuestionsByDistrictResult;

        // A district with no questions (null or empty list) counts as passed at once, and the flow
        // moves on without showing anything.
        if (_questions == null || _questions.Count == 0)
        {
            LocalDataService.DBSetDistrictPass(Shared.SelectedZoneID, Shared.SelectedDistrictID);
            OpenNextDistrict();
        }
        else
        {
            // Only the first question is shown from here; later ones come through
            // AnimationFinished.
            ShowQuestion(0);
        }
    }

    /// <summary>
    /// Gaurd is the button that player can't press, when the audio is playing.
    /// </summary>
    private void ShowGaurd(bool active)
    {
        Gaurd.SetActive(active);
    }

    /// <summary>
    /// Handle the win pop up.
    /// </summary>
    private void ShowWinPopUp(bool active)
    {
        if (active)
        {
            // Opening shows the pop-up and puts the character into its win pose and true-answer
            // state. Replay stays disabled until the pop-up closes.
            WinPopUp.GetComponent<Animator>().SetTrigger("FadeIn");
            ChangeCharacterState(AnimationState.WinPosition);
            ChangeCharacterState(AnimationState.TrueAnswer);
            ReplayButton.interactable = false;
        }
        else
        {
            WinPopUp.GetComponent<Animator>().SetTrigger("FadeOut");
            // Closing only fires the idle pose trigger. The TrueAnswer flag set on opening stays
            // on until another state or ReturnToIdleAfterVoice clears it.
            ChangeCharacterState(AnimationState.IdlePosition);

            ReplayButton.interactable = true;
        }
    }

    /// <summary>
    /// Because GetNextQuestion button will be pressed on An animation
    /// at animation's last frame, but wait for end of voice.
    /// </summary>
    public void GetNextQuesion()
    {
        StartCoroutine(WaitForEndOfVoice());
    }

    /// <summary>
    /// Wait until the animation voice ends then go to next question.
    /// </summary>
    IEnumerator WaitForEndOfVoice()
    {
        ShowWinPopUp(true);
        
        // Polled once per frame, so advancing waits for whatever voice is playing, including one
        // started by ChangeCharacterState while the pop-up opens.
        while (VoicePlayer.isPlaying)
        {
            yield return null;
        }

        ++_questionIndex;

        // Past the last question, the logs are committed and waited for before the pass is stored
        // and the district is left. Otherwise nothing more happens here, and the next question
        // appears when AnimationFinished runs with the advanced index.
        if (_questionIndex >= _questions.Count)
        {
            yield return LogSystem.CommitLogs();
            LocalDataService.DBSetDistrictPass(Shared.SelectedZoneID, Shared.SelectedDistrictID);
            OpenNextDistrict();
        }
    }

    /// <summary>
    /// Same advance as WaitForEndOfVoice, but with no pop-up or voice wait, and it shows the next
    /// question itself. As an iterator, its body only runs when started as a coroutine or
    /// enumerated.
    /// </summary>
    public IEnumerator GetNextQuesionFromAd()
    {
        ++_questionIndex;

        if (_questionIndex >= _questions.Count)
        {
            yield return LogSystem.CommitLogs();
            LocalDataService.DBSetDistrictPass(Shared.SelectedZoneID, Shared.SelectedDistrictID);
            OpenNextDistrict();
        }

        else
        {
            AnimationFinished();
        }
    }

    /// <summary>
    /// Called on next button on the fadeout pop up on click method.
    /// </summary>
    public void PopUpNextOnClick()
    {
        ShowWinPopUp(false);
    }

    /// <summary>
    /// When an animation is finished, the next Question will be shown.
    /// </summary>
    public void AnimationFinished()
    {
        // Destroy is deferred to the end of the frame, so childCount stays the same during the
        // loop and every previous question object is removed. The new one is parented after the
        // loop and survives.
        for (int i = 0; i < transform.childCount; ++i)
            Destroy(transform.GetChild(i).gameObject);

        ShowQuestion(_questionIndex);
    }

    private void ShowQuestion(int index)
    {
        // index must be within _questions. An Unknown type instantiates nothing, yet InfoText
        // still shows its OriginalQID.
        switch(_questions[index].Type)
        {
            case QuestionType.TypeA: ShowTypeA(_questions[index]); break;
            case QuestionType.TypeB: ShowTypeB(_questions[index]); break;
            case QuestionType.TypeC: ShowTypeC(_questions[index]); break;
            case QuestionType.TypeF: ShowTypeF(_questions[index]); break;
            case QuestionType.TypeG: ShowTypeG(_questions[index]); break;                                            
            case QuestionType.TypeH: ShowTypeH(_questions[index]); break;
            case QuestionType.TypeI: ShowTypeI(_questions[index]); break;
            case QuestionType.TypeL: ShowTypeL(_questions[index]); break;
            case QuestionType.TypeO: ShowTypeO(_questions[index]); break;
            case QuestionType.TypeQ: ShowTypeQ(_questions[index]); break;
            case QuestionType.TypeR: ShowTypeR(_questions[index]); break;
            case QuestionType.TypeZ: ShowTypeZ(_questions[index]); break;
            case QuestionType.Unknown: break;
        }

        InfoText.text = _questions[index].OriginalQID;
    }

    /// <summary>
    /// TypeA Question.
    /// </summary>
    private void ShowTypeA(QuestionBase qA)
    {
        // The cast throws if the question's Type does not match its class. The prefab is loaded
        // from a Resources path on each call, and manager keeps only the latest instance.
        QuestionTypeA qa = (QuestionTypeA)qA;
        manager = (GameObject)Instantiate(Resources.Load("QuestionTypes/TypeA/TypeAManager"));
        // SetParent keeps the world position by default, so local position and scale are reset to
        // place the prefab at this object's origin at unit scale.
        manager.transform.SetParent(transform);
        manager.GetComponent<RectTransform>().localPosition = Vector2.zero;
        manager.GetComponent<RectTransform>().localScale = Vector2.one;
        manager.name = "TypeAManager";
        manager.gameObject.SetActive(true);

        manager.GetComponent<TypeAManager>().Initial(qa, this);
    }

    /// <summary>
    /// TypeB Question.
    /// </summary>
    private void ShowTypeB(QuestionBase qB)
    {
        // Same steps as ShowTypeA with the TypeB class, prefab path, name and component. The
        // ShowType methods differ only in these, so adding a type needs a new method and a case in
        // ShowQuestion.
        QuestionTypeB qb = (QuestionTypeB)qB;
        manager = (GameObject)Instantiate(Resources.Load("QuestionTypes/TypeB/TypeBManager"));
        manager.transform.SetParent(transform);
        manager.GetComponent<RectTransform>().localPosition = Vector2.zero;
        manager.GetComponent<RectTransform>().localScale = Vector2.one;
        manager.name = "TypeBManager";
        manager.gameObject.SetActive(true);

        manager.GetComponent<TypeBManager>().Initial(qb, this);
    }

    /// <summary>
    /// TypeC
    /// </summary>
    private void ShowTypeC(QuestionBase qC)
    {
        QuestionTypeC qc = (QuestionTypeC)qC;
        manager = (GameObject)Instantiate(Resources.Load("QuestionTypes/TypeC/TypeCManager"));
        manager.transform.SetParent(transform);
        manager.GetComponent<RectTransform>().localPosition = Vector2.zero;
        manager.GetComponent<RectTransform>().localScale = Vector2.one;
        manager.name = "TypeCManager";
        manager.gameObject.SetActive(true);

        manager.GetComponent<TypeCManager>().Initial(qc, this);
    }

    /// <summary>
    /// TypeF
    /// </summary>
    private void ShowTypeF(QuestionBase qF)
    {
        QuestionTypeF qf = (QuestionTypeF)qF;
        manager = (GameObject)Instantiate(Resources.Load("QuestionTypes/TypeF/TypeFManager"));
        manager.transform.SetParent(transform);
        manager.GetComponent<RectTransform>().localPosition = Vector2.zero;
        manager.GetComponent<RectTransform>().localScale = Vector2.one;
        manager.name = "TypeFManager";
        manager.gameObject.SetActive(true);

        manager.GetComponent<TypeFManager>().Initial(qf, this);
    }

    /// <summary>
    /// TypeG
    /// </summary>
    private void ShowTypeG(QuestionBase qG)
    {
        QuestionTypeG qg = (QuestionTypeG)qG;
        manager = (GameObject)Instantiate(Resources.Load("QuestionTypes/TypeG/TypeGManager"));
        manager.transform.SetParent(transform);
        manager.GetComponent<RectTransform>().localPosition = Vector2.zero;
        manager.GetComponent<RectTransform>().localScale = Vector2.one;
        manager.name = "TypeGManager";
        manager.gameObject.SetActive(true);

        manager.GetComponent<TypeGManager>().Initial(qg, this);
    }

    /// <summary>
    /// TypeI
    /// </summary>
    private void ShowTypeI(QuestionBase qI)
    {
        QuestionTypeI qi = (QuestionTypeI)qI;
        manager = (GameObject)Instantiate(Resources.Load("QuestionTypes/TypeI/TypeIManager"));
        manager.transform.SetParent(transform);
        manager.GetComponent<RectTransform>().localPosition = Vector2.zero;
        manager.GetComponent<RectTransform>().localScale = Vector2.one;
        manager.name = "TypeIManager";
        manager.gameObject.SetActive(true);

        manager.GetComponent<TypeIManager>().Initial(qi, this);
    }

    /// <summary>
    /// TypeL
    /// </summary>
    private void ShowTypeL(QuestionBase qL)
    {
        QuestionTypeL ql = (QuestionTypeL)qL;
        manager = (GameObject)Instantiate(Resources.Load("QuestionTypes/TypeL/TypeLManager"));
        manager.transform.SetParent(transform);
        manager.GetComponent<RectTransform>().localPosition = Vector2.zero;
        manager.GetComponent<RectTransform>().localScale = Vector2.one;
        manager.name = "TypeLManager";
        manager.gameObject.SetActive(true);

        manager.GetComponent<TypeLManager>().Initial(ql, this);
    }

    /// <summary>
    /// TypeQ
    /// </summary>
    private void ShowTypeQ(QuestionBase qQ)
    {
        QuestionTypeQ qq = (QuestionTypeQ)qQ;
        manager = (GameObject)Instantiate(Resources.Load("QuestionTypes/TypeQ/TypeQManager"));
        manager.transform.SetParent(transform);
        manager.GetComponent<RectTransform>().localPosition = Vector2.zero;
        manager.GetComponent<RectTransform>().localScale = Vector2.one;
        manager.name = "TypeQManager";
        manager.gameObject.SetActive(true);

        manager.GetComponent<TypeQManager>().Initial(qq, this);
    }

    /// <summary>
    /// TypeO
    /// </summary>
    private void ShowTypeO(QuestionBase qO)
    {
        QuestionTypeO qo = (QuestionTypeO)qO;
        manager = (GameObject)Instantiate(Resources.Load("QuestionTypes/TypeO/TypeOManager"));
        manager.transform.SetParent(transform);
        manager.GetComponent<RectTransform>().localPosition = Vector2.zero;
        manager.GetComponent<RectTransform>().localScale = Vector2.one;
        manager.name = "TypeOManager";
        manager.gameObject.SetActive(true);

        manager.GetComponent<TypeOManager>().Initial(qo, this);
    }

    /// <summary>
    /// TypeR
    /// </summary>
    private void ShowTypeR(QuestionBase qR)
    {
        QuestionTypeR qr = (QuestionTypeR)qR;
        manager = (GameObject)Instantiate(Resources.Load("QuestionTypes/TypeR/TypeRManager"));
        manager.transform.SetParent(transform);
        manager.GetComponent<RectTransform>().localPosition = Vector2.zero;
        manager.GetComponent<RectTransform>().localScale = Vector2.one;
        manager.name = "TypeRManager";
        manager.gameObject.SetActive(true);

        manager.GetComponent<TypeRManager>().Initial(qr, this);
    }

    /// <summary>
    /// TypeH
    /// </summary>
    private void ShowTypeH(QuestionBase qH)
    {
        QuestionTypeH qh = (QuestionTypeH)qH;
        manager = (GameObject)Instantiate(Resources.Load("QuestionTypes/TypeH/TypeHManager"));
        manager.transform.SetParent(transform);
        manager.GetComponent<RectTransform>().localPosition = Vector2.zero;
        manager.GetComponent<RectTransform>().localScale = Vector2.one;
        manager.name = "TypeHManager";
        manager.gameObject.SetActive(true);

        manager.GetComponent<TypeHManager>().Initial(qh, this);
    }

    /// <summary>
    /// TypeZ
    /// </summary>
    private void ShowTypeZ(QuestionBase qZ)
    {
        QuestionTypeZ qz = (QuestionTypeZ)qZ;
        manager = (GameObject)Instantiate(Resources.Load("QuestionTypes/TypeZ/TypeZManager"));
        manager.transform.SetParent(transform);
        manager.GetComponent<RectTransform>().localPosition = Vector2.zero;
        manager.GetComponent<RectTransform>().localScale = Vector2.one;
        manager.name = "TypeZManager";
        manager.gameObject.SetActive(true);

        manager.GetComponent<TypeZManager>().Initial(qz, this);
    }



    /// <summary>
    /// The four bool states are mutually exclusive, so each case writes all three flags.
    /// WinPosition and IdlePosition are triggers, and each resets the other so a pending opposite
    /// trigger cannot fire afterwards. None, Enter and Exit change no animator parameter but still
    /// play any clips given.
    /// </summary>
    public void ChangeCharacterState(AnimationState newState, AudioClip voice = null, AudioClip sound = null)
    {
        switch (newState)
        {
            case AnimationState.Idle:
                CharacterAnimators[CharacterIndex].SetBool("Question", false);
                CharacterAnimators[CharacterIndex].SetBool("TrueAnswer", false);
                CharacterAnimators[CharacterIndex].SetBool("WrongAnswer", false);
                break;
            case AnimationState.Question:
                CharacterAnimators[CharacterIndex].SetBool("Question", true);
                CharacterAnimators[CharacterIndex].SetBool("TrueAnswer", false);
                CharacterAnimators[CharacterIndex].SetBool("WrongAnswer", false);
                break;
            case AnimationState.WrongAnswer:
                CharacterAnimators[CharacterIndex].SetBool("Question", false);
                CharacterAnimators[CharacterIndex].SetBool("TrueAnswer", false);
                CharacterAnimators[CharacterIndex].SetBool("WrongAnswer", true);
                break;
            case AnimationState.TrueAnswer:
                CharacterAnimators[CharacterIndex].SetBool("Question", false);
                CharacterAnimators[CharacterIndex].SetBool("TrueAnswer", true);
                CharacterAnimators[CharacterIndex].SetBool("WrongAnswer", false);
                break;
            case AnimationState.WinPosition:
                CharacterAnimators[CharacterIndex].SetTrigger("WinPosition");
                CharacterAnimators[CharacterIndex].ResetTrigger("IdlePosition");
                break;
            case AnimationState.IdlePosition:
                CharacterAnimators[CharacterIndex].ResetTrigger("WinPosition");
                CharacterAnimators[CharacterIndex].SetTrigger("IdlePosition");                
                break;
        }

        // Each voiced call starts its own ReturnToIdleAfterVoice. Overlapping calls each return to Idle
        // once the voice source goes silent.
        if (voice != null)
        {
            PlayVoice(voice);
            StartCoroutine(ReturnToIdleAfterVoice());
        }

        if (sound != null)
        {
            PlaySound(sound);
        }
    }

    /// <summary>
    /// Polls once per frame until the voice source stops, whichever clip it plays, then clears the
    /// three flags through the Idle case.
    /// </summary>
    private IEnumerator ReturnToIdleAfterVoice()
    {
        while (VoicePlayer.isPlaying)
        {
            yield return null;
        }

        ChangeCharacterState(AnimationState.Idle);
    }

    /// <summary>
    /// Only Idle, Question, WrongAnswer, TrueAnswer, WinPosition and IdlePosition change the
    /// animator in ChangeCharacterState.
    /// </summary>
    public enum AnimationState { None, Idle, Enter, Exit, Question, WrongAnswer, TrueAnswer, WinPosition, IdlePosition}

    private void PlayVoice(AudioClip clip)
    {
        // Assigning a new clip and calling Play replaces whatever the source was playing, so a new
        // voice cuts off the previous one.
        VoicePlayer.clip = clip;
        VoicePlayer.Play();
    }

    public void PlaySound(AudioClip clip)
    {
        SoundPlayer.clip = clip;
        SoundPlayer.Play();
    }


    public void OpenNextDistrict()
    {
        // Moves on only when there is a next district, it has finished downloading and it is not
        // already passed. A download that is still running, failed or never queued sends the
        // player to the district list instead.
        if (Shared.SelectedDistrictID != Shared.LastDistrictIndex &&
            nextDistrictState.downloadState == DownloadState.Downloaded &&
             nextDistrictState.passState != PassState.Pass)
        {
            // Loading the same scene name again runs Start anew with the new district selected.
            Shared.SelectedDistrictID = NextDistrictID;
            Debug.Log("Shared.SelectedDistrictID" + NextDistrictID);
            Shared.SceneLoader.Load("ShowQuestion");
        }
        else
        {            
            BackToSelectDistrict();
        }
    }

    public void BackToSelectDistrict()
    {
        // The log commit is started but not waited for, unlike the end-of-district path in
        // WaitForEndOfVoice.
        StartCoroutine(LogSystem.CommitLogs());
        Shared.SceneLoader.Load("SelectDistrict");
    }

    /// <summary>
    /// Replay button onclick method.
    /// </summary>
    public void Replay()
    {
        // Ignored while the guard is shown, that is, while a voice plays. Otherwise it replays the
        // current question's sound in the Question state, which returns to Idle when the sound
        // ends.
        if (!Gaurd.active)
        {
            ChangeCharacterState(AnimationState.Question, _questions[_questionIndex].QuestionSound.clip);
        }
    }

    private void OnApplicationQuit()
    {
        StartCoroutine(LogSystem.CommitLogs());
    }

    private void OnApplicationPause(bool pause)
    {
        // Unity calls this on both pausing and resuming, so logs are committed in both cases.
        StartCoroutine(LogSystem.CommitLogs());
    }
}
