/*
 * Stores a derived ScriptableObject as a JSON file named after the type in persistentDataPath.
 * Load creates a fresh instance, overlays the file if one exists and writes it straight back.
 */
using System;
using System.IO;
using UnityEngine;

namespace BaseLibrary
{
    /// <summary>
    /// 存档基类,以json保存在persistentDataPath
    /// </summary>
    public class ArchivesDataBase_SO<T> : ScriptableObject where T : ArchivesDataBase_SO<T>
    {
        [Serializable]
        public class ArchivesVector3
        {
            public float x, y, z;

            public ArchivesVector3(Vector3 value)
            {
                x = value.x;
                y = value.y;
                z = value.z;
            }

            public Vector3 Value => new Vector3(x, y, z);
        }

        /// <summary>
        /// For example, ArchivesData_SO is stored as "ArchivesData_SO.json".
        /// </summary>
        private static string FilePath => Path.Combine(Application.persistentDataPath, typeof(T).Name + ".json");

        /// <summary>
        /// 读取存档,没有则新建
        /// </summary>
        public static T Load()
        {
            T data = CreateInstance<T>();
            if (File.Exists(FilePath))
                JsonUtility.FromJsonOverwrite(File.ReadAllText(FilePath), data);
            // Writing back at once means the file exists afterwards and holds any newly added
            // fields.
            data.Write();
            return data;
        }

        protected void Write()
        {
            File.WriteAllText(FilePath, JsonUtility.ToJson(this, true));
        }
    }
}
