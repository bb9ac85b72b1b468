/*
 * Loads the title scene as soon as this object starts.
 */
using UnityEngine;

public class startup : MonoBehaviour
{
	void Start ()
    {
        Application.LoadLevel("TitleScreen");
    }

	void Update ()
    {

	}
}
