// Stand-in for the PlayFab client SDK's request and result models (PlayFab.ClientModels): only the fields the game reads or writes.
using System;
using System.Collections.Generic;

namespace PlayFab.ClientModels
{
    public class LoginWithAndroidDeviceIDRequest { public string TitleId; public bool? CreateAccount; public string AndroidDeviceId; }
    public class LoginWithCustomIDRequest { public string CustomId; public bool? CreateAccount; }
    public class LoginResult { public string PlayFabId; public string SessionTicket; public bool NewlyCreated; }

    public class GetUserDataRequest { public List<string> Keys; }
    public class GetUserDataResult { public Dictionary<string, UserDataRecord> Data; }
    public class UserDataRecord { public string Value; }

    public class WriteClientPlayerEventRequest { public string EventName; public DateTime? Timestamp; public Dictionary<string, object> Body; }
    public class WriteEventResponse { }

    public class AddUserVirtualCurrencyRequest { public string VirtualCurrency; public int Amount; }
    public class SubtractUserVirtualCurrencyRequest { public string VirtualCurrency; public int Amount; }
    public class ModifyUserVirtualCurrencyResult { public string VirtualCurrency; public int BalanceChange; }

    public class GetUserInventoryRequest { }
    public class GetUserInventoryResult
    {
        public Dictionary<string, int> VirtualCurrency;
        public Dictionary<string, VirtualCurrencyRechargeTime> VirtualCurrencyRechargeTimes;
    }
    public class VirtualCurrencyRechargeTime { public int SecondsToRecharge; public DateTime RechargeTime; }
}
