/*
 * Runs the startup sequence as a coroutine: it shows the main page, stops at the force-update
 * popup if the service requires it, then loads saved accounts. Offline, it needs a passing
 * question-table check and a saved account; online, it fetches network time first. Either path
 * refreshes questions and level data into the shared Zones, then loads zone selection for a saved
 * account or the parent scene otherwise.
 */
using CleverKid;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static CleverKid.Shared;

public class SplashManager : MonoBehaviour
{
    public GameObject MainPage;
    public GameObject PopUp;
    public GameObject ForceupdatePopUp;
    public int CurrentVersion;

    void Awake()
    {
        // Caps rendering at 60 frames per second for the app's lifetime.
        Application.targetFrameRate = 60;
    }

    IEnumerator Start()
    {
        MainPage.SetActive(true);

        // Waits one frame after activating the main page before the first service call.
        yield return null;
        yield return CleverKid.Shared.DataService.CheckForceUpdate(CurrentVersion);
        if (CleverKid.Shared.DataService.ForceUpdate)
        {
            ForceupdatePopUp.SetActive(true);
            yield break;
        }

        yield return Shared.DataService.GetUserAccounts();
        // Only the first account is read below, so the list needs at least one entry.
        List<UserAccount> accounts = Shared.DataService.GetUserAccountsResult;

        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            yield return CleverKid.Shared.DataService.CheckQuestionTable();
            // Offline start needs a passing question table check and a saved account with UCID
            // above 0; otherwise the popup is shown.
            if (CleverKid.Shared.DataService.CheckQuestionTableResult && accounts[0].UCID > 0)
            {
                UserData = accounts[0];
                yield return Shared.DataService.UpdateQuestions();
                yield return Shared.DataService.GetLevelsData();
                Zones = Shared.DataService.GetLevelsDataResult;
                AppStart = DateTime.Now.TimeOfDay;
                ParentSceneManager.IsLogined = true;
                Shared.SceneLoader.Load("SelectZone");
            }
            else
            {
                PopUp.SetActive(true);
                MainPage.SetActive(false);
            }
        }
        else
        {
            yield return Shared.DataService.GetNistTime();

            CurrentDateTime = Shared.DataService.GetNistTimeResult;
            Debug.Log(CurrentDateTime.ToString("MM/dd/yyyy"));

            yield return null;
            yield return Shared.DataService.UpdateQuestions();
            yield return Shared.DataService.GetLevelsData();
            Zones = Shared.DataService.GetLevelsDataResult;

            // Online, a saved account with UCID above 0 goes straight to zone selection;
            // otherwise the parent scene opens.
            if (accounts[0].UCID > 0)
            {
                AppStart = DateTime.Now.TimeOfDay;
                UserData = accounts[0];
                ParentSceneManager.IsLogined = true;
                Shared.SceneLoader.Load("SelectZone");
            }
            else
            {
                // Without a saved account the start time comes from network time, while the other
                // paths use the device clock.
                AppStart = CurrentDateTime.TimeOfDay;
                ParentSceneManager.IsLogined = false;
                Shared.SceneLoader.Load("ParentScene");
            }
        }
    }

    /// <summary>
    /// Retries the whole sequence from the top, including the force-update check.
    /// </summary>
    public void OkayButton()
    {
        PopUp.SetActive(false);
        MainPage.SetActive(true);
        StartCoroutine(Start());
    }
    
    public void OnForceUpdateClick()
    {
        Application.OpenURL("https://studio.example/download-app/");
    }
}
