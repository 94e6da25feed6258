/*
 * Serializable map data: a MapDataInfo holds a list of MapData maps, each a two-dimensional grid
 * of NodeData cells whose sprite layers are NodeSpriteData entries with a name, depth and flip
 * value. MapData.current is a static slot for the map in use at runtime and is shared by all
 * instances. Release empties the whole structure.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class NodeSpriteData
{
    public int spDepth;
    public int flip;
    public string spName;
    
    public NodeSpriteData()
    {
        spName = string.Empty;
    }
}

[System.Serializable]
public class NodeData
{
    public int x;
    public int y;
    public string toMap;
    public int typeId;
    public int hashId;
    public int toX;
    public int toY;
    public List<NodeSpriteData> spriteDataList;
    
    public NodeData()
    {
        toX = -1;
        toY = -1;
        toMap = string.Empty;
        spriteDataList = new List<NodeSpriteData>();
    }

    public override string ToString()
    {
        // spriteDataList is left out of the text.
        return string.Format(@"[NodeData : x={0}, y={1}, toMap={2}, typeId={3}, hashId={4}, toX={5}, toY={6}]", x, y, toMap, typeId, hashId, toX, toY);
    }
}

[System.Serializable]
public class MapData
{
    public string key;
    public NodeData[,] nodeDatas;
    public string atlas;
    
    public MapData()
    {
        key = string.Empty;
        atlas = string.Empty;
    }
    
    // runtime...
    public static MapData current = null;
}

[System.Serializable]
public class MapDataInfo
{
    public string front;
    public List<MapData> mapDataList;
    
    public MapDataInfo()
    {
        front = string.Empty;
        mapDataList = new List<MapData>();
    }

    public void Release()
    {
        MapData.current = null;
        front = string.Empty;
        
        MapData md = null;
        NodeData nd = null;
        // Walks the list backwards so RemoveAt(i) never shifts an entry that has not been visited
        // yet; for three maps the order is 2, 1, 0.
        for (int i=mapDataList.Count-1; i>=0; i--) {
            md = mapDataList[i];
            // Dimension 0 of nodeDatas is treated as rows and dimension 1 as columns; every cell
            // has its sprite list cleared before its map is removed.
            int maxRow = md.nodeDatas.GetLength(0);
            int maxColumn = md.nodeDatas.GetLength(1);            
            for (int row=0; row<maxRow; row++) {
                for (int column=0; column<maxColumn; column++) {
                    nd = md.nodeDatas[row, column];
                    nd.spriteDataList.Clear();
                }                
            }
            mapDataList.RemoveAt(i);
        }
    }
}
