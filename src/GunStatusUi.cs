/*
 * Mirrors the backpack's equipped and reserve gun slots on the status bar each frame. It copies
 * each slot's current Image texture and hides the status image when there is none.
 */
using UnityEngine;
using UnityEngine.UI;

public class GunStatusUi : MonoBehaviour
{
    public Transform backpacker;

    private RawImage nowGunImage;
    private RawImage prepareGunImage;
    
    private Transform nowGun;
    private Transform prepareGun;

    /// <summary>
    /// One colour is shared by both images; only its alpha changes, so both stay tinted white.
    /// </summary>
    private Color color;

    // Start is called before the first frame update
    void Start()
    {
        nowGunImage = transform.Find("NowGun").Find("Image").GetComponent<RawImage>();
        prepareGunImage = transform.Find("PrepareGun").Find("Image").GetComponent<RawImage>();

        nowGun = backpacker.transform.Find("NowGun");
        prepareGun = backpacker.transform.Find("PrepareGun");

        color = Color.white;
    }

    // Update is called once per frame
    void Update()
    {
        // Looked up each frame because backpack dragging can swap or move away the Image under a
        // slot.
        if (nowGun.Find("Image")!=null)
        {
            nowGunImage.texture = nowGun.Find("Image").GetComponent<RawImage>().texture;
        }
        else
        {
            nowGunImage.texture = null;
        }

        if (nowGunImage.texture == null)
        {
            // Zero alpha hides the empty RawImage instead of drawing a blank white box.
            color.a = 0;
        }
        else
        {
            color.a = 255;
        }
        nowGunImage.color = color;


        if (prepareGun.Find("Image") != null)
        {
            prepareGunImage.texture = prepareGun.Find("Image").GetComponent<RawImage>().texture;
        }
        else
        {
            prepareGunImage.texture = null;
        }

        // Same visibility rule, applied to the reserve slot.
        if (prepareGunImage.texture == null)
        {
            color.a = 0;
        }
        else
        {
            color.a = 255;
        }
        prepareGunImage.color = color;
    }
}
