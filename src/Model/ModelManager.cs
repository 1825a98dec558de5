/*
 * Keeps one shared object per type in a static dictionary, so SetData<T> replaces any earlier
 * value for T. GetData<T> casts the stored value back and throws KeyNotFoundException when
 * HasData<T> is false.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Model
{
    /// <summary>
    /// ModelManager
    /// </summary>
    public class ModelManager
    {
        static Dictionary<System.Type, object> _models = new Dictionary<Type, object>();

        public static MasterData _masterData;

        public static bool HasData<T>()
        {
            return _models.ContainsKey(typeof(T));
        }

        public static T GetData<T>()
        {
            return (T)_models[typeof(T)];
        }

        public static void SetData<T>(T data)
        {
            _models[typeof(T)] = data;
        }
    }
}
