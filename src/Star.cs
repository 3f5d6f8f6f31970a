using UnityEngine;

/// <summary>
/// A star to collect. Within distance of the cat it flies toward it; the magnet widens that distance.
/// </summary>
public class Star : MonoBehaviour
{
    public float distance = 1.5f;
    public float speed = 20f;
    private Cat cat;

    void Start()
    {
        cat = FindObjectOfType<Cat>();
    }

    void Update()
    {
        if (cat != null && cat.gameObject.activeInHierarchy && Vector3.Distance(transform.position, cat.transform.position) < distance)
        {
            transform.position = Vector3.MoveTowards(transform.position, cat.transform.position, speed * Time.deltaTime);
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "Player")
        {
            FindObjectOfType<GameManager>().StarAdd();
            FindObjectOfType<SoundPlayer>().PlaySound("star");
            Destroy(gameObject);
        }
    }
}
