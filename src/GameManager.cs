/*
 * Moves game pieces for player numbers 1 and 2. MoveGoti turns a dice roll into a target on the
 * main track or on a colour home path, and Update then eases the piece there frame by frame. Each
 * main-track Node records the player holding it in tag_dice (0 when empty) and the holding
 * transform, and safe nodes also keep a list of stacked pieces. MoveGoti clears the node being
 * left, and CheckGotiCut claims, stacks on or cuts at the node reached. Player 1 maps to
 * BluePlayer(Clone) and player 2 to YellowPlayer(Clone). Their PlayerInt gets TurnOver, ReTurn,
 * WrongDice or PlayerInHome, and a MoveGoti call made before the previous animation ends retargets
 * the shared fields.
 */
using UnityEngine;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Main track nodes, indexed by Goti._currLocation while the piece is off its home path. Each
    /// entry needs a Node component.
    /// </summary>
    [SerializeField] private Transform[] points;
    /// <summary>
    /// Blue home-path points. The last entry is the final home square and is reached only on an
    /// exact count.
    /// </summary>
    [SerializeField] public Transform[] blueHomePoints;
    /// <summary>
    /// Yellow counterpart of blueHomePoints, used when pt is 2.
    /// </summary>
    [SerializeField] public Transform[] yellowHomePoints;
    private AudioSource playerEffect;
    [SerializeField] private AudioClip goit_cutSound;
    [SerializeField] private AudioClip goti_openSound;
    [SerializeField] private AudioClip goti_homeSound;
    [SerializeField] private AudioClip goti_moveSound;
    /// <summary>
    /// Set by MoveGoti to start the main-track animation and cleared in CheckGotiCut once the piece
    /// lands.
    /// </summary>
    [HideInInspector]
    public bool move;
    /// <summary>
    /// Drives the home-path animation in Update and is cleared when the piece reaches
    /// newHomePathPos.
    /// </summary>
    private bool moveHome;
    /// <summary>
    /// True while a cut piece slides back to its start position.
    /// </summary>
    [HideInInspector]
    public bool initTheGoti;
    /// <summary>
    /// The piece being moved, shared by MoveGoti, Update and CheckGotiCut.
    /// </summary>
    private Transform g;
    private int newPos;
    private int newHomePathPos;
    /// <summary>
    /// Home-path index before the roll, restored when the roll overshoots the path.
    /// </summary>
    private int prevHomePathPos;
    private Goti goti;
    /// <summary>
    /// Mover's player number (1 blue, 2 yellow), also written into Node.tag_dice.
    /// </summary>
    private int pt;
    private Transform cutGoti;
    private Vector3 cutGotiInitPos;


    /// <summary>
    /// Assigned in Awake, so the last instance to wake is the one reachable here.
    /// </summary>
    public static GameManager gm;

    private void Awake()
    {
        gm = this;
        playerEffect = GetComponent<AudioSource>();
    }
    private void Update()
    {
        // Each Lerp covers 30% of the remaining distance per frame. Unity's Vector3 equality is
        // approximate, so the equality check eventually succeeds.
        if (initTheGoti)
        {
            cutGoti.position = Vector3.Lerp(cutGoti.position, cutGotiInitPos, .3f);
            if(cutGoti.position == cutGotiInitPos)
            {
                // Resets the cut piece so that it needs a 6 to reopen and counts from location 0
                // again.
                cutGoti.GetComponent<Goti>()._active = false;
                cutGoti.GetComponent<Goti>()._homePathZone = false;
                cutGoti.GetComponent<Goti>()._homezone = false;
                cutGoti.GetComponent<Goti>()._currLocation = 0;
                initTheGoti = false;
            }
        }

        if (moveHome)
        {

            // These flags are reapplied every frame during the home-path trip, so later MoveGoti
            // calls for this piece take the home-path branch.
            goti._homePathZone = true;
            goti._homezone = false;
            if (pt == 1)
            {
                g.position = Vector3.Lerp(g.position, blueHomePoints[newHomePathPos].position, 0.3f);
                if (g.position == blueHomePoints[newHomePathPos].position)
                {
                    moveHome = false;
                    g.transform.GetChild(1).GetComponent<SpriteRenderer>().enabled = false;
                    // Reaching the last home point finishes the piece: it leaves g_inhomezonePath,
                    // is marked home and deactivated, and no TurnOver is called from here.
                    if (newHomePathPos == blueHomePoints.Length - 1)
                    {
                        playerEffect.PlayOneShot(goti_homeSound);
                        GameObject.Find("BluePlayer(Clone)").GetComponent<PlayerInt>().g_inhomezonePath.Remove(g.GetComponent<Goti>());
                        GameObject.Find("BluePlayer(Clone)").GetComponent<PlayerInt>().PlayerInHome();
                        g.GetComponent<Goti>()._isHOme = true;
                        g.gameObject.SetActive(false);
                        return;
                    }
                    else
                    {
                        // This guard keeps the piece listed only once across several home-path
                        // moves.
                        if (!GameObject.Find("BluePlayer(Clone)").GetComponent<PlayerInt>().g_inhomezonePath.Contains(g.GetComponent<Goti>()))
                        {
                            GameObject.Find("BluePlayer(Clone)").GetComponent<PlayerInt>().g_inhomezonePath.Add(g.GetComponent<Goti>());
                        }
                        GameObject.Find("BluePlayer(Clone)").GetComponent<PlayerInt>().TurnOver();
                    }
                }
            }
            else if (pt == 2)
            {
                g.position = Vector3.Lerp(g.position, yellowHomePoints[newHomePathPos].position, 0.3f);
                if (g.position == yellowHomePoints[newHomePathPos].position)
                {
                    moveHome = false;
                    g.transform.GetChild(1).GetComponent<SpriteRenderer>().enabled = false;
                    if (newHomePathPos == yellowHomePoints.Length - 1)
                    {
                        playerEffect.PlayOneShot(goti_homeSound);
                        GameObject.Find("YellowPlayer(Clone)").GetComponent<PlayerInt>().g_inhomezonePath.Remove(g.GetComponent<Goti>());
                        GameObject.Find("YellowPlayer(Clone)").GetComponent<PlayerInt>().PlayerInHome();
                        g.GetComponent<Goti>()._isHOme = true;
                        g.gameObject.SetActive(false);
                        return;
                    }
                    else
                    {
                        if (!GameObject.Find("YellowPlayer(Clone)").GetComponent<PlayerInt>().g_inhomezonePath.Contains(g.GetComponent<Goti>()))
                        {
                            GameObject.Find("YellowPlayer(Clone)").GetComponent<PlayerInt>().g_inhomezonePath.Add(g.GetComponent<Goti>());
                        }
                        GameObject.Find("YellowPlayer(Clone)").GetComponent<PlayerInt>().TurnOver();
                    }
                }
            }
        }

        if (move)
        {
            g.position = Vector3.Lerp(g.position, points[newPos].position, 0.3f);
            // On arrival, CheckGotiCut resolves the node and ends the turn.
            if (g.position == points[newPos].position)
            {
                g.transform.GetChild(1).GetComponent<SpriteRenderer>().enabled = false;
                CheckGotiCut();
            }
        }

    }

    /// <summary>
    /// Resolves the node at newPos after landing. An empty node (tag_dice 0) is claimed, an
    /// opponent on a non-safe node is cut and the mover may roll again through ReTurn, and a safe
    /// node stacks the piece in gotiesOn. The cut path is the only one that returns without calling
    /// TurnOver.
    /// </summary>
    private void CheckGotiCut()
    {
        int tD = points[newPos].GetComponent<Node>().tag_dice;
        bool safe = points[newPos].GetComponent<Node>().safe;
        if (tD == 0)
        {
            points[newPos].GetComponent<Node>().tag_dice = pt;
            points[newPos].GetComponent<Node>().IncreasePlayer();
            points[newPos].GetComponent<Node>().dice_trans = g;
            points[newPos].GetComponent<Node>().gotiesOn.Add(g);
        }
        else
        {
            // The cut opponent is identified to Networkmanager by its _indexID and its owner's
            // player_tag, then the node is handed to the mover.
            if (tD != pt && !safe)
            {
                Vector3 initPos = points[newPos].GetComponent<Node>().dice_trans.GetComponent<Goti>()._initPos;
                Networkmanager.nm.SendCutGotiData(points[newPos].GetComponent<Node>().dice_trans.GetComponent<Goti>()._indexID, points[newPos].GetComponent<Node>().dice_trans.parent.GetComponent<PlayerInt>().player_tag);
                points[newPos].GetComponent<Node>().tag_dice = pt;
                points[newPos].GetComponent<Node>().dice_trans = g;
                playerEffect.PlayOneShot(goit_cutSound);
                move = false;
                if (pt == 1)
                {
                    Debug.Log("LASDASDASD");
                    if (GameObject.Find("BluePlayer(Clone)").GetComponent<PlayerInt>().enabled)
                    {
                        GameObject.Find("BluePlayer(Clone)").GetComponent<PlayerInt>().ReTurn();
                    }
                }

                else if (pt == 2)
                {
                    if (GameObject.Find("YellowPlayer(Clone)").GetComponent<PlayerInt>().enabled)
                    {
                        GameObject.Find("YellowPlayer(Clone)").GetComponent<PlayerInt>().ReTurn();
                    }
                }
                return;

            }
            else if (safe)
            {
                points[newPos].GetComponent<Node>().IncreasePlayer();
                points[newPos].GetComponent<Node>().gotiesOn.Add(g);
            }
        }
        // Reached after claiming or stacking. A non-safe target already held by the same player is
        // rejected earlier in MoveGoti.
        move = false;
        if (pt == 1)
        {
            GameObject.Find("BluePlayer(Clone)").GetComponent<PlayerInt>().TurnOver();
        }
        else if (pt == 2)
        {
            GameObject.Find("YellowPlayer(Clone)").GetComponent<PlayerInt>().TurnOver();
        }

    }

    /// <summary>
    /// Starts the return of a cut piece: Update eases it to _initPos and then resets its Goti
    /// state. Only one cut piece is tracked at a time.
    /// </summary>
    public void MoveGotiToInit(Transform t)
    {
        initTheGoti = true;
        cutGoti = t;
        cutGotiInitPos = t.GetComponent<Goti>()._initPos;
    }


    /// <summary>
    /// Turns a roll of addPosition for piece _g of player _pt into a target and starts the matching
    /// animation, or reports WrongDice. Order matters: the old node is cleared and _currLocation is
    /// advanced first, and the home-path, wrap and blocking checks that follow may roll it back.
    /// </summary>
    public void MoveGoti(Transform _g, int _pt, int addPosition)
    {
        goti = _g.GetComponent<Goti>();
        g = _g;
        g.localScale = new Vector3(0.25f, 0.25f, 1);
        if (!goti) return;
        pt = _pt;
        if (goti._active)
        {
            playerEffect.PlayOneShot(goti_moveSound);
            if (!goti._homePathZone)
            {
                // When leaving a node, only safe nodes update gotiesOn and the count, but tag_dice
                // and dice_trans are cleared in every case.
                if (points[goti._currLocation].GetComponent<Node>().safe)
                {
                    points[goti._currLocation].GetComponent<Node>().gotiesOn.Remove(g);
                    points[goti._currLocation].GetComponent<Node>().DecreasePlayer();
                }
                points[goti._currLocation].GetComponent<Node>().tag_dice = 0;
                points[goti._currLocation].GetComponent<Node>().dice_trans = null;
                goti._prevLocation = goti._currLocation;
                // Advances _currLocation in place; the wrap further down brings it back into the
                // array range.
                newPos = goti._currLocation += addPosition;
                // Landing between _homezoneLoc and _homezoneEndLoc marks the piece as near its
                // home path.
                if (newPos >= goti._homezoneLoc && newPos <= goti._homezoneEndLoc && !goti._homezone)
                {
                    goti._homezone = true;
                }
            }
            else if (goti._homePathZone)
            {
                // On the home path, _currLocation indexes the colour's home points, not points.
                prevHomePathPos = goti._currLocation;
                newHomePathPos = goti._currLocation += addPosition;
            }

        }
        else
        {
            // An inactive piece opens only on a 6, and any other roll is refused.
            if (!goti._active && addPosition != 6)
            {
                if (pt == 1)
                {
                    GameObject.Find("BluePlayer(Clone)").GetComponent<PlayerInt>().WrongDice();
                }
                else if (pt == 2)
                {
                    GameObject.Find("YellowPlayer(Clone)").GetComponent<PlayerInt>().WrongDice();
                }
                return;
            }
            else if (!goti._active && addPosition == 6)
            {
                goti._active = true;
                playerEffect.PlayOneShot(goti_openSound);
                // A 6 puts the piece on _startLocation and uses up the whole roll.
                newPos = goti._startLocation;
                goti._currLocation = newPos;
            }
        }

        if (goti._homePathZone)
        {
            if (pt == 1)
            {
                // On an overshoot, the previous index is restored, _nExtendedforHome is set and
                // the roll is refused. Example with 6 home points: at index 3, a roll of 4 gives
                // 7, which is not below 6.
                if (newHomePathPos >= blueHomePoints.Length)
                {
                    Debug.Log("PATH HOME: " + newHomePathPos);
                    newHomePathPos = prevHomePathPos;
                    goti._nExtendedforHome = true;
                    goti._currLocation = newHomePathPos;
                    Debug.Log("NO NODE FOUND " + newHomePathPos);
                    GameObject.Find("BluePlayer(Clone)").GetComponent<PlayerInt>().WrongDice();
                }
                else
                {
                    goti._currLocation = newHomePathPos;
                    moveHome = true;
                }
            }
            else if (pt == 2)
            {
                if (newHomePathPos >= yellowHomePoints.Length)
                {
                    newHomePathPos = prevHomePathPos;
                    goti._nExtendedforHome = true;
                    goti._currLocation = newHomePathPos;
                    Debug.Log("NO NODE FOUND " + newHomePathPos);
                    GameObject.Find("YellowPlayer(Clone)").GetComponent<PlayerInt>().WrongDice();
                }
                else
                {
                    goti._currLocation = newHomePathPos;
                    moveHome = true;
                }
            }
            return;
        }

        // Passing _homezoneEndLoc switches to the home path: the steps needed to reach the end are
        // subtracted and the remainder indexes the home points. Example: _prevLocation 48 and
        // _homezoneEndLoc 50 with a roll of 5 uses 2 steps, leaves 3 and gives newHomePathPos 2.
        if (goti._homezone && newPos > goti._homezoneEndLoc)
        {
            moveHome = true;
            int actualdiceUsed = goti._homezoneEndLoc - goti._prevLocation;
            int changed_GOTIPosition = addPosition - actualdiceUsed;
            newHomePathPos = changed_GOTIPosition - 1;
            goti._currLocation = newHomePathPos;
            Debug.Log("NEW PATHPOS: " + newHomePathPos);
            return;

        }

        // Wraps once around the track; with 52 points, 54 becomes 2.
        if (newPos >= points.Length)
        {
            newPos -= points.Length;
            goti._currLocation = newPos;
        }
        // Landing on one's own piece on a non-safe node is refused. The advance is undone,
        // wrapping below 0 back to the end, and the start node is re-tagged for this piece because
        // leaving it had cleared it.
        if (points[newPos].GetComponent<Node>().tag_dice == pt && !points[newPos].GetComponent<Node>().safe)
        {
            newPos = goti._currLocation -= addPosition;
            if (newPos < 0)
            {
                newPos += points.Length;
                goti._currLocation = newPos;
            }
            points[newPos].GetComponent<Node>().tag_dice = pt;
            points[newPos].GetComponent<Node>().dice_trans = g;
            if (points[newPos].GetComponent<Node>().safe)
            {
                points[newPos].GetComponent<Node>().gotiesOn.Add(g);
                points[newPos].GetComponent<Node>().IncreasePlayer();
            }
            if (pt == 1)
            {
                GameObject.Find("BluePlayer(Clone)").GetComponent<PlayerInt>().WrongDice();
            }
            else if (pt == 2)
            {
                GameObject.Find("YellowPlayer(Clone)").GetComponent<PlayerInt>().WrongDice();
            }
            return;
        }

        // Only a move that passed every check animates.
        move = true;

        Debug.Log("NEW POS: " + newPos);
    }
    /// <summary>
    /// Applies MoveGoti's blocking rule without changing state. pos is wrapped only once, so it
    /// must be below twice points.Length.
    /// </summary>
    public bool CheckTheGoti(int turn, int pos)
    {
        if (pos >= points.Length)
        {
            pos -= points.Length;
        }
        if (points[pos].GetComponent<Node>().tag_dice == turn && !points[pos].GetComponent<Node>().safe)
        {
            return true;
        }
        return false;
    }
}
