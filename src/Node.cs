/// <summary>
/// Grid cell for the A* search: coordinates, a wall flag, gCost plus hCost as fCost, and a parent
/// link back along the path.
/// </summary>
public class Node
{
    public int gridX;
    public int gridY;
    public bool isWall;
    public float gCost, hCost;
    public Node parent;

    public float fCost
    {
        get
        {
            return gCost + hCost;
        }
    }

    public Node(bool isWall, int gridX, int gridY)
    {
        this.isWall = isWall;
        this.gridX = gridX;
        this.gridY = gridY;
    }
}
