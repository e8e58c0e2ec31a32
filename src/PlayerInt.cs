/*
 * Runs one player's turn: the pre-roll countdown, a dice roll with bias rules, a chosen or
 * automatic piece move, and the hand-off. Update counts down either the pre-roll timer
 * (turnCountDown) or the post-roll timer (playTunrLimit). When one runs out it spends one of five
 * automatic moves, and running out of those declares the loss through GameUIManager. A dice click
 * starts RollAnim, which ends in RollDice. RollDice then auto-moves a piece through StartAutoMove,
 * ends the turn through TurnOver, or lets the player click a highlighted piece. Moves go through
 * GameManager.MoveGoti and are mirrored with Networkmanager messages, and TurnDelay then grants a
 * bonus turn after a six or passes the turn.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Photon.Pun;
using UnityEngine.UI;
using TMPro;
using UnityEngine.SceneManagement;
using System;

public class PlayerInt : MonoBehaviourPunCallbacks
{

    [SerializeField]
    private int h;
    [SerializeField]
    private Vector3 dice_pos;

    /// <summary>
    /// rollDice allows a dice click, canOpen allows a move after a six, and canPlay allows a move
    /// after any roll. The click handler treats canOpen and canPlay the same way.
    /// </summary>
    private bool rollDice = true, canPlay = false, canOpen = false;
    [SerializeField]
    public int player_tag;
    [Header("Dice")]
    [SerializeField]
    private Sprite[] dice_no;
    [SerializeField]
    private SpriteRenderer dice_sprite;
    [SerializeField]
    private GameObject dice;
    [SerializeField]
    private TextMeshProUGUI timerText;
    [SerializeField]
    private TextMeshProUGUI autoMoveCountText;
    [SerializeField]
    private Image timerImage;
    [Header("GOTIE")]
    [SerializeField]
    private Goti[] goties;


    [Header("Sound")]
    [SerializeField]
    private AudioClip diceRollSound;
    AudioSource playerEffect;

    /// <summary>
    /// Timeouts left before the player loses. Each expiry of either timer spends one, and the new
    /// count is sent to the other side.
    /// </summary>
    private int limitAutoMove = 5;
    /// <summary>
    /// Pre-roll countdown flag; playTunrLimit below is the post-roll one, and both share
    /// turnCountDownLimit.
    /// </summary>
    [HideInInspector]
    public bool turnCountDown = false;
    public bool playTunrLimit = false;
    /// <summary>
    /// Time left for whichever timer is running. It falls by half of Time.deltaTime, so 15 lasts
    /// about 30 seconds and the 10 set after a roll lasts about 20.
    /// </summary>
    float turnCountDownLimit = 15f;
    /// <summary>
    /// Pieces on the home path, filled from outside this class; GotiHomeCheck reads it.
    /// </summary>
    public List<Goti> g_inhomezonePath = new List<Goti>();
    int playerinhome = 0;
    /// <summary>
    /// Last roll, 1 to 6, used by every move and sync call until the next roll.
    /// </summary>
    int d_output;
    /// <summary>
    /// Sixes in a row that earned a bonus turn. TurnDelay raises it, and it resets when the turn
    /// passes or a third six is replaced.
    /// </summary>
    private int dice_6_index = 0;
    private bool is6;
    /// <summary>
    /// Non-six rolls counted by RollDice; it resets when a six is forced or a six is replaced.
    /// </summary>
    private int no_6_occur = 0;
    /// <summary>
    /// Whether the last network check failed, so the reconnect step runs once per outage.
    /// </summary>
    bool conn = true;
    private void Awake()
    {
       playerEffect = GetComponent<AudioSource>();
        // Only player 1 starts with its pre-roll countdown armed.
        if (player_tag == 1)
        {
            turnCountDown = true;
        }

        // Polls connectivity every second, starting five seconds after Awake.
        InvokeRepeating("CheckNet", 5f, 1f);
        
    }

    private void CheckNet()
    {
      if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            GameUIManager.ui.networkErrorIssuePanel.SetActive(true);
            conn = false;
            return;
        } else
        {
            GameUIManager.ui.networkErrorIssuePanel.SetActive(false);

            // On the first good check after an outage, the flag is restored and the R preference
            // is set to 1, once per outage.
            if (conn == false)
            {
                conn = true;
                PlayerPrefs.SetInt("R", 1); 
            }

            
        }
    }


    void Update()
    {
        // Nothing is handled, including clicks, until Networkmanager marks the game started.
        if (Networkmanager.nm.gameStarted == false) return;

        // Post-roll timer: a roll happened and no piece has moved yet.
        if (playTunrLimit)
        {
            if (turnCountDownLimit <= 0f)
            {
                playTunrLimit = false;
                turnCountDownLimit = 15f;

                #region LimitAutoCheck


                // Each expiry spends one automatic move. Starting from 5, the fifth expiry reaches
                // 0 and ends the match as a loss for this player instead of moving.
                limitAutoMove--;

                autoMoveCountText.text = "Auto Move: " + limitAutoMove.ToString();
                Networkmanager.nm.SendAutoMove((byte)player_tag, (byte)limitAutoMove); // sycning is the main not to change it
              
                if (limitAutoMove <= 0)
                {
                    limitAutoMove = 0;

                    autoMoveCountText.text = "Auto Move: " + limitAutoMove.ToString();
                   

                    Networkmanager.nm.loss = true;
                    // LOssing condition
                    GameUIManager.ui.IAmExhuast(player_tag);


                    return;
                }
                

                #endregion







                // With exactly one piece opened and not home, the first piece that qualifies is
                // moved. A piece qualifies if it is on the main track, or if it is on the home
                // path while some home-path piece can still move. Because && binds before ||, each
                // side of the condition is checked on its own.
                if (AutoCheck() == 1)

                  {
                    byte l_id = 0;
                    Transform hit = null;
                    foreach (Goti ik in goties)
                    {
                        if (ik._active == true && ik._homePathZone == false && ik._isHOme == false || GotiHomeCheck() == false && ik._homePathZone == true && ik._isHOme == false)
                        {
                            hit = ik.transform;
                            l_id = (byte)ik._indexID;

                            rollDice = false;

                            break;
                        }

                    }


                    if (hit != null)
                    {
                        
                        rollDice = false;
                        canOpen = false;
                        canPlay = false;
                        StartCoroutine(StartAutoMove(hit, l_id));
                        return;
                    }

                } else if(AutoCheck() > 1)
                {

                    byte l_id = 0;
                    Transform hit = null;
                    foreach (Goti ik in goties)
                    {
                        if (ik._active == true && ik._homePathZone == false  && ik._isHOme == false || GotiHomeCheck() == false && ik._homePathZone == true && ik._isHOme == false)
                        {
                            // With several pieces out, a piece is skipped when
                            // GameManager.CheckTheGoti returns true for its location plus the
                            // roll.
                            if (GameManager.gm.CheckTheGoti(player_tag, ik._currLocation + d_output) == false)
                            {
                                hit = ik.transform;
                                l_id = (byte)ik._indexID;

                                rollDice = false;

                                break;
                            }
                        }

                    }


                    if (hit != null)
                    {

                        rollDice = false;
                        canOpen = false;
                        canPlay = false;
                        StartCoroutine(StartAutoMove(hit, l_id));
                        return;
                    }
                  

                } else if (AutoCheck() <= 0 )
                {
                    // With no piece out, the first unopened piece is moved out automatically.
                    byte l_id = 0;
                    Transform hit = null;
                    foreach (Goti ik in goties)
                    {
                        if (ik._active == false)
                        {
                            hit = ik.transform;
                            l_id = (byte)ik._indexID;
                            rollDice = false;
                            break;
                        }

                    }


                    // move
                    if (hit != null)
                    {

                        rollDice = false;
                        canOpen = false;
                        canPlay = false;
                        StartCoroutine(StartAutoMove(hit, l_id));
                        return;
                    }

                }
                // No movable piece was found, so the turn passes.
                TurnOver();
                return;
            }
            else
            {
                // The fill here is out of 10, matching the value set when the dice is clicked.
                turnCountDownLimit -= Time.deltaTime * 0.5f;
                timerImage.fillAmount = turnCountDownLimit / 10;
                timerText.text = string.Format("{0:#.00} %", turnCountDownLimit); 

            }


        }



        // Pre-roll timer: the player has not clicked the dice in time.
        if (turnCountDown && Networkmanager.nm.gameStarted == true)
        {
            if (turnCountDownLimit <= 0f)
            {
                rollDice = false;
                turnCountDown = false;
                turnCountDownLimit = 15f;

                #region LimitAutoCheck


                limitAutoMove--;

                autoMoveCountText.text = "Auto Move: " + limitAutoMove.ToString();
                Networkmanager.nm.SendAutoMove((byte)player_tag, (byte)limitAutoMove); // sycning is the main not to change it

                if (limitAutoMove <= 0)
                {
                    limitAutoMove = 0;

                    autoMoveCountText.text = "Auto Move: " + limitAutoMove.ToString();


                    Networkmanager.nm.loss = true;
                    // LOssing condition
                    GameUIManager.ui.IAmExhuast(player_tag);


                    return;
                }

                #endregion



                // Marks the roll as automatic, so RollDice also picks a piece on its own when
                // several could move.
                autoMoving = true;

                StartCoroutine(RollAnim());
                return;
            }
            else
            {
                turnCountDownLimit -= Time.deltaTime * 0.5f;
                // The fill here is out of 15, matching the reset value.
                timerImage.fillAmount = turnCountDownLimit / 15;
                timerText.text = string.Format("{0:#.00} %", turnCountDownLimit);
                Debug.Log(turnCountDownLimit); 

            }


        }





        // Pinned to the camera each frame so the dice keeps the same screen spot while the view
        // moves.
        dice.transform.localPosition = Camera.main.ViewportToWorldPoint(new Vector3(dice_pos.x, dice_pos.y, dice_pos.z));
        if (Input.GetMouseButtonDown(0))
        {
           
                // A zero-direction 2D raycast at the click point returns the collider under the
                // cursor.
                RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);


            if (hit.collider == null)
            {

                return;
            }

            // Only colliders tagged GOTI or DICE react. The transforms that PlayerSetup retags
            // notmine on remote players no longer match either tag.
            if (hit.collider.tag == "GOTI")
            {
                // Both flags are cleared before the move, so one roll moves one piece. The roll
                // and piece index are sent so the other client repeats the move.
                if (canOpen)
                {
                    canOpen = false;
                    canPlay = false;
                    
                    byte l_id = (byte)hit.transform.GetComponent<Goti>()._indexID;
                    GameManager.gm.MoveGoti(hit.transform, player_tag,d_output);
                    // Syncing-----

                    Networkmanager.nm.SendPlayerMovement((byte)player_tag, (byte)d_output, l_id);
                }
                else
                {
                    if (canPlay)
                    {
                        canPlay = false;
                        canOpen = false;
                       

                        byte l_id = (byte)hit.transform.GetComponent<Goti>()._indexID;
                        GameManager.gm.MoveGoti(hit.transform, player_tag, d_output);
                        // Syncing-----
                        Networkmanager.nm.SendPlayerMovement((byte)player_tag, (byte)d_output, l_id);


                    }



                }


            }
            else if (hit.collider.tag == "DICE")
            {
                // Clicking the dice swaps the 15 pre-roll timer for a 10 post-roll timer and marks
                // the roll as manual.
                if (rollDice)
                {
                    turnCountDown = false;
                    rollDice = false;
                    autoMoving = false;
                    playTunrLimit = true;
                    turnCountDownLimit = 10f;
                    StartCoroutine(RollAnim());
                   
                }

                
            }

        }
    }

    /// <summary>
    /// Called each time one of this player's pieces reaches home. Once the count meets
    /// Networkmanager.gotiChallenge, the owning client declares the win; before that, the owner
    /// gets another turn.
    /// </summary>
    public void PlayerInHome()
    {
        playerinhome++;
        if(playerinhome >= Networkmanager.nm.gotiChallenge)
        {
            // Only the owning client acts, so the win and the extra turn are raised once.
            if (GetComponent<PhotonView>().IsMine == false)
            {
              
                return;
            }
            Networkmanager.nm.won = true;
            

            // player_tag is flipped in place, 1 to 2 and 2 to 1. The flipped value makes WonPanel
            // read the other colour's player object for the loser's name.
            if (player_tag == 1)
            {
                player_tag = 2;
            }
            else if(player_tag == 2)
            {
                player_tag  = 1;
            }
            GameUIManager.ui.WonPanel(Networkmanager.nm.matchCoins, Networkmanager.nm.myName ,Networkmanager.nm.enteredRoomIndex, player_tag);
            Debug.Log(Networkmanager.nm.myName);
            Networkmanager.nm.SendIWonData(Networkmanager.nm.myName);


        }
        else
        {
            if (GetComponent<PhotonView>().IsMine == false)
            {
              
                return;
            }
            ReTurn();
        }
    }

    /// <summary>
    /// Reopens piece choice for the current roll, and also allows opening a piece when the roll is
    /// 6.
    /// </summary>
    public void WrongDice()
    {
        canPlay = true;
        if(d_output == 6)
        {
            canOpen = true;
        }

       
    }



    /// <summary>
    /// Shows 12 random faces 0.05 seconds apart, about 0.6 seconds, before the real roll; these
    /// faces are only for show.
    /// </summary>
    IEnumerator RollAnim()
    {
        playerEffect.PlayOneShot(diceRollSound);
        for (int i = 0; i < 12; i++)
        {
            dice_sprite.sprite = dice_no[UnityEngine.Random.Range(0, dice_no.Length)];

            yield return new WaitForSeconds(0.05f);

        }

       

       
        RollDice();
        StopCoroutine(RollAnim());
    }


    /// <summary>
    /// Counts pieces that are active in the hierarchy and off the home path; TurnDelay uses it to
    /// decide on a bonus turn after a six.
    /// </summary>
    public int ActiveOnes()
    {

        int count = 0;

        foreach (Goti g in goties)
        {
            if (g.gameObject.activeInHierarchy && g._homePathZone == false)
            {
                count++;
            }
        }


        return count;
    }


    /// <summary>
    /// Counts pieces that are opened and not yet home; the count drives the automatic choices in
    /// Update and RollDice.
    /// </summary>
    int AutoCheck()
    {

        int count = 0;

        foreach (Goti g in goties)
        {
            if (g._active == true && g._isHOme == false)
            {
                count++;
            }
        }


        return count;
    }

    /// <summary>
    /// A short pause lets the rolled face show; the move is then made and sent like a clicked one.
    /// </summary>
    IEnumerator StartAutoMove(Transform hit, byte i)
    {
       
        yield return new WaitForSeconds(0.2f);
        GameManager.gm.MoveGoti(hit, player_tag, d_output);
        Networkmanager.nm.SendPlayerMovement((byte)player_tag, (byte)d_output, i);

        StopCoroutine(StartAutoMove(null,0));
    }




    bool autoMoving = false;

    void RollDice()
    {
        // Random.Range with int arguments excludes the upper bound, so this gives 1 to 6.
        d_output = UnityEngine.Random.Range(1, 7);
        // After six non-six rolls in a row the counter reaches 6, so the seventh non-six becomes a
        // 6 and the counter resets. A natural 6 leaves the counter unchanged.
        if(d_output != 6)
        {
            if (no_6_occur > 5)
            {
                no_6_occur = 0;
                d_output = 6;
            } else
            {
                no_6_occur++;
            }
        }

       
        // dice_6_index is 2 after two bonus sixes, so a third six is replaced by 1 to 5 and both
        // counters reset.
        if(d_output == 6 && dice_6_index >= 2)
        {
            dice_6_index = 0;
            no_6_occur = 0;
            d_output = UnityEngine.Random.Range(1, 6);
        }
        
        // dice_no must hold faces 1 to 6 at indexes 0 to 5.
        ChangeDice();

        if(d_output == 6)
        {
            // A six with no piece out opens the first unopened piece automatically.
            if(AutoCheck() <= 0 || AutoCheck() <=0 && autoMoving == true)
            {
                byte l_id = 0;
                Transform hit = null;
                foreach(Goti i in goties)
                {
                    if(i._active == false)
                    {
                        hit = i.transform;
                        l_id = (byte)i._indexID;
                        rollDice = false;
                        break;
                    }

                }

                // move
                if(hit != null)
                {
                   
                        rollDice = false;
                        canOpen = false;
                        canPlay = false;
                        StartCoroutine(StartAutoMove(hit, l_id));
                    return;
                }

            } else if (AutoCheck() >= 1 && autoMoving == true)
            {
                // On an automatic roll with pieces out, the first qualifying piece that
                // CheckTheGoti does not reject is moved. autoMoving is cleared so the next roll
                // counts as manual.
                autoMoving = false;
                byte l_id = 0;
                Transform hit = null;
                foreach (Goti i in goties)
                {
                    if (i._active == true && i._homePathZone == false && i._isHOme == false || GotiHomeCheck() == false && i._homePathZone == true && i._isHOme == false)
                    {
                        if(GameManager.gm.CheckTheGoti(player_tag, i._currLocation + d_output) == false)
                        {
                            hit = i.transform;
                            l_id = (byte)i._indexID;
                           rollDice = false;
                            break;
                        }
                    }

                }

                if(hit != null)
                {
                    
                        rollDice = false;
                        StartCoroutine(StartAutoMove(hit, l_id));


                    return;
                }




            }
                // Turn modification
                if (GotiHomeCheck() && SkipCondiFor6())
            {
                // Reached when no home-path piece can use this six and no piece off the home path
                // is active in the hierarchy; the roll is shown remotely and the turn passes.
                Debug.Log("Teri maa ki ");
                Networkmanager.nm.DiceRollSync((byte)d_output, (byte)player_tag);
                TurnOver();
                return;

            }
            

            // Otherwise the player chooses. On a six every piece is highlighted, because HighLight
            // marks all pieces when passed false.
            canOpen = true;
           canPlay = true;
            HighLight(false);

            rollDice = false;

            return;
        }
       


        // With a single piece out, it moves without waiting for a click, whether the roll was
        // automatic or not.
        if(AutoCheck() == 1)
        {
            byte l_id = 0;
            Transform hit = null;
            foreach (Goti i in goties)
            {
                if (i._active == true && i._homePathZone == false && i._isHOme == false || GotiHomeCheck() == false && i._homePathZone == true && i._isHOme == false)
                {
                    hit = i.transform;
                    l_id = (byte)i._indexID;
                    rollDice = false;
                    break;
                }

            }

            if (hit != null)
            {
               
                rollDice = false;
                StartCoroutine(StartAutoMove(hit, l_id));
                return;
            }

        }else if(AutoCheck() > 1 && autoMoving == true)
        {
            // On an automatic roll with several pieces out, the same rule as in Update picks the
            // piece.
            autoMoving = false;
            byte l_id = 0;
            Transform hit = null;
            foreach (Goti i in goties)
            {
                if (i._active == true && i._homePathZone == false && i._isHOme == false || GotiHomeCheck() == false && i._homePathZone == true && i._isHOme == false)
                {
                    if (GameManager.gm.CheckTheGoti(player_tag, i._currLocation + d_output) == false)
                    {
                        hit = i.transform;
                        l_id = (byte)i._indexID;
                        rollDice = false;
                        break;
                    }
                }

            }

            if (hit != null)
            {
               
                    rollDice = false;
                    StartCoroutine(StartAutoMove(hit, l_id));


                return;
            }




        }

        

       


       

        if ((GotiHomeCheck() && SkipCondi()))
        {
            // Reached when no home-path piece fits the roll and no visible opened piece is on the
            // main track.
            Debug.Log("Teri papa ki ");
            Networkmanager.nm.DiceRollSync((byte)d_output, (byte)player_tag);
            TurnOver();
            return;
        }
          
        


       if(CheckIfActive(goties) == false)
        {
            // With no opened piece left off home, the turn ends after DiceRollSync shows the roll
            // to the other side.
            Debug.Log("NO ACTIVE");
            Networkmanager.nm.DiceRollSync((byte)d_output, (byte)player_tag);
            TurnOver();
            return;
        }

       
        rollDice = false;
       
        canPlay = true;
        canOpen = false;
        
        
       
        // For a normal roll, only opened pieces get the highlight marker.
        HighLight(true);
       

        
    }

    /// <summary>
    /// Returns false if any home-path piece not yet home can advance by the roll without passing 5.
    /// For example, location 3 with a roll of 2 reaches 5 and returns false; with a roll of 3 it
    /// reaches 6 and that piece does not count.
    /// </summary>
    bool GotiHomeCheck()
    {
        for(int i = 0; i < g_inhomezonePath.Count; i++)
        {
            if (g_inhomezonePath[i]._currLocation + d_output <= 5 && g_inhomezonePath[i]._isHOme == false)
            {
                Debug.Log("SEX: " + g_inhomezonePath[i]._currLocation +d_output);
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// True when no piece is visible, opened and on the main track at once.
    /// </summary>
    bool SkipCondi()
    {
        
        foreach (Goti g in goties)
        {
            if (g.gameObject.activeInHierarchy && g._active == true && g._homePathZone == false)
            {
                Debug.Log("YO BABES");
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// True when every piece off the home path is inactive in the hierarchy. Unlike SkipCondi,
    /// _active is not checked, so any visible piece off the home path keeps the turn, opened or
    /// not.
    /// </summary>
    bool SkipCondiFor6()
    {
        foreach (Goti g in goties)
        {
            if(g._homePathZone == false)
            {
                if (g.gameObject.activeInHierarchy) { return false; }
            }
        }

        return true;
    }

    /// <summary>
    /// Returns the first opened piece on the home path, or null if there is none.
    /// </summary>
    Transform ActiveTrans()
    {
       foreach (Goti g in goties)
        {
            if (g._active && g._homePathZone == true)
            {
              return g.transform;
            }
        }

        return null;
    }

    /// <summary>
    /// After a 0.7 second pause, allows rolling again, hides the dice, and then grants a bonus turn
    /// or passes the turn.
    /// </summary>
    IEnumerator TurnDelay()
    {
        yield return new WaitForSeconds(0.7f);

        rollDice = true;
  
        dice_sprite.transform.parent.gameObject.SetActive(false);




        // A six with at least one piece out gives a bonus turn: the six counter rises and
        // MyTurnOnly shows the dice again. Otherwise, if this component is enabled, the counter
        // resets and SendPlayerTurn passes the turn.
        if (d_output == 6 && ActiveOnes() >= 1)
        {
            dice_6_index++;
            StartCoroutine(MyTurnOnly());
            StopCoroutine(TurnDelay());
        }
        else if (enabled)
        {
            dice_6_index = 0;
            Networkmanager.nm.SendPlayerTurn((byte)player_tag);
        }
        StopCoroutine(TurnDelay());
    }

    /// <summary>
    /// Starts a fresh turn for this player: dice clicks are allowed, the pre-roll countdown is
    /// armed, highlights are cleared, and the dice reappears after 0.3 seconds.
    /// </summary>
    public void ReTurn()
    {
       
        rollDice = true;

        turnCountDown = true;
        dice_sprite.transform.parent.gameObject.SetActive(false);
        foreach (Goti g in goties)
        {
            // Each piece's second child (index 1) holds the highlight sprite.
            g.transform.GetChild(1).GetComponent<SpriteRenderer>().enabled = false;
        }
        StartCoroutine(MyTurnOnly());

    }

    IEnumerator MyTurnOnly()
    {
        yield return new WaitForSeconds(0.3f);
        dice_sprite.transform.parent.gameObject.SetActive(true);

        StopCoroutine(MyTurnOnly());
    }

    void ChangeDice()
    {
        dice_sprite.sprite = dice_no[d_output-1];
    }

    /// <summary>
    /// True if any piece is opened and not yet home.
    /// </summary>
    bool CheckIfActive(Goti[] items)
    {
      foreach (Goti g in items)
        {
            if (g._active == true && g._isHOme == false )
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Passing true marks only opened pieces; passing false marks every piece. Markers are only
    /// switched on here, and TurnOver and ReTurn switch them off.
    /// </summary>
    void HighLight(bool active)
    {
        foreach (Goti g in goties)
        {
            if (active)
            {
                if (g._active)
                {
                    g.transform.GetChild(1).GetComponent<SpriteRenderer>().enabled = true;

                }
            }
            else
            {
                g.transform.GetChild(1).GetComponent<SpriteRenderer>().enabled = true;

            }
        }
    }

    /// <summary>
    /// Ends the turn: stops the post-roll timer, resets the shared time to 15, clears the
    /// highlights and hands off to TurnDelay.
    /// </summary>
    public void TurnOver()
    {
        playTunrLimit = false;
        turnCountDownLimit = 15f;
        foreach (Goti g in goties)
        {
            g.transform.GetChild(1).GetComponent<SpriteRenderer>().enabled = false;
        }


      
            StartCoroutine(TurnDelay());

    }


    
}
