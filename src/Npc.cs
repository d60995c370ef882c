/*
 * Base for talking NPCs. A Player-tagged collider entering the trigger shows a hint, and pressing
 * Interaction inside opens the dialogue for the current text through DialogueManager. Leaving
 * hides the hint and ends the dialogue flag. textCount picks which entry of textAll is shown and
 * is advanced by subclasses; NeedMovePlayer uses the player stored on entry.
 */
using UnityEngine;
using UnityEngine.UI;

public class Npc : DialogueManager
{
    public TextAsset[] textAll;//npc对话内容，自定义数量
    public GameObject dialogue;//显示对话窗口
    public GameObject dialogueHint;//显示对话提示
    public GameObject[] SpecialEvent;//特殊事件
    public string npcName;//npc的名称
    private GameObject player;//进入npc附近检测位置的玩家，需要移动玩家的时候就需要获取玩家对象
    /// <summary>
    /// Index into textAll; NpcManege saves and restores it.
    /// </summary>
    private int textCount = 0;
    public bool isDialogue = false;//是否开始对话

    // 获取和设置npc的对话状态，返回一个整数，0表示从未与npc对话，满了表示剧情结束，记录着对话次数
    public int GetTextCount() { return textCount; }

    public void SetTextCount(int textCount) { this.textCount = textCount; }

    // 剧情需要移动玩家角色，使用Transform直接设置，传入目标位置
    public void NeedMovePlayer(Vector3 targer)
    {
        // Places the player 5 units left of and 5 above the target; the player must still be
        // inside the trigger, since exit clears the reference.
        player.transform.position = new Vector3(targer.x - 5, targer.y + 5, 0);
    }
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.tag == "Player")
        {
            dialogueHint.SetActive(true);
            // 获取玩家位置
            player = collision.gameObject;
        }
    }
    private void OnTriggerStay2D(Collider2D collision)
    {
        // The hint is hidden at once, so further Interaction presses are ignored until it shows
        // again.
        if(dialogueHint.activeSelf && collision.tag == "Player" && Input.GetButtonDown("Interaction"))
        {
            dialogueHint.SetActive(false);
            if (!isDialogue)
            {
                SetNowDialogue(npcName, textAll[textCount], dialogue);// 写入当前对话文本和对话框
                ShowDialogue();
            }
            isDialogue = true;
        }
        // 再次进入时保持开启或关闭
        if (!isDialogue && collision.tag == "Player" && ! dialogue.activeSelf)
        {
            dialogueHint.SetActive(true);
        }
        
    }
    private void OnTriggerExit2D(Collider2D collision)
    {
        if(collision.tag == "Player")
        {
            dialogueHint.SetActive(false);
            isDialogue = false;
            // 清除引用
            player = null;
        }
    }
}
