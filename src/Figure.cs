using UnityEngine;

/// <summary>
/// A platform the cat lands on. Only the first landing counts: it scores 15 and brings the level one
/// figure closer to the win.
/// </summary>
public class Figure : MonoBehaviour
{
    public bool isActiveted = false;
    // Empty on a plain figure.
    public GameObject figureProp;
    // The colour the cat and its tail take when they land here.
    public Color FigureColor = Color.white;

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (isActiveted || collision.gameObject.tag != "Player")
            return;

        isActiveted = true;
        GameManager gameManager = FindObjectOfType<GameManager>();
        gameManager.figures--;
        gameManager.score += 15;
        gameManager.lastFigure = this;
        FindObjectOfType<SoundPlayer>().PlaySound("figure");
    }
}
