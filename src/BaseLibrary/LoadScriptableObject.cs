/*
 * Asset storing an ID and a resource path, flagged as file or folder.
 */
using UnityEngine;


namespace BaseLibrary
{
    public class LoadScriptableObject : ScriptableObject
    {
        public int ID;
        public string resPath;
        public bool resIsFolder;
    }
}
