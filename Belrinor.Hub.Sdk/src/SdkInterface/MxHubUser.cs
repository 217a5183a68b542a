/*
 * Keeps the signed-in hub user in memory. Login stores the token and id from the account service,
 * and Logout clears them. GetToken hands the token to API calls, or throws
 * MxHubConnectionException when none is held. Both sign-in and sign-out raise LoginChanged, which
 * MxAssetManager turns into its ChangeEvent.
 */
using System;
using System.Threading.Tasks;
using Belrinor.Hub.Sdk.Api;
using Belrinor.Hub.Sdk.Api.InterfaceTypes;
using Belrinor.Hub.Sdk.Common;
using Belrinor.Hub.Sdk.Common.Exceptions;
using Belrinor.Hub.Sdk.Common.Helpers;

namespace Belrinor.Hub.Sdk.SdkInterface
{
    /// <summary>
    /// The user signed in to the hub; holds the token the API calls send.
    /// </summary>
    public class MxHubUser
    {
        public static MxHubUser Instance { get; } = new MxHubUser();

        /// <summary>
        /// Raised when the user signs in or out.
        /// </summary>
        internal static event Action LoginChanged;

        private string token;

        public int Id { get; private set; }

        public string Email { get; private set; }

        /// <summary>
        /// A new Settings is built for each use, so a changed ConfigSettings.ApiHostName applies to
        /// the next call.
        /// </summary>
        private static Settings ApiSettings => new Settings { ApiHostName = ConfigSettings.Instance.ApiHostName };

        public bool IsLoggedIn()
        {
            return token != null;
        }

        public Task<string> GetToken()
        {
            // Being signed out is reported as a connection exception, so callers handle it like a
            // hub failure.
            if (token == null)
                throw new MxHubConnectionException("Not logged in to the hub");
            return Task.FromResult(token);
        }

        public async Task Login(string email, string password)
        {
            var response = await new UserApi(ApiSettings).Login(email, password);
            // When the login call throws, the previous state stays and no event is raised.
            token = response.Token;
            Id = response.UserId;
            Email = email;
            LoginChanged?.Invoke();
        }

        public void Logout()
        {
            token = null;
            Id = 0;
            Email = null;
            LoginChanged?.Invoke();
        }

        public async Task<Limitation> GetLimitations()
        {
            return await new UserApi(ApiSettings).GetLimitations(await GetToken());
        }
    }
}
