/*
 * Runs the lobby screens after login: it shows and hides the start options, player info, coin
 * history, password, challenge and custom coin panels, and keeps the player's picks for mode,
 * stake and goti challenge as integers. Requests go out to UserAPI.api, LoginManager.lm and
 * Networkmanager.nm, and results come back through public methods such as NewPasswordApiCallback,
 * SetTheCH, SetTheCHinfoText, SetCoinsText and ConnectedToTheLobby. Other scripts reach the single
 * instance through the static loginUI set in Awake. The username and currCoins fields must be
 * filled before ConnectedToTheLobby shows them, and CreateButton parses currCoins as an integer.
 */
using UnityEngine;
using TMPro;
using UnityEngine.Networking;
using UnityEngine.UI;

public class LoginUIManager : MonoBehaviour
{
    // ONLY FOR USER DASHBOARD PROTOTYPE
    [SerializeField] TextMeshProUGUI regionText;

    [SerializeField] TextMeshProUGUI infoText;
    // COINS USER COINS
    [SerializeField] TextMeshProUGUI currCoinsText;
    // USER NAME
    [SerializeField] TextMeshProUGUI usernameText;
    [SerializeField] TextMeshProUGUI ch_info_text;

    [SerializeField] Image muteButton;
    [SerializeField] Sprite unMuteSprite;
    [SerializeField] Sprite muteSprite;
    [SerializeField] GameObject player_2_Button;
    [SerializeField] GameObject[] coin_Buttons;
    [SerializeField] GameObject[] gotiChallengeButttons;
    [SerializeField] GameObject loginPanel;
    [SerializeField] GameObject userLobby;
    [SerializeField] GameObject startOptions;
    [SerializeField] GameObject changepasswordPanel;
    [SerializeField] GameObject playerInfoPanel;
    [SerializeField] GameObject coinHistoryPanel;
    [SerializeField] GameObject ch_list;
    [SerializeField] GameObject ch_listHolder;
    [SerializeField] GameObject ch_list_element;
    [SerializeField] GameObject challengeCreatePanel;
    [SerializeField] GameObject challengeJoinPanel;
    [SerializeField] GameObject customCoinsPanel;
    [SerializeField] TMP_InputField customCoinsText;
    [SerializeField] TMP_InputField newPasswordText;
    [SerializeField] TextMeshProUGUI customCoinsButtonText;

    [HideInInspector] public string username;
    [HideInInspector] public string currCoins;
    string newPassword;

    [HideInInspector] public Transform nmHolder;
    /// <summary>
    /// mp, c_index and gotiChallenge use 0 for "nothing selected" and otherwise hold 1-based button
    /// numbers; coins holds the stake, taken from GetCoin or from the custom coin panel.
    /// </summary>
    int coins,c_index,mp,gotiChallenge;
    public static LoginUIManager loginUI;
    // SINGLETON
    private void Awake()
    {
       // If more than one instance exists, loginUI refers to whichever one ran Awake last.
       loginUI = this; 
    }
    #region PUBLIC
    public void SetInfo(string s)
    {
        infoText.text = s;
    }
    // COINS TEXT
    public void SetCoinsText(string v)
    {
        currCoinsText.text = v;
    }
    // Room Create UI Refresh Due To Register
    public void RoomCreateFailed()
    {
        startOptions.SetActive(true);
        SetInfo("FAILED");
    }
    // OPEN INFO
    public void OpenUserInfoPanel()
    {
        // Close
        if(playerInfoPanel.activeInHierarchy)
        {
            playerInfoPanel.SetActive(false);
            startOptions.SetActive(true);
            return;
        }
        //Open
        startOptions.SetActive(false);
        challengeCreatePanel.SetActive(false);
        challengeJoinPanel.SetActive(false);
        playerInfoPanel.SetActive(true);
        // call API To Load Coins
        currCoinsText.text = "LOADING..!!";
        // The "LOADING..!!" text stays until SetCoinsText replaces it.
        UserAPI.api.LoadCoins(username);

    }
    public void Mute()
    {
        // Active
        if(AudioListener.volume == 0)
        {
            // ACTIVE
            AudioListener.volume = 1;
            muteButton.sprite = muteSprite;
            return;
        }
        AudioListener.volume = 0;
        muteButton.sprite = unMuteSprite;
    }

    // NEW PASSWORD

    public void OpenNewPassowrd()
    {
        // closed
        if(changepasswordPanel.activeInHierarchy)
        {
            changepasswordPanel.SetActive(false);
            return;
        }
        // INTERACTABLE
        changepasswordPanel.transform.GetChild(1).GetComponent<Button>().interactable = true;
        changepasswordPanel.transform.GetChild(2).GetComponent<Button>().interactable = true;
       

       
        // open
        changepasswordPanel.SetActive(true);
    }
    // SET PASSWORD
    public void SetNewPassword()
    {
        // Input that is empty or only whitespace is ignored; the trimmed text is kept in
        // newPassword so the callback stores exactly what was sent.
        if(newPasswordText.text.Trim().Length > 0)
        {
            SetInfo("Processing..!!");
            newPassword = newPasswordText.text.Trim();
            UserAPI.api.SetNewPassword(username,newPassword);
            // Both buttons stay disabled until NewPasswordApiCallback closes the panel on success
            // or re-enables them on failure, which blocks a second request while one is pending.
            changepasswordPanel.transform.GetChild(1).GetComponent<Button>().interactable = false;
            changepasswordPanel.transform.GetChild(2).GetComponent<Button>().interactable = false;
        }
    }
    // CALLBACK
    public void NewPasswordApiCallback(bool r)
    {
        if(r)
        {
            changepasswordPanel.SetActive(false);
            // Uses the same key that LogOut deletes.
            PlayerPrefs.SetString("password",newPassword);
            newPasswordText.text = "";
            SetInfo("New Password Set..!");
        }
        else
        {
            changepasswordPanel.transform.GetChild(1).GetComponent<Button>().interactable = true;
            changepasswordPanel.transform.GetChild(2).GetComponent<Button>().interactable = true;
            SetInfo("Error occured..!!");
        }
    }
    // COIN HISTORY
    public void OpenCH()
    {
        if(coinHistoryPanel.activeInHierarchy)
        {
            // previous opened
            startOptions.SetActive(true);
            ch_list.SetActive(false);
            coinHistoryPanel.SetActive(false);
        }
        else{
        ch_info_text.text = "loading..!!";
        playerInfoPanel.SetActive(false);
        ch_info_text.transform.parent.gameObject.SetActive(true);
        startOptions.SetActive(false);
        challengeCreatePanel.SetActive(false);
        challengeJoinPanel.SetActive(false);
        coinHistoryPanel.SetActive(true);
        UserAPI.api.GetCoinHistory(username);
        }
    }
    // SET ALL COIN HISTORY
    public void SetTheCH(string data)
    {
        // destroy first
        for(int i = 0; i < ch_listHolder.transform.childCount; i++)
        {
            // Destroy takes effect at the end of the frame, so childCount stays fixed during this
            // loop and every old row is removed, while the rows added below survive.
            Destroy(ch_listHolder.transform.GetChild(i).gameObject);
        }
        Debug.Log(data);
        // AMOUNT | TYPE | DATE & TIME
        string[] temp = data.Split('+');
        Debug.Log(temp);
        ch_info_text.transform.parent.gameObject.SetActive(false);
        Debug.Log(temp.Length);
        ch_list.SetActive(true);
        for(int j = 0; j < temp.Length; j++)
        {   
            if(temp[j].Length <= 0)
            {
                // An empty record stops the whole loop, so any records after it are not shown.
                return;// end
            }
            // get the detail
            string type = temp[j].Split(',')[0];
            string amount = temp[j].Split(',')[1];
            string date = temp[j].Split(',')[2];
            // prepare the prefab
            GameObject temp2 = Instantiate(ch_list_element);
            // Passing false keeps the prefab's local layout under the holder instead of preserving
            // its world position.
            temp2.transform.SetParent(ch_listHolder.transform,false);
            CoinsHistoryListElement eU = temp2.GetComponent<CoinsHistoryListElement>();
            // set
            eU.dateText.text = date;
            eU.typeText.text = type;
            eU.amountText.text = amount;
            
        }
    }
    // CALLBACK
    public void SetTheCHinfoText(string s)
    {
        ch_info_text.text = s;
    }

    // USER ON START OPTIOSN
    public void SetMP(int v)
    {
        // Choosing the current mode again clears it to 0, and any other value selects it. Only
        // player_2_Button is scaled, whichever value is passed.
        if(mp == v)
            {
                // remove
                mp = 0;
                player_2_Button.GetComponent<RectTransform>().localScale = new Vector3(1,1,1);
            }
            else
            {
                // set
                mp = v;
                player_2_Button.GetComponent<RectTransform>().localScale = new Vector3(1.2f,1.2f,1);
            }
    }
    public void SetC(int v)
    {
        // remove
        if(c_index == v)
        {
             c_index = 0;
             coins = 0;
            Debug.Log("REMOVE");
            coin_Buttons[v - 1].GetComponent<RectTransform>().localScale = new Vector3(1,1,1);
        }
        // replace
        else
        {
            // Switching presets shrinks the old button and clears the custom amount. For example,
            // with c_index 2, SetC(3) scales button 2 back to 1, resets the custom text to "+",
            // sets c_index to 3 and coins to 300.
            if(c_index != 0)
            {
                // previous exist
                customCoinsText.text = "";
                customCoinsButtonText.text = "+";
                coin_Buttons[c_index - 1].GetComponent<RectTransform>().localScale = new Vector3(1,1,1);
            }
            // set
            c_index = v;
            coins = GetCoin(c_index);
             coin_Buttons[v - 1].GetComponent<RectTransform>().localScale = new Vector3(1.2f,1.2f,1);
        }
    }

    // GET COIN
    private int GetCoin(int v)
    {
        // Maps 1 to 4 onto 100 to 400; any other value falls back to 100.
        if(v == 1)
        {
            return 100;
        }
        else if (v == 2)
       {
            return 200;
        }
        else if (v == 3) 
        {
            return 300;
        }
        else if (v == 4)
        {
            return 400;
        } else
        {
            return 100;
        }
    }
    // SET GOTI CHALLENGE
    public void SetGotiC(int v)
    {
        // remove
        if(gotiChallenge == v)
        {
            gotiChallenge = 0;
            gotiChallengeButttons[v - 1].GetComponent<RectTransform>().localScale = new Vector3(1,1,1);
        }
        // replace
        else
        {
            if(gotiChallenge != 0)
            {
            // previous exist
                gotiChallengeButttons[gotiChallenge - 1].GetComponent<RectTransform>().localScale = new Vector3(1,1,1);
            }
            // set
            gotiChallenge = v;
            gotiChallengeButttons[v - 1].GetComponent<RectTransform>().localScale = new Vector3(1.2f,1.2f,1);
        }
    }
    // SET CUSTOM COINS
    public void SetCustomCoinPanelButton()
    {
        // CONFIRM
        if(customCoinsPanel.activeInHierarchy)
        {
            int temp;
            // A failed parse leaves temp at 0, so invalid, zero or negative input keeps the panel open.
            int.TryParse(customCoinsText.text,out temp);
            if(temp <= 0)
            {
                return;
            }
            // current is active
            customCoinsPanel.SetActive(false);
            // The button label shows the typed amount. c_index is left as it was, so a later SetC
            // call with that same index clears coins to 0.
            customCoinsButtonText.text = customCoinsText.text;
            // Parses the same text that TryParse has already accepted as a positive number.
            coins = int.Parse(customCoinsText.text);
          
        }
        // ACTIVATE
        else{
        customCoinsPanel.SetActive(true);
        }
    }
    // CANCEL COIN PANEL
    public void CancelCoinsPanel()
    {
        // Only hides the panel; coins and the button label keep their previous values.
        customCoinsPanel.SetActive(false);
    }
    // LOGOUT
    public void LogOut()
    {
        // reset
        PlayerPrefs.DeleteKey("username");
        // Removes the saved credentials before logout starts, so they are gone however StartLogout
        // proceeds.
        PlayerPrefs.DeleteKey("password");

        // Logout
        LoginManager.lm.StartLogout();
    }

    // BACK TO START
    public void BackToStartOptions()
    {
        startOptions.SetActive(true);
        challengeJoinPanel.SetActive(false);
        challengeCreatePanel.SetActive(false);
    }

    #endregion
    #region USER LOBBY CALLBACKS

    public void ChallengeOptionButton()
    {
        startOptions.SetActive(false);
        challengeJoinPanel.SetActive(true);
    }

    #endregion
    #region USER_SIDE
    // CALLBACK
    public void ConnectedToTheLobby(string region)
    {
        // Copies region, currCoins and username into their labels and swaps the login panel for
        // the lobby with start options shown.
        regionText.text = region;
        // Activate Start Options
        startOptions.SetActive(true);
        loginPanel.SetActive(false);
        userLobby.SetActive(true);
        currCoinsText.text = currCoins;
        usernameText.text = username;
        
    }
    #endregion
    #region START OPTIONS

    public void CreateJoinChallengeButton(int i)
    {
        // Clears any earlier message when switching between create and join.
        infoText.text = "";

        if(i == 0)
        {
            // activate
            challengeCreatePanel.SetActive(true);
            challengeJoinPanel.SetActive(false);
        }
        else
        {
            // activate
            challengeCreatePanel.SetActive(false);
            challengeJoinPanel.SetActive(true);
        }
    }
    #region CREATE ROOM
    // CREATE ROOM BUTTON
    public void CreateButton()
    {
        // EMPTY
        if(mp == 0 || coins == 0 || gotiChallenge == 0)
        {
            SetInfo("Select MP and Coins and Goti");
            return;
        }
        // user has coins or not
        if(int.Parse(currCoins) < coins)
        {
            SetInfo("Not enough coins..!!");
            return;
        }
        SetInfo("Creating Room..!");
        // CREATE ROOM CALL BACK TO NETWORK MANAGER
        startOptions.SetActive(false);
        challengeCreatePanel.SetActive(false);
        Networkmanager.nm.CreateRoom(mp,coins,gotiChallenge);
    }
    // JOIN ROOM BUTTON
    // IS IN JOIN PANEL



    #endregion
    #endregion
}
