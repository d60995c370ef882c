/*
 * Village head NPC whose story advances like other NPCs, except one rule: moving to a text whose
 * SpecialEvent slot is set also needs every object in villages to be active in the hierarchy.
 * Until then, finishing the dialogue replays the same text.
 */
using UnityEngine;

public class VillageHead : Npc
{
    //村长NPC，需要另外输入村庄组件，判断村民完成度
    public GameObject[] villages;


    private void Update()
    {
        if (isDialogue)
        {
            if (Input.GetButtonDown("Fire1") || Input.GetKeyDown(KeyCode.Space))
            {
                if (IsAccomplishDialogue())
                {
                    isDialogue = false;
                    int count = GetTextCount();

                    if (SpecialEvent[count] != null)
                    {
                        SpecialEvent[count].SetActive(true);
                    }
                    if (count < textAll.Length - 1)
                    {
                       // For example, after text 1 with SpecialEvent[2] assigned and one village
                       // inactive, textCount stays at 1.
                       if (SpecialEvent[count + 1] == null || (SpecialEvent[count + 1] != null && IsGetAllVillage()))
                        {
                            SetTextCount(count + 1);
                        } 
                    }
                    
                }
                ShowDialogue();
            }
        }
    }

    private bool IsGetAllVillage()
    {
        foreach(GameObject village in villages)
        {
            if (!village.activeInHierarchy)
            {
                return false;
            }
        }
        return true;
    }
}
