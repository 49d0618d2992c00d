using Newtonsoft.Json;

namespace AccountClient.REST
{
    /// <summary>
    /// The cloud's answer to an account lookup: the address of the account's identity server.
    /// </summary>
    internal class LoginData
    {
        [JsonProperty(PropertyName = "serverUrl")]
        public string ServerUrl { get; set; }
    }

    /// <summary>
    /// The identity server's answer to a password grant.
    /// </summary>
    internal class TokenData
    {
        [JsonProperty(PropertyName = "refresh_token")]
        public string RefreshToken { get; set; }
    }

    /// <summary>
    /// A full login handed to the local service.
    /// </summary>
    internal class ApfLoginData
    {
        [JsonProperty(PropertyName = "refreshToken")]
        public string RefreshToken { get; set; }

        [JsonProperty(PropertyName = "idpAddress")]
        public string IdpAddress { get; set; }

        [JsonProperty(PropertyName = "rpcAddress")]
        public string RpcAddress { get; set; }
    }

    /// <summary>
    /// A partial login handed to the local service: the redirect address and its cipher.
    /// </summary>
    internal class PartLoginData
    {
        [JsonProperty(PropertyName = "rsAddress")]
        public string RsAddress { get; set; }

        [JsonProperty(PropertyName = "cipher")]
        public string Cipher { get; set; }

        [JsonProperty(PropertyName = "email")]
        public string Email { get; set; }
    }
}
