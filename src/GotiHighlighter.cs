using UnityEngine;

public class GotiHighlighter : MonoBehaviour
{
    [SerializeField]
    private float rotSpeed;
    // Update is called once per frame
    void Update()
    {
        if (GetComponent<SpriteRenderer>().enabled)
        {
            transform.Rotate(0, 0,rotSpeed*Time.deltaTime);
        }
    }
}
