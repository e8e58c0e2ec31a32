/*
 * Holds the three text labels that make up one coin-history row.
 */
using UnityEngine;
using TMPro;

public class CoinsHistoryListElement : MonoBehaviour
{
    public TextMeshProUGUI dateText;
    public TextMeshProUGUI amountText;
    public TextMeshProUGUI typeText;
}
