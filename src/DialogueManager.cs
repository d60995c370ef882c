/*
 * Shows a TextAsset one line at a time in a dialogue box while game time is frozen. SetNowDialogue
 * splits the text on newlines, opens the box and sets timeScale to 0. ShowDialogue writes the next
 * line with the speaker name, and IsAccomplishDialogue closes the box and restores time once every
 * line has been shown.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogueManager : MonoBehaviour
{
    private string NPCName;//设置NPC名称
    private TextAsset nowDialogue;// 引入此次对话内容
    private GameObject dialogueBox;// 引入对话窗口
    private string[] dialogueStr;//将对话内容装换为字符数组，每一行为数组中的一个元素
    private Text text;
    private int strCount;//设置当前对应的行
    public void SetNowDialogue(string name,TextAsset dialogue, GameObject dialogueBox)
    {
        strCount = 0;
        NPCName = name;
        nowDialogue = dialogue;
        this.dialogueBox = dialogueBox;
        this.dialogueBox.SetActive(true);
        text = this.dialogueBox.transform.Find("Text").GetComponent<Text>(); 
        dialogueStr = nowDialogue.text.Split('\n');
        
        // 暂停游戏
        Time.timeScale = 0.0f;
        PausedPlayer.intance.PausedPlayerContoller();// 开启协程暂停玩家操控，停留1s后执行
    }
    public void ShowDialogue()
    {
        // Does nothing past the last line; three lines need three calls, after which strCount
        // equals 3 and IsAccomplishDialogue returns true.
        if(strCount != dialogueStr.Length)
        {
            text.text = NPCName + ":\n  " + dialogueStr[strCount];
            strCount++;
        }
    }
    public bool IsAccomplishDialogue()
    {
        if(strCount == dialogueStr.Length)
        {
            StopDialogue();
            return true;
        }
        return false;
    }
    public void StopDialogue()
    {
        dialogueBox.SetActive(false);
        // 继续游戏
        Time.timeScale = 1.0f;
        PausedPlayer.intance.OpenPlayerContoller();//开启协程渐进恢复玩家操控
    }
}
