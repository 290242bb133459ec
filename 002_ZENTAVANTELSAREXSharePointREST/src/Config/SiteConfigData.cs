using System;

namespace ZENTAVAN.TELSAREX.SharePoint.REST.Config {
    /// <summary>
    /// One configured SharePoint site and how its requests sign in.
    /// </summary>
    [Serializable]
    public class SiteConfigData {
        #region enums

        public enum accessTypeEnum {
            defaultAccess,
            credentialAccess,
            tokenAccess
        }

        #endregion

        #region members

        public string Url;
        public accessTypeEnum AccessType;
        public string UserName;
        public string UserPassword;
        public string UserDomain;

        /// <summary>
        /// Bearer token for tokenAccess; when empty, one is made by TokenHelper and kept here.
        /// </summary>
        public string AccessToken;

        #endregion
    }

    /// <summary>
    /// The app's OAuth settings that configure TokenHelper.
    /// </summary>
    [Serializable]
    public class OAuthConfig {
        #region members

        public string ClientId;
        public string ClientSecret;
        public string ClientSigningCertificatePath;
        public string ClientSigningCertificatePassword;

        #endregion
    }
}
