using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using RegulationEditor.Models;

namespace RegulationEditor.Client
{
    /// <summary>
    /// A session with the regulation-library service at a base address: Authenticate posts the
    /// credentials to api/login and keeps the token, whose JWT goes as the bearer of every later
    /// request.
    /// </summary>
    public class ApiClient
    {
        private readonly HttpClient http = new HttpClient();

        public ApiClient(string baseUrl, ApiCredentials credentials)
        {
            BaseUrl = baseUrl.TrimEnd('/') + "/api/";
            Credentials = credentials;
        }

        public string BaseUrl { get; }
        public ApiCredentials Credentials { get; }
        public Token Token { get; private set; }

        /// <summary>
        /// A token is held and it is still valid.
        /// </summary>
        public bool IsAuthenticated => Token != null && Token.ValidUntilUtc > DateTime.UtcNow;

        /// <summary>
        /// Signs in; a refused sign-in throws a StatusCodeException and leaves no token.
        /// </summary>
        public async Task Authenticate()
        {
            Token = null;
            Token = await Send<Token>(HttpMethod.Post, "login", Credentials);
        }

        internal Task<T> Get<T>(string request)
        {
            return Send<T>(HttpMethod.Get, request, null);
        }

        private async Task<T> Send<T>(HttpMethod method, string request, object body)
        {
            using (var message = new HttpRequestMessage(method, BaseUrl + request))
            {
                if (Token != null)
                    message.Headers.Authorization = new AuthenticationHeaderValue("Bearer", Token.Jwt);
                if (body != null)
                    message.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
                using (var response = await http.SendAsync(message))
                {
                    var text = await response.Content.ReadAsStringAsync();
                    if (!response.IsSuccessStatusCode)
                        throw new StatusCodeException(response.StatusCode, "(" + (int)response.StatusCode + ") " + response.ReasonPhrase + " : " + request);
                    return JsonConvert.DeserializeObject<T>(text);
                }
            }
        }
    }
}
