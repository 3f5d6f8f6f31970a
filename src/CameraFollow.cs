using UnityEngine;

/// <summary>
/// Eases the camera toward the cat's x and y, keeping its own z. CameraResize enables it.
/// </summary>
public class CameraFollow : MonoBehaviour
{
    [SerializeField] private Transform player;
    public float smoothing = 5f;

    void LateUpdate()
    {
        Vector3 target = new Vector3(player.position.x, player.position.y, transform.position.z);
        transform.position += (target - transform.position) * (smoothing * Time.deltaTime);
    }
}
