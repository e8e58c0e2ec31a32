/*
 * Spawns the local player's networked piece set when the scene starts, choosing blue or yellow
 * from the seat index that Networkmanager stored on joining. For the yellow seat the board is
 * turned 180 degrees, its pieces, dice and label move to set positions, and the overlap arrays of
 * the home and home-zone nodes are exchanged between opposite colours. SetPos does the matching
 * placement for a blue set.
 */
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;

public class Playerhandler : MonoBehaviour
{
    [SerializeField] Transform board;

    /// <summary>
    /// Local positions for the four blue pieces, read by index 0 to 3, so at least four entries are
    /// needed.
    /// </summary>
    [SerializeField] Vector3[] blueGotiPoints;

    [SerializeField] Vector3 blue_networkDicePos, blue_youTextPos;




    /// <summary>
    /// Local positions for the four yellow pieces, read by index 0 to 3 in the same way.
    /// </summary>
    [SerializeField] Vector3[] yellowGotiPos;

  [SerializeField]  Vector3 yellow_netWorkDicePos,  yellow_youTextPos;

    /// <summary>
    /// Home and home-zone nodes of all four colours; CreatePlayer swaps their overlap arrays for
    /// the yellow seat.
    /// </summary>
    [SerializeField] Node blueHome;
    [SerializeField] Node blueHomeZone;
    [SerializeField] Node yellowHome;
    [SerializeField] Node yellowHomeZone;
    [SerializeField] Node redHome;
    [SerializeField] Node redHomeZone;
    [SerializeField] Node greenHome;
    [SerializeField] Node greenHomeZone;
    void Start()
    {
        CreatePlayer();
    }

    void CreatePlayer()
    {
        // Seat 1 (room creator) spawns blue and seat 2 yellow; any other value spawns nothing.
        int index = Networkmanager.nm.myIndex;

        if(index == 1)
        {

            // Removes any object already in the scene by that name before spawning a new networked
            // one.
            if(GameObject.Find("BluePlayer(Clone)") != null)
            {
                Destroy(GameObject.Find("BluePlayer(Clone)"));
            }
            PhotonNetwork.Instantiate("Players/BluePlayer", Vector3.zero, Quaternion.identity);

        }
        else if (index == 2)
        {

            if (GameObject.Find("YellowPlayer(Clone)") != null)
            {
                Destroy(GameObject.Find("YellowPlayer(Clone)"));
            }
            GameObject obj = PhotonNetwork.Instantiate("Players/YellowPlayer", Vector3.zero, Quaternion.identity);
            // Rotates the board 180 degrees about z on this client only; the piece positions below
            // are set to match.
            board.Rotate(0, 0, 180);


            // The first four children are the pieces; each gets its yellow position and then
            // records it through SetInitPos, so this order matters.
            for (int i = 0; i <= 3; i++)
            {
                obj.transform.GetChild(i).localPosition = yellowGotiPos[i];
                obj.transform.GetChild(i).gameObject.GetComponent<Goti>().SetInitPos();
            }
            obj.transform.Find("NetworkDice").localPosition = yellow_netWorkDicePos;
            obj.transform.Find("MyTextCnavas").localPosition = yellow_youTextPos;


            // After the rotation each corner sits where the opposite one was, so the overlap2 to
            // overlap8 arrays of opposite nodes are swapped, red with green and blue with yellow,
            // for home and home zone alike: 28 swaps in all.
            Transform[] t = redHome.overlap2_goitesTrans;
            redHome.overlap2_goitesTrans = greenHome.overlap2_goitesTrans;
            greenHome.overlap2_goitesTrans = t;

            t = redHome.overlap3_goitesTrans;
            redHome.overlap3_goitesTrans = greenHome.overlap3_goitesTrans;
            greenHome.overlap3_goitesTrans = t;

            t = redHome.overlap4_goitesTrans;
             redHome.overlap4_goitesTrans = greenHome.overlap4_goitesTrans;
             greenHome.overlap4_goitesTrans = t;


            t = redHome.overlap5_goitesTrans;
             redHome.overlap5_goitesTrans = greenHome.overlap5_goitesTrans;
             greenHome.overlap5_goitesTrans = t;

            t = redHome.overlap6_goitesTrans;
             redHome.overlap6_goitesTrans = greenHome.overlap6_goitesTrans;
             greenHome.overlap6_goitesTrans = t;

            t = redHome.overlap7_goitesTrans;
             redHome.overlap7_goitesTrans = greenHome.overlap7_goitesTrans;
             greenHome.overlap7_goitesTrans = t;


            t = redHome.overlap8_goitesTrans;
             redHome.overlap8_goitesTrans = greenHome.overlap8_goitesTrans;
             greenHome.overlap8_goitesTrans = t;

            t = redHomeZone.overlap2_goitesTrans;
             redHomeZone.overlap2_goitesTrans = greenHomeZone.overlap2_goitesTrans;
             greenHomeZone.overlap2_goitesTrans = t;


            t = redHomeZone.overlap3_goitesTrans;
             redHomeZone.overlap3_goitesTrans = greenHomeZone.overlap3_goitesTrans;
             greenHomeZone.overlap3_goitesTrans = t;


            t = redHomeZone.overlap4_goitesTrans;
             redHomeZone.overlap4_goitesTrans = greenHomeZone.overlap4_goitesTrans;
             greenHomeZone.overlap4_goitesTrans = t;

            t = redHomeZone.overlap5_goitesTrans;
             redHomeZone.overlap5_goitesTrans = greenHomeZone.overlap5_goitesTrans;
             greenHomeZone.overlap5_goitesTrans = t;


            t = redHomeZone.overlap6_goitesTrans;
             redHomeZone.overlap6_goitesTrans = greenHomeZone.overlap6_goitesTrans;
             greenHomeZone.overlap6_goitesTrans = t;


            t = redHomeZone.overlap7_goitesTrans;
             redHomeZone.overlap7_goitesTrans = greenHomeZone.overlap7_goitesTrans;
             greenHomeZone.overlap7_goitesTrans = t;

            t = redHomeZone.overlap8_goitesTrans;
             redHomeZone.overlap8_goitesTrans = greenHomeZone.overlap8_goitesTrans;
             greenHomeZone.overlap8_goitesTrans = t;


            // The same exchange for blue and yellow; only array references move, so running the
            // swaps twice would restore the first layout.
            t = blueHome.overlap2_goitesTrans;
             blueHome.overlap2_goitesTrans = yellowHome.overlap2_goitesTrans;
             yellowHome.overlap2_goitesTrans = t;

            t = blueHome.overlap3_goitesTrans;
             blueHome.overlap3_goitesTrans = yellowHome.overlap3_goitesTrans;
             yellowHome.overlap3_goitesTrans = t;

            t = blueHome.overlap4_goitesTrans;
             blueHome.overlap4_goitesTrans = yellowHome.overlap4_goitesTrans;
             yellowHome.overlap4_goitesTrans = t;


            t = blueHome.overlap5_goitesTrans;
             blueHome.overlap5_goitesTrans = yellowHome.overlap5_goitesTrans;
             yellowHome.overlap5_goitesTrans = t;

            t = blueHome.overlap6_goitesTrans;
             blueHome.overlap6_goitesTrans = yellowHome.overlap6_goitesTrans;
             yellowHome.overlap6_goitesTrans = t;

            t = blueHome.overlap7_goitesTrans;
             blueHome.overlap7_goitesTrans = yellowHome.overlap7_goitesTrans;
             yellowHome.overlap7_goitesTrans = t;


            t = blueHome.overlap8_goitesTrans;
             blueHome.overlap8_goitesTrans = yellowHome.overlap8_goitesTrans;
             yellowHome.overlap8_goitesTrans = t;

            t = blueHomeZone.overlap2_goitesTrans;
             blueHomeZone.overlap2_goitesTrans = yellowHomeZone.overlap2_goitesTrans;
             yellowHomeZone.overlap2_goitesTrans = t;


            t = blueHomeZone.overlap3_goitesTrans;
             blueHomeZone.overlap3_goitesTrans = yellowHomeZone.overlap3_goitesTrans;
             yellowHomeZone.overlap3_goitesTrans = t;


            t = blueHomeZone.overlap4_goitesTrans;
             blueHomeZone.overlap4_goitesTrans = yellowHomeZone.overlap4_goitesTrans;
             yellowHomeZone.overlap4_goitesTrans = t;

            t = blueHomeZone.overlap5_goitesTrans;
             blueHomeZone.overlap5_goitesTrans = yellowHomeZone.overlap5_goitesTrans;
             yellowHomeZone.overlap5_goitesTrans = t;


            t = blueHomeZone.overlap6_goitesTrans;
             blueHomeZone.overlap6_goitesTrans = yellowHomeZone.overlap6_goitesTrans;
             yellowHomeZone.overlap6_goitesTrans = t;


            t = blueHomeZone.overlap7_goitesTrans;
             blueHomeZone.overlap7_goitesTrans = yellowHomeZone.overlap7_goitesTrans;
             yellowHomeZone.overlap7_goitesTrans = t;

            t = blueHomeZone.overlap8_goitesTrans;
             blueHomeZone.overlap8_goitesTrans = yellowHomeZone.overlap8_goitesTrans;
             yellowHomeZone.overlap8_goitesTrans = t;



        }
    }

    /// <summary>
    /// Places the first four children of t at blueGotiPoints, records each as its initial position,
    /// and moves the dice and label; t needs children named NetworkDice and MyTextCnavas.
    /// </summary>
    public void SetPos(Transform t)
    {

        for(int i = 0; i <= 3; i++)
        {
            t.GetChild(i).localPosition = blueGotiPoints[i];
            t.GetChild(i).gameObject.GetComponent<Goti>().SetInitPos();
        }

        
            t.Find("NetworkDice").localPosition = blue_networkDicePos;
            t.Find("MyTextCnavas").localPosition = blue_youTextPos;


    }

 }
