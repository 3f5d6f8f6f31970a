/*
 * Plays background music and sound effects through the AudioSource on the same object. Start plays
 * the source's own clip when the "music" preference is 1, which is its default. PlaySound maps a
 * name to one of the six clips and plays it once, gated by the "sound" preference.
 */
using UnityEngine;

public class SoundPlayer : MonoBehaviour {

    public AudioClip jump;
    public AudioClip button;
    public AudioClip figure;
    public AudioClip star;
    public AudioClip death;
    public AudioClip win;
    private AudioSource aSource;

	void Start () {
        aSource = GetComponent<AudioSource>();
        if (PlayerPrefs.GetInt("music",1) == 1)
        {
            aSource.Play();
        }
	}
    public void PlaySound(string name)
    {
        // "music" re-reads the preference, presumably after it was changed elsewhere, and starts
        // or stops the source. It then falls through to the effect checks but matches none of
        // them.
        if (name == "music")
        {
            if (PlayerPrefs.GetInt("music", 1) == 1)
            {
                aSource.Play();
            }
            else
            {
                aSource.Stop();               
            }
        }
        // A "sound" value of 0 mutes every effect but leaves music alone. Names that match no clip
        // play nothing.
        if (PlayerPrefs.GetInt("sound", 1) == 0)
        {
            return;
        }
        if (name == "button")
        {
            aSource.PlayOneShot(button);
        }
        if (name == "jump")
        {
            aSource.PlayOneShot(jump);
        }
        if (name == "figure")
        {
            aSource.PlayOneShot(figure);
        }
        if (name == "star")
        {
            aSource.PlayOneShot(star);
        }
        if (name == "death")
        {
            aSource.PlayOneShot(death);
        }
        if (name == "win")
        {
            aSource.PlayOneShot(win);
        }
    }
    
	
    
}
