/*
 * Shows a loading object and fills a slider while a scene loads asynchronously. Start begins the
 * load, and a second coroutine polls the load's progress once per frame until it is done.
 */
using UnityEngine;
using System.Collections;

public class LevelLoader : MonoBehaviour
{
    [SerializeField]
    private UnityEngine.GameObject loadingObject;

    [SerializeField]
    private UISlider progressSlider;

    [SerializeField]
    private int levelNumber = 1;

    [SerializeField]
    private float sliderScale = 1.0f;

    private IEnumerator Start()
    {
        loadingObject.SetActive(true);

        progressSlider.value = 0.0f;

        AsyncOperation async = Application.LoadLevelAsync(levelNumber);

        StartCoroutine(UpdateProgressBar(async));

        yield return async;
    }

    private IEnumerator UpdateProgressBar(AsyncOperation asyncOp)
    {
        if (asyncOp != null)
        {
            while (!asyncOp.isDone)
            {
                // Dividing by sliderScale lets progress that stops short of 1 fill the bar; for
                // example, progress 0.45 with a scale of 0.9 shows 0.5.
                progressSlider.value = Mathf.Clamp01(asyncOp.progress / sliderScale);
                yield return null;
            }

            progressSlider.value = 1.0f;
        }
    }
}
