/*
 * Maps grid coordinates to map positions: (1.5, 1.5) becomes (15, -18.9), keeping the given z.
 */
using UnityEngine;

public class MapUtils : Singleton<MapUtils>
{
    public Vector3 GetMapPosition(Vector3 dataPos, int z)
    {
        float x=0f;
        float y=0f;
        
        x= ((dataPos.x-1.5f) * 30.1f) +15;
        y= -(((dataPos.y-1.5f) * 39.9f) +18.9f);
        return new Vector3(x, y, z);
    }
   
}
