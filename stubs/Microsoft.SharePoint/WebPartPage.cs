// Stand-in for SharePoint's web part page and its page serving, on Mono's own ASP.NET
// (System.Web). Not SharePoint.
using System;
using System.IO;
using System.Web;
using System.Web.Hosting;
using System.Web.UI;
using System.Web.UI.WebControls.WebParts;

namespace Microsoft.SharePoint.WebPartPages
{
    /// <summary>
    /// A page holding one web part. Mono's WebPart can't render itself, so the page renders the
    /// part's child controls, as SharePoint's chrome shows them.
    /// </summary>
    public class WebPartPage : Page
    {
        internal static Type PartType;
        private WebPart _part;

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            _part = (WebPart)Activator.CreateInstance(PartType);
            Controls.Add(_part);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            foreach (Control control in _part.Controls)
            {
                control.RenderControl(writer);
            }
        }
    }

    /// <summary>
    /// Serves the web part page in-process from the program's folder, where the control templates
    /// lie, with the program's assemblies in its bin folder.
    /// </summary>
    public class SPPageHost : MarshalByRefObject
    {
        private static SPPageHost _host;

        /// <summary>
        /// Returns the HTML of a page holding the web part, for a request with the query string in
        /// the given web.
        /// </summary>
        public static string Render(Type webPartType, SPWeb web, string query)
        {
            if (_host == null)
            {
                string folder = AppDomain.CurrentDomain.BaseDirectory;
                string bin = Directory.CreateDirectory(Path.Combine(folder, "bin")).FullName;
                foreach (string assembly in Directory.GetFiles(folder, "*.dll"))
                {
                    File.Copy(assembly, Path.Combine(bin, Path.GetFileName(assembly)), true);
                }
                File.WriteAllText(Path.Combine(folder, "default.aspx"), "<%@ Page Language=\"C#\" Inherits=\"Microsoft.SharePoint.WebPartPages.WebPartPage\" %>");
                _host = (SPPageHost)ApplicationHost.CreateApplicationHost(typeof(SPPageHost), "/", folder);
            }
            return _host.Process(webPartType, web, query);
        }

        public string Process(Type webPartType, SPWeb web, string query)
        {
            SPContext.Current = new SPContext { Web = web };
            WebPartPage.PartType = webPartType;
            StringWriter output = new StringWriter();
            HttpRuntime.ProcessRequest(new SimpleWorkerRequest("default.aspx", query, output));
            return output.ToString();
        }
    }
}
