/*
 * Loads JSON game data bundled under the Resources Data folder, and saves, loads and deletes
 * per-key text files in the app's persistent data directory. Saves run JsonUtility, then optional
 * StringCipher encryption, then a file named key plus .txt; loads reverse that order. A key must
 * be saved and loaded with the same encryption flag, because the stored text is either cipher text
 * or plain JSON.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

namespace RenraVio
{
    public class LocalDataLoader
    {
        private const string encryption_pass = "ENCRYPTION_PASSWORD_PLACEHOLDER";

        public LocalDataLoader()
        {
        }

        //load data arrays
        public T[] LoadArrayData<T>(string filename)
        {
            string dataAsString = RetrieveFromResources(filename);
            return LoadArrayFromJSON<T>(dataAsString);
        }

        //load single object
        public T LoadResourceData<T>(string filename)
        {
            string dataAsString = RetrieveFromResources(filename);
            return LoadFromJSON<T>(dataAsString);
        }

        public void SavePersistentData<T>(String key, T data, bool toResources = false, bool withEncryption = true, bool logging = false)
        {
            // Bundled resource data is kept unencrypted, so the encryption flag is ignored when
            // the target is resources.
            if (toResources) withEncryption = false;

            var jsonData = JsonUtility.ToJson(data);
            var finalData = withEncryption ? StringCipher.Encrypt(jsonData, encryption_pass) : jsonData;

            StreamWriter SaveData = null;
            if (toResources)
            {
            }
            else
            {
                // File.CreateText replaces any existing file, so each save overwrites the previous
                // value for the key; for example, key "settings" writes settings.txt in
                // persistentDataPath.
                SaveData = File.CreateText(Application.persistentDataPath + "/" + key + ".txt");
            }

            if (SaveData == null)
                return;

            SaveData.Write(finalData);
            SaveData.Close();
            if (logging) Debug.Log("Saved data with key " + key);
        }

        public T LoadPersistentData<T>(String key, bool fromResources = false, bool withEncryption = true, bool logging = false)
        {
            if (fromResources) withEncryption = false;

            try
            {
                string jsonData = string.Empty;
                if (fromResources)
                {
                    jsonData = RetrieveFromResources(key);
                }
                else
                {
                    string filePath = Application.persistentDataPath + "/" + key + ".txt";
                    if (File.Exists(filePath))
                        jsonData = File.ReadAllText(filePath);
                }

                // A missing file or empty text returns default(T) without the error log used for
                // parse failures.
                if (string.IsNullOrEmpty(jsonData))
                    return default(T);

                var finalData = withEncryption ? StringCipher.Decrypt(jsonData, encryption_pass) : jsonData;
                var data = JsonUtility.FromJson<T>(finalData);
                if (logging) Debug.Log("Loaded data with key " + key);

                return data;
            }
            catch (Exception)
            {
                // A missing resource, failed decryption and malformed JSON all end here, so
                // callers get default(T) just as for absent data.
                Debug.LogError("Could not parse data with key " + key);
                return default(T);
            }
        }

        public void DeletePersistentData(String key)
        {
            string filePath = Application.persistentDataPath + "/" + key + ".txt";
            // A key with no file is a no-op.
            if (File.Exists(filePath))
                File.Delete(filePath);
        }

        string RetrieveFromResources(string filename)
        {
            var textAsset = Resources.Load<TextAsset>("Data/" + filename);
            // Resources.Load returns null for a missing asset, so a bad filename throws here;
            // LoadPersistentData catches that, but LoadArrayData and LoadResourceData do not.
            return textAsset.text;
        }

        T[] LoadArrayFromJSON<T>(string dataString)
        {
            return JSONHelper.JSONToArray<T>(dataString);
        }

        T LoadFromJSON<T>(string dataString)
        {
            return JsonUtility.FromJson<T>(dataString);
        }
    }
}
