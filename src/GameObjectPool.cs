/*
 * Keeps reusable instances of one prefab under a shared parent that is created at construction,
 * treating an object as free when it is inactive in the hierarchy. Spawn activates a free object
 * or instantiates a new one, the Despawn methods only deactivate, and the query methods scan the
 * same list, so the pool never removes or destroys an object.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 对象池，用于管理一种对象
/// </summary>
public class GameObjectPool
{
    /// <summary>
    /// 管理的游戏对象集合
    /// </summary>
    private List<GameObject> objectList;
    /// <summary>
    /// 被管理的预支对象
    /// </summary>
    private GameObject prefabsObject;
    /// <summary>
    /// 为每个对象分配的父节点
    /// </summary>
    private Transform parentTransform;
    /// <summary>
    /// 对象池构造器
    /// </summary>
    /// <param name="object">预支对象</param>
    /// <param name="initialCapacity">初始对象池的容量</param>
    /// <param name="parentName">对象池的父节点名字</param>
    public GameObjectPool(GameObject @object,int initialCapacity, string parentName)
    {
        prefabsObject = @object;
        objectList = new List<GameObject>(initialCapacity);
        // The parent is a new scene object; if it is deactivated, every pooled object counts as
        // free.
        parentTransform = new GameObject(parentName).transform;//新建一个parent节点
        for (int i = 0; i < initialCapacity; i++)
        {//先创建容量数量的对象进入池子中
            GameObject g = GameObject.Instantiate(prefabsObject);//这里创建了对象
            g.transform.parent = parentTransform;
            g.name = i.ToString();
            g.SetActive(false);
            objectList.Add(g);//添加到池子列表中
        }
    }
    /// <summary>
    /// 从对象池中获取一个对象
    /// </summary>
    /// <returns></returns>
    public GameObject Spawn(Vector3 position)
    {
        GameObject g=null;
        bool find = false;
        // Takes the first inactive object in list order and sets its position before activating
        // it.
        for (int i = 0; i < objectList.Count; i++)
        {
            if (!objectList[i].activeInHierarchy)
            {
                g = objectList[i];
                g.transform.position = position;
                find = true;
                break;
            }
        }
        if (!find)
        {
            g= GameObject.Instantiate(prefabsObject);//这里创建了对象
            g.transform.parent = parentTransform;
            // Prewarmed objects are named 0 to capacity − 1, while an added one takes Count + 1;
            // e.g. with 3 objects the new one is named 4.
            g.transform.name = (objectList.Count + 1).ToString();
            g.transform.position = position;
            objectList.Add(g);
        }
        g.SetActive(true);
        return g;

    }

    /// <summary>
    /// Returns the first active object in list order, or null.
    /// </summary>
    public GameObject GetFirstActive()
    {
        for (int i = 0; i < objectList.Count; i++)
        {
            if (objectList[i].activeInHierarchy)
            {
                return objectList[i];
            }
        }
        return null;
    }

    /// <summary>
    /// 释放使用的对象
    /// </summary>
    public void Despawn(GameObject g)
    {
        // Does not check that g came from this pool.
        g.SetActive(false);
    }

    public void DespawnAt(Vector3 position)
    {
        for (int i = 0; i < objectList.Count; i++)
        {
            // Matches by Vector3 equality rather than a distance window, and deactivates every
            // match, not just the first.
            if (objectList[i].activeInHierarchy && objectList[i].transform.position == position)
            {
                objectList[i].SetActive(false);

            }
        }
    }

    /// <summary>
    /// 所有对象都进入池子
    /// </summary>
    public void DespawnAll()
    {
        for (int i = 0; i < objectList.Count; i++)
        {
            if (objectList[i].activeInHierarchy)
            {
                objectList[i].SetActive(false);

            }
        }
    }

    /// <summary>
    /// 检查指定位置的对象是否已经存在
    /// </summary>
    public bool IsActiveAt(Vector3 pos)
    {
        // Only active objects count, so a despawned object left at pos gives false.
        for (int i = 0; i < objectList.Count; i++)
        {
            if (objectList[i].activeInHierarchy && objectList[i].transform.position == pos)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 检查是否有active的对象
    /// </summary>
    /// <returns></returns>
    public bool HasActive()
    {
        for (int i = 0; i < objectList.Count; i++)
        {
            if (objectList[i].activeInHierarchy)
            {
                return true;
            }
        }
        return false;
    }
}
