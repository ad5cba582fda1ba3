/*
 * Drives one district button on a map. It takes its index from its object name, shows a sprite for
 * the district's download and pass state, and on click either starts a download or selects the
 * district. The state lives in a stored DistrictState: each UpdateState overload writes part of it
 * and SetState redraws. Download progress arrives through DownloadProgress, which runs component
 * changes through Dispatcher and ends in ChangeDistrictStateToDownloaded. Initial must run first,
 * since it caches the image, label, loading bar and loading circle.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class DistrictHandler : MonoBehaviour
{
    /// <summary>
    /// Stays -1 until Initial parses the object name.
    /// </summary>
    int index = -1;
    private Image image;
    public CleverKid.DistrictState state;
    public delegate void DistrictClicked();
    /// <summary>
    /// Raised only when a clicked district is already downloaded.
    /// </summary>
    public event DistrictClicked OnDistrictClicked;
    LoadingBar loadingBar;
    GameObject LoadingCircle;

    Text indexUI;
    Text QuestionID;

    /// <summary>
    /// Set to this in Initial; DownloadProgress looks a handler up by zone and district ids while
    /// this is null.
    /// </summary>
    DistrictHandler handler;

    public void Initial()
    {
        image = GetComponent<Image>();

        // Example: "PlaceHolder (3)" becomes " 3 ", which int.Parse accepts with the surrounding
        // spaces, giving 3; any other name format throws.
        index = int.Parse(this.gameObject.name.Replace("PlaceHolder (", " ").Replace(")", " "));

        indexUI = transform.Find("IndexUI").GetComponent<Text>();

        if (indexUI)
        {
            // The label is one-based, so index 3 shows "4".
            indexUI.text = (index + 1).ToString();
        }

        // The number label stays hidden until SetState sees a Downloaded state.
        gameObject.SetActive(false);
        indexUI.gameObject.SetActive(false);

        this.GetComponent<Button>().onClick.AddListener(() =>
        {
            StartCoroutine(OnClick());
        });


        // Each district gets its own loading bar, centred at normal scale, shown only while a
        // download runs.
        GameObject g = Instantiate(Resources.Load<GameObject>("SelectDistrict\\LoadingBar"));
        g.transform.SetParent(this.transform);
        g.gameObject.SetActive(false);
        loadingBar = g.GetComponent<LoadingBar>();
        g.GetComponent<RectTransform>().localPosition = Vector2.zero;
        g.GetComponent<RectTransform>().localScale = Vector2.one;



        LoadingCircle = Instantiate(Resources.Load<GameObject>("Splash\\Loading"));
        LoadingCircle.transform.SetParent(this.transform);
        LoadingCircle.gameObject.SetActive(false);
        LoadingCircle.GetComponent<RectTransform>().localPosition = new Vector2(0.7f, 0.8f);
        LoadingCircle.GetComponent<RectTransform>().localScale = new Vector2(0.2f, 0.2f);

        CleverKid.Shared.LastDistrictIndex = CleverKid.Shared.Zones[CleverKid.Shared.SelectedZoneID].Districts.Count - 1;

        //индекс последнего района.

        handler = this;
    }


    /// <summary>
    /// Each overload changes only the named part of the stored state, then redraws through
    /// SetState.
    /// </summary>
    public void UpdateState(CleverKid.PassState newState)
    {
        this.state.passState = newState;
        SetState(state);
    }

    public void UpdateState(CleverKid.DownloadState newState)
    {
        this.state.downloadState = newState;
        SetState(state);
    }

    public void UpdateState(CleverKid.DownloadState newState, CleverKid.PassState newPassState)
    {
        this.state.passState = newPassState;
        this.state.downloadState = newState;
        SetState(state);
    }

    /// <summary>
    /// The sprite is chosen from downloadState first and from passState only when Downloaded.
    /// Downloading and NotDownloaded share one sprite and leave interactable as it was. Any other
    /// download state, or an unlisted pass state, disables the button.
    /// </summary>
    public void SetState(CleverKid.DistrictState newState)
    {
        image = GetComponent<Image>();

        state = newState;

        Sprite s = null;
        switch (state.downloadState)
        {
            case CleverKid.DownloadState.Downloading:
                s = Resources.Load<Sprite>("SelectDistrict\\DistrictImages\\notDownloaded");
                break;
            case CleverKid.DownloadState.NotDownloaded:
                s = Resources.Load<Sprite>("SelectDistrict\\DistrictImages\\notDownloaded");
                break;
            case CleverKid.DownloadState.Downloaded:
                indexUI.gameObject.SetActive(true);
                switch (state.passState)
                {
                    case CleverKid.PassState.NotPass:
                        this.GetComponent<Button>().interactable = true;
                        s = Resources.Load<Sprite>("SelectDistrict\\DistrictImages\\notPass");
                        break;
                    case CleverKid.PassState.Current:
                        this.GetComponent<Button>().interactable = true;
                        s = Resources.Load<Sprite>("SelectDistrict\\DistrictImages\\current");
                        break;
                    case CleverKid.PassState.Pass:
                        this.GetComponent<Button>().interactable = true;
                        s = Resources.Load<Sprite>("SelectDistrict\\DistrictImages\\pass");
                        break;
                    default:
                        this.GetComponent<Button>().interactable = false;
                        s = Resources.Load<Sprite>("SelectDistrict\\DistrictImages\\notPass");
                        break;
                }
                break;
            default:
                this.GetComponent<Button>().interactable = false;
                s = Resources.Load<Sprite>("SelectDistrict\\DistrictImages\\notPass");
                break;
        }

        image.sprite = s;
        // Resizes the button to each sprite, so its size follows the current state.
        image.SetNativeSize();
    }

    public int GetIndex()
    {
        return index;
    }

    /// <summary>
    /// Checks whether the district is downloaded, fetches its state if not, then starts a download,
    /// ignores the click while one runs, or selects the district.
    /// </summary>
    IEnumerator OnClick()
    {
        LoadingCircle.SetActive(true);
        var zoneId = CleverKid.Shared.SelectedZoneID;
        // Zone 4 districts 18 and 19 are requested from zone 5 under the same index, so index 18
        // queries district 18 of zone 5.
        if (zoneId == 4 && (index >= 18 && index <= 19))
        {
            zoneId = 5;
        }
        
        // Each yield waits for the DataService call; its result is then read from the matching
        // Result property.
        yield return CleverKid.Shared.DataService.CheckDistrictDownloaded(zoneId, index);

        LoadingCircle.SetActive(false);

        if (!CleverKid.Shared.DataService.CheckDistrictDownloadedResult)
        {
            yield return CleverKid.Shared.DataService.GetDistrict(zoneId, index);
            SetState(CleverKid.Shared.DataService.GetDistrictResult);
        }

        // Here state is either the one just fetched or, if the check passed, the one already
        // stored.
        if (state.downloadState == CleverKid.DownloadState.NotDownloaded)
        {
            // DownloadProgress is handed over as the callback. Marking the state Downloading right
            // after sends a second click into the yield break branch.
            CleverKid.Shared.DataService.ADDDownloadDistrictResources(zoneId, index, DownloadProgress);

            state.downloadState = CleverKid.DownloadState.Downloading;
            SetState(state);
            loadingBar.gameObject.SetActive(true);
        }
        else if (state.downloadState == CleverKid.DownloadState.Downloading)
        {
            yield break;
        }
        else
        {
            CleverKid.Shared.SelectedDistrictID = this.index;
            Debug.Log("Shared.SelectedDistrictID" + this.index);

            if (OnDistrictClicked != null)
                OnDistrictClicked();
        }
    }

    public void ChangeStateToDownloaded()
    {
        StartCoroutine(ChangeDistrictStateToDownloaded());
    }

    /// <summary>
    /// Shows the downloaded sprite for one second, then notPass, and marks the district Downloaded.
    /// It switches to current if this index is the position of the Current entry in
    /// GetDistrictsResult; FindIndex gives -1 when there is none.
    /// </summary>
    public IEnumerator ChangeDistrictStateToDownloaded()
    {
        loadingBar.gameObject.SetActive(false);
        LoadingCircle.SetActive(true);

        image.sprite = Resources.Load<Sprite>("SelectDistrict\\DistrictImages\\downloaded");

        image.SetNativeSize();

        yield return new WaitForSeconds(1f);

        LoadingCircle.SetActive(false);

        image.sprite = Resources.Load<Sprite>("SelectDistrict\\DistrictImages\\notPass");

        image.SetNativeSize();

        UpdateState(CleverKid.DownloadState.Downloaded);
        int currentID = CleverKid.Shared.DataService.GetDistrictsResult
            .FindIndex((CleverKid.DistrictState a) =>
            {
                return a.passState == CleverKid.PassState.Current;
            });

        if (index == currentID)
        {
            image.sprite = Resources.Load<Sprite>("SelectDistrict\\DistrictImages\\current");
            UpdateState(CleverKid.DownloadState.Downloaded, CleverKid.PassState.Current);
        }
    }

    /// <summary>
    /// Finds the handler if needed, then hides the bar and resets on an "Error" title. Otherwise it
    /// reports the percentage and, once the byte counts match, switches to Downloaded.
    /// </summary>
    public void DownloadProgress(int zid, int did, string title, int currentIndex, int recievedBytes, int totalBytes, int contentCount)
    {
        // Null only before Initial has run. The handler is then resolved from the ids, and the
        // callback returns when none exists.
        if (handler == null)
        {
            handler = CleverKid.Shared.selectDistrictManager.GetHandler(zid, did);

            if (handler == null)
            {
                return;
            }

            Dispatcher.Instance.Invoke(() =>
            {
				if (handler && handler.loadingBar) {
					handler.loadingBar.gameObject.SetActive(true);
				}
            });
        }

        // An "Error" title resets the district to NotDownloaded, so a later click can start the
        // download again.
        if (title == "Error")
        {
            Dispatcher.Instance.Invoke(() =>
            {
                if (handler != null)
                {
                    handler.loadingBar.gameObject.SetActive(false);
                    handler.UpdateState(CleverKid.DownloadState.NotDownloaded);
                }
            });
            return;
        }

        if (handler != null && totalBytes > 0)
        {
            // The long cast keeps the product from overflowing: 30,000,000 of 60,000,000 bytes
            // gives 3,000,000,000 / 60,000,000 = 50.
            handler.loadingBar.UpdateProgress((int)(((long)recievedBytes * 100) / totalBytes));
        }

        // Completion is judged by equal counts, so this also fires when both counts are 0.
        if (recievedBytes == totalBytes)
        {
            Dispatcher.Instance.Invoke(() =>
            {
                if (handler != null)
                {
                    handler.ChangeStateToDownloaded();
                }
            });
        }
    }
}
