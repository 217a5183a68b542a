/*
 * Signs in and reads the plan's limitations through HubHttp, turning the JSON answers into
 * LoginResponse and Limitation.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Belrinor.Hub.Sdk.Api.InterfaceTypes;
using Belrinor.Hub.Sdk.Api.ResponseTypes;
using Belrinor.Hub.Sdk.Common;
using Belrinor.Hub.Sdk.Converters;
using Newtonsoft.Json;

namespace Belrinor.Hub.Sdk.Api
{
    /// <summary>
    /// Client of the hub's account service: sign-in and the plan's limitations.
    /// </summary>
    public class UserApi
    {
        private readonly Settings settings;

        public UserApi(Settings settings)
        {
            this.settings = settings;
        }

        public async Task<LoginResponse> Login(string email, string password)
        {
            // The anonymous object serializes to {"Email":…,"Password":…}, and no token is sent
            // because none exists before sign-in.
            var body = JsonConvert.SerializeObject(new { Email = email, Password = password });
            return JsonParseConvert<LoginResponse>.Parse(await HubHttp.Send(HttpMethod.Post, settings.ApiHostName.TrimEnd('/') + "/api/auth/login", null, body));
        }

        public async Task<Limitation> GetLimitations(string token)
        {
            return JsonParseConvert<Limitation>.Parse(await HubHttp.Send(HttpMethod.Get, settings.ApiHostName.TrimEnd('/') + "/api/user/limitations", token));
        }
    }
}
