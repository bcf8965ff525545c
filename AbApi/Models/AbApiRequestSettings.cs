using System.Collections.Specialized;

namespace AbApi.Models
{
    /// <summary>
    /// What an API call sends: the request parameters and, when known, the user's id and e-mail.
    /// </summary>
    public class AbApiRequestSettings
    {
        public NameValueCollection Parameters { get; }
        public string UserId { get; }
        public string UserEmail { get; }

        public AbApiRequestSettings(NameValueCollection parameters, string userId, string userEmail)
        {
            Parameters = parameters;
            UserId = userId;
            UserEmail = userEmail;
        }
    }
}
