using System;
using UnityEngine.Networking;

namespace zaltanix.coreserver.calls
{
    internal static class CallTransport
    {
        public static void Send(CallBase call, Action<CallBase> onOk, Action<CallBase> onFail)
        {
            UnityWebRequest request = UnityWebRequest.Post(call.Url, call.Form());
            request.SendWebRequest().completed += operation =>
            {
                call.Receive(request.isNetworkError || request.isHttpError, request.error, request.downloadHandler.text, onOk, onFail);
                request.Dispose();
            };
        }
    }
}
