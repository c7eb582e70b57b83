/*
 * Posts JSON bodies to a backend base URL and reports the HTTP status and body through a
 * caller-supplied Response, and separately checks network reachability. The server URL and
 * initialized flag are static, so the first Request from any instance runs Init and later calls
 * reuse that URL. Both methods are coroutines: results are only valid after the coroutine
 * finishes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

namespace RenraVio
{
    public class RemoteDataLoader
    {
        /// <summary>
        /// Output holder filled by Request: status is the HTTP response code and data the raw body
        /// text.
        /// </summary>
        public class Response
        {
            public long status;
            public string data;
        }

        static string server = "https://api.game-backend.example/selmebex/";
        static bool initialized = false;

        public RemoteDataLoader()
        {
        }

        void Init()
        {
            var type = (ServerType)ConfigManager.AppConfig.serverType;
            type = ServerType.PRODUCTION;

            switch (type)
            {
                case ServerType.PRODUCTION:
                    server = "https://api.game-backend.example/selmebex/";
                    break;

                case ServerType.TEST:
                    server = "https://api.game-backend.example/TEST/selmebex/";
                    break;

                case ServerType.DEV:
                    server = "https://api.game-backend.example/DEV/selmebex/";
                    break;

                default:
                    break;
            }

            // A non-empty serverUrl from the config replaces the URL picked by the switch.
            if (!string.IsNullOrEmpty(ConfigManager.AppConfig.serverUrl))
                server = ConfigManager.AppConfig.serverUrl;

            initialized = true;
        }

        public IEnumerator Request(string request, string jsonString, RemoteDataLoader.Response response)
        {
            if (!initialized)
                Init();

            // The request path is appended with no separator, so the base URL's trailing slash is
            // what joins them.
            var url = server + request;
            var www = new UnityWebRequest(url, "POST");

            // A value of zero or less keeps UnityWebRequest's default of no timeout.
            if (MonoSingleton<ConfigManager>.I.appConfig.serverTimeoutSeconds > 0)
            {
                www.timeout = MonoSingleton<ConfigManager>.I.appConfig.serverTimeoutSeconds;
            }

            byte[] jsonBytes = (new UTF8Encoding()).GetBytes(jsonString);
            www.uploadHandler = new UploadHandlerRaw(jsonBytes);
            www.downloadHandler = new DownloadHandlerBuffer();
            www.SetRequestHeader("Content-Type", "application/json");
            www.SetRequestHeader("Accept", "text/json");

            yield return www.SendWebRequest();

            // Status and body are copied out before Dispose releases the request and its handlers.
            response.status = www.responseCode;
            response.data = www.downloadHandler.text;

            if (www.isNetworkError && www.error == "Request timeout")
            {
                // On a timeout, the body is replaced by a fixed JSON error object, so callers
                // parsing data get an error code.
                response.data = "{\"errcode\":\"O07\",\"args\":[]}";
            }

            if (MonoSingleton<ConfigManager>.I.appConfig.verboseLogin)
            {
                if (www.isNetworkError)
                {
                    Debug.LogWarning("NETWORK ERROR: " + www.error);
                    Debug.LogWarning("Status: " + response.status);
                }
                else if (www.isHttpError)
                {
                    Debug.LogWarning("HTTP ERROR: " + www.error);
                    Debug.LogWarning("Status: " + response.status);
                }
                else
                {
                    Debug.Log("Request upload complete!");
                }

                Debug.Log("Response data: " + response.data);
            }

            www.Dispose();
        }

        public IEnumerator CheckInternetConnectionCO(System.Action<bool> action)
        {
            WWW www = new WWW("http://google.com");
            yield return www;
            // Any WWW error reports false; the fetched content itself is never inspected.
            if (www.error != null)
            {
                action(false);
            }
            else
            {
                action(true);
            }
            www.Dispose();
        }
    }
}
