/*
 * Logs a user in against a web API and, on success, enables the network manager object. Awake
 * hides that object and retries with credentials saved in PlayerPrefs; otherwise LoginButton takes
 * them from the input fields. Login posts the username, password and gameVersion, then branches on
 * the reply text. A reply containing "Found," carries the coin count, "New Update" opens the store
 * page, and any other reply is shown as an error. Saved credentials are cleared on failure or on
 * an update request.
 */
using System.Collections;
using System;
using UnityEngine;
using UnityEngine.Networking;
using TMPro;

public class LoginManager : MonoBehaviour
{
    private string url = "http://www.game-api.example/user_login.php";
    private string url_logout = "http://www.game-api.example/user_logout.php";
    [SerializeField] private Transform nm;
    [SerializeField] private TMP_InputField usernameIF;
    [SerializeField] private TMP_InputField passwordIF;
    [SerializeField] private GameObject loginPanel;

    private string u;
    private string p;
    [Header("GAME VERSION")]
    [SerializeField] private string gameVersion;

    public static LoginManager lm;

    private void Awake()
    {
        lm = this;
        nm.gameObject.SetActive(false);
        LoginProcess();

    }

    private void LoginProcess()
    {
        // Both saved keys must be non-empty; otherwise the login panel stays up for manual entry.
        if (PlayerPrefs.GetString("username").Length != 0 && PlayerPrefs.GetString("password").Length != 0)
        {
            loginPanel.SetActive(false);
            u = PlayerPrefs.GetString("username");
            p = PlayerPrefs.GetString("password");
            StartCoroutine(Login(u, p));
        }
        Debug.Log(PlayerPrefs.GetString("username"));
    }

    public void LoginButton()
    {
        u = usernameIF.text.ToString();
        p = passwordIF.text.ToString();
        
        if(u.Length > 0 && p.Length > 0 && tag.Length > 0)
        {
            loginPanel.SetActive(false);
            LoginUIManager.loginUI.SetInfo("CONNECTING");
            StartCoroutine(Login(u, p));
        }
    }
    IEnumerator Login(string u, string p)
    {
        WWWForm form = new WWWForm();
        form.AddField("username", u);
        form.AddField("password", p);
        form.AddField("version", gameVersion);
        UnityWebRequest w = UnityWebRequest.Post(url, form);
        yield return w.SendWebRequest();
        // Text after "Found, " must be an integer, because Suceed passes it to int.Parse.
        string response = w.downloadHandler.text;
        if (response.Contains("Found,"))
        {
            Suceed(response.Replace("Found, ", ""));
        }
        else if (response.Contains("New Update"))
        {
            UpdateYourGame();
        }
        else
        {
            Failed(response);
        }
        w.Dispose();
    }

    public void StartLogout()
    {
        StartCoroutine(Logout());
    }
    /// <summary>
    /// Disconnects through Networkmanager once the request finishes, whatever the reply, posting
    /// the u and p from the last login attempt.
    /// </summary>
    IEnumerator Logout()
    {
        WWWForm form = new WWWForm();
        form.AddField("username", u);
        form.AddField("password", p);
        UnityWebRequest w = UnityWebRequest.Post(url_logout, form);
        yield return w.SendWebRequest();
        Networkmanager.nm.DisconnectPlayer(0);
        w.Dispose();
    }

    private void Suceed(string c)
    {
        LoginUIManager.loginUI.SetInfo("Connecting with server...!");
        // Credentials are saved only when none are stored yet.
        if(PlayerPrefs.GetString("username").Length == 0 && PlayerPrefs.GetString("password").Length == 0)
        {
            PlayerPrefs.SetString("username", u);
            PlayerPrefs.SetString("password", p);
        }
        LoginUIManager.loginUI.username = u;
        LoginUIManager.loginUI.currCoins = c;
        PlayerPrefs.SetInt("currCoins", int.Parse(c));
        // Enables the network manager object last, after LoginUIManager has the username and
        // coins.
        nm.gameObject.SetActive(true);

    }

    private void UpdateYourGame()
    {
        LoginUIManager.loginUI.SetInfo("Update your game..!");
        PlayerPrefs.DeleteKey("username");
        PlayerPrefs.DeleteKey("password");
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.boardgame&hl=en");
        loginPanel.SetActive(true);
    }

    private void Failed(string r)
    {
        LoginUIManager.loginUI.SetInfo(r);
        PlayerPrefs.DeleteKey("username");
        PlayerPrefs.DeleteKey("password");
        loginPanel.SetActive(true);
    }
}
