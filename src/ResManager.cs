/*
 * Loads assets from Resources. LoadRes returns non-component assets as loaded; for a GameObject or
 * component type it loads the prefab, instantiates it under parent when isNew is set, and returns
 * the object or the first matching component in it or its children. The Audio, Sprite and
 * Texture2D helpers prefix a folder and, like LoadPrefab, go through Load's path-keyed cache
 * unless cache is false.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

/// <summary>
/// 资源管理
/// </summary>
public static class ResManager
{
    private static Dictionary<string, Object> caches = new Dictionary<string, Object>();

    /// <summary>
    /// 加载资源,预制体返回物体或其组件
    /// </summary>
    /// <param name="isNew">是否实例化</param>
    public static T LoadRes<T>(string path, Transform parent = null, bool isNew = false) where T : Object
    {
        if (!typeof(Component).IsAssignableFrom(typeof(T)) && typeof(T) != typeof(GameObject))
            return Resources.Load<T>(path);
        GameObject go = Resources.Load<GameObject>(path);
        if (isNew)
            go = Object.Instantiate(go, parent);
        return go as T ?? go.GetComponentInChildren<T>();
    }
    public static List<T> LoadObjects<T>(string path) where T : Object
    {
        return new List<T>(Resources.LoadAll<T>(path));
    }
    /// <summary>
    /// 实例化预制体
    /// </summary>
    public static GameObject LoadPrefab(string path, bool cache = true, Vector3 position = default)
    {
        return Object.Instantiate(Load<GameObject>(path, cache), position, Quaternion.identity);
    }
    public static AudioClip LoadAudio(string path, bool cache = true) => Load<AudioClip>("Audio/" + path, cache);
    public static Sprite LoadSprite(string path, bool cache = true) => Load<Sprite>("Sprite/" + path, cache);
    public static Texture2D LoadTexture2D(string path, bool cache = true) => Load<Texture2D>("Texture/" + path, cache);
    public static void AsyncLoadScene(string name, Action callback)
    {
        SceneManager.LoadSceneAsync(name).completed += op => callback?.Invoke();
    }
    private static T Load<T>(string path, bool cache) where T : Object
    {
        if (!cache)
            return Resources.Load<T>(path);
        // A null result is cached too and not retried; the key is the path alone, so one path
        // asked for as another type gives null.
        if (!caches.TryGetValue(path, out Object obj))
            caches[path] = obj = Resources.Load<T>(path);
        return obj as T;
    }
}
