/*
 * Pairs a Guid reference and a Client with a JSON configuration that the access token is read
 * from.
 */
using Newtonsoft.Json.Linq;
using System;

namespace LinkedIn.BusinessObjects.Implementations
{
    public class Connection
    {
        public Guid Reference { get; set; }

        public JObject Configuration { get; set; }

        public Client Client { get; set; }

        public string AccessToken
        {
            get
            {
                // Configuration must be set before this is read; an absent key gives null.
                if (Configuration.TryGetValue("access_token", out var accessToken))
                    return accessToken.ToString();

                return null;
            }
        }
    }
}
