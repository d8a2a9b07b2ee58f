/*
 * JsonUtility serializes objects, not bare lists, so the list is carried in this wrapper's data
 * field.
 */
using System.Collections.Generic;
using UnityEngine;

//List轉Json: {"data":[...]}
[System.Serializable]
public class ListArrayToJson<T>
{
    public List<T> data;

    public ListArrayToJson(List<T> list)
    {
        data = list;
    }

    public string ToJson()
    {
        return JsonUtility.ToJson(this);
    }
}
