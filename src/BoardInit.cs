/*
 * Sets the camera's orthographic size so the visible width equals 2 × _offset × the child sprite's
 * width.
 */
using UnityEngine;

public class BoardInit : MonoBehaviour
{

    [SerializeField]
    private float _offset;
    private float widthToBeSeen;
    private void Start()
    {
        widthToBeSeen = GetComponentInChildren<SpriteRenderer>().size.x;
        Camera.main.orthographicSize = widthToBeSeen * Screen.height / Screen.width * _offset;
    }
}
