using UnityEngine;

/// <summary>
/// Breakable prop: once HP reaches zero it is removed and reveals its hidden Loot object.
/// </summary>
public class DestroyObject : MonoBehaviour
{
    public float HP;
    public GameObject Particles;

    public GameObject Loot;

    // Start is called before the first frame update
    void Start()
    {
        // Loot stays hidden until the prop breaks, so it must not be a child that gets destroyed
        // with it.
        Loot.SetActive(false);   
    }

    // Update is called once per frame
    void Update()
    {
        if (HP <= 0) {
            Destroy(gameObject);
            Loot.SetActive(true);
            if (Particles != null)
                Instantiate(Particles, transform.position, transform.rotation);
        }
    }
}
