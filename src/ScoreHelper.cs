/*
 * Each frame, writes Score to the local Photon player's score, but only when it differs from the
 * value last sent.
 */
using UnityEngine;
using Photon.Pun.UtilityScripts;
using Photon.Pun;

public class ScoreHelper : MonoBehaviour
{
    public int Score;

    private int _currentScore;


    private void Start()
    {

    }

    private void Update()
    {
        if (PhotonNetwork.LocalPlayer != null)
        {
            if (Score != _currentScore)
            {
                _currentScore = Score;
                PhotonNetwork.LocalPlayer.SetScore(Score);
            }
        }
    }
}
