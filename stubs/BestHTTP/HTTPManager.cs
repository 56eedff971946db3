// Stand-in for the BestHTTP plugin's manager: requests go to HttpClient, callbacks run on the main loop.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP
{
    /// <summary>
    /// Callbacks run from the delegator's Update after each task has completed.
    /// </summary>
    public static class HTTPManager
    {
        private static readonly HttpClient Client = new HttpClient();
        private static readonly List<HTTPRequest> Running = new List<HTTPRequest>();
        private static HTTPUpdateDelegator m_delegator;

        public static void SendRequest(HTTPRequest request)
        {
            if (m_delegator == null)
            {
                m_delegator = new GameObject("HTTP Update Delegator").AddComponent<HTTPUpdateDelegator>();
            }
            request.Answer = Send(request);
            Running.Add(request);
        }

        private static async Task<HTTPResponse> Send(HTTPRequest request)
        {
            try
            {
                HttpMethod method = new HttpMethod(request.MethodType.ToString().ToUpperInvariant());
                using (HttpResponseMessage message = await Client.SendAsync(new HttpRequestMessage(method, request.Uri)))
                {
                    return new HTTPResponse { IsSuccess = message.IsSuccessStatusCode, DataAsText = await message.Content.ReadAsStringAsync() };
                }
            }
            catch (Exception e)
            {
                // A failed send gives a non-success response carrying the exception message, where
                // BestHTTP passes a null response.
                return new HTTPResponse { DataAsText = e.Message };
            }
        }

        internal static void OnUpdate()
        {
            foreach (HTTPRequest request in Running.FindAll(r => r.Answer.IsCompleted))
            {
                Running.Remove(request);
                request.Callback(request, request.Answer.Result);
            }
        }
    }
}
