/*
 * Builds the shared grid of Node objects from one or more tilemaps over a length by width area
 * around centre, and exposes it through a static instance. Awake also creates a hidden,
 * translucent blue UI Image. ShowMap moves centre to the Image's position, resizes the Image to
 * the area, rebuilds the grid and reveals the Image.
 */
using UnityEngine;
using UnityEngine.Tilemaps;
using UnityEngine.UI;

public class GriddingMap : MonoBehaviour
{
    // 单例
    public static GriddingMap instance;

    // 地图
    public Tilemap[] tilemap;

    public Vector3 centre;
    public int length, width;
    public int griddingSize;
    public Node[,] nodes;


    // 搜索范围图片区域
    private GameObject point;
    private Image image;
    private RectTransform rectTransform;
    private Color color;

    // 单例
    private void Awake()
    {
        if (instance != null)
        {
            return;
        }
        else
        {
            instance = this;
        }

        point = new GameObject();
        point.name = "StartPoint";
        point.transform.parent = this.transform;
        point.transform.position = centre;
        image = point.AddComponent<Image>();
        color = Color.blue;
        color.a = 0.2f;
        image.color = color;
        rectTransform = point.GetComponent<RectTransform>();

        image.enabled = false;

        GetMap();
    }

    // 生成节点地图
    public void GetMap()
    {
        // A cell with a tile on any tilemap becomes a wall, and an empty cell on a later tilemap
        // keeps an earlier wall. Example: centre (10, 4), length 20 and width 8 give postion (-5,
        // -2), so cell (0, 0) reads tile (-5, -2). With griddingSize 1, griddingSize/2 is 0, so
        // node coordinates equal tile indices.
        nodes = new Node[length + 1, width + 1];
        for (int i = 0; i < tilemap.Length; ++i)
        {
            Vector3Int postion = new Vector3Int((int)(centre.x - length) / 2, (int)(centre.y - width) / 2, 0);

            for (int x = 0; x <= length; ++x)
            {
                for (int y = 0; y <= width; ++y)
                {
                    // 无平台
                    if (tilemap[i].GetTile(new Vector3Int(postion.x + x, postion.y + y, 0)) == null)
                    {
                        // 原本不为障碍
                        if (nodes[x, y] == null || !nodes[x, y].isWall)
                        {
                            nodes[x, y] = new Node(false, (postion.x + x) * griddingSize + griddingSize / 2, (postion.y + y) * griddingSize + griddingSize / 2);
                        }

                    }
                    else
                    {
                        nodes[x, y] = new Node(true, (postion.x + x) * griddingSize + griddingSize / 2, (postion.y + y) * griddingSize + griddingSize / 2);
                    }
                }
            }
        }
    }

    public void ShowMap()
    {
        centre = point.transform.position;
        rectTransform.sizeDelta = new Vector2(length * griddingSize, width * griddingSize);
        GetMap();
        image.enabled = true;
    }
}
