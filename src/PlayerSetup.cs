/*
 * At start, the local player's object enables PlayerInt and shows its "you" marker. A remote
 * player's object hides the local dice and shows the network dice with the owner's nickname. Its
 * listed transforms are retagged notmine so PlayerInt's click handler ignores them. A remote
 * object with player_tag 1 is also passed to SetPos on the Playerhandler of the object named
 * PlayerHandler.
 */
using UnityEngine;
using TMPro;


using Photon.Pun;

public class PlayerSetup : MonoBehaviour
{
    [SerializeField]
    private PhotonView pv;
    
  
    [SerializeField]
    private Transform[] t;
    [SerializeField]
    private GameObject youText;
    public GameObject networkDice;
    public GameObject localDice;
    [SerializeField]
    private TextMeshProUGUI networknameText;


    


    // Start is called before the first frame update
    void Start()
    {
        pv = GetComponent<PhotonView>();
        if (pv.IsMine)
        {
            GetComponent<PlayerInt>().enabled = true;
            youText.SetActive(true);
        }
        else
        {
            
            Debug.Log(pv.name.ToString());
            if (GetComponent<PlayerInt>().player_tag == 1)
            {
                Debug.Log("LOL");
                GameObject.Find("PlayerHandler").GetComponent<Playerhandler>().SetPos(transform);

            }
            youText.SetActive(false);
            localDice.SetActive(false);
            networknameText.text = pv.Owner.NickName;
            networkDice.SetActive(true);

            // Setting them not mine!



            foreach (Transform transforms in t)
            {

                transforms.tag = "notmine"; 
            }


        }

    }

   

   

}
