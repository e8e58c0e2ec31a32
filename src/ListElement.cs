/*
 * Represents one row in a room list. SetChallengeText fills the labels and remembers the room name
 * and coin amount, and Join disables the button and asks Networkmanager to join that room with
 * those coins.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ListElement : MonoBehaviour
{

    [SerializeField] private TextMeshProUGUI roomNameText;
    [SerializeField] private TextMeshProUGUI mpText;
    [SerializeField] private TextMeshProUGUI nGotiText;
    [SerializeField] private TextMeshProUGUI coinsText;
    [SerializeField] private Button joinButton;

    private int c;

    private string roomname = "";

    public string RoomName()
    {
        return roomname;
    }
    // Start is called before the first frame update
    void Start()
    {

    }

    public void SetChallengeText(string _roomName, string _name, string _mp, string _nGoti, string _c)
    {
        roomname = _roomName;
        roomNameText.text = _name;
        mpText.text = _mp;
        nGotiText.text = _nGoti;
        coinsText.text = _c;
        // int.Parse throws on non-integer text, which leaves c unchanged even though the labels
        // are already set.
        c = int.Parse(_c);
    }

    public void Join()
    {
        joinButton.interactable = false;
        Networkmanager.nm.JoinRoom(roomname, c);
    }

}
