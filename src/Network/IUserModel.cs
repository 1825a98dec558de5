/*
 * Declares the user-model contract through which the network layer reads user state and device
 * tokens, resets sync data and applies remote user data.
 */
using Model;

namespace Network
{
    public interface IUserModel
    {
        string GetLanguage();
        int GetEarnedHC();

        int CurrentBG { get; }
        int CurrentAvatar { get; }

        void ResetSyncData();

        void UpdateRemoteData(RemoteUserData user);

        string GetDeviceToken();
        bool IsDeviceTokenLoaded();
    }
}
