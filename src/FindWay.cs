/*
 * Adds a path cursor on top of AStar. The Set methods store the latest ground or flying path and
 * move the cursor back to its head. GetNextTarget picks which stored node the caller should head
 * for next.
 */
using System.Collections.Generic;
using UnityEngine;

public class FindWay : AStar
{
    private List<Node> paths = new List<Node>();
    private int count = 0;

    //创建路径
    public void SetGroundPaths(Vector3 position, Vector3 player)
    {
        // Targets the ground under the player on layer 7. If nothing is within 20 units, the
        // search aims at the player itself.
        RaycastHit2D target = Physics2D.Raycast(player, Vector2.down, 20.0f, 1 << 7);
        // paths becomes null when the search fails, and GetNextTarget then returns null.
        paths = FindGroundPath(position, target ? (Vector3)target.point : player);
 
        count = 0;
    }

    public void SetFlyPaths(Vector3 position, Vector3 player)
    {
        paths = FindFlyPath(position, player);
        count = 0;
    }

    //获取目标点
    public Node GetNextTarget(Node nowTarget, Vector3 player)
    {
        Node target = null;
        if (paths != null)
        {
            if (nowTarget == null)
            {
                if (count < paths.Count)
                {
                    target = paths[count];
                }
            }
            else
            {
                // Walks forward while nodes keep getting closer to this object. At the first node
                // farther than its predecessor, it returns that predecessor and leaves the cursor
                // on it; distances 5, 3, 2, 4 return the third node. dis starts at float.MaxValue,
                // so the break cannot happen at count 0. If distances fall all the way to the end,
                // null is returned.
                float dis = float.MaxValue;
                while (count < paths.Count)
                {
                    float dis_to_node = Vector3.Distance(this.transform.position, new Vector3(paths[count].gridX, paths[count].gridY, 0));
                    if (dis < dis_to_node)
                    {
                        target = paths[count - 1];
                        count--;
                        break;
                    }
                    else
                    {
                        dis = dis_to_node;
                    }
                    count++;
                }

                if (count < paths.Count)
                {
                    nowTarget = paths[count];
                }
            }

        }
        return target;
    }

    private void OnDrawGizmos()
    {
        if (paths != null)
        {
            //可视化显示
            for (int i = 0; i < paths.Count; ++i)
            {
                Gizmos.DrawSphere(new Vector3(paths[i].gridX, paths[i].gridY, 0), 0.2f);
                if (i != paths.Count - 1)
                {
                    Gizmos.DrawLine(new Vector3(paths[i].gridX, paths[i].gridY, 0), new Vector3(paths[i + 1].gridX, paths[i + 1].gridY, 0));
                }

            }
        }
    }
}
