/*
 * Runs the gun upgrade store. Each time it opens, it gathers every gun texture held in the two
 * equip slots and the backpack, adds one store entry for each new gun name, and pauses the game.
 * Entries are keyed by texture name, both in haveGun and as the entry object's name, which lets
 * UpdateStore find them again. Buying an upgrade takes money from the player, raises the grade
 * here and in gunFactoryBase, and redraws the entries.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GunGrade : MonoBehaviour
{
    public GameObject plaidPrefab;
    public EquipGun equipGun;
    public Transform backpacker;
    private RawImage[] backpackerPlaids;
    public GunFactoryBase gunFactoryBase;
    public PlayerController player;

    /// <summary>
    /// Maps gun name to current grade; entries are added once and never removed, so guns from
    /// earlier openings stay listed.
    /// </summary>
    private Dictionary<string,int> haveGun=new Dictionary<string, int>();
    private Transform content;

    private void OnEnable()
    {
        content = transform.Find("Scroll View").Find("Viewport").Find("Content");
        // Fetched on every opening because the backpack contents may have changed.
        backpackerPlaids = backpacker.GetComponentsInChildren<RawImage>();

        UpdateHaveGun();
        UpdateStore();
    }

    private void UpdateHaveGun()
    {
        // Refreshes the cached slot textures before they are read.
        equipGun.GetEquipGun();

        if (equipGun.GetNowGun() != null)
        {
            AddGun(equipGun.GetNowGun());
        }
        if (equipGun.GetPrepareGun() != null)
        {
            AddGun(equipGun.GetPrepareGun());
        }

        foreach (RawImage plaid in backpackerPlaids)
        {
            if (plaid.texture != null)
            {
                AddGun(plaid.texture);
            }
        }
    }

    private void AddGun(Texture texture)
    {
        // A name that is already listed is skipped, so the same gun in two places gives one entry.
        if (haveGun.ContainsKey(texture.name)) return;
        GameObject plaid = Instantiate(plaidPrefab, content);
        plaid.name= texture.name;
        plaid.transform.Find("Image").GetComponent<RawImage>().texture = texture;

        Text grade=plaid.transform.Find("Grade").GetComponent<Text>();
        int nowUpGrade = gunFactoryBase.GetGunGrade(texture.name);
        grade.text = nowUpGrade.ToString();
        // Price is (1 + grade) * 100, for example 300 at grade 2.
        plaid.transform.Find("Money").GetComponent<Text>().text = ((1+ nowUpGrade)*100).ToString();

        haveGun.Add(texture.name,nowUpGrade);
        // The lambda captures this texture's name, so each button upgrades its own gun.
        plaid.transform.Find("Button").GetComponent<Button>().onClick.AddListener(() => UpGrade(texture.name));     
    }

    public void UpdateStore()
    {
        PausedPlayer.intance.PausedPlayerContoller();
        // Close restores the time scale and player controls set here.
        Time.timeScale = 0;

        foreach (KeyValuePair<string, int> weapon in haveGun)
        {
            Transform plaid = content.Find(weapon.Key);
            Text grade = plaid.transform.Find("Grade").GetComponent<Text>();
            // Only entries whose shown grade differs from the stored grade are redrawn.
            if (int.Parse(grade.text) != weapon.Value)
            {
                grade.text = weapon.Value.ToString();
                plaid.transform.Find("Money").GetComponent<Text>().text = ((1 + weapon.Value) * 100).ToString();
            }
        }
    }

    public void UpGrade(string name)
    {
        int money = (1 + haveGun[name]) * 100;
        // Without enough money, nothing changes.
        if (player.money < money) return;
        player.money -= money;
        haveGun[name]++;
        gunFactoryBase.UpGunGrade(name);
        UpdateStore();
    }

    public void Close()
    {
        gameObject.SetActive(false);
        PausedPlayer.intance.OpenPlayerContoller();
        Time.timeScale = 1;
    }
}
