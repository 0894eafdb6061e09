/*
 * Gives each type T one lazily made shared object. The first read of Instance or instance creates
 * it through the parameterless constructor, and later reads return that same object.
 */
using System;
using UnityEngine;

public abstract class Singleton<T> where T : new()
{
    private static T singleton;
    public static T Instance
    {
        get
        {
            return instance;
        }
    }
    public static T instance
    {
        get
        {
            if (Singleton<T>.singleton == null)
            {
                Singleton<T>.singleton = Activator.CreateInstance<T>();
            }
            return Singleton<T>.singleton;
        }
    }
    protected Singleton()
    {
    }
}
