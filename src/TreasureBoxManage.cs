/*
 * Saves and restores each chest's still-lootable flag by array index, so the list order must match
 * treasureBoxs.
 */
using System.Collections.Generic;
using UnityEngine;

public class TreasureBoxManage : MonoBehaviour
{
    public TreasureBox[] treasureBoxs;//宝箱组

    public List<bool> GetTreasureBox()
    {
        //存储宝箱数据        
        List<bool> flag=new List<bool>();
        for(int i=0;i<treasureBoxs.Length;i++)
        {
            flag.Add(treasureBoxs[i].GetOpen());
        }

        return flag;
    }

    public void SetTreasureBox(List<bool>flags)
    {
        //加载数据
        for(int i=0;i<treasureBoxs.Length;i++)
        {
            // flags needs at least treasureBoxs.Length entries, or indexing throws
            // ArgumentOutOfRangeException.
            treasureBoxs[i].SetOpen(flags[i]);
        }
    }

}
