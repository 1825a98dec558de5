using UnityEngine;

public class BlinkText : MonoBehaviour
{
    public GameObject label;
    public float interval = 1;
    private float timer;

    void Update()
    {
        timer += Time.deltaTime;
        // One cycle lasts 2 * interval. The label is hidden for the first interval and shown for
        // the second.
        if (timer > interval * 2)
        {
            timer = 0;
        }
        if (timer > interval)
        {
            label.SetActive(true);
        }
        else
        {
            label.SetActive(false);
        }
    }
}
