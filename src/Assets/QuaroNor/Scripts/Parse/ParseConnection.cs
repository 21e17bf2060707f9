/*
 * Sends named cloud-function calls through ParseCloud.instance and hands back a Response for the
 * caller's callbacks. Each static overload creates a new Response, passes it to ParseCloud along
 * with the parameters, and returns it straight after that call. Callers then chain OnSuccess and
 * OnError on the returned object, so those callbacks are only seen if ParseCloud reads them after
 * sendRequest has returned.
 */
using System.Collections.Generic;
using UnityEngine;

namespace QuaroNor.Parse
{
   public class ParseConnection {
        public ParseConnection(){}
        /// <summary>
        /// Calls value1.ToString(), so a null value throws NullReferenceException before anything
        /// is sent.
        /// </summary>
        public static Response sendRequest(string cloudFunction, string key1, object value1){
            Response response = new Response();
            ParseCloud.instance.sendRequest(cloudFunction,
                       new Dictionary<string, string>() { { key1, value1.ToString() } }, response);
            return response;

        }
        public static Response sendRequest(string cloudFunction,string key1, object value1,string key2, object value2)
        {
            Response response = new Response();
            ParseCloud.instance.sendRequest(cloudFunction,
                       new Dictionary<string, string>() { { key1, value1.ToString() }, { key2, value2.ToString() } }, response);
            return response;

        }
        
        /// <summary>
        /// With no argument, formFields stays null and is passed through unchanged.
        /// </summary>
        public static Response sendRequest(string cloudFunction, Dictionary<string, string> formFields=null)
        {
            Response response = new Response();
            ParseCloud.instance.sendRequest(cloudFunction, formFields, response);

            return response;

        }
        /// <summary>
        /// Sends jsonParams as one raw string rather than as form fields.
        /// </summary>
        public static Response sendRequestWithUploadHandler(string cloudFunction, string jsonParams)
        {
            Response response = new Response();
            ParseCloud.instance.sendRequestWithUploadHandler(cloudFunction, jsonParams, response);

            return response;

        }
        

    }


    public class Response
    {
        public OnSuccess onSuccess;
        public OnError onError;

        /// <summary>
        /// Returns this to allow chaining; calling it again replaces the earlier callback.
        /// </summary>
        public Response OnSuccess(OnSuccess onSuccess)
        {
            this.onSuccess = onSuccess;
            return this;
        }
        public Response OnError(OnError onError)
        {
            this.onError = onError;
            return this;
        }
    }
}
