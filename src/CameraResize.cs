/*
 * Zooms the main orthographic camera so the player and the nearest Figure still waiting to be
 * activated both stay in view, and scales the background `bg` to match. `Start` gathers the
 * Figure-tagged objects once. The first mouse press turns on `resize` and the `CameraFollow`
 * component. From then on, each `FixedUpdate` picks the closest usable figure, turns its offset
 * from the player into a target size, eases the camera size toward that target and rescales the
 * background. Once `gameManager.isOver` is set, the target becomes the starting size instead.
 */
using UnityEngine;

public class CameraResize : MonoBehaviour
{
    public float originalSize = 16;
    public float resizetime = 2;
    private float timer = 4;
    public Transform bg;

    /// <summary>
    /// A camera size of 16 gives the background a scale of 1. Offsets of up to 12 horizontally or
    /// 20 vertically keep the target size at 16.
    /// </summary>
    private float basicsOriginalSize = 16;
    private float basicsWidth = 12;
    private float basicsHeight = 20;
    private float disparityX = 6;
    private float disparityY = 12;

    [SerializeField] private Transform player;
    [SerializeField] private GameObject effect;
    /// <summary>
    /// Set in `Start` from the camera's actual size; this is the size the camera eases back to
    /// after the game ends.
    /// </summary>
    private float startOriginalSize = 16;

    private bool resize;

    // 目标物数组
    private GameObject[] figureObjects;

    private GameManager gameManager; 

    /// <summary>
    /// Matches the background to the camera before the first frame, for example size 16 gives scale
    /// 1 and size 24 gives scale 1.5.
    /// </summary>
    private void Awake()
    {
        // Ordre da grande do fundo
        float scaleX = Camera.main.orthographicSize / basicsOriginalSize;
        bg.localScale = new Vector3(scaleX, scaleX, scaleX);
    }

    private void Start()
    {
        figureObjects = GameObject.FindGameObjectsWithTag("Figure");
        gameManager = FindObjectOfType<GameManager>();
        startOriginalSize = Camera.main.orthographicSize;
    }

    private void Effect()
    {
        var eff = Instantiate(effect);
        eff.transform.position = transform.position;
        // The effect's scale grows with the zoom: at size 16 it is 16 / 16 * 4 = 4, and at size 24
        // it is 6.
        eff.transform.localScale = Vector3.one * Camera.main.orthographicSize / basicsOriginalSize * 4;
        eff.GetComponent<AudioSource>().enabled = false;
        Destroy(eff, 3);
    }

    private void FixedUpdate()
    {
        // `resize` is never set back to false in this class, so after one press the camera keeps
        // adjusting every physics step.
        if (Input.GetMouseButton(0))
        {
            resize = true;
            GetComponent<CameraFollow>().enabled = true;
            timer = 4f;
        }

        if (resize)
        {
            // Calcular o alvo mais perto
            float nearestDistance = 1000f;
            GameObject nearestObject = null;
            Vector3 playerPosition = player.position;
            
            for (int i = 0; i < figureObjects.Length; i++)
            {
                // Entries stay in the array after their objects are destroyed, so null ones are
                // skipped, as are figures already activated.
                if (figureObjects[i] == null  || figureObjects[i].GetComponent<Figure>().isActiveted)
                {
                    continue;
                }
                
                float distance = Vector3.Distance(playerPosition, figureObjects[i].transform.position);
                if (distance < nearestDistance)
                {
                    nearestObject = figureObjects[i];
                    nearestDistance = distance;
                }
            }
            
            // Ligado para o alvo mais perto o tempo todo
            if (nearestObject != null)
            {
                // The target size follows whichever axis overflows more. With dx = 18 and dy = 10,
                // the ratios are 1.5 and 0.5, so the size is 16 * 1.5 = 24. Ratios below 1 are
                // raised to 1, so the size never goes under 16.
                float widthRatio = Mathf.Abs(nearestObject.transform.position.x - playerPosition.x) / basicsWidth;
                float heightRatio = Mathf.Abs(nearestObject.transform.position.y - playerPosition.y) / basicsHeight;
                float ratio = heightRatio > widthRatio ? heightRatio : widthRatio;
                ratio = ratio > 1 ? ratio : 1;
                originalSize = basicsOriginalSize * ratio;
            }

            // Devagar
            if (gameManager.isOver)
            {
                originalSize = startOriginalSize;
                // After game over, the camera closes 1/20 of the gap each step and does not snap
                // to the target.
                float sizeGap = originalSize - Camera.main.orthographicSize;
                Camera.main.orthographicSize += sizeGap / 20;
            }
            else
            {
                //当镜头的中心点向上偏移时候缩小调整
                var checkPoint = Camera.main.WorldToScreenPoint(player.transform.position);
                float sizeGap = originalSize - Camera.main.orthographicSize;
                
                // Within 0.05 of the target, the size snaps to it so the easing ends.
                if (Mathf.Abs(sizeGap) > 0.05f)
                {
                    // If the player's screen point falls in the left or bottom fifth, the camera
                    // closes a tenth of the gap per step instead of a twentieth. For example, a
                    // gap of 8 grows the size by 0.8 rather than 0.4. `Screen.width / 5` is
                    // integer division.
                    if (checkPoint.x < Screen.width / 5 || checkPoint.y < Screen.height / 5)
                    {
                        Camera.main.orthographicSize += sizeGap / 10;
                    }
                    else
                    {
                        Camera.main.orthographicSize += sizeGap / 20;
                    }

                    
                }
                else
                {
                    Camera.main.orthographicSize = originalSize;
                }
            }

            // Ordre da grande do fundo
            float scaleX = Camera.main.orthographicSize / basicsOriginalSize;
            bg.localScale = new Vector3(scaleX, scaleX, scaleX);
        }
    }
}
