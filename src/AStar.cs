/*
 * Runs A* over the node grid built by GriddingMap, in two modes: a ground search that follows
 * falling, stepping, climbing and gap-hopping rules, and an eight-way flying search. Start copies
 * the grid and its dimensions from GriddingMap.instance, so that singleton's Awake must run first.
 * Each search turns world positions into cell indices with GetGridPlace and expands the open node
 * with the lowest fCost. It writes gCost, hCost and parent straight onto the shared Node objects,
 * so the next search overwrites them. RetracePath then follows the parent links back from the
 * goal.
 */
using System.Collections.Generic;
using UnityEngine;

public class AStar: MonoBehaviour
{
    private GriddingMap griddingMap;
    /// <summary>
    /// The array GriddingMap.nodes held when Start ran; its valid indices are 0..length and
    /// 0..width inclusive, because it is sized (length+1) by (width+1).
    /// </summary>
    private Node[,] nodes;
    private int length;
    private int width;
    private int griddingSize;
    private Vector3 centre;
    private List<Node> _openList;
    private List<Node> _closedlist;
    // Start is called before the first frame update
    void Start()
    {
          // These are copied once. If GriddingMap builds a new grid later, these fields keep the
          // old array and dimensions.
          nodes = GriddingMap.instance.nodes;
          length = GriddingMap.instance.length;
          width = GriddingMap.instance.width;
          griddingSize = GriddingMap.instance.griddingSize;
          centre = GriddingMap.instance.centre;

    }

    // 四舍五入
    private int Roundoff(float f)
    {
        // Rounds half up, negatives too: -1.5 becomes -1 and -1.7 becomes -2.
        int floor = Mathf.FloorToInt(f);
        if (f >= (floor + 0.5))
        {
            return floor + 1;
        }
        else
        {
            return floor;
        }
    }

    // 获得距离最近的非障碍物节点
    private Node GetClosePoint(Vector3 point)
    {
        // The probe node holds the point rounded to whole units, and GetGridPlace turns that into
        // array indices. If that cell is a wall, the cell directly above it is returned instead,
        // so a point inside a floor tile resolves to the cell on top.
        List<int> placement = GetGridPlace(new Node(false, Roundoff(point.x), Roundoff(point.y)));
        int x = placement[0];
        int y = placement[1];
        if (nodes[x, y].isWall)
        {
            return nodes[x, y + 1];
        }
        else
        {
            return nodes[x, y];
        }
    }

    // 地面寻路
    public List<Node> FindGroundPath(Vector3 start, Vector3 end)
    {
        // Both ends snap to grid nodes. The goal test compares references, so it works only
        // because GetClosePoint returns the very Node object stored in the grid.
        Node startPoint = GetClosePoint(start), endPoint = GetClosePoint(end);
        _openList = new List<Node>();
        _closedlist = new List<Node>();
        _openList.Add(startPoint);
        startPoint.gCost = 0;

        // Only the start's cost is reset; every other node gets its cost and parent when it joins
        // the open list.
        while (_openList.Count > 0)
        {
            //拿到开放列表中，fCost最低的点
            Node currentNode = _openList[0];
            // Linear scan for the lowest fCost. On a tie the earliest-added node wins, because
            // only a strictly smaller value replaces the current one.
            for (int i = 1; i < _openList.Count; i++)
            {
                if (_openList[i].fCost < currentNode.fCost)
                {
                    currentNode = _openList[i];
                }
            }


            //写入关闭列表，"冰川世纪"结束
            _openList.Remove(currentNode);
            _closedlist.Add(currentNode);

            //如果关闭列表中有了目标点，就返回寻路的结果
            if (currentNode == endPoint)
            {
                // The goal is tested when it leaves the open list, not when it is first reached,
                // so a cheaper route found in the meantime can still replace its parent.
                return RetracePath(startPoint, currentNode);
            }

            //获取相邻的点
            foreach (Node neighbor in GetGroundNeighbors(currentNode))
            {
                if (_closedlist.Contains(neighbor))
                {
                    continue;
                }

                // Each move costs GetDistance between the two nodes. With cells one unit apart, a
                // straight step costs 2, a diagonal about 2.83 and a two-cell hop 4.
                float neighborGCost = currentNode.gCost + GetDistance(currentNode, neighbor);

                //超出搜索范围的点不考虑
                if (neighborGCost + GetDistance(neighbor, endPoint) > 150f)
                {
                    // Any neighbour whose estimated total exceeds 150 is pruned, which is about 75
                    // straight steps at cost 2. If every route is pruned, the open list empties
                    // and the search returns null.
                    continue;
                }

                //如果开放列表不包含相邻节点且计算耗时较少
                if (!_openList.Contains(neighbor))
                {
                    // A newly added node falls through to the assignments below. A node that is
                    // already open is updated only when this route is strictly cheaper.
                    _openList.Add(neighbor);
                }
                else if (neighborGCost >= neighbor.gCost)
                {
                    continue;
                }

                neighbor.gCost = neighborGCost;
                neighbor.hCost = GetDistance(neighbor, endPoint);
                neighbor.parent = currentNode;
            }
        }

        //没搜索到，返回空
        return null;
    }

    /// <summary>
    /// Builds moves for a walker under gravity. With open space below, falling one cell is the only
    /// move. On ground the walker may rise one cell or step up diagonally. It may also climb onto a
    /// one-tile ledge at x±1, y+2, walk one cell sideways, or hop two cells across a one-cell gap.
    /// </summary>
    private List<Node> GetGroundNeighbors(Node currentNode)
    {
        List<Node> neighbirs = new List<Node>();

        List<int> placement = GetGridPlace(currentNode);
        int x = placement[0];
        int y = placement[1];
        bool isOnGround = false, isBlockedAbove = false, hasCeiling = false;

        // isOnGround means there is ground directly below; every move except falling requires it.
        if (y - 1 >=0)
        {
            if (nodes[x, y - 1].isWall)
            {
                isOnGround = true;
            }
            else
            {
                neighbirs.Add(nodes[x, y - 1]);
            }
            
        }
        if (isOnGround && y + 1 <= width)
        {
            if (nodes[x, y + 1].isWall)
            {
                isBlockedAbove = true;
            }
            else
            {
                neighbirs.Add(nodes[x, y + 1]);
                // hasCeiling marks a ceiling two rows up, which forbids the two-row diagonal hop.
                if (y + 2 <= width && nodes[x, y + 2].isWall)
                {
                    hasCeiling = true;
                }
            }
        }
        if (isOnGround && ! isBlockedAbove)
        {
            if (x - 1 >= 0 && y + 1 <= width)
            {
                if (!nodes[x - 1, y + 1].isWall)
                {
                    neighbirs.Add(nodes[x - 1, y + 1]);
                }
                else
                {
                    // The ledge climb needs the cell above the ledge to be free and hasCeiling to
                    // be false, so a block two rows above the walker stops it.
                    if (!hasCeiling && y + 2 <= width && !nodes[x - 1, y + 2].isWall)
                    {
                        neighbirs.Add(nodes[x - 1, y + 2]);
                    }
                }
            }

            if (x + 1 <= length && y + 1 <= width)
            {
                if (!nodes[x + 1, y + 1].isWall)
                {
                    neighbirs.Add(nodes[x + 1, y + 1]);
                }
                else
                {
                    if (!hasCeiling && y + 2 <= width && !nodes[x + 1, y + 2].isWall)
                    {
                        neighbirs.Add(nodes[x + 1, y + 2]);
                    }
                }
            }

        }

        if (isOnGround)
        {

            if (x - 1 >= 0 && !nodes[x - 1, y].isWall)
            {
                neighbirs.Add(nodes[x - 1, y]);
                // The hop to x-2 is offered only when the cell below x-1 is empty, forming a gap,
                // and x-2 itself is free.
                if (y - 1 >= 0 && !nodes[x - 1, y - 1].isWall && x - 2 >= 0 && !nodes[x - 2, y].isWall)
                {
                    neighbirs.Add(nodes[x - 2, y]);
                }
            }
            
            if (x + 1 <= length && !nodes[x + 1, y].isWall)
            {
                neighbirs.Add(nodes[x + 1, y]);
                if (y - 1 >= 0 && !nodes[x + 1, y - 1].isWall && x + 2 < length + 1 && !nodes[x + 2, y].isWall)
                {
                    neighbirs.Add(nodes[x + 2, y]);
                }
            }
        }
        

        return neighbirs;
    }

    // 飞行寻路
    public List<Node> FindFlyPath(Vector3 start, Vector3 end)
    {
        Node startPoint = GetClosePoint(start), endPoint = GetClosePoint(end);
        _openList = new List<Node>();
        _closedlist = new List<Node>();
        _openList.Add(startPoint);
        startPoint.gCost = 0;

        while (_openList.Count > 0)
        {
            //拿到开放列表中，fCost最低的点
            Node currentNode = _openList[0];
            for (int i = 1; i < _openList.Count; i++)
            {
                if (_openList[i].fCost < currentNode.fCost)
                {
                    currentNode = _openList[i];
                }
            }


            //写入关闭列表，"冰川世纪"结束
            _openList.Remove(currentNode);
            _closedlist.Add(currentNode);

            //如果关闭列表中有了目标点，就返回寻路的结果
            if (currentNode == endPoint)
            {
                return RetracePath(startPoint, currentNode);
            }

            //获取相邻的点
            foreach (Node neighbor in GetFlyNeighbors(currentNode))
            {
                if (_closedlist.Contains(neighbor))
                {
                    continue;
                }

                float neighborGCost = currentNode.gCost + GetDistance(currentNode, neighbor);

                //超出搜索范围的点不考虑
                if (neighborGCost + GetDistance(neighbor, endPoint) > 150f)
                {
                    continue;
                }

                //如果开放列表不包含相邻节点且计算耗时较少
                if (!_openList.Contains(neighbor))
                {
                    _openList.Add(neighbor);
                }
                else if (neighborGCost >= neighbor.gCost)
                {
                    continue;
                }

                neighbor.gCost = neighborGCost;
                neighbor.hCost = GetDistance(neighbor, endPoint);
                neighbor.parent = currentNode;
            }
        }

        //没搜索到，返回空
        return null;
    }

    /// <summary>
    /// Flying moves are all eight surrounding cells that lie inside the grid and are not walls. A
    /// diagonal is judged by its own cell only; the two cells beside it are not checked.
    /// </summary>
    private List<Node> GetFlyNeighbors(Node currentNode)
    {
        List<Node> neighbirs = new List<Node>();

        List<int> placement = GetGridPlace(currentNode);
        int x = placement[0];
        int y = placement[1];

        if (y - 1 >= 0 && !nodes[x, y - 1].isWall)
        {
            neighbirs.Add(nodes[x, y - 1]);
        }
        if (y + 1 <= width && !nodes[x, y + 1].isWall)
        {
            neighbirs.Add(nodes[x, y + 1]);
        }
        if (x - 1 >= 0 && y + 1 <= width && !nodes[x - 1, y + 1].isWall)
        {
            neighbirs.Add(nodes[x - 1, y + 1]);
        }
        if (x + 1 <= length && y + 1 <= width && !nodes[x + 1, y + 1].isWall)
        {
            neighbirs.Add(nodes[x + 1, y + 1]);
        }
        if (x - 1 >= 0 && !nodes[x - 1, y].isWall)
        {
            neighbirs.Add(nodes[x - 1, y]);
        }
        if (x + 1 <= length && !nodes[x + 1, y].isWall)
        {
            neighbirs.Add(nodes[x + 1, y]);
        }
        if (x - 1 >= 0 && y - 1 >=0 && !nodes[x - 1, y - 1].isWall)
        {
            neighbirs.Add(nodes[x - 1, y - 1]);
        }
        if (x + 1 <= length && y - 1 >= 0 && !nodes[x + 1, y - 1].isWall)
        {
            neighbirs.Add(nodes[x + 1, y - 1]);
        }

        return neighbirs;
    }

    // 返回路径
    private List<Node> RetracePath(Node startPoint, Node endPoint)
    {

        // Follows parent links from the goal back to the start, then reverses the list. The start
        // node is left out and the goal comes last. If start and goal are the same node, the list
        // is empty.
        List<Node> path = new List<Node>();

        //从终点往前返回
        Node currentNode = endPoint;
        while (currentNode != startPoint)
        {
            path.Add(currentNode);
            currentNode = currentNode.parent;
        }

        //反转路径
        path.Reverse();
        return path;
    }

    // 获取当前点行列
    private List<int> GetGridPlace(Node currentNode)
    {
        // Inverts the coordinate formula in GriddingMap.GetMap. The cast binds before the integer
        // division, as it does there. Example with griddingSize 2 and postion.x -5: cell 3 has
        // gridX (-5+3)*2+1 = -3, then (-3-1)/2 = -2, and -2-(-5) = 3.
        Vector3Int postion = new Vector3Int((int)(centre.x - length) / 2, (int)(centre.y - width) / 2, 0);
        int x = Roundoff((currentNode.gridX - griddingSize / 2)/ griddingSize - postion.x), y = Roundoff((currentNode.gridY - griddingSize / 2) / griddingSize - postion.y);
        List<int> list = new List<int>();
        list.Add(x);
        list.Add(y);
        return list;
    }

    // 计算两点间直线距离
    public float GetDistance(Node currentNode, Node neighbor)
    {
        // Octile-style distance scaled by 2. The longer axis costs 2 per unit and the shorter axis
        // adds 2√2−2 (about 0.83) per unit. Example: dx 3 and dy 1 give 6+0.83 = 6.83, the cost of
        // two straight steps plus one diagonal.
        float dis_x = Mathf.Abs(currentNode.gridX - neighbor.gridX), dis_y = Mathf.Abs(currentNode.gridY - neighbor.gridY);
        if (dis_x > dis_y)
        {
            return dis_x * 2 + dis_y * (2 * Mathf.Sqrt(2) - 2);
        }
        else
        {
            return dis_y * 2 + dis_x * (2 * Mathf.Sqrt(2) - 2);
        }

    }
}
