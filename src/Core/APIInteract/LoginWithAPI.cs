/*
 * Talks to a licence server over HTTP with JSON bodies. CheckLicence posts the key, the
 * application type and the machine name, turns the reply into a result tuple, and remembers the
 * key so that CheckOutLogin can later post it to the checkout endpoint. All instances share one
 * HttpClient, and failures in either request are absorbed rather than thrown.
 */
using System;
using System.Configuration;
using System.Net;
using System.Net.Http;
using System.Security;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Core.APIInteract
{
    public class LoginWithAPI
    {
        private const string NoData = "No data returned from the API";
        /// <summary>
        /// Shared by every instance; the URL is joined to each request rather than set as a base
        /// address.
        /// </summary>
        private static readonly HttpClient client = new HttpClient();
        private readonly string url;
        private string lastKey;

        public LoginWithAPI() : this(ConfigurationManager.AppSettings["LicenceServerUrl"]) { }

        internal LoginWithAPI(string url)
        {
            this.url = url;
        }

        public string getSecureString(SecureString value)
        {
            return new NetworkCredential("", value).Password;
        }

        public async Task<(bool, string, string, int)> CheckLicence(string key, string appType)
        {
            lastKey = key;
            try
            {
                var request = new JObject { ["key"] = key, ["appType"] = appType, ["machine"] = Environment.MachineName };
                // url is a plain prefix, so it must end where "check" or "checkout" can be
                // appended.
                var response = await client.PostAsync(url + "check", Json(request));
                var answer = JObject.Parse(await response.Content.ReadAsStringAsync());
                string code = (string)answer["code"];
                if (string.IsNullOrEmpty(code)) return (false, NoData, "", 0);
                return ((bool)answer["success"], code, (string)answer["package"] ?? "", (int?)answer["emulators"] ?? 0);
            }
            catch (Exception)
            {
                return (false, NoData, "", 0);
            }
        }

        public void CheckOutLogin()
        {
            // Does nothing until CheckLicence has run once.
            if (lastKey == null) return;
            try
            {
                client.Send(new HttpRequestMessage(HttpMethod.Post, url + "checkout") { Content = Json(new JObject { ["key"] = lastKey }) });
            }
            catch (Exception)
            {
            }
        }

        private static StringContent Json(JObject body)
        {
            return new StringContent(body.ToString(), Encoding.UTF8, "application/json");
        }
    }
}
