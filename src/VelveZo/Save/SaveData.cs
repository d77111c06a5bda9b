/*
 * Base type for saved data, with a container name and a set of named blobs that the base returns
 * as a fresh empty dictionary on each read.
 */
using System.Collections.Generic;
using VelveZo.JalriRix;
using UnityEngine;

namespace VelveZo.Save
{
    public class SaveData
    {
        public string containerName = string.Empty;

        public SaveData(Dictionary<string, object> data){}

        public SaveData() { }

        public virtual Dictionary<string, SaveBlob> blobs
        {
            get { return new Dictionary<string, SaveBlob>(); }
        }

        /// <summary>
        /// JsonUtility writes only the serializable fields of this object's runtime type, and
        /// FromJson fills a new T from them, so fields that T lacks are dropped.
        /// </summary>
        public T Copy<T>() where T : SaveData
        {
            string json = JsonUtility.ToJson(this);
            T saveData = JsonUtility.FromJson<T>(json);

            return saveData;
        }
    }
}
