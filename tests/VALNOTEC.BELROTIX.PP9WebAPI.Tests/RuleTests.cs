/*
 * Drives the PP9 web API through the shared site fixture and checks that bad Proposal requests
 * come back as an error set with a single entry under the General key.
 */
using System;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.PP9WebAPI.Contracts;
using VALNOTEC.BELROTIX.PP9WebAPI.DTOs;
using VALNOTEC.BELROTIX.PP9WebAPI.Services;
using Xunit;

namespace VALNOTEC.BELROTIX.PP9WebAPI.Tests
{
    [Collection(PP9WebApiCollection.Name)]
    public class RuleTests
    {
        private readonly PP9WebApiSite site;

        public RuleTests(PP9WebApiSite site)
        {
            this.site = site;
        }

        [Fact]
        public async Task A_malformed_request_parameter_is_refused_in_the_error_format()
        {
            // The query value is JSON cut off after its first property name, so it cannot be
            // parsed; escaping keeps the quotes and colon intact in the URL.
            var response = await site.Client.GetAsync("api/Proposal?request=" + Uri.EscapeDataString("{\"ConnectionInfo\":"));

            var errors = await PP9WebApiSite.ReadErrorsAsync(response);
            var error = Assert.Single(errors);
            Assert.Equal("General", error.Key);
            // The reason phrase is checked as well, since the error is expected there as well as
            // in the body.
            Assert.StartsWith("General. ", response.ReasonPhrase);
        }

        [Fact]
        public async Task A_request_without_connection_info_is_refused()
        {
            var response = await site.PostAsync("api/Proposal", new ProposalRequest { ConnectionInfo = null });

            var errors = await PP9WebApiSite.ReadErrorsAsync(response);
            var error = Assert.Single(errors);
            Assert.Equal("General", error.Key);
            Assert.StartsWith("ConnectionInfo cannot be null", Assert.Single(error.Value));
        }
    }
}
