/*
 * Advances an Npc's dialogue when the player clicks or presses Space, activating the SpecialEvent
 * tied to the finished text and moving to the next text. With needDisappear set, finishing the
 * second-to-last text jumps to the last one, activates its event, can move the player beside the
 * finished text's event and hides this NPC. On the first frame at the last text, as after a load,
 * it hides itself again.
 */
using UnityEngine;

public class Blacksmith : Npc
{
    // 返回村庄之前移动角色
    public bool needDisappear;
    public bool needFollow;//勾选需要跟随之后，要将角色的坐标设置在目标坐标左侧5距离
    private int Count;
    private bool isStart = true;

    // 剧情推进
    private void Update()
    {
        if (isStart)
        {
            isStart = false;
            Count = GetTextCount();
            // For example, with 4 texts a loaded count of 3 activates SpecialEvent[2] and hides
            // the NPC.
            if(needDisappear && Count == textAll.Length - 1)
            {
                SpecialEvent[Count - 1].SetActive(true);
                gameObject.SetActive(false);
            }
        }
        if (isDialogue)
        {
            if (Input.GetButtonDown("Fire1") || Input.GetKeyDown(KeyCode.Space))
            {
                if (IsAccomplishDialogue())
                {
                    isDialogue = false;
                    Count = GetTextCount();
                    // A null entry means that text has no event.
                    if(SpecialEvent[Count] != null)
                    {
                        SpecialEvent[Count].SetActive(true);
                    }
                    
                    if(needDisappear && Count == textAll.Length - 2)
                    {
                        SetTextCount(Count + 1);
                        SpecialEvent[Count + 1].SetActive(true);
                        if (needFollow)
                        {
                            NeedMovePlayer(SpecialEvent[Count].transform.position);
                        }
                        
                        gameObject.SetActive(false);
                    }
                    
                    if (Count < textAll.Length - 1)
                    {
                        SetTextCount(Count + 1);
                    }
                }
                ShowDialogue();
            }
        }
    }
}
