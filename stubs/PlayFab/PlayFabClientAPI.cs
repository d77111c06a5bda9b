// Stand-in for the PlayFab client SDK (PlayFab): PlayFabClientAPI calls served by PlayFabServerStandIn, answered on a later frame.
using System;
using System.Collections.Generic;
using PlayFab.ClientModels;

namespace PlayFab
{
    public static class PlayFabSettings
    {
        public static string TitleId { get; set; }
    }

    public enum PlayFabErrorCode { Unknown, ServiceUnavailable, NotAuthenticated, InvalidSessionTicket, InsufficientFunds }

    public class PlayFabError
    {
        private readonly string _apiEndpoint;
        public PlayFabErrorCode Error;
        public string ErrorMessage;

        public PlayFabError(string apiEndpoint, PlayFabErrorCode error, string errorMessage)
        {
            _apiEndpoint = apiEndpoint;
            Error = error;
            ErrorMessage = errorMessage;
        }

        public string GenerateErrorReport() { return _apiEndpoint + ": " + ErrorMessage; }
    }

    public static class PlayFabClientAPI
    {
        public static bool IsClientLoggedIn() { return PlayFabServerStandIn.SessionTicket != null; }
        public static void ForgetAllCredentials() { PlayFabServerStandIn.SessionTicket = null; }

        public static void LoginWithAndroidDeviceID(LoginWithAndroidDeviceIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabServerStandIn.Login("LoginWithAndroidDeviceID", request, "Android/" + request.AndroidDeviceId, resultCallback, errorCallback);
        }

        public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabServerStandIn.Login("LoginWithCustomID", request, "Custom/" + request.CustomId, resultCallback, errorCallback);
        }

        public static void GetUserData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabServerStandIn.Call("GetUserData", request, resultCallback, errorCallback, () => PlayFabServerStandIn.GetUserData(request.Keys));
        }

        public static void WritePlayerEvent(WriteClientPlayerEventRequest request, Action<WriteEventResponse> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabServerStandIn.Call("WritePlayerEvent", request, resultCallback, errorCallback, () => PlayFabServerStandIn.WriteEvent(request));
        }

        public static void AddUserVirtualCurrency(AddUserVirtualCurrencyRequest request, Action<ModifyUserVirtualCurrencyResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabServerStandIn.Call("AddUserVirtualCurrency", request, resultCallback, errorCallback, () => PlayFabServerStandIn.Modify("AddUserVirtualCurrency", request.VirtualCurrency, request.Amount));
        }

        public static void SubtractUserVirtualCurrency(SubtractUserVirtualCurrencyRequest request, Action<ModifyUserVirtualCurrencyResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabServerStandIn.Call("SubtractUserVirtualCurrency", request, resultCallback, errorCallback, () => PlayFabServerStandIn.Modify("SubtractUserVirtualCurrency", request.VirtualCurrency, -request.Amount));
        }

        public static void GetUserInventory(GetUserInventoryRequest request, Action<GetUserInventoryResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabServerStandIn.Call("GetUserInventory", request, resultCallback, errorCallback, PlayFabServerStandIn.GetInventory);
        }
    }
}
