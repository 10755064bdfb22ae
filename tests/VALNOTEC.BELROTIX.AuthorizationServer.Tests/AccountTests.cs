using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Licensing.Core.Data;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Encrypt;
using Xunit;

namespace VALNOTEC.BELROTIX.AuthorizationServer.Tests
{
    /// <summary>
    /// Interactive login, behind the licence gate (no registration stored), the registration-key
    /// page it leads to, and the home, error and access-denied pages.
    /// </summary>
    [Collection(AuthorizationServerCollection.Name)]
    public class AccountTests
    {
        // An EstimatorFLEX key that carries no licences (registration refuses it), in the page's 32 characters.
        public const string KeyWithoutLicences = "A600B0E-0180FB0-C0C090E-1200-34F";

        private readonly AuthorizationServer server;

        public AccountTests(AuthorizationServer server) => this.server = server;

        [Fact]
        public async Task Interactive_login_is_refused_by_the_licence_gate_and_logout_of_no_login_goes_home()
        {
            using var client = server.CreateClient();
            var page = await AuthorizationServer.LoginAsync(client, server.PlainUser.Email, AuthorizationServer.Password);

            Assert.Contains(RegistrationStrings.ProductNotActivated, page);
            Assert.DoesNotContain("Registration Key", page);
            var logout = await client.GetAsync("/Account/Logout");
            Assert.Equal(HttpStatusCode.Redirect, logout.StatusCode);
            Assert.Equal("/", logout.Headers.Location.OriginalString);
        }

        [Fact]
        public async Task A_user_with_the_register_right_gets_the_registration_key_page_which_refuses_a_key_without_licences()
        {
            using var client = server.CreateClient();
            var page = await AuthorizationServer.LoginAsync(client, server.Administrator.Email, AuthorizationServer.Password);

            Assert.Contains("<h2>Registration Key</h2>", page);
            var userId = AuthorizationServer.HiddenValue(page, "UserId");
            Assert.Equal(server.Administrator.Id.ToString(), Encrypt.DecryptString(userId));

            var answer = await client.PostAsync("/Account/RegistrationKey", new FormUrlEncodedContent(new Dictionary<string, string>
            {
                ["UserId"] = userId,
                ["RegistrationKey"] = KeyWithoutLicences,
                ["button"] = "processKeyOnline",
                ["__RequestVerificationToken"] = AuthorizationServer.FormToken(page)
            }));
            Assert.Contains(RegistrationStrings.Registration_KeyNotValid, await answer.Content.ReadAsStringAsync());

            var byLink = await client.GetStringAsync("/Account/RegistrationKey?userId=" + WebUtility.UrlEncode(userId));
            Assert.Contains("<h2>Registration Key</h2>", byLink);
        }

        [Fact]
        public async Task Windows_sign_in_without_a_windows_account_ends_at_the_unauthorized_page()
        {
            using var client = server.CreateClient();
            var login = await client.GetStringAsync("/Account/Login");
            Assert.Contains("/Account/ExternalLogin?provider=Windows", login);

            var request = new HttpRequestMessage(HttpMethod.Get, "/Account/ExternalLogin?provider=Windows&returnUrl=%2F");
            request.Headers.Accept.ParseAdd("text/html");
            var response = await client.SendAsync(request);

            Assert.Equal(HttpStatusCode.Unauthorized, response.StatusCode);
            Assert.Contains("You are not authorized to access the application.", await response.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task Home_redirects_to_the_application_and_error_and_access_denied_pages_show()
        {
            using var client = server.CreateClient();

            var home = await client.GetAsync("/");
            Assert.Equal(HttpStatusCode.Redirect, home.StatusCode);
            Assert.Equal("http://127.0.0.1:4200", home.Headers.Location.OriginalString);
            Assert.Contains("Sorry, there was an error.", await client.GetStringAsync("/Home/Error?errorId=unknown"));
            Assert.Contains("You do not have access to that resource.", await client.GetStringAsync("/Home/AccessDenied"));
        }
    }
}
