using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The order of npcs is the order used in saves; reordering it sends saved progress to the wrong
/// NPCs.
/// </summary>
public class NpcManege : MonoBehaviour
{

    //存储所有Npc
    public Npc[] npcs;
    // 获取所有npc，刷新场景的时候就重置了
    public List<int> GetNpc()
    {
        List<int> npcCount = new List<int>();

        for(int i = 0; i < npcs.Length; i++)
        {
            npcCount.Add(npcs[i].GetTextCount());
        }
        return npcCount;
    }

    // 设置npc
    public void SetNpc(List<int> npcCount)
    {
        // npcCount must have at least npcs.Length entries, or the loop throws when it indexes past
        // the end.
        for(int i = 0;i < npcs.Length; i++)
        {
            npcs[i].SetTextCount(npcCount[i]);
        }
    }
}
