/*
 * Manages the equipped and reserve gun slots; each slot is a transform with an "Image" child whose
 * RawImage texture is the gun. The setters write textures straight to those images, while the
 * getters return textures cached by GetEquipGun, so GetEquipGun must run before the getters return
 * current values. CutEquipGun swaps the two images between the slots, and DefaultGun moves
 * pixel_Pistol into the equipped slot.
 */
using UnityEngine;
using UnityEngine.UI;

public class EquipGun : MonoBehaviour
{
    private Transform nowGun;
    private Transform prepareGun;

    private Transform nowGunImage;
    private Transform prepareGunImage;

    private Texture nowGunTexture;
    private Texture prepareGunTexture;

    public Transform pixel_Pistol;

    private void Awake() {
        nowGun = transform.Find("NowGun");
        prepareGun = transform.Find("PrepareGun");

        nowGunImage = nowGun.Find("Image");
        prepareGunImage = prepareGun.Find("Image");
    }

    private void Start()
    {
        // Awake has already cached the slot references, so the panel can start hidden.
        gameObject.SetActive(false);
    }

    public void SetNowGun(Texture texture)
    {
        nowGunImage.GetComponent<RawImage>().texture = texture;
    }

    public Texture GetNowGun()
    {
        return nowGunTexture;
    }

    public void SetPrepareGun(Texture texture)
    {
        // Resets the tint to white so the new texture shows unmodified.
        prepareGunImage.GetComponent<RawImage>().color = Color.white;
        prepareGunImage.GetComponent<RawImage>().texture= texture;
    }

    public Texture GetPrepareGun()
    {
        return prepareGunTexture;
    }

    public string GetNowGunName()
    {
        // Null when GetEquipGun has not cached a texture or the slot held none.
        if(nowGunTexture == null) return null;
        return nowGunTexture.name;
    }

    public string GetPrepareGunName()
    {
        if(prepareGunTexture == null) return null;
        return prepareGunTexture.name;
    }

    public void GetEquipGun()
    {
        //避免Start出错
        nowGunImage = nowGun.Find("Image");
        // Looked up again because dragging in the backpack can put a different Image into each
        // slot.
        prepareGunImage = prepareGun.Find("Image");

        nowGunTexture = nowGunImage.GetComponent<RawImage>().texture;
        prepareGunTexture = prepareGunImage.GetComponent<RawImage>().texture;
    }

    public void CutEquipGun()
    {
        // Each image is moved under the other slot and centred there.
        nowGunImage.SetParent(prepareGun);
        nowGunImage.position = prepareGun.position;

        prepareGunImage.SetParent(nowGun);
        prepareGunImage.position = nowGun.position;

        // 交换引用，使其仍指向各自槽位中的图片
        Transform t = nowGunImage;
        // Swapping the references keeps each field pointing at the image now in its slot.
        nowGunImage = prepareGunImage;
        prepareGunImage = t;
    }

    public void DefaultGun()
    {
        Transform t = pixel_Pistol.parent;
        pixel_Pistol.SetParent(nowGun);
        pixel_Pistol.position = nowGun.position;

        // The previously equipped image fills the place the pistol left.
        nowGunImage.SetParent(t);
        nowGunImage.position = t.position;
    }
}
