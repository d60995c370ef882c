/*
 * Shows a loading bar while scene index 2 loads in the background, and holds activation until the
 * bar reaches 100 percent. If that does not happen within the time cap, scene index 0 is loaded
 * instead.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Cutscenes : MonoBehaviour
{
    private Scrollbar scrollbar;
    private Text text;
    private float time;

    void Start()
    {  
        Transform panel = transform.Find("Panel");

        scrollbar=panel.Find("Scrollbar").GetComponent<Scrollbar>();
        text=panel.Find("Text").GetComponent<Text>();

        StartCoroutine(StartLoadScene());
    }

    IEnumerator StartLoadScene()
    {
        AsyncOperation sceneAsync=SceneManager.LoadSceneAsync(2);
        // Activation is held back so the bar can finish before the new scene takes over.
        sceneAsync.allowSceneActivation = false;

        float val=0;
        // Each pass adds 0.01 to time and waits 0.01 s, so the cap of 20 allows about 2000 passes.
        while(val < 1 && time < 20)
        {
            time += 0.01f;
            // The bar shows the real progress when it is behind the clock, and otherwise the clock
            // up to 0.95; a progress of 0.9, where a load waiting for activation stops, counts as
            // done.
            if (sceneAsync.progress < time) val = sceneAsync.progress;
            else if(time < 0.95f)
            {
                val = time;
            }
            if (val == 0.9f) val = 1;
            scrollbar.size = val;
            text.text = ((int)(val * 100)).ToString() + "%";
            yield return new WaitForSeconds(0.01f);
        }
        if(val != 1 && time >= 20)
        {
            SceneManager.LoadScene(0);
            yield break;
        }
        sceneAsync.allowSceneActivation = true;
    }
}
