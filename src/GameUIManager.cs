/*
 * Drives the match's on-screen panels: win, loss, timeout exhaustion, chat, short messages and
 * quit confirmation. Other scripts reach it through the static ui reference set in Awake, so it
 * must have woken before they call in. An exhaustion call shows a notice for five seconds and then
 * moves to the loss or the win flow. The win flow shows an animation panel, works out the net
 * winnings and, a second later, sends the new coin total through UserAPI. The quit, chat and
 * end-of-match buttons forward to Networkmanager for exit status, chat messages and disconnecting.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Photon.Pun;
using Photon.Realtime;
using TMPro;

public class GameUIManager : MonoBehaviour
{
    [SerializeField]
    private Button exitButton;
    [SerializeField]
    private Button msgButton;
    [SerializeField]
    private GameObject wonAnimPanel;
    [SerializeField]
    private GameObject wonPanel;
    [SerializeField]
    private GameObject lossPanel;
    [SerializeField]
    private GameObject chatPanel;
    [SerializeField]
    private GameObject msgPanel;
    [SerializeField]
    private GameObject confirmQuitPanel;
    [SerializeField]
    public GameObject networkErrorIssuePanel;
    [SerializeField]
    public GameObject otherSideIssue;
    [SerializeField]
    public GameObject otherSideleft;
    [SerializeField]
    public GameObject otherSideexhaust;
    [SerializeField]
    public GameObject mySideexhaust;
    [SerializeField]
    private TextMeshProUGUI woncoinsText;
    [SerializeField]
    private TMP_InputField msg;

    /// <summary>
    /// Winner name stored by WonPanel and read later by WinDelay when it reports the coin update.
    /// </summary>
    string wonPlayerName = "";
    

    /// <summary>
    /// Single shared handle assigned in Awake; the last instance to wake overwrites it.
    /// </summary>
    public static GameUIManager ui;

    /// <summary>
    /// Match stake given to WonPanel, kept for the payout calculation.
    /// </summary>
    int wonCoinsHolder = 0;

    public void Awake()
    {
        ui = this;
       
    }

    private void Start()
    {
        // Stops the device screen from dimming while the match runs.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }


    /// <summary>
    /// Called when the local player has used up every automatic move; l_pt chooses which player
    /// object's nickname is read after the delay.
    /// </summary>
    public void IAmExhuast(int l_pt)
    {
        
        mySideexhaust.SetActive(true);
        StartCoroutine(DelayExhaust(l_pt));
    }
    IEnumerator DelayExhaust(int l_pt)
    {
        yield return new WaitForSeconds(5f);
        mySideexhaust.SetActive(false);
        string l_p = "";
        // 1 reads BluePlayer(Clone) and 2 reads YellowPlayer(Clone); any other value leaves the
        // name empty. The named clone must exist in the scene at that moment.
        if (l_pt == 1)
        {
            l_p = GameObject.Find("BluePlayer(Clone)").GetComponent<PhotonView>().Owner.NickName;

        } else if (l_pt == 2)
        {
            l_p = GameObject.Find("YellowPlayer(Clone)").GetComponent<PhotonView>().Owner.NickName;

        }

        LossPanel(l_p);
        StopCoroutine(DelayExhaust(0));
    }

    public void OtherSIdeExhuast(int c, string name, int r_id, int l_pt)
    {
        otherSideexhaust.SetActive(true);
        StartCoroutine(DelayOtherExhaust(c, name,r_id, l_pt));
    }

    IEnumerator DelayOtherExhaust(int c, string name, int r_id, int l_pt)
    {
        yield return new WaitForSeconds(5f);
        otherSideexhaust.SetActive(false);
        // Clearing gameStarted makes PlayerInt.Update return early, so turn timers and clicks stop
        // before the win flow starts.
        Networkmanager.nm.gameStarted = false;
        WonPanel(c, name, r_id, l_pt);
        StopCoroutine(DelayOtherExhaust(0,"",0, 0));
    }

    public void ShowMsg(string m)
    {
        // The text goes to the first TextMeshProUGUI found under msgPanel.
        msgPanel.GetComponentInChildren<TextMeshProUGUI>().text =  m;
        msgPanel.SetActive(true);
        // Each call starts its own four-second timer, so when messages overlap, the earliest timer
        // hides the panel even while a newer message is showing.
        StartCoroutine(MsgDelay());
    }

    IEnumerator MsgDelay()
    {
        yield return new WaitForSeconds(4f);
        msgPanel.SetActive(false);
        StopCoroutine(MsgDelay());
    }

    /// <summary>
    /// i is the dialog choice. 0 closes the dialog and sends exit status 0 after DisconnectButton
    /// sent 1, 1 disconnects, and any other value does nothing.
    /// </summary>
    public void QuitConfirm(int i)
    {
        if(i == 0)
        {
            confirmQuitPanel.SetActive(false);
            Networkmanager.nm.SendExitStatus(0);
            return;
        } else if( i == 1)
        {
            Networkmanager.nm.DisconnectPlayer(0);
        }
       
    }

    public void SendMsg()
    {
        // Empty input does nothing and leaves the chat panel open; a sent message clears the field
        // and closes the panel.
        if(msg.text.Length != 0)
        {
            Networkmanager.nm.SendMsg(msg.text);
            msg.text = "";
            chatPanel.SetActive(false);
        }
       
    }

    public void OpenCloseChatPanel()
    {
        if (chatPanel.activeInHierarchy)
        {
            chatPanel.SetActive(false);
        }
        else
        {
            chatPanel.SetActive(true);
        }
    }

    


    /// <summary>
    /// Hides the win panel, then opens the loss panel with the chat and exit buttons turned off.
    /// </summary>
    public void LossPanel(string winerName)
    {
        Debug.Log("I AM OPEN");
        wonPanel.SetActive(false);
        EnableLossPanel();
        
    }


    public void EnableLossPanel()
    {
        Debug.Log("I AM OPEN");
        // Turning off the Button components stops the chat and exit buttons from taking clicks
        // while the result is shown.
        msgButton.enabled = false;
        exitButton.enabled = false;
        lossPanel.SetActive(true);

        wonPanel.SetActive(false);
    }
    public void LossMenuButton()
    {
        lossPanel.SetActive(false);
        Networkmanager.nm.DisconnectPlayer(0);
    }

    public void EnableWonPanel()
    {
        wonPanel.SetActive(true);
    }
   
    // Called to show win animation panel
    public void WonPanel(int c, string name, int r_id, int l_pt)
    {
        // Clears the network and opponent issue panels so they don't cover the result. c is the
        // stake, name the winner, r_id the room index, and l_pt picks the loser's object in the
        // same way as DelayExhaust.
        networkErrorIssuePanel.SetActive(false);
        otherSideIssue.SetActive(false);
        otherSideleft.SetActive(false);
        wonPlayerName = name;
        msgButton.enabled = false;
        exitButton.enabled = false;
        wonAnimPanel.SetActive(true);
        wonCoinsHolder = c;

        // Keeps the stake minus 5 percent, and integer division rounds the cut down. c = 100 gives
        // a cut of 5 and 95 kept; c = 30 gives 150 / 100 = 1 and 29 kept.
        int dumbCalc = wonCoinsHolder * 5 / 100;
        int finalCalc = wonCoinsHolder - dumbCalc;
        string l_p = "";
        if (l_pt == 1)
        {
            l_p = GameObject.Find("BluePlayer(Clone)").GetComponent<PhotonView>().Owner.NickName;

        }
        else if (l_pt == 2)
        {
            l_p = GameObject.Find("YellowPlayer(Clone)").GetComponent<PhotonView>().Owner.NickName;

        }

       
        Debug.Log("LP: " + l_p);
        // Only wonAnimPanel opens here; wonPanel appears when EnableWonPanel is called.
        StartCoroutine(WinDelay(finalCalc, r_id, l_p));

    }

    IEnumerator WinDelay(int playerWonCoins, int id, string lp)
    {
        yield return new WaitForSeconds(1f);
        // The new total is the locally stored currCoins plus the net winnings; for example, 200
        // stored and 95 won sends 295.
        int value = PlayerPrefs.GetInt("currCoins") + playerWonCoins;
        woncoinsText.text = "WON " + playerWonCoins + "c";
        UserAPI.api.UpdatePlayerCoin(wonPlayerName, value, id, lp);
        StopCoroutine(WinDelay(0,0,""));
    }
    /// <summary>
    /// Opens the quit dialog and sends exit status 1 while the player decides.
    /// </summary>
    public void DisconnectButton()
    {
        confirmQuitPanel.SetActive(true);
        Networkmanager.nm.SendExitStatus(1);
    }

    /// <summary>
    /// Closes both result panels and disconnects.
    /// </summary>
    public void DoneButton()
    {
        wonPanel.SetActive(false);
        lossPanel.SetActive(false);

        Networkmanager.nm.DisconnectPlayer(0);
    }
}
