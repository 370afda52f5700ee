/*
 * Reuses inactive GameObjects kept in lists keyed by name instead of instantiating them again.
 * Prefabs come from Resources under Prefabs/Pool/. They are loaded on demand when GetObjByResPool
 * finds no pooled copy, or ahead of time through AsynResObj, whose coroutine spreads instantiation
 * over frames. RecycleObj, called directly or after a delay, deactivates an object, parents it
 * under this manager and appends it to its key's list. GetObjByResPool takes objects from the
 * front of that list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


namespace garmeLin
{
    public class PoolManager : MonoSingleton<PoolManager>
    {

        const string PoolResPath = "Prefabs/Pool/";
        /// <summary>
        /// 缓存池容器，key 为存放物体的名称，列表为该物体存储的列表
        /// </summary>
        Dictionary<string, List<GameObject>> mDictPool = new Dictionary<string, List<GameObject>>();

        /// <summary>
        /// 异步实例化一次生成的物体个数
        /// </summary>
        int aysnTimes = 10;

        /// <summary>
        /// 1、首先去缓存池获取该物体
        /// 2、如果没有缓存，则直接实例化一个新的返回
        /// 3、如果缓存池存在，则需要判断是否已经被销毁
        /// </summary>
        /// <param name="objName">物体在缓存池中的key 名称</param>
        /// <returns>返回key 名称对应的物体</returns>
        public GameObject GetObjByResPool(string objName)
        {
            GameObject go = null;
            if (mDictPool.ContainsKey(objName) && mDictPool[objName].Count > 0)
            {
                go = mDictPool[objName][0];
                go.SetActive(true);
                // Removing the entry means a pooled object is handed out only once until it is
                // recycled again.
                mDictPool[objName].Remove(go);
                return go;
            }
            // On a miss, which includes an existing but empty list, the prefab is loaded from
            // Prefabs/Pool/ plus the key. The new object joins the pool only when RecycleObj is
            // later called on it.
            return Instantiate(Resources.Load<GameObject>(PoolResPath + objName)).Name(objName);
        }

        public void DelayRecycleObj(GameObject obj, float delay, System.Action action, string objName = null)
        {
            StartCoroutine(IEDelayRecycle(obj, delay, action, objName));
        }

        IEnumerator IEDelayRecycle(GameObject obj, float delay, System.Action action, string objName = null)
        {
            yield return new WaitForSeconds(delay);
            // The action runs before recycling and is invoked without a null check, so callers
            // must pass one.
            action();
            RecycleObj(obj, objName);
        }

        /// <summary>
        /// 回收物体的方法
        /// </summary>
        /// <param name="obj">需要回收的物体</param>
        /// <param name="objName">物体在缓存池中的key 名称</param>
        public void RecycleObj(GameObject obj, string objName = null)
        {
            obj.transform.SetParent(this.transform);
            obj.gameObject.SetActive(false);
            string objKeyName = null;
            if (objName != null)
            {
                objKeyName = objName;
                obj.Name(objName);
            }
            else
            {
                // Without objName, the object's current name is the key, so an object named
                // differently from its fetch key lands in a different list.
                objKeyName = obj.name;
            }
            if (mDictPool.ContainsKey(objKeyName))
            {
                mDictPool[objKeyName].Add(obj);
            }
            else
            {
                mDictPool.Add(objKeyName, new List<GameObject>() { obj });
            }
        }

        /// <summary>
        /// 协程异步实例化物体，通过该方法可以将一次加载的物体打散至数帧进行加载，避免一次性加载过多物体导致的卡顿
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="count"></param>
        public void AsynResObj(GameObject obj, int count = 1)
        {
            StartCoroutine(IEAsynResObj(obj, count));
        }

        /// <summary>
        /// 协程异步实例化物体，通过该方法可以将一次加载的物体打散至数帧进行加载，避免一次性加载过多物体导致的卡顿
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="count"></param>
        public void AsynResObj(string objPath, int count = 1)
        {
            StartCoroutine(IEAsynResObj(Resources.Load<GameObject>(PoolResPath + objPath), count));
        }

        /// <summary>
        /// 协程异步实例化物体，通过该方法可以将一次加载的物体打散至数帧进行加载，避免一次性加载过多物体导致的卡顿
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="count"></param>
        IEnumerator IEAsynResObj(GameObject obj, int count)
        {
            for (int i = 0; i < count; i++)
            {
                GameObject InsObj = Instantiate(obj);
                InsObj.Name(obj.name);
                InsObj.gameObject.SetActive(false);
                InsObj.transform.SetParent(this.transform);
                if (mDictPool.ContainsKey(InsObj.name))
                {
                    mDictPool[InsObj.name].Add(InsObj);
                }
                else
                {
                    mDictPool.Add(obj.name, new List<GameObject>() { InsObj });
                }
                // Index 0 always yields, then every tenth index does. With count 25 the coroutine
                // yields after instances 0, 10 and 20, so the first frame makes one object, the
                // next two frames make ten each, and the last makes four.
                if (i % aysnTimes == 0)
                {
                    yield return null;
                }
            }
        }

    }
}
