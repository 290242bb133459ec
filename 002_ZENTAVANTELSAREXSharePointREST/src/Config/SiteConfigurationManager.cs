using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using ZENTAVAN.TELSAREX.DomainLayer.Logging;
using ZENTAVAN.TELSAREX.SharePoint.REST.OAuth;

namespace ZENTAVAN.TELSAREX.SharePoint.REST.Config {
    [Serializable]
    [XmlRoot("SiteConfigurations", IsNullable = false)]
    public class SiteConfigDataCollection {
        #region members

        public OAuthConfig OAuth;

        [XmlArray] public List<SiteConfigData> Sites;

        #endregion

        #region constructor

        #region public SiteConfigDataCollection()

        /// <summary>
        /// Creates a new instance of <see cref="SiteConfigDataCollection"/>
        /// </summary>
        public SiteConfigDataCollection() {
            // Ensures the list exists even before loading, so the template step can add to it.
            Sites = new List<SiteConfigData>();
        }

        #endregion

        #endregion
    }

    /// <summary>
    /// Reads the configuration once at construction; later file changes are not picked up by this
    /// instance.
    /// </summary>
    internal class SiteConfigurationManager {
        #region members

        private SiteConfigDataCollection _siteConfigurations;
        internal List<SiteConfigData> SiteConfigurations {
            // Returns a copy so callers cannot add or remove entries in the loaded list; the
            // entries themselves are shared.
            get { return new List<SiteConfigData>(_siteConfigurations.Sites); }
        }

        /// <summary>
        /// Path to the site configuration file
        /// </summary>
        private string _filePath = @".\ZENTAVAN_SharePointSites.config";

        #endregion

        #region constructor

        #region internal SiteConfigurationManager()

        /// <summary>
        /// Creates a new instance of <see cref="SiteConfigurationManager"/>
        /// </summary>
        internal SiteConfigurationManager() {
            _siteConfigurations = new SiteConfigDataCollection();

            // Must run before the OAuth check, since loading replaces the whole collection
            // including its OAuth section.
            LoadDataFromFile();

            // OAuth is optional in the file; without it the token helper is left unconfigured.
            if (_siteConfigurations.OAuth != null) {
                TokenHelper.ConfigureToken(_siteConfigurations.OAuth.ClientId, _siteConfigurations.OAuth.ClientSecret,
                    _siteConfigurations.OAuth.ClientSigningCertificatePath,
                    _siteConfigurations.OAuth.ClientSigningCertificatePassword);
            }
        }

        #endregion

        #endregion

        #region private methods

        #region private void LoadDataFromFile()

        /// <summary>
        /// Loads the site data from the config file. 
        /// If the file does not exist, it creates template file.
        /// </summary>
        private void LoadDataFromFile() {
            // create the template configuration file if it does not exist.
            if (File.Exists(_filePath)) {
                SiteConfigDataCollection sites = null;
                var reader = new XmlSerializer(typeof(SiteConfigDataCollection));
                try {
                    // Get the values written in the config file
                    using (var file = XmlReader.Create(_filePath)) {
                        sites = (SiteConfigDataCollection)reader.Deserialize(file);
                    }
                } catch (Exception ex) {
                    Logger.AddLogEntry("An error occurred while trying to read the ZENTAVAN SharePoint configuration file!",
                        ex);
                }

                // A failed or empty read leaves the default collection in place, so callers see an
                // empty site list and no OAuth settings rather than null.
                if (sites != null) _siteConfigurations = sites;
            } else {
                CreateTemplateFile();
            }
        }

        #endregion

        #region private void CreateTemplateFile()

        /// <summary>
        /// Creates a template for the configuration file.
        /// </summary>
        private void CreateTemplateFile() {
            var template = new SiteConfigData();
            _siteConfigurations.Sites.Add(template);

            try {
                // Creates the file with the template
                var writer = new XmlSerializer(typeof(SiteConfigDataCollection));
                // If serialization throws, the writer is not closed and the partly written file
                // may stay locked until collected.
                var file = new StreamWriter(_filePath);
                writer.Serialize(file, _siteConfigurations);
                file.Close();
            } catch (Exception ex) {
                Logger.AddLogEntry(
                    "An error occurred while trying to create a ZENTAVAN SharePoint configuration file!", ex);
            }

            // The template entry exists only to be written out; clearing it keeps a blank site
            // from being returned as a real configuration.
            _siteConfigurations.Sites.Clear();
        }

        #endregion

        #endregion
    }
}
