/*
 * Lays out the pieces standing on a board square. Other code keeps playerON in step through
 * IncreasePlayer and DecreasePlayer and fills gotiesOn. Every frame on a safe square, Update
 * chooses a layout by playerON and moves each listed piece to the slot with the same index in that
 * layout. A single piece is centred on the square at a fixed small scale. Two to eight pieces take
 * their local scale and position from the matching overlapN_goitesTrans array.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;



public class Node : MonoBehaviour
{
    public bool safe;
    public int tag_dice;
    public Transform dice_trans;
    /// <summary>
    /// Count of pieces on the square, changed only through IncreasePlayer and DecreasePlayer. It
    /// chooses the layout while the loops run over gotiesOn.Count, so the two are expected to
    /// agree.
    /// </summary>
    private int playerON = 0;

    [SerializeField]
    public Transform[] overlap2_goitesTrans;
    [SerializeField]
    public Transform[] overlap3_goitesTrans;
    [SerializeField]
    public Transform[] overlap4_goitesTrans;
    [SerializeField]
    public Transform[] overlap5_goitesTrans;
    [SerializeField]
    public Transform[] overlap6_goitesTrans;
    [SerializeField]
    public Transform[] overlap7_goitesTrans;
    [SerializeField]
    public Transform[] overlap8_goitesTrans;

    public void IncreasePlayer()
    {
        playerON += 1;
    }

    public void DecreasePlayer()
    {
        playerON -= 1;
    }


    public void Update()
    {
        // Only safe squares rearrange pieces; on other squares pieces stay wherever they were put.
        if (safe == false) return;
        if(gotiesOn.Count <= 0) return;
        // A count of 0 or above 8 matches no branch and leaves the pieces untouched.
        if (playerON == 1)
        {
            // With one piece, only the first list entry is placed, at the square's world position
            // and a fixed quarter scale on x and y.
            if (gotiesOn[0] == null)  return; 
           
            gotiesOn[0].position = transform.position;
            gotiesOn[0].localScale = new Vector3(0.25f, 0.25f, 1f);

        }
        else if (playerON == 2)
        {
            for (int i = 0; i < gotiesOn.Count; i++)
            {
                if (gotiesOn[i] != null)
                {
                    // Values are copied as local scale and position, so they act in each piece's
                    // own parent space. Each layout array needs at least gotiesOn.Count entries or
                    // the index fails; for example, three pieces use overlap3 slots 0, 1 and 2.
                    gotiesOn[i].localScale = overlap2_goitesTrans[i].localScale;
                    gotiesOn[i].localPosition = overlap2_goitesTrans[i].localPosition;
                }
            }
        }
        else if (playerON == 3)
        {
            for (int i = 0; i < gotiesOn.Count; i++)
            {
                if (gotiesOn[i] != null)
                {
                    gotiesOn[i].localScale = overlap3_goitesTrans[i].localScale;
                    gotiesOn[i].localPosition = overlap3_goitesTrans[i].localPosition;
                }
            }

        }
        else if(playerON == 4)
        {
            for (int i = 0; i < gotiesOn.Count; i++)
            {
                if (gotiesOn[i] != null)
                {
                    gotiesOn[i].localScale = overlap4_goitesTrans[i].localScale;
                    gotiesOn[i].localPosition = overlap4_goitesTrans[i].localPosition;
                }
            }
        } else if (playerON == 5)
        {
            for (int i = 0; i < gotiesOn.Count; i++)
            {
                if (gotiesOn[i] != null)
                {
                    gotiesOn[i].localScale = overlap5_goitesTrans[i].localScale;
                    gotiesOn[i].localPosition = overlap5_goitesTrans[i].localPosition;
                }
            }
        } else if (playerON == 6)
        {
            for (int i = 0; i < gotiesOn.Count; i++)
            {
                if (gotiesOn[i] != null)
                {
                    gotiesOn[i].localScale = overlap6_goitesTrans[i].localScale;
                    gotiesOn[i].localPosition = overlap6_goitesTrans[i].localPosition;
                }
            }
        }
        else if (playerON == 7)
        {
            for (int i = 0; i < gotiesOn.Count; i++)
            {
                if (gotiesOn[i] != null)
                {
                    gotiesOn[i].localScale = overlap7_goitesTrans[i].localScale;
                    gotiesOn[i].localPosition = overlap7_goitesTrans[i].localPosition;
                }
            }
        }
        else if (playerON == 8)
        {
            for (int i = 0; i < gotiesOn.Count; i++)
            {
                if (gotiesOn[i] != null)
                {
                    gotiesOn[i].localScale = overlap8_goitesTrans[i].localScale;
                    gotiesOn[i].localPosition = overlap8_goitesTrans[i].localPosition;
                }
            }
        }
    }

    /// <summary>
    /// Same per-slot copy as the Update branches, with the layout array passed in, and with the
    /// same need for at least gotiesOn.Count entries.
    /// </summary>
    private void StartOvelapping(Transform[] f)
    {
        for (int i=0; i<gotiesOn.Count; i++)
        {
            if (gotiesOn[i] != null)
            {
                gotiesOn[i].localScale = f[i].localScale;
                gotiesOn[i].localPosition = f[i].localPosition;
            }
        }
    }

    // The players on the Node
    public List<Transform> gotiesOn = new List<Transform>();
}
