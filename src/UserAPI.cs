/*
 * Wraps user web calls as coroutines reached through the static api instance. Each public method
 * posts a WWWForm to one endpoint, waits for the reply and hands the result to LoginUIManager,
 * GameUIManager or Networkmanager. Replies are plain text, checked by string matching or integer
 * parsing. Each request is disposed after its callback runs.
 */
using System.Collections;
using System;
using UnityEngine;
using UnityEngine.Networking;

public class UserAPI : MonoBehaviour
{
    private readonly string updateCoinURL = "http://game-api.example/newaddcoins.php";
    private readonly string challengeURL = "http://game-api.example/challengesapi.php";
    private readonly string coinHistoryURL = "http://game-api.example/chlist.php";
    private readonly string newpasswordURL = "http://game-api.example/changepassword.php";
    private readonly string loadCoinsURL = "http://game-api.example/loadcoins.php";
    /// <summary>
    /// Set in Awake; callers start the coroutines through it.
    /// </summary>
    public static UserAPI api;

    private void Awake()
    {
        api = this;
    }

    public void LoadCoins(string name)
    {
        StartCoroutine(StartLoadingCOins(name));
    }

    IEnumerator StartLoadingCOins(string u)
    {
        WWWForm form = new WWWForm();
        form.AddField("username", u);
        UnityWebRequest w = UnityWebRequest.Post(loadCoinsURL, form);
        yield return w.SendWebRequest();
        string response = w.downloadHandler.text;
        // A non-numeric reply is ignored, so the displayed coins stay as they were.
        if (int.TryParse(response, out _))
        {
            LoginUIManager.loginUI.SetCoinsText(response);
        }
        w.Dispose();
    }

    public void SetNewPassword(string u, string np)
    {
        StartCoroutine(UpdateNewPassword(u, np));
    }

    IEnumerator UpdateNewPassword(string u, string np)
    {
        WWWForm form = new WWWForm();
        form.AddField("username", u);
        form.AddField("new", np);
        UnityWebRequest w = UnityWebRequest.Post(newpasswordURL, form);
        yield return w.SendWebRequest();
        string response = w.downloadHandler.text;
        // Any reply containing DONE counts as success, and any other text reports failure.
        if (response.Contains("DONE"))
        {
            LoginUIManager.loginUI.NewPasswordApiCallback(true);
        }
        else
        {
            LoginUIManager.loginUI.NewPasswordApiCallback(false);
        }

        w.Dispose();
    }

    public void UpdatePlayerCoin(string u, int c, int rn, string lossplayer)
    {
        StartCoroutine(UpdateCoin(u, c, rn, lossplayer));
    }

    IEnumerator UpdateCoin(string u, int c, int rn, string lossplayer)
    {
        WWWForm form = new WWWForm();
        form.AddField("username", u);
        form.AddField("ls", lossplayer);
        form.AddField("coins", c);
        form.AddField("roomID", rn);
        UnityWebRequest w = UnityWebRequest.Post(updateCoinURL, form);
        // The won panel is enabled as soon as the request completes, whatever the reply.
        yield return w.SendWebRequest();
        GameUIManager.ui.EnableWonPanel();
        w.Dispose();
    }

    public void GetCoinHistory(string u)
    {
        StartCoroutine(CH(u));
    }
    IEnumerator CH(string u)
    {
        WWWForm form = new WWWForm();
        form.AddField("username", u);
        UnityWebRequest w = UnityWebRequest.Post(coinHistoryURL, form);
        yield return w.SendWebRequest();
        string response = w.downloadHandler.text;
        // "USER NOT FOUND" and "NO DATA FOUND..!" both end as info text. Any other reply goes
        // whole to SetTheCH.
        if (!response.Equals("USER NOT FOUND"))
        {
            if (response.Equals("NO DATA FOUND..!"))
            {
                LoginUIManager.loginUI.SetTheCHinfoText(response);
            }
            else
            {
                LoginUIManager.loginUI.SetTheCH(response);
            }
        }
        else
        {
            LoginUIManager.loginUI.SetTheCHinfoText("NO DATA FOUND..!");
        }

        w.Dispose();

    }

    public void UpdateChallenge(string name, int mp, int gc, int c)
    {
        StartCoroutine(StartUpdateChallenge(name, mp, gc, c));
    }

    /// <summary>
    /// Form fields csb, cp, cg and cc carry the name and the three integers in order.
    /// </summary>
    IEnumerator StartUpdateChallenge(string name, int mp, int gc, int c)
    {
        WWWForm form = new WWWForm();
        form.AddField("csb", name);
        form.AddField("cp", mp);
        form.AddField("cg", gc);
        form.AddField("cc", c);
        UnityWebRequest w = UnityWebRequest.Post(challengeURL, form);
        yield return w.SendWebRequest();
        string response = w.downloadHandler.text;
        // Only a numeric reply without error text sets Networkmanager.nm.enteredRoomIndex;
        // otherwise it keeps its earlier value.
        if(!response.Contains("USER NOT FOUND") && !response.Contains("FAILED") && int.TryParse(response, out int index))
        {
            Networkmanager.nm.enteredRoomIndex = index;
        }
        w.Dispose();
    }
}
