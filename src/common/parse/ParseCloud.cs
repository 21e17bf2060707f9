/*
 * Posts to server cloud functions at the base URL from RemoteConfig, followed by /functions/ and
 * the function name, running each request as a coroutine on this component. Start keeps the object
 * across scene loads and publishes it as instance, which stays null until then. Both senders pass
 * the response body to onSuccess, or the error text and body to onError on a network or HTTP
 * error. They differ only in sending form fields or a raw JSON body.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using QuaroNor;
using Pathfinding.Serialization.JsonFx;
using UnityEngine;
using UnityEngine.Networking;

namespace QuaroNor.Parse
{
    public class ParseCloud : MonoBehaviour
    {
        internal static ParseCloud instance = null;

        void Start()
        {
            DontDestroyOnLoad(gameObject);
            instance = this;
        }

        internal void sendRequest(string cloudFunction, Dictionary<string, string> formFields, Response response)
        {
            StartCoroutine(internalSendRequest(cloudFunction, formFields, response));
        }

        /// <summary>
        /// In this form-field variant, an exception thrown by onSuccess is not caught.
        /// </summary>
        IEnumerator internalSendRequest(string cloudFunction, Dictionary<string, string> formFields, Response response)
        {
            string url = RemoteConfig.getInstance().getParseURL() + "/functions/" + cloudFunction;
            UnityWebRequest request = UnityWebRequest.Post(url, formFields);
            request.SetRequestHeader("X-Parse-Application-Id", "YOUR_PARSE_APPLICATION_ID");
            request.SetRequestHeader("X-Parse-REST-API-Key", "YOUR_PARSE_REST_API_KEY");
            yield return request.SendWebRequest();
            if (request.isNetworkError || request.isHttpError)
            {
                if (response != null && response.onError != null)
                {
                    response.onError(request.error, request.downloadHandler.text);
                }
            }
            else
            {
                if (response != null && response.onSuccess != null)
                {
                    response.onSuccess(request.downloadHandler.text);
                }
            }
        }

        internal void sendRequestWithUploadHandler(string cloudFunction, string jsonParams, Response response)
        {
            StartCoroutine(internalSendRequestWithUploadHandler(cloudFunction, jsonParams, response));
        }

        IEnumerator internalSendRequestWithUploadHandler(string cloudFunction, string jsonParams, Response response)
        {
            string url = RemoteConfig.getInstance().getParseURL() + "/functions/" + cloudFunction;
            // The raw upload handler set below replaces the string given to Post as the request
            // body.
            UnityWebRequest request = UnityWebRequest.Post(url, "POST");
            request.SetRequestHeader("X-Parse-Application-Id", "YOUR_PARSE_APPLICATION_ID");
            request.SetRequestHeader("X-Parse-REST-API-Key", "YOUR_PARSE_REST_API_KEY");
            byte[] bytes = getBytes(jsonParams);
            UploadHandlerRaw uploadHandler = new UploadHandlerRaw(bytes);
            uploadHandler.contentType = "application/json";
            request.uploadHandler = uploadHandler;
            yield return request.SendWebRequest();
            if (request.isNetworkError || request.isHttpError)
            {
                if (response != null && response.onError != null)
                {
                    response.onError(request.error, request.downloadHandler.text);
                }
            }
            else
            {
                if (response != null && response.onSuccess != null)
                {
                    // Exceptions from the success handler are caught and logged, so they do not
                    // escape the coroutine.
                    try
                    {
                        response.onSuccess(request.downloadHandler.text);
                    }
                    catch (Exception e)
                    {
                        Debug.LogError("ParseCloud error: " + e.Message);
                    }
                }
            }
        }

        protected static byte[] getBytes(string str)
        {
            return Encoding.UTF8.GetBytes(str);
        }
    }
}
