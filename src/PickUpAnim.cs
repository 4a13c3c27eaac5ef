using UnityEngine;

public class PickUpAnim : MonoBehaviour
{
    public float AnimSpeed;

    // Update is called once per frame
    void Update()
    {
        // Spin axis comes from the parent Loot's quat, so this must sit directly under a Loot
        // object.
        transform.Rotate(transform.parent.GetComponent<Loot>().quat * Time.deltaTime * 360 * AnimSpeed);
    }
}
