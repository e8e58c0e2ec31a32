/*
 * Sets pt.turnCountDown to true while this object is enabled and to false while it is disabled.
 */
using UnityEngine;

public class DiceEnableTimer : MonoBehaviour
{
    [SerializeField] private PlayerInt pt;
    private void OnEnable()
    {
        pt.turnCountDown = true;
    }

    private void OnDisable()
    {
        pt.turnCountDown = false;
    }
}
