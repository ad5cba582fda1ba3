/*
 * Runs the district map for the zone chosen earlier. It shows only that zone's map, gathers and
 * orders its district markers, and fills them from saved district states. It then places the
 * zone's character above the current district. On a zone's first visit a timeline clip is set up
 * to play instead of showing the character directly. Clicking a district either walks the
 * character there over several frames in Update or jumps it straight there, and both paths end by
 * loading the question scene. Awake must run SetMapActive before SetMapData, because SetMapData
 * reads the sorted marker list that SetMapActive builds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Linq;
using UnityEngine.Audio;

public class SelectDistrictManager : MonoBehaviour
{
    public GameObject Popup;
    public List<GameObject> Maps = new List<GameObject>();
    int _zoneIndex;
    /// <summary>
    /// District markers of the active map, filled by SetMapActive and sorted by their own index so
    /// that position i lines up with district state i in SetMapData.
    /// </summary>
    List<DistrictHandler> DistrictPlaceHolders = new List<DistrictHandler>();
    public RectTransform Content;
    public ScrollRect scrollRect;
    /// <summary>
    /// Per-zone flag for this visit, one entry for each zone ID from 0 to 5. An entry is true only
    /// when the shared flag is still set and LocalDataService reports a zero DPS count for that
    /// zone.
    /// </summary>
    public bool[] IsZoneFirstTime = new bool[6];
    public List<RectTransform> Characters = new List<RectTransform>();
    public List<GameObject> CharactersTimelines = new List<GameObject>();
    /// <summary>
    /// Index into both Characters and CharactersTimelines. Several zones share one character: zones
    /// 2 and 3 both use 1, and zones 1 and 5 both use 2.
    /// </summary>
    int CharacterIndex;
    /// <summary>
    /// Target of the walk, in Content's local space and 100 units above the clicked district;
    /// Update compares the character parent's anchoredPosition with it.
    /// </summary>
    Vector3 CharacterFinalPosition;
    [Space(1), Header("MusicSetting")]
    public AudioMixer musicAudioMixer;

    private void Awake()
    {
        // A value of 0 leaves the mixer's MusicVol at full level and -80 silences it, following
        // the shared Music flag.
        musicAudioMixer.SetFloat("MusicVol", CleverKid.Shared.Music ? 0 : -80);

        CleverKid.Shared.selectDistrictManager = this;
        _zoneIndex = CleverKid.Shared.SelectedZoneID;
        // Provisional value, because SetMapData later overwrites PreviousDistrictID with the
        // current district index.
        CleverKid.Shared.PreviousDistrictID = CleverKid.Shared.SelectedDistrictID;

        for (int i = 0; i < 6; i++)
        {
            if (CleverKid.Shared.IsZoneFirstTime[i] && LocalDataService.GetZoneDPSCount(i) == 0)
            {
                IsZoneFirstTime[i] = true;
            }
            else
            {
                IsZoneFirstTime[i] = false;
            }
        }

        SetMapActive();

        // Content is widened to the active map's width so the scroll view can reach every district
        // on it.
        Vector2 temp = Content.sizeDelta;
        temp.x = Maps[_zoneIndex].gameObject.GetComponent<RectTransform>().sizeDelta.x;
        Content.sizeDelta = temp;

        // Each case picks the zone's character. On a first visit it gives that character's
        // PlayableDirector the zone's timeline asset loaded from Resources; otherwise it shows the
        // character itself. IDs outside 0 to 5 match no case and leave CharacterIndex at 0.
        switch (CleverKid.Shared.SelectedZoneID)
        {
            case 0: // zeyd
                CharacterIndex = 0;
                if (IsZoneFirstTime[0])
                {
                    var timelineObject = Resources.Load<UnityEngine.Playables.PlayableAsset>("TimeLine/zeydDistrictTimeline");
                    CharactersTimelines[CharacterIndex].GetComponent<UnityEngine.Playables.PlayableDirector>().playableAsset = timelineObject;
                }
                else
                {
                    Characters[CharacterIndex].gameObject.SetActive(true);
                }
                break;
            case 1: // joojel mountain
                CharacterIndex = 2;
                if (IsZoneFirstTime[1])
                {
                    var timelineObject = Resources.Load<UnityEngine.Playables.PlayableAsset>("TimeLine/Gorz02DistrictTimeline-Mountain");
                    CharactersTimelines[CharacterIndex].GetComponent<UnityEngine.Playables.PlayableDirector>().playableAsset = timelineObject;
                }
                else
                {
                    Characters[CharacterIndex].gameObject.SetActive(true);
                }
                break;
            case 2: // gawel city
                CharacterIndex = 1;
                if (IsZoneFirstTime[2])
                {
                    var timelineObject = Resources.Load<UnityEngine.Playables.PlayableAsset>("TimeLine/Gorz01DistrictTimeline-City");
                    CharactersTimelines[CharacterIndex].GetComponent<UnityEngine.Playables.PlayableDirector>().playableAsset = timelineObject;
                }
                else
                {
                    Characters[CharacterIndex].gameObject.SetActive(true);
                }
                break;
            case 3: // gawel desert
                CharacterIndex = 1;
                if (IsZoneFirstTime[3])
                {
                    CharactersTimelines[CharacterIndex].GetComponent<UnityEngine.Playables.PlayableDirector>().playableAsset = Resources.Load<UnityEngine.Playables.PlayableAsset>("TimeLine/Gorz01DistrictTimeline-Desert");
                }
                else
                {
                    Characters[CharacterIndex].gameObject.SetActive(true);
                }
                break;
            case 4: // space
                CharacterIndex = 3;
                if (IsZoneFirstTime[4])
                {
                    var timelineObject = Resources.Load<UnityEngine.Playables.PlayableAsset>("TimeLine/Gorz03DistrictTimeline-Mars");
                    CharactersTimelines[CharacterIndex].GetComponent<UnityEngine.Playables.PlayableDirector>().playableAsset = timelineObject;
                }
                else
                {
                    Characters[CharacterIndex].gameObject.SetActive(true);
                }

                break;
            case 5: // home
                CharacterIndex = 2;
                if (IsZoneFirstTime[5])
                {
                    var timelineObject = Resources.Load<UnityEngine.Playables.PlayableAsset>("TimeLine/Gorz02DistrictTimeline-House");
                    CharactersTimelines[CharacterIndex].GetComponent<UnityEngine.Playables.PlayableDirector>().playableAsset = timelineObject;
                }
                else
                {
                    Characters[CharacterIndex].gameObject.SetActive(true);
                }
                break;
        }
        // Runs before the visibility loop and places the parent of Characters[CharacterIndex] over
        // the current district, whether the timeline or the character ends up shown.
        SetMapData();

        // Loops over Characters but also indexes CharactersTimelines, so both lists need the same
        // length and order. On a first visit only the chosen timeline is active; otherwise every
        // timeline is off and only the chosen character is on.
        for (int i = 0; i < Characters.Count; i++)
        {
            if (IsZoneFirstTime[CleverKid.Shared.SelectedZoneID])
            {
                if (i == CharacterIndex)
                {
                    CharactersTimelines[i].SetActive(true);
                }
                else
                {
                    CharactersTimelines[i].SetActive(false);
                }
            }
            else
            {
                CharactersTimelines[i].SetActive(false);
                if (i == CharacterIndex)
                {
                    Characters[i].gameObject.SetActive(true);
                }
                else
                {
                    Characters[i].gameObject.SetActive(false);
                }
            }
        }
        // Clearing the shared flag means a later return to this zone in the same session skips the
        // timeline.
        CleverKid.Shared.IsZoneFirstTime[CleverKid.Shared.SelectedZoneID] = false;
    }

    private void Update()
    {
        // GetKeyDown, so a held Back key leaves once.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            BackToSelectZone();
        }

        // Movement runs once per frame while the flag set by OnDistrictClicked stays on.
        if (CleverKid.Shared.CharacterIsMoving)
        {
            // Within 5 units the character snaps to the target and clears the flag so this branch
            // runs once. It then records the district as the previous one and loads the question
            // scene.
            if (Vector2.Distance(Characters[CharacterIndex].parent.gameObject.GetComponent<RectTransform>().anchoredPosition, CharacterFinalPosition) < 5)
            {
                CleverKid.Shared.CharacterIsMoving = false;
                Characters[CharacterIndex].parent.gameObject.GetComponent<RectTransform>().anchoredPosition = CharacterFinalPosition;
                CleverKid.Shared.PreviousDistrictID = CleverKid.Shared.SelectedDistrictID;
                CleverKid.Shared.SceneLoader.Load("ShowQuestion");
            }
            else
            {
                // Each frame covers 5% of the remaining gap, so the steps shrink and the speed
                // depends on frame rate. From 200 units away it takes about 72 frames to get under
                // 5 (200 × 0.95^72 ≈ 5).
                Characters[CharacterIndex].parent.gameObject.GetComponent<RectTransform>().anchoredPosition = Vector2.Lerp(Characters[CharacterIndex].parent.gameObject.GetComponent<RectTransform>().anchoredPosition, CharacterFinalPosition, 0.05f);
            }
        }
    }

    public void BackToSelectZone()
    {
        CleverKid.Shared.SceneLoader.Load("SelectZone");
    }

    /// <summary>
    /// Only the map at _zoneIndex stays active. Each child of its Districts object must carry a
    /// DistrictHandler, which is initialised and subscribed to OnDistrictClicked.
    /// </summary>
    void SetMapActive()
    {
        for (int i = 0; i < Maps.Count; i++)
        {
            if (i != _zoneIndex)
            {
                Maps[i].gameObject.SetActive(false);
            }
            else
            {
                Maps[i].gameObject.SetActive(true);
            }
        }

        var districts = Maps[_zoneIndex].transform.Find("Districts").gameObject;

        for (int i = 0; i < districts.transform.childCount; i++)
        {
            var place = districts.transform.GetChild(i).gameObject.GetComponent<DistrictHandler>();
            place.Initial();
            place.OnDistrictClicked += OnDistrictClicked;
            DistrictPlaceHolders.Add(place);
        }

        // Sorting by GetIndex makes the list follow the markers' own indices rather than their
        // order in the hierarchy.
        DistrictPlaceHolders.Sort((x, y) => x.GetIndex().CompareTo(y.GetIndex()));
    }

    /// <summary>
    /// Reads SelectedDistrictID, so the clicked marker must set it before raising the event.
    /// </summary>
    void OnDistrictClicked()
    {

        CharacterFinalPosition = Content.transform.InverseTransformPoint(DistrictPlaceHolders[CleverKid.Shared.SelectedDistrictID].GetComponent<RectTransform>().position);
        // The 100-unit lift puts the character above the marker rather than on it; SetMapData uses
        // the same offset.
        CharacterFinalPosition.y += 100;
        Characters[CharacterIndex].GetComponent<Animator>().SetTrigger("MoveInDistrict");

        // An x scale of -30 faces the character left when the target lies to its left, and 30
        // faces it right; the y scale is kept.
        if (CharacterFinalPosition.x < Characters[CharacterIndex].parent.gameObject.GetComponent<RectTransform>().anchoredPosition.x)
        {
            Characters[CharacterIndex].transform.localScale = new Vector2(-30, Characters[CharacterIndex].transform.localScale.y);
        }
        else
        {
            Characters[CharacterIndex].transform.localScale = new Vector2(30, Characters[CharacterIndex].transform.localScale.y);
        }

        // A jump of more than two districts skips the walk. From 3 to 6 (difference 3) the
        // character is placed at once and the question scene loads, while from 3 to 5 it walks in
        // Update.
        if (Math.Abs(CleverKid.Shared.PreviousDistrictID - CleverKid.Shared.SelectedDistrictID) > 2)
        {
            Characters[CharacterIndex].parent.gameObject.GetComponent<RectTransform>().anchoredPosition = CharacterFinalPosition;
            CleverKid.Shared.SceneLoader.Load("ShowQuestion");
        }
        else
        {
            CleverKid.Shared.CharacterIsMoving = true;
        }
    }

    public void SetMapData()
    {
        List<CleverKid.DistrictState> states = CleverKid.Shared.DataService.GetDistricts(CleverKid.Shared.SelectedZoneID);
        for (int i = 0; i < DistrictPlaceHolders.Count; i++)
        {
            // A marker is shown only when its index is below both the zone's district count and
            // the number of saved states; any extra markers are hidden.
            if (i < CleverKid.Shared.Zones[CleverKid.Shared.SelectedZoneID].Districts.Count && i < states.Count)
            {
                DistrictPlaceHolders[i].gameObject.SetActive(true);
                DistrictPlaceHolders[i].SetState(states[i]);
                // In zone 4, districts 18 and 19 are visible but their buttons cannot be clicked.
                if (CleverKid.Shared.SelectedZoneID == 4 && i >= 18 && i <= 19)
                {
                    DistrictPlaceHolders[i].GetComponent<Button>().interactable = false;
                }
            }
            else
            {
                DistrictPlaceHolders[i].gameObject.SetActive(false);
            }
        }

        // FindIndex gives -1 when no state is Current. The clamps below keep the index within the
        // zone's districts: with 12 districts, an index of 15 becomes 11 and -1 becomes 0.
        int currentIndex = states.FindIndex(a => a.passState == CleverKid.PassState.Current);
        if (currentIndex > CleverKid.Shared.Zones[CleverKid.Shared.SelectedZoneID].Districts.Count - 1)
        {
            currentIndex = CleverKid.Shared.Zones[CleverKid.Shared.SelectedZoneID].Districts.Count - 1;
        }
        if (currentIndex < 0)
        {
            currentIndex = 0;
        }
        // The walk-or-jump test in OnDistrictClicked measures from this index.
        CleverKid.Shared.PreviousDistrictID = currentIndex;

        ScrollMapToItem(currentIndex);

        Characters[CharacterIndex].GetComponent<Animator>().SetLayerWeight(4, 0);

        Vector3 gpos = DistrictPlaceHolders[currentIndex].GetComponent<RectTransform>().position;
        Vector3 newPos = Content.transform.InverseTransformPoint(gpos);
        newPos.y += 100;
        Characters[CharacterIndex].parent.gameObject.GetComponent<RectTransform>().anchoredPosition = newPos;
    }

    private void ScrollMapToItem(int currentID)
    {
        if (currentID < 0)
        {
            currentID = 0;
        }

        // Takes the gap between Content's position and the district's position, both seen from the
        // scroll view, and makes it Content's new x. This shifts the map so the district sits near
        // the view's origin, and keeping y means only horizontal scrolling happens.
        Vector2 horizontalPosToTarget = scrollRect.transform.InverseTransformPoint(Content.transform.position) - scrollRect.transform.InverseTransformPoint(DistrictPlaceHolders[currentID].GetComponent<RectTransform>().position);
        horizontalPosToTarget.y = Content.anchoredPosition.y;
        Content.anchoredPosition = horizontalPosToTarget;
    }


    /// <summary>
    /// Same placement as the end of SetMapData, followed by loading the question scene.
    /// </summary>
    void SetCharacterPosition(int currentID)
    {
        Characters[CharacterIndex].GetComponent<Animator>().SetLayerWeight(4, 0);
        Vector3 gpos = DistrictPlaceHolders[currentID].GetComponent<RectTransform>().position;
        Vector3 newPos = Content.transform.InverseTransformPoint(gpos);
        newPos.y += 100;
        Characters[CharacterIndex].parent.gameObject.GetComponent<RectTransform>().anchoredPosition = newPos;
        CleverKid.Shared.SceneLoader.Load("ShowQuestion");
    }
    /// <summary>
    /// Returns a marker from the sorted list only when zid is the zone on screen and index is
    /// within the list; otherwise returns null.
    /// </summary>
    public DistrictHandler GetHandler(int zid, int index)
    {
        if (CleverKid.Shared.SelectedZoneID == zid && index < DistrictPlaceHolders.Count)
        {
            return DistrictPlaceHolders[index];
        }
        return null;
    }

    void OnApplicationQuit()
    {
        StartCoroutine(LogSystem.CommitLogs());
    }

    /// <summary>
    /// Unity calls this on both pause and resume, so logs are committed each time.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        StartCoroutine(LogSystem.CommitLogs());
    }
}
