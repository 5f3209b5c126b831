/*
 * Each OnNext call shows only the next frame, starting at index 1, and after the last frame all
 * frames are hidden and this object is deactivated.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Tutorial : BaseBehaviour
{
    [SerializeField]
    private GameObject[] frames;

    int currentIndex = 0;

    public void OnNext()
    {
        currentIndex++;

        for (int i = 0; i < frames.Length; i++)
        {
            frames[i].SetActive(i == currentIndex);
        }

        if (currentIndex >= frames.Length)
        {
            gameObject.SetActive(false);
        }
    }
}
