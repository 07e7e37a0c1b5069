/*
 * Posts key and value pairs to a server function and reports a parsed JSON object or an error code
 * through callbacks. Call validates the function name and parameters, builds a form, and starts a
 * coroutine on the BRATEVELUnityUtil instance, so that object must exist first. The coroutine
 * waits for the request or the timeout, then checks in turn for timeout, network error, empty text
 * and non-object JSON before calling the success delegate. Each failure, including validation,
 * goes to the fail delegate with userData passed back unchanged.
 */
using UnityEngine;
using System.Collections;

using Com.BRATEVEL.UnityLib.Util;

/*
 * Description - Simple little Web Serive Wrapper - handles simple sending of parameters of type INT or STRING to the server
 * The server returns a JSON object.
 */

namespace Com.BRATEVEL.UnityLib.Util
{
    public class BRATEVELWebService
    {
        #region Constants
        
        /// <summary>
        /// Seconds of real time before a request is treated as timed out.
        /// </summary>
        private const float DEFAULT_TIMEOUT_DELAY = 30.0f;

        #endregion
        
        #region Delegate Definitions

        public delegate void SuccessDelegate(JSONObject serverResponse, object userData);
        public delegate void FailDelegate(ErrorCode error, string errorMessage, object userData);

        #endregion
        
        #region Properties
        
        // private variables
        private string url;
        /// <summary>
        /// Read when a request's coroutine starts its timeout check; the timed overload changes it
        /// only around its nested Call.
        /// </summary>
        private float timeout = DEFAULT_TIMEOUT_DELAY;

        // public properties
        public string URL
        {
            get { return url; }
        }

        #endregion
        
        #region Computed Properties

        #endregion
        
        #region Init Methods

        public BRATEVELWebService(string connectToURL)
        {
            SetURL(connectToURL);
        }

        #endregion

        #region Public Methods

        // calls the web service method with the specified name and parameters
        // relies on a JSON response with an error_code field which specify outcome
        public void Call(string functionName, SuccessDelegate successDelegate, FailDelegate failDelegate, object userData, float timeout, params object[] inputParameters)
        {
            // The nested Call starts the coroutine, which runs until its first yield at once, so
            // the timeout check captures this value before it is reset below.
            this.timeout = timeout;

            Call(functionName, successDelegate, failDelegate, userData, inputParameters);

            this.timeout = DEFAULT_TIMEOUT_DELAY;
        }

        // overload
        public void Call(string functionName, SuccessDelegate successDelegate, FailDelegate failDelegate, object userData, params object[] inputParameters)
        {
            // do some basic checking <= this is an amateur function, not to pass anything off as robust
            if(string.IsNullOrEmpty(functionName))
            {
                failDelegate(ErrorCode.InvalidServerFunctionName, "Invalid function name.", userData);
                return;
            }

            // The base URL already ends in '/', so a leading slash would double it.
            if(functionName[0] == '/')
            {
                failDelegate(ErrorCode.InvalidServerFunctionName, "Do not specify the '/' in the server function name.", userData);
                return;
            }

            // Parameters alternate key then value, so an odd count such as three cannot form
            // complete pairs.
            if(inputParameters.Length % 2 != 0)
            {
                failDelegate(ErrorCode.InvalidNumberOfParameters, null, userData);
                return;
            }

            WWWForm postData = new WWWForm();

            // construct the post data by parsing the parameters - starting with a key
            for(int i = 0; i < inputParameters.Length / 2; ++i)
            {
                // check the key type
                string key = inputParameters[i * 2] as string;

                // A non-string key becomes null through the as cast and is rejected like an empty
                // one; the message reports its index in inputParameters, for example 2 for the
                // second pair.
                if(string.IsNullOrEmpty(key))
                {
                    failDelegate(ErrorCode.InvalidKeyType, "Invalid key at index " + (i * 2) + " - \"" + key + "\".", userData);
                    return;
                }

                // For ("id", 5, "name", "bob"), pass 0 reads indices 0 and 1 and pass 1 reads
                // indices 2 and 3.
                object param = inputParameters[i * 2 + 1];

                // Only int and string values are accepted; anything else, including null, fails
                // the whole call before any request is sent.
                if(param is int)
                {
                    postData.AddField(key, (int)param);
                }
                else if(param is string)
                {
                    postData.AddField(key, param as string);
                }
                else
                {
                    failDelegate(ErrorCode.InvalidParameterType, "Invalid parameter at index " + (i * 2 + 1) + " - " + param + ".", userData);
                    return;
                }
            }

            // fire off the coroutine for network activity
            BRATEVELUnityUtil.Instance.StartCoroutine(CoroutineWebServiceCall(url + functionName, postData, failDelegate, successDelegate, userData));
        }

        #endregion

        #region Coroutines

        private IEnumerator CoroutineWebServiceCall(string url, WWWForm postData, FailDelegate failDelegate, SuccessDelegate successDelegate, object userData)
        {
            WWW www = new WWW(url, postData);

            yield return BRATEVELUnityHelper.Instance.StartCoroutine(BeginTimeOutCheck(www, timeout));

            // The timeout check ends early only once the request is done, so a request still
            // running here has exceeded the timeout.
            if(!www.isDone)
            {
                failDelegate(ErrorCode.ServerTimeout, "The www request timed out.", userData);
                yield break;
            }

            if(www.error != null)
            {
                failDelegate(ErrorCode.NetworkError, www.error, userData);
                yield break;
            }

            if(string.IsNullOrEmpty(www.text))
            {
                failDelegate(ErrorCode.ResponseError, "Null or empty server response.", userData);
                yield break;
            }

            // Only a top-level JSON object counts as success; any other JSON type is reported as
            // ResponseError.
            JSONObject response = new JSONObject(www.text);

            if(response.type != JSONObject.Type.OBJECT)
            {
                failDelegate(ErrorCode.ResponseError, "Server returned invalid JSON object.", userData);
                yield break;
            }

            successDelegate(response, userData);
        }

        private IEnumerator BeginTimeOutCheck(WWW www, float timeout)
        {
            // it is necessary to use realtime since Time.timeScale can be 0 and the www request wont proceed
            float startTime = Time.realtimeSinceStartup;

            // With a 30 second timeout this checks once per frame and stops when the request
            // finishes or just over 30 real seconds have passed.
            while(Time.realtimeSinceStartup - startTime <= timeout)
            {
                yield return null;

                if(www.isDone)
                {
                    yield break;
                }
            }
        }

        #endregion

        #region Utilities

        public static void LogWebServiceError(ErrorCode error, string errorMessage)
        {
            // Logs the error code name and the message as one warning.
            Debug.LogWarning(error + " : " + errorMessage);
        }

        #endregion
        
        #region Private Methods

        private void SetURL(string newURL)
        {
            url = newURL;

            // and the final '/' if necessary
            if(url[url.Length - 1] != '/')
                url += '/';
        }

        #endregion

        #region Enums

        public enum ErrorCode
        {
            InvalidServerFunctionName,
            InvalidNumberOfParameters,
            InvalidKeyType,
            InvalidParameterType,
            NetworkError,
            ServerError,
            ResponseError,
            ServerTimeout
        }

        #endregion
    }
}
